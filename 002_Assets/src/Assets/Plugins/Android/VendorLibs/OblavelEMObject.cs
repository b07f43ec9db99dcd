/*
 * Wraps OblavelEmChat in a Unity MonoBehaviour singleton and carries data in both directions. On
 * the way out, public instance methods turn enums, numbers and flags into strings where needed and
 * forward everything to one shared static OblavelEmChat. On the way in, private handlers take
 * string payloads, split them on SepStr or parse them with SimpleJSON, build enums and objects
 * such as TbEmMsgData and TbEmGroup, and raise the matching public static events. Default static
 * handlers, attached when the singleton is built, log each event through TurboLog. Read Singleton
 * before anything else, because it creates the chat instance that the other members use.
 */
using SimpleJSON;

using UnityEngine;

namespace Oblavel
{
    /// <summary>
    /// Almost all state is static, so the chat wrapper, the events and the debug hook are shared by
    /// every instance of the component. Only _contactNames belongs to an instance.
    /// </summary>
    public class OblavelEMObject : MonoBehaviour
    {
        /// <summary>
        /// Separator for the plain-text callback payloads. Each handler splits on this one
        /// character, so "1|0|done" gives three fields. If a message part itself contains the
        /// separator, it is cut into further fields, and handlers read only the leading indexes
        /// they need.
        /// </summary>
        const string SepStr = "|";
        #region --EmChat API public--

        /*Debug object which can be passed on from user*/
        public static System.Action<string> _testDebugResult = null;

        /*A static singleton of  OblavelEmChat for internal use in this class*/
        private static OblavelEmChat _oblavelEmChat;

        /*Oblavel's Singleton instance*/
        private static OblavelEMObject _oblavelEmObject;

        /// <summary>
        /// Builds the shared object on first use. It first looks for an existing component in the
        /// loaded scenes and creates a new GameObject only when none is found. In both cases it
        /// then creates the chat wrapper and runs the extra setup.
        /// </summary>
        public static OblavelEMObject Singleton
        {
            get
            {
                // Unity's null comparison also reports a destroyed component as null. So this
                // branch runs again after the object is destroyed, replacing _oblavelEmChat and
                // repeating the setup.
                if (_oblavelEmObject == null)
                {
                    // Reuses a component already present in a loaded scene, so a placed instance
                    // takes priority over creating a new one.
                    _oblavelEmObject = FindObjectOfType<OblavelEMObject>();
                    if (_oblavelEmObject == null)
                    {
                        GameObject container = new GameObject("OblavelEMObject");
                        _oblavelEmObject = container.AddComponent<OblavelEMObject>();
                    }
                        // This is the only place _oblavelEmChat is assigned. IsInit, Initialize,
                        // every forwarding method and TurboLog therefore rely on Singleton having
                        // been read first.
                        _oblavelEmChat = new OblavelEmChat();
                        // Keeps the GameObject, whether found or created, alive across scene
                        // loads, so a scene change does not destroy it and send the getter back
                        // through this branch.
                        DontDestroyOnLoad(_oblavelEmObject.gameObject);

                        //Additional Set ups
                        ExtraSetUp();
                }

                return _oblavelEmObject;
            }
        }

        /// <summary>
        /// Returns the wrapper's own P_IsInit flag. Nothing in this class sets it, so it reflects
        /// only what Initialize triggered inside OblavelEmChat.
        /// </summary>
        public bool IsInit()
        {
            return _oblavelEmChat.P_IsInit;
        }

        
        /// <summary>
        /// Call only after reading Singleton. The flag defaults to false and is forwarded as a
        /// bool, unlike most arguments here, which are converted to strings first.
        /// </summary>
        public void Initialize(bool isDebug = false)
        {
            _oblavelEmChat.Init(isDebug);
        }

        /// <summary>
        /// Show android Toast (Alert View)
        /// </summary>
        /// <param name="msg">Message as a string</param>
        /// <param name="option">Toast duration</param>
        public void ShowAlertView(string msg, AlertViewDuration option = AlertViewDuration.Short)
        {
            _oblavelEmChat.ShowAlertView(msg, option);
        }

        /// <summary>
        /// Forwards the user name and password unchanged to the wrapper's
        /// RigisterNewUser_Unauthorized. No check for null or empty values is made at this level.
        /// </summary>
        public void RegisterNewUser_Unauthorized(string userName, string passWord)
        {
            _oblavelEmChat.RigisterNewUser_Unauthorized(userName, passWord);
        }

        public void SetAutoLogin(bool autoLogin)
        {
            _oblavelEmChat.SetAutoLogin(autoLogin);
        }

        public void LoadAllGroups()
        {
            _oblavelEmChat.LoadAllGroups();
        }

        public void LoadAllConversations()
        {
            _oblavelEmChat.LoadAllConversations();
        }

        /// <summary>
        /// Credentials are passed through exactly as given. The outcome is not returned here; it
        /// comes back as a payload to one of the handler methods below.
        /// </summary>
        public void LogIn(string userName, string passWord)
        {
            _oblavelEmChat.LogIn(userName, passWord);
        }

        public void LogOut()
        {
            _oblavelEmChat.LogOut();
        }

        /// <summary>
        /// Sends the enum's underlying integer as decimal text rather than its name, so a member
        /// whose value is 1 travels as "1". Renumbering TbEmMsgChatType therefore changes what the
        /// wrapper receives.
        /// </summary>
        private string ChatTypeToString(TbEmMsgChatType chatType)
            => ((int)chatType).ToString();

        /// <summary>
        /// The text content is passed untouched. Only the chat type is converted, through
        /// ChatTypeToString, which every send method in this group shares.
        /// </summary>
        public void SendTxtMessage(string userIdOrGrpId, TbEmMsgChatType chatType, string msgContent)
        {
            _oblavelEmChat.SendTxtMessageTo(userIdOrGrpId, ChatTypeToString(chatType), msgContent);
        }

        public void SendVoiceMessage(string userIdOrGrpId, TbEmMsgChatType chatType, string voiceFilePath, int voiceLength)
        {
            // The length becomes plain decimal digits, for example 15 becomes "15", with a leading
            // minus sign only for negative values.
            string voiceLengthStr = voiceLength.ToString();
            _oblavelEmChat.SendVoiceMessageTo(userIdOrGrpId, ChatTypeToString(chatType), voiceFilePath, voiceLengthStr);
        }

        public void SendImageMessage(string userIdOrGrpId, TbEmMsgChatType chatType, string filePath, bool sendOriginalImage = false)
        {
            // Encodes the flag as "1" or "0", so the default false sends "0".
            string sendOriginalImageStr = sendOriginalImage ? "1" : "0";
            _oblavelEmChat.SendImgMessageTo(userIdOrGrpId, ChatTypeToString(chatType), filePath, sendOriginalImageStr);
        }

        public void SendLocationMessage(string userIdOrGrpId, TbEmMsgChatType chatType, string locationAddress, double latitude, double longtitude)
        {
            // Composite formatting without a provider uses the current culture. On a device whose
            // culture uses a comma as decimal separator, 12.5 is sent as "12,5"; the same applies
            // to the longitude below.
            string latitudeStr = string.Format("{0}", latitude);
            string longtitudeStr = string.Format("{0}", longtitude);
            _oblavelEmChat.SendLocMessageTo(userIdOrGrpId, ChatTypeToString(chatType), locationAddress, latitudeStr, longtitudeStr);
        }

        public void SendFileMessage(string userIdOrGrpId, TbEmMsgChatType chatType, string filePath)
        {
            _oblavelEmChat.SendFileMessageTo(userIdOrGrpId, ChatTypeToString(chatType), filePath);
        }

        public void GetAllMessages(string userIdOrGrpId)
        {
            _oblavelEmChat.GetAllMessages(userIdOrGrpId);
        }

        public void GetMoreMessagesFromDB(string userIdOrGrpId, string startMsgId, int pageSize)
        {
            // The page size goes over as decimal text, for example 20 becomes "20". startMsgId is
            // forwarded as given, with no check that it names an existing message.
            _oblavelEmChat.GetMoreMessagesFromDB(userIdOrGrpId, startMsgId, pageSize.ToString());
        }

        public void GetMoreGroupMessagesFromDB(string userIdOrGrpId, string startMsgId, int pageSize)
        {
            // Uses the same conversion as GetMoreMessagesFromDB but goes to the wrapper's
            // group-specific variant, so callers must pick the method that matches the id they
            // pass.
            _oblavelEmChat.GetMoreGroupMessagesFromDB(userIdOrGrpId, startMsgId, pageSize.ToString());
        }

        /// <summary>
        /// Unlike most methods here, this returns a value synchronously from the wrapper instead of
        /// through an event.
        /// </summary>
        public int GetUnReadMessageCount(string userIdOrGrpId)
        {
            return _oblavelEmChat.GetUnReadMsgCount(userIdOrGrpId);
        }

        /// <summary>
        /// Marks a single conversation keyed by user or group id, whereas MarkAllMessagesAsRead
        /// below takes no id and goes to a different wrapper call.
        /// </summary>
        public void MarkAllMessageAsRead(string userIdOrGrpId)
        {
            _oblavelEmChat.MarkAllMsgWithUserAsRead(userIdOrGrpId);
        }

        public void MarkAllMessagesAsRead()
        {
            _oblavelEmChat.MarkAllMsgAsRead();
        }

        public int GetMsgCountWithUser(string userIdOrGrpId)
        {
            return _oblavelEmChat.GetMsgCountWithUser(userIdOrGrpId);
        }

        /// <summary>
        /// Forwards to ClearConversation. DeleteEntireConversationWithUser below sends the same id
        /// to a separate wrapper call, DeleteEntireConversation.
        /// </summary>
        public void ClearConversationWithUser(string userIdOrGrpId)
        {
            _oblavelEmChat.ClearConversation(userIdOrGrpId);
        }

        public void DeleteEntireConversationWithUser(string userIdOrGrpId)
        {
            _oblavelEmChat.DeleteEntireConversation(userIdOrGrpId);
        }

        /// <summary>
        /// Takes both the conversation id and the message id; neither is checked here before
        /// forwarding.
        /// </summary>
        public void DeleteMsgInConversationWithUser(string userIdOrGrpId, string msgId)
        {
            _oblavelEmChat.DeleteMsgInConversation(userIdOrGrpId, msgId);
        }

        public void DeleteAllConversation()
        {
            _oblavelEmChat.DeleteAllConversation();
        }

        /// <summary>
        /// Members go over as a string array rather than one joined string, and maxUser stays an
        /// int. With the default 0, the wrapper receives 0 unchanged.
        /// </summary>
        public void CreatePrivateGroup(string groupName, string description,
            string[] membersNamesJson, bool allowInvite, int maxUser = 0)
        {
            _oblavelEmChat.CreatePrivateGroup(groupName, description,
                                membersNamesJson, allowInvite, maxUser);
        }
        
        /// <summary>
        /// Matches CreatePrivateGroup except that the flag forwarded is approvalRequired instead of
        /// allowInvite.
        /// </summary>
        public void CreatePublicGroup(string groupName, string description,
            string[] membersNamesJson, bool approvalRequired, int maxUser = 0)
        {
            _oblavelEmChat.CreatePublicGroup(groupName, description,
                                membersNamesJson, approvalRequired, maxUser);
        }

        /// <summary>
        /// Forwards to the wrapper's AddUserToGroup with the name array exactly as given.
        /// </summary>
        public void AddUserToGroupAdmin(string groupId, string[] membersNames)
        {
            _oblavelEmChat.AddUserToGroup(groupId, membersNames);
        }

        /// <summary>
        /// Forwards to PrivateInviteUser with the reason text attached to the invitation.
        /// </summary>
        public void InviteUserToPrivateGrp(string groupId, string[] membersNamesJson, string reason)
        {
            _oblavelEmChat.PrivateInviteUser(groupId, membersNamesJson, reason);
        }

        public void RemoveUserFromGroup(string groupId, string userName)
        {
            _oblavelEmChat.RemoveUserFromGroup(groupId, userName);
        }

        /// <summary>
        /// Sends only the group id. ApplyJoinToGroup below also sends a message text.
        /// </summary>
        public void JoinGroup(string groupId)
        {
            _oblavelEmChat.JoinGroup(groupId);
        }

        public void ApplyJoinToGroup(string groupId, string msg)
        {
            _oblavelEmChat.ApplyJoinToGroup(groupId, msg);
        }

        /// <summary>
        /// ExitFromGroup and ExitAndDeleteGroup call separate wrapper methods with the same id.
        /// </summary>
        public void ExitFromGroup(string groupId)
        {
            _oblavelEmChat.ExitFromGroup(groupId);
        }

        public void ExitAndDeleteGroup(string groupId)
        {
            _oblavelEmChat.ExitAndDeleteGroup(groupId);
        }

        /// <summary>
        /// results in OblavelEmChat.OnGetGroupsFromServerSuccess
        /// </summary>
        public void GetGroupsFromServer()
        {
            _oblavelEmChat.GetGroupsFromServer();
        }

        /// <summary>
        /// results in OblavelEmChat.OnGetPublicGroupsFromServerSuccess
        /// </summary>
        public void GetPublicGroupsFromServer()
        {
            _oblavelEmChat.GetPublicGroupsFromServer();
        }

        public void ChangeGroupName(string groupId, string newGroupName)
        {
            _oblavelEmChat.ChangeGroupName(groupId, newGroupName);
        }

        /// <summary>
        /// results in OblavelEmChat.OnGetSpecificGroupResult
        /// </summary>
        public void GetSpecificGroupFromServer(string groupId)
        {
            _oblavelEmChat.GetSpecificGroupFromServer(groupId);
        }

        /// <summary>
        /// BlockGroupMsg and UnblockGroupMessage take only a group id, while the user variants
        /// below also take a user name.
        /// </summary>
        public void BlockGroupMsg(string groupId)
        {
            _oblavelEmChat.BlockGroupMsg(groupId);
        }

        public void UnblockGroupMessage(string groupId)
        {
            _oblavelEmChat.UnBlockGroupMessage(groupId);
        }

        public void BlockUserFromGroup(string groupId, string userName)
        {
            _oblavelEmChat.BlockUserFromGroup(groupId, userName);
        }

        public void UnBlockUserFromGroup(string groupId, string userName)
        {
            _oblavelEmChat.UnBlockUserFromGroup(groupId, userName);
        }

        /// <summary>
        /// results in OblavelEmChat.GetBlockedUsersCallBack
        /// </summary>
        public void GetBlockedUsers(string groupId)
        {
            _oblavelEmChat.GetBlockedUsers(groupId);
        }

        #endregion

        #region --EmChat API results handling--

                /********************************** Internal EmChat Callback Methods ********************************************/

        void OnRegisterNewUserCallBack(string callBack)
        {
            // Field 0 is an integer cast to RegisterNewUserResult and field 1 is the message, so
            // "0|ok" yields result value 0 and message "ok". The split runs before the subscriber
            // check. A payload with no separator has no field 1, which throws once a handler is
            // attached, and a non-numeric field 0 makes int.Parse throw FormatException.
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onRegisterNewUserCompleted != null)
            {
                _onRegisterNewUserCompleted((RegisterNewUserResult)(int.Parse(strCallBacks[0])), strCallBacks[1]);
            }
        }

        /// <summary>
        /// Expects three fields: the result, an integer that is a progress value or an error code,
        /// and a message. "1|40|Connecting" gives CallBackResult value 1, the number 40 and
        /// "Connecting".
        /// </summary>
        void OnLogInCallBack(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onLogInCompleted != null)
            {
                _onLogInCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        /// <summary>
        /// Two fields: an integer cast to UserEmAccountConnectionState, then a message.
        /// </summary>
        void OnUserConnectionChanged(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onUserAccountConnectionStateChanged != null)
            {
                _onUserAccountConnectionStateChanged((UserEmAccountConnectionState)(int.Parse(strCallBacks[0])), strCallBacks[1]);
            }
        }

        /// <summary>
        /// Uses the same three-field layout and parsing as OnLogInCallBack, raised on
        /// _onLogOutCompleted.
        /// </summary>
        void OnLogOutCallBack(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onLogOutCompleted != null)
            {
                _onLogOutCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        /// <summary>
        /// Field 0 holds the update state and field 1 holds JSON with a UserNames array. For
        /// example, {"UserNames":["a","b"]} becomes the array ["a","b"].
        /// </summary>
        void OnContactsUpdated(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());

            string[] userList = null;
            try
            {
                var parsedResult = JSON.Parse(strCallBacks[1]);
                     var users   = parsedResult["UserNames"].AsArray;
                     userList = new string[users.Count];
                    for (int i = 0; i < users.Count; i++)
                    {
                        // .Value reads each array entry as its string form.
                        userList[i]= users[i].Value;
                    }
            }
            catch (System.Exception ex)
            {
                // Any exception while reading the JSON is reported only through _testDebugResult,
                // if set. The names then fall back to an empty array, so subscribers never receive
                // null from this handler.
                if (_testDebugResult!= null)
                {
                    _testDebugResult("Parse User list Error: " + ex.Message);
                }
                userList = new string[0];
            }

            if (_onUserContactsUpdated != null)
            {
                // The state is parsed outside the try, so a non-numeric field 0 still throws from
                // this method.
                _onUserContactsUpdated((ContactsUpdateState)(int.Parse(strCallBacks[0])), userList);
            }
        }

        /// <summary>
        /// Three fields: the state as an integer, the contact name, and the reason message.
        /// </summary>
        void OnInvitationUpdated(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onUserContactInvitationUpdated != null)
            {
                _onUserContactInvitationUpdated(
                    (ContactInvitationUpdateState)(int.Parse(strCallBacks[0])), strCallBacks[1], strCallBacks[2]);
            }
        }

        /// <summary>
        /// Unlike the plain-text handlers, the whole payload is JSON: an EventType number and an
        /// EmMsgData object, which for offline messages holds an EmMsgList array. The raw text is
        /// echoed to _testDebugResult first.
        /// </summary>
        void OnEmNotifierEvent(string callBack)
        {
            if (_testDebugResult != null)
            {
                _testDebugResult("This is Event Callback: " + callBack);
            }
            var parsedResult = JSON.Parse(callBack);
            // EventType is read before the try. A malformed payload or non-numeric EventType
            // therefore throws out of this method instead of reaching the catch below.
            TbEmMsgEventType eventType = (TbEmMsgEventType)(int.Parse(parsedResult["EventType"].Value));
            try
            {
                var emMsg = parsedResult["EmMsgData"];

                TbEmMsgData emMsgData = null;
                TbEmMsgData[] emMsgDataArray = null;

                // Offline events carry a list while every other type carries one message, so only
                // one of emMsgData and emMsgDataArray is ever filled.
                if (eventType == TbEmMsgEventType.OfflineMessage)
                {
                    var emMsgArray = emMsg["EmMsgList"];
                    // An empty list leaves emMsgDataArray null, so _onReceivedOfflineMessage
                    // subscribers can receive null rather than an empty array.
                    // ParseJsonToEmMsgArray below instead returns an empty array.
                    if (emMsgArray.Count > 0)
                    {
                        emMsgDataArray = new TbEmMsgData[emMsgArray.Count];
                        for (int i = 0; i < emMsgArray.Count; i++)
                        {
                            emMsgDataArray[i] = new TbEmMsgData(emMsgArray[i]);
                        }
                    }
                }
                else
                {
                    // Built for every non-offline type, including values the switch does not
                    // handle; for those, the object is dropped.
                    emMsgData = new TbEmMsgData(emMsg);
                }

                // Each case raises exactly one event, and only when that event has subscribers.
                switch (eventType)
                {
                    case TbEmMsgEventType.NewMessage:
                        {
                            if (_onReceivedNewMessage != null)
                            {
                                _onReceivedNewMessage(emMsgData);
                            }
                        }
                        break;
                    case TbEmMsgEventType.DeliveryAck:
                        {
                            if (_onReceivedDeliveredAck != null)
                            {
                                _onReceivedDeliveredAck(emMsgData);
                            }
                        }
                        break;
                    case TbEmMsgEventType.NewCMDMessage:
                        {
                            if (_onReceivedCmdMessage != null)
                            {
                                _onReceivedCmdMessage(emMsgData);
                            }
                        }
                        break;
                    case TbEmMsgEventType.ReadAck:
                        {
                            if (_onReceivedReadAck != null)
                            {
                                _onReceivedReadAck(emMsgData);
                            }
                        }
                        break;
                    case TbEmMsgEventType.OfflineMessage:
                        {
                            if (_onReceivedOfflineMessage != null)
                            {
                                _onReceivedOfflineMessage(emMsgDataArray);
                            }
                        }
                        break;
                    case TbEmMsgEventType.ConversationListChanged:
                        {
                            if (_onConversationListChanged != null)
                            {
                                _onConversationListChanged(emMsgData);
                            }
                        }
                        break;
                    // Event types outside the listed cases are ignored without any log.
                    default: break;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from building TbEmMsgData and from any subscriber all land here. They
                // go only to _testDebugResult, so with no hook set they leave no trace.
                if (_testDebugResult != null)
                {
                    _testDebugResult(ex.Message);
                }
            }
        }

        /// <summary>
        /// The group notifications from here to onApplicationDeclined share one shape: a JSON
        /// object whose named string fields are passed positionally to the event, here groupId,
        /// groupName, inviter and reason. Parsing runs before the subscriber check.
        /// </summary>
        void onInvitationReceived(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupInvitationReceived != null)
            {
                _onGroupInvitationReceived(parsedResult["groupId"].Value,
                    parsedResult["groupName"].Value, parsedResult["inviter"].Value,
                    parsedResult["reason"].Value);
            }
        }

        /// <summary>
        /// Reads groupId, inviter and reason; no groupName field is read from this payload.
        /// </summary>
        void onInvitationAccpted(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupInvitationAccpted != null)
            {
                _onGroupInvitationAccpted(parsedResult["groupId"].Value,
                    parsedResult["inviter"].Value, parsedResult["reason"].Value);
            }
        }

        /// <summary>
        /// Reads invitee where onInvitationAccpted reads inviter, again with no groupName.
        /// </summary>
        void onInvitationDeclined(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupInvitationDeclined != null)
            {
                _onGroupInvitationDeclined(parsedResult["groupId"].Value,
                    parsedResult["invitee"].Value, parsedResult["reason"].Value);
            }

        }

        /// <summary>
        /// Reads only groupId and groupName.
        /// </summary>
        void onUserRemoved(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupUserRemoved != null)
            {
                _onGroupUserRemoved(parsedResult["groupId"]
                    .Value, parsedResult["groupName"].Value);
            }
        }

        void onGroupDestroy(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupDestroy != null)
            {
                _onGroupDestroy(parsedResult["groupId"].Value, parsedResult["groupName"].Value);
            }
        }

        /// <summary>
        /// Reads applyer and reason alongside groupId and groupName.
        /// </summary>
        void onApplicationReceived(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupApplicationReceived != null)
            {
                _onGroupApplicationReceived(parsedResult["groupId"].Value,
                    parsedResult["groupName"].Value, parsedResult["applyer"].Value,
                    parsedResult["reason"].Value);
            }
        }

        /// <summary>
        /// Reads three fields, ending with accepter, and no reason.
        /// </summary>
        void onApplicationAccept(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupApplicationAccept != null)
            {
                _onGroupApplicationAccept(parsedResult["groupId"]
                    .Value, parsedResult["groupName"].Value, parsedResult["accepter"]
                    .Value);
            }
        }

        /// <summary>
        /// Reads four fields: groupId, groupName, decliner and reason.
        /// </summary>
        void onApplicationDeclined(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            if (_onGroupApplicationDeclined != null)
            {
                _onGroupApplicationDeclined(
                    parsedResult["groupId"].Value, parsedResult["groupName"].Value,
                    parsedResult["decliner"].Value, parsedResult["reason"].Value);
            }
        }

        /// <summary>
        /// The five send-completion handlers from here to OnSendFileMsgDone share OnLogInCallBack's
        /// three-field layout; only the event raised differs. "2|75|uploading" would give
        /// CallBackResult value 2, the number 75 and "uploading".
        /// </summary>
        void OnSendTxtMsgDone(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onSendTxtMessageCompleted != null)
            {
                _onSendTxtMessageCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        /// <summary>
        /// Voice send result, parsed with the same layout as text.
        /// </summary>
        void OnSendVoiceMsgDone(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onSendVoiceMessageCompleted != null)
            {
                _onSendVoiceMessageCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        /// <summary>
        /// Image send result, parsed with the same layout.
        /// </summary>
        void OnSendImgMsgDone(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onSendImageMessageCompleted != null)
            {
                _onSendImageMessageCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        void OnSendLocMsgDone(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onSendLocationMessageCompleted != null)
            {
                _onSendLocationMessageCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        void OnSendFileMsgDone(string callBack)
        {
            string[] strCallBacks = callBack.Split(SepStr.ToCharArray());
            if (_onSendFileMessageCompleted != null)
            {
                _onSendFileMessageCompleted((CallBackResult)(int.Parse(strCallBacks[0])), int.Parse(strCallBacks[1]), strCallBacks[2]);
            }
        }

        /// <summary>
        /// Shared by the three message-page handlers. It reads EmMsgList from the top level of the
        /// JSON and builds one TbEmMsgData per entry, keeping their order.
        /// </summary>
        TbEmMsgData[] ParseJsonToEmMsgArray(string callBack)
        {
            var parsedResult = JSON.Parse(callBack);
            var emMsgArray = parsedResult["EmMsgList"];

            // Starts as an empty array, so an empty or zero-length list returns zero items rather
            // than null.
            TbEmMsgData[] emMsgDataArray = new TbEmMsgData[0];

            if (emMsgArray.Count > 0)
            {
                emMsgDataArray = new TbEmMsgData[emMsgArray.Count];

                for (int i = 0; i < emMsgArray.Count; i++)
                {
                    emMsgDataArray[i] = new TbEmMsgData(emMsgArray[i]);
                }
            }
            return emMsgDataArray;
        }
        /// <summary>
        /// Parsing happens only when a subscriber exists, and the case value tells subscribers
        /// which request this page answers. There is no try block here, so malformed JSON throws
        /// from the handler.
        /// </summary>
        void OnAllMsgReturn(string callBack)
        {
            if (_onRequestedMessagesReturned != null)
            {
                _onRequestedMessagesReturned(TbEmReturnedMessagesCase.GotInitialDefaultAllMessages, ParseJsonToEmMsgArray(callBack));
            }
        }
        /// <summary>
        /// Same parse, tagged GotMoreMessagesFromDataBase.
        /// </summary>
        void OnMoreMsgReturn(string callBack)
        {
            if (_onRequestedMessagesReturned != null)
            {
                _onRequestedMessagesReturned(TbEmReturnedMessagesCase.GotMoreMessagesFromDataBase, ParseJsonToEmMsgArray(callBack));
            }
        }
        /// <summary>
        /// Same parse, tagged GotMoreGroupMessagesFromDataBase to separate group pages from
        /// one-to-one pages.
        /// </summary>
        void OnMoreGrpMsgReturn(string callBack)
        {
            if (_onRequestedMessagesReturned != null)
            {
                _onRequestedMessagesReturned(TbEmReturnedMessagesCase.GotMoreGroupMessagesFromDataBase, ParseJsonToEmMsgArray(callBack));
            }
        }

        /// <summary>
        /// Parses a groups array into TbEmGroup objects and raises _onGetGroupsFromServerSuccess
        /// once, with all of them.
        /// </summary>
        void OnGetGroupsSuccess(string callBack)
        {
            try
            {
                var parsedResult = JSON.Parse(callBack);
                    var groupJson = parsedResult["groups"].AsArray;
                    var groups = new TbEmGroup[groupJson.Count];
                    for (int i = 0; i < groupJson.Count; i++)
                    {
                        // Each element is turned back into text and parsed again, so TbEmGroup
                        // receives a freshly parsed node rather than the array element itself.
                        var group = JSONNode.Parse (groupJson [i].ToString ());
						groups[i] = new TbEmGroup(group);
                    }
                    // The event is raised inside the try, so an exception thrown by a subscriber
                    // is logged through TurboLog together with parse errors.
                    if (_onGetGroupsFromServerSuccess != null)
                    {
                        _onGetGroupsFromServerSuccess(groups);
                    }
            }
            catch (System.Exception ex)
            {
                // On any error, no event fires, neither success nor _onGetGroupsFromServerFailed;
                // the log line is the only trace.
                TurboLog("OnGetGroupsSuccess C# parse Data Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Two fields: an integer error code and a message, so "12|failed" gives 12 and "failed".
        /// </summary>
        void OnGetGroupsFailed(string callBack)
        {
            var parsedStr= callBack.Split(SepStr.ToCharArray());
            if (_onGetGroupsFromServerFailed != null)
            {
                _onGetGroupsFromServerFailed(int.Parse(parsedStr[0]), parsedStr[1]);
            }
        }

        /// <summary>
        /// Same structure as OnGetGroupsSuccess but builds TbEmGroupInfo objects for
        /// _onGetPublicGroupsFromServerSuccess.
        /// </summary>
        void OnGetPublicGroupsSuccess(string callBack)
        {
            try
            {
                var parsedResult = JSON.Parse( callBack);
                    var groupJson = parsedResult["groups"].AsArray;
                    var groups = new TbEmGroupInfo[groupJson.Count];
                    for (int i = 0; i < groupJson.Count; i++)
                    {
                        var group = JSONNode.Parse(groupJson[i].ToString());
                        groups[i] = new TbEmGroupInfo(group);
                    }
                    if (_onGetPublicGroupsFromServerSuccess != null)
                    {
                        _onGetPublicGroupsFromServerSuccess(groups);
                    }
            }
            catch (System.Exception ex)
            {
                TurboLog("OnGetPublicGroupsSuccess C# parse Data Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same two-field failure layout as OnGetGroupsFailed.
        /// </summary>
        void OnGetPublicGroupsFailed(string callBack)
        {
            var parsedStr= callBack.Split(SepStr.ToCharArray());
            if (_onGetPublicGroupsFromServerFailed != null)
            {
                _onGetPublicGroupsFromServerFailed(int.Parse(parsedStr[0]), parsedStr[1]);
            }
        }

        /// <summary>
        /// Field 0 is a result code where only 0 counts as success. Field 1, read only on success,
        /// is one group's JSON.
        /// </summary>
        void OnGetSpecificGroupResult(string callBack)
        {
            string[] eventResults = callBack.Split(SepStr.ToCharArray());

            TbEmSimpleResult result = TbEmSimpleResult.Failed;
            TbEmGroup group = null;
            int resultCode = int.Parse(eventResults[0]);
            // Any non-zero code yields Failed with a null group, and field 1 is never read.
            if (resultCode == 0)
            {
                result = TbEmSimpleResult.Success;

                try
                {
                    group = new TbEmGroup(JSONNode.Parse(eventResults[1]));

                }
                catch (System.Exception ex)
                {
                    // If parsing fails, result has already been set to Success while group stays
                    // null, so a subscriber can get Success with no group.
                    TurboLog("OnGetSpecificGroupResult C# parse Data Error: " + ex.Message);
                }
            }
            // Raised outside the try, so an exception from a subscriber propagates out of this
            // handler.
            if (_onGetSpecificGroupCallBack != null)
            {
                _onGetSpecificGroupCallBack(result, group);
            }
        }

        /// <summary>
        /// Follows the same result-code rule as OnGetSpecificGroupResult. On success, field 1 is a
        /// JSON array of user names, so ["u1","u2"] gives two entries.
        /// </summary>
        void GetBlockedUsersCallBack(string callBack)
        {
            /*Split result by SepStr*/
            string[] eventResults = callBack.Split(SepStr.ToCharArray());

            TbEmSimpleResult result = TbEmSimpleResult.Failed;
            string[] users=null;
            int resultCode = int.Parse(eventResults[0]);
            if (resultCode == 0)
            {
                result = TbEmSimpleResult.Success;

                try
                {
                    var blockUsersJson = JSONNode.Parse( eventResults[1]).AsArray;
                    users = new string[blockUsersJson.Count];
                    for (int i = 0; i < blockUsersJson.Count; i++)
                    {
                        users[i] = blockUsersJson[i].Value;
                    }
                }
                catch (System.Exception ex)
                {
                    // After a parse error, result stays Success and users may be null.
                    TurboLog("GetBlockedUsersCallBack C# parse Data Error: " + ex.Message);
                }

            }
            // On a non-zero code, users stays null and is paired with Failed.
            if (_onGetBlockedUsersCallBack != null)
            {
                _onGetBlockedUsersCallBack(result, users);
            }
        }

/****************************** Custom Callback Methods ***********************************/
        static void onRegisterNewUserCompleted(RegisterNewUserResult result, string msg)
        {
            // The default handlers from here down are attached by RegisterEvents and only log.
            // This one ignores the result value and logs the message alone.
            TurboLog(msg);
        }

        /// <summary>
        /// Logs each CallBackResult with its own label. The default branch covers values outside
        /// the three named members and prints the same text as Error.
        /// </summary>
        static void onLogInCompleted(CallBackResult logInResult, int progressOrErrorCode, string msg)
        {
            switch (logInResult)
            {
                case CallBackResult.Succeed:
                    TurboLog("LogIN Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("LogIN In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("LogIN ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("LogIN ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        /// <summary>
        /// Mirrors onLogInCompleted, with LogOUT labels.
        /// </summary>
        static void onLogOutCompleted(CallBackResult logOutResult, int progressOrErrorCode, string msg)
        {
            switch (logOutResult)
            {
                case CallBackResult.Succeed:
                    TurboLog("LogOUT Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("LogOUT In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("LogOUT ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("LogOUT ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        /// <summary>
        /// Ignores the state and logs only the message.
        /// </summary>
        static void onUserAccountConnectionStateChanged(UserEmAccountConnectionState state, string msg)
        {
            TurboLog(msg);
        }

        /// <summary>
        /// Logs one line per contact, so the empty array that OnContactsUpdated sends after a parse
        /// error logs nothing.
        /// </summary>
        static void onUserContactsUpdated(ContactsUpdateState state, string[] contactNames)
        {
            foreach (string contactName in contactNames)
            {
                TurboLog(state + " | Contact Names: " + contactName);
            }
        }

        /// <summary>
        /// Logs the name and reason; the state argument is not printed.
        /// </summary>
        static void onUserContactInvitationUpdated(ContactInvitationUpdateState state, string contactName, string reasonMsg)
        {
            TurboLog("InvitationUpdated: User: " + contactName + " Event: " + reasonMsg);
        }

        /// <summary>
        /// Builds one line naming thirteen TbEmMsgData properties in a fixed order, each shown
        /// through its default string form. Every message handler below uses it.
        /// </summary>
        static string ProcessDebugInfo(TbEmMsgData messageData)
            => string.Format("[ChatType:{0}], [Direction:{1}], [UserName:{2}], [From:{3}], [To:{4}], [MessageBody:{5}], [MessageTime:{6}], [MessageId:{7}], "
                         + "[Progress:{8}], [IsAcked:{9}], [IsDelivered:{10}], [Status:{11}], [Type:{12}]",
                                     messageData.ChatType, messageData.Direction
                                    , messageData.UserName, messageData.From, messageData.To, messageData.MessageBody, messageData.MessageTime, messageData.MessageId,
                                         messageData.Progress, messageData.IsAcked, messageData.IsDelivered, messageData.Status, messageData.Type);

        static void onReceivedNewMessage(TbEmMsgData messageData)
        {
            TurboLog("onReceivedNewMessage: " + ProcessDebugInfo(messageData));
        }

        static void onReceivedDeliveredAck(TbEmMsgData messageData)
        {
            TurboLog("onReceivedDeliveredAck: " + ProcessDebugInfo(messageData));
        }

        static void onReceivedCmdMessage(TbEmMsgData messageData)
        {
            TurboLog("onReceivedCmdMessage: " + ProcessDebugInfo(messageData));
        }

        static void onReceivedReadAck(TbEmMsgData messageData)
        {
            TurboLog("onReceivedReadAck: " + ProcessDebugInfo(messageData));
        }

        /// <summary>
        /// Writes one log line, and therefore one alert through TurboLog, per offline message.
        /// </summary>
        static void onReceivedOfflineMessage(TbEmMsgData[] messageData)
        {
            foreach (TbEmMsgData msgData in messageData)
            {
                TurboLog("onReceivedOfflineMessage: " + ProcessDebugInfo(msgData));
            }
        }

        static void onConversationListChanged(TbEmMsgData messageData)
        {
            TurboLog("onConversationListChanged: " + ProcessDebugInfo(messageData));
        }

        /// <summary>
        /// The group event handlers format their arguments into bracketed key:value pairs before
        /// logging.
        /// </summary>
        static void onGroupInvitationReceived(string groupId, string groupName, string inviter, string reason)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}], [inviter:{2}], [reason:{3}]", groupId, groupName, inviter, reason);

            TurboLog("onGroupInvitationReceived: " + eventMsg);
        }

        static void onGroupInvitationAccpted(string groupId, string inviter, string reason)
        {
            string eventMsg = string.Format("[groupId:{0}], [inviter:{1}], [reason:{2}]", groupId, inviter, reason);

            TurboLog("onGroupInvitationAccpted: " + eventMsg);
        }

        static void onGroupInvitationDeclined(string groupId, string invitee, string reason)
        {
            string eventMsg = string.Format("[groupId:{0}], [invitee:{1}], [reason:{2}]", groupId, invitee, reason);

            TurboLog("onGroupInvitationDeclined: " + eventMsg);
        }

        static void onGroupUserRemoved(string groupId, string groupName)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}]", groupId, groupName);

            TurboLog("onGroupUserRemoved: " + eventMsg);
        }

        static void onGroupDestroy(string groupId, string groupName)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}]", groupId, groupName);

            TurboLog("onGroupDestroy: " + eventMsg);
        }

        static void onGroupApplicationReceived(string groupId, string groupName, string applyer, string reason)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}], [applyer:{2}], [reason:{3}]", groupId, groupName, applyer, reason);

            TurboLog("onGroupApplicationReceived: " + eventMsg);
        }

        static void onGroupApplicationAccept(string groupId, string groupName, string accepter)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}], [accepter:{2}]", groupId, groupName, accepter);

            TurboLog("onGroupApplicationAccept: " + eventMsg);
        }

        static void onGroupApplicationDeclined(string groupId, string groupName, string decliner, string reason)
        {
            string eventMsg = string.Format("[groupId:{0}], [groupName:{1}], [decliner:{2}], [reason:{3}]",
                                     groupId, groupName, decliner, reason);

            TurboLog("onGroupApplicationDeclined: " + eventMsg);
        }

        /// <summary>
        /// Same structure as onLogInCompleted, labelled for text sends.
        /// </summary>
        static void onSendTxtMessageCompleted(CallBackResult logOutResult, int progressOrErrorCode, string msg)
        {
            switch (logOutResult)
            {
                case CallBackResult.Succeed:
                    TurboLog("Send Txt Message Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("Send Txt Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("Send Txt Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("Send Txt Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        /// <summary>
        /// Same structure, labelled for voice sends.
        /// </summary>
        static void onSendVoiceMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
        {
            switch (result)
            {
                case CallBackResult.Succeed:
                    TurboLog("Send Voice Message Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("Send Voice Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("Send Voice Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("Send Voice Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        static void onSendImageMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
        {
            switch (result)
            {
                case CallBackResult.Succeed:
                    TurboLog("Send Image Message Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("Send Image Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("Send Image Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("Send Image Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        static void onSendLocationMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
        {
            switch (result)
            {
                case CallBackResult.Succeed:
                    TurboLog("Send Location Message Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("Send Location Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("Send Location Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("Send Location Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }

        static void onSendFileMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
        {
            switch (result)
            {
                case CallBackResult.Succeed:
                    TurboLog("Send File Message Succeed: " + msg);
                    break;
                case CallBackResult.InProgress:
                    TurboLog("Send File Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                    break;
                case CallBackResult.Error:
                    TurboLog("Send File Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
                default:
                    TurboLog("Send File Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                    break;
            }
        }


        /// <summary>
        /// Logs every returned message. The case argument is not printed, so pages from the three
        /// request types look alike in the log.
        /// </summary>
        static void onRequestedMessagesReturned(TbEmReturnedMessagesCase returnedMsgCase, TbEmMsgData[] messageData)
        {
            foreach (TbEmMsgData msgData in messageData)
            {
                TurboLog("onRequestedMessagesReturned: " + ProcessDebugInfo(msgData));
            }
        }

        /// <summary>
        /// Puts eleven TbEmGroup properties on one line; Members is inserted through its own
        /// ToString.
        /// </summary>
        static string ProcessDebugInfo(TbEmGroup group)
            => string.Format("[GroupId:{0}], [GroupName:{1}], [MaxUsers:{2}], [Owner:{3}], [Username:{4}], [GroupDescription:{5}], [IsAllowInvites:{6}], [IsMembersOnly:{7}], [IsPublic:{8}], [LastModifiedTime:{9}], [Members:{10}]",
                             group.GroupId, group.GroupName, group.MaxUsers, group.Owner, group.Username, group.GroupDescription, group.IsAllowInvites, group.IsMembersOnly, group.IsPublic, group.LastModifiedTime, group.Members);

        /// <summary>
        /// The public-group overload prints only the id and the name.
        /// </summary>
        static string ProcessDebugInfo(TbEmGroupInfo groupInfo)
            => string.Format("[GroupId:{0}], [GroupName:{1}]", groupInfo.GroupId, groupInfo.GroupName);

        /// <summary>
        /// Logs one line per group, so an empty array logs nothing.
        /// </summary>
        static void onGetGroupsFromServerSuccess(TbEmGroup[] groups)
        {
            foreach (TbEmGroup group in groups)
            {
                TurboLog("onGetGroupsFromServer Success: " + ProcessDebugInfo(group));
            }
        }

        /// <summary>
        /// Puts the message and the error code on one line.
        /// </summary>
        static void onGetGroupsFromServerFailed(int errorCode, string msg)
        {
            TurboLog("onGetGroupsFromServer Failed: " + msg + " | Error Code: " + errorCode);
        }

        static void onGetPublicGroupsFromServerSuccess(TbEmGroupInfo[] groups)
        {
            foreach (TbEmGroupInfo group in groups)
            {
                TurboLog("onGetPublicGroupsFromServerSuccess Success: " + ProcessDebugInfo(group));
            }
        }

        static void onGetPublicGroupsFromServerFailed(int errorCode, string msg)
        {
            TurboLog("onGetPublicGroupsFromServerFailed Failed: " + msg + " | Error Code: " + errorCode);
        }

        /// <summary>
        /// Success formats the group's properties; any other value logs the failure line.
        /// </summary>
        static void onGetSpecificGroupCallBack(TbEmSimpleResult result, TbEmGroup group)
        {
            switch (result)
            {
                case TbEmSimpleResult.Success:
                    TurboLog("onGetPublicGroupsFromServerSuccess Success: " + ProcessDebugInfo(group));
                    break;
                case TbEmSimpleResult.Failed:
                    TurboLog("onGetSpecificGroupCallBack Failed");
                    break;
                default:
                    TurboLog("onGetSpecificGroupCallBack Failed");
                    break;
            }
        }

        /// <summary>
        /// On Success, each blocked name is logged on its own line. Other values log a single
        /// failure line without names.
        /// </summary>
        static void onGetBlockedUsersCallBack(TbEmSimpleResult result, string[] users)
        {
            switch (result)
            {
                case TbEmSimpleResult.Success:
                    foreach (string userName in users)
                    {
                        TurboLog("onGetSpecificGroupCallBack Success - Blocked User: " + userName);
                    }
                    break;
                case TbEmSimpleResult.Failed:
                    TurboLog("onGetBlockedUsersCallBack Failed");
                    break;
                default:
                    TurboLog("onGetSpecificGroupCallBack Failed");
                    break;
            }
        }
        #endregion
        

#region --EmChat API events--
                                /*************************  Events / Callbacks  ************************/
        /*register a new user in a unauthorized way*/
        public static event OblavelEmChat.OnRegisterNewUserCompleted _onRegisterNewUserCompleted;

        /*Log in a user.*/
        public static event OblavelEmChat.OnLogInCompleted _onLogInCompleted;

        /*Logout user*/
        public static event OblavelEmChat.OnLogOutCompleted _onLogOutCompleted;

        /*Changes to user account connection state*/
        public static event OblavelEmChat.OnUserAccountConnectionStateChanged _onUserAccountConnectionStateChanged;

        /* Contacts updated*/
        public static event OblavelEmChat.OnUserContactsUpdated _onUserContactsUpdated;

        /// <summary>
        /// Events are static and public, so any code can subscribe without an instance, while only
        /// this class can raise them. The handlers above check each event for null before raising
        /// it.
        /// </summary>
        public static event OblavelEmChat.OnUserContactInvitationUpdated _onUserContactInvitationUpdated;

        /* Chat message has been delivered*/
        public static event OblavelEmChat.OnReceivedNewMessage _onReceivedNewMessage;

        /*Chat Message has been acknowledged */
        public static event OblavelEmChat.OnReceivedDeliveredAck _onReceivedDeliveredAck;

        public static event OblavelEmChat.OnReceivedCmdMessage _onReceivedCmdMessage;

        public static event OblavelEmChat.OnReceivedReadAck _onReceivedReadAck;

        /// <summary>
        /// Carries the offline batch as an array, unlike the single-message events around it.
        /// </summary>
        public static event OblavelEmChat.OnReceivedOfflineMessage _onReceivedOfflineMessage;

        public static event OblavelEmChat.OnConversationListChanged _onConversationListChanged;

        public static event OblavelEmChat.OnGroupInvitationReceived _onGroupInvitationReceived;

        public static event OblavelEmChat.OnGroupInvitationAccpted _onGroupInvitationAccpted;

        public static event OblavelEmChat.OnGroupInvitationDeclined _onGroupInvitationDeclined;

        public static event OblavelEmChat.OnGroupUserRemoved _onGroupUserRemoved;

        public static event OblavelEmChat.OnGroupDestroy _onGroupDestroy;

        public static event OblavelEmChat.OnGroupApplicationReceived _onGroupApplicationReceived;

        public static event OblavelEmChat.OnGroupApplicationAccept _onGroupApplicationAccept;

        public static event OblavelEmChat.OnGroupApplicationDeclined _onGroupApplicationDeclined;

        public static event OblavelEmChat.OnSendTxtMessageCompleted _onSendTxtMessageCompleted;

        public static event OblavelEmChat.OnSendVoiceMessageCompleted _onSendVoiceMessageCompleted;

        public static event OblavelEmChat.OnSendImageMessageCompleted _onSendImageMessageCompleted;

        public static event OblavelEmChat.OnSendLocationMessageCompleted _onSendLocationMessageCompleted;

        public static event OblavelEmChat.OnSendFileMessageCompleted _onSendFileMessageCompleted;

        /// <summary>
        /// Shared by the three page handlers; the TbEmReturnedMessagesCase argument tells them
        /// apart.
        /// </summary>
        public static event OblavelEmChat.OnRequestedMessagesReturned _onRequestedMessagesReturned;
        
        public static event OblavelEmChat.OnGetGroupsFromServerSuccess _onGetGroupsFromServerSuccess;

        public static event OblavelEmChat.OnGetGroupsFromServerFailed _onGetGroupsFromServerFailed;

        public static event OblavelEmChat.OnGetPublicGroupsFromServerSuccess _onGetPublicGroupsFromServerSuccess;

        public static event OblavelEmChat.OnGetPublicGroupsFromServerFailed _onGetPublicGroupsFromServerFailed;

        /// <summary>
        /// Both group lookups report a TbEmSimpleResult plus a payload that may be null.
        /// </summary>
        public static event OblavelEmChat.OnGetSpecificGroupCallBack _onGetSpecificGroupCallBack;

        public static event OblavelEmChat.OnGetBlockedUsersCallBack _onGetBlockedUsersCallBack;

#endregion
        private string[] _contactNames;

        /// <summary>
        /// Called from the Singleton getter right after the chat wrapper is created, so the default
        /// logging handlers are attached before any forwarding method can be used.
        /// </summary>
        static void ExtraSetUp()
        {
            RegisterEvents();
        }

		/// <summary>
		/// Logs to the Unity console with a class prefix, shows the same text as a short alert
		/// through the wrapper, and forwards it to _testDebugResult when that is set.
		/// </summary>
		public static void TurboLog(string logStr)
		{
			Debug.Log ("OblavelEMObject::"+ logStr);
			// Needs _oblavelEmChat, which exists only after Singleton has run. Every default
			// handler reaches this line, so each logged event also appears as an alert.
			_oblavelEmChat.ShowAlertView(logStr, AlertViewDuration.Short);
			if (_testDebugResult != null) {
				_testDebugResult ("OblavelEMObject::" + logStr);
			}
		}

		/// <summary>
		/// Adds each default handler to its event. Delegates combine, so every run adds one more
		/// copy of each handler.
		/// </summary>
		static void RegisterEvents()
        {
            _onRegisterNewUserCompleted += onRegisterNewUserCompleted;
            _onLogInCompleted += onLogInCompleted;
            _onLogOutCompleted += onLogOutCompleted;
            _onUserAccountConnectionStateChanged += onUserAccountConnectionStateChanged;
            _onUserContactsUpdated += onUserContactsUpdated;
            _onUserContactInvitationUpdated += onUserContactInvitationUpdated;

            _onReceivedNewMessage += onReceivedNewMessage;
            _onReceivedDeliveredAck += onReceivedDeliveredAck;
            _onReceivedCmdMessage += onReceivedCmdMessage;
            _onReceivedReadAck += onReceivedReadAck;
            _onReceivedOfflineMessage += onReceivedOfflineMessage;
            _onConversationListChanged += onConversationListChanged;

            _onGroupInvitationReceived += onGroupInvitationReceived;
            _onGroupInvitationAccpted += onGroupInvitationAccpted;
            _onGroupInvitationDeclined += onGroupInvitationDeclined;
            _onGroupUserRemoved += onGroupUserRemoved;
            _onGroupDestroy += onGroupDestroy;
            _onGroupApplicationReceived += onGroupApplicationReceived;
            _onGroupApplicationAccept += onGroupApplicationAccept;
            _onGroupApplicationDeclined += onGroupApplicationDeclined;

            _onSendTxtMessageCompleted += onSendTxtMessageCompleted;
            _onSendVoiceMessageCompleted += onSendVoiceMessageCompleted;
            _onSendImageMessageCompleted += onSendImageMessageCompleted;
            _onSendLocationMessageCompleted += onSendLocationMessageCompleted;
            _onSendFileMessageCompleted += onSendFileMessageCompleted;
            _onRequestedMessagesReturned += onRequestedMessagesReturned;

            _onGetGroupsFromServerSuccess += onGetGroupsFromServerSuccess; ;
            _onGetGroupsFromServerFailed += onGetGroupsFromServerFailed; ;
            _onGetPublicGroupsFromServerSuccess+= onGetPublicGroupsFromServerSuccess;
            _onGetPublicGroupsFromServerFailed+= onGetPublicGroupsFromServerFailed;
            _onGetSpecificGroupCallBack+= onGetSpecificGroupCallBack;
            _onGetBlockedUsersCallBack+= onGetBlockedUsersCallBack;
        }

        /// <summary>
        /// Removes the same handlers. Each removal takes off one attached copy, and removing a
        /// handler that is not attached leaves the event unchanged.
        /// </summary>
        static void UnRegisterEvents()
        {
            _onRegisterNewUserCompleted -= onRegisterNewUserCompleted;
            _onLogInCompleted -= onLogInCompleted;
            _onLogOutCompleted -= onLogOutCompleted;
            _onUserAccountConnectionStateChanged -= onUserAccountConnectionStateChanged;
            _onUserContactsUpdated -= onUserContactsUpdated;
            _onUserContactInvitationUpdated -= onUserContactInvitationUpdated;

            _onReceivedNewMessage -= onReceivedNewMessage;            
            _onReceivedDeliveredAck -= onReceivedDeliveredAck;
            _onReceivedCmdMessage -= onReceivedCmdMessage;
            _onReceivedReadAck -= onReceivedReadAck;
            _onReceivedOfflineMessage -= onReceivedOfflineMessage;
            _onConversationListChanged -= onConversationListChanged;

            _onGroupInvitationReceived -= onGroupInvitationReceived;
            _onGroupInvitationAccpted -= onGroupInvitationAccpted;
            _onGroupInvitationDeclined -= onGroupInvitationDeclined;
            _onGroupUserRemoved -= onGroupUserRemoved;
            _onGroupDestroy -= onGroupDestroy;
            _onGroupApplicationReceived -= onGroupApplicationReceived;
            _onGroupApplicationAccept -= onGroupApplicationAccept;
            _onGroupApplicationDeclined -= onGroupApplicationDeclined;

            _onSendTxtMessageCompleted -= onSendTxtMessageCompleted;
            _onSendVoiceMessageCompleted -= onSendVoiceMessageCompleted;
            _onSendImageMessageCompleted -= onSendImageMessageCompleted;
            _onSendLocationMessageCompleted -= onSendLocationMessageCompleted;
            _onSendFileMessageCompleted -= onSendFileMessageCompleted;
            _onRequestedMessagesReturned -= onRequestedMessagesReturned;

            _onGetGroupsFromServerSuccess -= onGetGroupsFromServerSuccess; ;
            _onGetGroupsFromServerFailed -= onGetGroupsFromServerFailed; ;
            _onGetPublicGroupsFromServerSuccess-= onGetPublicGroupsFromServerSuccess;
            _onGetPublicGroupsFromServerFailed-= onGetPublicGroupsFromServerFailed;
            _onGetSpecificGroupCallBack-= onGetSpecificGroupCallBack;
            _onGetBlockedUsersCallBack-= onGetBlockedUsersCallBack;
        }

        public string[] P_contactNames { get { return _contactNames; } }

	}

}
