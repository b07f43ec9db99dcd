/*
 * Loads an empty house scene from an asset bundle and tracks which bundle each of its dependency
 * targets uses. The constructor and Reload_RepData request bundle details from TbServerBridge, and
 * onGetAbDetailHouseEmptyScene accepts only the reply meant for this instance. On success it
 * stores the default player pose and hands the data to SetAndPrepareData. Download_And_LoadAsset
 * then drives a WWW2 scene download through the IWWWCallBack methods, and onDone runs finishLoad,
 * which loads the scene, adjusts lights, skybox and ambient light, raises the completion event and
 * then runs tryToLoadOther to map targets onto transforms. Four flags (_loadDataInProg,
 * _loadAssetInProg, _isSceneLoaded, _shouldStopLoading) coordinate these steps, and a stop request
 * is only acted on when finishLoad starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;

using com.welvilin;

using Oblavel;
using Oblavel.AssetBundleManager;

/// <summary>
/// Signatures for the static events below; each passes the raising instance first so shared
/// subscribers can tell instances apart.
/// </summary>
public delegate void On_TbEmptyScene_Rep_Obj_DataNotReady_Warning (TbEmptyScene_Rep_Obj whichEmptyScene, string msg);

public delegate void On_TbEmptyScene_Rep_Obj_PrepareData_Failed (TbEmptyScene_Rep_Obj whichEmptyScene);

public delegate void On_TbEmptyScene_Rep_Obj_LoadScene_PreLoad (TbEmptyScene_Rep_Obj whichEmptyScene, bool wasDownloadOnly);

/// <summary>
/// Raised both for download progress (from onProgress) and for scene activation progress (from
/// Update), with values in the 0 to 1 range.
/// </summary>
public delegate void On_TbEmptyScene_Rep_Obj_DownloadProgress_Changed (TbEmptyScene_Rep_Obj whichEmptyScene, string _abName, LoadingType _loadingType, float newProgress);
public delegate void On_TbEmptyScene_Rep_Obj_DownLoaded (TbEmptyScene_Rep_Obj whichEmptyScene);
public delegate void On_TbEmptyScene_Rep_Obj_LoadScene_Completed (TbEmptyScene_Rep_Obj whichEmptyScene, bool wasDownloadOnly, bool isLoaded);

public delegate void On_TbEmptyScene_Rep_Obj_NeedStop_While_LoadInProgress (TbEmptyScene_Rep_Obj whichEmptyScene);

public delegate void On_TbEmptyScene_Rep_Obj_Download_Failed (TbEmptyScene_Rep_Obj whichEmptyScene,TbAssetBundle_Data_Obj abdata, bool isLoadingtargetab,WWW2 www);

public delegate void On_TbEmptyScene_Rep_Obj_NeedToLoadMattTexBundle_Download_Failed (TbEmptyScene_Rep_Obj whichEmptyScene,TbAssetBundle_Depend_Target ind_target, TbAssetBundle_Data_Obj ind_abObj, TbAssetBundle_Data_Obj[] ind_abObjArray);

/// <summary>
/// On_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo
/// Provides only the default playerTransInfo, not actualize it
/// Used for outer pursue
/// </summary>
/// <param name="whichEmptyScene">Which empty scene.</param>
public delegate void On_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo (TbEmptyScene_Rep_Obj whichEmptyScene);

/// <summary>
/// Implements IWWWCallBack so the WWW2 loader created by SingleLoad reports start, progress, error,
/// retry, timeout and completion back to this instance.
/// </summary>
public class TbEmptyScene_Rep_Obj : Tb_3D_Rep_Base, IWWWCallBack
{
	/// <summary>
	/// All events are static and shared by every instance, so handlers must compare the first
	/// argument with the instance they care about.
	/// </summary>
	public static event On_TbEmptyScene_Rep_Obj_DataNotReady_Warning _on_TbEmptyScene_Rep_Obj_DataNotReady_Warning;
	public static event On_TbEmptyScene_Rep_Obj_PrepareData_Failed _on_TbEmptyScene_Rep_Obj_PrepareData_Failed;
	public static event On_TbEmptyScene_Rep_Obj_LoadScene_PreLoad _on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad;
	public static event On_TbEmptyScene_Rep_Obj_DownloadProgress_Changed _on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed;
	public static event On_TbEmptyScene_Rep_Obj_DownLoaded _on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded;
	public static event On_TbEmptyScene_Rep_Obj_LoadScene_Completed _on_TbEmptyScene_Rep_Obj_LoadScene_Completed;
	public static event On_TbEmptyScene_Rep_Obj_NeedStop_While_LoadInProgress _on_TbEmptyScene_Rep_Obj_NeedStop_While_LoadInProgress;
	public static event On_TbEmptyScene_Rep_Obj_Download_Failed _on_TbEmptyScene_Rep_Obj_Download_Failed;
	public static event On_TbEmptyScene_Rep_Obj_NeedToLoadMattTexBundle_Download_Failed _On_TbEmptyScene_Rep_Obj_NeedToLoadMattTexBundle_Download_Failed;
	public static event On_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo _on_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo;

	private UnityEngine.GameObject _mainAssetObject;
	public bool Pb_IsSceneLoaded {
		get {
			return _isSceneLoaded;
		}
	}
	public UnityEngine.GameObject P_MainAssetObject {
		get {
			// Yields null until finishLoad has set _isSceneLoaded, even if the root object was
			// already found.
			return (_isSceneLoaded)? _mainAssetObject : null;
		}
	}
	/// <summary>
	/// Per-target bundle overrides supplied by the caller; PrepareDependObj swaps the default
	/// bundle of each matching target for the one named here.
	/// </summary>
	readonly TbEmptyScene_UseBund_Depend_Obj[] _usedBundIdInput;
	readonly string[] _defaultBundIds;

	/// <summary>
	/// Set in onStart; cleared by onDone, onTimeout, CheckIfStop and tryToLoadOther.
	/// Download_And_LoadAsset refuses a second start while it is true.
	/// </summary>
	bool _loadAssetInProg = false;

	bool _isSceneLoaded = false;

	/// <summary>
	/// Stop request set by Download_And_LoadAsset_MakeStop and consumed by CheckIfStop when
	/// finishLoad begins.
	/// </summary>
	bool _shouldStopLoading = false;

	/// <summary>
	/// True while a bundle-detail request is pending; the reply handler ignores replies while it is
	/// false, and Reload_RepData is a no-op while it is true.
	/// </summary>
	bool _loadDataInProg = false;
	/// <summary>
	/// When true, onRepObjDataReady starts the download as soon as the data is ready.
	/// </summary>
	public bool P_LoadSceneWhenDataReady = false;

	AssetBundle _assBund = null;
	/// <summary>
	/// Holds the scene bundle only while finishLoad runs; it is nulled once the scene has loaded.
	/// </summary>
	AssetBundle _sceneAssBund = null;
	/// <summary>
	/// Scene name taken from the bundle's first scene path; Release_Scene unloads by this name in
	/// additive mode.
	/// </summary>
	string _sceneName = null;
	string _scenePath = null;
	/// <summary>
	/// Chooses how Release_Scene tears down: additive scenes are unloaded by name, while in other
	/// modes only the root object is destroyed.
	/// </summary>
	readonly UnityEngine.SceneManagement.LoadSceneMode _loadMode;

	/// <summary>
	/// Default player pose parsed from the server reply; the update event signals when it changes.
	/// </summary>
	public TbTransInfoNode P_DefPlayerTransInfo {
		get;
		private set;
	}

	/// <summary>
	/// Skybox and exclude-list assets are loaded from Resources on the first finishLoad and cached
	/// for later loads.
	/// </summary>
	Material DefalutSkyBox;
	private TextAsset exclude;

	/// <summary>
	/// Static, so it holds the ID of the most recently constructed instance.
	/// </summary>
	public static string SceneID;

	/// <summary>
	/// Each dependency target mapped to the bundle currently applied to it: the first bundle of its
	/// group, or an override. The accessors below, apart from the IsNull check, do not guard
	/// against null, and DicAdd throws on a duplicate key.
	/// </summary>
	Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> _dic_EachTarget_to_AbDataObj_CurUsedBunds = null;
	public bool DicIsNull_EachTarget_to_AbDataObj_CurUsedBunds () {
		return _dic_EachTarget_to_AbDataObj_CurUsedBunds == null || _dic_EachTarget_to_AbDataObj_CurUsedBunds.Count < 1;
	}
	public bool DicContain_EachTarget_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Target indDepTarget){
		return _dic_EachTarget_to_AbDataObj_CurUsedBunds.ContainsKey (indDepTarget);
	}
	public void DicRemove_EachTarget_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Target indDepTarget){
		_dic_EachTarget_to_AbDataObj_CurUsedBunds.Remove (indDepTarget);
	}
	public void DicAdd_EachTarget_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Target indDepTarget, TbAssetBundle_Data_Obj withAssignData){
		_dic_EachTarget_to_AbDataObj_CurUsedBunds.Add (indDepTarget,withAssignData);
	}
	public TbAssetBundle_Data_Obj DicGet_EachTarget_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Target indDepTarget){
		return _dic_EachTarget_to_AbDataObj_CurUsedBunds [indDepTarget];
	}
	public Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> GetCurrentUsedPairingBundleData(){
		return _dic_EachTarget_to_AbDataObj_CurUsedBunds;
	}
	/// <summary>
	/// Filter the all used bunds into two part, Wall and Floor
	/// </summary>
	/// <returns>The wall or floor used pairing bundle data.</returns>
	public KeyValuePair<Dictionary<Transform,TbAssetBundle_Data_Obj>,Dictionary<Transform,TbAssetBundle_Data_Obj>> GetWallOrFloorUsedPairingBundleData(){
		// Requires the used-bundle map to be non-null. Each target is resolved through the
		// transform map that tryToLoadOther fills, so the result is empty until the scene has
		// loaded. Only transforms on the Wall or Floor layers are kept, and the first target
		// reaching a transform wins. For example, if targets A and B both resolve to wall
		// transform T, only A's bundle is stored. The pair's Key holds walls and its Value holds
		// floors.
		List<Transform> listParTfm = new List<Transform>();
		Dictionary<Transform, TbAssetBundle_Data_Obj> _dic_EachWall_to_Bundle = new Dictionary<Transform, TbAssetBundle_Data_Obj>();
		Dictionary<Transform, TbAssetBundle_Data_Obj> _dic_EachFloor_to_Bundle = new Dictionary<Transform, TbAssetBundle_Data_Obj>();
		foreach (KeyValuePair<TbAssetBundle_Depend_Target,TbAssetBundle_Data_Obj> curKV in _dic_EachTarget_to_AbDataObj_CurUsedBunds) {
			Transform curTfm = DicGet_EachTarget_to_Transform(curKV.Key);
			if (curTfm != null) {
				if (curTfm.gameObject.layer == LayerMask.NameToLayer ("Wall")) {
					if (!listParTfm.Contains (curTfm)) {
						listParTfm.Add (curTfm);
						_dic_EachWall_to_Bundle.Add (curTfm, curKV.Value);
					}
				} else if (curTfm.gameObject.layer == LayerMask.NameToLayer ("Floor")) {
					if (!listParTfm.Contains (curTfm)) {
						listParTfm.Add (curTfm);
						_dic_EachFloor_to_Bundle.Add (curTfm, curKV.Value);
					}
				}
			}
		}
		listParTfm.Clear ();
		return new KeyValuePair<Dictionary<Transform, TbAssetBundle_Data_Obj>, Dictionary<Transform, TbAssetBundle_Data_Obj>> (_dic_EachWall_to_Bundle, _dic_EachFloor_to_Bundle);
	}

	/// <summary>
	/// Maps the positive integer ID parsed from each target name (stored as a string) to every
	/// target sharing that ID.
	/// </summary>
	Dictionary<string , List<TbAssetBundle_Depend_Target>> _dic_ParentABCategory_To_EachTargetList = null;
	public bool DicIsNull_ParentABCategory_To_EachTargetList () {
		return _dic_ParentABCategory_To_EachTargetList == null || _dic_ParentABCategory_To_EachTargetList.Count < 1;
	}
	public bool DicContain_ParentABCategory_To_EachTargetList(string catIdStr){
		return _dic_ParentABCategory_To_EachTargetList.ContainsKey (catIdStr);
	}
	public void DicRemove_ParentABCategory_To_EachTargetList(string catIdStr){
		_dic_ParentABCategory_To_EachTargetList.Remove (catIdStr);
	}
	public void DicAdd_ParentABCategory_To_EachTargetList(string catIdStr, List<TbAssetBundle_Depend_Target> targetList){
		_dic_ParentABCategory_To_EachTargetList.Add (catIdStr,targetList);
	}
	public List<TbAssetBundle_Depend_Target> DicGet_ParentABCategory_To_EachTargetList(string catIdStr){
		return _dic_ParentABCategory_To_EachTargetList [catIdStr];
	}

	/// <summary>
	/// The distinct category IDs in first-seen order; it stays null when no target name yields an
	/// ID above zero.
	/// </summary>
	string[] _parentABCategoryArray = null;
	public string[] P_ParentABCatIds_ActualUsed {
		get {
			return _parentABCategoryArray;
		}
	}


	/// <summary>
	/// Each target mapped to the group it came from in the data object's depend list.
	/// </summary>
	Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Depend_Targets_Group> _dic_EachTarget_to_TargetGroup = null;
	public bool DicIsNull_EachTarget_to_TargetGroup () {
		return _dic_EachTarget_to_TargetGroup == null || _dic_EachTarget_to_TargetGroup.Count < 1;
	}
	public bool DicContain_EachTarget_to_TargetGroup(TbAssetBundle_Depend_Target indDepTarget){
		return _dic_EachTarget_to_TargetGroup.ContainsKey (indDepTarget);
	}
	public TbAssetBundle_Depend_Targets_Group DicGet_EachTarget_to_TargetGroup(TbAssetBundle_Depend_Target indDepTarget){
		return _dic_EachTarget_to_TargetGroup [indDepTarget];
	}

	/// <summary>
	/// Only the targets whose bundle ID differs from their default after overrides; tryToLoadOther
	/// creates a LoadTarget for each of them.
	/// </summary>
	Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> _dic_EachTarget_to_AbDataObj_NeedToLoad = null;
	public bool DicContain_EachTarget_to_AbDataObj_NeedToLoad(TbAssetBundle_Depend_Target indDepTarget){
		if (_dic_EachTarget_to_AbDataObj_NeedToLoad == null || _dic_EachTarget_to_AbDataObj_NeedToLoad.Count < 1) {
			return false;
		}
		return _dic_EachTarget_to_AbDataObj_NeedToLoad.ContainsKey (indDepTarget);
	}

	/// <summary>
	/// Each located target GameObject mapped to its container data; when several targets share a
	/// GameObject, the first one is kept.
	/// </summary>
	public Dictionary<GameObject, TbContainer_DataAsset> _dic_EachGO_to_ContainerData_UsedBund = null;
	public bool DicIsNull_EachGO_to_ContainerData_UsedBund () {
		return _dic_EachGO_to_ContainerData_UsedBund == null || _dic_EachGO_to_ContainerData_UsedBund.Count < 1;
	}
	public bool DicContain_EachGO_to_ContainerData_UsedBund(GameObject go){
		return _dic_EachGO_to_ContainerData_UsedBund.ContainsKey (go);
	}
	public TbContainer_DataAsset DicGet_EachGO_to_ContainerData_UsedBund(GameObject go){
		return _dic_EachGO_to_ContainerData_UsedBund [go];
	}


	/// <summary>
	/// Filled by tryToLoadOther with the transforms found under the root object; targets whose path
	/// is not found are absent, so lookups for them return null.
	/// </summary>
	Dictionary<TbAssetBundle_Depend_Target , Transform> _dic_EachTarget_to_Transform = null;
	public Transform DicGet_EachTarget_to_Transform (TbAssetBundle_Depend_Target target) {
		if (_dic_EachTarget_to_Transform == null || _dic_EachTarget_to_Transform.Count < 1) {
			return null;
		}
		return (_dic_EachTarget_to_Transform.ContainsKey (target)) ? _dic_EachTarget_to_Transform [target] : null;
	}


	/// <summary>
	/// Resets state, keeps the options and at once asks the server for bundle details; the reply
	/// arrives through onGetAbDetailHouseEmptyScene, which RegisterEventExtra subscribes.
	/// </summary>
	public TbEmptyScene_Rep_Obj (string pId
	                             , bool loadSceneWhenDataReady = false
	                             , TbEmptyScene_UseBund_Depend_Obj[] useBunds = null
		                         , string[] defaultBundId = null
	                             ,string[] transInfo = null
	                             ,UnityEngine.SceneManagement.LoadSceneMode loadMode = UnityEngine.SceneManagement.LoadSceneMode.Additive
	                             ,bool ignorePreviewLoadingObj = false
                                 ,bool isDownloadOnlyFromInit = false) : base(pId, transInfo, ignorePreviewLoadingObj, isDownloadOnlyFromInit) {
		
		_loadDataInProg = _shouldStopLoading = _isSceneLoaded = _loadAssetInProg = false;
		_dic_EachTarget_to_AbDataObj_CurUsedBunds = null;
		_dic_ParentABCategory_To_EachTargetList = null;
		_parentABCategoryArray = null;
		_dic_EachTarget_to_AbDataObj_NeedToLoad = null;
		_dic_EachGO_to_ContainerData_UsedBund = null;
		_dic_EachTarget_to_Transform = null;
		_wLoad = null;
		_sceneAssBund = _assBund = null;
		_sceneName = _scenePath = null; 
		_loadMode = loadMode;
		P_LoadSceneWhenDataReady = loadSceneWhenDataReady;
		_mainAssetObject = null;
		_usedBundIdInput = useBunds;
		_defaultBundIds = defaultBundId;
		// Must be true before the request so the reply handler accepts the response.
		_loadDataInProg = true;
		TbServerBridge.Singleton.Tb_Get_AB_Detail_HouseEmptyScene (P_ID, this);
		SceneID = P_ID;
		Debug.LogError ("加载场景id----" + P_ID);
	}

	/// <summary>
	/// Runs the same teardown as ShutDown_Scene_Completely, but without first stopping or unloading
	/// the scene.
	/// </summary>
	~TbEmptyScene_Rep_Obj () {
		DoGeneralClosing ();
	}

	/// <summary>
	/// AB绑定完，释放！！！
	/// </summary>
	public void ShutDown_Scene_Completely () {

		// Must run before DoGeneralClosing, because Release_Scene reads the root object's pose and
		// DoGeneralClosing queues that object for destruction.
		Stop_Download_Or_Unload_Scene ();

		DoGeneralClosing ();

	}

	/// <summary>
	/// While a download is running this only records a stop request, which finishLoad acts on;
	/// otherwise it releases a loaded scene. It does nothing when neither applies.
	/// </summary>
	public void Stop_Download_Or_Unload_Scene(){
		if (_loadAssetInProg) {
			Download_And_LoadAsset_MakeStop();
		} else if (_isSceneLoaded) {
			Release_Scene();
		}
	}

	public void Release_Scene () {

		if (!_isSceneLoaded) {

			return;

		}
        // Runs while the scene is still loaded so the root's current pose is saved into _transNode
        // for the next load.
        TransInfo_RenewFrom_MainGameObj();
		if(_loadMode == UnityEngine.SceneManagement.LoadSceneMode.Additive) {
			UnityEngine.SceneManagement.SceneManager.UnloadScene(_sceneName);
		} else {
			if(_mainAssetObject != null) {
				TbAssetsManager.Singleton.AskToDestroyObjQuick (_mainAssetObject);
				_mainAssetObject = null;
			}
		}


        if (_dic_EachTarget_to_Transform != null) {
			_dic_EachTarget_to_Transform.Clear ();
			_dic_EachTarget_to_Transform = null;
		}

		if (_dic_EachGO_to_ContainerData_UsedBund != null) {
			_dic_EachGO_to_ContainerData_UsedBund.Clear ();
			_dic_EachGO_to_ContainerData_UsedBund = null;
		}

		// Cleared after the transform and container maps are dropped; the bundle mapping
		// dictionaries stay so a later load can reuse them.
		_isSceneLoaded = false;

		Resources.UnloadUnusedAssets ();

	}

	/// <summary>
	/// Ignored while a data request is pending. Otherwise it releases the scene, drops every
	/// derived mapping and the loader, and asks the server again; the flag is set first so the new
	/// reply is accepted and a second call is ignored.
	/// </summary>
	public override void Reload_RepData () {

		if (_loadDataInProg) {
			return;
		}
		
		_loadDataInProg = true;

		Release_Scene ();
		
		base.Reload_RepData ();

		_allDependTargetsGroups = null;

		if (_dic_TargetGrp_to_ABDataGroupObj != null) {
			_dic_TargetGrp_to_ABDataGroupObj.Clear ();
			_dic_TargetGrp_to_ABDataGroupObj = null;
		}

		if (_dic_EachTarget_to_TargetGroup != null) {
			_dic_EachTarget_to_TargetGroup.Clear ();
			_dic_EachTarget_to_TargetGroup = null;
		}
		
		if (_dic_EachTarget_to_AbDataObj_CurUsedBunds != null) {
			_dic_EachTarget_to_AbDataObj_CurUsedBunds.Clear ();
			_dic_EachTarget_to_AbDataObj_CurUsedBunds = null;
		}

		if (_dic_ParentABCategory_To_EachTargetList != null) {
			_dic_ParentABCategory_To_EachTargetList.Clear ();
			_dic_ParentABCategory_To_EachTargetList = null;
		}

		_parentABCategoryArray = null;

		if (_dic_EachTarget_to_AbDataObj_NeedToLoad != null) {
			_dic_EachTarget_to_AbDataObj_NeedToLoad.Clear ();
			_dic_EachTarget_to_AbDataObj_NeedToLoad = null;
		}

		if (_assBund != null) {
			_assBund = null;
		}

		if (_sceneAssBund != null) {
			_sceneAssBund = null;
		}

		if (_wLoad != null) {
			_wLoad.Dispose ();
			_wLoad = null;
		}
		
		TbServerBridge.Singleton.Tb_Get_AB_Detail_HouseEmptyScene (P_ID, this);
		
	}
	

	/// <summary>
	/// Needs ready data, which otherwise raises the warning event that this class's own handler
	/// logs. The call does nothing when the scene is already loaded or a load is in progress.
	/// </summary>
	public override void Download_And_LoadAsset (bool downloadOnly = false) {

		if (!_isDataReady) {

			_on_TbEmptyScene_Rep_Obj_DataNotReady_Warning(this, "Cant Download_And_LoadAsset() :: Data is Not Ready");

			return;

		}

		if (_isSceneLoaded) {

			return;

		}

		if (_loadAssetInProg) {

			return;

		}

		SingleLoad ();

	}

	/// <summary>
	/// Relies on base.SingleLoad having assigned _wLoad, then marks the request as a scene bundle.
	/// </summary>
	protected override void SingleLoad () {
		base.SingleLoad ();
		_wLoad.isScene = true;
		
	}

	public override void onStart(WWW2 www) {
		if (_on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad != null) {
			_on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad(this, false);
		}

		// The in-progress flag is set here rather than in Download_And_LoadAsset, so the
		// duplicate-start guard only takes effect once the loader has reported a start.
		_loadAssetInProg = true;

		progressShadow = 0f;

		_startLoadingTime = Time.realtimeSinceStartup;
	}

	private float _startLoadingTime;
	private float progressShadow;
	/// <summary>
	/// When the loader reports 0, a synthetic value creeps up by half the frame's deltaTime per
	/// report and is capped at 1. At 60 fps (deltaTime about 0.0167) each report adds about 0.0083,
	/// so about 120 zero reports reach 1. Non-zero progress passes through unchanged, and onStart
	/// resets the synthetic value.
	/// </summary>
	public override void onProgress(WWW2 www, float progress) {
		if (progress == 0f) {
			progressShadow += Time.deltaTime * 0.5f;
			progressShadow = (progressShadow > 1) ? 1 : progressShadow;
			progress = progressShadow;
			Debug.LogError("shadow"+progress);
		}
		if (_on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed != null) {

			_on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed(this,
				_abDataObj.P_AB_Name,
				LoadingType.Scene,
				progress
			);
			
		}
	}

	/// <summary>
	/// Raises the failure event before delegating to the base error handling.
	/// </summary>
	public override void onError(WWW2 www, string error) {
		if(_on_TbEmptyScene_Rep_Obj_Download_Failed != null) {
			_on_TbEmptyScene_Rep_Obj_Download_Failed(this, _abDataObj, false, _wLoad);
		}

		base.onError(www, error);
	}

	public override void onRetry(WWW2 www) {
		Debug.LogError("场景加载超时，重试中！");
	}

	/// <summary>
	/// Only clears the in-progress flag; no event is raised.
	/// </summary>
	public override void onTimeout(WWW2 www) {
		Debug.LogError("场景加载超时，");
		_loadAssetInProg = false;
	}

	/// <summary>
	/// StartCoroutine runs finishLoad at once up to its first yield, so the stop check and bundle
	/// registration happen before the flag below is cleared. Once it is cleared,
	/// Download_And_LoadAsset_MakeStop ignores further stop requests.
	/// </summary>
	public override void onDone(WWW2 www) {
		TbAssetsManager.Instance.StartCoroutine (finishLoad ());
		_loadAssetInProg = false;
	}

	/// <summary>
	/// The pending scene activation, polled by Update until it reaches full progress.
	/// </summary>
	private AsyncOperation loadSceneReq;

	/// <summary>
	/// Registered with UtilGlobalTimer every 0.02 seconds during activation. It forwards activation
	/// progress to the progress event and unregisters itself once progress reaches 1.
	/// </summary>
	void Update() {
		if(loadSceneReq != null) {
			Debug.LogError("解析进度条"+loadSceneReq.progress);
			if(loadSceneReq.progress >= 1) {
				loadSceneReq = null;

				if(UtilGlobalTimer.Me != null) {
					UtilGlobalTimer.Me.RemoveTimer(Update);
				}
			} else {
				if (_on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed != null) {
					
					_on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed(this,
					                                                              _abDataObj.P_AB_Name,
					                                                              LoadingType.Scene,
					                                                              loadSceneReq.progress
					                                                              );
				}
			}
		}
	}

	#region - floor etc - Load Scene -


	/// <summary>
	/// Returns early, leaving the in-progress flag and Dispose untouched, when no used-bundle map
	/// exists. Otherwise it creates a LoadTarget for every overridden target, then rebuilds the
	/// transform and container maps by finding each target's corrected P_Struct_Path under the root
	/// object.
	/// </summary>
	private void tryToLoadOther () {
		if (_dic_EachTarget_to_AbDataObj_CurUsedBunds == null) {
			return;
		}
		if (_dic_EachTarget_to_AbDataObj_NeedToLoad != null && _dic_EachTarget_to_AbDataObj_NeedToLoad.Count > 0
		    && _mainAssetObject != null) {
			foreach (KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> curKv in _dic_EachTarget_to_AbDataObj_NeedToLoad) {
				// One LoadTarget per target whose bundle differs from its default; the instances
				// are not kept here.
				new LoadTarget(false, curKv, _mainAssetObject);
			}
		}

		// The maps are rebuilt only when the data object has depend objects and a root object was
		// found; otherwise the maps from before stay as they are (null after Release_Scene).
		if (_abDataObj.P_Depend_Objs != null && _abDataObj.P_Depend_Objs.Length > 0
		    && _mainAssetObject != null) {
			if (_dic_EachTarget_to_Transform != null) {
				_dic_EachTarget_to_Transform.Clear ();
				_dic_EachTarget_to_Transform = null;
			}
			if (_dic_EachGO_to_ContainerData_UsedBund != null) {
				_dic_EachGO_to_ContainerData_UsedBund.Clear ();
				_dic_EachGO_to_ContainerData_UsedBund = null;
			}
			_dic_EachGO_to_ContainerData_UsedBund = new Dictionary<GameObject, TbContainer_DataAsset> ();
			_dic_EachTarget_to_Transform = new Dictionary<TbAssetBundle_Depend_Target, Transform> ();
			foreach (KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> curKv in _dic_EachTarget_to_AbDataObj_CurUsedBunds) {

				TbAssetBundle_Depend_Target curDepTarget = curKv.Key;
				TbAssetBundle_Data_Obj curAssetBndDataObj = curKv.Value;

				Transform curParTransform = _mainAssetObject.transform.Find(TbUtils.CorrectPathName(curDepTarget.P_Struct_Path));

				if (curParTransform != null) {
					_dic_EachTarget_to_Transform.Add(curDepTarget, curParTransform);
					TbContainer_DataAsset containerData = new TbContainer_DataAsset () {
						P_TargetObj_GameObject = curParTransform.gameObject,
						P_DepBund_LoadedAsset_OrNull = null,
						P_DepBund_DataObj = curAssetBndDataObj,
						P_TargetObj = curDepTarget,
					};
					// The transform map keeps every target, but only the first target found for a
					// GameObject gets a container entry.
					if (_dic_EachGO_to_ContainerData_UsedBund.ContainsKey (curParTransform.gameObject) == false) {
						_dic_EachGO_to_ContainerData_UsedBund.Add (curParTransform.gameObject, containerData);
					}
				}
			}
		}
		_loadAssetInProg = false;

		Resources.UnloadUnusedAssets();
		Dispose();
	}

	#endregion - floor etc - Load Scene -

	/// <summary>
	/// Performs the stop check, bundle registration, async scene load, root lookup, lighting setup,
	/// completion event and target mapping, in that order.
	/// </summary>
	IEnumerator finishLoad(){

		// The stop request is checked only here; a request made after this point does not
		// interrupt the coroutine.
		if (CheckIfStop ()) {
			yield break;
		}

		if (_on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded != null) {
			_on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded(this);
		}

		// The loader can be gone if the stop check or a teardown disposed it, in which case the
		// coroutine ends without loading.
		if (_wLoad == null) {
			yield break;
		}

		_sceneAssBund = _wLoad.assetBundle;

		// Registers the bundle under its file URL with one reference held during the scene load;
		// the reference is released after the scene loads.
		TbAssetBundleRecord assBundRecord = new TbAssetBundleRecord (_sceneAssBund, _abDataObj.P_File_URL);
		assBundRecord.RefCount_Up ();
		TbAssetsManager.Singleton.AssetBundleRecords_Add (_abDataObj.P_File_URL, ref assBundRecord);
		_wLoad.Dispose ();
		_wLoad = null;
		
		string[] _sceneAssBundPaths = _sceneAssBund.GetAllScenePaths ();
		
		// Throwing aborts the coroutine, so _isSceneLoaded stays false and no completion event is
		// raised.
		if(_sceneAssBundPaths == null || _sceneAssBundPaths.Length == 0) {
			throw(new UnityException("场景导出出错！"));
		}
		
		// Only the bundle's first scene is used; the extracted name serves for both LoadSceneAsync
		// and GetSceneByName.
		_scenePath = _sceneAssBund.GetAllScenePaths()[0];
		_sceneName = TbUtils.ExtractSceneName (_scenePath);

		loadSceneReq = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_sceneName, _loadMode);
		if(UtilGlobalTimer.Me != null) {
			UtilGlobalTimer.Me.AddTimer(0.02f, Update);
		}
		yield return loadSceneReq;
		// The root object is the root whose name equals the scene name exactly; if several match,
		// the last one wins, and if none match a warning is logged.
		GameObject[] allRootGOs = UnityEngine.SceneManagement.SceneManager.GetSceneByName(_sceneName).GetRootGameObjects ();
		for (int index = 0; index < allRootGOs.Length; index++) {
			if (!string.Equals (allRootGOs [index].name, _sceneName)) {
				continue;
			}
			_mainAssetObject = allRootGOs [index];
		}

		if (_mainAssetObject == null) {
			Debug.LogWarning ("Cannot find the Empty Scene Game Object For Scene:" + _sceneName);
		}

		if(_mainAssetObject != null) {
			// Removes the first camera found under the root, including inactive ones, along with
			// its GameObject.
			Camera camera = _mainAssetObject.GetComponentInChildren<Camera>(true);
			if(camera != null) {
				UnityEngine.Object.Destroy(camera.gameObject);
			}
			// Queued on the main thread; it disables every Light whose name lacks "new" across all
			// loaded scenes, not only this one.
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				Light[] it = UnityEngine.Object.FindObjectsOfType<Light>();
				if(it != null) {
					foreach (Light go in it) {
						if(!go.name.Contains("new")) {
							go.enabled = false;
						}
					}
				}
				it = null;
			});
			if(DefalutSkyBox == null){
				DefalutSkyBox = Resources.Load<Material>("defaultSkybox");
			}
			if(exclude == null){
				exclude = Resources.Load<TextAsset>("config/exclude");
			}
			// Ambient intensity is 1 when the current design or scene ID appears as a line in the
			// exclude list, and 1.1 otherwise or when the list is missing. For example, the text
			// "a\r\nb" becomes ["a","b"], so the ID "b" gives 1.
			float lighting = 1.1f;
			if(exclude != null)
			{
				string str = exclude.text.Replace("\r", string.Empty);
				string[] arr = str.Split('\n');

				lighting = (Array.IndexOf(arr, TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId) == -1) ? 1.1f : 1;
				
			}


			RenderSettings.skybox = DefalutSkyBox;

			RenderSettings.ambientIntensity = lighting;
		}

		_sceneAssBund = null;
		
		// Releases the reference taken at registration, so the net count change from this load is
		// zero.
		if (TbAssetsManager.Singleton.AssetBundleRecords_IsContained (_abDataObj.P_File_URL)) {
			TbAssetsManager.Singleton.AssetBundleRecords_Get (
				_abDataObj.P_File_URL
			).RefCount_Down ();
		}

		// Set before the completion event so handlers see Pb_IsSceneLoaded as true and
		// P_MainAssetObject as non-null.
		_isSceneLoaded = true;

		if (_on_TbEmptyScene_Rep_Obj_LoadScene_Completed != null) {
			_on_TbEmptyScene_Rep_Obj_LoadScene_Completed(this, false, _isSceneLoaded);
		}

		ReflectFatory.Instance.CreateReflectionPros();
		int count = TbAssetsManager.Singleton.AskToGet_ProductCounts_InChannl (0);
		// Runs after the completion event, so completion handlers still see the transform and
		// container maps as they were before, which is null after a fresh load.
		tryToLoadOther();
	}

	
	/// <summary>
	/// One-shot handler: it unsubscribes before calling tryToLoadOther, so each subscription
	/// triggers it once.
	/// </summary>
	private void onDesignSetLoadAllProductsInChannelFinished(TbDesignSet_SceneData_Obj whichdesignsetdataobj, int currentchannel,TbProduct_Rep_Obj[] failedtoloads)
	{
		TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished -= onDesignSetLoadAllProductsInChannelFinished;
		tryToLoadOther();
	}
	
	
	/// <summary>
	/// Only records the request; it is ignored when no download is in progress or a stop is already
	/// pending.
	/// </summary>
	public void Download_And_LoadAsset_MakeStop () {

		if (!_loadAssetInProg) {

			return;

		}

		if (_shouldStopLoading) {

			return;

		}

		_shouldStopLoading = true;

	}

	/// <summary>
	/// Each setter updates _transNode through the base class and mirrors the value onto the root
	/// object only while the scene is loaded; otherwise the value waits in _transNode.
	/// </summary>
	public override void SetTransform_AddToPos (Vector3 addPos) {
		base.SetTransform_AddToPos (addPos);
		if (_isSceneLoaded && _mainAssetObject != null) {
			_mainAssetObject.transform.position = _transNode.Pos;
		}
	}

	public override void SetTransform_AddToRot (Vector3 addRot) {
		base.SetTransform_AddToRot (addRot);
		if (_isSceneLoaded && _mainAssetObject != null) {
			_mainAssetObject.transform.rotation = Quaternion.Euler (_transNode.Rot);
		}
	}

	public override void SetTransform_Pos (Vector3 pos) {
		base.SetTransform_Pos (pos);
		if (_isSceneLoaded && _mainAssetObject != null) {
			_mainAssetObject.transform.position = _transNode.Pos;
		}
	}

	public override void SetTransform_Rot (Vector3 rot) {
		base.SetTransform_Rot (rot);
		if (_isSceneLoaded && _mainAssetObject != null) {
			_mainAssetObject.transform.rotation = Quaternion.Euler (_transNode.Rot);
		}
	}

	public override void SetTransform_Scal (Vector3 scal) {
		base.SetTransform_Scal (scal);
		if (_isSceneLoaded && _mainAssetObject != null) {
			_mainAssetObject.transform.localScale = _transNode.Scal;
		}
	}

	/// <summary>
	/// Subscribes to the static server-reply event, which every instance receives, and to this
	/// class's own data-not-ready warning.
	/// </summary>
	protected override void RegisterEventExtra () {
		base.RegisterEventExtra ();
		TbServerBridge._onGet_AB_Detail_HouseEmptyScene += onGetAbDetailHouseEmptyScene;
		_on_TbEmptyScene_Rep_Obj_DataNotReady_Warning += OnTbEmptySceneRepObjDataNotReadyWarning;
	}

	protected override void Un_RegisterEventExtra () {
		base.Un_RegisterEventExtra ();
		TbServerBridge._onGet_AB_Detail_HouseEmptyScene -= onGetAbDetailHouseEmptyScene;
		_on_TbEmptyScene_Rep_Obj_DataNotReady_Warning -= OnTbEmptySceneRepObjDataNotReadyWarning;
	}

	/// <summary>
	/// Builds the target, group and category maps from the data object's depend list, using each
	/// group's first bundle as every target's default. It then applies the caller's overrides and
	/// records in the need-to-load map the targets whose bundle ID changed. The whole build sits in
	/// one try, so any exception is logged and leaves the maps partly filled.
	/// </summary>
	protected override void PrepareDependObj () {
		// for now, there has no other bundles used in the empty scene, task DependObj is the callers actual need
		if (_abDataObj.P_Depend_Objs == null || _abDataObj.P_Depend_Objs.Length < 1) {
			return;
		}

		// 0 P_Depend_Objs' P_TargetGroup_Obj
		// 1 - P_AssetBundleDataGroup_Obj
		// 2 - P_AssetBundleDataGroup_Depend_Target_To_TargetGroup_Obj
		// 3 - P_AssetBundleDataGroup_Obj_To_DependTargetObj
		_dic_EachTarget_to_AbDataObj_CurUsedBunds = new Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> ();
		_dic_ParentABCategory_To_EachTargetList = new Dictionary<string, List<TbAssetBundle_Depend_Target>> ();
		_dic_EachTarget_to_TargetGroup = new Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Depend_Targets_Group> ();
		_dic_TargetGrp_to_ABDataGroupObj = new Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj_Group> ();
		// Sized to the depend list, one target group per entry in the same order.
		_allDependTargetsGroups = new TbAssetBundle_Depend_Targets_Group[_abDataObj.P_Depend_Objs.Length];
		_parentABCategoryArray = null;

		try {
			List<string> tempStrList = new List<string>();
			for(int index = 0;index < _abDataObj.P_Depend_Objs.Length; index++) {
				TbAssetBundle_Depend_Targets_Group targetGrp = _abDataObj.P_Depend_Objs[index].P_TargetGroup_Obj;
				TbAssetBundle_Data_Obj_Group abDataGrp = _abDataObj.P_Depend_Objs[index].P_AssetBundleDataGroup_Obj;
				// Dictionary.Add throws if a group or target appears twice, which ends the rest of
				// the build through the catch below.
				_dic_TargetGrp_to_ABDataGroupObj.Add(targetGrp,abDataGrp);
				_allDependTargetsGroups[index] = targetGrp;
				foreach (TbAssetBundle_Depend_Target targetGrpIndValue in targetGrp.P_TargetGrp) {
					// Each target's matt/uv info is reset before any override copies its own
					// values into it.
					targetGrpIndValue.Set_MattUvInfo(new TbMattUvPosSizeInfo());
					// Uses the group's first bundle as the default; an empty bundle list throws
					// here.
					_dic_EachTarget_to_AbDataObj_CurUsedBunds.Add(targetGrpIndValue, abDataGrp.P_AllBundleDatas[0]);
					_dic_EachTarget_to_TargetGroup.Add(targetGrpIndValue, targetGrp);
					int catTargetIntId = TbAmConstantData.Tb_GetIntIdFromTargetNameString(targetGrpIndValue.P_Target_Name);
					// Names that give zero or a negative ID are left out of the category maps.
					if(catTargetIntId > 0) {
						string catTargetStrId = catTargetIntId.ToString();
						if(_dic_ParentABCategory_To_EachTargetList.ContainsKey(catTargetStrId)) {
							_dic_ParentABCategory_To_EachTargetList[catTargetStrId].Add(targetGrpIndValue);
						} else {
							_dic_ParentABCategory_To_EachTargetList.Add(catTargetStrId,new List<TbAssetBundle_Depend_Target>{targetGrpIndValue});
						}
						/// keep related cat Ids for later ues!!!
						if (!tempStrList.Contains(catTargetStrId)) {
							tempStrList.Add(catTargetStrId);
						}
					}
				}
			}
			if (tempStrList.Count > 0) {
				_parentABCategoryArray = tempStrList.ToArray ();
			}
			foreach (KeyValuePair<string,List<TbAssetBundle_Depend_Target>> curKv in _dic_ParentABCategory_To_EachTargetList) {
				foreach (TbAssetBundle_Depend_Target curTargetValue in curKv.Value) {
					Debug.LogWarning(string.Format("{0} includes Target - {1}"
					                               ,curKv.Key
					                               ,curTargetValue.P_Struct_Path));
				}
			}
			if (_parentABCategoryArray != null) {
				Debug.LogWarning("-------------------------------------- Total Counts : > " + _parentABCategoryArray.Length);
				foreach (string value in _parentABCategoryArray) {
					Debug.LogWarning("-------------------------------------- Has Cat Id > " + value);
				}
			}

			// Snapshot of the defaults, used after the overrides to detect which targets changed.
			Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> dic_bak = new Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj>(_dic_EachTarget_to_AbDataObj_CurUsedBunds);
			if (_usedBundIdInput != null && _usedBundIdInput.Length > 0) {
				// Matched targets are removed from this list, so each default target is replaced
				// at most once; a later override naming an already-replaced target finds no match
				// and is skipped.
				List<TbAssetBundle_Depend_Target> listTarget = _dic_EachTarget_to_AbDataObj_CurUsedBunds.Keys.ToList();
				for (int index = 0; index < _usedBundIdInput.Length; index++) {
					TbEmptyScene_UseBund_Depend_Obj depObj = _usedBundIdInput[index];
					string curDepBundleId = depObj.P_DepBundleId;
					// An empty bundle ID means this override is skipped.
					if (curDepBundleId == string.Empty) {
						continue;
					}
					//  if there has any depObj's DepBundleId being the same with the valueBundleDataObj's,
					//  Replace it with the new TbAssetBundle_Data_Obj created from the depObj
					bool flagHasSameBundId = false;
					TbAssetBundle_Data_Obj newAssetBundleDataObj = null;
					// Searches every group's bundle list for an existing data object with the same
					// ID, and the first match is reused.
					for (int dependObjIndex = 0; dependObjIndex < _abDataObj.P_Depend_Objs.Length; dependObjIndex++) {
						if (flagHasSameBundId == true) {
							break;
						}
						TbAssetBundle_Data_Obj[] curBundDataFromGrpObj = _abDataObj.P_Depend_Objs[dependObjIndex].P_AssetBundleDataGroup_Obj.P_AllBundleDatas;
						for (int assetIndex = 0; assetIndex < curBundDataFromGrpObj.Length; assetIndex++) {
							if (!string.Equals (curBundDataFromGrpObj [assetIndex].P_ID, curDepBundleId)) {
								continue;
							}
							flagHasSameBundId = true;
							newAssetBundleDataObj = curBundDataFromGrpObj [assetIndex];
							break;
						}
					}
					// If no existing data object matches, one is built from the ID; if
					// construction throws, the error is logged and this override is skipped.
					if (newAssetBundleDataObj == null) {
						try {
							newAssetBundleDataObj = new TbAssetBundle_Data_Obj (curDepBundleId, TestOnly_ForceAssetPlatform.DefaultOption);
						} catch (Exception e) {
							Debug.LogError ("加载墙纸错误跳过！" + e.ToString ());
							continue;
						}
					}
					TbAssetBundle_Depend_Target[] replacedTargetsInfo = depObj.P_TargetGroup_Obj.P_TargetGrp;
					for (int replacedTgtIndex = 0; replacedTgtIndex < replacedTargetsInfo.Length; replacedTgtIndex++) {
						TbAssetBundle_Depend_Target curReplacedTarget = replacedTargetsInfo[replacedTgtIndex];
						TbAssetBundle_Depend_Target[] allTargetsFromAbDataObj = listTarget.ToArray();
						TbAssetBundle_Depend_Target sameTargetFromDsplcedTargetValue = null;
						for (int abTargetIndex = 0; abTargetIndex < allTargetsFromAbDataObj.Length; abTargetIndex++) {
							TbAssetBundle_Depend_Target curTargetValue = allTargetsFromAbDataObj[abTargetIndex];
							// Tb_AreMeantTheSameDepTarget decides whether an override target
							// refers to this default target.
							if (!TbAmConstantData.Tb_AreMeantTheSameDepTarget(curTargetValue,curReplacedTarget)) {
								continue;
							}
							sameTargetFromDsplcedTargetValue = curTargetValue;
							if (listTarget.Contains(curTargetValue)) {
								listTarget.Remove(curTargetValue);
							}
							break;
						}
						if (sameTargetFromDsplcedTargetValue == null) {
							continue;
						}
						if (_dic_EachTarget_to_AbDataObj_CurUsedBunds.ContainsKey(sameTargetFromDsplcedTargetValue)) {
							_dic_EachTarget_to_AbDataObj_CurUsedBunds.Remove(sameTargetFromDsplcedTargetValue);
						}
						
						// replace the matt and uv-related infos
						TbAmConstantData.Tb_CopyMattUvInfoFromTo(replacedTargetsInfo[replacedTgtIndex],sameTargetFromDsplcedTargetValue);
						
						// Removing and re-adding rebinds the default target to the override
						// bundle.
						_dic_EachTarget_to_AbDataObj_CurUsedBunds.Add(
							sameTargetFromDsplcedTargetValue,
							newAssetBundleDataObj);
					}
				}
			}
			// An empty map means no target needs its bundle reloaded.
			if (_dic_EachTarget_to_AbDataObj_CurUsedBunds.Count < 1) {
				return;
			}
			foreach (KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> curKv in _dic_EachTarget_to_AbDataObj_CurUsedBunds) {
				if(dic_bak.ContainsKey(curKv.Key) == false) {
					
				} else {
					// A target whose bundle ID equals its default needs no reload. For example, a
					// target with default ID "A" overridden to "B" gets NeedToLoad[target] = B,
					// while an override to "A" adds nothing.
					if (string.Equals(curKv.Value.P_ID, dic_bak [curKv.Key].P_ID)) {
						continue;
					}
					if (_dic_EachTarget_to_AbDataObj_NeedToLoad == null) {
						_dic_EachTarget_to_AbDataObj_NeedToLoad = new Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> ();
					}
					if (_dic_EachTarget_to_AbDataObj_NeedToLoad.ContainsKey (curKv.Key)) {
						_dic_EachTarget_to_AbDataObj_NeedToLoad.Remove (curKv.Key);
					}
					_dic_EachTarget_to_AbDataObj_NeedToLoad.Add (curKv.Key, curKv.Value);
				}
			}
		} catch (Exception e) {
			Debug.LogError (e.Message);
		}

	}

	/// <summary>
	/// Unsubscribes, drops every mapping, disposes the loader and queues the root object for
	/// destruction. It neither unloads the scene nor clears _isSceneLoaded, which is why
	/// ShutDown_Scene_Completely calls Release_Scene first.
	/// </summary>
	public override void DoGeneralClosing () {

		Un_RegisterEventExtra ();

		_allDependTargetsGroups = null;

		if (_dic_TargetGrp_to_ABDataGroupObj != null) {
			_dic_TargetGrp_to_ABDataGroupObj.Clear ();
			_dic_TargetGrp_to_ABDataGroupObj = null;
		}

		if (_dic_EachTarget_to_TargetGroup != null) {
			_dic_EachTarget_to_TargetGroup.Clear ();
			_dic_EachTarget_to_TargetGroup = null;
		}
		
		if (_dic_EachTarget_to_AbDataObj_CurUsedBunds != null) {
			_dic_EachTarget_to_AbDataObj_CurUsedBunds.Clear ();
			_dic_EachTarget_to_AbDataObj_CurUsedBunds = null;
		}

		if (_dic_ParentABCategory_To_EachTargetList != null) {
			_dic_ParentABCategory_To_EachTargetList.Clear ();
			_dic_ParentABCategory_To_EachTargetList = null;
		}

		_parentABCategoryArray = null;

		if (_dic_EachTarget_to_AbDataObj_NeedToLoad != null) {
			_dic_EachTarget_to_AbDataObj_NeedToLoad.Clear ();
			_dic_EachTarget_to_AbDataObj_NeedToLoad = null;
		}

		if (_dic_EachTarget_to_Transform != null) {
			_dic_EachTarget_to_Transform.Clear ();
			_dic_EachTarget_to_Transform = null;
		}

		if (_dic_EachGO_to_ContainerData_UsedBund != null) {
			_dic_EachGO_to_ContainerData_UsedBund.Clear ();
			_dic_EachGO_to_ContainerData_UsedBund = null;
		}

		if (_assBund != null) {
			_assBund = null;
		}

		if (_sceneAssBund != null) {
			_sceneAssBund = null;
		}

		if (_wLoad != null) {
			_wLoad.Dispose ();
			_wLoad = null;
		}

		if(_mainAssetObject != null) {
			// The field is nulled only when the queued action runs on the main thread, not when
			// this method returns.
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				UnityEngine.Object.DestroyImmediate(_mainAssetObject);
				_mainAssetObject = null;
			});
		}
	}

	/// <summary>
	/// Always call this method when need to unload the scene
	/// </summary>
	public void TransInfo_RenewFrom_MainGameObj () {
		// Does nothing unless a loaded root object exists; otherwise it copies the root's
		// position, Euler rotation and local scale into _transNode.
		if (!_isSceneLoaded || _mainAssetObject == null) {
			return;
		}
		
		_transNode.Pos = _mainAssetObject.transform.position;
		_transNode.Rot = _mainAssetObject.transform.eulerAngles;
		_transNode.Scal = _mainAssetObject.transform.localScale;
	}

	/// <summary>
	/// Consumes a pending stop request by resetting it, disposing the loader, clearing the
	/// in-progress flag and raising the stop event, then returns true so finishLoad exits.
	/// Release_Scene does nothing here because the scene is not yet loaded.
	/// </summary>
	private bool CheckIfStop () {
		if (_shouldStopLoading) {
			
			_shouldStopLoading = false;
			Release_Scene();
			_scenePath = _sceneName = null;
			_assBund = null;
			if (_wLoad != null) {
				_wLoad.Dispose ();
				_wLoad = null;
			}
			_loadAssetInProg = false;
			
			Resources.UnloadUnusedAssets ();
			
			if(_on_TbEmptyScene_Rep_Obj_NeedStop_While_LoadInProgress != null) {
				_on_TbEmptyScene_Rep_Obj_NeedStop_While_LoadInProgress(this);
			}

			return true;

		}

		return false;
	}

	private void onGetAbDetailHouseEmptyScene(RequestState reqState,
	                                          TbAbsoluteData.ErrType err,
	                                          string msg,
	                                          TbAssetBundle_Data_Obj abDataObj,
	                                          JSONNode playerTrans,
	                                          object callFromWhich,
	                                          string cameraEffect) {

		// Every instance receives each reply, so replies to other requesters are ignored, as are
		// replies that arrive when no request is pending.
		if (callFromWhich != this) {
			return;
		}

		if (!_loadDataInProg) {
			return;
		}

		_loadDataInProg = false;

		// On success the default pose is stored and announced before the data is prepared; on any
		// failure only the failure event is raised.
		if(reqState == RequestState.CallSuc && err == TbAbsoluteData.ErrType.Success) {
			P_DefPlayerTransInfo = TbAmConstantData.GetTbTransInfo(playerTrans);
			if(_on_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo != null) {
				_on_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo(this);
			}
			SetAndPrepareData(abDataObj);
		} else if(_on_TbEmptyScene_Rep_Obj_PrepareData_Failed != null) {
			_on_TbEmptyScene_Rep_Obj_PrepareData_Failed(this);
		}

		// The camera effect is processed whether or not the request succeeded.
		if (!string.IsNullOrEmpty(cameraEffect)) {
			loadCameraEffect(cameraEffect);
		}
	}

	private string currentCameraEffectUrl = string.Empty;

	/// <summary>
	/// Stores the URL and subscribes a one-shot handler to the static completion event. The handler
	/// does not compare the scene argument, so it runs on the next completion raised by any
	/// instance.
	/// </summary>
	private void loadCameraEffect (string cameraEffectURL) {
		currentCameraEffectUrl = cameraEffectURL;

		if(!string.IsNullOrEmpty(currentCameraEffectUrl)) {
			_on_TbEmptyScene_Rep_Obj_LoadScene_Completed += OnloadCameraEffctStart;
		}
	}

	/// <summary>
	/// Applies the stored lookup texture to the component on Camera.main, then clears the URL and
	/// unsubscribes.
	/// </summary>
	private void OnloadCameraEffctStart(TbEmptyScene_Rep_Obj whichemptyscene, bool wasdownloadonly, bool isloaded) {
		Camera.main.GetComponent<AmplifyColorEffect> ().LoadLutTexture (currentCameraEffectUrl);
		currentCameraEffectUrl = string.Empty;
		_on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= OnloadCameraEffctStart;
	}

	/// <summary>
	/// Starts the download automatically only for this instance and only when
	/// P_LoadSceneWhenDataReady is set, passing along the download-only option given at
	/// construction.
	/// </summary>
	protected override void onRepObjDataReady (Tb_Rep_Base whichRepObj) {
		if (whichRepObj != this) {
			return;
		}

		if (!P_LoadSceneWhenDataReady) {
			return;
		}

		Download_And_LoadAsset (_isDownloadOnlyFromInit);
	}

	/// <summary>
	/// Logs warnings about this instance only, since the warning event is shared by all instances.
	/// </summary>
	private void OnTbEmptySceneRepObjDataNotReadyWarning(TbEmptyScene_Rep_Obj whichEmptyScene, string msg) {
		if (whichEmptyScene != this) {
			return;
		}

		Debug.LogWarning (whichEmptyScene + " : " + msg);
	}

}
