/*
 * Read-only color option for a good, holding an id, a name, a color value string and an optional
 * image URL. IsColorImage is derived once in the constructor from whether the image URL is
 * non-empty.
 */
using SimpleJSON;


namespace Oblavel
{
    /// <summary>
    /// 颜色信息
    /// </summary>
    public class TbGoodColorInfo
    {
        public TbGoodColorInfo(string cId, string cName, string cVal, string cImg)
        {
            Color_ID = cId;
            Color_Name = cName;
            Color_HashColorValue = cVal;
            Color_ImgURL = cImg;
            // Null and empty URLs both give false; any other text, such as "img.png", gives true.
            IsColorImage = !string.IsNullOrEmpty(Color_ImgURL);
        }

        public string Color_ID { get; private set; }

        public string Color_Name { get; private set; }

        public string Color_HashColorValue { get; private set; }

        public string Color_ImgURL { get; private set; }

        public bool IsColorImage { get; private set; } //本地生成色还是图片替换
    }
}
