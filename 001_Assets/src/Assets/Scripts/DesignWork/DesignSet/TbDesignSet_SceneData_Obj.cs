/*
 * Holds the data for one 3D design set: an empty scene object plus product objects grouped by
 * channel. Initialization either builds a bare empty scene at once or asks TbServerBridge for
 * design-work JSON, which onGet_DesignWork_3DSceneDataJson parses (inline or as a coroutine) into
 * _emptySceneObj, _productsRepObjs, _channelToAllProds, _playerStartPosDic and the local-id map
 * before raising static events. Loading a channel runs a coroutine on the TbAssetsManager
 * singleton that feeds products through a TbProductRep_LoadJobPool and counts completion callbacks
 * until the channel-finished event fires. Removal, replacement, saving and teardown keep the flat
 * list and the channel map in step. Handlers subscribe to static events shared by every instance,
 * so they filter by caller, by _emptySceneObj or by wait-list membership.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.welvilin;

/// <summary>
/// Coroutines are started on Unity singletons and no locking is used, so every member is expected
/// to run on Unity's main thread. Most public calls do nothing unless _isInit is set, and product
/// operations also need _isSceneDataReady.
/// </summary>
public class TbDesignSet_SceneData_Obj
{
    /// <summary>
    /// Filled from "design_set_name" when the JSON is parsed and left null by empty-scene
    /// initialization; saving falls back to it when no new name is given.
    /// </summary>
    public string P_DesignSet_Name { get; private set; }

    /// <summary>
    /// Filled from the "designer_id" field of the parsed JSON.
    /// </summary>
    public string P_DesignSet_Id { get; private set; }

    /// <summary>
    /// Counts the flat list, so a product that is also copied under channel 0 in hall mode is still
    /// counted once.
    /// </summary>
    public int P_ProductCounts
    {
        get { return _productsRepObjs.Count; }
    }

    /// <summary>
    /// Returns the live list rather than a copy; adding to it directly bypasses the channel map,
    /// and a reference kept across DesignSet_CopyThenClear_CurrentProductsList stays on the old
    /// list.
    /// </summary>
    public List<TbProduct_Rep_Obj> All_Products_RepObjs()
    {
        return _productsRepObjs;
    }

    /// <summary>
    /// Gives 0 for a channel with no entry instead of throwing.
    /// </summary>
    public int DicGet_ChannelToAllProds_GetProductCount_InChannel(int channel)
    {
        int count = !_channelToAllProds.ContainsKey(channel) ? 0 : _channelToAllProds[channel].Count;
        return count;
    }

    /// <summary>
    /// Gives null for an unknown channel; otherwise returns the map's own list, so changes to it
    /// change the map.
    /// </summary>
    public List<TbProduct_Rep_Obj> DicGet_ChannelToAllProds_GetProductList_InChannel(int channel)
    {
        return !_channelToAllProds.ContainsKey(channel) ? null : _channelToAllProds[channel];
    }

    /// <summary>
    /// Groups every product in the flat list under its P_Channel, then refreshes AllChannels.
    /// Example: products a, b, c with channels 1, 1, 3 give {1:[a,b], 3:[c]} and AllChannels [1,3]
    /// in dictionary key order. With an empty or null list the old map is kept unchanged. Channel-0
    /// copies added in hall mode are not recreated here.
    /// </summary>
    public void Dic_ReConstruct_ChannelToProducts()
    {
        if (_productsRepObjs == null || _productsRepObjs.Count < 1)
        {
            Debug.Log("当前没有任何产品去重组channel对products信息，放弃执行....");
            return;
        }
       
        // A new dictionary replaces the old one, so lists handed out earlier by the getters are no
        // longer updated.
        _channelToAllProds = new Dictionary<int, List<TbProduct_Rep_Obj>>();
        for (int i = 0; i < _productsRepObjs.Count; i++)
        {
            TbProduct_Rep_Obj comIdProd = _productsRepObjs[i];
            if(!_channelToAllProds.ContainsKey(comIdProd.P_Channel))
            {
                _channelToAllProds.Add(comIdProd.P_Channel, new List<TbProduct_Rep_Obj>() { comIdProd });
            }
            else
            {
                _channelToAllProds[comIdProd.P_Channel].Add(comIdProd);
            }
        }
        RefreshAllChannel();

    }

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<int, List<TbProduct_Rep_Obj>> Get_channelToAllProds()
    {
        return _channelToAllProds;
    }

    /// <summary>
    /// Entries are only ever added under key 0 (from "player_trans" or the empty scene's default
    /// transform), so any other channel yields null.
    /// </summary>
    public TbTransInfo_InChannel DesignSet_Get_PlayerTransInfo(int channel)
    {
        return _playerStartPosDic == null || !_playerStartPosDic.ContainsKey(channel) ? null : _playerStartPosDic[channel];
    }

    /// <summary>
    /// The map is null after empty-scene initialization or after switching empty scenes, and then
    /// every lookup returns null.
    /// </summary>
    public string DicGetLocalId_Prods_To_LocalId(TbProduct_Rep_Obj repObj)
    {
        if (_dic_Prods_To_LocalId == null)
        {
            return null;
        }
        return !_dic_Prods_To_LocalId.ContainsKey(repObj) ? null : _dic_Prods_To_LocalId[repObj];
    }

    /// <summary>
    /// Set from "def_chal" in the empty_scene JSON; otherwise stays 0.
    /// </summary>
    public int P_DesignSet_DefaultChannel
    {
        get { return _designSet_DefaultChannel; }
    }

    public TbEmptyScene_Rep_Obj P_EmptySceneObj
    {
        get { return _emptySceneObj; }
    }

    /// <summary>
    /// The array follows the dictionary's key enumeration order and is not sorted.
    /// </summary>
    private void RefreshAllChannel()
    {
        _allChannels = new int[_channelToAllProds.Count];
        _channelToAllProds.Keys.CopyTo(_allChannels, 0);
    }

    /// <summary>
    /// Null until JSON parsing or Dic_ReConstruct_ChannelToProducts fills it; it is nulled again
    /// when the empty scene is replaced or on closing.
    /// </summary>
    public int[] AllChannels
    {
        get { return _allChannels; }
    }

    public string DesignWorkId
    {
        get { return _designWorkId; }
    }

    /// <summary>
    /// Reads the id from the live empty scene object, not the stored _emptySceneId.
    /// </summary>
    public string EmptySceneId
    {
        get { return _emptySceneObj.P_ID; }
    }

    /// <summary>
    /// Holds -12 after initialization or reset until a channel load starts, so the first request
    /// for any real channel passes the same-channel check.
    /// </summary>
    public int P_CurrentChannel
    {
        get { return _curLoadedChannel; }
    }

    /// <summary>
    /// Empty-scene initialization sets this at once; design-set initialization sets it only after
    /// the JSON has been parsed without error.
    /// </summary>
    public bool P_IsSceneDataReady
    {
        get { return _isSceneDataReady; }
    }

    public bool P_IsInit
    {
        get { return _isInit; }
    }

    /// <summary>
    /// Flat list of every product; saving, lookup by GameObject and removal all work from it.
    /// </summary>
    private List<TbProduct_Rep_Obj> _productsRepObjs;
    /// <summary>
    /// Recreated for each accepted channel-load request; its contents are passed out with the
    /// channel-finished event.
    /// </summary>
    private List<TbProduct_Rep_Obj> _failedToLoad_ChannelWide;
    /// <summary>
    /// Channel to products; each product sits under its own P_Channel and, in hall mode, is also
    /// copied under key 0.
    /// </summary>
    private Dictionary<int, List<TbProduct_Rep_Obj>> _channelToAllProds;
    /// <summary>
    /// Player start transforms keyed by channel.
    /// </summary>
    private Dictionary<int, TbTransInfo_InChannel> _playerStartPosDic;
    /// <summary>
    /// Maps each parsed product to its "local_id"; the entry is moved to the new product on
    /// replacement.
    /// </summary>
    private Dictionary<TbProduct_Rep_Obj, string> _dic_Prods_To_LocalId;
    /// <summary>
    /// Channel requested while another load was running; the running coroutine restarts itself with
    /// this value.
    /// </summary>
    private int _desiredChannel;
    private int _designSet_DefaultChannel;
    private TbEmptyScene_Rep_Obj _emptySceneObj;
    private int[] _allChannels;
    /// <summary>
    /// Products parsed at init that have not yet reported data-ready; null when no init tracking is
    /// active.
    /// </summary>
    private List<Tb_Rep_Base> _productsRepObjs_Wait4Ready_List;
    /// <summary>
    /// Tracked products whose data-ready callback arrived with Pb_IsDataReady false.
    /// </summary>
    private List<Tb_Rep_Base> _productsRepObjs_DataFailedToLoad_List;
    /// <summary>
    /// Caps how many products load at the same time; slots are taken in the load coroutine and
    /// freed in the completion handler.
    /// </summary>
    private TbProductRep_LoadJobPool _prodRep_LoadPool;
    private string _designWorkId;
    private string _emptySceneId;
    private int _curLoadedChannel;

    /// <summary>
    /// Read only when the pool is built during initialization, so changing it later does not resize
    /// the pool.
    /// </summary>
    public int MaxNumberOfLoad;
    private bool _isInit;
    /// <summary>
    /// 设计组里固定必须载入的产品【empty scene】的数据是否成功操作完和取得了
    /// </summary>
    private bool _isSceneDataReady;

    /// <summary>
    /// Passed to the empty scene object so it can load itself as soon as its data is ready.
    /// </summary>
    private bool _loadSceneOnceReady = false;
    private bool _isRegisterEvent = false;

    /// <summary>
    /// True only during design-set initialization, until every parsed product has reported
    /// data-ready.
    /// </summary>
    private bool _checkAllRepDataReady_AfterInit;

    /// <summary>
    /// Set to the opposite of the product check at init, so empty-scene initialization waits for
    /// the empty scene's data-ready callback.
    /// </summary>
    private bool _checkIsDataReady_AfterInit_EmptyScene;

    /// <summary>
    /// Chooses coroutine parsing over inline parsing of the server JSON.
    /// </summary>
    private bool _Prepare_SceneData_LoadAsync = false;
    /// <summary>
    /// Set when a different channel is requested mid-load; the load coroutine clears the pool,
    /// waits, and restarts with _desiredChannel.
    /// </summary>
    private bool _needStop_RepProd_CommandJobQuene;
    /// <summary>
    /// Set by clearing or switching the empty scene; the load coroutine stops without restarting.
    /// </summary>
    private bool _needStop_LoadProdInChannel;
    private bool _loadDataInProg = false;
    private bool _Load_AllProducts_InChannel_InProg = false;
    private bool _Prepare_SceneData_InProg = false;
    // 场景展示产品时，产品操作父类[holder]
    private Transform _productsParentHolder;
    /// <summary>
    /// Reentry guard for the clear-all coroutine.
    /// </summary>
    private bool DesignSet_Clear_AllData_InProg;
    /// <summary>
    /// Reentry guard for the empty-scene switch coroutine.
    /// </summary>
    private bool DesignSet_RemoveOld_RequestNew_EmptyScene_inProg;
    private List<TbProduct_Rep_Obj> _tmpLoadingProdsPool_ToBeRemoved_OnceLoaded;
    /// <summary>
    /// Automatic retries left for the empty scene's data; -1 until ResetDefaultReset_EmptyScene
    /// sets it to MaxReloadTry.
    /// </summary>
    private int _empScen_PrepDataFailed_RetryTimes = -1;
    /// <summary>
    /// Keeps at most one delayed retry pending.
    /// </summary>
    private bool _wait4RetryInProg = false;
    /// <summary>
    /// Makes the used-up-retries event fire only once per empty scene.
    /// </summary>
    private bool _usedUpDefaultRetry_EmptyScene = false;
    /// <summary>
    /// LUT URL kept until an empty scene finishes loading, used when no main camera existed when
    /// the server answered.
    /// </summary>
    private string currentCameraEffectUrl;

    /// <summary>
    /// Every event here is static, so subscribers hear from every instance and must check the
    /// instance passed as the first argument.
    /// </summary>
    public static event On_DesignSet_BasicData_Ready _on_DesignSet_BasicData_Ready;

    /// <summary>
    ///未成功获取设计组基础数据
    /// </summary>
    public static event On_DesignSet_Data_NotReady_Warning _on_DesignSet_Data_NotReady_Warning;

    public static event On_DesignSet_PrepareData_Failed _on_DesignSet_PrepareData_Failed;

    public static event On_DesignSet_AllDataReady_FromInit _on_DesignSet_AllDataReady_FromInit;

    public static event On_DesignSet_Command_Unload_AllProdReps_InChannel
        _on_DesignSet_Command_Unload_AllProdReps_InChannel;

    public static event On_DesignSet_Command_load_AllProdReps_InChannel
        _on_DesignSet_Command_load_AllProdReps_InChannel;

    public static event On_DesignSet_Load_AllProducts_InChannel_Finished
        _on_DesignSet_Load_AllProducts_InChannel_Finished;

    public static event On_DesignSet_Prepare_RepData_Updated _on_DesignSet_Prepare_RepData_Updated;

    public static event On_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry
        _on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry;

    public static event On_DesignSet_EmptyScene_DownloadFailed
        _on_DesignSet_EmptyScene_DownloadFailed;

    public static event On_DesignSet_StartClosing3DScene _on_DesignSet_StartClosing3DScene;
    /// <summary>
    /// Read only when a new empty scene object is created; changing it later does not affect the
    /// current one.
    /// </summary>
    public UnityEngine.SceneManagement.LoadSceneMode PreferedLoadSceneMode = LoadSceneMode.Additive;
    /// <summary>
    /// Number of completion callbacks expected for the current channel load; reset to 0 when the
    /// load finishes.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Completion callbacks counted so far for the current channel load.
    /// </summary>
    int progress = 0;


    /// <summary>
    /// Subscribes the handlers but leaves _isInit false, so one of the InitWith methods must be
    /// called before use.
    /// </summary>
    public TbDesignSet_SceneData_Obj()
    {
        _isInit = _isRegisterEvent = false;
        RegisterEvents();
    }

    /// <summary>
    /// Builds a bare empty scene right away; no server request is made.
    /// </summary>
    public TbDesignSet_SceneData_Obj(string emptySceneId,
        int maxAsyncLoadForProduct = 4, bool loadSceneOnceReady = false)
    {
        _isInit = _isRegisterEvent = false;
        InitWith_EmptyScene(emptySceneId, maxAsyncLoadForProduct, loadSceneOnceReady);
    }

    /// <summary>
    /// Starts the server request for the design set; data arrives later through
    /// onGet_DesignWork_3DSceneDataJson.
    /// </summary>
    public TbDesignSet_SceneData_Obj(string designWorkId, bool loadSceneOnceReady,
        int maxAsyncLoadForProduct = 4, bool softPrepareProdData = false)
    {
        _isInit = _isRegisterEvent = false;
        InitWith_DesignSetData(designWorkId, loadSceneOnceReady, maxAsyncLoadForProduct, softPrepareProdData);
    }
   
    /// <summary>
    /// While subscribed to static events the instance stays reachable through those delegates, so
    /// teardown should go through DesignSet_Clear_AllData or DoGeneralClosing rather than rely on
    /// this finalizer.
    /// </summary>
    ~TbDesignSet_SceneData_Obj()
    {
        DoGeneralClosing();
    }

    /// <summary>
    /// Does nothing if already initialized. It makes no request: scene data counts as ready at once
    /// and BasicData_Ready is raised synchronously, while AllDataReady_FromInit comes later, when
    /// the new empty scene reports data-ready.
    /// </summary>
    public void InitWith_EmptyScene(string emptySceneId,
        int maxAsyncLoadForProduct = 4, bool loadSceneOnceReady = false, Transform productsParent = null)
    {
        if (_isInit) return;
        RegisterEvents();
        _isSceneDataReady = _loadDataInProg = _needStop_RepProd_CommandJobQuene = _needStop_LoadProdInChannel 
            = _Load_AllProducts_InChannel_InProg = _Prepare_SceneData_InProg = false;
        _loadSceneOnceReady = loadSceneOnceReady;
        _checkAllRepDataReady_AfterInit = false;
        _checkIsDataReady_AfterInit_EmptyScene = !_checkAllRepDataReady_AfterInit;
        _allChannels = null;
        _designWorkId = null;
        _emptySceneId = emptySceneId;
        _designSet_DefaultChannel = 0;
        _curLoadedChannel = -12;

        MaxNumberOfLoad = maxAsyncLoadForProduct;
        // Pool capacity is fixed here from MaxNumberOfLoad.
        _prodRep_LoadPool = new TbProductRep_LoadJobPool(MaxNumberOfLoad);
        _channelToAllProds = new Dictionary<int, List<TbProduct_Rep_Obj>>();
        _productsRepObjs = new List<TbProduct_Rep_Obj>();
        _playerStartPosDic = new Dictionary<int, TbTransInfo_InChannel>();
        // Left null on this path, so local-id lookups return null and replacement skips the id
        // transfer.
        _dic_Prods_To_LocalId = null;
        _productsRepObjs_DataFailedToLoad_List = _productsRepObjs_Wait4Ready_List = null;
        _productsParentHolder = productsParent;
        // Retry counters are reset before the new scene object exists, so its failures get the
        // full retry count.
        ResetDefaultReset_EmptyScene();
         _emptySceneObj = new TbEmptyScene_Rep_Obj(_emptySceneId, loadSceneOnceReady, null, null,
                                          null,PreferedLoadSceneMode);

        _isInit = _isSceneDataReady = true;
        if (_on_DesignSet_BasicData_Ready != null)
        {
            _on_DesignSet_BasicData_Ready(this);
        }
    }

    /// <summary>
    /// Does nothing if already initialized. It sends the request with this instance as the caller
    /// token and sets _isInit right after; the response handler ignores answers meant for other
    /// instances. Scene data stays not ready until the JSON is parsed.
    /// </summary>
    public void InitWith_DesignSetData(string designWorkId,
        bool loadSceneOnceReady = false, int maxAsyncLoadForProduct = 4, bool softPrepareProdData = false
        , Transform productsParent = null)
    {
        if (_isInit) return;
        RegisterEvents();
        _Prepare_SceneData_InProg = _Load_AllProducts_InChannel_InProg
            = _needStop_LoadProdInChannel = _needStop_RepProd_CommandJobQuene = _loadDataInProg
                = _isSceneDataReady = false;
        _loadSceneOnceReady = loadSceneOnceReady;
        _checkAllRepDataReady_AfterInit = true;
        _checkIsDataReady_AfterInit_EmptyScene = !_checkAllRepDataReady_AfterInit;
        _allChannels = null;
        _designWorkId = designWorkId;
        _emptySceneId = null;
        _designSet_DefaultChannel = 0;
        _curLoadedChannel = -12;

        MaxNumberOfLoad = maxAsyncLoadForProduct;
        _Prepare_SceneData_LoadAsync = softPrepareProdData;
        _prodRep_LoadPool = new TbProductRep_LoadJobPool(MaxNumberOfLoad);
        _channelToAllProds = new Dictionary<int, List<TbProduct_Rep_Obj>>();
        _productsRepObjs = new List<TbProduct_Rep_Obj>();
        _playerStartPosDic = new Dictionary<int, TbTransInfo_InChannel>();
        // Created here because the JSON parser adds the local ids to it.
        _dic_Prods_To_LocalId = new Dictionary<TbProduct_Rep_Obj, string>();
        _productsRepObjs_DataFailedToLoad_List = _productsRepObjs_Wait4Ready_List = null;
        _productsParentHolder = productsParent;

        _loadDataInProg = true;

        Oblavel.TbServerBridge.Singleton.Tb_Get_DesignWork_3DScene_Data(_designWorkId, this);
        _isInit = true;
    }

    /// <summary>
    /// Raises StartClosing at once, then tears down in a coroutine; _isInit stays true until that
    /// coroutine finishes at least one frame later.
    /// </summary>
    public void DesignSet_Clear_AllData()
    {
        if (!_isInit) return;

        if (_on_DesignSet_StartClosing3DScene != null)
        {
            _on_DesignSet_StartClosing3DScene(this);
        }
        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.StartCoroutine(IDesignSet_Clear_AllData());
    }

    /// <summary>
    /// Sets the stop flag and waits one frame so a running channel-load coroutine can see it and
    /// exit before products are shut down. DoGeneralClosing then unsubscribes and nulls everything,
    /// and _isInit is cleared so an InitWith method can be called again.
    /// </summary>
    private IEnumerator IDesignSet_Clear_AllData()
    {
        if (DesignSet_Clear_AllData_InProg) yield break;
        DesignSet_Clear_AllData_InProg = true;

        Stop_LoadProdsInChannel();
        yield return null;

        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskTo_ShutDown_AllProducts();
        DesignSet_ShutDown_Current_EmptyScene();
        DoGeneralClosing();
        DesignSet_Clear_AllData_InProg = _isInit = false;
    }

    /// <summary>
    /// Swaps in a new empty scene while keeping the product list and channel map; the work runs in
    /// a coroutine on the TbAssetsManager singleton.
    /// </summary>
    public void DesignSet_RemoveOld_RequestNew_EmptyScene(string emptySceneId,
        bool loadSceneWhenDataReady = false)
    {
        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.StartCoroutine(
            IDesignSet_RemoveOld_RequestNew_EmptyScene(emptySceneId, loadSceneWhenDataReady));
    }

    /// <summary>
    /// Stops any channel load and waits a frame, asks the asset manager to stop or unload product
    /// loads, shuts down the old scene and resets the scene-related fields. _isInit and the
    /// init-tracking flags are left as they are.
    /// </summary>
    private IEnumerator IDesignSet_RemoveOld_RequestNew_EmptyScene(string emptySceneId,
        bool loadSceneWhenDataReady = false)
    {
        if (DesignSet_RemoveOld_RequestNew_EmptyScene_inProg) yield break;

        DesignSet_RemoveOld_RequestNew_EmptyScene_inProg = true;
        Stop_LoadProdsInChannel();
        yield return null;

        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToStop_AllProducts_LoadProcess_Or_Unload();
        DesignSet_ShutDown_Current_EmptyScene();
        // AllChannels becomes null while the channel map is kept;
        // Dic_ReConstruct_ChannelToProducts fills it again.
        _allChannels = null;
        _designWorkId = null;
        _emptySceneId = emptySceneId;
        _designSet_DefaultChannel = 0;
        _curLoadedChannel = -12;
        _playerStartPosDic = new Dictionary<int, TbTransInfo_InChannel>();
        _dic_Prods_To_LocalId = null;
        ResetDefaultReset_EmptyScene();
        _emptySceneObj = new TbEmptyScene_Rep_Obj(emptySceneId, loadSceneWhenDataReady, null, null,
            null, PreferedLoadSceneMode);

        DesignSet_RemoveOld_RequestNew_EmptyScene_inProg = false;
    }

    /// <summary>
    /// Swaps in an empty list and returns the old contents. The channel map and local-id map still
    /// hold the old products, and Dic_ReConstruct_ChannelToProducts does nothing while the new list
    /// is empty.
    /// </summary>
    public TbProduct_Rep_Obj[] DesignSet_CopyThenClear_CurrentProductsList()
    {
        if (_productsRepObjs == null)
        {
            return null;
        }
        TbProduct_Rep_Obj[] oldProdsArr = _productsRepObjs.ToArray();
        _productsRepObjs = new List<TbProduct_Rep_Obj>();
        return oldProdsArr;
    }

    /// <summary>
    /// Shuts the scene down and drops the reference; later calls that need the empty scene then
    /// return early.
    /// </summary>
    public void DesignSet_ShutDown_Current_EmptyScene()
    {
        if (_emptySceneObj == null)
        {
            return;
        }
        _emptySceneObj.ShutDown_Scene_Completely();
        _emptySceneObj = null;
    }

    /// <summary>
    /// Needs init, a scene object and ready data; when the data is not ready it raises the warning
    /// event instead. It always does a full load rather than download only.
    /// </summary>
    public void DesignSet_LoadCurrent_EmptyScene()
    {
        if (!_isInit) return;

        if (_emptySceneObj == null) return;
        if (!_isSceneDataReady)
        {
            if (_on_DesignSet_Data_NotReady_Warning != null)
            {
                _on_DesignSet_Data_NotReady_Warning(this);
            }
            return;
        }
        _emptySceneObj.Download_And_LoadAsset(false);
    }

    /// <summary>
    /// Returns true only when a new load coroutine was started. A request made during a running
    /// load stores the channel, flags the coroutine to restart with it, and returns false. Example:
    /// while channel 2 loads, a call for 5 sets _desiredChannel to 5; the coroutine clears its
    /// pool, waits MinWaitTimeBe4LoadNextChannel and calls back here with 5 and force set.
    /// </summary>
    public bool DesignSet_Load_AllProducts_InChannel(int channel, bool downloadOnly,
        bool forceToReloadInSameChannel = false)
    {
        if (!_isInit) return false;

        if (!_isSceneDataReady)
        {
            if (_on_DesignSet_Data_NotReady_Warning != null)
            {
                _on_DesignSet_Data_NotReady_Warning(this);
            }
            return false;
        }
        // While a restart is pending, later requests are refused before _desiredChannel changes,
        // so the first request made during a load is the one that wins.
        if (_needStop_RepProd_CommandJobQuene)
        {
            return false;
        }
        if (!_channelToAllProds.ContainsKey(channel))
        {
            return false;
        }
        // The same channel is refused unless forced; the restart path always forces.
        if (!forceToReloadInSameChannel && _curLoadedChannel == channel)
        {
            return false;
        }
        // Runs even when the request is then deferred to the running coroutine.
        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToStop_AllProducts_LoadProcess_Or_Unload();
        _tmpLoadingProdsPool_ToBeRemoved_OnceLoaded = new List<TbProduct_Rep_Obj>();
        _failedToLoad_ChannelWide = new List<TbProduct_Rep_Obj>();
        if (_Load_AllProducts_InChannel_InProg)
        {
            _desiredChannel = channel;
            Stop_RepProd_CommandJobQuene();
            return false;
        }
        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.StartCoroutine(ILoad_AllProducts_InChannel(channel, downloadOnly,forceToReloadInSameChannel));
        return true;
    }

    /// <summary>
    /// Adds the product to the flat list and to its channel list, but does not load it or give it a
    /// local id. A new channel key does not appear in AllChannels until
    /// Dic_ReConstruct_ChannelToProducts runs. Scale is always Vector3.one.
    /// </summary>
    public TbProduct_Rep_Obj DesignSet_AddNewProduct_ToCurrentScene(string productId, int spaceName, int channel,
        Vector3 worldPos, Vector3 worldRot, bool loadGameObjectWhenDataReady = false,
        Transform parent = null)
    {
        TbProduct_Rep_Obj repObj =
            new TbProduct_Rep_Obj(productId, spaceName, channel, loadGameObjectWhenDataReady,
                null, TbUtils.GetTransInfo(worldPos, worldRot, Vector3.one), parent);
        _productsRepObjs.Add(repObj);
        if (_channelToAllProds.ContainsKey(channel))
        {
            _channelToAllProds[channel].Add(repObj);
        }
        else
        {
            _channelToAllProds.Add(channel, new List<TbProduct_Rep_Obj>() {repObj});
        }
        return repObj;
    }

    /// <summary>
    /// Same as the overload above, but builds the product from an existing asset-bundle data
    /// object.
    /// </summary>
    public TbProduct_Rep_Obj DesignSet_AddNewProduct_ToCurrentScene(TbAssetBundle_Data_Obj abDataObj, int spaceName, int channel,
       Vector3 worldPos, Vector3 worldRot, bool loadGameObjectWhenDataReady = false,
       Transform parent = null)
    {
        TbProduct_Rep_Obj repObj =
            new TbProduct_Rep_Obj(abDataObj, spaceName, channel, loadGameObjectWhenDataReady,
                null, TbUtils.GetTransInfo(worldPos, worldRot, Vector3.one), parent);
        _productsRepObjs.Add(repObj);
        if (_channelToAllProds.ContainsKey(channel))
        {
            _channelToAllProds[channel].Add(repObj);
        }
        else
        {
            _channelToAllProds.Add(channel, new List<TbProduct_Rep_Obj>() { repObj });
        }
        return repObj;
    }

    /// <summary>
    /// Linear search that only matches a product whose loaded main GameObject is exactly
    /// gameObjRoot, so passing a child object returns null.
    /// </summary>
    public TbProduct_Rep_Obj DesignSet_TryGet_ProductRepObj(GameObject gameObjRoot)
    {
        if (!_isInit || gameObjRoot == null)
        {
            return null;
        }
        TbProduct_Rep_Obj prod = null;
        for (int i = 0; i < _productsRepObjs.Count; i++)
        {
            if(!_productsRepObjs[i].Pb_IsMainGameObjectLoaded)continue;
            if(_productsRepObjs[i].P_MainAssetObject != gameObjRoot)continue;
            prod = _productsRepObjs[i];
            break;
        }
        return prod;
    }

    /// <summary>
    /// False when not initialized or when repObj is null; otherwise reports whether the object has
    /// dependent objects.
    /// </summary>
    public bool DesignSet_If_RepObj_HasChangable_MaterialOrTexture(Tb_Rep_Base repObj)
    {
        if (!_isInit || repObj == null)
        {
            return false;
        }
        return repObj.Pb_HasDependObjs;
    }

    /// <summary>
    /// Null when not initialized or when repObj is null.
    /// </summary>
    public TbAssetBundle_Depend_Targets_Group[] DesignSet_TryGet_DepTargetsGrp(Tb_Rep_Base repObj)
    {
        if (!_isInit || repObj == null)
        {
            return null;
        }
        return repObj.AllDependTargetsGroups;
    }

    /// <summary>
    /// CombineUtil is told first, before any check. After that, removal needs ready data and a
    /// product that is in the flat list; it is taken out of its own channel list and then every
    /// channel list, shut down, and dropped from the flat list. Its local-id entry is kept.
    /// </summary>
    public bool DesignSet_Remove_ProductRepObj(TbProduct_Rep_Obj prodRepObj)
    {
		TSingleton<CombineUtil>.Me.RemoveProduct(prodRepObj);
        if (prodRepObj == null)
        {
            return false;
        }
        if (!_isInit || !_isSceneDataReady)
        {
            return false;
        }
        if (!_productsRepObjs.Contains(prodRepObj))
        {
            return false;
        }
        if (_channelToAllProds.ContainsKey(prodRepObj.P_Channel))
        {
            if (_channelToAllProds[prodRepObj.P_Channel].Contains(prodRepObj))
            {
                _channelToAllProds[prodRepObj.P_Channel].Remove(prodRepObj);
            }
        }
        // Also clears copies under other keys, such as the hall-mode channel 0 list.
        foreach (List<TbProduct_Rep_Obj> inChannel in _channelToAllProds.Values) inChannel.Remove(prodRepObj);
        prodRepObj.ShutDown_RepObj_Completely();
        _productsRepObjs.Remove(prodRepObj);
        return true;
    }

    /// <summary>
    /// Always removes the first item; a failed removal stops the loop, since that item would
    /// otherwise stay at index 0 forever.
    /// </summary>
    public void DesignSet_Remove_All_ProductRepObj()
    {
        while (_productsRepObjs.Count != 0)
        {
            if (!DesignSet_Remove_ProductRepObj(_productsRepObjs[0]))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Works on a copy because removal edits the list. It removes every product whose channel
    /// equals UtilParam's current channel; when that channel is 0, 1, 14 or 17, products in any of
    /// those four channels are removed too. Example: current 14 removes products in 1 and 17 but
    /// keeps one in 3.
    /// </summary>
    public void DesignSet_Remove_GameObject_ProductRepObj()
    {
        if ( _productsRepObjs.Count != 0)
        {
            List<TbProduct_Rep_Obj> tmplist = new List<TbProduct_Rep_Obj>();
            tmplist.AddRange(_productsRepObjs);
            foreach (TbProduct_Rep_Obj b in tmplist)
            {
                if (TSingleton<UtilParam>.Me.channel == b.P_Channel)
                {
                    DesignSet_Remove_ProductRepObj(b);
                }
                else if (TSingleton<UtilParam>.Me.channel == 14 || TSingleton<UtilParam>.Me.channel == 17
                     || TSingleton<UtilParam>.Me.channel == 1 || TSingleton<UtilParam>.Me.channel == 0)
                {
                    if (b.P_Channel == 0 || b.P_Channel == 14 || b.P_Channel == 17 || b.P_Channel == 1)
                    {

                        DesignSet_Remove_ProductRepObj(b);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 根据channel 移除productRepobj
    /// </summary>
    /// <param name="channel"></param>
    public void DesignSet_Remove_InChannel_ProductRepObj(int channel)
    {
        if ( _productsRepObjs.Count != 0)
        {
            List<TbProduct_Rep_Obj> tmplist = new List<TbProduct_Rep_Obj>();
            tmplist.AddRange(_productsRepObjs);
            foreach (TbProduct_Rep_Obj productTmp in tmplist)
            {
                if (productTmp.P_Channel == channel || _channelToAllProds.ContainsKey(channel) && _channelToAllProds[channel].Contains(productTmp))
                {
                    DesignSet_Remove_ProductRepObj(productTmp);
                }
            }
        }
    }

    /// <summary>
    /// The new product joins the old product's channel list when that key exists, even if its own
    /// P_Channel differs; otherwise it goes under its own channel. In the flat list the old one is
    /// removed and the new one appended at the end. Copies under other keys are not touched. The
    /// old product is shut down unless both arguments are the same object.
    /// </summary>
    public bool DesignSet_Replace_Product(TbProduct_Rep_Obj oldProd, TbProduct_Rep_Obj newProd)
    {
        if (oldProd == null || newProd == null)
        {
            return false;
        }
        if (!_isInit || !_isSceneDataReady)
        {
            return false;
        }
        if (_channelToAllProds.ContainsKey(oldProd.P_Channel))
        {
            if (_channelToAllProds[oldProd.P_Channel].Contains(oldProd))
            {
                _channelToAllProds[oldProd.P_Channel].Remove(oldProd);
            }
            _channelToAllProds[oldProd.P_Channel].Add(newProd);
        }
        else if (_channelToAllProds.ContainsKey(newProd.P_Channel))
        {
            _channelToAllProds[newProd.P_Channel].Add(newProd);
        }
        else
        {
            _channelToAllProds.Add(newProd.P_Channel,
                new List<TbProduct_Rep_Obj>() {newProd});
        }
        if (_productsRepObjs.Contains(oldProd))
        {
            _productsRepObjs.Remove(oldProd);
        }
        _productsRepObjs.Add(newProd);

        if (_dic_Prods_To_LocalId != null && _dic_Prods_To_LocalId.ContainsKey(oldProd))
        {
            string oldLocalId = _dic_Prods_To_LocalId[oldProd];
            _dic_Prods_To_LocalId.Remove(oldProd);
            _dic_Prods_To_LocalId.Add(newProd, oldLocalId);
        }

        if (oldProd != newProd)
        {
            oldProd.ShutDown_RepObj_Completely();
        }
        return true;
    }

    /// <summary>
    /// Returns null unless initialized, data ready and the empty scene loaded. The name is the
    /// argument, then P_DesignSet_Name, then the built-in name. The JSON has design_set_name,
    /// work_id, player_trans, empty_scene (id, transform, used bundles with current tiling) and
    /// included_prod, matching the keys the parser reads back.
    /// </summary>
    public JSONClass DesignSet_Push_SavedDataJson(string designSetNewName = null)
    {
        if (!_isInit || !_isSceneDataReady || _emptySceneObj == null || !_emptySceneObj.Pb_IsSceneLoaded)
        {
            return null;
        }
        JSONClass allSceneDataJson = new JSONClass();
        string typed_Name = P_DesignSet_Name;
        if (!string.IsNullOrEmpty(designSetNewName))
        {
            typed_Name = designSetNewName;
        }
        if (string.IsNullOrEmpty(typed_Name))
        {
            typed_Name = TbAmConstantData.DesignSet_BuildIn_DesignName();
        }
        allSceneDataJson.Add("design_set_name", new JSONData(typed_Name));
        try
        {
            // The id comes from the global UtilParam, not _designWorkId; if reading it throws, the
            // error is logged and work_id is left out.
            allSceneDataJson.Add("work_id", new JSONData(TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId));
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        /****player trans[for start position]****/
        JSONNode playerTransData = new JSONNode();
        // Only the channel-0 start position is saved; without one an empty node is written.
        if (_playerStartPosDic != null && _playerStartPosDic.Count > 0 && _playerStartPosDic.ContainsKey(0))
        {
            playerTransData = TbAmConstantData.GetTransInfoNode(
                _playerStartPosDic[0]);
        }
        allSceneDataJson.Add("player_trans", playerTransData);

        /****empty scene data****/
        _emptySceneObj.TransInfo_RenewFrom_MainGameObj();
        JSONClass sceneStaticJson = new JSONClass();
        sceneStaticJson.Add("AB_name", new JSONData(string.Empty));
        sceneStaticJson.Add("AB_id", new JSONData(_emptySceneObj.P_ID));
        sceneStaticJson.Add("AB_trans",
            TbAmConstantData.GetTransInfoNode(_emptySceneObj.P_MainAssetObject.transform));

        /****depend bundle targets 下的used bundle id****/
        JSONArray usedBundleArr = new JSONArray(); //-> empty scene
        Dictionary<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> targetBundleDic =
            _emptySceneObj.GetCurrentUsedPairingBundleData();
        
        if (targetBundleDic != null && targetBundleDic.Count > 0)
        {
            foreach (KeyValuePair<TbAssetBundle_Depend_Target, TbAssetBundle_Data_Obj> usedBundle in targetBundleDic)
            {
                // Creates UV info when missing so that tiling and offset can be written into it.
                if (usedBundle.Key.P_MattUvInfo == null)
                {
                    usedBundle.Key.Set_MattUvInfo(new TbMattUvPosSizeInfo());
                }
                Transform eaTargetTrans = _emptySceneObj.DicGet_EachTarget_to_Transform(usedBundle.Key);
                if (eaTargetTrans != null)
                {
                    MeshRenderer mrn = eaTargetTrans.GetComponent<MeshRenderer>();
                    if (mrn != null)
                    {
                        // Tiling and offset are read from the shared material's
                        // MattChangableSlotName slot; a target without a transform or MeshRenderer
                        // keeps whatever UV values it had.
                        Vector2 ts = mrn.sharedMaterial.GetTextureScale(TbAmConstantData.MattChangableSlotName);
                        usedBundle.Key.P_MattUvInfo.TileX = ts.x;
                        usedBundle.Key.P_MattUvInfo.TileY = ts.y;
                        Vector2 tof = mrn.sharedMaterial.GetTextureOffset(TbAmConstantData.MattChangableSlotName);
                        usedBundle.Key.P_MattUvInfo.OffsetX = tof.x;
                        usedBundle.Key.P_MattUvInfo.OffsetY = tof.y;
                    }
                }
                JSONClass usedBundleItemJson = new JSONClass();
                JSONArray depTargetArr = new JSONArray();
                // Each used-bundle item wraps its single target in a one-element array.
                depTargetArr.Add(TbAmConstantData.GetDependTargetNode(usedBundle.Key, true));
                usedBundleItemJson.Add("Dep_Target", depTargetArr);
                usedBundleItemJson.Add("Dep_Bundle_Id", new JSONData(usedBundle.Value.P_ID));
                usedBundleItemJson.Add("Dep_Bundle_Name", new JSONData(string.Empty));
                usedBundleArr.Add(usedBundleItemJson);
            }
        }
        sceneStaticJson.Add("used_bunds", usedBundleArr);
        allSceneDataJson.Add("empty_scene", sceneStaticJson);


        /****include products 	below****/
        JSONArray includeProdArr = new JSONArray();
        if (_productsRepObjs != null && _productsRepObjs.Count > 0)
        {
            for (int i = 0; i < _productsRepObjs.Count; i++)
            {
                // Refreshes each product's transform from its GameObject first, so moved products
                // are saved where they stand now.
                _productsRepObjs[i].TransInfo_RenewFrom_MainGameObj();
                includeProdArr.Add(TbAmConstantData.GetProductSaveNode(_productsRepObjs[i]));
            }
        }
        allSceneDataJson.Add("included_prod", includeProdArr);

        return allSceneDataJson;
    }

    /// <summary>
    /// 掩藏当前场景 产品
    /// </summary>
    public void DesignSet_HideAllProducts_IfPossible(bool isVisible)
    {
        if (_productsRepObjs == null || _productsRepObjs.Count < 1 )
        {
            return;
        }
        for (int i = 0; i < _productsRepObjs.Count; i++)
        {
            if (_productsRepObjs[i].P_MainAssetObject == null)
            {
                continue;
            }
            if (_productsRepObjs[i].P_MainAssetObject.activeSelf == isVisible)
            {
                continue;
            }
            _productsRepObjs[i].P_MainAssetObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Guarded so the static events are never subscribed twice. The load-completed handler is not
    /// added here; each channel-load coroutine adds it.
    /// </summary>
    private void RegisterEvents()
    {
        if (_isRegisterEvent)
        {
            return;
        }
        TbServerBridge._onGet_DesignWork_3DScene_Data_Json += onGet_DesignWork_3DSceneDataJson;
        Tb_Rep_Base._on_Rep_Obj_DataReady += onRepObjDataReady;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += OnTbProductRep_Obj_PrepareData_Failed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo +=
            onTbEmptySceneRepObjUpdateDefPlayerTransInfo;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_PrepareData_Failed +=
            onTbEmptySceneRepObjPrepareDataFailed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Download_Failed +=
            onTbEmptySceneRepObjDownloadFailed;

        _isRegisterEvent = true;
    }

    /// <summary>
    /// Counts a failed data preparation as a finished load, so progress can still reach count and
    /// the channel-finished event fires. The event is static and not filtered, so any product's
    /// failure counts.
    /// </summary>
    private void OnTbProductRep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichproductobj)
    {
        OnTbProductRepObjLoadAssetCompleted(whichproductobj, false, false);
    }

    /// <summary>
    /// Also removes the load-completed handler added by the load coroutines; removing a handler
    /// that is not subscribed does nothing in C#.
    /// </summary>
    private void Un_RegisterEvents()
    {
        if (!_isRegisterEvent)
        {
            return;
        }
        TbServerBridge._onGet_DesignWork_3DScene_Data_Json -= onGet_DesignWork_3DSceneDataJson;
        Tb_Rep_Base._on_Rep_Obj_DataReady -= onRepObjDataReady;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed -= OnTbProductRep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Update_DefPlayerTransInfo -=
            onTbEmptySceneRepObjUpdateDefPlayerTransInfo;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_PrepareData_Failed -=
            onTbEmptySceneRepObjPrepareDataFailed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Download_Failed -=
            onTbEmptySceneRepObjDownloadFailed;
        _isRegisterEvent = false;
    }

    /// <summary>
    /// Raises the channel-finished event with the current channel and failure list.
    /// </summary>
    private void RemoveLoadingObj_OnceItsDone(TbProduct_Rep_Obj obj)
    {
        if (_on_DesignSet_Load_AllProducts_InChannel_Finished != null)
        {
            _on_DesignSet_Load_AllProducts_InChannel_Finished(this, _curLoadedChannel,
                _failedToLoad_ChannelWide.ToArray());
        }
    }

    /// <summary>
    /// Sets the restart flag only while a load coroutine runs and no restart is already pending.
    /// </summary>
    private void Stop_RepProd_CommandJobQuene()
    {
        if (!_isInit) return;

        if (!_Load_AllProducts_InChannel_InProg)
        {
            return;
        }
        if (_needStop_RepProd_CommandJobQuene)
        {
            return;
        }
        _needStop_RepProd_CommandJobQuene = true;
    }

    /// <summary>
    /// Sets the stop flag only while a load coroutine runs; the coroutine clears it when it exits.
    /// </summary>
    private void Stop_LoadProdsInChannel()
    {
        if (!_isInit) return;
        if (!_Load_AllProducts_InChannel_InProg)
        {
            return;
        }
        if (_needStop_LoadProdInChannel)
        {
            return;
        }
        _needStop_LoadProdInChannel = true;
    }

    /// <summary>
    /// Turns the server JSON into the scene model. In async mode it starts a coroutine on the
    /// TbServerBridge singleton and returns; otherwise it parses inline under try/catch and raises
    /// PrepareData_Failed on any error. The hall-mode step at the end runs after either branch.
    /// </summary>
    private void Prepare_DesignSet_SceneData(JSONNode designSetResult, bool loadSceneOnceReady = false,
        bool loadAsync = false)
    {
        if (_Prepare_SceneData_InProg)
        {
            return;
        }
        if (loadAsync)
        {
            Oblavel.TbServerBridge.Singleton.StartCoroutine(
                IPrepare_DesignSet_SceneData(designSetResult, loadSceneOnceReady));
        }
        else
        {
            _Prepare_SceneData_InProg = true;
            try
            {
                P_DesignSet_Name = designSetResult["design_set_name"].Value;
				P_DesignSet_Id =  designSetResult["designer_id"].Value;

                /****player trans[for start position]****/
                JSONNode playerTransArr = designSetResult["player_trans"];
                if (playerTransArr != null)
                {
                    // The player start from the JSON is always stored under channel 0, replacing
                    // any earlier entry.
                    int channel = 0; 
                    TbTransInfoNode transNode = TbAmConstantData.GetTbTransInfo(playerTransArr);
                    if (_playerStartPosDic.ContainsKey(channel))
                    {
                        _playerStartPosDic.Remove(channel);
                    }
                    _playerStartPosDic.Add(channel, new TbTransInfo_InChannel(transNode, channel));
                }

								/****empty scene data****/
	            JSONNode sceneStaticArr = designSetResult["empty_scene"];
	            string sceneId = sceneStaticArr["AB_id"].Value;
	            JSONNode defChannelNode = sceneStaticArr["def_chal"];
	            if (defChannelNode != null)
	            {
	                _designSet_DefaultChannel = defChannelNode.AsInt;
	            }

	            string[] bundIds = null;
	            JSONNode bundIdArrNode = sceneStaticArr["default_bunds_id"];
	            if (bundIdArrNode != null && bundIdArrNode.Count > 0)
	            {
	                bundIds = new string[bundIdArrNode.Count];
	                for (int i = 0; i < bundIds.Length; i++)
	                {
	                    bundIds[i] = bundIdArrNode[i].Value;
	                }
	            }
	            TbEmptyScene_UseBund_Depend_Obj[] usedBundDepObjs = TbUtils.Get_UseBund_DepObj(sceneStaticArr["used_bunds"]);
	            string[] sceneTransInfoStrArr = TbUtils.Get_TransformInfo_StringArray(sceneStaticArr["AB_trans"]);
	            // Resets the retry counters before the new scene object is created, so its
	            // failures get the full retry count.
	            ResetDefaultReset_EmptyScene();
	            _emptySceneObj = new TbEmptyScene_Rep_Obj(sceneId, loadSceneOnceReady, usedBundDepObjs, bundIds,
	                sceneTransInfoStrArr,PreferedLoadSceneMode);

	            /****include products 	below****/
	            JSONNode incProdsArrNode = designSetResult["included_prod"];
	            if (incProdsArrNode != null && incProdsArrNode.Count > 0)
	            {
	                //only at init when all data parsing[prepare], seperate load
	                _productsRepObjs_Wait4Ready_List = new List<Tb_Rep_Base>();
	                _productsRepObjs_DataFailedToLoad_List = new List<Tb_Rep_Base>();
	                int i = 0;
	                while (i < incProdsArrNode.Count)
	                {
	                    string abId = incProdsArrNode[i]["AB_id"].Value;
						int catid = incProdsArrNode[i]["cat_id"].AsInt;
						int spacName = incProdsArrNode[i]["space_name"].AsInt;
						int channel = incProdsArrNode[i]["channel"].AsInt;

	                    string[] usedBund = null;
	                    JSONNode tmpUsedBundArrNode = incProdsArrNode[i]["used_bunds_id"];
	                    if (tmpUsedBundArrNode != null && tmpUsedBundArrNode.Count > 0)
	                    {
	                        usedBund = new string[tmpUsedBundArrNode.Count];
	                        int j = 0;
	                        while (j < usedBund.Length)
	                        {
	                            usedBund[j] = tmpUsedBundArrNode[j].Value;
	                            ++j;
	                        }
	                    }
	                    string[] eaProdTransInfo = TbUtils.Get_TransformInfo_StringArray(incProdsArrNode[i]["AB_trans"]);

	                    TbProduct_Rep_Obj newProd =
	                        new TbProduct_Rep_Obj(abId, spacName, channel, false, usedBund, eaProdTransInfo, _productsParentHolder);
						newProd.P_LayoutType = catid;
						newProd.P_ColorID = incProdsArrNode[i]["Color_id"].Value;
						newProd.P_MaterialID = incProdsArrNode[i]["Material_id"].Value;
                        if (_channelToAllProds.ContainsKey(channel))
                        {
                            _channelToAllProds[channel].Add(newProd);
                        }
                        else
                        {
                            List<TbProduct_Rep_Obj> tmpNewProdList = new List<TbProduct_Rep_Obj>() {newProd};
                            _channelToAllProds.Add(channel, tmpNewProdList);
                        }
                        _productsRepObjs.Add(newProd);
                        _productsRepObjs_Wait4Ready_List.Add(newProd);
                        string localId = incProdsArrNode[i]["local_id"].Value;
                        if (localId != null)
                        {
                            _dic_Prods_To_LocalId.Add(newProd, localId);
                        }
                        ++i;
                    }
                }
                // AllChannels is filled before the hall-mode step below, so a key 0 added there is
                // not in it.
                _allChannels = new int[_channelToAllProds.Count];
                _channelToAllProds.Keys.CopyTo(_allChannels, 0);
            }
            catch (Exception e)
            {
                // Products added before the error stay in the lists, but the data is marked not
                // ready, so product operations refuse to run.
                Debug.LogWarning("Design Set Scene Data Parsing Data Error:" + e.Message);
                _isSceneDataReady = false;
                _Prepare_SceneData_InProg = false;
                if (_on_DesignSet_PrepareData_Failed != null)
                {
                    _on_DesignSet_PrepareData_Failed(this);
                }
                return;
            }
            _isSceneDataReady = true;
            if (_on_DesignSet_BasicData_Ready != null)
            {
                _on_DesignSet_BasicData_Ready(this);
            }
            _Prepare_SceneData_InProg = false;
        }
        //添加大厅公用
	    if(TSingleton<UtilParam>.Me.isHall && _channelToAllProds.Keys.Count > 0)
	    {
		    if (!_channelToAllProds.ContainsKey(0))
			    _channelToAllProds.Add(0, new List<TbProduct_Rep_Obj>());
		    foreach (int channel in _channelToAllProds.Keys)
		    {
			    if(channel == 0)
				    continue;
			    foreach (TbProduct_Rep_Obj hallProd in _channelToAllProds[channel])
			    {
				    if (!_channelToAllProds[0].Contains(hallProd))
					    _channelToAllProds[0].Add(hallProd);
			    }
		    }
	    }
    }


    /// <summary>
    /// Same parsing as the inline path, but it waits one frame after each product so large sets
    /// spread across frames. Scene data is marked not ready for the whole parse, and
    /// BasicData_Ready is raised only at the end.
    /// </summary>
    private IEnumerator IPrepare_DesignSet_SceneData(JSONNode designSetResult,
        bool loadSceneOnceReady = false)
    {
        if (_Prepare_SceneData_InProg)
        {
            yield break;
        }
        _Prepare_SceneData_InProg = true;
        // While this is false in async mode, CheckAllRepDataReady_AfterInit ignores data-ready
        // callbacks.
        _isSceneDataReady = false;

        P_DesignSet_Name = designSetResult["design_set_name"].Value;
		P_DesignSet_Id =  designSetResult["designer_id"].Value;

        /****player trans[for start position]****/
        JSONNode playerTransArr = designSetResult["player_trans"];
        if (playerTransArr != null)
        {
            int channel = 0;
            TbTransInfoNode transNode = TbAmConstantData.GetTbTransInfo(playerTransArr);
            if (_playerStartPosDic.ContainsKey(channel))
            {
                _playerStartPosDic.Remove(channel);
            }
            _playerStartPosDic.Add(channel, new TbTransInfo_InChannel(transNode, channel));
        }

        /****empty scene data****/
        JSONNode sceneStaticArr = designSetResult["empty_scene"];
        string sceneId = sceneStaticArr["AB_id"].Value;
        JSONNode defChannelNode = sceneStaticArr["def_chal"];
        if (defChannelNode != null)
        {
            _designSet_DefaultChannel = defChannelNode.AsInt;
        }

        string[] bundIds = null;
        JSONNode bundIdArrNode = sceneStaticArr["default_bunds_id"];
        if (bundIdArrNode != null && bundIdArrNode.Count > 0)
        {
            bundIds = new string[bundIdArrNode.Count];
            for (int k = 0; k < bundIds.Length; k++)
            {
                bundIds[k] = bundIdArrNode[k].Value;
            }
        }
        TbEmptyScene_UseBund_Depend_Obj[] usedBundDepObjs = TbUtils.Get_UseBund_DepObj(sceneStaticArr["used_bunds"]);
        string[] sceneTransInfoStrArr = TbUtils.Get_TransformInfo_StringArray(sceneStaticArr["AB_trans"]);
        ResetDefaultReset_EmptyScene();
        _emptySceneObj = new TbEmptyScene_Rep_Obj(sceneId, loadSceneOnceReady, usedBundDepObjs, bundIds,
            sceneTransInfoStrArr, PreferedLoadSceneMode);

        /****include products 	below****/
        JSONNode incProdsArrNode = designSetResult["included_prod"];
        if (incProdsArrNode != null && incProdsArrNode.Count > 0)
        {
            //only at init when all data parsing[prepare], seperate load
            _productsRepObjs_Wait4Ready_List = new List<Tb_Rep_Base>();
            _productsRepObjs_DataFailedToLoad_List = new List<Tb_Rep_Base>();
            int i = 0;
            while (i < incProdsArrNode.Count)
            {
                string abId = incProdsArrNode[i]["AB_id"].Value;
                int catid = incProdsArrNode[i]["cat_id"].AsInt;
                int spacName = incProdsArrNode[i]["space_name"].AsInt;
                int channel = incProdsArrNode[i]["channel"].AsInt;
                string[] usedBund = null;
                JSONNode tmpUsedBundArrNode = incProdsArrNode[i]["used_bunds_id"];
                if (tmpUsedBundArrNode != null && tmpUsedBundArrNode.Count > 0)
                {
                    usedBund = new string[tmpUsedBundArrNode.Count];
                    int j = 0;
                    while (j < usedBund.Length)
                    {
                        usedBund[j] = tmpUsedBundArrNode[j].Value;
                        ++j;
                    }
                }
                string[] eaProdTransInfo = TbUtils.Get_TransformInfo_StringArray(incProdsArrNode[i]["AB_trans"]);
                TbProduct_Rep_Obj newProd =
                    new TbProduct_Rep_Obj(abId, spacName, channel, false, usedBund, eaProdTransInfo, _productsParentHolder);
                newProd.P_LayoutType = catid;
				Debug.LogError("laile```222`");
                newProd.P_ColorID = incProdsArrNode[i]["Color_id"].Value;
                newProd.P_MaterialID = incProdsArrNode[i]["Material_id"].Value;
                if (_channelToAllProds.ContainsKey(channel))
                {
                    _channelToAllProds[channel].Add(newProd);
                }
                else
                {
                    List<TbProduct_Rep_Obj> tmpNewProdList = new List<TbProduct_Rep_Obj>() {newProd};
                    _channelToAllProds.Add(channel, tmpNewProdList);
                }
                _productsRepObjs.Add(newProd);
                _productsRepObjs_Wait4Ready_List.Add(newProd);
                string localId = incProdsArrNode[i]["local_id"].Value;
                if (localId != null)
                {
                    _dic_Prods_To_LocalId.Add(newProd, localId);
                }
                // One product per frame.
                yield return null;
                ++i;
            }
        }
        _allChannels = new int[_channelToAllProds.Count];
        _channelToAllProds.Keys.CopyTo(_allChannels, 0);
        _isSceneDataReady = true;
        _Prepare_SceneData_InProg = false;
        if (_on_DesignSet_BasicData_Ready != null)
        {
            _on_DesignSet_BasicData_Ready(this);
        }
    }

    /// <summary>
    /// Refuses to run twice at once. It clears the pool, subscribes the completion handler exactly
    /// once (remove then add), and sets count to the channel list's size after toFixedChanel may
    /// extend it. Each product either fails at once when it has no asset data, or waits for a pool
    /// slot before its load starts. The stop flags are checked before and during each wait.
    /// </summary>
    private IEnumerator ILoad_AllProducts_InChannel(int channel, bool downloadOnly,
        bool forceToReloadInSameChannel = false)
    {
        WWWHelp.Instance.ReSet();
        if (_Load_AllProducts_InChannel_InProg) yield break;
        _Load_AllProducts_InChannel_InProg = true;
        List<TbProduct_Rep_Obj> tmpProdList = null;
        _prodRep_LoadPool.ProdLoadJob_ClearPool();
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed += OnTbProductRepObjLoadAssetCompleted;
        _curLoadedChannel = channel;
        // This is the map's own list, so whatever toFixedChanel adds stays in the stored channel-0
        // list for later loads and channel removals.
        tmpProdList = _channelToAllProds[_curLoadedChannel];
        progress = 0;
		count = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToGet_ProductCounts_InChannl(channel);

        toFixedChanel(ref tmpProdList, _curLoadedChannel);

        // The list size decides. Example: the manager reports 8, the extended list holds 10, so
        // count becomes 10 and the finished event fires on the tenth completion.
        if (count != tmpProdList.Count)
        {
            count = tmpProdList.Count;
        }
        int i = 0;
        while (i < tmpProdList.Count)
        {
            // A product without asset data waits a frame, raises global event 200 with its id, and
            // counts as a failed completion so progress stays in step.
            if (tmpProdList[i].P_ABData == null)
            {
                yield return null;
                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型P_ID:{0}没有数据信息", tmpProdList[i].P_ID));
                }
                OnTbProductRepObjLoadAssetCompleted(tmpProdList[i], false, false);
            }
            else
            {
                // Restart path: clear the pool, wait the minimum gap, clear the flags, then
                // request _desiredChannel with force so the same-channel check cannot refuse it.
                if (_needStop_RepProd_CommandJobQuene)
                {
                    if (_prodRep_LoadPool != null)
                    {
                        _prodRep_LoadPool.ProdLoadJob_ClearPool();
                    }
                    yield return new WaitForSeconds(TbAmConstantData.MinWaitTimeBe4LoadNextChannel);

                    _needStop_RepProd_CommandJobQuene = false;
                    _Load_AllProducts_InChannel_InProg = false;
                    DesignSet_Load_AllProducts_InChannel(_desiredChannel, downloadOnly, true);
                    yield break;
                }
                // Stop path: clear the pool and flags and end without loading anything else.
                if (_needStop_LoadProdInChannel)
                {
                    if (_prodRep_LoadPool != null)
                    {
                        _prodRep_LoadPool.ProdLoadJob_ClearPool();
                    }
                    _needStop_LoadProdInChannel = false;
                    _Load_AllProducts_InChannel_InProg = false;
                    yield break;
                }
                bool canAddToPool = false;
                // Polls once a frame until the pool accepts the product; the stop flags are
                // checked again inside because this wait can last many frames.
                while (!canAddToPool)
                {
                    if (_needStop_RepProd_CommandJobQuene)
                    {
                        if (_prodRep_LoadPool != null)
                        {
                            _prodRep_LoadPool.ProdLoadJob_ClearPool();
                        }
                        yield return new WaitForSeconds(TbAmConstantData.MinWaitTimeBe4LoadNextChannel);

                        _needStop_RepProd_CommandJobQuene = false;
                        _Load_AllProducts_InChannel_InProg = false;
                        DesignSet_Load_AllProducts_InChannel(_desiredChannel, downloadOnly, true);
                        yield break;
                    }
                    if (_needStop_LoadProdInChannel)
                    {
                        if (_prodRep_LoadPool != null)
                        {
                            _prodRep_LoadPool.ProdLoadJob_ClearPool();
                        }
                        _needStop_LoadProdInChannel = false;
                        _Load_AllProducts_InChannel_InProg = false;
                        yield break;
                    }
                    if (_prodRep_LoadPool != null)
                    {
                        canAddToPool = _prodRep_LoadPool.ProdLoadJob_Add_ToPool(tmpProdList[i]);
                    }
                    yield return null;
                }
                if (i < tmpProdList.Count && tmpProdList[i] != null)
                {
                    tmpProdList[i].Download_And_LoadAsset(downloadOnly);
                }
                yield return null;
            }
            ++i;
        }
        // Runs only when every product in the list has been dispatched; the stop and restart paths
        // skip it.
        Resources.UnloadUnusedAssets();
        _Load_AllProducts_InChannel_InProg = false;
    }
    /// <summary>
    /// Starts every product's load one frame apart, with no pool limit and no stop-flag checks;
    /// count is set the same way as in the pooled version.
    /// </summary>
    private IEnumerator ILoad_AllProducts_InChannelWindows(int channel, bool downloadOnly,
        bool forceToReloadInSameChannel = false)
    {
        WWWHelp.Instance.ReSet();
        if (_Load_AllProducts_InChannel_InProg) yield break;
        _Load_AllProducts_InChannel_InProg = true;
        List<TbProduct_Rep_Obj> tmpProdList = null;
        _prodRep_LoadPool.ProdLoadJob_ClearPool();
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed += OnTbProductRepObjLoadAssetCompleted;
        _curLoadedChannel = channel;
        tmpProdList = _channelToAllProds[_curLoadedChannel];
        progress = 0;
		count = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToGet_ProductCounts_InChannl(channel);
        toFixedChanel(ref tmpProdList, _curLoadedChannel);
        if (count != tmpProdList.Count)
        {
            count = tmpProdList.Count;
        }
        int i = 0;
        while (i < tmpProdList.Count)
        {
            tmpProdList[i].Download_And_LoadAsset(downloadOnly);
            yield return null;
            ++i;
        }
        Resources.UnloadUnusedAssets();
        _Load_AllProducts_InChannel_InProg = false;
    }

    /// <summary>
    /// Only for channel 0. It casts a ray 2.5 units down from the main camera onto the Floor layer.
    /// When the floor's tag is not "Untagged", the tag is turned into a space name stored in
    /// UtilParam and parsed, ignoring case, into a channel tag. For three of those tags, that
    /// channel's products, or channel 1's when that channel has no entry, are added to the list
    /// without duplicates. Enum.Parse throws when no tag name matches.
    /// </summary>
    private void toFixedChanel(ref List<TbProduct_Rep_Obj> tmpProdList, int curLoadedChannel)
    {
        if (curLoadedChannel == 0)
        {
            Ray ray = new Ray(Util.MainCameraObj.transform.position, Vector3.down);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 2.5f, 1 << LayerMask.NameToLayer("Floor")))
            {
                if ("Untagged" != hitInfo.collider.gameObject.tag)
                {
                    TSingleton<UtilParam>.Me.spaceName = UtilToolFunction.tag_to_channel(hitInfo.collider.gameObject.tag);
                    BaseTag.spaceNameTag spaceName = (BaseTag.spaceNameTag)TSingleton<UtilParam>.Me.spaceName;
                    BaseTag.channelTag outChann =
                        (BaseTag.channelTag)Enum.Parse(typeof(BaseTag.channelTag), spaceName.ToString(), true);

                    if (outChann == BaseTag.channelTag.入户花园 || outChann == BaseTag.channelTag.玄关 ||
                        outChann == BaseTag.channelTag.餐厅)
                    {
                        if (_channelToAllProds.ContainsKey((int)outChann))
                        {
                            var sofaList = _channelToAllProds[(int)outChann];
                            for (int i = 0; i < sofaList.Count; i++)
                            {
                                if(sofaList[i] != null && !tmpProdList.Contains(sofaList[i]))
                                    tmpProdList.Add( sofaList[i]);
                            }
                        }
                        else if (_channelToAllProds.ContainsKey(1))
                        {
                            var livingHallprods = _channelToAllProds[1];
                            if (livingHallprods != null)
                            {
                                for (int i = 0; i < livingHallprods.Count; i++)
                                {
                                    if(livingHallprods[i] != null && !tmpProdList.Contains(livingHallprods[i]))
                                    tmpProdList.Add( livingHallprods[i]);
                                }
                            }

                        }
                    }
                }

            }
        }
    }

    #region     ALL_EVENTS_RELEATED_part

    /// <summary>
    /// Counts down the init wait list. Each tracked product is removed, marked failed if not ready,
    /// and reported with the number left; when none are left, AllDataReady_FromInit gets the
    /// failures or null. Example: a ok, b not ready, c ok gives updates of 2, 1, 0, then [b]. With
    /// no included products the list is null and this never raises the event.
    /// </summary>
    private void CheckAllRepDataReady_AfterInit(Tb_Rep_Base whichRepObj)
    {
        if (_Prepare_SceneData_LoadAsync && !_isSceneDataReady)
        {
            return;
        }
        if (!_checkAllRepDataReady_AfterInit)
        {
            return;
        }
        if (_productsRepObjs_Wait4Ready_List == null || _productsRepObjs_Wait4Ready_List.Count < 1)
        {
            return;
        }
        if (!_productsRepObjs_Wait4Ready_List.Contains(whichRepObj))
        {
            return;
        }
        if (!whichRepObj.Pb_IsDataReady)
        {
            _productsRepObjs_DataFailedToLoad_List.Add(whichRepObj);
        }
        _productsRepObjs_Wait4Ready_List.Remove(whichRepObj);
        int leftProds = _productsRepObjs_Wait4Ready_List.Count;
        if (_on_DesignSet_Prepare_RepData_Updated != null)
        {
            // The wait list only ever receives products, which this cast relies on.
            _on_DesignSet_Prepare_RepData_Updated(this, (TbProduct_Rep_Obj) whichRepObj, leftProds);
        }
        if (_productsRepObjs_Wait4Ready_List.Count > 0)
        {
            return;
        }
        _productsRepObjs_Wait4Ready_List.Clear();
        _productsRepObjs_Wait4Ready_List = null;

        Tb_Rep_Base[] badDataArr = null;
        if (_productsRepObjs_DataFailedToLoad_List != null && _productsRepObjs_DataFailedToLoad_List.Count > 0)
        {
            badDataArr = _productsRepObjs_DataFailedToLoad_List.ToArray();
        }
        _checkAllRepDataReady_AfterInit = false;
        if (_on_DesignSet_AllDataReady_FromInit != null)
        {
            _on_DesignSet_AllDataReady_FromInit(this, badDataArr);
        }
    }

    /// <summary>
    /// Reacts only to this instance's current empty scene, and only once, because the flag is
    /// cleared before the event is raised.
    /// </summary>
    private void CheckIsDataReady_EmptyScene_AfterInit(Tb_Rep_Base whichRepObj)
    {
        if (whichRepObj != _emptySceneObj)
        {
            return;
        }
        if (!_checkIsDataReady_AfterInit_EmptyScene)
        {
            return;
        }
        _checkIsDataReady_AfterInit_EmptyScene = false;
        if (_on_DesignSet_AllDataReady_FromInit != null)
        {
            _on_DesignSet_AllDataReady_FromInit(this, null);
        }
    }

    /// <summary>
    /// Waits one frame, then raises AllDataReady_FromInit with no failure list.
    /// </summary>
    private IEnumerator DelayGetDefPlayerTransInfo_ForEmptyScene()
    {
        yield return null;
        if (_on_DesignSet_AllDataReady_FromInit != null)
        {
            _on_DesignSet_AllDataReady_FromInit(this, null);
        }
    }

    #endregion

    /// <summary>
    /// Unsubscribes the handlers, clears and nulls every collection, releases each product's main
    /// GameObject through the channel map, clears the pool and closes the empty scene. It does not
    /// reset _isInit; IDesignSet_Clear_AllData does that afterwards.
    /// </summary>
    public void DoGeneralClosing()
    {
        Un_RegisterEvents();
        if (_productsRepObjs_Wait4Ready_List != null)
        {
            _productsRepObjs_Wait4Ready_List.Clear();
            _productsRepObjs_Wait4Ready_List = null;
        }
        if (_productsRepObjs_DataFailedToLoad_List != null)
        {
            _productsRepObjs_DataFailedToLoad_List.Clear();
            _productsRepObjs_DataFailedToLoad_List = null;
        }
        if (_playerStartPosDic != null)
        {
            _playerStartPosDic.Clear();
            _playerStartPosDic = null;
        }
        if (_dic_Prods_To_LocalId != null)
        {
            _dic_Prods_To_LocalId.Clear();
            _dic_Prods_To_LocalId = null;
        }
        if (_productsRepObjs != null)
        {
            _productsRepObjs.Clear();
            _productsRepObjs = null;
        }
        if (_failedToLoad_ChannelWide != null)
        {
            _failedToLoad_ChannelWide.Clear();
            _failedToLoad_ChannelWide = null;
        }
        if (_channelToAllProds != null)
        {
            // A product listed under several channels, as in hall mode, is released once for each
            // listing.
            foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> channel2repsDic in _channelToAllProds)
            {
                foreach (TbProduct_Rep_Obj eaProdRepObj in channel2repsDic.Value)
                {
                    if (eaProdRepObj != null)
                    {
                        eaProdRepObj.Release_MainGameObject();
                    }
                }
            }
            _channelToAllProds.Clear();
            _channelToAllProds = null;
        }
        _allChannels = null;
        if (_prodRep_LoadPool != null)
        {
            _prodRep_LoadPool.ProdLoadJob_ClearPool();
        }
        _prodRep_LoadPool = null;
        _isSceneDataReady = false;

        if (_emptySceneObj != null)
        {
            _emptySceneObj.DoGeneralClosing();
            _emptySceneObj = null;
        }
    }

    #region EVENT_HANDLE_part

    /// <summary>
    /// Answers to other callers are ignored. On success the JSON is parsed with the stored options;
    /// otherwise PrepareData_Failed is raised. In both cases the LUT is applied to the main camera
    /// now, or deferred until an empty scene finishes loading when there is no main camera yet.
    /// </summary>
    private void onGet_DesignWork_3DSceneDataJson(RequestState reqState, TbAbsoluteData.ErrType err, string msg,
        string resultString, object callFromWhich, String cameraEffectUrl = "")
    {
        if (callFromWhich != this) return;

        _loadDataInProg = false;
        if (reqState == RequestState.Success && err == TbAbsoluteData.ErrType.None)
        {
            Prepare_DesignSet_SceneData(SimpleJSON.JSONNode.Parse(resultString),
                _loadSceneOnceReady, _Prepare_SceneData_LoadAsync);
        }
        else
        {
            if (_on_DesignSet_PrepareData_Failed != null)
            {
                _on_DesignSet_PrepareData_Failed(this);
            }
        }
        // 请求设计集场景数据时加载lut效果
        if(Camera.main)  
            Camera.main.GetComponent<AmplifyColorEffect> ().LoadLutTexture (cameraEffectUrl);
        else 
            loadCameraEffect(cameraEffectUrl);
    }

    /// <summary>
    /// Each call adds another subscription; the handler removes itself once it applies the LUT.
    /// </summary>
    private void loadCameraEffect(String cameraEffectURL){
        currentCameraEffectUrl = cameraEffectURL;
        // 因为这里是异步的所以要保证执行完后才会load scene的时候调用lut效果
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed +=OnloadCameraEffctStart;
    }

    /// <summary>
    /// When there is still no main camera, it stays subscribed and tries again on the next
    /// empty-scene load. It reacts to any instance's empty scene, not only this one.
    /// </summary>
    private void OnloadCameraEffctStart(TbEmptyScene_Rep_Obj whichemptyscene, bool wasdownloadonly, bool isloaded)
    {
        if (Camera.main == null)
        {
            return;
        }
        Camera.main.GetComponent<AmplifyColorEffect>().LoadLutTexture(this.currentCameraEffectUrl);
        this.currentCameraEffectUrl = String.Empty;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= OnloadCameraEffctStart;
    }

    /// <summary>
    /// Sends data-ready callbacks to whichever init tracking is active: product counting for
    /// design-set init, or the empty-scene check for empty-scene init.
    /// </summary>
    private void onRepObjDataReady(Tb_Rep_Base whichRepObj)
    {
        if (!_isInit) return;
        Debug.Log("_isSceneDataReady:"+_isSceneDataReady);
        if (_checkAllRepDataReady_AfterInit)
        {
            CheckAllRepDataReady_AfterInit(whichRepObj);
        }
        else if (_checkIsDataReady_AfterInit_EmptyScene)
        {
            CheckIsDataReady_EmptyScene_AfterInit(whichRepObj);
        }
    }

    /// <summary>
    /// Frees the product's pool slot and counts it. When progress reaches count, both are reset to
    /// 0, the finished event reports the channel and its failures, and the handler unsubscribes
    /// until the next load. Example: with count 3 the first two completions do nothing and the
    /// third fires the event. While count is 0, completions only raise progress.
    /// </summary>
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly,
        bool isLoaded)
    {
        if (!_isInit) return;
        if (_prodRep_LoadPool != null)
        {
            _prodRep_LoadPool.ProdLoadJob_Remove_FromPool(whichProductObj);
        }
        progress++;
				if(progress != 0 && count!= 0)
				{
				if (progress >= count)
				{
					progress = 0;
					count = 0;
	            if (_on_DesignSet_Load_AllProducts_InChannel_Finished != null)
	            {
		            if(_failedToLoad_ChannelWide == null)
			            _failedToLoad_ChannelWide = new List<TbProduct_Rep_Obj>();
	                _on_DesignSet_Load_AllProducts_InChannel_Finished(this, _curLoadedChannel,
	                    _failedToLoad_ChannelWide.ToArray());
	            }
						TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAssetBundle_Completed -= OnTbProductRepObjLoadAssetCompleted;
				}
				}
    }

    /// <summary>
    /// Ignores other instances' scenes. The scene's default player transform replaces the channel-0
    /// entry, overriding the JSON value when it arrives later.
    /// </summary>
    private void onTbEmptySceneRepObjUpdateDefPlayerTransInfo(TbEmptyScene_Rep_Obj whichEmptyScene)
    {
        if (_emptySceneObj != whichEmptyScene)
        {
            return;
        }
        if (_playerStartPosDic.ContainsKey(0)) _playerStartPosDic.Remove(0);
        _playerStartPosDic.Add(0, new TbTransInfo_InChannel(whichEmptyScene.P_DefPlayerTransInfo, 0));
    }

    /// <summary>
    /// Restores the full retry budget; it is called whenever a new empty scene object is about to
    /// be created.
    /// </summary>
    private void ResetDefaultReset_EmptyScene()
    {
        _empScen_PrepDataFailed_RetryTimes = TbAmConstantData.MaxReloadTry;
        _usedUpDefaultRetry_EmptyScene = false;
        _wait4RetryInProg = false;
    }

    /// <summary>
    /// While retries remain and none is pending, it schedules a delayed reload. Once retries reach
    /// zero it raises the used-up event a single time and ignores later failures until the counters
    /// are reset.
    /// </summary>
    private void onTbEmptySceneRepObjPrepareDataFailed(TbEmptyScene_Rep_Obj whichEmptyScene)
    {
        if (!_isInit) return;

        if (_emptySceneObj == null)
        {
            return;
        }
        if (whichEmptyScene != _emptySceneObj)
        {
            return;
        }
        if (_empScen_PrepDataFailed_RetryTimes < 1)
        {
            if (_usedUpDefaultRetry_EmptyScene)
            {
                return;
            }
            _usedUpDefaultRetry_EmptyScene = true;
            if (_on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry != null)
            {
                _on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry(this, whichEmptyScene);
            }
            return;
        }
        if (_wait4RetryInProg)
        {
            return;
        }
        SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.StartCoroutine(DelayRetryGetEmptySceneData());
    }

    /// <summary>
    /// The wait grows with each attempt: MaxReloadTry minus the retries left after the decrement.
    /// If MaxReloadTry were 3, the waits would be 1, 2 and 3 seconds, and the fourth failure would
    /// raise the used-up event.
    /// </summary>
    private IEnumerator DelayRetryGetEmptySceneData()
    {
        if (_wait4RetryInProg)
        {
            yield break;
        }
        _wait4RetryInProg = true;
        _empScen_PrepDataFailed_RetryTimes--;
        yield return new WaitForSeconds(TbAmConstantData.MaxReloadTry - _empScen_PrepDataFailed_RetryTimes);
        _emptySceneObj.Reload_RepData();
        _wait4RetryInProg = false;
    }

    /// <summary>
    /// Passes download failures of this instance's current empty scene on, together with the failed
    /// request object.
    /// </summary>
    private void onTbEmptySceneRepObjDownloadFailed(TbEmptyScene_Rep_Obj whichEmptyScene,
        TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly, WWW2 www)
    {
        if (!_isInit) return;
        if (_emptySceneObj == null)
        {
            return;
        }
        if (whichEmptyScene != _emptySceneObj)
        {
            return;
        }

        if (_on_DesignSet_EmptyScene_DownloadFailed != null)
        {
            _on_DesignSet_EmptyScene_DownloadFailed(this, whichEmptyScene, www);
        }
    }

    #endregion
}
