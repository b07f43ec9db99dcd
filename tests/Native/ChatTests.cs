/*
 * Exercises the chat wrapper OblavelEMObject against a NativeHost that records every Java call as
 * text and delivers callbacks by object and method name through n.Native. Outgoing checks compare
 * the recorded calls: the class path of the instance from GetTEMObjectInstance, the Java method
 * name, and each argument as a quoted string. Incoming checks feed a callback string, either
 * "code|..." or JSON, then read what the wrapper raised on its static events. Because those events
 * are static, each test adds its handlers inside try and removes them in finally, so a failing
 * assertion leaves none attached for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblavel;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    // Jobs D8-D10: the Easemob chat plug-in behind OblavelEMObject; the native side answers on the object "OblavelEMObject".
    public class ChatTests
    {
        /// <summary>
        /// Prefix of every call on the plug-in instance. The full entries append the method name
        /// and its arguments, each argument quoted, numbers and flags included.
        /// </summary>
        const string Em = "com.oblavel.oblavelemchatplugin.OblavelEMObject.GetTEMObjectInstance.";

        /// <summary>
        /// An incoming message (Direct "1") from the user ending 02 to the one ending 01. Progress,
        /// ChatType, Type, Status and Direct are JSON strings, not numbers. MsgBody holds the text
        /// wrapped as txt:"...", with its quotes escaped twice: once for C# and once for JSON.
        /// </summary>
        const string Msg1 = "{\"UserName\":\"h0_13800000001\",\"From\":\"h0_13800000002\",\"To\":\"h0_13800000001\",\"MsgId\":\"m100\","
            + "\"IsAcked\":false,\"IsDelivered\":true,\"Progress\":\"0\",\"ChatType\":\"0\",\"Type\":\"0\",\"Status\":\"2\",\"Direct\":\"1\","
            + "\"MsgBody\":\"txt:\\\"你好，在吗\\\"\",\"MsgTime\":\"2017-01-05 10:20:30\"}";

        /// <summary>
        /// The reply going the other way (Direct "0"), already acked, with Progress "100". Its
        /// MsgId m101 is what the ack and read events below report.
        /// </summary>
        const string Msg2 = "{\"UserName\":\"h0_13800000001\",\"From\":\"h0_13800000001\",\"To\":\"h0_13800000002\",\"MsgId\":\"m101\","
            + "\"IsAcked\":true,\"IsDelivered\":true,\"Progress\":\"100\",\"ChatType\":\"0\",\"Type\":\"0\",\"Status\":\"2\",\"Direct\":\"0\","
            + "\"MsgBody\":\"txt:\\\"在的\\\"\",\"MsgTime\":\"2017-01-05 10:21:00\"}";

        /// <summary>
        /// One group in the plug-in's form: maxUsers is a JSON number, the flags are JSON booleans,
        /// and members is a plain array of user names.
        /// </summary>
        const string Group1 = "{\"grpId\":\"g1001\",\"grpName\":\"Family\",\"maxUsers\":200,\"owner\":\"h0_13800000001\",\"userName\":\"h0_13800000001\","
            + "\"description\":\"our flat\",\"allowInvite\":true,\"member\":false,\"isPublic\":false,\"LastModifiedTime\":\"2017-01-05 10:20:30\","
            + "\"members\":[\"h0_13800000001\",\"h0_13800000002\"]}";

        /// <summary>
        /// Initialises the singleton, then calls Output. After that, the tests expect NativeCalls
        /// to list only the calls they make themselves, without the four start-up calls that D8
        /// checks.
        /// </summary>
        static OblavelEMObject StartChat(NativeHost n)
        {
            OblavelEMObject.Singleton.Initialize(false);
            n.Output();
            return OblavelEMObject.Singleton;
        }

        // D8: the chat plug-in is initialised, the user logs in, and the plug-in's answers are raised as events.
        [Fact]
        public void D8_ChatLogInAndItsAnswer()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = OblavelEMObject.Singleton;
                // Initialize fetches the Unity activity, then the plug-in instance, passes it the
                // activity through SetContext, and finally calls Initialize on it, in that order.
                chat.Initialize(false);
                Assert.Equal(new[]
                {
                    "com.unity3d.player.UnityPlayer.currentActivity",
                    "com.oblavel.oblavelemchatplugin.OblavelEMObject.GetTEMObjectInstance()",
                    Em + "SetContext(com.unity3d.player.UnityPlayer.currentActivity)",
                    Em + "Initialize()",
                }, n.NativeCalls());
                List<string> seen = new List<string>();
                OblavelEmChat.OnLogInCompleted onLogIn = (result, code, msg) => seen.Add(result + " " + code + " " + msg);
                OblavelEMObject._onLogInCompleted += onLogIn;
                try
                {
                    // NativeCalls returns only the calls made since it was last read, so LogIn is
                    // the first entry here.
                    chat.LogIn("h0_13800000001", "111111");
                    Assert.Equal(Em + "LogIn(\"h0_13800000001\", \"111111\")", n.NativeCalls().First());
                    // Log-in answers are "result|code|message". Results 1, 0 and 2 map to
                    // InProgress, Succeed and Error. Every answer raises the event, not just the
                    // final one, and the order is kept.
                    n.Native("OblavelEMObject", "OnLogInCallBack", "1|50|logging in");
                    n.Native("OblavelEMObject", "OnLogInCallBack", "0|200|login ok");
                    n.Native("OblavelEMObject", "OnLogInCallBack", "2|204|user not found");
                }
                finally
                {
                    OblavelEMObject._onLogInCompleted -= onLogIn;
                }

                Assert.Equal(new[] { "InProgress 50 logging in", "Succeed 200 login ok", "Error 204 user not found" }, seen);
            }
        }

        // Calls before Initialize reach no plug-in; a second Initialize does not initialise again.
        [Fact]
        public void ChatCallsNeedTheInitialisedPlugin()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = OblavelEMObject.Singleton;
                // Before Initialize the wrapper drops its calls without reaching Java: neither
                // LogIn nor SendTxtMessage is recorded.
                chat.LogIn("h0_13800000001", "111111");
                chat.SendTxtMessage("h0_13800000002", TbEmMsgChatType.Chat, "hi");
                Assert.False(chat.IsInit());
                Assert.Empty(n.NativeCalls());
                chat.Initialize(false);
                chat.Initialize(false);
                // Assert.Single with an expected value counts only the matching entries, so the
                // other start-up calls in the list do not matter here.
                Assert.Single(n.NativeCalls(), Em + "Initialize()");
            }
        }

        // The account callbacks: registration, connection, contacts ("code|{json}"), invitations, log out;
        // a callback that is not "code|..." is reported and raises nothing.
        [Fact]
        public void AccountCallbacksParseTheirFields()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = StartChat(n);
                // SetAutoLogin(true) reaches Java as SetAutoLogIn with "1"; flags travel as "1" or
                // "0" text, as in the other calls below.
                chat.RegisterNewUser_Unauthorized("h0_13800000009", "999999");
                chat.SetAutoLogin(true);
                chat.LogOut();
                Assert.Equal(new[]
                {
                    Em + "RegisterNewUser_Unauthorized(\"h0_13800000009\", \"999999\")",
                    Em + "SetAutoLogIn(\"1\")",
                    Em + "LogOut()",
                }, n.NativeCalls());
                List<string> seen = new List<string>();
                OblavelEmChat.OnRegisterNewUserCompleted onRegister = (result, msg) => seen.Add(result + " " + msg);
                OblavelEmChat.OnUserAccountConnectionStateChanged onConnection = (state, msg) => seen.Add((int)state + " " + msg);
                OblavelEmChat.OnUserContactsUpdated onContacts = (state, names) => seen.Add((int)state + " " + string.Join(",", names));
                OblavelEmChat.OnUserContactInvitationUpdated onInvitation = (state, name, reason) => seen.Add((int)state + " " + name + " " + reason);
                OblavelEmChat.OnLogOutCompleted onLogOut = (result, code, msg) => seen.Add(result + " " + code + " " + msg);
                OblavelEMObject._onRegisterNewUserCompleted += onRegister;
                OblavelEMObject._onUserAccountConnectionStateChanged += onConnection;
                OblavelEMObject._onUserContactsUpdated += onContacts;
                OblavelEMObject._onUserContactInvitationUpdated += onInvitation;
                OblavelEMObject._onLogOutCompleted += onLogOut;
                try
                {
                    // Registration results map by code: 2 is RESULT_REGISTER_OK and 4 is
                    // RESULT_REGISTER_USER_ALREADY_EXIST, with the message taken from after the
                    // bar.
                    n.Native("OblavelEMObject", "OnRegisterNewUserCallBack", "2|register ok");
                    n.Native("OblavelEMObject", "OnRegisterNewUserCallBack", "4|user already exists");
                    // Connection, contact and invitation states are checked as their numeric
                    // values. Contacts carry a JSON object with a UserNames array after the code,
                    // and an invitation carries the name and the reason after the state.
                    n.Native("OblavelEMObject", "OnUserConnectionChanged", "1|disconnected");
                    n.Native("OblavelEMObject", "OnContactsUpdated", "0|{\"UserNames\":[\"h0_13800000002\",\"h0_13800000003\"]}");
                    n.Native("OblavelEMObject", "OnInvitationUpdated", "1|h0_13800000003|please add me");
                    n.Native("OblavelEMObject", "OnLogOutCallBack", "0|0|logged out");
                    // Output is read here to empty the log, so the next Output holds only what the
                    // malformed callback wrote.
                    n.Output();
                    // A log-out answer without its code fields cannot be split. The wrapper logs a
                    // FormatException and raises no event, so seen ends with six entries, not
                    // seven.
                    n.Native("OblavelEMObject", "OnLogOutCallBack", "logged out");
                    Assert.Contains(n.Output(), l => l.Contains("FormatException"));
                }
                finally
                {
                    OblavelEMObject._onRegisterNewUserCompleted -= onRegister;
                    OblavelEMObject._onUserAccountConnectionStateChanged -= onConnection;
                    OblavelEMObject._onUserContactsUpdated -= onContacts;
                    OblavelEMObject._onUserContactInvitationUpdated -= onInvitation;
                    OblavelEMObject._onLogOutCompleted -= onLogOut;
                }

                Assert.Equal(new[]
                {
                    "RESULT_REGISTER_OK register ok",
                    "RESULT_REGISTER_USER_ALREADY_EXIST user already exists",
                    "1 disconnected",
                    "0 h0_13800000002,h0_13800000003",
                    "1 h0_13800000003 please add me",
                    "Succeed 0 logged out",
                }, seen);
            }
        }

        // D9: a text message goes to the plug-in with its chat type; the send result and a new message come back
        // as events with the parsed message (the body without its "txt:" wrapping, the time, the direction ...).
        [Fact]
        public void D9_SendATextAndReceiveAMessage()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = StartChat(n);
                List<string> sent = new List<string>();
                List<TbEmMsgData> received = new List<TbEmMsgData>();
                OblavelEmChat.OnSendTxtMessageCompleted onSent = (result, code, msg) => sent.Add(result + " " + code + " " + msg);
                OblavelEmChat.OnReceivedNewMessage onNew = m => received.Add(m);
                OblavelEMObject._onSendTxtMessageCompleted += onSent;
                OblavelEMObject._onReceivedNewMessage += onNew;
                try
                {
                    // The chat type travels as its number, "0" for Chat, between the recipient and
                    // the text.
                    chat.SendTxtMessage("h0_13800000002", TbEmMsgChatType.Chat, "你好，在吗");
                    Assert.Equal(Em + "SendTxtMessageTo(\"h0_13800000002\", \"0\", \"你好，在吗\")", n.NativeCalls().Last());
                    // Send results use the same result|code|message form as log-in: 0 is Succeed
                    // and 2 is Error.
                    n.Native("OblavelEMObject", "OnSendTxtMsgDone", "0|0|sent");
                    n.Native("OblavelEMObject", "OnSendTxtMsgDone", "2|500|send failed");
                    // A notifier event wraps the message under EmMsgData; EventType 0 raises the
                    // new-message event.
                    n.Native("OblavelEMObject", "OnEmNotifierEvent", "{\"EventType\":0,\"EmMsgData\":" + Msg1 + "}");
                }
                finally
                {
                    OblavelEMObject._onSendTxtMessageCompleted -= onSent;
                    OblavelEMObject._onReceivedNewMessage -= onNew;
                }

                Assert.Equal(new[] { "Succeed 0 sent", "Error 500 send failed" }, sent);
                TbEmMsgData m1 = Assert.Single(received);
                // Parsing turns the string fields into typed values: Progress "0" becomes 0,
                // ChatType and Type "0" become Chat and Txt, and Direct "1" becomes direction 1.
                // MsgBody loses its txt: prefix and its quotes. From and To come from the JSON's
                // From and To, not from UserName.
                Assert.Equal(new object[] { "h0_13800000002", "h0_13800000001", "m100", "你好，在吗", false, true, 0, TbEmMsgChatType.Chat, TbEmMsgType.Txt, 1 },
                    new object[] { m1.From, m1.To, m1.MessageId, m1.MessageBody, m1.IsAcked, m1.IsDelivered, m1.Progress, m1.ChatType, m1.Type, (int)m1.Direction });
                // MsgTime's text becomes a DateTime with the same fields, seconds included.
                Assert.Equal(new DateTime(2017, 1, 5, 10, 20, 30), m1.MessageTime);
            }
        }

        // The other sends reach the plug-in with their arguments as text; each result has its own event.
        [Fact]
        public void OtherSendsAndTheirResults()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = StartChat(n);
                // Each kind of send maps to its own Java method ending in To, with location going
                // to SendLocMessageTo. The image flag true becomes "1" and the voice length 7
                // becomes "7".
                chat.SendImageMessage("h0_13800000002", TbEmMsgChatType.Chat, "/sdcard/room_31.png", true);
                chat.SendVoiceMessage("h0_13800000002", TbEmMsgChatType.Chat, "/sdcard/v1.amr", 7);
                chat.SendLocationMessage("h0_13800000002", TbEmMsgChatType.Chat, "Room 31", 31.5, 121.25);
                chat.SendFileMessage("h0_13800000002", TbEmMsgChatType.Chat, "/sdcard/plan_31.pdf");
                // The expected coordinates are formatted with string.Format in the current
                // culture, as the wrapper is expected to do, so a culture with a comma decimal
                // separator still matches.
                Assert.Equal(new[]
                {
                    Em + "SendImageMessageTo(\"h0_13800000002\", \"0\", \"/sdcard/room_31.png\", \"1\")",
                    Em + "SendVoiceMessageTo(\"h0_13800000002\", \"0\", \"/sdcard/v1.amr\", \"7\")",
                    Em + "SendLocMessageTo(\"h0_13800000002\", \"0\", \"Room 31\", \"" + string.Format("{0}", 31.5) + "\", \"" + string.Format("{0}", 121.25) + "\")",
                    Em + "SendFileMessageTo(\"h0_13800000002\", \"0\", \"/sdcard/plan_31.pdf\")",
                }, n.NativeCalls());
                List<string> seen = new List<string>();
                OblavelEmChat.OnSendImageMessageCompleted onImg = (r, c, m) => seen.Add("img " + r);
                OblavelEmChat.OnSendVoiceMessageCompleted onVoice = (r, c, m) => seen.Add("voice " + r);
                OblavelEmChat.OnSendLocationMessageCompleted onLoc = (r, c, m) => seen.Add("loc " + r);
                OblavelEmChat.OnSendFileMessageCompleted onFile = (r, c, m) => seen.Add("file " + r);
                OblavelEMObject._onSendImageMessageCompleted += onImg;
                OblavelEMObject._onSendVoiceMessageCompleted += onVoice;
                OblavelEMObject._onSendLocationMessageCompleted += onLoc;
                OblavelEMObject._onSendFileMessageCompleted += onFile;
                try
                {
                    // Each result callback has its own name and its own event. The handlers keep
                    // only the mapped result: 2 is Error, 1 is InProgress and 0 is Succeed.
                    n.Native("OblavelEMObject", "OnSendImgMsgDone", "2|500|upload failed");
                    n.Native("OblavelEMObject", "OnSendVoiceMsgDone", "1|30|sending");
                    n.Native("OblavelEMObject", "OnSendLocMsgDone", "0|0|sent");
                    n.Native("OblavelEMObject", "OnSendFileMsgDone", "0|0|sent");
                }
                finally
                {
                    OblavelEMObject._onSendImageMessageCompleted -= onImg;
                    OblavelEMObject._onSendVoiceMessageCompleted -= onVoice;
                    OblavelEMObject._onSendLocationMessageCompleted -= onLoc;
                    OblavelEMObject._onSendFileMessageCompleted -= onFile;
                }

                Assert.Equal(new[] { "img Error", "voice InProgress", "loc Succeed", "file Succeed" }, seen);
            }
        }

        // Notifier events by type, and the message lists asked from the plug-in's database; an empty list is an empty array.
        [Fact]
        public void NotifierEventsAndMessageLists()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = StartChat(n);
                chat.GetAllMessages("h0_13800000002");
                // The message count 20 is sent as the text "20".
                chat.GetMoreMessagesFromDB("h0_13800000002", "m100", 20);
                // Answers sets the value returned by the recorded GetUnReadMsgCount call, and the
                // wrapper hands that 3 back as its count.
                AndroidJavaObject.Answers["GetUnReadMsgCount"] = 3;
                Assert.Equal(3, chat.GetUnReadMessageCount("h0_13800000002"));
                // These two wrapper methods map to Java methods with other names:
                // MarkAllMsgWithUserAsRead and DeleteMsgInConversation.
                chat.MarkAllMessageAsRead("h0_13800000002");
                chat.DeleteMsgInConversationWithUser("h0_13800000002", "m100");
                Assert.Equal(new[]
                {
                    Em + "GetAllMessages(\"h0_13800000002\")",
                    Em + "GetMoreMessagesFromDB(\"h0_13800000002\", \"m100\", \"20\")",
                    Em + "GetUnReadMsgCount(\"h0_13800000002\")",
                    Em + "MarkAllMsgWithUserAsRead(\"h0_13800000002\")",
                    Em + "DeleteMsgInConversation(\"h0_13800000002\", \"m100\")",
                }, n.NativeCalls());
                List<string> seen = new List<string>();
                OblavelEmChat.OnReceivedDeliveredAck onAck = m => seen.Add("ack " + m.MessageId);
                OblavelEmChat.OnReceivedReadAck onRead = m => seen.Add("read " + m.MessageId);
                OblavelEmChat.OnReceivedOfflineMessage onOffline = ms => seen.Add("offline " + string.Join(",", ms.Select(m => m.MessageBody)));
                OblavelEmChat.OnRequestedMessagesReturned onList = (c, ms) => seen.Add(c + " " + string.Join(",", ms.Select(m => m.MessageId)));
                OblavelEMObject._onReceivedDeliveredAck += onAck;
                OblavelEMObject._onReceivedReadAck += onRead;
                OblavelEMObject._onReceivedOfflineMessage += onOffline;
                OblavelEMObject._onRequestedMessagesReturned += onList;
                try
                {
                    // EventType 1 raises the delivered ack and EventType 3 the read ack, each with
                    // the parsed message. EventType 4 carries an EmMsgList inside EmMsgData and
                    // raises the offline event with the whole array, in order.
                    n.Native("OblavelEMObject", "OnEmNotifierEvent", "{\"EventType\":1,\"EmMsgData\":" + Msg2 + "}");
                    n.Native("OblavelEMObject", "OnEmNotifierEvent", "{\"EventType\":3,\"EmMsgData\":" + Msg2 + "}");
                    n.Native("OblavelEMObject", "OnEmNotifierEvent", "{\"EventType\":4,\"EmMsgData\":{\"EmMsgList\":[" + Msg1 + "," + Msg2 + "]}}");
                    // The three list answers share one event and are told apart by its first
                    // argument. OnAllMsgReturn gives GotInitialDefaultAllMessages, OnMoreMsgReturn
                    // gives GotMoreMessagesFromDataBase, and OnMoreGrpMsgReturn gives
                    // GotMoreGroupMessagesFromDataBase.
                    n.Native("OblavelEMObject", "OnAllMsgReturn", "{\"EmMsgList\":[" + Msg1 + "," + Msg2 + "]}");
                    // The handler's Select needs an array here, and string.Join over no messages
                    // is what leaves the trailing space in the expected
                    // "GotMoreMessagesFromDataBase ".
                    n.Native("OblavelEMObject", "OnMoreMsgReturn", "{\"EmMsgList\":[]}");
                    n.Native("OblavelEMObject", "OnMoreGrpMsgReturn", "{\"EmMsgList\":[" + Msg2 + "]}");
                }
                finally
                {
                    OblavelEMObject._onReceivedDeliveredAck -= onAck;
                    OblavelEMObject._onReceivedReadAck -= onRead;
                    OblavelEMObject._onReceivedOfflineMessage -= onOffline;
                    OblavelEMObject._onRequestedMessagesReturned -= onList;
                }

                Assert.Equal(new[]
                {
                    "ack m101",
                    "read m101",
                    "offline 你好，在吗,在的",
                    "GotInitialDefaultAllMessages m100,m101",
                    "GotMoreMessagesFromDataBase ",
                    "GotMoreGroupMessagesFromDataBase m101",
                }, seen);
            }
        }

        // D10: a group is created with its members as {"members":[...]}; the groups from the server, one group,
        // the blocked users and the group events come back parsed; failures carry their code.
        [Fact]
        public void D10_GroupsAndTheirEvents()
        {
            using (NativeHost n = new NativeHost(false))
            {
                OblavelEMObject chat = StartChat(n);
                // The member object is passed as one quoted argument whose inner quotes stay
                // unescaped; the flag true becomes "1".
                chat.CreatePrivateGroup("Family", "our flat", new[] { "h0_13800000001", "h0_13800000002" }, true);
                // CreatePublicGroup goes to CreatePublicGroupMaxUser, with the flag false as "0"
                // and the limit as "500". The invitation sends the group id, the member object and
                // the reason.
                chat.CreatePublicGroup("Designers", "ask a designer", new[] { "h0_13800000002" }, false, 500);
                chat.InviteUserToPrivateGrp("g1001", new[] { "h0_13800000003" }, "join us");
                chat.GetGroupsFromServer();
                chat.GetBlockedUsers("g1001");
                List<string> calls = n.NativeCalls();
                Assert.Equal(Em + "CreatePrivateGroup(\"Family\", \"our flat\", \"{\"members\":[\"h0_13800000001\",\"h0_13800000002\"]}\", \"1\")", calls[0]);
                Assert.Equal(Em + "CreatePublicGroupMaxUser(\"Designers\", \"ask a designer\", \"{\"members\":[\"h0_13800000002\"]}\", \"0\", \"500\")", calls[1]);
                Assert.Equal(Em + "PrivateInviteUser(\"g1001\", \"{\"members\":[\"h0_13800000003\"]}\", \"join us\")", calls[2]);
                // The last two calls take no member list, and calls.Skip(3) compares them as a
                // sequence.
                Assert.Equal(new[] { Em + "GetGroupsFromServer()", Em + "GetBlockedUsers(\"g1001\")" }, calls.Skip(3));

                List<string> seen = new List<string>();
                TbEmGroup[] groups = null;
                // The success handler only stores the array, so the group fields are checked after
                // the handlers are removed.
                OblavelEmChat.OnGetGroupsFromServerSuccess onGroups = gs => groups = gs;
                OblavelEmChat.OnGetGroupsFromServerFailed onGroupsFailed = (code, msg) => seen.Add("failed " + code + " " + msg);
                OblavelEmChat.OnGetSpecificGroupCallBack onGroup = (r, g) => seen.Add(r + " " + (g == null ? "null" : g.GroupName));
                OblavelEmChat.OnGetBlockedUsersCallBack onBlocked = (r, users) => seen.Add(r + " " + (users == null ? "null" : string.Join(",", users)));
                OblavelEmChat.OnGroupInvitationReceived onInvited = (id, name, inviter, reason) => seen.Add(id + " " + name + " " + inviter + " " + reason);
                OblavelEMObject._onGetGroupsFromServerSuccess += onGroups;
                OblavelEMObject._onGetGroupsFromServerFailed += onGroupsFailed;
                OblavelEMObject._onGetSpecificGroupCallBack += onGroup;
                OblavelEMObject._onGetBlockedUsersCallBack += onBlocked;
                OblavelEMObject._onGroupInvitationReceived += onInvited;
                try
                {
                    // The second group lists only some of the fields. It must still parse, with
                    // IsPublic true and an empty Members array.
                    n.Native("OblavelEMObject", "OnGetGroupsSuccess", "{\"groups\":[" + Group1 + ",{\"grpId\":\"g1002\",\"grpName\":\"Designers\",\"maxUsers\":500,"
                        + "\"isPublic\":true,\"LastModifiedTime\":\"2017-01-06 09:00:00\",\"members\":[]}]}");
                    // A failure answer is split at the bar into the code 303 and the message.
                    n.Native("OblavelEMObject", "OnGetGroupsFailed", "303|network unavailable");
                    // A single group comes as "result|json". Result 0 gives Success with the
                    // parsed group. Result 1 gives Failed with a null group, and the text after it
                    // is not read as a group.
                    n.Native("OblavelEMObject", "OnGetSpecificGroupResult", "0|" + Group1);
                    n.Native("OblavelEMObject", "OnGetSpecificGroupResult", "1|group not found");
                    // Blocked users follow the same rule, with a JSON array of names after the 0.
                    n.Native("OblavelEMObject", "GetBlockedUsersCallBack", "0|[\"h0_13800000003\",\"h0_13800000009\"]");
                    n.Native("OblavelEMObject", "GetBlockedUsersCallBack", "1|permission denied");
                    // A group invitation is a bare JSON object with no result code; its four
                    // fields become the event's four arguments.
                    n.Native("OblavelEMObject", "onInvitationReceived", "{\"groupId\":\"g1004\",\"groupName\":\"Neighbours\",\"inviter\":\"h0_13800000003\",\"reason\":\"join us\"}");
                }
                finally
                {
                    OblavelEMObject._onGetGroupsFromServerSuccess -= onGroups;
                    OblavelEMObject._onGetGroupsFromServerFailed -= onGroupsFailed;
                    OblavelEMObject._onGetSpecificGroupCallBack -= onGroup;
                    OblavelEMObject._onGetBlockedUsersCallBack -= onBlocked;
                    OblavelEMObject._onGroupInvitationReceived -= onInvited;
                }

                Assert.Equal(new[] { "g1001", "g1002" }, groups.Select(g => g.GroupId));
                // From Group1, maxUsers and owner are copied, allowInvite true becomes
                // IsAllowInvites, isPublic false becomes IsPublic, and LastModifiedTime's text
                // becomes a DateTime.
                Assert.Equal(new object[] { "Family", 200, "h0_13800000001", true, false, false, new DateTime(2017, 1, 5, 10, 20, 30), "h0_13800000001,h0_13800000002" },
                    new object[] { groups[0].GroupName, groups[0].MaxUsers, groups[0].Owner, groups[0].IsAllowInvites, groups[0].IsMembersOnly,
                        groups[0].IsPublic, groups[0].LastModifiedTime, string.Join(",", groups[0].Members) });
                Assert.True(groups[1].IsPublic);
                Assert.Empty(groups[1].Members);
                Assert.Equal(new[]
                {
                    "failed 303 network unavailable",
                    "Success Family",
                    "Failed null",
                    "Success h0_13800000003,h0_13800000009",
                    "Failed null",
                    "g1004 Neighbours h0_13800000003 join us",
                }, seen);
            }
        }
    }
}
