using System;
using UnityEngine;

namespace Oblavel
{
    public class OblavelEmChat
    {
        private AndroidJavaObject _oblavelEmChatJavaObj;
        private AndroidJavaObject _uPlayerActivityContext;

        /// <summary>
        /// This is set to true only by Init and nothing resets it, LogOut included. After a LogOut,
        /// calls still reach the same Java object.
        /// </summary>
        private bool _isInit = false;

        public OblavelEmChat()
        {
            _isInit = false;
        }

        /// <summary>
        /// Return if the Initialization is successed or not.
        /// </summary>
        public bool P_IsInit
        {
            get { return _isInit; }
        }

        /// <summary>
        /// Each message goes to the Unity log, to an on-screen alert and to the optional
        /// _testDebugResult hook. Off Android, or before Init, the alert step does nothing visible,
        /// because ShowAlertView returns early.
        /// </summary>
        public void TurboLog(string logStr)
        {
            UnityEngine.Debug.Log("OblavelEmChat >> " + logStr);

            ShowAlertView(logStr, AlertViewDuration.Short);

            if (OblavelEMObject._testDebugResult != null)
            {
                OblavelEMObject._testDebugResult("OblavelEmChat >> " + logStr);
            }
        }

        /// <summary>
        /// Init the singleton object for you.
        /// </summary>
        public void Init(bool isDebug = false)
        {
            // Off Android this returns without setting _isInit. Every other method also checks the
            // platform first, so they all stay no-ops there.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // A second call changes nothing, so the Java object is fetched and initialized at most
            // once per wrapper. The notice goes through TurboLog, and because _isInit is already
            // true it also pops an alert.
            if (_isInit)
            {
                TurboLog("OblavelEmChat Has already been Initialized");
                return;
            }

            // The activity has to be captured before SetContext. Off Android
            // GetUnityPlayerCurrentActivity would return null, but this line is never reached
            // there.
            _uPlayerActivityContext = GetUnityPlayerCurrentActivity();

            // The using block disposes only the class handle. The instance returned by the static
            // accessor is kept for the life of this wrapper and is never disposed.
            using (AndroidJavaClass tejc = new AndroidJavaClass("com.oblavel.oblavelemchatplugin.OblavelEMObject"))
            {
                _oblavelEmChatJavaObj = tejc.CallStatic<AndroidJavaObject>("GetTEMObjectInstance");
            }

            // The Java side gets its context before Initialize runs. Swapping these two calls
            // would run Initialize before the activity is handed over.
            _oblavelEmChatJavaObj.Call("SetContext", _uPlayerActivityContext);

            _oblavelEmChatJavaObj.Call("Initialize");
            // This is set only after both Java calls have returned. If either throws, _isInit
            // stays false and Init can be called again.
            _isInit = true;
        }

        private AndroidJavaObject GetUnityPlayerCurrentActivity()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return null;
            }

            AndroidJavaObject currentActivityObject = null;

            // UnityPlayer.currentActivity is the static field that holds the activity hosting the
            // Unity player. The returned object is handed to the caller, not disposed here.
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }

            return currentActivityObject;
        }

        /// <summary>
        /// Registers the new user.
        /// </summary>
        /// <param name='userName'>
        /// User Name. max length of 64 chars. 
        /// Allowed characters include 0-9 / A to Z / a to z / -  / _
        /// </param>
        /// <param name='passWord'>
        /// Password.
        /// </param>
        public void RigisterNewUser_Unauthorized(string userName, string passWord)
        {
            // Every public call below follows this pattern. Off Android it returns silently, with
            // no log. Before Init it reports through TurboLog and skips the Java call. Methods
            // that return a value return 0 in both cases.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The Java method is looked up by this exact name and by the types of the arguments
            // passed, so renaming either side, or changing an argument type, breaks the lookup.
            _oblavelEmChatJavaObj.Call("RegisterNewUser_Unauthorized", userName, passWord);
        }

        /// <summary>
        /// Enables the AutoLogIn.
        /// </summary>
        /// <param name='autoLogin'>
        /// Auto log in.
        /// </param>
        public void SetAutoLogin(bool autoLogin)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The flag crosses to Java as the string "1" or "0", not as a boolean. Passing a bool
            // would make Call look for a method with a different signature.
            _oblavelEmChatJavaObj.Call("SetAutoLogIn", autoLogin ? "1" : "0");
        }

        /// <summary>
        /// Call this method to load from DB:1.all group list.
        /// The result would be get in callback function :OnAllGroupsLoadedCompleted
        /// </summary>
        public void LoadAllGroups()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("LoadAllGroups");
        }

        /// <summary>
        /// Call this method to load from DB:
        /// 1.all conversation list.
        /// The result would be get in callback function :OnAllConversationsLoadedCompleted
        /// </summary>
        public void LoadAllConversations()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("LoadAllConversations");
        }

        /// <summary>
        /// Log in.
        /// </summary>
        /// <param name='userName'>
        /// User name.
        /// </param>
        /// <param name='passWord'>
        /// Pass word.
        /// </param>
        public void LogIn(string userName, string passWord)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("LogIn", userName, passWord);
        }

        /// <summary>
        /// Log out from server.
        /// After you call the method LogOut, user state would be logged out and 
        /// user connection would be closed. 
        /// 
        /// Every thing would be cleared when you call this method.
        /// </summary>
        public void LogOut()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // _isInit stays true after this call, so logging in again needs no second Init.
            _oblavelEmChatJavaObj.Call("LogOut");
        }

        /// <summary>
        /// Send Text message.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='chatType'>
        /// Chat type.
        /// chat: 单聊, groupchat: 群聊, 
        /// chatroom: 聊天室
        /// </param>
        /// <param name='msgContent'>
        /// Message content.
        /// </param>
        public void SendTxtMessageTo(string userIdOrGrpId, string chatType, string msgContent)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The target, chat type and full text are written to the Unity log and shown as an
            // on-screen alert on every send, before the Java call.
            Debug.Log(string.Format("userIdOrGrpId={0},chatType={1},msgContent={2}",
                                      userIdOrGrpId, chatType, msgContent));
            ShowAlertView(string.Format("userIdOrGrpId={0},chatType={1},msgContent={2}",
                                      userIdOrGrpId, chatType, msgContent), AlertViewDuration.Short);
            // chatType is forwarded as given. Nothing here checks it against chat, groupchat or
            // chatroom.
            _oblavelEmChatJavaObj.Call("SendTxtMessageTo", userIdOrGrpId, chatType, msgContent);
        }

        /// <summary>
        /// Send voice message.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='chatType'>
        /// Chat type.
        /// chat: 单聊, groupchat: 群聊, 
        /// chatroom: 聊天室
        /// </param>
        /// <param name='voiceFilePath'>
        /// Voice file path.
        /// </param>
        /// <param name='intLength'>
        /// Int length.
        /// Voice message length int.
        /// </param>
        public void SendVoiceMessageTo(string userIdOrGrpId, string chatType, string voiceFilePath, string intLength)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The length travels as a string, so the caller formats the number. Nothing on this
            // side parses it or checks its range.
            _oblavelEmChatJavaObj.Call("SendVoiceMessageTo", userIdOrGrpId, chatType, voiceFilePath, intLength);
        }

        /// <summary>
        /// Send a img message.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='chatType'>
        /// Chat type.
        /// chat: 单聊, groupchat: 群聊, 
        /// chatroom: 聊天室
        /// </param>
        /// <param name='filePath'>
        /// Local img file path.
        /// </param>
        /// <param name='sendOriginalImage'>
        /// Send original image.
        /// True: image size would be original , false : image size would be compressed.
        /// </param>
        public void SendImgMessageTo(string userIdOrGrpId, string chatType, string filePath, string sendOriginalImage)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // sendOriginalImage is a string, unlike the bool flags that are turned into "1" or "0"
            // elsewhere. Whatever text the caller passes reaches Java unchanged. Note that the
            // Java method name here is SendImageMessageTo, not this wrapper's name.
            _oblavelEmChatJavaObj.Call("SendImageMessageTo", userIdOrGrpId, chatType, filePath, sendOriginalImage);
        }

        /// <summary>
        /// Send the specific location message.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='chatType'>
        ///  Chat type.
        /// chat: 单聊, groupchat: 群聊, 
        /// chatroom: 聊天室
        /// </param>
        /// <param name='locationAddress'>
        /// Location address.
        /// </param>
        /// <param name='dLatitude'>
        /// D Latitude. In String type.
        /// dLatitude : 纬度
        /// </param>
        /// <param name='dLongitude'>
        /// D Longitude. In String type.
        /// dLongitude : 经度
        /// </param>
        public void SendLocMessageTo(string userIdOrGrpId, string chatType, string locationAddress, string dLatitude, string dLongitude)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // Latitude and longitude pass through as the strings given, with no numeric check or
            // formatting on this side.
            _oblavelEmChatJavaObj.Call("SendLocMessageTo", userIdOrGrpId, chatType, locationAddress, dLatitude, dLongitude);
        }

        /// <summary>
        /// Sends a file message.(any type.)
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='chatType'>
        ///  Chat type.
        /// chat: 单聊, groupchat: 群聊, 
        /// chatroom: 聊天室
        /// </param>
        /// <param name='filePath'>
        /// File path.
        /// </param>
        public void SendFileMessageTo(string userIdOrGrpId, string chatType, string filePath)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("SendFileMessageTo", userIdOrGrpId, chatType, filePath);
        }


        /// <summary>
        /// Call this method(1) to Get messages from user(or group) 
        /// Callback would be posted when the conversation data loaded.
        /// Callback to call : OnRequestedMessagesReturned
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public void GetAllMessages(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("GetAllMessages", userIdOrGrpId);
        }

        /// <summary>
        /// Call this method to Get more messages from local database.
        /// Callback would be posted when the conversation data loaded.
        /// Callback to call : OnRequestedMessagesReturned
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='startMsgId'>
        /// Start message identifier, should be the oldest message that 
        /// on the UI.
        /// </param>
        /// <param name='pageSize'>
        /// Size of the page, default size is 15.
        /// </param>
        public void GetMoreMessagesFromDB(string userIdOrGrpId, string startMsgId, string pageSize)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // startMsgId and pageSize go through as strings. An empty or non-numeric page size is
            // not caught here.
            _oblavelEmChatJavaObj.Call("GetMoreMessagesFromDB", userIdOrGrpId, startMsgId, pageSize);
        }

        /// <summary>
        /// Call this method(1) to Get more messages from user(or group) 
        /// Callback would be posted when the conversation data loaded.
        /// Callback to call : OnRequestedMessagesReturned
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='startMsgId'>
        /// Start message identifier.
        /// </param>
        /// <param name='pageSize'>
        /// Size of the page, default size is 15.
        /// </param>
        public void GetMoreGroupMessagesFromDB(string userIdOrGrpId, string startMsgId, string pageSize)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // This has the same argument layout as GetMoreMessagesFromDB but calls a separate Java
            // method.
            _oblavelEmChatJavaObj.Call("GetMoreGroupMessagesFromDB", userIdOrGrpId, startMsgId, pageSize);
        }

        /// <summary>
        /// Gets the number of Unread messages.
        /// </summary>
        /// <returns>
        /// The unread message count.
        /// </returns>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public int GetUnReadMsgCount(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return 0;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return 0;
            }

            // A result of 0 cannot be told apart from the off-Android and uninitialized fallbacks
            // above.
            return _oblavelEmChatJavaObj.Call<int>("GetUnReadMsgCount", userIdOrGrpId);
        }

        /// <summary>
        /// For a special user(or group), Marks all messages with user as read.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public void MarkAllMsgWithUserAsRead(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("MarkAllMsgWithUserAsRead", userIdOrGrpId);
        }

        /// <summary>
        /// Mark all messages as read.
        /// </summary>
        public void MarkAllMsgAsRead()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("MarkAllMsgAsRead");
        }

        /// <summary>
        /// Gets the msg count with user.
        /// </summary>
        /// <returns>
        /// The msg count.
        /// </returns>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public int GetMsgCountWithUser(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return 0;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return 0;
            }

            // The same 0 fallback applies as in GetUnReadMsgCount.
            return _oblavelEmChatJavaObj.Call<int>("GetMsgCountWithUser", userIdOrGrpId);
        }

        /// <summary>
        /// Clears the conversation.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public void ClearConversation(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("ClearConversation", userIdOrGrpId);
        }

        /// <summary>
        /// Deletes the entire conversation.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        public void DeleteEntireConversation(string userIdOrGrpId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("DeleteEntireConversation", userIdOrGrpId);
        }

        /// <summary>
        /// Deletes the message in conversation.
        /// </summary>
        /// <param name='userIdOrGrpId'>
        /// User identifier or group identifier.
        /// </param>
        /// <param name='msgId'>
        /// Message identifier.
        /// </param>
        public void DeleteMsgInConversation(string userIdOrGrpId, string msgId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("DeleteMsgInConversation", userIdOrGrpId, msgId);
        }

        /// <summary>
        /// Deletes all conversation.
        /// </summary>
        public void DeleteAllConversation()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("DeleteAllConversation");
        }

        /// <summary>
        /// Builds one JSON object with a single "members" array, in the order of strArr. Duplicates
        /// are kept, and an empty array gives an empty members list. A null array throws in the
        /// foreach.
        /// </summary>
        private string MakeJsonStrFromStringArr(string[] strArr)
        {
            SimpleJSON.JSONClass groupMemberJObj = new SimpleJSON.JSONClass();
            SimpleJSON.JSONArray membersArr = new SimpleJSON.JSONArray();

            foreach (string memberUserName in strArr)
            {
                membersArr.Add(new SimpleJSON.JSONData(memberUserName));
            }

            groupMemberJObj.Add("members", membersArr);

            return groupMemberJObj.ToString();
        }

        /// <summary>
        /// Creates a private group.
        /// </summary>
        /// <param name='groupName'>
        /// Group name.
        /// </param>
        /// <param name='description'>
        /// Group description.
        /// </param>
        /// <param name='membersNamesJson'>
        /// Members names' array json.
        /// </param>
        /// <param name='allowInvite'>
        /// Allow member to invite others.
        /// </param>
        /// <param name='maxUser'>
        /// The Max users can be in the group.
        /// </param>
        public void CreatePrivateGroup(string groupName, string description, 
                                       string[] membersNamesJson,
                                       bool allowInvite, int maxUser = 0)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The flag crosses to Java as "1" or "0".
            string allowInviteStr = allowInvite ? "1" : "0";

            // Negative limits count as 0, and 0 means no limit is passed. Example: -5 and 0 both
            // take the four-argument call, while 200 takes the five-argument call with "200".
            if (maxUser < 0)
            {
                maxUser = 0;
            }

            if (maxUser == 0)
            {
                _oblavelEmChatJavaObj.Call("CreatePrivateGroup", groupName, description,
                                             MakeJsonStrFromStringArr(membersNamesJson), allowInviteStr);
            }
            else
            {
                // This string must match the Java method name exactly as spelled. It is a
                // different name from the one used in CreatePublicGroup's branch.
                _oblavelEmChatJavaObj.Call("CreatePrivatrGroupMaxUsers", groupName, description,
                                             MakeJsonStrFromStringArr(membersNamesJson),
                                             allowInviteStr, maxUser.ToString());
            }
        }

        /// <summary>
        /// Creates a public group.
        /// </summary>
        /// <param name='groupName'>
        /// Group name.
        /// </param>
        /// <param name='description'>
        /// Group description.
        /// </param>
        /// <param name='membersNamesJson'>
        /// Members names' array json.
        /// </param>
        /// <param name='approvalRequired'>
        /// If setAprroval needed .
        /// </param>
        /// <param name='maxUser'>
        /// Max users .
        /// </param>
        public void CreatePublicGroup(string groupName, string description, 
                                      string[] membersNamesJson, 
                                      bool approvalRequired, int maxUser = 0)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The flag crosses to Java as "1" or "0".
            string approve = approvalRequired ? "1" : "0";

            // Clamped the same way as in CreatePrivateGroup: below 0 becomes 0, and 0 selects the
            // call without a limit.
            if (maxUser < 0)
            {
                maxUser = 0;
            }

            if (maxUser == 0)
            {
                _oblavelEmChatJavaObj.Call("CreatePublicGroup", groupName, description,
                                             MakeJsonStrFromStringArr(membersNamesJson),
                                             approve);
            }
            else
            {
                _oblavelEmChatJavaObj.Call("CreatePublicGroupMaxUser", groupName, description, 
                           MakeJsonStrFromStringArr(membersNamesJson),
                           approve, maxUser.ToString());
            }
        }

        /// <summary>
        /// Adds the user to group, In case of User is already a member of the group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='membersNames'>
        /// Members names.
        /// </param>
        public void AddUserToGroup(string groupId, string[] membersNames)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }


            // Member names travel as one JSON string built by MakeJsonStrFromStringArr, not as a
            // Java array.
            _oblavelEmChatJavaObj.Call("AddUserToGroup", groupId, MakeJsonStrFromStringArr(membersNames));
        }

        /// <summary>
        /// Invite user to group in case of the User is not a member of group or maxusers reach.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='membersNames'>
        /// Members names.
        /// </param>
        /// <param name='reason'>
        /// Reason.
        /// </param>
        public void PrivateInviteUser(string groupId, string[] membersNames, string reason)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }


            // The names are sent as JSON, as in AddUserToGroup, with reason passed through as
            // given.
            _oblavelEmChatJavaObj.Call("PrivateInviteUser", groupId, 
                       MakeJsonStrFromStringArr(membersNames), reason);
        }

        /// <summary>
        /// Removes the user from private group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='userName'>
        /// Owner or Admin user name. To remove any user from the group.
        /// </param>
        public void RemoveUserFromGroup(string groupId, string userName)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("RemoveUserFromGroup", groupId, userName);
        }

        /// <summary>
        /// Join the specified public group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void JoinGroup(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("JoinGroup", groupId);
        }
        /// <summary>
        /// Applies for join public group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='msg'>
        /// Message to owner to apply joining.
        /// </param>
        public void ApplyJoinToGroup(string groupId, string msg)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("ApplyJoinToGroup", groupId, msg);
        }

        /// <summary>
        /// Exits the group from private or public group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void ExitFromGroup(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("ExitFromGroup", groupId);
        }

        /// <summary>
        /// Need to be only called by Group Owner.
        /// </summary>
        /// Exits the group and delete.
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void ExitAndDeleteGroup(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("ExitAndDeleteGroup", groupId);
        }

        /// <summary>
        /// Gets the groups from server.
        /// 
        /// The Callback would be :
        /// OnGetGroupsFromServerSuccess or OnGetGroupsFromServerFailed
        /// </summary>
        public void GetGroupsFromServer()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("GetGroupsFromServer");
        }

        /// <summary>
        /// Gets the public groups from server.
        /// 
        /// The Callback would be :
        /// OnGetPublicGroupsFromServerFailed or OnGetPublicGroupsFromServerSuccess
        /// </summary>
        public void GetPublicGroupsFromServer()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("GetPublicGroupsFromServer");
        }

        /// <summary>
        /// Changes the group name.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='newGroupName'>
        /// New group name.
        /// </param>
        public void ChangeGroupName(string groupId, string newGroupName)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("ChangeGroupName", groupId, newGroupName);
        }

        /// <summary>
        /// Gets the specific group from server.
        /// </summary>
        /// Callback to be called would be :
        /// OnGetSpecificGroupCallBack
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void GetSpecificGroupFromServer(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("GetSpecificGroupFromServer", groupId);
        }

        /// <summary>
        /// Blocks group message.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void BlockGroupMsg(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("BlockGroupMsg", groupId);
        }

        /// <summary>
        /// UnBlock the group message.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void UnBlockGroupMessage(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // The Java name spells "Unblock" while this wrapper spells "UnBlock". The string must
            // match the Java side.
            _oblavelEmChatJavaObj.Call("UnblockGroupMessage", groupId);
        }

        /// <summary>
        /// Blocks the user from group.
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        /// <param name='userName'>
        /// User name.
        /// </param>
        public void BlockUserFromGroup(string groupId, string userName)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("BlockUserFromGroup", groupId, userName);
        }

        /// <summary>
        /// UNs the block user from group.
        /// </summary>
        /// <param name='groupId'>
        /// Identifier.
        /// </param>
        /// <param name='userName'>
        /// User name.
        /// </param>
        public void UnBlockUserFromGroup(string groupId, string userName)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // Here the Java name keeps "UnBlock", unlike UnblockGroupMessage above.
            _oblavelEmChatJavaObj.Call("UnBlockUserFromGroup", groupId, userName);
        }

        /// <summary>
        /// Gets the blocked users.
        /// 
        /// Callback to be called would be :
        /// OnGetBlockedUsersCallBack(TbEmSimpleResult result, string[] users)
        /// </summary>
        /// <param name='groupId'>
        /// Group identifier.
        /// </param>
        public void GetBlockedUsers(string groupId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (!_isInit)
            {
                TurboLog("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            _oblavelEmChatJavaObj.Call("GetBlockedUsers", groupId);
        }

        /// <summary>
        /// Shows the alert view.
        /// </summary>
        /// <param name='msg'>
        /// Message.
        /// </param>
        /// <param name='option'>
        /// Option : Short(0)/Long(1).
        /// </param>
        public void ShowAlertView(string msg, AlertViewDuration option = AlertViewDuration.Short)
        {
            // Off Android no alert is shown. TurboLog still writes to the Unity log and the test
            // hook there.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }
            // Plain Debug.Log is used here, not TurboLog. TurboLog calls ShowAlertView, so before
            // Init the two would call each other without end.
            if (!_isInit)
            {
                Debug.Log("OblavelEmChat :: Initialization Required Before Calling it");
                return;
            }

            // This is posted to the activity's UI thread because Android shows toasts and other
            // views only from that thread. The lambda runs later, after this method has returned,
            // using the captured msg and option. _uPlayerActivityContext is set only by Init, and
            // the _isInit check above ensures it is there.
            _uPlayerActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                switch (option)
                {
                    case AlertViewDuration.Short:
                        // The two durations map to two separate Java methods, ShowAlertView_S and
                        // ShowAlertView_L.
                        _oblavelEmChatJavaObj.Call("ShowAlertView_S", msg);
                        break;
                    case AlertViewDuration.Long:
                        _oblavelEmChatJavaObj.Call("ShowAlertView_L", msg);
                        break;
                    // Any option outside the two named members, such as an integer cast to the
                    // enum, gets the long display.
                    default:
                        _oblavelEmChatJavaObj.Call("ShowAlertView_L", msg);
                        break;
                }

                return;
            }));
        }

        /// <summary>
        /// These are the callback signatures for results delivered from the Java side. The doc
        /// comments above name which one each call reports through.
        /// </summary>
        public delegate void OnConversationListChanged(TbEmMsgData messageData);
        public delegate void OnGetBlockedUsersCallBack(TbEmSimpleResult result, string[] users);
        public delegate void OnGetGroupsFromServerFailed(int errorCode, string msg);
        public delegate void OnGetGroupsFromServerSuccess(TbEmGroup[] groups);
        public delegate void OnGetPublicGroupsFromServerFailed(int errorCode, string msg);
        public delegate void OnGetPublicGroupsFromServerSuccess(TbEmGroupInfo[] groups);
        public delegate void OnGetSpecificGroupCallBack(TbEmSimpleResult result, TbEmGroup group);
        public delegate void OnGroupApplicationAccept(string groupId, string groupName, string accepter);
        public delegate void OnGroupApplicationDeclined(string groupId, string groupName, string decliner, string reason);
        public delegate void OnGroupApplicationReceived(string groupId, string groupName, string applyer, string reason);
        public delegate void OnGroupDestroy(string groupId, string groupName);
        public delegate void OnGroupInvitationAccpted(string groupId, string inviter, string reason);
        public delegate void OnGroupInvitationDeclined(string groupId, string invitee, string reason);
        public delegate void OnGroupInvitationReceived(string groupId, string groupName, string inviter, string reason);
        public delegate void OnGroupUserRemoved(string groupId, string groupName);
        public delegate void OnLogInCompleted(CallBackResult logInResult, int progressOrErrorCode, string msg);
        public delegate void OnLogOutCompleted(CallBackResult logOutResult, int progressOrErrorCode, string msg);
        public delegate void OnReceivedCmdMessage(TbEmMsgData messageData);
        public delegate void OnReceivedDeliveredAck(TbEmMsgData messageData);
        public delegate void OnReceivedNewMessage(TbEmMsgData messageData);
        public delegate void OnReceivedOfflineMessage(TbEmMsgData[] messageData);
        public delegate void OnReceivedReadAck(TbEmMsgData messageData);
        public delegate void OnRegisterNewUserCompleted(RegisterNewUserResult result, string msg);
        public delegate void OnRequestedMessagesReturned(TbEmReturnedMessagesCase returnedMsgCase, TbEmMsgData[] messageData);
        public delegate void OnSendFileMessageCompleted(CallBackResult Result, int progressOrErrorCode, string msg);
        public delegate void OnSendImageMessageCompleted(CallBackResult Result, int progressOrErrorCode, string msg);
        public delegate void OnSendLocationMessageCompleted(CallBackResult Result, int progressOrErrorCode, string msg);
        public delegate void OnSendTxtMessageCompleted(CallBackResult Result, int progressOrErrorCode, string msg);
        public delegate void OnSendVoiceMessageCompleted(CallBackResult Result, int progressOrErrorCode, string msg);
        public delegate void OnUserAccountConnectionStateChanged(UserEmAccountConnectionState state, string msg);
        public delegate void OnUserContactInvitationUpdated(ContactInvitationUpdateState state, string contactName, string reasonMsg);
        public delegate void OnUserContactsUpdated(ContactsUpdateState state, string[] contactNames);
    }
}
