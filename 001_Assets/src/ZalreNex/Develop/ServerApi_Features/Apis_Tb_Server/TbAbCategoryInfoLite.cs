/*
 * Read-only category tree node with an id, a name and an array of child nodes, built recursively
 * from JSON by TbUtils.GetAbCategoryInfoLite.
 */
namespace Oblavel
{
    public class TbAbCategoryInfoLite
    {
        public TbAbCategoryInfoLite(string id, string name, TbAbCategoryInfoLite[] children)
        {
            P_ID = id;
            P_Name = name;
            P_Children = children;
        }

        public string P_ID { get; private set; }

        public string P_Name { get; private set; }

        /// <summary>
        /// Null when the source s_list was missing or not an array; a zero-length array when s_list
        /// was an empty array.
        /// </summary>
        public TbAbCategoryInfoLite[] P_Children { get; private set; }

    }
}
