/*
 * Tag component for scene entities that extends EntityID's string ID with material and colour ids,
 * a layout number, type and space categories, a door channel and two GameObject link lists. The
 * enums give categories fixed numeric codes that are not consecutive.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseTag : EntityID
{
    public enum typeNameTag
    {
        Untagged = 0, 重属 = 3, 单椅 = 4, 茶几 = 5,
        角几 = 6, 地毯 = 7, 窗帘 = 8, 吊灯 = 9,
        落地灯 = 10, 挂件 = 11, 软硬包 = 12, 墙纸 = 13,
        屏风 = 14, 壁灯 = 15, 电视柜 = 16, 餐台 = 17,
        柜子 = 18, 床 = 19, 床头柜 = 20, 衣柜 = 21,
        妆台 = 22, 床尾凳 = 23, 书台 = 24, 书柜 = 25, 
        边几 = 26, 长沙发 = 27, 户外几 = 28, 户外沙发 = 29,
        户外椅 = 30, 摆件 = 31, 台灯 = 32,
    }
    /// <summary>
    /// The same room labels carry different numbers here and in channelTag, for example 客厅 is 9
    /// here and 0 there, so convert between them by name, not by value.
    /// </summary>
    public enum spaceNameTag
    {
		Untagged =0,
        客厅 = 9,
        餐厅 =14,
		主卧=15,
		次卧=16,
        儿童房 =10,
        阳台 = 18,
        书房 = 12,
		客房=29,
		次卧2=24,
		次卧3=27,
        厨房=1,
		生活阳台=8,
		主卫=3,
		次卫=26,
		公卫=7,
		玄关=25,
		衣帽间=28,
		入户花园=22,
		工人房=30,
    }
    /// <summary>
    /// SwitchSpaceThroughDoor casts room numbers parsed from door names straight into this enum.
    /// </summary>
    public enum channelTag
    {
        Untagged = -1, 客厅 = 0, 餐厅 = 1, 主卧 = 2,  次卧 = 3,
        儿童房 = 4, 阳台 = 5, 书房 = 6, 客房 = 7, 
        次卧2 = 8, 次卧3 = 9, 厨房 = 10, 主卫 = 11, 次卫 = 12, 
        公卫 = 13, 玄关 = 14, 衣帽间 = 15, 工人房=16, 
        入户花园=17,
    }
    public int materialID;
    public int colorID;
    public int LayoutType;
    public typeNameTag typeName;
    public spaceNameTag spaceName;
    /// <summary>
    /// A byte holds 0 to 255, so channelTag.Untagged (-1) cannot be stored here.
    /// </summary>
    public byte channel;
    public List<GameObject> attach = new List<GameObject>();
    public List<GameObject> attached = new List<GameObject>();
    public string catName = string.Empty;
    public string size = string.Empty;
    /// <summary>
    /// Only the lists are emptied and dropped; the linked GameObjects themselves are not destroyed.
    /// </summary>
    void OnDestroy()
    {
        attach.Clear();
        attached.Clear();
        attach = null;
        attached = null;
    }
}
