using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// 常用配置类
    /// </summary>
    public class BaseConfig
    {
        /// <summary>
        /// 是不是返回主菜单
        /// </summary>
        public static string MenuMenuBtn;
        
        /// <summary>
        /// 常用服务器IP
        /// </summary>
        public static string Ip = "http://203.0.113.11:80";

        /// <summary>
        /// 常用服务器IP
        /// </summary>
        public static string ServerAddress = "203.0.113.11:4530";

        /// <summary>
        /// 需要收索历史记录的数量
        /// </summary>
        public static readonly int Record = 3;
        /// <summary>
        /// 菜单栏普通颜色
        /// </summary>
        public static readonly Color MenuBarNormalColor = new Color(100f/255f, 100f/255f, 100f/255f);//100 100 100
        /// <summary>
        /// 菜单栏高亮颜色
        /// </summary>
        public static readonly Color MenuBarHighlightedColer = new Color(250f/255f,191f/255f,100f/255f);//250 191 100

        /// <summary>
        /// 首页顶部菜单栏普通颜色
        /// </summary>
        public static readonly Color HomeMenuBarNormalColor = new Color(222f/255f,222f/255f,222f/255f);//222 222 222
        /// <summary>
        /// 首页顶部菜单栏高亮颜色
        /// </summary>
        public static readonly Color HomeMenuBarHighlightedColer = new Color(245f/255f,245f/255f,245f/255f);//245 245 245

        /// <summary>
        /// 搜索按钮普通颜色
        /// </summary>
        public static readonly Color FindBtnNormalColor = new Color(255f/255f,255f/255f,255f/255f);//255 255 255
        /// <summary>
        /// 搜索按钮高亮颜色
        /// </summary>
        public static readonly Color FindBtnHighlightedColer = new Color(156f/255f,209f/255f,232f/255f);//156 209 232
    }

}
