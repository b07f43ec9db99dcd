/*
 * Article data types built as a small hierarchy. The base type keeps a category id and a
 * caller-chosen index, the lite type adds a category name, and the full type adds the article's
 * own fields. The detail type adds nothing and forwards every argument to the full type's
 * constructor.
 */
using System;
namespace Oblavel
{
    public class TbArticleBaseInfo
    {
        public TbArticleBaseInfo(string catId, int selIndex)
        {
            Category_ID = catId;
            SelfIndex = selIndex;//自定义(用于按钮)
        }

        public string Category_ID { get; private set; }

        /// <summary>
        /// Supplied by the caller rather than read from the article fields; the base constructor
        /// stores it unchanged.
        /// </summary>
        public int SelfIndex { get; private set; }
    }

    public class TbArticleInfoLite : TbArticleBaseInfo
    {
        public TbArticleInfoLite(string catId, string catName, int selIndex)
            : base(catId, selIndex)
        {
            Category_Name = catName;
        }

        public string Category_Name { get; private set; }
    }

    public class TbArticleInfo : TbArticleBaseInfo
    {
        public TbArticleInfo(string artId, string catId, string title, string content, string author, string keywords, DateTime addTime, string descript, int selIndex)
            : base(catId, selIndex)
        {
            Article_ID = artId;
            Title = title;
            Content = content;
            Author = author;
            Keywords = keywords;
            AddedTime = addTime;
            Description = descript;
        }

        public string Article_ID { get; private set; }

        public string Title { get; private set; }

        public string Content { get; private set; }

        public string Author { get; private set; }

        public string Keywords { get; private set; }

        /// <summary>
        /// Kept as the DateTime it was given; this type does no parsing or time-zone conversion.
        /// </summary>
        public DateTime AddedTime { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Declares no members of its own, so it holds exactly the same data as TbArticleInfo.
    /// </summary>
    public class TbArticleInfoDetail : TbArticleInfo
    {
        public TbArticleInfoDetail(string artId, string catId,
            string title, string content, string author, string keywords, DateTime addTime,
            string descript, int selIndex)
            : base(artId, catId, title, content, author, keywords, addTime, descript, selIndex)
        { }
    }
}
