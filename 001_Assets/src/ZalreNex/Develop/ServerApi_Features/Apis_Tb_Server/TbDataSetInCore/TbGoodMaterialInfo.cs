/*
 * Read-only description of a material option: an id, a display name, a material file reference and
 * a preview image URL, all set once by the constructor.
 */
namespace Oblavel
{
    public class TbGoodMaterialInfo
    {
        public TbGoodMaterialInfo(string mId, string mName, string mFile, string mImgUrl)
        {
            Material_ID = mId;
            Material_Name = mName;
            Material_File = mFile;
            Material_ImgUrl = mImgUrl;
        }

        public string Material_ID { get; private set; }

        public string Material_Name { get; private set; }

        public string Material_File { get; private set; }

        public string Material_ImgUrl { get; private set; }
    }
}
