/*
 * Keeps one persistent MonoBehaviour that fronts the native camera wrapper and adds an in-engine
 * screenshot feature. Reading Singleton finds or creates the object, builds and initialises the
 * shared TbUCam, and marks the object to survive scene loads; the instance methods then forward to
 * that TbUCam. A screenshot runs as a coroutine that captures the frame, writes it to persistent
 * storage, moves it into the gallery's Camera folder, requests a media scan and then raises
 * _onTbScreenShotCompleted.
 */
using UnityEngine;
using System.Collections;

namespace Oblavel {

	public class TbUCamObj : MonoBehaviour {
		public static event System.Action<string> _onSavePhotoCompleted;

		public static event System.Action<object> _onTbScreenShotCompleted;

		private static TbUCamObj tbUCamObj;
		public static TbUCamObj Singleton {
			get {
				// Runs on first access only; an existing component in the scene is reused,
				// otherwise a new GameObject named TbUCamObject is created.
				if (tbUCamObj == null) {
					tbUCamObj = FindObjectOfType<TbUCamObj>();

					if (tbUCamObj == null) {
						GameObject go = new GameObject("TbUCamObject");
						tbUCamObj = go.AddComponent<TbUCamObj>();
					}
						tbUCam = new TbUCam();
						tbUCam.Init();
						
						DontDestroyOnLoad(tbUCamObj.gameObject);
						ExtraSetUp();
				}
				return tbUCamObj;
			}
		}

		/// <summary>
		/// Assigned only inside the Singleton getter, so the forwarding methods below need
		/// Singleton to have been read first.
		/// </summary>
		private static TbUCam tbUCam = null;
		private static string _photoGalleryPath;
		public string P_PhotoGalleryPath {
			get { return _photoGalleryPath; }
		}
		
		#region In progress of screen shot
		private bool _screenShotInProg;
		#endregion
		#region JPEG encoding quality (0-100)
		private int _jpgEncodeQuality = 90;
		/// <summary>
		/// Set the JPEG encoding quality. Default _jpgEncodeQuality is 90. Acceptable range is 0-100
		/// </summary>
		public void Set_JpgEncodeQuality(int quality) {
			// The value is stored as given, with no clamping to 0-100.
			_jpgEncodeQuality = quality;
		}
		#endregion
		
		private static void ExtraSetUp() {
		}

		/// <summary>
		/// Unitys the screen shot and move to photo album.
		/// </summary>
		/// Params: TbScreenShotEncode imgEncoding, object callFromWhom
		public void UnityScreenShotAndMoveToPhotoAlbum(TbScreenShotEncode imgEncoding = TbScreenShotEncode.JPEG, object callFromWhom = null) {
			// A request that arrives while a capture is still running is ignored.
			if (_screenShotInProg) {
				return;
			}

			try {
				StartCoroutine(ITakeScreenShot(imgEncoding, callFromWhom));
			} catch (System.Exception ex) {
				TbUCamShowToast_Short("Exception:" + ex.Message);
			}
		}
		
		System.Collections.IEnumerator ITakeScreenShot(TbScreenShotEncode imgEncoding = TbScreenShotEncode.JPEG, object callFromWhom = null) {
			if (_screenShotInProg) {
				yield break;
			}
			
			_screenShotInProg = true;
			
			// Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
			yield return new WaitForEndOfFrame();
			try {
			int sW = Screen.width;
			int sH = Screen.height;
			string fileExtension = "jpg";
			
			Texture2D tmpCapTex = new Texture2D(sW, sH);
			tmpCapTex.ReadPixels(new Rect(0f, 0f, sW, sH), 0, 0);
			
			byte[] texData = null;
			switch (imgEncoding) {
				case TbScreenShotEncode.JPEG:
					texData = tmpCapTex.EncodeToJPG(_jpgEncodeQuality);
					break;
				case TbScreenShotEncode.PNG:
					texData = tmpCapTex.EncodeToPNG();
					fileExtension = "png";
					break;
				default :
					// Unknown encodings fall back to JPEG at a fixed quality of 90, not the
					// configured _jpgEncodeQuality.
					texData = tmpCapTex.EncodeToJPG(90);
					break;
			}
			// The temporary full-screen texture is destroyed once it has been encoded.
			Destroy(tmpCapTex);
			
			System.DateTime timeNow = System.DateTime.Now;
			// The name is the year, month and day separated by dashes, then hour, minute and
			// second run together; for example, 09:05:03 becomes "090503".
			string fileName = string.Format("Tbs_{0:0000}-{1:00}-{2:00}-{3:00}{4:00}{5:00}.{6}", 
			                                timeNow.Year,
			                                timeNow.Month,
			                                timeNow.Day,
			                                timeNow.Hour,
			                                timeNow.Minute,
			                                timeNow.Second,
			                                fileExtension);
			
			// The file is written under persistentDataPath first, then moved into the gallery
			// Camera folder, which is created if it is missing.
			string moveFromPath = Application.persistentDataPath + "/" + fileName;
			using(var fs = new System.IO.FileStream(moveFromPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				fs.Write(texData, 0, texData.Length);
			}
			
			string moveToPath = GetPhotoGalleryPath() + "/Camera";
			if (!System.IO.Directory.Exists(moveToPath)) {
				System.IO.Directory.CreateDirectory(moveToPath);
			}
			string fullDestinationFilePath = moveToPath + "/" + fileName;
			System.IO.Directory.Move(moveFromPath, fullDestinationFilePath);
			
			ForceMediaScan(GetPhotoGalleryPath());
			
			} finally {
			// Cleared in finally, so an exception during capture or file handling does not block
			// later screenshots; such an exception also skips the completion event below.
			_screenShotInProg = false;
			}
			
			if (_onTbScreenShotCompleted != null) {
				// Subscribers receive the callFromWhom object that was passed in, so they can tell
				// which caller's screenshot finished.
				_onTbScreenShotCompleted(callFromWhom);
			}
		}

		public string GetPhotoGalleryPath() {
			return tbUCam.GetPhotoGalleryPath();
		}

		/// <summary>
		/// This launches the desired Photo functionality!
		/// </summary>
		/// <param name='option'>
		/// Option: takePhoto or Save
		/// </param>
		public void StartPhotoFunctionality(TbUCamOption option, bool needCrop = true) {
			tbUCam.StartPhotoFunctionality(option, needCrop);
		}
		
		/// <summary>
		/// Force media to scan on Photo-Gallery path!
		/// popular gallery folders: "Camera", "DCIM", etc
		/// </summary>
		public void ForceMediaScan_OnPhotoGalery() {
			tbUCam.ForceMediaScan_OnPhotoGalery();
		}

		/// <summary>
		/// Force no-media/thumbnail files to be created on desired path!
		/// </summary>
		/// <param name='pathToScan'>
		/// path to scan. Pass null to scan everything!
		/// </param>
		public void ForceMediaScan(string pathToScan) {
			tbUCam.ForceMediaScan(pathToScan);
		}

		/// <summary>
		/// Display message on Toast
		/// </summary>
		/// <param name='msg'>
		/// Message.
		/// </param>
		public void TbUCamShowToast_Short(string msg) {
			tbUCam.TbUCamShowToast_Short(msg);
		}

		void OnPhotoSaveReturn(string callback) {
			if (_onSavePhotoCompleted != null) {
				// Forwards the received string to any _onSavePhotoCompleted subscribers; nothing
				// happens when none are attached.
				_onSavePhotoCompleted(callback);
			}
		}

		static void onSavePhotoCompleted(string fullFilePath) {
			Debug.Log("Return Save Image Path: " + fullFilePath);
		}
	}
}
