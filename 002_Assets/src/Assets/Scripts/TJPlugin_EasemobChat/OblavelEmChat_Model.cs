/*
 * Turns SimpleJSON nodes from the chat plugin into read-only objects: a message, a full group, and
 * a short group summary. Each constructor reads fixed keys once, and the private setters keep
 * every value fixed after that. Number-coded fields go through int.Parse and then an enum cast,
 * and dates go through DateTime.Parse, so malformed text throws during construction.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Oblavel
{
    public class TbEmMsgData
    {
        public TbEmMsgData(JSONNode jsonData)
        {
            UserName = jsonData["UserName"].Value;
            From = jsonData["From"].Value;
            To = jsonData["To"].Value;
            // The JSON key is "MsgId" while the property is MessageId; any renaming must keep the
            // JSON key.
            MessageId = jsonData["MsgId"].Value;
            IsAcked = jsonData["IsAcked"].AsBool;
            IsDelivered = jsonData["IsDelivered"].AsBool;
            Progress = int.Parse(jsonData["Progress"].Value);
            // The enum casts do not check the range, so a number the enum doesn't define becomes
            // an unnamed enum value instead of an error.
            ChatType = (TbEmMsgChatType)(int.Parse(jsonData["ChatType"].Value));
            Type = (TbEmMsgType)(int.Parse(jsonData["Type"].Value));
            Status = (TbEmMsgStatus)(int.Parse(jsonData["Status"].Value));
            Direction = (TbEmMsgDirection)(int.Parse(jsonData["Direct"].Value));
            MessageBody = ProcessRawMessage(jsonData["MsgBody"].Value);
            MessageTime = DateTime.Parse(jsonData["MsgTime"].Value);
        }

        public string UserName { private set; get; }

        public string From { private set; get; }

        public string To { private set; get; }

        public string MessageId { private set; get; }

        public string MessageBody { private set; get; }

        public bool IsAcked { private set;get; }

        public bool IsDelivered { private set; get; }

        public int Progress { private set; get; }

        public TbEmMsgChatType ChatType { private set; get;}

        public TbEmMsgType Type{private set;get;}

        public TbEmMsgStatus Status{private set;get;}

        public TbEmMsgDirection Direction{private set;get;}

        public DateTime MessageTime{private set;get;}

        /// <summary>
        /// Takes the text after the first ':' plus one more character, then drops the last
        /// character. For `txt:"hello"`, the ':' is at 3, so bodyIndex is 5 and the result is
        /// `hello`. If there is no ':', commaIndex stays 0 and the first two characters are
        /// dropped.
        /// </summary>
        private string ProcessRawMessage(string rawMsg)
        {
            int commaIndex = 0;
            for (int i = 0; i < rawMsg.Length; i++)
            {
                if (rawMsg[i] == ':')
                {
                    commaIndex = i;
                    break;
                }
            }

            int bodyIndex = commaIndex + 1 + 1;     // puls 1 for " :"

            var str1 = rawMsg.Remove(0, bodyIndex);
            return str1.Remove(str1.Length - 1);    // remove adding "
        }
    }

    /// <summary>
    /// OnGetGroupsFromServerSuccess and OnGetSpecificGroupCallBack deliver this type. Its keys are
    /// mostly camel case, but "LastModifiedTime" is not.
    /// </summary>
    public class TbEmGroup
    {
        public TbEmGroup(JSONNode jNode)
        {
            this.GroupId = jNode["grpId"].Value;
            this.GroupName = jNode["grpName"].Value;
            this.MaxUsers = jNode["maxUsers"].AsInt;
            this.Owner = jNode["owner"].Value;
            this.Username = jNode["userName"].Value;
            this.GroupDescription = jNode["description"].Value;
            this.IsAllowInvites = jNode["allowInvite"].AsBool;
            this.IsMembersOnly = jNode["member"].AsBool;
            this.IsPublic = jNode["isPublic"].AsBool;
            this.LastModifiedTime = DateTime.Parse(jNode["LastModifiedTime"].Value);
            // Members are copied into a new list in array order, so an empty array gives an empty
            // list.
            JSONArray membArr = jNode["members"].AsArray;
            this.Members = new List<string>();
            for (int i = 0; i < membArr.Count; i++)
            {
                this.Members.Add(membArr[i].Value);
            }
        }

        public string GroupId{private set;get;}

        public string GroupName{private set;get;}

        public int MaxUsers{private set;get;}

        public string Owner{private set;get;}

        public string Username{private set;get;}

        public string GroupDescription{private set;get;}

        public bool IsAllowInvites{private set;get;}

        public bool IsMembersOnly{private set;get;}

        public bool IsPublic{private set;get;}

        public DateTime LastModifiedTime{private set;get;}

        public List<string> Members{private set; get;}
    }

    /// <summary>
    /// OnGetPublicGroupsFromServerSuccess delivers this type, which holds only the id and name of a
    /// group.
    /// </summary>
    public class TbEmGroupInfo
    {
        public TbEmGroupInfo(JSONNode jNode)
        {
            this.GroupId = jNode["grpId"].Value;
            this.GroupName = jNode["grpName"].Value;
        }

        public string GroupId{private set;get;}

        public string GroupName{private set;get;}
    }
}
