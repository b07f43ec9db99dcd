/*
 * Runs the in-app chat screen on top of a messaging singleton: Awake caches it, subscribes every
 * handler below to its static events and finds the main-list and chat panels, unless the app uses
 * the native UI. ToChat opens one designer's conversation, taken from or added to
 * ChatViewItemDateDic, and SetChatViewDate rebuilds its bubbles from a string list in which a
 * leading "0" marks own text and "1" the other side's. A send is split across two calls: the
 * button click stores the text in tempStr and asks the SDK to send, and onSendTxtMessageCompleted
 * later adds the bubble and record to currentChatDate, so those two fields are shared state
 * between them. Incoming text is routed by sender name to the open view or to a stored
 * conversation, and most remaining SDK callbacks only show an alert. OnDestroy removes every
 * subscription, mirroring Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Oblavel;

public class MessagePanelManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, and only when the app is not using the native UI.
    /// </summary>
    public static MessagePanelManager Instance;

    /// <summary>
    /// Conversation data per chat partner. ToChat keys entries by DesignerId, but
    /// onReceivedNewMessage can add entries keyed by the sender name (messageData.From) when
    /// nothing matches, so a key is either a designer id or a sender name.
    /// </summary>
    public Dictionary<string, ChatViewPItemDate> ChatViewItemDateDic = new Dictionary<string, ChatViewPItemDate>();
    /// <summary>
    /// Main-panel list rows, keyed by DesignerId and created lazily in UpdateMsgMainPanelShow, so
    /// each designer gets at most one row.
    /// </summary>
    public Dictionary<string, MessageItemUI> MessageItemUiDic = new Dictionary<string, MessageItemUI>();

    /// <summary>
    /// Cached in Awake; every send and every alert in this class goes through it.
    /// </summary>
    OblavelEMObject tbObj;

    GameObject mainP;
    GameObject chatP;

    GameObject mainGridGo;
    Transform chatViewGridTran;
    /// <summary>
    /// Template row that UpdateMsgMainPanelShow clones under mainGridGo for each new conversation
    /// entry.
    /// </summary>
    GameObject withDsrChatItem;

    /// <summary>
    /// Same ChatViewGrid transform as chatViewGridTran; AddTextMessage reads its height to choose
    /// pivot and scroll position.
    /// </summary>
    RectTransform chatViewBg;
    Text chatNameTe;
    Image chatViewHeadIma;
    InputField msgInput;

    /// <summary>
    /// Bubble templates fetched in ToChat. otherTeItemPreHeadIma is the head image on the template
    /// object itself, so a sprite set there is carried into bubbles cloned afterwards.
    /// </summary>
    GameObject otherTeItemPre;
    Image otherTeItemPreHeadIma;

    GameObject myTeItemPre;

    /// <summary>
    /// Text of the latest send request; onSendTxtMessageCompleted reads it again, so a second click
    /// before the first completes replaces it.
    /// </summary>
    string tempStr;
    bool isToChatWatingRes;
    ChatViewPItemDate tempDate;
    /// <summary>
    /// Conversation currently shown; null until the first ToChat. The send button refuses to send
    /// while it is null, and incoming messages compare their sender with its designer name.
    /// </summary>
    ChatViewPItemDate currentChatDate;
	void Awake()
    {
        // With the native UI nothing below runs, so no handlers are subscribed and Instance stays
        // unassigned.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        Instance = this;
        tbObj = OblavelEMObject.Singleton;
        tbObj.Initialize(false);
        this.RegisterEvents();
        // transform.Find returns null for a missing path, so each .gameObject or GetComponent here
        // throws a NullReferenceException if the child hierarchy does not match these names.
        this.mainP = this.transform.Find("MessageMainPanel").gameObject;
        this.chatP = this.transform.Find("MessageChatPanel").gameObject;

        this.mainGridGo = this.mainP.transform.Find("Grid").gameObject;
        this.chatViewGridTran = this.chatP.transform.Find("ChatViewGrid");
        this.withDsrChatItem = this.mainP.transform.Find("WithDsrChatItem").gameObject;

        this.chatViewBg = this.chatP.transform.Find("ChatViewGrid").GetComponent<RectTransform>();
        this.chatNameTe = this.chatP.transform.Find("TopBg/Name").GetComponent<Text>();
        this.chatViewHeadIma = this.chatP.transform.Find("ChatViewGrid/TopDesignerInfo/HeadImaMask/HeadIma").GetComponent<Image>();
        this.msgInput = this.chatP.transform.Find("MessageInput").GetComponent<InputField>();

        // The send button sits under the input field; its click is the only entry point for
        // sending text.
        this.msgInput.transform.Find("SendBtn").GetComponent<Button>().onClick.AddListener(OnSenMsgBtnClick);

        // Both panels are registered with the panel storage that PanelPush in ToChat works with.
        ApplicationUiTool.Singleton.AddPanelToPanelStorage(this.mainP.transform);
        ApplicationUiTool.Singleton.AddPanelToPanelStorage(this.chatP.transform);
	}

    void OnDestroy()
    {
        // Same guard as Awake, so unsubscribing happens exactly when subscribing did.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        this.UnRegisterEvents();
    }
	// Update is called once per frame
	void Update () {
	}
#region 检索消息数据
    void OnSenMsgBtnClick()
    {
        // An alert is shown and nothing is sent until ToChat has opened a conversation.
        if (currentChatDate == null)
        {
            tbObj.ShowAlertView("获取设计师信息为空");
            return;
        }

        // Only the empty string is refused; whitespace-only text is still sent.
        if (this.msgInput.text != string.Empty)
        {
            tempStr = this.msgInput.text;
            // The recipient id is "h0_" followed by the designer's Name. No bubble or record is
            // added here; that waits for a Succeed result in onSendTxtMessageCompleted.
            tbObj.SendTxtMessage("h0_" + currentChatDate.DesignerDate.Name, TbEmMsgChatType.Chat,
                                 tempStr);
        }
        else
        {
            tbObj.ShowAlertView("不可发送空消息");
        }
    }

    /// <summary>
    /// Own messages use myTeItemPre, the other side's use otherTeItemPre; both go into the same
    /// chat grid.
    /// </summary>
    void SendMyTextMessage(string messageContent)
    {
        AddTextMessage(this.chatViewGridTran, this.myTeItemPre, messageContent);
    }
    void SendOhterTextMessage(string messageContent)
    {
        AddTextMessage(this.chatViewGridTran, this.otherTeItemPre, messageContent);
    }

    void AddTextMessage(Transform parentGo, GameObject prefabGo, string messageContent)
    {
        // The clone is activated explicitly because the template object may be inactive.
        GameObject messageGo = UnityEngine.Object.Instantiate(prefabGo);
        messageGo.SetActive(true);

        Text mesContent = messageGo.transform.Find("MessageBg/Text").GetComponent<Text>();
        // Reuses an existing OnTextContentChangeEvent on the text object or adds one, and the text
        // is set through it rather than written to Text directly.
        OnTextContentChangeEvent changeEven = mesContent.GetComponent<OnTextContentChangeEvent>() == null ?
                                              mesContent.gameObject.AddComponent<OnTextContentChangeEvent>() :
                                              mesContent.GetComponent<OnTextContentChangeEvent>();
        changeEven.SetTextContent(messageContent);

        // SetParent keeps world position by default, so local scale and position are reset
        // afterwards to place the bubble in the grid's own space.
        messageGo.transform.SetParent(parentGo);
        messageGo.transform.localScale = Vector3.one;
        messageGo.transform.localPosition = Vector3.zero;

        // 防止文字稀少时不能底对齐
        if (this.chatViewBg.sizeDelta.y < 1233.0f)
        {
            // The 1233 height threshold picks the alignment: for a grid 800 high the pivot is set
            // to the top and the scroll to 1 (top); for 1500 the pivot goes to the bottom and the
            // scroll to 0, keeping the newest bubble in view.
            this.chatViewBg.pivot = new Vector2(0.5f, 1);
             this.chatP.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }
        else
        {
            this.chatViewBg.pivot = new Vector2(0.5f, 0.0f);
            this.chatP.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        }

    }
#endregion

#region 设置聊天界面数据信息
    /// <summary>
    /// Does nothing for a null designer. Otherwise it shows this object, pushes the chat panel over
    /// fromPanelTran, and then fills the view for that designer.
    /// </summary>
    public void ToChat(TbDesignerInfoLite designerInfo, Transform fromPanelTran)
    {
        if (designerInfo == null)
            return;

        this.gameObject.SetActive(true);
        ApplicationUiTool.Singleton.InitPanel(this.transform, 1, 1);
        ApplicationUiTool.Singleton.PanelPush(fromPanelTran, this.chatP.transform, true, true);
        

        // Both templates are fetched only while otherTeItemPre is still null, so the first call
        // loads both and later calls reuse them.
        if (this.otherTeItemPre == null)
            this.myTeItemPre = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.ChatMyTextItemUI);

        if (this.otherTeItemPre == null)
            this.otherTeItemPre = ResourcesManager.instance.GetUiObjByUiType(ResourcesUiType.ChatOppositeTextItemUI);

        this.otherTeItemPreHeadIma = this.otherTeItemPre.transform.Find("HeadImaMask").GetComponent<Image>();
        // A designer met before keeps their earlier conversation, including its message list.
        if (this.ChatViewItemDateDic.ContainsKey(designerInfo.DesignerId))
        {
            this.ChatViewItemDateDic.TryGetValue(designerInfo.DesignerId, out this.tempDate);
        }
        else
        {
            // A first conversation with a designer is created with a fixed greeting string and
            // stored under DesignerId, so later calls reuse it.
            this.tempDate = new ChatViewPItemDate(designerInfo, "您好，请问有什么能够帮到您");
            this.ChatViewItemDateDic.Add(designerInfo.DesignerId, this.tempDate);
        }
        // This load targets the other-side bubble template's head image; the header image is
        // loaded separately in SetChatViewDate. Both results arrive through the callbacks below.
        ApplicationUiTool.Singleton.LoadTexture2DByPath(this.tempDate.DesignerDate.ThumbUrl, LoadOtherHeadImaReturn);  

        this.SetChatViewDate(this.tempDate);
    }

    /// <summary>
    /// Makes chatDate current, sets header name and head image, clears the grid, and then replays
    /// the stored message list as bubbles in order.
    /// </summary>
    void SetChatViewDate(ChatViewPItemDate chatDate)
    {
        this.currentChatDate = chatDate;
        this.chatNameTe.text = chatDate.DesignerDate.Name;
        ApplicationUiTool.Singleton.LoadTexture2DByPath(chatDate.DesignerDate.ThumbUrl, this.SetChatViewHeadReturn);
        
        ApplicationUiTool.Singleton.ClearChild(this.chatViewGridTran, 1);
        // A null or empty list leaves the grid cleared, with no bubbles added.
        if (chatDate.MsgList != null && chatDate.MsgList.Count != 0)
        {
            // Resets the scroll before replay; each AddTextMessage call then sets it again from
            // the grid height.
            this.chatP.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            foreach (string item in chatDate.MsgList)
            {
                // This local shadows the tempStr field, so replaying history does not disturb the
                // text a pending send will use.
                string tempStr = string.Empty;
                // Entries must be non-empty, because Substring(0, 1) throws
                // ArgumentOutOfRangeException on an empty string. "0Hi" gives an own bubble "Hi",
                // "1Hi" a bubble from the other side, and any other first character is skipped.
                if (item.Substring(0, 1) == "0")
                {
                    tempStr = item.Remove(0, 1);
                    SendMyTextMessage(tempStr);
                }
                else if (item.Substring(0, 1) == "1")
                {
                    tempStr = item.Remove(0, 1);
                    SendOhterTextMessage(tempStr);
                }
            }
        }
    }

    /// <summary>
    /// 在有新消息到达的时候，更新首页消息列表的显示
    /// </summary>
    void UpdateMsgMainPanelShow(ChatViewPItemDate chatDate)
    {
        // chatDate.MsgList is read before the null test below, so callers must pass a non-null
        // chatDate with a non-null MsgList.
        Debug.Log(chatDate.MsgList.Count);
        // Returns early when the list holds exactly one entry or there is no designer data, so
        // conversations created for unknown senders in onReceivedNewMessage never get a main-list
        // row.
        if (chatDate == null || chatDate.MsgList.Count == 1 || chatDate.DesignerDate == null)
            return;

        MessageItemUI messageUi;
        // The first update for a DesignerId clones the row template under the main grid and stores
        // its MessageItemUI; later updates reuse that row.
        if (!this.MessageItemUiDic.TryGetValue(chatDate.DesignerDate.DesignerId, out messageUi))
        {
            GameObject item = ApplicationUiTool.Singleton.AddChild(this.mainGridGo, this.withDsrChatItem);

            // The component is added at runtime if the template row lacks one.
            messageUi = item.GetComponent<MessageItemUI>() == null ? item.AddComponent<MessageItemUI>() : item.GetComponent<MessageItemUI>();

            this.MessageItemUiDic.Add(chatDate.DesignerDate.DesignerId, messageUi);
        }
        // Every call, new row or not, refreshes the row from the conversation data.
        messageUi.UpdateShow(chatDate);
    }
#endregion

    #region 共用回调方法
    void SetChatViewHeadReturn(bool arg1, Texture2D arg2)
    {
        // Succeeds only with a true flag and a texture. The sprite covers the whole texture with
        // its pivot at the bottom-left (Vector2.zero); on failure only a log line is written.
        if (arg1 && arg2 != null)
        {
            this.chatViewHeadIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
        else
            Debug.Log("设置头像失败");
    }

    void LoadOtherHeadImaReturn(bool arg1, Texture2D arg2)
    {
        if (arg1 && arg2 != null)
        {
            // Changes the head on the bubble template, not on bubbles already in the grid, so only
            // bubbles cloned later show it.
            this.otherTeItemPreHeadIma.sprite = Sprite.Create(arg2, new Rect(0, 0, arg2.width, arg2.height), Vector2.zero);
        }
        else
            Debug.Log("设置对方头像失败");
    }
    #endregion

    #region 绑定情信系统回调
    void TbServerBridge__OnShowFriendsReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, ShowFriendResult result, string[] friendsNames)
    {
        Debug.Log("TbServerBridge__OnShowFriendsReturn:/RequestState " + reqState + "/TbAbsoluteData.ErrType " + err + "/msg " + msg + "/ShowFriendResult " + result + "/friendsNames " + friendsNames);
        // The names are logged only when both the request state and the error type report success.
        if (reqState == RequestState.Succeeded && err == TbAbsoluteData.ErrType.Success)
        {
            for (int i = 0; i < friendsNames.Length; i++)
            {
                Debug.Log(string.Format("friendsName:={0}", friendsNames[i]));
            }
        }
    }
#endregion

    #region 环信SDK响应

    /// <summary>
    /// Subscribed to _testDebugResult with an empty body, so that debug output is ignored.
    /// </summary>
    void ShowDubug(string obj)
    {
    }

   
    private void onReceivedNewMessage(TbEmMsgData messageData)
    {
        // Every incoming message, of any type, first shows an alert with its type and body.
        tbObj.ShowAlertView("收到的信息类型： " + messageData.Type.ToString() + "内容：" + messageData.MessageBody);

        // A message belongs to the open conversation when the sender equals the shown designer's
        // Name.
        if (this.currentChatDate != null && this.currentChatDate.DesignerDate.Name == messageData.From)
        {
            switch (messageData.Type)
            {
                // Only text is handled: it gets a bubble at once, is stored with the "1" prefix so
                // replay in SetChatViewDate shows it on the other side, becomes LastMsg, and
                // refreshes the main-list row. Other types change nothing.
                case TbEmMsgType.Txt:
                    SendOhterTextMessage(messageData.MessageBody);
                    this.currentChatDate.MsgList.Add("1" + messageData.MessageBody);
                    this.currentChatDate.LastMsg = messageData.MessageBody;

                    UpdateMsgMainPanelShow(this.currentChatDate);
                    break;
            }

        }
        else
        {
            ChatViewPItemDate chatDate;
            // First searches stored conversations for one whose designer Name equals the sender,
            // for example a stored designer named userA for a message from userA.
            chatDate = this.ChatViewItemDateDic.Values.FirstOrDefault(d => d.DesignerDate != null && d.DesignerDate.Name == messageData.From);
            // Only if that search fails does it look up the sender name as a dictionary key. If
            // that also fails, it creates a conversation with no designer data, keyed by the
            // sender name.
            if (chatDate == null && !this.ChatViewItemDateDic.TryGetValue(messageData.From, out chatDate))
            {
                chatDate = new ChatViewPItemDate(null, messageData.MessageBody);
                this.ChatViewItemDateDic.Add(messageData.From, chatDate);
            }

            switch (messageData.Type)
            {
                case TbEmMsgType.Txt:
                    // Stored without a bubble, because this conversation is not on screen;
                    // SetChatViewDate shows it when the conversation is opened.
                    chatDate.MsgList.Add("1" + messageData.MessageBody);
                    chatDate.LastMsg = messageData.MessageBody;

                    UpdateMsgMainPanelShow(chatDate);
                    break;
            }

        }

    }

    private void onSendTxtMessageCompleted(CallBackResult logOutResult, int progressOrErrorCode, String msg)
    {
        Debug.Log(string.Format("logOutResult={0}, progressOrErrorCode={1}, msg={2}", logOutResult, progressOrErrorCode, msg));
        // The text and conversation are taken at completion time, from tempStr and currentChatDate
        // as they are then, not as they were when the button was clicked.
        switch (logOutResult)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("发送成功");
                // Only a successful send adds the own bubble, stores the text with the "0" prefix,
                // and clears the input. After an error the text stays in the field for another
                // try.
                this.SendMyTextMessage(this.tempStr);

                this.currentChatDate.MsgList.Add("0" + this.tempStr);
                this.currentChatDate.LastMsg = this.tempStr;
                this.msgInput.text = string.Empty;
                this.UpdateMsgMainPanelShow(this.currentChatDate);

                break;
            case CallBackResult.InProgress:
                // During InProgress the numeric argument is a progress value; for Error and other
                // results it is an error code.
                tbObj.ShowAlertView("Send Txt Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("发送失败： [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("Send Txt Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }

    }
    private void onRegisterNewUserCompleted(RegisterNewUserResult result, String msg)
    {
        // Each known registration result shows its own alert; any other value is ignored without
        // notice.
        switch (result)
        {
            case RegisterNewUserResult.RESULT_REGISTER_ERROR:
                tbObj.ShowAlertView("注册失败： " + msg);
                break;
            case RegisterNewUserResult.RESULT_REGISTER_NO_NETWORK:
                tbObj.ShowAlertView("没有连接到网络： " + msg);
                break;
            case RegisterNewUserResult.RESULT_REGISTER_OK:
                tbObj.ShowAlertView("注册成功： " + msg);
                break;
            case RegisterNewUserResult.RESULT_REGISTER_UNAUTHORIZED:
                tbObj.ShowAlertView("未授权： " + msg);
                break;
            case RegisterNewUserResult.RESULT_REGISTER_USER_ALREADY_EXIST:
                tbObj.ShowAlertView("该用户名已存在 " + msg);
                break;
            default:
                break;
        }
    }

    private void onLogInCompleted(CallBackResult logInResult, int progressOrErrorCode, String msg)
    {
        // Only reports the login result in an alert; no state in this class changes.
        switch (logInResult)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("登录成功" + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("LogIN In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("登录失败: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("LogIN ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }
    }

    private void onLogOutCompleted(CallBackResult logOutResult, int progressOrErrorCode, String msg)
    {
        // Logout results only produce alerts; Error and unrecognised values show the same text.
        switch (logOutResult)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("LogOUT Succeed: " + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("LogOUT In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("LogOUT ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("LogOUT ERROR: [" + msg + "] | Code: " +progressOrErrorCode);
                break;
        }
    }

    private void onUserAccountConnectionStateChanged(UserEmAccountConnectionState state, String msg)
    {
        // Only the message is shown; the new state value is not used.
        tbObj.ShowAlertView(msg);
    }

    private void onUserContactsUpdated(ContactsUpdateState state, String[] contactNames)
    {

        // Shows one alert per contact name; an empty array shows nothing.
        foreach (string contactName in contactNames)
        {
            tbObj.ShowAlertView(state + " | Contact Names: " + contactName);
        }

    }
    private void onUserContactInvitationUpdated(ContactInvitationUpdateState state, string contactName, string reasonMsg)
    {
        tbObj.ShowAlertView("InvitationUpdated: User: " + contactName + " Event: " + reasonMsg);
    }

 

    /// <summary>
    /// Formats thirteen message fields into a "[Name:value]" string for the alert callbacks below;
    /// the overloads for TbEmGroup and TbEmGroupInfo further down do the same for group data.
    /// </summary>
    private string ProcessDebugInfo(TbEmMsgData messageData)
    {
        string debugInfo = string.Format("[ChatType:{0}], [Direction:{1}], [UserName:{2}], [From:{3}], [To:{4}], [MessageBody:{5}], [MessageTime:{6}], [MessageId:{7}], [Progress:{8}], [IsAcked:{9}], [IsDelivered:{10}], [Status:{11}], [Type:{12}]",
            messageData.ChatType, messageData.Direction, messageData.UserName, messageData.From, messageData.To, messageData.MessageBody, messageData.MessageTime,
            messageData.MessageId, messageData.Progress, messageData.IsAcked, messageData.IsDelivered, messageData.Status, messageData.Type);
        return debugInfo;
    }

    private void onReceivedDeliveredAck(TbEmMsgData messageData)
    {
        tbObj.ShowAlertView("onReceivedDeliveredAck: " + ProcessDebugInfo(messageData));
    }

    private void onReceivedCmdMessage(TbEmMsgData messageData)
    {
        tbObj.ShowAlertView("onReceivedCmdMessage: " + ProcessDebugInfo(messageData));
    }

    private void onReceivedReadAck(TbEmMsgData messageData)
    {
        tbObj.ShowAlertView("onReceivedReadAck: " + ProcessDebugInfo(messageData));
    }

    /// <summary>
    /// Offline messages are only shown one alert at a time; none of them is added to a conversation
    /// or shown as a bubble.
    /// </summary>
    private void onReceivedOfflineMessage(TbEmMsgData[] messageData)
    {
        foreach (var message in messageData)
        {
            tbObj.ShowAlertView("onReceivedOfflineMessage: " + ProcessDebugInfo(message));
        }
    }

    /// <summary>
    /// Like the acknowledgement and command handlers above, this only displays the formatted
    /// message fields.
    /// </summary>
    private void onConversationListChanged(TbEmMsgData messageData)
    {
        tbObj.ShowAlertView("onConversationListChanged: " + ProcessDebugInfo(messageData));
    }

    /// <summary>
    /// The group event handlers here and below format their arguments as "[name:value]" pairs and
    /// show one alert each; none changes chat state.
    /// </summary>
    private void onGroupInvitationReceived(string groupId, string groupName, string inviter, string reason)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}], [inviter:{2}], [reason:{3}]", groupId, groupName, inviter, reason);
        tbObj.ShowAlertView("onGroupInvitationReceived: " + msg);
    }

    private void onGroupInvitationAccpted(string groupId, string inviter, string reason)
    {
        string msg = string.Format("[groupId:{0}], [inviter:{1}], [reason:{2}]", groupId, inviter, reason);
        tbObj.ShowAlertView("onGroupInvitationAccpted: " + msg);
    }

    private void onGroupInvitationDeclined(string groupId, string invitee, string reason)
    {
        string msg = string.Format("[groupId:{0}], [invitee:{1}], [reason:{2}]", groupId, invitee, reason);
        tbObj.ShowAlertView("onGroupInvitationDeclined: " + msg);
    }

    private void onGroupUserRemoved(string groupId, string groupName)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}]", groupId, groupName);
        tbObj.ShowAlertView("onGroupUserRemoved: " + msg);
    }

    private void onGroupDestroy(string groupId, string groupName)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}]", groupId, groupName);
        tbObj.ShowAlertView("onGroupDestroy: " + msg);
    }

    private void onGroupApplicationReceived(string groupId, string groupName, string applyer, string reason)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}], [applyer:{2}], [reason:{3}]", groupId, groupName, applyer, reason);
        tbObj.ShowAlertView("onGroupApplicationReceived: " + msg);
    }

    private void onGroupApplicationAccept(string groupId, string groupName, string accepter)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}], [accepter:{2}]", groupId, groupName, accepter);
        tbObj.ShowAlertView("onGroupApplicationAccept: " + msg);
    }

    private void onGroupApplicationDeclined(string groupId, string groupName, string decliner, string reason)
    {
        string msg = string.Format("[groupId:{0}], [groupName:{1}], [decliner:{2}], [reason:{3}]", groupId, groupName, decliner, reason);
        tbObj.ShowAlertView("onGroupApplicationDeclined: " + msg);
    }

    /// <summary>
    /// The voice, image, location and file send handlers below only alert; Error and any
    /// unrecognised result show the same text.
    /// </summary>
    private void onSendVoiceMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
    {
        switch (result)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("Send Voice Message Succeed: " + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("Send Voice Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("Send Voice Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("Send Voice Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }
    }

    private void onSendImageMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
    {
        switch (result)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("Send Image Message Succeed: " + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("Send Image Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("Send Image Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("Send Image Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }
    }

    private void onSendLocationMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
    {
        switch (result)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("Send Location Message Succeed: " + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("Send Location Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("Send Location Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("Send Location Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }
    }

    private void onSendFileMessageCompleted(CallBackResult result, int progressOrErrorCode, string msg)
    {
        switch (result)
        {
            case CallBackResult.Succeed:
                tbObj.ShowAlertView("Send File Message Succeed: " + msg);
                break;
            case CallBackResult.InProgress:
                tbObj.ShowAlertView("Send File Message In Progress: [" + msg + "] : " + progressOrErrorCode);
                break;
            case CallBackResult.Error:
                tbObj.ShowAlertView("Send File Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
            default:
                tbObj.ShowAlertView("Send File Message ERROR: [" + msg + "] | Code: " + progressOrErrorCode);
                break;
        }
    }

    /// <summary>
    /// Shows one alert per returned message; the case argument is not used.
    /// </summary>
    private void onRequestedMessagesReturned(TbEmReturnedMessagesCase returnedMsgCase, TbEmMsgData[] messageData)
    {
        foreach (var message in messageData)
        {
            tbObj.ShowAlertView("onRequestedMessagesReturned: " + ProcessDebugInfo(message));
        }
    }

    private string ProcessDebugInfo(TbEmGroup group)
    {
        string debugInfo = string.Format("[GroupId:{0}], [GroupName:{1}], [MaxUsers:{2}], [Owner:{3}], [Username:{4}], [GroupDescription:{5}], [IsAllowInvites:{6}], [IsMembersOnly:{7}], [IsPublic:{8}], [LastModifiedTime:{9}], [Members:{10}]",
            group.GroupId, group.GroupName, group.MaxUsers, group.Owner, group.Username, group.GroupDescription, group.IsAllowInvites, group.IsMembersOnly, group.IsPublic, group.LastModifiedTime, group.Members);
        return debugInfo;
    }

    private string ProcessDebugInfo(TbEmGroupInfo groupInfo)
    {
        string debugInfo = string.Format("[GroupId:{0}], [GroupName:{1}]",
            groupInfo.GroupId, groupInfo.GroupName);
        return debugInfo;
    }

    /// <summary>
    /// Shows one alert per group; an empty array shows nothing.
    /// </summary>
    private void onGetGroupsFromServerSuccess(TbEmGroup[] groups)
    {
        foreach (var group in groups)
        {
            tbObj.ShowAlertView("onGetGroupsFromServer Success: " + ProcessDebugInfo(group));
        }
    }

    /// <summary>
    /// Shows the failure message and its error code.
    /// </summary>
    private void onGetGroupsFromServerFailed(int errorCode, string msg)
    {
        tbObj.ShowAlertView("onGetGroupsFromServer Failed: " + msg + " | Error Code: " + errorCode);
    }

    private void onGetPublicGroupsFromServerSuccess(TbEmGroupInfo[] groups)
    {
        foreach (var group in groups)
        {
            tbObj.ShowAlertView("onGetPublicGroupsFromServerSuccess Success: " + ProcessDebugInfo(group));
        }
    }

    private void onGetPublicGroupsFromServerFailed(int errorCode, string msg)
    {
        tbObj.ShowAlertView("onGetPublicGroupsFromServerFailed Failed: " + msg + " | Error Code: " + errorCode);
    }

    /// <summary>
    /// Success shows the formatted group; Failed and any other value show the same failure alert.
    /// </summary>
    private void onGetSpecificGroupCallBack(TbEmSimpleResult result, TbEmGroup group)
    {
        switch (result)
        {
            case TbEmSimpleResult.Success:
                tbObj.ShowAlertView("onGetPublicGroupsFromServerSuccess Success: " + ProcessDebugInfo(group));
                break;
            case TbEmSimpleResult.Failed:
                tbObj.ShowAlertView("onGetSpecificGroupCallBack Failed");
                break;
            default:
                tbObj.ShowAlertView("onGetSpecificGroupCallBack Failed");
                break;
        }
    }
    /// <summary>
    /// On success, each blocked user gets a separate alert; an empty array shows nothing.
    /// </summary>
    private void onGetBlockedUsersCallBack(TbEmSimpleResult result, string[] users)
    {
        switch (result)
        {
            case TbEmSimpleResult.Success:
                foreach (var user in users)
                {
                    tbObj.ShowAlertView("onGetSpecificGroupCallBack Success - Blocked User: " + user);
                }
                break;
            case TbEmSimpleResult.Failed:
                tbObj.ShowAlertView("onGetBlockedUsersCallBack Failed");
                break;
            default:
                tbObj.ShowAlertView("onGetSpecificGroupCallBack Failed");
                break;
        }
    }
    #endregion

    #region 绑定事件
    /// <summary>
    /// Static events keep a reference to this instance until the handler is removed, so every +=
    /// here needs a matching -= in UnRegisterEvents. Otherwise a destroyed component would still be
    /// reached by later events.
    /// </summary>
    private void RegisterEvents()
    {
       TbServerBridge._OnShowFriendsReturn += this.TbServerBridge__OnShowFriendsReturn;

        //环信SDK
        OblavelEMObject._testDebugResult += this.ShowDubug;
        OblavelEMObject._onRegisterNewUserCompleted += this.onRegisterNewUserCompleted;
        OblavelEMObject._onLogInCompleted += this.onLogInCompleted;
        OblavelEMObject._onLogOutCompleted += this.onLogOutCompleted;
        OblavelEMObject._onUserAccountConnectionStateChanged += this.onUserAccountConnectionStateChanged;
        OblavelEMObject._onUserContactsUpdated += this.onUserContactsUpdated;
        OblavelEMObject._onUserContactInvitationUpdated += this.onUserContactInvitationUpdated;
        OblavelEMObject._onReceivedNewMessage += this.onReceivedNewMessage;
        OblavelEMObject._onReceivedDeliveredAck += this.onReceivedDeliveredAck;
        OblavelEMObject._onReceivedCmdMessage += this.onReceivedCmdMessage;
        OblavelEMObject._onReceivedReadAck += this.onReceivedReadAck;
        OblavelEMObject._onReceivedOfflineMessage += this.onReceivedOfflineMessage;
        OblavelEMObject._onConversationListChanged += this.onConversationListChanged;
        OblavelEMObject._onGroupInvitationReceived += this.onGroupInvitationReceived;
        OblavelEMObject._onGroupInvitationAccpted += this.onGroupInvitationAccpted;
        OblavelEMObject._onGroupInvitationDeclined += this.onGroupInvitationDeclined;
        OblavelEMObject._onGroupUserRemoved += this.onGroupUserRemoved;
        OblavelEMObject._onGroupDestroy += this.onGroupDestroy;
        OblavelEMObject._onGroupApplicationReceived += this.onGroupApplicationReceived;
        OblavelEMObject._onGroupApplicationAccept += this.onGroupApplicationAccept;
        OblavelEMObject._onGroupApplicationDeclined += this.onGroupApplicationDeclined;

        // onSendTxtMessageCompleted is the handler that finishes the send started in
        // OnSenMsgBtnClick; without it a successful send would never appear in the view or the
        // history.
        OblavelEMObject._onSendTxtMessageCompleted += this.onSendTxtMessageCompleted;
        OblavelEMObject._onSendVoiceMessageCompleted += this.onSendVoiceMessageCompleted;
        OblavelEMObject._onSendImageMessageCompleted += this.onSendImageMessageCompleted;
        OblavelEMObject._onSendLocationMessageCompleted += this.onSendLocationMessageCompleted;
        OblavelEMObject._onSendFileMessageCompleted += this.onSendFileMessageCompleted;
        OblavelEMObject._onRequestedMessagesReturned += this.onRequestedMessagesReturned;

        OblavelEMObject._onGetGroupsFromServerSuccess += this.onGetGroupsFromServerSuccess;
        OblavelEMObject._onGetGroupsFromServerFailed += this.onGetGroupsFromServerFailed;
        OblavelEMObject._onGetPublicGroupsFromServerSuccess += this.onGetPublicGroupsFromServerSuccess;
        OblavelEMObject._onGetPublicGroupsFromServerFailed += this.onGetPublicGroupsFromServerFailed;
        OblavelEMObject._onGetSpecificGroupCallBack += this.onGetSpecificGroupCallBack;
        OblavelEMObject._onGetBlockedUsersCallBack += this.onGetBlockedUsersCallBack;
    }

    /// <summary>
    /// Mirrors RegisterEvents line for line. Removing a delegate that is not subscribed leaves the
    /// event unchanged, so this is harmless if an event was never raised.
    /// </summary>
    private void UnRegisterEvents()
    {
        TbServerBridge._OnShowFriendsReturn -= this.TbServerBridge__OnShowFriendsReturn;


        //环信SDK
        OblavelEMObject._testDebugResult -= this.ShowDubug;
        OblavelEMObject._onRegisterNewUserCompleted -= this.onRegisterNewUserCompleted;
        OblavelEMObject._onLogInCompleted -= this.onLogInCompleted;
        OblavelEMObject._onLogOutCompleted -= this.onLogOutCompleted;
        OblavelEMObject._onUserAccountConnectionStateChanged -= this.onUserAccountConnectionStateChanged;
        OblavelEMObject._onUserContactsUpdated -= this.onUserContactsUpdated;
        OblavelEMObject._onUserContactInvitationUpdated -= this.onUserContactInvitationUpdated;
        OblavelEMObject._onReceivedNewMessage -= this.onReceivedNewMessage;
        OblavelEMObject._onReceivedDeliveredAck -= this.onReceivedDeliveredAck;
        OblavelEMObject._onReceivedCmdMessage -= this.onReceivedCmdMessage;
        OblavelEMObject._onReceivedReadAck -= this.onReceivedReadAck;
        OblavelEMObject._onReceivedOfflineMessage -= this.onReceivedOfflineMessage;
        OblavelEMObject._onConversationListChanged -= this.onConversationListChanged;
        OblavelEMObject._onGroupInvitationReceived -= this.onGroupInvitationReceived;
        OblavelEMObject._onGroupInvitationAccpted -= this.onGroupInvitationAccpted;
        OblavelEMObject._onGroupInvitationDeclined -= this.onGroupInvitationDeclined;
        OblavelEMObject._onGroupUserRemoved -= this.onGroupUserRemoved;
        OblavelEMObject._onGroupDestroy -= this.onGroupDestroy;
        OblavelEMObject._onGroupApplicationReceived -= this.onGroupApplicationReceived;
        OblavelEMObject._onGroupApplicationAccept -= this.onGroupApplicationAccept;
        OblavelEMObject._onGroupApplicationDeclined -= this.onGroupApplicationDeclined;

        OblavelEMObject._onSendTxtMessageCompleted -= this.onSendTxtMessageCompleted;
        OblavelEMObject._onSendVoiceMessageCompleted -= this.onSendVoiceMessageCompleted;
        OblavelEMObject._onSendImageMessageCompleted -= this.onSendImageMessageCompleted;
        OblavelEMObject._onSendLocationMessageCompleted -= this.onSendLocationMessageCompleted;
        OblavelEMObject._onSendFileMessageCompleted -= this.onSendFileMessageCompleted;
        OblavelEMObject._onRequestedMessagesReturned -= this.onRequestedMessagesReturned;

        OblavelEMObject._onGetGroupsFromServerSuccess -= this.onGetGroupsFromServerSuccess;
        OblavelEMObject._onGetGroupsFromServerFailed -= this.onGetGroupsFromServerFailed;
        OblavelEMObject._onGetPublicGroupsFromServerSuccess -= this.onGetPublicGroupsFromServerSuccess;
        OblavelEMObject._onGetPublicGroupsFromServerFailed -= this.onGetPublicGroupsFromServerFailed;
        OblavelEMObject._onGetSpecificGroupCallBack -= this.onGetSpecificGroupCallBack;
        OblavelEMObject._onGetBlockedUsersCallBack -= this.onGetBlockedUsersCallBack;
    }
    #endregion
}
