/*
 * Holds one chat conversation: a designer record, the latest message, and a message list that the
 * constructor seeds with that latest message prefixed by "1".
 */
using UnityEngine;
using Oblavel;
using System.Collections.Generic;

public class ChatViewPItemDate
{
    public ChatViewPItemDate(TbDesignerInfoLite designerDate, string lastMsg = "您好，请问有什么能够帮到您")
    {
        DesignerDate = designerDate;
        LastMsg = lastMsg;
        MsgList = new List<string>();
        MsgList.Add("1"+LastMsg);
    }
    public string LastMsg { get; set; }
    /// <summary>
    /// 聊天消息记录列表
    /// </summary>
    public List<string> MsgList { get; set; }
    /// <summary>
    /// 设计师消息
    /// </summary>
    public TbDesignerInfoLite DesignerDate { get; set; }
}
