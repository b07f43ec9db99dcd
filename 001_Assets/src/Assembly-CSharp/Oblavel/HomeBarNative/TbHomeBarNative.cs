/*
 * Wraps one Java bridge object reached through Unity's Android JNI layer and forwards Unity
 * requests to it as named method calls. Init must run first: it gets the current Unity activity,
 * fetches the bridge through its static GetInstance, and hands it the activity, the bundle
 * identifier and the persistent data path. The forwarding methods then pass their string, int or
 * bool arguments through unchanged. Most of them return silently before Init, and log and return
 * off Android, so editor and desktop runs never reach JNI.
 */
using UnityEngine;

namespace Oblavel.HomeBarNative {
	public class TbHomeBarNative {
		private AndroidJavaObject _tbHomeBarNativeObj;
		private AndroidJavaObject _uPlayerActivityContext;
		
		/// <summary>
		/// Becomes true on the first Init call even off Android, where _tbHomeBarNativeObj stays
		/// null; the forwarders' platform checks keep them from using it there.
		/// </summary>
		private bool _isInit;
		public TbHomeBarNative() {
			_isInit = false;
		}
		
		public void Init() {
			
			if (_isInit) {
				return;	
			}
			
			// This is set before the platform check, so the body runs at most once per instance,
			// even when it returns early off Android.
			_isInit = true;
			
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_uPlayerActivityContext = GetUnityPlayerCurrentActivity();
			// The using block disposes only the Java class handle. The instance returned by
			// GetInstance is kept in the field for all later calls.
			using(AndroidJavaClass TbHomeBarNativeBridgeClass = new AndroidJavaClass("com.oblavel.tbhomebarnative.TbHomeBarNativeBridge")) {
				_tbHomeBarNativeObj = TbHomeBarNativeBridgeClass.CallStatic<AndroidJavaObject>("GetInstance");
			}
			// SetContext must follow GetInstance, and every U2A call below goes to this same
			// object.
			_tbHomeBarNativeObj.Call("SetContext", _uPlayerActivityContext, 
			                         Application.bundleIdentifier, 
			                         Application.persistentDataPath);
		}
		
		
		/// <summary>
		/// Reads the static UnityPlayer.currentActivity field, which is the activity hosting the
		/// Unity view, and returns null off Android.
		/// </summary>
		private AndroidJavaObject GetUnityPlayerCurrentActivity() {
			if(Application.platform != RuntimePlatform.Android) {
				return null;
			}
			AndroidJavaObject activity;
			using(var UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				activity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			}
			return activity;
		}

		/// <summary>
		/// Uses the same two guards as the other forwarders; the Java method it calls has the same
		/// name without the trailing 1.
		/// </summary>
		public void TbHomeBarNative_Toast_Short1(string msg){
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}	
			_tbHomeBarNativeObj.Call("TbHomeBarNative_Toast_Short", msg);
		}
		
		public void Tb_U2A_AskToShow_MainUI() {
			Debug.LogError ("警告：unity调用android 退出接口 Tb_U2A_AskToShow_MainUI()!");

			if (!_isInit) {
				return;	
			}


			Debug.LogError ("Tb_U2A_AskToShow_MainUI() call Java close scene3d ！"+Time.time);
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_AskToShow_MainUI");
		}
		
		public void Tb_U2A_AskToShow_DetailPage_Product(string paramJson) {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_AskToShow_DetailPage_Product", paramJson);
		}

		/// <summary>
		/// platform is passed through unchanged as a Java int alongside the URL.
		/// </summary>
		public void Tb_U2A_Share360(string Share360URL,int platform) {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_Share360", Share360URL, platform);
		}
		
		public void Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence() {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_AskToShow_SelectEmptyHouseIdPageSequence");
		}
		
		public void Tb_U2A_AskToPut_UnityScreenShotTo_PhotoAlbum(string paramJson) {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_AskToPut_UnityScreenShotTo_PhotoAlbum", paramJson);
		}
		
		public void Tb_U2A_UnityReturnToPreviousUI() {
			if (!_isInit) {
				return;	
			}
		}
		
		public void Tb_U2A_UnityNeedLogInView(string paramJson) {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_UnityNeedLogInView", paramJson);
		}
		
		public void Tb_U2A_UnityToShoppingCart(string goodsId) {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_UnityToShoppingCart", goodsId);
		}
		
		public void Tb_U2A_OnUnityLoaded() {
			if (!_isInit) {
				return;	
			}
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_OnUnityLoaded");
		}

		/// <summary>
		/// Checks only the platform, not _isInit, so Init must already have run on Android before
		/// this is called.
		/// </summary>
		public void U2A_OpenGoodsDetail(string id, bool b)
		{
			if(Application.platform != RuntimePlatform.Android) {
				Debug.Log("Method Must Be Called From Android Native");
				return;
			}
			_tbHomeBarNativeObj.Call("U2A_OpenGoodsDetail",id,b);
		}

	}
}
