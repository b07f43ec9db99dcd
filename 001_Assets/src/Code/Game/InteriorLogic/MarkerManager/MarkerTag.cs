/*
 * Component holding one EntityTag category; this numbering starts at 0 and differs from
 * BaseTag.typeNameTag, for example 单椅 is 1 here and 4 there.
 */
using UnityEngine;
public class TagID : MonoBehaviour
{
    public enum EntityTag
    {
        长沙发 = 0, 单椅 = 1, 茶几 = 2, 角几 = 3,
        地毯 = 4, 窗帘 = 5, 吊灯 = 6, 落地灯 = 7,
        挂件 = 8, 软硬包 = 9, 墙纸 = 10, 屏风 = 11,
        壁灯 = 12, 电视柜 = 13, 餐台 = 14, 柜子 = 15,
        床 = 16, 床头柜 = 17, 衣柜 = 18, 妆台 = 19,
        床尾凳 = 20, 书台 = 21, 书柜 = 22, 边几 = 23,
        户外椅 = 24, 户外几 = 25, 户外沙发 = 26, 从属 =27,
    }
    public EntityTag entityTag;
}
