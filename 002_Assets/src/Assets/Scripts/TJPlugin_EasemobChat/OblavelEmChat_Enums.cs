// The chat wrapper's enums: codes the native Easemob plug-in sends as integers, in the order the wrapper's switches list them.
namespace Oblavel
{
    public enum AlertViewDuration
    {
        Short = 0,
        Long = 1,
        /// <summary>
        /// The aliases share the base members' values: ShortTime and Time_STD are 0, and
        /// Normal_3sec is 1.
        /// </summary>
        ShortTime = Short,
        Time_STD = Short,
        Normal_3sec = Long,
    }

    public enum CallBackResult
    {
        /// <summary>
        /// Members count from 0 in order (Succeed 0, InProgress 1, Error 2), so reordering them
        /// changes what a native integer means.
        /// </summary>
        Succeed,
        InProgress,
        Error,
    }

    public enum TbEmSimpleResult
    {
        Success,
        Failed,
    }

    public enum TbEmMsgChatType
    {
        Chat,
    }

    public enum TbEmMsgType
    {
        Txt,
    }

    /// <summary>
    /// An empty enum: any integer cast to it keeps its bare value and matches no named member.
    /// </summary>
    public enum TbEmMsgStatus
    {
    }

    public enum TbEmMsgDirection
    {
    }

    public enum TbEmMsgEventType
    {
        /// <summary>
        /// Numbered 0 to 5, from NewMessage to ConversationListChanged.
        /// </summary>
        NewMessage,
        DeliveryAck,
        NewCMDMessage,
        ReadAck,
        OfflineMessage,
        ConversationListChanged,
    }

    public enum TbEmReturnedMessagesCase
    {
        /// <summary>
        /// Numbered 0 to 2 in order, from GotInitialDefaultAllMessages to
        /// GotMoreGroupMessagesFromDataBase.
        /// </summary>
        GotInitialDefaultAllMessages,
        GotMoreMessagesFromDataBase,
        GotMoreGroupMessagesFromDataBase,
    }

    public enum UserEmAccountConnectionState
    {
    }

    public enum ContactsUpdateState
    {
    }

    public enum ContactInvitationUpdateState
    {
    }
}
