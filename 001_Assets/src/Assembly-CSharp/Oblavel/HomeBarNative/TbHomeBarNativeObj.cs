/*
 * Routes control between the Unity 3D view and a native Android host. One persistent
 * MonoBehaviour, found or created by Singleton, owns a static TbHomeBarNative bridge. Unity-side
 * requests go out through that bridge and usually first mark the app context as Native. Native
 * replies arrive as JSON strings at OnTbNativeObjCallBack, which copies session fields into
 * TbServerBridge, switches the context back to Unity and dispatches on param.cmd, mostly by
 * raising static events that this same instance handles. Scene-loading handlers run as coroutines
 * that wait one frame and use per-kind in-progress flags to drop overlapping requests.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace Oblavel.HomeBarNative {
	
	public class TbHomeBarNativeObj : MonoBehaviour {
		/// <summary>
		/// Cached instance. tbHomeBarNative below is assigned only inside the Singleton getter, so
		/// the forwarding methods need that getter to have run first.
		/// </summary>
		private static TbHomeBarNativeObj tbHomeBarNativeObj;
		//inner existence of tb
		private static TbHomeBarNative tbHomeBarNative=null;
		
		//global
		private TbAppContext _appContext;
		/// <summary>
		/// The caller passed to the select-house request, handed back unchanged when the native
		/// side reports the result.
		/// </summary>
		private object _callSelectHouseIdSequence_FromWhichObject;
		
		//inner control
		private bool _hasSkipInitCheck;
		private bool _hasReallyInitialInit;
		/// <summary>
		/// Set when a native callback arrives and cleared by SetReadyForNative; while it is set,
		/// OnApplicationPause returns right after a resume.
		/// </summary>
		private bool _skipPauseCheck;
		
		/// <summary>
		/// Blocks a second select-house request until the matching come-back command clears it.
		/// </summary>
		private bool _selectHouseId_InProg;
		
		private bool _OnNativeRequest_QuitApp_inProg;
		
		private bool _Load_DesignSet_inProg;
		private bool _Load_EmptyScene_inProg;
		private bool _Load_IndieShow_inProg;

		//random
		private bool _StartWithRandomEmptyScene_inProg;
		private bool _ComeBackFromLoginView_inProg;
		
		private bool close3d;

		/// <summary>
		/// These events are static and every live instance subscribes in Awake, so each handler
		/// compares the sender with this and acts only on its own events.
		/// </summary>
		public static event OnNativeCallBack_Request3D_DesignSet _OnNativeCallBack_Request3D_DesignSet;
		public static event OnNativeCallBack_Request3D_EmptyScene _OnNativeCallBack_Request3D_EmptyScene;
		public static event OnNativeCallBack_Request3D_IndieShow _OnNativeCallBack_Request3D_IndieShow;
		public static event OnNativeCallBack_ComeBackFrom_DetailPage_Product _OnNativeCallBack_ComeBackFrom_DetailPage_Product;
		public static event OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence _OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence;
		public static event OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene _OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene;
		public static event OnNativeCallBack_ComeBackFrom_LoginView _onNativeCallBack_ComeBackFrom_LoginView;

		/// <summary>
		/// Hooks for other code, invoked by the native messages OnShowOrHideDetail and OnChangeMode
		/// when they are set.
		/// </summary>
		public System.Action<bool> ShowOrHideDetail=null;
		public System.Action<string> ChangeModel=null;
		/// <summary>
		/// Looks first at the cached field, then for any instance in the scene, then creates a new
		/// GameObject. Whichever way it is obtained, a fresh bridge is built and initialised and
		/// the object is kept across scene loads.
		/// </summary>
		public static TbHomeBarNativeObj Singleton {
			get {
				if (tbHomeBarNativeObj == null) {
					tbHomeBarNativeObj = GameObject.FindObjectOfType<TbHomeBarNativeObj> ();
					if (tbHomeBarNativeObj == null) {
						GameObject obj = new GameObject ("TbHomeBarNativeObj");
						tbHomeBarNativeObj = obj.AddComponent<TbHomeBarNativeObj> ();
					}
						tbHomeBarNative = new TbHomeBarNative ();
						tbHomeBarNative.Init ();
						GameObject.DontDestroyOnLoad (tbHomeBarNativeObj.gameObject);
						ExtraSetUp ();
					
				}
				return tbHomeBarNativeObj;
			}
		}

		private static void ExtraSetUp() {
		}

		/// <summary>
		/// Registering here pairs with removal in OnDestroy, so a destroyed instance leaves no
		/// handlers on the static events. The context starts as Unity.
		/// </summary>
		void Awake() {
			RegisterEvents ();
			_appContext = TbAppContext.Unity;
		}
		
		void OnDestroy() {
			De_RegisterEvents ();	
		}

		string HouseRandId = string.Empty;

		// Use this for initialization
		void Start() {
		}


		/// <summary>
		/// Acts only on resume. The first resume not covered by _skipPauseCheck only sets
		/// _hasSkipInitCheck, and later resumes do nothing further.
		/// </summary>
		void OnApplicationPause(bool isPause) {
			Debug.LogError("Unity 在刷新场景调用1");
			
			if(isPause) {
				return;
			}
			
			if (_skipPauseCheck) {
				return;	
			}
			
			if (!_hasSkipInitCheck) {
				_hasSkipInitCheck = true;
				return;	
			}
		}

		/// <summary>
		/// After a 0.1 s wait for native callbacks to arrive, asks the host for its main UI only if
		/// the context is still Native.
		/// </summary>
		IEnumerator DelayCheckContext() {
			Debug.LogError("Unity 在刷新场景调用2");
			//Need Wait For Native Callback Stuff First
			yield return new WaitForSeconds(0.1f);
			if (_appContext == TbAppContext.Native) {
				
				Debug.LogError("Unity 在刷新场景调用3");
				SetReadyForNative();
				tbHomeBarNative.Tb_U2A_AskToShow_MainUI();
				_appContext = TbAppContext.Native;
			}
		}
		
		
		private void RegisterEvents() {
			_OnNativeCallBack_Request3D_DesignSet += onNativeCallBackRequest3DDesignSet;
			_OnNativeCallBack_Request3D_EmptyScene += onNativeCallBackRequest3DEmptyScene;
			_OnNativeCallBack_Request3D_IndieShow += onNativeCallBackRequest3DIndieShow;
			_OnNativeCallBack_ComeBackFrom_DetailPage_Product += onNativeCallBackComeBackFromDetailPageProduct;
			_OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence += onNativeCallBackComeBackFromSelectEmptyHouseIdPageSequence;
			_OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene += onNativeCallBackComeBackFromQuickStartWithRandomEmptyScene;
			_onNativeCallBack_ComeBackFrom_LoginView += onNativeCallBackComeBackFromLoginView;
		}
		
		private void De_RegisterEvents() {
			_OnNativeCallBack_Request3D_DesignSet -= onNativeCallBackRequest3DDesignSet;
			_OnNativeCallBack_Request3D_EmptyScene -= onNativeCallBackRequest3DEmptyScene;
			_OnNativeCallBack_Request3D_IndieShow -= onNativeCallBackRequest3DIndieShow;
			_OnNativeCallBack_ComeBackFrom_DetailPage_Product -= onNativeCallBackComeBackFromDetailPageProduct;
			_OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence -= onNativeCallBackComeBackFromSelectEmptyHouseIdPageSequence;
			_OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene -= onNativeCallBackComeBackFromQuickStartWithRandomEmptyScene;
			_onNativeCallBack_ComeBackFrom_LoginView -= onNativeCallBackComeBackFromLoginView;
		}

		
		/// <summary>
		/// Marks that control is passing to native: the context becomes Native and the resume check
		/// is re-armed. OnTbNativeObjCallBack reverses both.
		/// </summary>
		private void SetReadyForNative() {
			_skipPauseCheck = false;
			_appContext = TbAppContext.Native;
		}

		/// <summary>
		/// While already in Native context this is ignored, so repeated exit requests send a single
		/// U2A_AskToShow_MainUI until a native callback resets the context.
		/// </summary>
		public void TbU2A_AskToShow_MainUI(){
			if (_appContext == TbAppContext.Native) {
				return;	//do nothing if Requesting Native Scene Changes, Control Worried
			}


			Debug.LogError ("unity调用退出场景TbU2A_AskToShow_MainUI Over");
			SetReadyForNative();
			tbHomeBarNative.Tb_U2A_AskToShow_MainUI();
			_appContext = TbAppContext.Native;

			}
		
		/// <summary>
		/// Builds {"id": prodId, "layout": orientation as text}, so an option whose int value is 1
		/// sends layout "1". The object is wrapped with session fields before control is handed to
		/// native.
		/// </summary>
		public void Tb_U2A_AskToShow_DetailPage_Product(string prodId, TbPageOrientationOption orientationOption) {
			int orientation = (int)orientationOption;
			JSONClass param = new JSONClass ();
			param.Add ("id", new JSONData (prodId));
			param.Add ("layout", new JSONData (orientation+""));
			JSONClass paramJson = TbNativeHelper.TbFormNativeParamJson(param);
			string toNativeParamJson = paramJson.ToString ();
			SetReadyForNative();
			tbHomeBarNative.Tb_U2A_AskToShow_DetailPage_Product(toNativeParamJson);
		}
		
		/// <summary>
		/// Stores the caller so it can be returned with the result. Further calls are ignored while
		/// a request is pending.
		/// </summary>
		public void Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence(object fromWhichObj){
			if (_selectHouseId_InProg) {
				return;	
			}
			_selectHouseId_InProg = true;
			_callSelectHouseIdSequence_FromWhichObject = fromWhichObj;
			SetReadyForNative();
			tbHomeBarNative.Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence();
		}
		
		/// <summary>
		/// Forwards the JSON as given, without SetReadyForNative, so the app context does not
		/// change.
		/// </summary>
		public void Tb_U2A_AskToPut_UnityScreenShotTo_PhotoAlbum(string paramJson){
			tbHomeBarNative.Tb_U2A_AskToPut_UnityScreenShotTo_PhotoAlbum(paramJson);
		}

		public void Tb_U2A_UnityReturnToPreviousUI() {
			SetReadyForNative();
			tbHomeBarNative.Tb_U2A_AskToShow_MainUI();
		}

		private float lastTime;

		/// <summary>
		/// Rate-limits toasts with lastTime, which starts at 0. With time 5, a call 3 s after
		/// startup is dropped (3 - 0 &lt; 5), and a toast at 10 s blocks all others until 15 s.
		/// Dropped calls do not move lastTime.
		/// </summary>
		public void ShowMessage(string msg,float time=5)
		{
			if (Time.realtimeSinceStartup - lastTime < time)
			{
				return;
			}
			tbHomeBarNative.TbHomeBarNative_Toast_Short1(msg);
			lastTime=Time.realtimeSinceStartup;
		}

		public void TbHomeBarNative_Toast_Short(string msg){
			tbHomeBarNative.TbHomeBarNative_Toast_Short1(msg);
		}
		
		/// <summary>
		/// Sends only the session envelope around an empty param object, and leaves the context
		/// unchanged.
		/// </summary>
		public void Tb_U2A_UnityNeedLogInView() {
			JSONClass param = new JSONClass ();
			JSONClass paramJson = TbNativeHelper.TbFormNativeParamJson(param);
			string toNativeParamJson = paramJson.ToString ();
			tbHomeBarNative.Tb_U2A_UnityNeedLogInView(toNativeParamJson);
		}
		
		public void Tb_U2A_Share360(string ShareUrl , int platform){
			tbHomeBarNative.Tb_U2A_Share360(ShareUrl , platform);
		}
		
		public void Tb_U2A_UnityToShoppingCart(string goodsId) {
			tbHomeBarNative.Tb_U2A_UnityToShoppingCart(goodsId);
		}
		
		public void Tb_U2A_OnUnityLoaded() {
			tbHomeBarNative.Tb_U2A_OnUnityLoaded();
		}


		/// <summary>
		/// The args string is only logged. This asks the host to show its main UI without changing
		/// _appContext.
		/// </summary>
		public void OnReadyKill3d(string args)
		{
			Debug.LogError("收到安卓kill命令！"+args);
			tbHomeBarNative.Tb_U2A_AskToShow_MainUI();

		}

		public void OnChangeMode(string id)
		{
			Debug.LogError("收到换模型请求！"+id);
			if (ChangeModel != null) {
				ChangeModel(id);
			}

		}
		public void OnChangeSelectSubGoods(string id)
		{
			OnChangeMode (id);
		}

		public void OnChangeModeColor(string id)
		{
			

		}

		/// <summary>
		/// Only the exact string "true" maps to true; any other value, including "True", maps to
		/// false.
		/// </summary>
		public void OnShowOrHideDetail(string  show)
		{
			Debug.LogError("收到OnShowOrHideDetail命令！");
			if (ShowOrHideDetail != null) {
				ShowOrHideDetail(show=="true"?true:false);
			}

		}

		/// <summary>
		/// Drops to quality level 0 when the host sends "0"; any other value leaves the settings
		/// alone.
		/// </summary>
		public void SwitchIOSplatform(string callback)
		{
			
			if (callback == "0") {
				QualitySettings.SetQualityLevel (0);
			}
			
		}
		/// <summary>
		/// Entry point for native replies. It first hands control back to Unity and marks the
		/// server bridge initialised, then copies the envelope's session fields, then dispatches on
		/// param.cmd.
		/// </summary>
		public void OnTbNativeObjCallBack(string callback) {
			_skipPauseCheck = true;
			_appContext = TbAppContext.Unity;
			TbServerBridge.Singleton.Set_IsServerBridgeInit(true);
			
			//Parse First
			JSONNode rootNode = JSONNode.Parse (callback);
			string serverIp = rootNode ["server_ip"].Value;
			Debug.LogError("收到json");
			// An empty server_ip keeps the previous value. The fields below are copied even when
			// they are empty.
			if (!string.IsNullOrEmpty (serverIp)) {
				TbServerBridge.Singleton.Set_ServerIp (serverIp);
			} else {
				Debug.LogError("服务器ip=null");
			}

			string msgId = rootNode ["msg_id"].Value;
			TbServerBridge.Singleton.Set_MsgId (msgId);

			string sessId = rootNode ["sess_id"].Value;
			TbServerBridge.Singleton.Set_SessionId (sessId);

			string authCode = rootNode ["auth_cod"].Value;
			TbServerBridge.Singleton.Set_AuthCode (authCode);

			// Only the value 1 counts as logged in.
			bool isLogin = rootNode ["is_login"].AsInt == 1;
			TbServerBridge.Singleton.Set_IsUserLogIn (isLogin);

			int user_type = rootNode ["user_type"].AsInt;
			TbServerBridge.Singleton.Set_UserType ((UserType)user_type);


			JSONNode paramJson = rootNode["param"];
			TbNativeCommand cmd = (TbNativeCommand)paramJson ["cmd"].AsInt;
			// id stays null when the param lookup yields null, and the handlers receive that null.
			string id = null;
			JSONNode tmpId = paramJson ["id"];
			if (tmpId != null) {
				id = tmpId.Value;
			}
			Debug.LogError("FUCK   CallBack:   "+cmd);
			bool needGuide=paramJson["needGuide"].AsBool;
			// vipId is overwritten and IsVIP reset on every callback, before args can set IsVIP
			// again.
			MainLogic.Instance.vipId = paramJson ["vipId"].Value;
			JhShowProInfoManager.Me.IsVIP = false;
			// args is a JSON string nested inside param, so it is parsed a second time. Type "1"
			// opens the single panel for item, sets IsVIP and returns before the cmd switch; other
			// types fall through to it.
			if (!string.IsNullOrEmpty (paramJson ["args"].Value)) {
				
				JSONNode argsitem= JSONNode.Parse (paramJson ["args"].Value);

				
				string type =argsitem["type"].Value ;

				MainLogic.Instance.argsItem = argsitem ["item"].Value;
				switch(type)
				{
					case "1":
						UtilToolFunction.ExtentToSinglePanel ( MainLogic.Instance.argsItem);
						JhShowProInfoManager.Me.IsVIP = true;
						break;
					case "2":
						break;
					case "3":
						break;
				}
				if (type == "1")
				{
					return;	
				}
				
			}

			switch (cmd) {
				
				case TbNativeCommand.Request3D_DesignSet: 
				{bool isEdit = paramJson ["c_edit"].AsInt == 1;
						EditOption editOption=isEdit?EditOption.CanEdit:EditOption.View;
						// Maps sceneOption: 0 is design set, 1 empty scene, 2 my works, 4 my works
						// with is_other_works set, and 3 load to my home. Any other number keeps
						// the design-set default.
						int sceneOption=paramJson ["sceneOption"].AsInt;
					UtilParam.Me.is_other_works = false;
					UtilParam.Me.work_name = string.Empty;
					if(paramJson ["work_name"].Value!=null)
					{
						UtilParam.Me.work_name = paramJson ["work_name"].Value;
						
					}
						Start3DSceneOption stStart3DSceneOption = Start3DSceneOption.Start_DesignSet;
						switch (sceneOption)
						{

							case 0:
								stStart3DSceneOption = Start3DSceneOption.Start_DesignSet;
								break;
							case 1:
								stStart3DSceneOption = Start3DSceneOption.Start_EmptyScene;
								break;
							case 2:
							case 4:
								stStart3DSceneOption = Start3DSceneOption.Start_MyWorks;
								if (sceneOption == 4)
								{
									UtilParam.Me.is_other_works = true;
								}
								break;
							case 3:
								stStart3DSceneOption = Start3DSceneOption.Start_LoadToMyHome;
								break;
						}
						// isHall is true only when an isHall node is present and its value is 1.
						bool isHall = false;
						var tmpIsHall = paramJson["isHall"];
						if (tmpIsHall!=null)
						{
							isHall =tmpIsHall.AsInt ==1;
						}
						if (_OnNativeCallBack_Request3D_DesignSet != null) {
							_OnNativeCallBack_Request3D_DesignSet (this, id,stStart3DSceneOption, editOption,isHall);
						}
						break;
				}
				case TbNativeCommand.Request3D_EmptyScene: 
				{
					if (_OnNativeCallBack_Request3D_EmptyScene != null) {
							_OnNativeCallBack_Request3D_EmptyScene(this, id);
					}
					break;	
				}
				case TbNativeCommand.Request3D_IndieShow: 
				{
					if (_OnNativeCallBack_Request3D_IndieShow != null) {
							_OnNativeCallBack_Request3D_IndieShow(this, id);
					}
					break;	
				}
				case TbNativeCommand.OnComeBackFrom_DetailPage_Product: 
				{
					if (_OnNativeCallBack_ComeBackFrom_DetailPage_Product != null) {
							_OnNativeCallBack_ComeBackFrom_DetailPage_Product(this, id);
					}
					break;	
				}
				case TbNativeCommand.OnComeBackFrom_SelectEmptyHouseIdPageSequence: 
				{
					// A result that arrives with no pending request is ignored. Otherwise the flag
					// is cleared before the event is raised, so a new request can start from its
					// handler.
					if(_selectHouseId_InProg) {
						_selectHouseId_InProg = false;
						TbSelectEmptyHouseSequenceResult selectResult = (TbSelectEmptyHouseSequenceResult)paramJson["result"].AsInt;
						if (_OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence != null) {
							_OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence(this, 
								_callSelectHouseIdSequence_FromWhichObject,
								selectResult,
								id);
						}
					}
					break;	
				}
				case TbNativeCommand.OnComeBackFrom_WantQuickStartWithRandomEmptyScene: 
				{
					if (_OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene != null) {
						_OnNativeCallBack_ComeBackFrom_QuickStartWithRandomEmptyScene(this);
					}
					break;	
				}
				
				case TbNativeCommand.OnNativeRequest_QuitApp: 
				{
					
					StartCoroutine(IOnNativeRequest_QuitApp());
					break;	
				}
				
				case TbNativeCommand.OnComeBackFrom_LogInView: 
				{
					bool comeBackIsLogin = false;
					var tmpIsLogin = paramJson["is_login"];
					if (tmpIsLogin != null) {
						comeBackIsLogin = tmpIsLogin.AsInt == 1;
					}
					if (_onNativeCallBack_ComeBackFrom_LoginView != null) {
						_onNativeCallBack_ComeBackFrom_LoginView(this, comeBackIsLogin);
					}
					break;	
				}
				// Loads directly instead of through an event, always editable and never as a hall,
				// after storing the theme in UtilParam.
				case TbNativeCommand.Request3D_ThemeToMyHome: 
				{
					string theme = (string)paramJson["theme"];
					string themeSceneId = (string)paramJson["id"];
					UtilParam.Me.themeId = theme;
					TbServerBridge.Singleton.TbCommand_To_Load_Scene(themeSceneId,Start3DSceneOption.Start_LoadToMyHome,EditOption.CanEdit,0,false);
					break;	
				}
				default: {
					Debug.LogWarning("Processing Native CallBack And Trying To Understand Which Command to Go::Should Not Be Seeing this At All");
					break;	
				}
			}
		}
		
		/// <summary>
		/// The in-progress flag drops repeated quit commands while the one-frame wait runs.
		/// </summary>
		private IEnumerator IOnNativeRequest_QuitApp() {
			if(_OnNativeRequest_QuitApp_inProg) {
				yield break;	
			}
			_OnNativeRequest_QuitApp_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			Application.Quit();
			_OnNativeRequest_QuitApp_inProg = false;
		}

		/// <summary>
		/// Shared one-frame delay that each coroutine below waits on before it acts.
		/// </summary>
		private IEnumerator TbGeneralWaitYieldAfterComeBackFromNative () {
			yield return null;
		}


		private void onNativeCallBackRequest3DDesignSet(TbHomeBarNativeObj nativeObj, 
		                                                string designSetId, 
		                                                Start3DSceneOption sceneOption, 
		                                                EditOption isEdit, 
		                                                bool isHall){
			// Every instance receives the static event, and only the one that raised it starts the
			// load.
			if (nativeObj != this) return;
			StartCoroutine(ICommand_To_Load_DesignSet(designSetId, 
			                                          sceneOption, 
			                                          isEdit, 
			                                          isHall));
		}

		/// <summary>
		/// The flag is set before the one-frame wait and cleared after it, so a second request
		/// arriving in between is dropped, not queued.
		/// </summary>
		private IEnumerator ICommand_To_Load_DesignSet(string designSetId, 
		                                               Start3DSceneOption sceneOption, 
		                                               EditOption isEdit, 
		                                               bool isHall) {
			if(_Load_DesignSet_inProg) {
				yield break;	
			}
			_Load_DesignSet_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			TbServerBridge.Singleton.TbCommand_To_Load_Scene(designSetId, sceneOption, isEdit, 0, isHall);
			_Load_DesignSet_inProg = false;
		}
		
		private void onNativeCallBackRequest3DEmptyScene(TbHomeBarNativeObj nativeObj, 
		                                                string emptySceneId){
			if (nativeObj != this) return;
			StartCoroutine(ICommand_To_Load_EmptyScene(emptySceneId));
		}

		private IEnumerator ICommand_To_Load_EmptyScene(string emptySceneId) {
			if(_Load_EmptyScene_inProg) {
				yield break;	
			}
			_Load_EmptyScene_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			TbServerBridge.Singleton.TbCommand_To_Load_Scene(emptySceneId, Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
			_Load_EmptyScene_inProg = false;
		}
			
		private void onNativeCallBackRequest3DIndieShow(TbHomeBarNativeObj nativeObj, string productId){
			if (nativeObj != this) return;
			StartCoroutine(ICommand_To_Load_IndieShow(productId));
		}

		private IEnumerator ICommand_To_Load_IndieShow(string productId) {
			if(_Load_IndieShow_inProg) {
				yield break;	
			}
			_Load_IndieShow_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			TbServerBridge.Singleton.TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, productId);
			_Load_IndieShow_inProg = false;
		}
		
		private void onNativeCallBackComeBackFromDetailPageProduct(TbHomeBarNativeObj nativeObj, string productId){
		}
		
		private void onNativeCallBackComeBackFromSelectEmptyHouseIdPageSequence(TbHomeBarNativeObj nativeObj, 
		                                                                        object fromWhichObj, 
		                                                                        TbSelectEmptyHouseSequenceResult selectResult, 
		                                                                        string emptySceneId){

		}

		private void onNativeCallBackComeBackFromQuickStartWithRandomEmptyScene
		(TbHomeBarNativeObj nativeObj){
			if (nativeObj != this) return;
			StartCoroutine(ICommand_To_StartWithRandomEmptyScene());
		}

		public void ggggg()
		{
			StartCoroutine(ICommand_To_StartWithRandomEmptyScene());
		}

		/// <summary>
		/// Subscribes to _onGetHouseRand before requesting a random house id. The flag clears right
		/// after the request is sent, not when the reply arrives.
		/// </summary>
		private IEnumerator ICommand_To_StartWithRandomEmptyScene()
		{
			if(_StartWithRandomEmptyScene_inProg) {
				yield break;	
			}
			_StartWithRandomEmptyScene_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			HouseRandId = string.Empty;
			TbServerBridge._onGetHouseRand += TbServerBridge__onGetHouseRand;
			TbServerBridge.Singleton.Tb_GetHouseRand();
			_StartWithRandomEmptyScene_inProg = false;
		}
		
		/// <summary>
		/// Unsubscribes on every outcome, so one request loads at most one scene. Only a completed
		/// request with ErrType.None loads the returned id as an editable empty scene.
		/// </summary>
		void TbServerBridge__onGetHouseRand (RequestState reqState, TbAbsoluteData.ErrType err, string msg, string RandId)
		{
			if (reqState == RequestState.Completed && err == TbAbsoluteData.ErrType.None) {
				HouseRandId = RandId;
				Debug.LogError("HouseRandId:  "+RandId);
				TbServerBridge.Singleton.TbCommand_To_Load_Scene(HouseRandId, Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
				TbServerBridge._onGetHouseRand -= TbServerBridge__onGetHouseRand;
			}else{
				HouseRandId = string.Empty;
				TbServerBridge._onGetHouseRand -= TbServerBridge__onGetHouseRand;
			}
		}


		/// <summary>
		/// Applies the login state reported by native to TbServerBridge immediately.
		/// </summary>
		private void onNativeCallBackComeBackFromLoginView(TbHomeBarNativeObj nativeObj, bool isLogin) {
			if (nativeObj != this) return;	

			TbServerBridge.Singleton.Set_IsUserLogIn(isLogin);

		}

		private IEnumerator IComeBackFromLoginView(bool isLogin) {
			if(_ComeBackFromLoginView_inProg) {
				yield break;	
			}
			_ComeBackFromLoginView_inProg = true;
			yield return TbGeneralWaitYieldAfterComeBackFromNative();
			TbServerBridge.Singleton.Set_IsUserLogIn(isLogin);
			_ComeBackFromLoginView_inProg = false;
		}

		#region HomeBarMacoMethods
		/// <summary>
		/// Passes the arguments straight to the bridge without changing the context.
		/// </summary>
		public void U2A_OpenGoodsDetail(string id, bool b)
		{
			Debug.LogError("U2A_OpenGoodsDetail"+b);
			tbHomeBarNative.U2A_OpenGoodsDetail (id, b);
		}
		#endregion
	}
}
