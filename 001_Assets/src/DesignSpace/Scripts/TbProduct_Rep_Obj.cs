/*
 * Represents one product in the design scene. It holds the product's asset-bundle data, its loaded
 * GameObject, its bounds, and which bundle each dependency target group currently uses. A
 * constructor either asks TbServerBridge for the data, with the answer arriving in
 * onGetAbDetailGoods, or receives the data directly, and both paths hand it to SetAndPrepareData.
 * Download_And_LoadAsset then starts SingleLoad, and the WWW2 callbacks (onStart, onProgress,
 * onError, onDone) report through static events; onDone instantiates the main asset and ends in
 * onInstanceFinish. Material and colour changes run OnMaterialClick → FitMaterial → cache or
 * LoadAndParseMaterial → ParseAndSetMaterial → UpdatePrice. All events are static, so every
 * instance hears every raise and filters by reference or channel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using com.welvilin;
using Oblavel;
using Oblavel.AssetBundleManager;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using static Util;


///<summary>
///管理器(<see cref="TbAssetsManager"/>)从Server拿到需要加载的<seealso cref="TbAssetBundle_Data_Obj"/>数据包后, 会存到
///本class中.
///基本上, 可以把本class理解为一个包裹着GameObject的物件, 您也可以用此class来进行transForm和视角机的一些操作~~
///除此之外, 本class还会存储其自身关联的 其他assetBundles的 目标(Target)数据  请参考 <see cref="TbAssetBundle_Depend_Targets_Group"/>
///等数据目标
///</summary>
public class TbProduct_Rep_Obj : Tb_3D_Rep_Base, IWWWCallBack
{
    /// <summary>
    /// Colour id last chosen through OnMaterialClick with typeID "1"; tryToLoadExtentGameObject
    /// reapplies it to the child slot ending in "_2".
    /// </summary>
    public string P_ColorID;

    /// <summary>
    /// Material id last chosen with typeID "0"; applied to the "_1" child slot, and
    /// tryToLoadExtentGameObject reapplies the saved choices only when this is non-empty and not
    /// "0".
    /// </summary>
    public string P_MaterialID;
    public delegate void On_TbProduct_Rep_Obj_DataNotReady_Warning(TbProduct_Rep_Obj whichProductObj, string msg);
    public delegate void On_TbProduct_Rep_Obj_DownloadProgress_Changed(TbProduct_Rep_Obj whichProductObj, string downloadingWhat, float prog0To1);

    /// <summary>
    /// onError raises this with wasDownloadOnly set to false.
    /// </summary>
    public delegate void On_TbProduct_Rep_Obj_Download_Failed(
        TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly);

    public delegate void On_TbProduct_Rep_Obj_Downloaded(TbProduct_Rep_Obj whichProductObj);

    /// <summary>
    /// this callback will only happen when load product by calling "Product Obj's"  Downloaded_And_LoadAsset()
    /// </summary>
    /// <param name="whichProductObj"></param>
    /// <param name="wasDownloadOnly"></param>
    /// <param name="isLoaded"></param>
    public delegate void On_TbProduct_Rep_Obj_LoadAsset_Completed(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly,
                                                                  bool isLoaded);
    public delegate void On_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly);

    public delegate void On_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress(TbProduct_Rep_Obj whichProductObj);

    public delegate void On_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichProductObj);

    /// <summary>
    /// Per-instance callback, separate from the static events; raised only from
    /// DoInstantiationAsync, always with (this, false, true).
    /// </summary>
    public On_TbProduct_Rep_Obj_LoadAsset_Completed _LoadAsset_Completed;

    /// <summary>
    /// Assigned by onLoad, by the DoInstantiationAsync callback, or set to an empty placeholder in
    /// onDone when the bundle is null.
    /// </summary>
    private GameObject _mainAssetObject = null;
    /// <summary>
    /// Starts as a unit cube centred on the stored position; replaced once by the real renderer
    /// bounds in onInstanceFinish.
    /// </summary>
    private Bounds _mainAssetBound;
    private Transform _parent = null;
    /// <summary>
    /// Bundle ids the caller wants used; PrepareDependObj picks, per target group, the first bundle
    /// whose id is in this list.
    /// </summary>
    private readonly string[] _usedBundIdInput = null;
    private bool _loadAssetInProg = false;
    private bool _instantiationInProg = false;
    /// <summary>
    /// Set by Download_And_LoadAsset_MakeStop and consumed (reset) by DelayReloadThisObject.
    /// </summary>
    private bool _shouldStopLoading = false;
    private bool _isMainGameObjectLoaded = false;
    /// <summary>
    /// True while a detail-goods request is outstanding; blocks Reload_RepData and the manager's
    /// reload-if-not-ready request from sending a second one.
    /// </summary>
    private bool _loadDataInProg = false;
    /// <summary>
    /// Ensures the bounds are calculated from the object only on the first completed instantiation.
    /// </summary>
    private bool _hasCalBound = false;
    /// <summary>
    /// When true, onRepObjDataReady starts Download_And_LoadAsset as soon as data arrives.
    /// </summary>
    public bool P_LoadGameObjectWhenDataReady = false; 
    private AssetBundle _assBund = null;
    private bool _singleProductFlag = false;
     /// <summary>
     /// Target group → currently chosen bundle data; stays null when the data has no dependencies,
     /// so check DicIsNull first.
     /// </summary>
     private Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj>
        _dic_TargetGrp_to_AbDataObj_CurUsedBunds = null;

    private Dictionary<GameObject, TbContainer_DataAsset> _dic_EachGO_UsedBund = null;
    /// <summary>
    /// Target group → transforms found under the instantiated object by each target's path; built
    /// in onInstanceFinish.
    /// </summary>
    private Dictionary<TbAssetBundle_Depend_Targets_Group, Transform[]> _dic_TargetGrp_to_allGo = null;
    private bool _getIntoWaitForBundleFreeUp = false;

    /// <summary>
    /// Static, so it is shared by every instance and keyed by material id; DoGeneralClosing on any
    /// instance clears and nulls it for all of them.
    /// </summary>
    private static Dictionary<string, MatOrTexture> dicMaterial = new Dictionary<string, MatOrTexture>();
    private int _mChannel = 0;
    private List<string> colors = new List<string>() { "91", "92", "93", "94" };
    private List<string> Materials = new List<string>() { "95", "96", "97", "98" };
    private Dictionary<string, Texture2D> dicTexture = new Dictionary<string, Texture2D>();
    /// <summary>
    /// One MatOrTexture per renderer transform, so a second load for the same transform reuses the
    /// entry and switches LoadAndParseMaterial into dispose mode.
    /// </summary>
    private Dictionary<Transform, MatOrTexture> dicTransformMatOrTexture = new Dictionary<Transform, MatOrTexture>();
    private float currentMaterialProgress;
    private int _currentMaterialCount;

    /// <summary>
    /// The setter also copies into tempCount. Resetting to 0 clears the pending counter, and ++
    /// writes the new total to both, e.g. two texture loads give 2 and 2; onWWWDone then only
    /// decrements tempCount, so this stays the divisor for progress.
    /// </summary>
    private int currentMaterialCount
    {
        get { return this._currentMaterialCount; }
        set { this._currentMaterialCount = value; this.tempCount = value; }
    }
   

    /// <summary>
    /// Static events: every instance raises and subscribes to the same invocation list, so
    /// listeners tell instances apart by the first argument.
    /// </summary>
    public static event On_TbProduct_Rep_Obj_DataNotReady_Warning _on_TbProduct_Rep_Obj_DataNotReady_Warning;
    public static event On_TbProduct_Rep_Obj_PrepareData_Failed _on_TbProduct_Rep_Obj_PrepareData_Failed;
    public static event On_TbProduct_Rep_Obj_LoadAsset_PreLoad _on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
    public static event On_TbProduct_Rep_Obj_DownloadProgress_Changed _on_TbProduct_Rep_Obj_DownloadProgress_Changed;
    public static event On_TbProduct_Rep_Obj_Downloaded _on_TbProduct_Rep_Obj_Downloaded;
    public static event On_TbProduct_Rep_Obj_Download_Failed _on_TbProduct_Rep_Obj_Download_Failed;
    public static event On_TbProduct_Rep_Obj_LoadAsset_Completed _on_TbProduct_Rep_Obj_LoadAsset_Completed;
    public static event On_TbProduct_Rep_Obj_LoadAsset_Completed _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed;
    public static event On_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress _on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress;

    /// <summary>
    /// Resets all flags, stores the layout settings and builds the initial bound from the node the
    /// base constructor filled from transInfo. It then marks data as loading and requests detail
    /// goods, passing itself as the caller so onGetAbDetailGoods can ignore replies meant for other
    /// instances.
    /// </summary>
    public TbProduct_Rep_Obj(string pId, int spaceName, int channel, bool loadGameObjectWhenDataReady = false, string[] usedBundId = null,
                             string[] transInfo = null, Transform parent = null, bool ignorePreviewLoadingObj = false, bool isDownloadOnlyFromInit = false) : base(pId, transInfo, ignorePreviewLoadingObj, isDownloadOnlyFromInit)
    {
        this._hasCalBound = this._getIntoWaitForBundleFreeUp = this._loadDataInProg = this._isMainGameObjectLoaded = this._shouldStopLoading = this._instantiationInProg = this._loadAssetInProg = false;
        this._dic_TargetGrp_to_AbDataObj_CurUsedBunds = null;
        this._dic_TargetGrp_to_allGo = null;
        this._dic_EachGO_UsedBund = null;
        this._wLoad = null;
        this._assBund = null;

        this.P_SpaceName = spaceName;
        this.P_Channel = channel;
        this.P_LoadGameObjectWhenDataReady = loadGameObjectWhenDataReady;

        this._mainAssetObject = null;
        this._usedBundIdInput = usedBundId;
        this._parent = parent;
        this._mainAssetBound = new Bounds(_transNode.Pos, Vector3.one);
        this._loadDataInProg = true;
        TbServerBridge.Singleton.Tb_Get_AB_Detail_Goods(this.P_ID, this);
    }

    /// <summary>
    /// Same setup as the id constructor, but the data is already in hand, so no server request is
    /// made and _loadDataInProg stays false.
    /// </summary>
    public TbProduct_Rep_Obj(TbAssetBundle_Data_Obj abDataObj, int spaceName, int channel, bool loadGameObjectWhenDataReady = false,
                             string[] usedBundId = null, string[] transInfo = null, Transform parent = null, bool ignorePreviewLoadingObj = false, bool isDownloadOnlyFromInit = false)
        : base(abDataObj.P_ID, transInfo, ignorePreviewLoadingObj, isDownloadOnlyFromInit)
    {
        this._hasCalBound = this._getIntoWaitForBundleFreeUp = this._loadDataInProg = this._isMainGameObjectLoaded = this._shouldStopLoading = this._instantiationInProg = this._loadAssetInProg = false;
        this._dic_TargetGrp_to_AbDataObj_CurUsedBunds = null;
        this._dic_TargetGrp_to_allGo = null;
        this._dic_EachGO_UsedBund = null;
        this._wLoad = null;
        this._assBund = null;

        this.P_SpaceName = spaceName;
        this.P_Channel = channel;
        this.P_LoadGameObjectWhenDataReady = loadGameObjectWhenDataReady;

        this._mainAssetObject = null;
        this._usedBundIdInput = usedBundId;
        this._parent = parent;
        this._mainAssetBound = new Bounds(_transNode.Pos, Vector3.one);
        SetAndPrepareData(abDataObj);
    }

    /// <summary>
    /// 0 or 1 for single product room. others for others.
    /// </summary>
    public int P_SpaceName { get; private set; }

    /// <summary>
    /// The setter folds channel 1 into 0. For example, constructing with channel 1 stores 0, so a
    /// manager request for channel 1 fails the P_Channel != channel check while one for channel 0
    /// matches.
    /// </summary>
    public int P_Channel
    {
        get { return _mChannel; }
        private set
        {
            if (1 == value)
                value = 0;
            _mChannel = value;
        }
    }

    public void Set_SpaceName(int what)
    {
        this.P_SpaceName = what;
    }

    public string P_GoodSpace
    {
        get { return this._abDataObj.P_Goods_Space; }
    }
    /// <summary>
    /// 1 for vertical, 2 for horizontal
    /// </summary>
    public int P_LayoutType { get; set; }

    public string P_GoodsTextureURL { get; set; }

	/// <summary>
	/// 1代表被选中
	/// </summary>
	public int P_Select{ get; private set; }


    public List<TbProduct_Rep_Obj> P_AttachList { get; set; }

    /// <summary>
    /// 是不是单品间
    /// </summary>
    public bool P_Single_Pro { get; set; }

    /// <summary>
    /// This gameObject might not be ready until certain notification is received.
    /// </summary>
    public GameObject P_MainAssetObject
    {
        get
        {
            // Both branches yield _mainAssetObject, so the value can exist before it is flagged
            // loaded; use Pb_IsMainGameObjectLoaded to know it is finished.
            return this._isMainGameObjectLoaded ? this._mainAssetObject : this._mainAssetObject;
        }
    }

    public Vector3 P_MainAssetObject_BoundCenter
    {
        get { return _mainAssetBound.center; }
    }

    public Vector3 P_MainAssetObject_BoundSize
    {
        get { return _mainAssetBound.size; }
    }

    public float P_MainAssetObject_BoundSize_X
    {
        get { return _mainAssetBound.size.x; }
    }

    public float P_MainAssetObject_BoundSize_Y
    {
        get { return _mainAssetBound.size.y; }
    }

    public float P_MainAssetObject_BoundSize_Z
    {
        get { return _mainAssetBound.size.z; }
    }

    public Bounds P_MainAssetObject_Bound
    {
        get { return _mainAssetBound; }
    }

    /// <summary>
    /// This gameObject(asset) might not be ready until certain notification is received
    /// </summary>
    public bool Pb_IsMainGameObjectLoaded
    {
        get { return _isMainGameObjectLoaded; }
    }

    /// <summary>
    /// True for both null and empty. The other Dic* helpers below touch the dictionary without a
    /// null check, so call this one first.
    /// </summary>
    public bool DicIsNull_TargetGrp_to_AbDataObj_CurUsedBunds()
    {
        return null == _dic_TargetGrp_to_AbDataObj_CurUsedBunds || _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Count < 1;
    }

    public bool DicContain_TargetGrp_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Targets_Group targetGroup)
    {
        return _dic_TargetGrp_to_AbDataObj_CurUsedBunds.ContainsKey(targetGroup);
    }

    public void DicRemove_TargetGrp_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Targets_Group removeThis)
    {
        _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Remove(removeThis);
    }

    public void DicAdd_TargetGrp_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Targets_Group addThis,
                                                           TbAssetBundle_Data_Obj withAssignData)
    {
        // Dictionary.Add throws when the group is already a key, so remove it before reassigning.
        _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Add(addThis, withAssignData);
    }

    public TbAssetBundle_Data_Obj DicGet_TargetGrp_to_AbDataObj_CurUsedBunds(TbAssetBundle_Depend_Targets_Group targetGrp)
    {
        // The indexer throws KeyNotFoundException for a group with no chosen bundle, for example
        // one that PrepareDependObj left unmatched.
        return _dic_TargetGrp_to_AbDataObj_CurUsedBunds[targetGrp];
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is chosen; otherwise a fresh array of
    /// the values in dictionary enumeration order.
    /// </summary>
    public TbAssetBundle_Data_Obj[] GetCurrentUsedBundleData()
    {
        if (null == _dic_TargetGrp_to_AbDataObj_CurUsedBunds || _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Count < 1)
        {
            return null;
        }

        TbAssetBundle_Data_Obj[] results = new TbAssetBundle_Data_Obj[this._dic_TargetGrp_to_AbDataObj_CurUsedBunds.Count];
        _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Values.CopyTo(results, 0);
        return results;
    }

    public Transform[] DicGet_TargetGrp_to_allGo(TbAssetBundle_Depend_Targets_Group targetGrp)
    {
        // Valid only after onInstanceFinish has built the map for an object with dependency
        // groups; otherwise the field is null.
        return _dic_TargetGrp_to_allGo[targetGrp];
    }

    ~TbProduct_Rep_Obj()
    {
        // Runs when the object is garbage collected and performs the same cleanup as
        // ShutDown_RepObj_Completely, without the unload step.
        DoGeneralClosing();
    }

    /// <summary>
    /// A Permanet Shutdown of this object
    /// </summary>
    public void ShutDown_RepObj_Completely()
    {
        // Stopping or unloading first uses state, such as the loaded flag and the main object,
        // that DoGeneralClosing then clears.
        Stop_Download_Or_Unload_Assets();
        DoGeneralClosing();
    }

    /// <summary>
    /// will check Is Load In progress?
    /// </summary>
    public void Stop_Download_Or_Unload_Assets()
    {
        // A running load is only asked to stop; the object is released only when nothing is
        // loading. If neither holds, nothing happens.
        if (_loadAssetInProg)
        {
            Download_And_LoadAsset_MakeStop();
            return;
        }

        if (_isMainGameObjectLoaded)
        {
            Release_MainGameObject();
            return;
        }
    }

    /// <summary>
    /// 加载MainObject部分的前提是,其他数据是OK的,所以只有"是不是正在加载mainAsset"是需要去check一下的
    /// </summary>
    public void Release_MainGameObject()
    {
        if (!_isMainGameObjectLoaded)
        {
            return;
        }

        // The pose and attach list are saved before the object goes, so a later reload can restore
        // them.
        TransInfo_RenewFrom_MainGameObj();
        if (null != _dic_EachGO_UsedBund)
        {
            _dic_EachGO_UsedBund.Clear();
            _dic_EachGO_UsedBund = null;
        }

        // The field is cleared only when the manager exists to destroy the object, but the loaded
        // flag is dropped in either case.
        if (null != _mainAssetObject && null != TbAssetsManager.Singleton)
        {
            TbAssetsManager.Singleton.AskToDestroyObj(_mainAssetObject);
            _mainAssetObject = null;
        }

        _isMainGameObjectLoaded = false;
    }

    public override void Reload_RepData()
    {
        // The flag makes overlapping reloads collapse into one request; onGetAbDetailGoods clears
        // it when the reply comes back.
        if (_loadDataInProg)
        {
            return;
        }

        _loadDataInProg = true;

        Release_MainGameObject();
        base.Reload_RepData();
        // Dependency maps are dropped so PrepareDependObj rebuilds them from the fresh data.
        _allDependTargetsGroups = null;
        if (null != _dic_TargetGrp_to_allGo)
        {
            _dic_TargetGrp_to_allGo.Clear();
            _dic_TargetGrp_to_allGo = null;
        }

        if (null != _dic_TargetGrp_to_AbDataObj_CurUsedBunds)
        {
            _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Clear();
            _dic_TargetGrp_to_AbDataObj_CurUsedBunds = null;
        }

        if (null != _dic_TargetGrp_to_ABDataGroupObj)
        {
            _dic_TargetGrp_to_ABDataGroupObj.Clear();
            _dic_TargetGrp_to_ABDataGroupObj = null;
        }

        TbServerBridge.Singleton.Tb_Get_AB_Detail_Goods(this.P_ID, this);
    }

    public override void Download_And_LoadAsset(bool downloadOnly = false)
    {
        // Order of guards: missing data raises a warning, while an object that is already loaded
        // or still loading is skipped silently.
        if (!_isDataReady)
        {
            if (null != _on_TbProduct_Rep_Obj_DataNotReady_Warning)
            {
                _on_TbProduct_Rep_Obj_DataNotReady_Warning(this,
                                                           "Cant Download_And_LoadAsset() :: Data is Not Ready");
            }

            return;
        }

        if (_isMainGameObjectLoaded)
        {
            return;
        }

        if (_loadAssetInProg)
        {
            return;
        }

        // Each fresh user-level load restarts the retry budget that DelayReloadThisObject uses to
        // compute its wait.
        this._autoLoadRetryLeft = TbAmConstantData.MaxReloadTry;
        this.SingleLoad();

    }


    /// <summary>
    /// Only raises a flag; the running work has to notice _shouldStopLoading. Without a load in
    /// progress the request is ignored.
    /// </summary>
    public void Download_And_LoadAsset_MakeStop()
    {
        if (!(_loadAssetInProg))
        {
            return;
        }

        if (_shouldStopLoading)
        {
            return;
        }

        _shouldStopLoading = true;
    }

    /// <summary>
    /// The base updates the stored node first; the live object, when loaded, then copies the node's
    /// absolute position, so the node remains the source of truth.
    /// </summary>
    public override void SetTransform_AddToPos(Vector3 addPos)
    {
        base.SetTransform_AddToPos(addPos);
        if (_isMainGameObjectLoaded && null != _mainAssetObject)
        {
            _mainAssetObject.transform.position = _transNode.Pos;
        }
    }

    public override void SetTransform_AddToRot(Vector3 addRot)
    {
        base.SetTransform_AddToRot(addRot);
        if (_isMainGameObjectLoaded && null != _mainAssetObject)
        {
            _mainAssetObject.transform.rotation = Quaternion.Euler(_transNode.Rot);
        }
    }

    public override void SetTransform_Pos(Vector3 pos)
    {
        base.SetTransform_Pos(pos);
        if (_isMainGameObjectLoaded && null != _mainAssetObject)
        {
            _mainAssetObject.transform.position = _transNode.Pos;
        }
    }

    public override void SetTransform_Rot(Vector3 rot)
    {
        base.SetTransform_Rot(rot);
        if (_isMainGameObjectLoaded && null != _mainAssetObject)
        {
            _mainAssetObject.transform.rotation = Quaternion.Euler(_transNode.Rot);
        }
    }

    public override void SetTransform_Scal(Vector3 scal)
    {
        base.SetTransform_Scal(scal);
        if (_isMainGameObjectLoaded && null != _mainAssetObject)
        {
            _mainAssetObject.transform.localScale = _transNode.Scal;
        }
    }

    /// <summary>
    /// Each += here has a matching -= in Un_RegisterEventExtra; keep the two lists in step so
    /// closed instances drop off the static events.
    /// </summary>
    protected override void RegisterEventExtra()
    {
        base.RegisterEventExtra();
        TbServerBridge._onGet_AB_Detail_Goods += onGetAbDetailGoods;

        // Subscribes to its own static failure event, so every instance's handler runs whenever
        // any product fails.
        _on_TbProduct_Rep_Obj_Download_Failed += onTbProductRepObjDownloadFailed;

        TbAssetsManager._on_AssetsManager_ShutDown_AllProducts += onAssetsManagerShutDownAllProducts;
        TbAssetsManager._on_AssetManager_StopAllLoadProcess += OnAssetManagerStopAllLoadProcess;
        TbAssetsManager._on_AssetsManager_StopAllProds_LoadProcess_AndUnload +=
            OnAssetsManagerStopAllProdsLoadProcessAndUnload;
        TbAssetsManager._on_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady +=
            OnAmAskAllProductRepObjReloadDataIfDataNotReady;
        TbAssetsManager._on_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded +=
            onAmAskAllProductRepObjReDownloadAndLoadIfNotLoaded;
        TbDesignSet_SceneData_Obj._on_DesignSet_Command_Unload_AllProdReps_InChannel +=
            onDesignSetCommandUnloadAllProdRepsInChannel;
        TbDesignSet_SceneData_Obj._on_DesignSet_Command_load_AllProdReps_InChannel +=
            onDesignSetCommandLoadAllProdRepsInChannel;
        TbAssetsManager._on_AssetsManager_loadEmptyScene +=OnLoadEmptyScene;

    }

    void OnLoadEmptyScene(TbAssetsManager g)
    {

    }

    protected override void Un_RegisterEventExtra()
    {
        base.Un_RegisterEventExtra();
        TbServerBridge._onGet_AB_Detail_Goods -= onGetAbDetailGoods;
        _on_TbProduct_Rep_Obj_Download_Failed -= onTbProductRepObjDownloadFailed;

        TbAssetsManager._on_AssetsManager_ShutDown_AllProducts -= onAssetsManagerShutDownAllProducts;
        TbAssetsManager._on_AssetManager_StopAllLoadProcess -= OnAssetManagerStopAllLoadProcess;
        TbAssetsManager._on_AssetsManager_StopAllProds_LoadProcess_AndUnload -=
            OnAssetsManagerStopAllProdsLoadProcessAndUnload;
        TbAssetsManager._on_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady -=
            OnAmAskAllProductRepObjReloadDataIfDataNotReady;
        TbAssetsManager._on_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded -=
            onAmAskAllProductRepObjReDownloadAndLoadIfNotLoaded;
        TbDesignSet_SceneData_Obj._on_DesignSet_Command_Unload_AllProdReps_InChannel -=
            onDesignSetCommandUnloadAllProdRepsInChannel;
        TbDesignSet_SceneData_Obj._on_DesignSet_Command_load_AllProdReps_InChannel -=
            onDesignSetCommandLoadAllProdRepsInChannel;
       
        TbAssetsManager._on_AssetsManager_loadEmptyScene -=OnLoadEmptyScene;

    }

    protected override void PrepareDependObj()
    {
        // Without dependencies the maps stay null, which DicIsNull and onInstanceFinish treat as
        // "no groups".
        if (null == _abDataObj.P_Depend_Objs || _abDataObj.P_Depend_Objs.Length < 1)
        {
            return;
        }
        _dic_TargetGrp_to_AbDataObj_CurUsedBunds = new
            Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj>();
        _dic_TargetGrp_to_ABDataGroupObj = new
            Dictionary<TbAssetBundle_Depend_Targets_Group, TbAssetBundle_Data_Obj_Group>();
        // Has one slot per dependency. Groups with no matching bundle still get a slot here,
        // though not an entry in the used-bundle map.
        _allDependTargetsGroups = new TbAssetBundle_Depend_Targets_Group[_abDataObj.P_Depend_Objs.Length];

        /// Now fill out the dictionarry
        if (null != _usedBundIdInput && 0 < _usedBundIdInput.Length)
        {
            for (int grpK = 0; grpK < _abDataObj.P_Depend_Objs.Length; ++grpK)
            {
                var curTargetGrp = _abDataObj.P_Depend_Objs[grpK].P_TargetGroup_Obj;
                var curAbDataGrp = _abDataObj.P_Depend_Objs[grpK].P_AssetBundleDataGroup_Obj;
                _dic_TargetGrp_to_ABDataGroupObj.Add(curTargetGrp, curAbDataGrp);

                _allDependTargetsGroups[grpK] = curTargetGrp;
                var abDatas = curAbDataGrp.P_AllBundleDatas;
                bool foundHas = false;
                // Bundles are checked in group order and the first one whose id is in the input
                // wins. For example, input ["b2","b3"] over [b1,b2,b3] chooses b2.
                for (int abK = 0; abK < abDatas.Length; ++abK)
                {
                    if (foundHas)
                    {
                        break;
                    }
                    for (int ipK = 0; ipK < _usedBundIdInput.Length; ++ipK)
                    {
                        if (!string.Equals(_usedBundIdInput[ipK], abDatas[abK].P_ID))
                        {
                            continue;
                        }
                        foundHas = true;
                        _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Add(curTargetGrp, abDatas[abK]);
                        break;
                    }
                }
            }
        }
        else
        {
            for (int grpK = 0; grpK < _abDataObj.P_Depend_Objs.Length; ++grpK)
            {
                var curTargetGrp = _abDataObj.P_Depend_Objs[grpK].P_TargetGroup_Obj;
                var curAbDataGrp = _abDataObj.P_Depend_Objs[grpK].P_AssetBundleDataGroup_Obj;
                _dic_TargetGrp_to_ABDataGroupObj.Add(curTargetGrp, curAbDataGrp);

                this._allDependTargetsGroups[grpK] = curTargetGrp;

                // Without requested ids each group uses its first bundle, so every group's
                // P_AllBundleDatas must hold at least one entry.
                _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Add(curTargetGrp, curAbDataGrp.P_AllBundleDatas[0]);
            }
        }
    }

    public override void DoGeneralClosing()
    {
        // Unsubscribing first stops static events from reaching an instance whose state is being
        // torn down.
        Un_RegisterEventExtra();
        _allDependTargetsGroups = null;
        if (null != _dic_TargetGrp_to_allGo)
        {
            _dic_TargetGrp_to_allGo.Clear();
            _dic_TargetGrp_to_allGo = null;
        }

        if (null != _dic_TargetGrp_to_AbDataObj_CurUsedBunds)
        {
            _dic_TargetGrp_to_AbDataObj_CurUsedBunds.Clear();
            _dic_TargetGrp_to_AbDataObj_CurUsedBunds = null;
        }

        if (null != _dic_TargetGrp_to_ABDataGroupObj)
        {
            _dic_TargetGrp_to_ABDataGroupObj.Clear();
            _dic_TargetGrp_to_ABDataGroupObj = null;
        }

        if (null != _dic_EachGO_UsedBund)
        {
            _dic_EachGO_UsedBund.Clear();
            _dic_EachGO_UsedBund = null;
        }

        // The static material cache is cleared for every product, not just this one; FitMaterial
        // then falls back to loading through LoadAndParseMaterial.
        if (null != dicMaterial)
        {
            TbProduct_Rep_Obj.dicMaterial.Clear();
            TbProduct_Rep_Obj.dicMaterial = null;
        }

        if (null != dicTransformMatOrTexture)
        {
            this.dicTransformMatOrTexture.Clear();
            dicTransformMatOrTexture = null;
        }

        if (null != dicTexture)
        {
            this.dicTexture.Clear();
            dicTexture = null;
        }

        if (null != _mainAssetObject)
        {
			_mainAssetObject = null;
        }

        if (null != _wLoad)
        {
            Dispose();
            _wLoad = null;
        }

        if (null != _assBund)
        {
            _assBund = null;
        }

        // Drops the material-click subscription that onDone adds.
        if (null != SizeAndMaterialChoose.Instance)
        {
            SizeAndMaterialChoose.Instance.OnMaterialClick -= this.OnMaterialClick;
        }
    }

    private void UpdatePrice()
    {
		// Asks the server for the goods matching the tag's id, colour, size and material. On reply
		// it replaces P_ID with the returned goods_id, writes it back to the tag and refreshes the
		// chooser UI.
		BaseTag btag = _mainAssetObject.GetComponent<BaseTag>();
		if (btag != null) {
			TbServerBridge.Singleton.Get_New_Goods(this, btag.ID, btag.colorID.ToString(), btag.size, btag.materialID.ToString(), (string data, TbProduct_Rep_Obj tbProductObj) => {
				if (data != null) {
					ItemNew newItem = JsonConvert.DeserializeObject<ItemNew>(data);
					tbProductObj.P_ID = newItem.goods_id;
					btag.ID = P_ID;
					if (null != SizeAndMaterialChoose.Instance) {
						SizeAndMaterialChoose.Instance.UpdateInfo(newItem);
					}
				} else {
					Debug.LogError("获取新id错误！");
				}
			});
		}
    }

    /// <summary>
    /// 请在调用<see cref="TransInfo_RenewFrom_MainGameObj"/>前确保_isMainGameObjectLoaded 为 true!!
    /// 注意不要修改 masterAssetTransform 是相对值还是绝对值
    /// </summary>
    public void TransInfo_RenewFrom_MainGameObj()
    {
        // Copies world position, Euler rotation and local scale into the node, then rebuilds
        // P_AttachList from the object's BaseTag graph.
        if (!_isMainGameObjectLoaded || null == _mainAssetObject)
        {
            return;
        }

        // Now Save objTransform key infomations
        this._transNode.Pos = _mainAssetObject.transform.position;
        this._transNode.Rot = _mainAssetObject.transform.eulerAngles;
        _transNode.Scal = _mainAssetObject.transform.localScale;

        BaseTag mainTag = _mainAssetObject.GetComponent<BaseTag>();
        //record attchLst
        if (null != mainTag)
        {
            if (null == this.P_AttachList)
            {
                this.P_AttachList = new List<TbProduct_Rep_Obj>();
            }
            this.P_AttachList.Clear();

            BaseTag curTag = mainTag;
            // Breadth-first walk over BaseTag.attached that skips the main tag itself. For
            // example, main→A→B yields [rep of A, rep of B], each looked up through the asset
            // manager.
            Queue<BaseTag> cheackTagQueue = new Queue<BaseTag>();
            cheackTagQueue.Enqueue(curTag);
            while (0 != cheackTagQueue.Count)
            {
                curTag = cheackTagQueue.Dequeue();
                if (null != curTag && curTag != mainTag && TbAssetsManager.Singleton)
                {
                    var pbUsedInChild = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(curTag.gameObject);
                    P_AttachList.Add(pbUsedInChild);
                }

                foreach (var chidTag in curTag.attached)
                {
                    if (null == chidTag)
                    {
                        continue;
                    }
                    var chdTg = chidTag.GetComponent<BaseTag>();
                    if (null != chdTg)
                    {
                        cheackTagQueue.Enqueue(chdTg);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiate 是个比较耗时的过程
    /// </summary>
    /// <param name="obj"></param>
    private void DoInstantiation(Object obj, bool Async = false, System.Action<GameObject> callBack = null)
    {
        // With Async, instantiation is queued through UnityThreadHelper.Dispatcher; otherwise it
        // runs inline. onDone uses the queued form.
        if (Async)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                DoInstantiationAsync(obj, callBack);
            });
        }
        else
        {
            DoInstantiationAsync(obj, callBack);
        }
    }

    private void DoInstantiationAsync(Object obj, System.Action<GameObject> callBack)
    {
        // Does nothing when an object already exists or an instantiation is pending, so repeated
        // calls cannot create duplicates.
        if (null != _mainAssetObject)
        {
            return;
        }

        if (_instantiationInProg)
        {
            return;
        }

        _instantiationInProg = true;
        
        // The callback stores and parents the object, clears the pending flag, and then notifies
        // _LoadAsset_Completed before the caller's callback (onInstanceFinish from onDone).
        InstantiateMainGameObject(obj, delegate(GameObject gObj)
        {
            _mainAssetObject = gObj;
            if (null != _parent)
            {
                _mainAssetObject.transform.parent = _parent;
            }
            _instantiationInProg = false;

            if (null != _LoadAsset_Completed)
            {
                _LoadAsset_Completed(this, false, true);
            }

            if (null != callBack)
            {
                callBack(_mainAssetObject);
            }
        });
    }

    #region Delegate
    private void onGetAbDetailGoods(Oblavel.RequestState reqState, TbAbsoluteData.ErrType err, string msg,
                                    TbAssetBundle_Data_Obj abDataObj, object callFromWhich)
    {
        // The reply event is static, so only the instance passed as caller to
        // Tb_Get_AB_Detail_Goods reacts.
        if (callFromWhich != this)
        {
            return;
        }

        // Cleared before the result is checked, so after a failure the manager's
        // reload-if-not-ready request can try again.
        _loadDataInProg = false;
        if ((Oblavel.RequestState.Success == reqState) && TbAbsoluteData.ErrType.NoErr == err)
        {
            SetAndPrepareData(abDataObj);
        }
        else
        {
            if (null != _on_TbProduct_Rep_Obj_PrepareData_Failed)
            {
                _on_TbProduct_Rep_Obj_PrepareData_Failed(this);
            }
        }
    }

    protected override void onRepObjDataReady(Tb_Rep_Base whichRepObj)
    {
        if (whichRepObj != this)
        {
            return;
        }

        if (!P_LoadGameObjectWhenDataReady)
        {
            return;
        }
        // Passes the download-only choice made at construction.
        Download_And_LoadAsset(_isDownloadOnlyFromInit);
    }

    private void onTbProductRepObjDownloadFailed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj,
                                                 bool wasDownloadOnly)
    {
    }

    IEnumerator DelayReloadThisObject(bool downloadOnly)
    {
        // The wait grows as retries are used up. For example, if MaxReloadTry were 3 with 1 retry
        // left, the wait would be 2 seconds of frame time.
        float waitTime = TbAmConstantData.MaxReloadTry - (this._autoLoadRetryLeft) * 1.0f;
        while (waitTime > 0)
        {
            // A pending stop request ends the wait early and is consumed, so the next load starts
            // unflagged.
            if (_shouldStopLoading)
            {
                _shouldStopLoading = false;
                yield break;
            }

            waitTime -= Time.deltaTime;
            yield return null;
        }
    }

    private void onAssetsManagerShutDownAllProducts(TbAssetsManager manager)
    {
        ShutDown_RepObj_Completely();
    }

    private void OnAssetManagerStopAllLoadProcess(TbAssetsManager manager)
    {
        Download_And_LoadAsset_MakeStop();
    }

    private void OnAssetsManagerStopAllProdsLoadProcessAndUnload(TbAssetsManager manager)
    {
        Stop_Download_Or_Unload_Assets();
    }

    private void OnAmAskAllProductRepObjReloadDataIfDataNotReady(TbAssetsManager manager)
    {
        // Reloads only when data is missing and no request is already pending.
        if (_isDataReady)
        {
            return;
        }
        if (_loadDataInProg)
        {
            return;
        }
        Reload_RepData();
    }

    private void onAmAskAllProductRepObjReDownloadAndLoadIfNotLoaded(TbAssetsManager manager, int channel, bool wasDownloadOnly)
    {
        // Channel filter; the loaded and in-progress guards live in Download_And_LoadAsset.
        if (P_Channel != channel)
        {
            return;
        }
        Download_And_LoadAsset(wasDownloadOnly);
    }

    private void onDesignSetCommandLoadAllProdRepsInChannel(TbDesignSet_SceneData_Obj whichDesignSetDataObj, int channel)
    {
        if (_isMainGameObjectLoaded)
        {
            return;
        }
        if (P_Channel != channel)
        {
            return;
        }
        Download_And_LoadAsset(false);
    }

    private void onDesignSetCommandUnloadAllProdRepsInChannel(TbDesignSet_SceneData_Obj whichDesignSetDataObj,
                                                              int channel)
    {
        if (P_Channel != channel)
        {
            return;
        }
        Stop_Download_Or_Unload_Assets();
    }

    #endregion
    protected override void SingleLoad()
    {
        base.SingleLoad();
    }
        /// <summary>
        /// Handles loads that deliver a ready GameObject. The loaded flag is set before the setters
        /// run, so each of them copies the stored pose onto the object.
        /// </summary>
        private void onLoad(WWW3 obj)
        {
            _mainAssetObject = obj.CurrentGameObject;
            _isMainGameObjectLoaded = true;
		this.SetTransform_Pos(P_Pos);
		this.SetTransform_Rot(P_Rot);
		this.SetTransform_Scal(P_Scal);
            // Both static completion events fire here, the second one with wasDownloadOnly set to
            // true.
            if (null != _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed)
            {
                _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed(this, false, true);
            }
            if (null != _on_TbProduct_Rep_Obj_LoadAsset_Completed)
            {
                _on_TbProduct_Rep_Obj_LoadAsset_Completed(this, true, true);
            }
        }
    public override void onStart(WWW2 www)
    {
        // Clears any failure from a previous attempt before the preload notice.
        _loadFailed = false;
        if (null != _on_TbProduct_Rep_Obj_LoadAsset_PreLoad)
        {
            _on_TbProduct_Rep_Obj_LoadAsset_PreLoad(this, false);
        }
    }

    public override void onProgress(WWW2 www, float progress)
    {
        if (null != _on_TbProduct_Rep_Obj_DownloadProgress_Changed)
        {
            // Labels progress with the bundle name from the data.
            _on_TbProduct_Rep_Obj_DownloadProgress_Changed(this, _abDataObj.P_AB_Name, progress);
        }
    }

    public override void onError(WWW2 www,string error)
    {
        if (null != _on_TbProduct_Rep_Obj_Download_Failed)
        {
            _on_TbProduct_Rep_Obj_Download_Failed(this, _abDataObj, false);
        }
        // Recorded after listeners run, so a listener that reads IsLoadFailed during the event
        // still sees the old value.
        _loadFailed = true;
    }

    public override void onRetry(WWW2 www)
    {
    }

    public override void onTimeout(WWW2 www)
    {
    }

    public override void onDone(WWW2 www)
    {
        // A WWW3 request delivers its object through onLoad, so here it only announces completion.
        if (www is WWW3)
        {
            if (null != _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed)
            {
                _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed(this, false, true);
            }
            return;
        }
        _assBund = this._wLoad.assetBundle;
        if (null != _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed)
        {
            _on_TbProduct_Rep_Obj_LoadAssetBundle_Completed(this, false, true);
        }

        if (_assBund != null)
        {
            // Registers the bundle under its file URL with one reference, extracts the main asset,
            // then lowers the count again if the record is present, leaving a net change of zero
            // for this load.
            TbAssetBundleRecord assetBundleRecord = new TbAssetBundleRecord(_assBund, this._abDataObj.P_File_URL);
            assetBundleRecord.RefCount_Up();
            TbAssetsManager.Singleton.AssetBundleRecords_Add(this._abDataObj.P_File_URL, ref assetBundleRecord);
			bool hasExsit = TbAssetsManager.Singleton.AssetBundleRecords_IsContained(this._abDataObj.P_File_URL);
            Object obj = SingletonSpawningMonoBehaviour<WWWHelp>.Instance.GetMainAssetsFromBundle(_assBund);
            _assBund = null;
			if (hasExsit)
				{
				TbAssetsManager.Singleton.AssetBundleRecords_Get(this._abDataObj.P_File_URL).RefCount_Down ();
				}
			// Instantiation is queued, and onInstanceFinish builds the target map and bounds once
			// the object exists.
			DoInstantiation(obj, true,onInstanceFinish);
        }
        else
        {
            // A null bundle still yields a placeholder object named after the URL, so the
            // completion path always runs.
            _mainAssetObject = new GameObject("empty" + this._wLoad.URL);
			onInstanceFinish(_mainAssetObject);
        }
        base.onDone(www);
        //贴图功能
        if (null != SizeAndMaterialChoose.Instance)
        {
            // Subscribes after every completed bundle load; DoGeneralClosing removes it.
            SizeAndMaterialChoose.Instance.OnMaterialClick += this.OnMaterialClick;
        }
    }

    void OnMaterialClick(string produceID,string typeID,ItemMaterial itemMaterial)
    {
        // Counters are reset before the selection check, so progress restarts even for clicks
        // aimed at another product.
        this.currentMaterialProgress = 0;
        this.currentMaterialCount = 0;
        // Only the product whose object is Util.SpecialEntity reacts; all loaded products receive
        // the same click.
        if (Util.SpecialEntity.gameObject != _mainAssetObject)
        {
            return;
        }

        // typeID "0" targets the material slot (index 1) and "1" the colour slot (index 2); other
        // values do nothing.
        if (typeID == "0")
        {
            FitMaterial(itemMaterial.material_id, 1);
            P_MaterialID = itemMaterial.material_id;
        }

        if (typeID == "1")
        {
            FitMaterial(itemMaterial.material_id, 2);
            P_ColorID = itemMaterial.material_id;
        }
    }

    void onInstanceFinish(GameObject obj)
    {
        // Set before the target map is built, so listeners of the completion event see the object
        // as loaded.
        this._isMainGameObjectLoaded = true;
        if (null != _allDependTargetsGroups)
        {
            _dic_TargetGrp_to_allGo = new Dictionary<TbAssetBundle_Depend_Targets_Group, Transform[]>();
            foreach (TbAssetBundle_Depend_Targets_Group grp in _allDependTargetsGroups)
            {
                // Each target's path is corrected and looked up with Transform.Find under the main
                // object, and misses are dropped. For example, three targets with one unknown path
                // give two transforms.
                _dic_TargetGrp_to_allGo.Add(grp, System.Array.FindAll(System.Array.ConvertAll(grp.P_TargetGrp, t => _mainAssetObject.transform.Find(TbUtils.CorrectPathName(t.P_Struct_Path))), t => t != null));
            }
        }
        if (null != _on_TbProduct_Rep_Obj_LoadAsset_Completed)
        {
            _on_TbProduct_Rep_Obj_LoadAsset_Completed(this, true, _isMainGameObjectLoaded);
        }
        if (!_hasCalBound && _isMainGameObjectLoaded)
        {
            _hasCalBound = true;
            // Bounds come from the object's hierarchy on the first completion only; later loads
            // keep the first result.
            _mainAssetBound = TbAmConstantData.Tb_GetBoundsFromObj(_mainAssetObject.transform, true);
        }
    }
    public bool IsLoadFailed
    {
        get
        {
            return this._loadFailed;
        }
    }

    private int tempCount = 0;
    private int loadFinish;
    private bool _loadFailed;
    private List<string> tempList;

    void tryToLoadExtentGameObject()
    {
        // Restores both saved choices after a load. A material id of "0" or empty means no saved
        // choice, and colour is then skipped too.
        if (this.P_MaterialID != "0" && !string.IsNullOrEmpty(this.P_MaterialID) && null != SizeAndMaterialChoose.Instance)
        {
            this.FitMaterial(this.P_MaterialID, 1);
            this.FitMaterial(this.P_ColorID, 2);
        }
    }

    void FitMaterial(string id, int index)
    {
        // Both an empty id and a missing object end the call quietly.
        if (string.IsNullOrEmpty(id) || null == this._mainAssetObject || null == this._mainAssetObject.transform)
        {
            return;
        }

        // Scans direct children only. The name must end in "_" plus one digit and contain
        // "_"+index, so "Seat_1" is picked for index 1 and "Seat_2" for index 2; the first match
        // wins.
        string para = @"\w.+_\d$";
        Regex regex = new Regex(para, RegexOptions.IgnoreCase);
        Transform ap = this._mainAssetObject.transform;
        int childCount = ap.childCount;
        Transform results = ap;
		for (int k = 0; k < childCount; k++) {
			Transform subTransform = ap.GetChild (k);
			Match match = regex.Match (subTransform.name);
			if (null != subTransform & match.Success) {
				if (subTransform.name.Contains ("_" + index)) {
					results = subTransform;
					break;
				}
			}
		}
        // When no child matches, results is still the root, so nothing is applied.
        if (results == ap)
        {
            Debug.LogError("组件=null，忽略" + results);
            return;
        }

        if (dicMaterial != null && dicMaterial.ContainsKey(id))
        {
            this.ParseAndSetMaterial(id, index, results, dicMaterial[id]);
            if (null != SizeAndMaterialChoose.Instance)
            {
                // The cached path finishes synchronously, so progress jumps straight to full.
                SizeAndMaterialChoose.Instance.SetProgress(1);
            }
        }
        else
        {
            // The loader receives 1 as its index, while the closure passes the original index to
            // ParseAndSetMaterial, which decides the tag field.
            this.LoadAndParseMaterial(id, 1, results, (MatOrTexture obj, Transform tr) =>
            {
                this.ParseAndSetMaterial(id, index, tr, obj);
            }); 
        }
    }
    private void ParseAndSetMaterial(string id, int index, Transform tr, MatOrTexture obj)
    {
        if (null == tr)
        {
            return;
        }
		// A texture only swaps _MainTex on the renderer's shared material, whereas a material
		// replaces it; shared materials affect every renderer using them.
		Renderer smr = tr.gameObject.GetComponent<Renderer>();
        if (obj.type == MaterialTypeEnum.Texture)
        {
            Texture2D tex = (Texture2D)obj.data;
            if (tex == null)
            {
                return;
            }
            smr.sharedMaterial.SetTexture("_MainTex", tex);
        }
        else
        {
			smr.sharedMaterial = null;
			smr.sharedMaterial = (Material)obj.data;
        }
        if (index == 2)
        {
            // int.Parse throws for a non-numeric id, before UpdatePrice is reached.
            _mainAssetObject.GetComponent<BaseTag>().colorID = int.Parse(id);
        }
        if (index == 1)
        {
            _mainAssetObject.GetComponent<BaseTag>().materialID = int.Parse(id);
        }
        this.UpdatePrice();
    }

    private void LoadAndParseMaterial(string pMaterialId, int index, Transform ts, System.Action<MatOrTexture, Transform> action)
    {
		TbServerBridge.Singleton.GetMaterialData(pMaterialId, (string data) => {
			// Replies that are null or shorter than 20 characters count as errors and are only
			// logged.
			if (data == null || data.Length < 20)
			{
				Debug.LogError(pMaterialId + "=data error=" + data);
				return;
			}
			MaterialData md = JsonConvert.DeserializeObject<MaterialData>(data);
			if (dicTransformMatOrTexture == null)
			{
				dicTransformMatOrTexture = new Dictionary<Transform, MatOrTexture>();
			}
			MatOrTexture mt = new MatOrTexture();
			bool dispose = false;


			// A transform seen before reuses its MatOrTexture and sets dispose, so
			// LoadAndSetMaterial destroys each old texture before assigning its replacement.
			if (dicTransformMatOrTexture.ContainsKey(ts))
			{
				mt = null;
				mt = dicTransformMatOrTexture[ts];
				dispose = true;
			}
			else
			{
				// The entry is stored before md is checked, so even an empty parse leaves the
				// transform recorded.
				dicTransformMatOrTexture[ts] = mt;
			}

			if (md == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(md.texture))
			{
				// Counted before the request so progress is divided across every pending download.
				this.currentMaterialCount++;
				WWW2 www = new WWW2(this.toSmallSize(md.texture), "1", AssetType.Texture, delegate(WWW2 www2)
				{
				mt.type = MaterialTypeEnum.Texture;
				mt.data = www2.texture;
				mt.index = index;
				action(mt, ts);
				});

				www._OnProgress += new WWW2.OnProgress(onWWWProgress);
				www._OnDone += new WWW2.OnDone(onWWWDone);
			}
			else
			{
				mt.type = MaterialTypeEnum.Material;
				// Edits the renderer's current shared material in place, property by property,
				// instead of creating a new one.
				Material newMt = ts.GetComponent<Renderer>().sharedMaterial;
				mt.data = newMt;
                 
				 List<MaterialBaseJson> mbj = md.data;
				 foreach (MaterialBaseJson mjson in mbj)
				 {
					 switch (mjson.type)
					 {
						 case MShaderPropertyType.Color:
							 // Expects four unsigned numbers in the value, e.g. "RGBA(0.5, 1, 0,
							 // 1)" → (0.5, 1, 0, 1); fewer matches make mc[3] throw. Parsing uses
							 // the invariant culture so a comma locale cannot misread the dots.
							 Regex regexC = new Regex("[0-9]*\\.?[0-9]+");
							 MatchCollection mc = regexC.Matches(mjson.value);
							 Color c = new Color(float.Parse(mc[0].Value, CultureInfo.InvariantCulture), float.Parse(mc[1].Value, CultureInfo.InvariantCulture), float.Parse(mc[2].Value, CultureInfo.InvariantCulture), float.Parse(mc[3].Value, CultureInfo.InvariantCulture));
							 Debug.LogError("color=" + c);
							 newMt.SetColor(mjson.name, c);
							 break;
                         case MShaderPropertyType.Float:
                         case MShaderPropertyType.Range:
							 newMt.SetFloat(mjson.name, JsonConvert.DeserializeObject<float>(mjson.value));
							 break;
						 case MShaderPropertyType.TexEnv:
							 // Normal maps are skipped; every other texture property is downloaded
							 // asynchronously by LoadAndSetMaterial.
							 if (mjson.name != "_BumpMap")
							 {
							 LoadAndSetMaterial(mjson, newMt, dispose);
							 }
							 break;
						 case MShaderPropertyType.Vector:
							 // Unlike the colour pattern, this one accepts a leading minus, since
							 // vector components can be negative.
							 Regex regexV = new Regex("-?[0-9]*\\.?[0-9]+");
							 MatchCollection mcv = regexV.Matches(mjson.value);
							 Vector4 v = new Vector4(float.Parse(mcv[0].Value, CultureInfo.InvariantCulture), float.Parse(mcv[1].Value, CultureInfo.InvariantCulture), float.Parse(mcv[2].Value, CultureInfo.InvariantCulture), float.Parse(mcv[3].Value, CultureInfo.InvariantCulture));
							 newMt.SetVector(mjson.name, v);
							 break;
					 }
				 }
				mt.index = index;
				// The material branch calls back at once, while its textures keep arriving
				// afterwards.
				action(mt, ts);
			}
			md = null;
		});
    }

    private string toSmallSize(string texture)
    {
        // Inserts "_1024" before the last dot, e.g. "img/tex.jpg" → "img/tex_1024.jpg". The input
        // must contain a dot, or Substring(0, -1) throws.
        int index = texture.LastIndexOf(".");
        string texture1 = texture.Substring(0, index) + "_1024" + texture.Substring(index);
        Debug.LogError(string.Empty + texture1);
        // A blocking HEAD request decides which URL to use; the original is kept if the smaller
        // file is not reported as available.
        if (this.IsWebResourceAvailable(texture1))
        {
            return texture1;
        }
        return texture;
    }

    /// <summary>
    /// Sends a HEAD request with a 1000 ms timeout and counts only status 200 as available. A
    /// WebException, including a timeout or an error status, yields false, while other exceptions
    /// such as a malformed URI propagate.
    /// </summary>
    private bool IsWebResourceAvailable(string webResourceAddress)
    {

        try
        {
            //设置参数
            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateDefault(new System.Uri(webResourceAddress)); //获取响应并关闭

            request.Method = "HEAD";  //仅仅获取服务器文件头，并不下载文件

            request.Timeout = 1000;  //毫秒

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (WebException)
        {

            return false;
        }

    }

    void onWWWProgress(WWW2 www, float progress)
    {

        // Reports only the download currently calling in, scaled by the total count; e.g. 0.5 with
        // two downloads shows 0.25.
        this.currentMaterialProgress = progress / this.currentMaterialCount;
        if (null != SizeAndMaterialChoose.Instance)
        {
            SizeAndMaterialChoose.Instance.SetProgress(this.currentMaterialProgress); 
        }
    }

    void LoadAndSetMaterial(MaterialBaseJson mjson, Material mt,bool dispose)
    {
        if (string.IsNullOrEmpty(mjson.value))
        {
            return;
        }
        // Goes through the property setter, so the pending counter in tempCount rises too.
        this.currentMaterialCount++;
        string url =toSmallSize(mjson.value);
        // The cache file is named by the URL's hash code in persistentDataPath; when present, the
        // texture loads from disk through a file URL.
        bool cache=File.Exists(Application.persistentDataPath + "/" + url.GetHashCode());
        if (cache)
        {
            url = "file:///"+Application.persistentDataPath + "/" + url.GetHashCode();
        }
        WWW2 www = new WWW2(url, "1", AssetType.Texture, delegate(WWW2 obj)
        {
            
            if (obj.isDone)
            {
               
                Texture2D tempT = new Texture2D(1, 1, TextureFormat.RGB24, false);
                // _MainTex gets a fresh mipmapped copy of the pixels; other slots use the
                // downloaded texture object directly.
                if (mjson.name == "_MainTex")
                {
                    tempT = new Texture2D(obj.texture.width, obj.texture.height, obj.texture.format, true);
                    var fm = obj.texture.GetPixels();
                    tempT.SetPixels(fm);
                    tempT.Apply(true);
                    fm = null;
                   
                }
                else
                {
                    tempT = obj.texture;
                }

                // Set when the transform was seen before, so the texture this slot held is
                // destroyed before being replaced.
                if (dispose)
                {
                    Object.DestroyImmediate(mt.GetTexture(mjson.name));
                }
                mt.SetTexture(mjson.name,null);
                mt.SetTexture(mjson.name, tempT);
                mt.SetTextureOffset(mjson.name,
                                    new Vector2(mjson.Offset.x, mjson.Offset.y));
                mt.SetTextureScale(mjson.name,
                                   new Vector2(mjson.Scale.x, mjson.Scale.y));

                loadFinish++;
                // Only network downloads are written to the cache, as JPG; write failures are
                // ignored and the texture still applies.
                if (!cache)
                {
                    byte[] bt = obj.texture.EncodeToJPG();
                    try
                    {
                        File.WriteAllBytes(Application.persistentDataPath + "/" + url.GetHashCode(), bt);
                    }
                    catch (System.Exception)
                    {
                    }
                    bt = null;
                }
                // The request is released only after its texture has been copied or assigned and
                // cached.
                SingletonSpawningMonoBehaviour<WWWHelp>.Instance.Dispose(obj);
                Clean(obj);
            }
        }, true);
        

        www._OnProgress += new WWW2.OnProgress(onWWWProgress);
        www._OnDone += new WWW2.OnDone(onWWWDone);
    }

    private void Clean(WWW2 www2)
    {
        int divisor = 4;
        // Triggers Resources.UnloadUnusedAssets on every fourth finished texture, e.g. when
        // loadFinish reaches 4 or 8.
        if (loadFinish % divisor == 0)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    void onWWWDone(WWW2 www)
    {

            // Removing new delegate instances works because delegate equality compares method and
            // target.
            www._OnProgress -= new WWW2.OnProgress(onWWWProgress);
            www._OnDone -= new WWW2.OnDone(onWWWDone);
            tempCount--;
            www = null;
            // When the last pending download ends, progress is forced to full regardless of the
            // last reported fraction.
            if ((tempCount < 1) && null != SizeAndMaterialChoose.Instance)
            {
                SizeAndMaterialChoose.Instance.SetProgress(1);
            }
    }

    void OnPrgress(WWW2 www, float progress)
    {
	}
}
