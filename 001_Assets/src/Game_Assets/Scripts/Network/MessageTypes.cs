// The act names and the delegate types of the generic command channel (Network.Message / Network.MessageReceive).
using SimpleJSON;

namespace Network
{
    /// <summary>
    /// The single member names the only send type declared here.
    /// </summary>
    public enum HttpSendType
    {
        Get
    }

    public delegate void RetUnserializeMessageHandler(object data);

    public delegate void MessageReceiveHandler(JSONNode arg, RetUnserializeMessageHandler callback);
}

namespace Oblavel
{
    public enum NetWorkMessageEvent
    {
        house_to_work,
        get_work_ab,
        goods_list,
        supplier_goods_list,
        space_to_theme,
        theme_json,
        /// <summary>
        /// The leading underscore is there only because a C# identifier cannot begin with a digit.
        /// </summary>
        _3d_priv,
        find_group_goods
    }
}
