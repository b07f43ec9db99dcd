/*
 * Wraps a native Android camera and gallery helper object so Unity code can reach it through plain
 * C# calls. Init must run first: it fetches the current Unity activity, obtains the native
 * singleton, and hands it the activity and the bundle identifier. Until Init has run, and on any
 * non-Android platform, every other method returns early (null for the gallery path) without
 * touching Java.
 */
using UnityEngine;

namespace Oblavel {
	public class TbUCam {

		private const string takePhoto = "takePhoto";
		private const string takeSave = "takeSave";

		AndroidJavaObject _tbUCamObj;
		AndroidJavaObject _uPlayerActivityContext;
		/// <summary>
		/// Set only at the end of Init, after SetContext has returned, so an exception from the
		/// native lookup leaves the wrapper uninitialised.
		/// </summary>
		bool _isInit;

		public TbUCam() {
			_isInit = false;
		}
		
		public void Init() {
			if (_isInit) {
				return;
			}

			if (Application.platform != RuntimePlatform.Android) {
				return;
			}

			_uPlayerActivityContext = GetUnityPlayerCurrentActivity();
			using(var tbUcamClass = new AndroidJavaClass("com.oblavel.tbucamsave.TbUCamObject")) {
				_tbUCamObj = tbUcamClass.CallStatic<AndroidJavaObject>("GetInstance");
			}
			_tbUCamObj.Call("SetContext", _uPlayerActivityContext, Application.bundleIdentifier);
			
			_isInit = true;
		}

		/// <summary>
		/// Reads UnityPlayer's static currentActivity field; the class handle is disposed, but the
		/// returned activity reference is kept.
		/// </summary>
		AndroidJavaObject GetUnityPlayerCurrentActivity() {
			if (Application.platform != RuntimePlatform.Android) {
				return null;
			}

			AndroidJavaObject _activityContext;
			using(var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				_activityContext = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			}
			return _activityContext;
		}
		
		/// <summary>
		/// This launches the desired Photo functionality!
		/// </summary>
		/// <param name='option'>
		/// Option: takePhoto or Save
		/// </param>
		public void StartPhotoFunctionality(TbUCamOption option, bool needCrop) {
			if (!_isInit) {
				return;
			}
			
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			
			string optionStr = string.Empty;
			switch (option) {
				case TbUCamOption.TakePhoto:
					optionStr = takePhoto;
					break;
				case TbUCamOption.Save:
					optionStr = takeSave;
					break;
				// Any enum value other than Save falls back to the take-photo command, so the
				// native side always receives one of the two known strings.
				default:
					optionStr = takePhoto;
					break;
			}

			// The crop flag crosses to Java as a string: "1" for true, "0" for false.
			string needCropStr = (needCrop ? "1" : "0");

			_tbUCamObj.Call("TakePhoto", optionStr, needCropStr);
		}

		public string GetPhotoGalleryPath() {
			if (!_isInit) {
				return null;
			}
			
			if (Application.platform != RuntimePlatform.Android) {
				return null;
			}
			
			return _tbUCamObj.CallStatic<string>("TbGetGalleryPath");
		}

		public void ForceMediaScan_OnPhotoGalery() {
			if (!_isInit) {
				return;
			}
			
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			
			_tbUCamObj.Call("ForceMediaScan_OnPhotoGalery");
		}

		public void ForceMediaScan(string pathToScan) {
			if (!_isInit) {
				return;
			}
			
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			
			_tbUCamObj.Call("ForceMediaScan", pathToScan);
		}

		public void TbUCamShowToast_Short(string msg) {
			if (!_isInit) {
				return;
			}
			
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			
			_tbUCamObj.Call("TbUCamShowToast_Short", msg);
		}
		
	}
}
