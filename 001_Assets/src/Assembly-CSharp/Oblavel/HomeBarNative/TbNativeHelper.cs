/*
 * Builds the JSON envelope Unity sends with native calls: the session fields from TbServerBridge
 * plus the caller's param node. is_login is "1" or "0", and user_type is "2" for
 * DesignerOrMerchant and "1" otherwise. These keys match the ones read back in
 * OnTbNativeObjCallBack.
 */
using UnityEngine;
using SimpleJSON;

namespace Oblavel.HomeBarNative {
	static public class TbNativeHelper {
		static public JSONClass TbFormNativeParamJson(JSONNode paramNodeOnly) {
			var isLogin = TbServerBridge.Singleton.P_IsUserLogIn ? "1" : "0";
			var userType = "1";
			if (TbServerBridge.Singleton.P_UserType == UserType.DesignerOrMerchant) {
				userType = "2";	
			}
			JSONClass rootReturn = new JSONClass ();
			rootReturn.Add ("server_ip", new JSONData (TbServerBridge.Singleton.Get_ServerIp ()));
			rootReturn.Add ("msg_id", new JSONData (TbServerBridge.Singleton.Get_MsgId()));
			rootReturn.Add ("sess_id", new JSONData (TbServerBridge.Singleton.Get_SessionId()));
			rootReturn.Add ("auth_cod", new JSONData (TbServerBridge.Singleton.Get_AuthCode()));
			rootReturn.Add ("is_login", new JSONData (isLogin));
			rootReturn.Add ("user_type", new JSONData (userType));
			rootReturn.Add ("param", paramNodeOnly);
			return rootReturn;
		}
	}
}
