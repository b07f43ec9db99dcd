/*
 * Shows loading animations, a download progress panel and error tips while a 3D scene, its design
 * data and its products load, and then prepares the loaded scene. LoadingPanel subscribes to
 * static repository events. Their preload, progress, completion and failure callbacks maintain
 * m_downloading, count and sum. UpdateProgress, run on a 0.02 s timer, turns these into a bar
 * value and fires on_complete_callback at 100%. After the empty scene loads, colliders, markers
 * and the player are set up and the channel's products are requested; a completion global event
 * then schedules AttachedOrAttachInWhichChannel to snap products onto surfaces. Channel switches
 * must pass the throttle in LoadWhichChannel before _LoadWhichChannel runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using com.welvilin;
using Oblavel;
using Oblavel.HomeBarNative;
using UnityEngine.SceneManagement;
using System;
using Oblavel.AssetBundleManager;
using mattatz;
using UnityEngine.EventSystems;
using Effect;

/// <summary>
/// Describes one product to add through AskToAdd_NewProduct. productId, spaceName, channel, pos and
/// rot go to TbAssetsManager.AskToAdd_NewProduct, and LayoutType is copied to the created
/// repository object. layout_info is a reference type, as its null checks show. It is linked to the
/// new product only when it is set and the scene's IntelligenceLayout reports
/// analysis_exist_layout. Because it is a reference, those changes reach the shared marker data
/// even though the struct itself is copied.
/// </summary>
public struct Add_NewProduct_Struct
{
    public string productId;
    public int spaceName;
    public uint channel;
    public Vector3 pos;
    public Vector3 rot;
    public int LayoutType;
    public OneKeyLayoutSaveData layout_info;
}

/// <summary>
/// The visible flag inherited from PanelBase is shared by the loading-image view and the download
/// panels as their common shown state.
/// </summary>
public class LoadingPanel : PanelBase
{
    /// <summary>
    /// Interval in seconds between frames of the loading-image animation driven by ChangeSprite.
    /// </summary>
    private const float _timeDamp = 0.08f;
    private const float timeoutUpdate = 1f;
    /// <summary>
    /// Length of one polling round in ReWaitDownLoadProductData. The same value, 20, is also used
    /// as the scale of the player plane and as the ray length in AfterCompleteChannelCallback.
    /// </summary>
    private const float timeoutAll = 20f;
    /// <summary>
    /// Number of extra polling rounds ReWaitDownLoadProductData may start after the first round
    /// runs out. It is reset to 1 whenever a scene or channel load starts, which gives two rounds
    /// in total before the error tip appears.
    /// </summary>
    private int timeoutCount = 1;
    /// <summary>
    /// Children of the LoadingImg node, one per animation frame. ChangeSprite indexes them modulo
    /// 12, so at least twelve children are needed.
    /// </summary>
    private List<GameObject> imgs;
    /// <summary>
    /// Guards showLoadingImgs against starting a second animation timer. It is cleared when the
    /// loading images or the download panel close, and when on_complete_callback fires.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// Single live instance, set in Awake and cleared in OnDestroy. Other classes and several
    /// handlers here reach the panel through it.
    /// </summary>
    public static LoadingPanel Me = null;
    private GameObject downloadProgress;
    public Text detail;
    public Text percent;
    public Image percentImg;

    /// <summary>
    /// Per-channel flags recording which channel's product load _LoadWhichChannel has already
    /// requested. The map is cleared on every scene load and channel switch.
    /// </summary>
    private Dictionary<int, bool> load_res_states_dict = new Dictionary<int, bool>();
    private List<string> m_pid_err = new List<string>();
    /// <summary>
    /// Count of products and materials still tracked as downloading.
    /// </summary>
    public int LoadingNum { get { return m_downloading.Count; } }
    public delegate void OnCompleteLoadProductsCallback();
    /// <summary>
    /// Invoked by UpdateProgress once progress reaches 1. The handlers subscribed in this class
    /// unsubscribe themselves and close the panel, which also stops the progress timer.
    /// </summary>
    public event OnCompleteLoadProductsCallback on_complete_callback;

    public delegate void OnLoadChannel(LoadingPanel loadingPanelObj,byte channelId);
    /// <summary>
    /// Raised at the end of _LoadWhichChannel with the requested channel id, after the current
    /// channel has already been switched.
    /// </summary>
    public event OnLoadChannel on_load_channel;

    /// <summary>
    /// Tracks downloading items and their progress from 0 to 1. Keys are a product P_ID, or "mat_"
    /// plus a material or texture P_ID. An entry is added on preload, updated on progress only if
    /// it already exists, and removed on completion or failure. UpdateProgress sums the values as
    /// partial progress.
    /// </summary>
    private Dictionary<string, float> m_downloading = new Dictionary<string, float>();
    
    /// <summary>
    /// Set when the design set reports that all its data is ready. ReWaitDownLoadProductData checks
    /// it before asking again for the channel's products.
    /// </summary>
    private bool readyData = false;
    /// <summary>
    /// Remaining polls in the current ReWaitDownLoadProductData round, decremented once per call.
    /// </summary>
    private float timeout = 0;
    /// <summary>
    /// Last load failure, set by the failure handlers. RebuildResource switches on it to choose how
    /// to retry.
    /// </summary>
    private ResourceLoadErrorMsg resError = ResourceLoadErrorMsg.unKnow;

    /// <summary>
    /// True while DelayReloadData is waiting, so further prepare-data failures do not start a
    /// second retry coroutine.
    /// </summary>
    private bool isStartedReload = false;

    /// <summary>
    /// Set once RegistScene3DEvent has subscribed. It keeps the same handlers from being added
    /// twice to the static events, which would make each of them run twice.
    /// </summary>
    private bool isDownLoadRegestEvent = false;

    /// <summary>
    /// True from the moment a channel's products are requested until the design set reports that
    /// they have all loaded.
    /// </summary>
    public bool DownloadAndLoad_Products_InChannel=false;

    /// <summary>
    /// count is the number of items expected in the current load and sum is how many have finished;
    /// UpdateProgress divides sum by count. timeout_count is reset to 0 whenever the bar moves.
    /// </summary>
    private int count=0, sum=0, timeout_count=0;
    private int imgIndex = 0;
    private GameObject download;
    /// <summary>
    /// Progress from 0 to 1 fed by the LoadingShowIntelliProgress event. UpdateProgress displays it
    /// when count is 0.
    /// </summary>
    private float loadingProgress;
    /// <summary>
    /// newPosition, newCanvasGroup and setXY hold the current position, the current alpha and the
    /// target corner of the shrinking-panel animation. A zero setXY makes the animator compute the
    /// target again.
    /// </summary>
    private Vector3 newPosition;
    private float newCanvasGroup;
    private Vector3 setXY;

    /// <summary>
    /// Invisible trigger plane placed under the player by NewPlaneForPlayer and destroyed by
    /// UnRegistScene3DEvent.
    /// </summary>
    private GameObject newPlane;

    [HideInInspector]
    public string currentSceneID;

    /// <summary>
    /// Products still waiting to be requested by LoadAdd_NewProduct; null when no batch add is
    /// running.
    /// </summary>
    private List<Add_NewProduct_Struct> need_to_load_new_product_list = null;

    /// <summary>
    /// Products already requested by LoadAdd_NewProduct whose main object has not loaded yet.
    /// LoadAdd_NewProduct stops issuing requests once it reaches four.
    /// </summary>
    private int running_count = 0;
    /// <summary>
    /// Copied from the scene's IntelligenceLayout when a batch add starts. When true, each added
    /// product is linked to its layout marker.
    /// </summary>
    private bool analysis_exist_layout = false;
    /// <summary>
    /// True while the download panel is shown for products. ShowNewProductDownLoadPanel does
    /// nothing while it is set.
    /// </summary>
    private bool NewProductStates=false;

    /// <summary>
    /// Screen resolution and orientation captured in Awake, with 0 meaning portrait and 1 any other
    /// orientation. Reset and the scene-load handler use them to choose width and height after an
    /// orientation change.
    /// </summary>
    private Resolution beforeResolution;
    private int beforeDir=0;

    /// <summary>
    /// readyLoadChannelID and lastTimeLoad record the channel id and real time of the last accepted
    /// LoadWhichChannel request. The same id, or any request within 2 seconds of lastTimeLoad, is
    /// refused.
    /// </summary>
    private byte readyLoadChannelID;//重复ID标识
    private float lastTimeLoad = 0f;//最近一次加载时间

    /// <summary>
    /// Caches the animation frames and progress widgets by child path, and creates the global event
    /// hub if needed before registering the tip handler. It also records the starting resolution
    /// and orientation for later width and height swaps.
    /// </summary>
    public override void Awake()
    {
        Me = this;
        visible = true;
        GameObject loadingRoot = CoreUtility.findGameObject(this.gameObject, "LoadingImg");
        imgs = CoreUtility.GetAllChildren(loadingRoot);
        downloadProgress = CoreUtility.findGameObject(this.gameObject, "Download/DownloadProgress");
        percent = CoreUtility.findGameObject(this.gameObject, "Download/DownloadProgress/Value").GetComponent<Text>();
        detail = CoreUtility.findGameObject(this.gameObject, "Download/DownloadProgress/Detail").GetComponent<Text>();
        percentImg = CoreUtility.findGameObject(this.gameObject, "Download/DownloadProgress/ProgressBar1_bg").GetComponent<Image>();
        download = CoreUtility.findGameObject(this.gameObject, "Download");
        if (null == UtilGlobalEvent.Me)
            UtilGlobalEvent.CreateSingleton();
        UtilGlobalEvent.Me.RegisterEvent((uint)GloablEvent.Message_Tip, TipMessage);

        beforeResolution = Screen.currentResolution;
        if (Screen.orientation == ScreenOrientation.Portrait)
            beforeDir = 0;
        else
            beforeDir = 1;
    }


    public override void OnEnable()
    {
        base.OnEnable();

    }

    /// <summary>
    /// Hides the error tip, the download panel and the loading images so that none of them is still
    /// showing when the panel is enabled again.
    /// </summary>
    public override void OnDisable()
    {
        this.CloseResourceError();
        this.CloseDownLoadPanel();
        this.CloseLoadingImgs();
        base.OnDisable();
    }

    /// <summary>
    /// Subscribes this panel to the static repository events and to the global event hub for a
    /// scene session. Because the events are static, the subscriptions outlive any single load and
    /// keep this instance referenced until UnRegistScene3DEvent removes them.
    /// </summary>
    private void RegistScene3DEvent()
    {
        if (!isDownLoadRegestEvent)
        {
            isDownLoadRegestEvent = true;

            TbDesignSet_SceneData_Obj._on_DesignSet_BasicData_Ready += TbDesignSet_SceneData_Obj__on_DesignSet_BasicData_Ready;

            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed += this.On_TbEmptyScene_Rep_Obj_LoadScene_Completed;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_DataNotReady_Warning += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_DataNotReady_Warning;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_PrepareData_Failed += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_PrepareData_Failed;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Download_Failed += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_Download_Failed;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed += this.onTbEmptySceneRepObjSceneBundleDownloadProgressChanged;

            TbDesignSet_SceneData_Obj._on_DesignSet_AllDataReady_FromInit += this.OnDesignSetAllDataReadyFromInit;
            TbDesignSet_SceneData_Obj._on_DesignSet_PrepareData_Failed += TbDesignSet_SceneData_Obj__on_DesignSet_PrepareData_Failed;

            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += this.OnTbProductRepObjLoadAssetCompleted;
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_DownloadProgress_Changed += this.OnTbProductRepObjDownloadProgressChanged;

            TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += this.onDesignSetLoadAllProductsInChannelFinished;

            TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry += TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry;
            TbDesignSet_SceneData_Obj._on_DesignSet_EmptyScene_DownloadFailed += TbDesignSet_SceneData_Obj__on_DesignSet_EmptyScene_DownloadFailed;
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded += TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded;

            if (UtilGlobalEvent.Me != null)
            {
                UtilGlobalEvent.Me.RegisterEvent((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity, OnCompleteLoadEmptySceneOrAllEntity);
                UtilGlobalEvent.Me.RegisterEvent((uint)(GloablEvent.ShowIntelliProgress), StartShowIntelliProgress);
                UtilGlobalEvent.Me.RegisterEvent((uint)(GloablEvent.EndShowIntelliProgress), EndShowIntelliProgress);
                UtilGlobalEvent.Me.RegisterEvent((uint)(GloablEvent.LoadingShowIntelliProgress), LoadingShowIntelliProgress);
            }

            UtilGlobalEvent.Me.RegisterEvent((uint)GloablEvent.Camera_Change, onCameraChange);

            TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad += On_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoadEvent;
            TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed += On_TbMat_Or_Tex_Rep_Obj_DownloadProgress_ChangedEvent;
            TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_Download_Failed += On_TbMat_Or_Tex_Rep_Obj_Download_FailedEvent;
            TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed += On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;
        }
    }

    /// <summary>
    /// Material and texture entries carry a "mat_" prefix so they cannot collide with product ids
    /// in m_downloading. Completion and failure both remove the entry, which lowers LoadingNum.
    /// </summary>
    private void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, bool wasdownloadonly, bool isloaded)
    {
        if (m_downloading.ContainsKey("mat_" + whichobj.P_ID))
        {
            m_downloading.Remove("mat_" + whichobj.P_ID);
        }
    }

    private void On_TbMat_Or_Tex_Rep_Obj_Download_FailedEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, TbAssetBundle_Data_Obj whichassetdataobj, bool wasdownloadonly)
    {
        if (m_downloading.ContainsKey("mat_" + whichobj.P_ID))
        {
            m_downloading.Remove("mat_" + whichobj.P_ID);
        }
    }

    /// <summary>
    /// Only entries added by the preload handler are updated, so progress for items that were never
    /// announced is ignored.
    /// </summary>
    private void On_TbMat_Or_Tex_Rep_Obj_DownloadProgress_ChangedEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, string downloadingwhat, float prog0to1)
    {
        if (m_downloading.ContainsKey("mat_" + whichobj.P_ID))
        {
            m_downloading["mat_" + whichobj.P_ID] = prog0to1;
        }
    }

    /// <summary>
    /// Registers the item at 0 progress. A repeated preload for the same id keeps the existing
    /// value.
    /// </summary>
    private void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoadEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, bool wasdownloadonly)
    {
        if (!m_downloading.ContainsKey("mat_" + whichobj.P_ID))
        {
            m_downloading.Add("mat_" + whichobj.P_ID, 0);
        }
    }

    /// <summary>
    /// Resets the counters so that UpdateProgress, started by showDownloadModelPanel, sees count 0
    /// and displays loadingProgress.
    /// </summary>
    void StartShowIntelliProgress(System.Object obj)
    {
        loadingProgress = 0;
        Debug.LogErrorFormat("start show ui");
        count = 0;
        sum = 0;
        timeout_count = 0;
        m_downloading.Clear();
        showDownloadModelPanel(true);
    }

    void EndShowIntelliProgress(System.Object obj)
    {
        // Ends the externally driven progress: tracking stops and the panel closes.
        loadingProgress = 0;
        Debug.LogErrorFormat("end show ui");
        Clear3DUpdateData();
        CloseDownLoadPanel();
    }

    /// <summary>
    /// The payload must be a boxed float from 0 to 1; the unboxing cast throws for any other type.
    /// </summary>
    void LoadingShowIntelliProgress(System.Object obj)
    {
        Debug.LogErrorFormat("show ui progress:{0}", (float)obj);
        loadingProgress = (float)obj;
    }

    /// <summary>
    /// The payload must be a boxed bool. Entering VR (true) restores the captured resolution
    /// through Reset.
    /// </summary>
    private void onCameraChange(System.Object arg)
    {
        bool vr = (bool)arg;
        if (vr)
        {
            Reset();
        }
    }

    /// <summary>
    /// Shows the EffectMessageTip panel with the payload as its text. A payload that is not a
    /// string leaves the text null.
    /// </summary>
    public void TipMessage(System.Object obj)
    {
        UIManagerController.Me.ShowPanel(TypeOfPanel.EffectMessageTip.ToString());
        GameObject go = CoreUtility.findGameObject(UIManagerController.Me.gameObject, "UI/EffectMessageTip");
        Text text = CoreUtility.findGameObject(go, "Text").GetComponent<Text>();
        text.text = obj as string;
    }

    /// <summary>
    /// Uses up one pre-data retry and waits longer each time. The delay is P_MaxRetryPreData minus
    /// the retries left, so with a maximum of 3 the waits are 1, 2 and 3 seconds. After the wait,
    /// every product repository object whose data is not ready is asked to reload, and timeoutCount
    /// goes back to 1.
    /// </summary>
    IEnumerator DelayReloadData()
    {
        isStartedReload = true;
        UIManagerController.Me.RetryTimes_PreData--;
        yield return new WaitForSeconds(UIManagerController.P_MaxRetryPreData - UIManagerController.Me.RetryTimes_PreData);
        TbAssetsManager.Singleton.Ask_AllProducts_RepObj_ReloadData_IfDataNotReady();

        timeoutCount = 1;

        isStartedReload = false;
    }

    #region TbProduct_Rep_Obj

    /// <summary>
    /// Starts at most one delayed reload at a time and gives up once RetryTimes_PreData is below 1,
    /// so failures from many products share a single retry.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichProductObj)
    {
        if (UIManagerController.Me.RetryTimes_PreData < 1)
        {
            return;
        }

        if (isStartedReload)
        {
            return;
        }

        Debug.LogError(whichProductObj.P_ID + "Prepare Data Failed.....Need Re-Prepare Data");

        //delay 
        StartCoroutine(DelayReloadData());
    }

    void TbDesignSet_SceneData_Obj__on_DesignSet_BasicData_Ready(TbDesignSet_SceneData_Obj whichDesignSetDataObj)
    {

    }

    /// <summary>
    /// Adds the product to m_downloading at 0 so that its download progress counts toward the bar
    /// and toward LoadingNum.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly)
    {
        if (!m_downloading.ContainsKey(whichProductObj.P_ID))
        {
            m_downloading.Add(whichProductObj.P_ID, 0);
        }
    }

    /// <summary>
    /// Removing the entry drops its partial progress. sum is left unchanged, so the failed product
    /// no longer adds anything to UpdateProgress.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
        if (m_downloading.ContainsKey(whichProductObj.P_ID))
        {
            m_downloading.Remove(whichProductObj.P_ID);
        }
    }

    #endregion TbProduct_Rep_Obj

    /// <summary>
    /// Handles a scene bundle download failure: the progress panel is hidden, the error is recorded
    /// for RebuildResource, and the tip is shown over the background. www must be non-null because
    /// its error text is logged.
    /// </summary>
    private void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_Download_Failed(TbEmptyScene_Rep_Obj whichEmptyScene, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly, WWW2 www)
    {
        Debug.LogError(string.Format("TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_Download_Failed({0},{1},{2},{3})", www.error, whichEmptyScene.P_ID, whichAssetDataObj.P_AB_Name, wasDownloadOnly));
        CloseDownLoadPanel();
        resError = ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_Download_Failed;
        LoadResourceError(string.Format("_on_TbEmptyScene_Rep_Obj_Download_Failed({0},{1},{2})", whichEmptyScene.P_ID, whichAssetDataObj.P_AB_Name, wasDownloadOnly), true);
    }

    /// <summary>
    /// A scene load is starting. readyData is cleared so that ReWaitDownLoadProductData waits for
    /// the next all-data-ready event, and the scene progress panel is shown through Me.
    /// </summary>
    private void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad(TbEmptyScene_Rep_Obj whichEmptyScene, bool wasDownloadOnly)
    {
        readyData = false;
        Me.ShowDownloadScenePanel(true);
    }

    /// <summary>
    /// The recorded error kind sends RebuildResource down the branch that asks the server to load
    /// the scene again. The tip is shown without the background.
    /// </summary>
    void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_PrepareData_Failed(TbEmptyScene_Rep_Obj whichEmptyScene)
    {
        Debug.LogError(string.Format("TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_PrepareData_Failed({0})", whichEmptyScene.P_ID));
        resError = ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_PrepareData_Failed;
        LoadResourceError(string.Format("_on_TbEmptyScene_Rep_Obj_PrepareData_Failed({0})", whichEmptyScene.P_ID), false);
        CloseDownLoadPanel();
    }

    /// <summary>
    /// Records the same error kind as an empty-scene prepare failure, so RebuildResource also
    /// reloads the whole scene for a design-set failure.
    /// </summary>
    void TbDesignSet_SceneData_Obj__on_DesignSet_PrepareData_Failed(TbDesignSet_SceneData_Obj whichDesignSetDataObj)
    {
        Debug.LogError(string.Format("TbDesignSet_SceneData_Obj__on_DesignSet_PrepareData_Failed({0})", whichDesignSetDataObj.DesignWorkId));
        resError = ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_PrepareData_Failed;
        LoadResourceError(string.Format("_on_DesignSet_PrepareData_Failed({0})", whichDesignSetDataObj.DesignWorkId), false);
        CloseDownLoadPanel();
    }

    /// <summary>
    /// A data-not-ready warning is treated as a failure: RebuildResource will reload the scene, and
    /// the tip shows the warning text.
    /// </summary>
    void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_DataNotReady_Warning(TbEmptyScene_Rep_Obj whichEmptyScene, string msg)
    {
        Debug.LogError(string.Format("TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_DataNotReady_Warning({0},{1})", whichEmptyScene.P_ID, msg));
        resError = ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_DataNotReady_Warning;
        LoadResourceError(string.Format("_on_TbEmptyScene_Rep_Obj_DataNotReady_Warning({0},{1})", whichEmptyScene.P_ID, msg), false);
        CloseDownLoadPanel();
    }

    public override void OnDestroy()
    {
        Me = null;
        base.OnDestroy();
        
    }

    #region Show Progress View

    /// <summary>
    /// 展示Loading视图
    /// </summary>
    public void showLoadingImgs(bool bg = false)
    {
        // Does nothing if the animation is already running. bg turns the full-screen background on
        // or off. The panel is moved to last among its siblings so it draws over the other UI, and
        // ChangeSprite is started on a 0.08 s timer. count is reset to 0, which makes
        // UpdateProgress fall back to loadingProgress.
        if (isLoading)
        {
            return;
        }
        isLoading = true;
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(bg);
        GameObject loadingRoot = CoreUtility.findGameObject(this.gameObject, "LoadingImg");
        loadingRoot.SetActive(true);
        if (imgs == null)
        {
            imgs = CoreUtility.GetAllChildren(loadingRoot);
            imgs[0].SetActive(true);
        }
        else
        {
            imgs[0].SetActive(true);
        }
        visible = true;
        count = 0;
        imgIndex = 0;
        this.gameObject.transform.SetAsLastSibling();
        TSingletonX<UtilGlobalTimer>.Me.AddTimer(_timeDamp, ChangeSprite);
    }

    /// <summary>
    /// 关闭视图
    /// </summary>
    public void CloseLoadingImgs()
    {
        // Uses the shared visible flag as its guard, so once the panel is hidden further calls do
        // nothing. Otherwise every frame and the background are hidden and the ChangeSprite timer
        // is removed.
        if (!visible)
            return;
        isLoading = false;
        visible = false;
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
        foreach (GameObject go in imgs)
            go.SetActive(false);
        GameObject loadingRoot = CoreUtility.findGameObject(this.gameObject, "LoadingImg");
        loadingRoot.SetActive(false);
        if (null != UtilGlobalEvent.Me)
            UtilGlobalTimer.Me.RemoveTimer(this.ChangeSprite);
    }

    /// <summary>
    /// True while any product or material is still tracked in m_downloading. It does not depend on
    /// the isLoading field.
    /// </summary>
    public bool IsLoading
    {
        get { return LoadingNum > 0; }
    }

    /// <summary>
    /// 变换 开始加载图片
    /// </summary>
    private void ChangeSprite()
    {
        // Advances a frame only while the current frame is active, so the animation stops if the
        // frames are hidden elsewhere. The index wraps modulo 12, so frame 11 is followed by frame
        // 0.
        if (imgs[imgIndex].activeSelf)
        {
            imgs[imgIndex].SetActive(false);
            imgIndex++;
            imgIndex %= 12;
            imgs[imgIndex].SetActive(true);
        }
    }

    /// <summary>
    /// 显示加载3D场景进度条
    /// </summary>
    public void ShowDownloadScenePanel(bool bg = true)
    {
        // Restores the starting resolution and subscribes the scene events, which happens once per
        // session. It then resets the error kind and both timeout values and shows the panel
        // centred, at full alpha, at 0%.
        Reset();
        RegistScene3DEvent();

        resError = ResourceLoadErrorMsg.unKnow;
        timeout = timeoutAll;
        timeoutCount = 1;
        visible = true;
        RectTransform canvas = download.GetComponent<RectTransform>();
        canvas.anchoredPosition3D = new Vector3(0, 0, 0);
        download.SetActive(true);
        CanvasGroup canvasGroup = download.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        GameObject cancelDownload = CoreUtility.findGameObject(download, "CancelDownload");
        if (null != cancelDownload)
            cancelDownload.SetActive(true);
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(bg);
        this.downloadProgress.SetActive(true);
        detail.text = "场景准备中";
        percent.text = Convert.ToString(Mathf.Floor(0 * 100));
        percentImg.fillAmount = 0;
    }

    /// <summary>
    /// Runs when the empty scene or all entities have finished loading; the payload is unboxed as
    /// an int and then converted to Start3DSceneOption. For design sets, empty scenes and my works,
    /// outside VR, it restores the touch controls and the 3D UI, and after 1 s it starts
    /// AttachedOrAttachInWhichChannel on BackgroundWorker. For load-to-my-home it raises LoadMyHome
    /// with the theme id.
    /// </summary>
    private void OnCompleteLoadEmptySceneOrAllEntity(System.Object obj)
    {
        Start3DSceneOption emptySceneLoadOption = (Start3DSceneOption)(int)obj;

        switch (emptySceneLoadOption)
        {
            case Start3DSceneOption.Start_DesignSet:
            case Start3DSceneOption.Start_EmptyScene:
            case Start3DSceneOption.Start_MyWorks:
                Util.EasyTouch.SetActive(true);
                if (!(UtilParam.Me.VrMode) && UIManagerController.Me != null)
                {
                    Util.EasyTouch.SetActive(true);
                    UIManagerController.Me.ShowPanel(TypeOfPanel.EasyTouchControls.ToString());
                    UIManagerController.Me.ShowPanel(TypeOfPanel.Scene3D.ToString());
                    if (Scene3D.Me != null)
                    {
                        Scene3D.Me.BlockButton();
                        CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree").transform.localScale = Vector3.one;
                        // In share mode, the entry for the current channel is removed from SpaceId
                        // and zhanList at the same index so the two lists stay aligned. The load
                        // progress and the cubemap are then refreshed.
                        if (Scene3D.Me.IsShare == true)
                        {
                            for (int i = 0; i < Scene3D.Me.SpaceId.Count; i++)
                            {
                                if (Scene3D.Me.SpaceId[i] == UtilParam.Me.channel)
                                {
                                    Scene3D.Me.SpaceId.RemoveAt(i);
                                    Scene3D.Me.zhanList.RemoveAt(i);
                                    Scene3D.Me.ShowLoadProgress();
                                    CubemapMaker2.Instance.CreateCubemap();
                                }
                            }
                        }
                    }
                }
                // Without a global timer the method returns here, which also skips
                // DengDengNewProduct for these options.
                if (null == UtilGlobalTimer.Me)
                    return;
                // The attach coroutine runs on BackgroundWorker rather than on this panel, 1
                // second after this handler.
                UtilGlobalTimer.Me.AddOnceTimer(1f, delegate
                {
                    if (null != BackgroundWorker.Me)
                    {
                        BackgroundWorker.Me.StartCoroutine(AttachedOrAttachInWhichChannel());
                    }
                });
                break;
            case Start3DSceneOption.Start_LoadToMyHome:
                if (null != UtilGlobalEvent.Me)
                {
                    UtilGlobalEvent.Me.TriggerEvent((uint)GloablEvent.LoadMyHome, TSingleton<UtilParam>.Me.themeId);
                }
                break;
            default:
                break;
        }
        // Reached for the other options, and after the attach pass has been scheduled.
        DengDengNewProduct();
    }

    /// <summary>
    /// Closes the panel, records the error for a full scene reload, and shows the tip over the
    /// background. www must be non-null because its error text is formatted.
    /// </summary>
    private void TbDesignSet_SceneData_Obj__on_DesignSet_EmptyScene_DownloadFailed(TbDesignSet_SceneData_Obj whichDesignSetDataObj, TbEmptyScene_Rep_Obj emptySceneObj, WWW2 www)
    {
        CloseDownLoadPanel();
        resError = ResourceLoadErrorMsg._on_DesignSet_EmptyScene_DownloadFailed;
        LoadResourceError(string.Format("TbDesignSet_SceneData_Obj__on_DesignSet_EmptyScene_DownloadFailed({0},{1},{2})", www.error, whichDesignSetDataObj.DesignWorkId, whichDesignSetDataObj.EmptySceneId, emptySceneObj.P_ID), true);
        Debug.LogErrorFormat("TbDesignSet_SceneData_Obj__on_DesignSet_EmptyScene_DownloadFailed");
    }

    /// <summary>
    /// Shown when the design set has used up its automatic retries for the empty-scene data.
    /// RebuildResource will reload the scene.
    /// </summary>
    private void TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry(TbDesignSet_SceneData_Obj whichDesignSetDataObj, TbEmptyScene_Rep_Obj emptySceneObj)
    {
        CloseDownLoadPanel();
        resError = ResourceLoadErrorMsg._on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry;
        LoadResourceError(string.Format("_on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry({0},{1},{2})",
            whichDesignSetDataObj.DesignWorkId, whichDesignSetDataObj.EmptySceneId, emptySceneObj.P_ID), true);
        Debug.LogErrorFormat("TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry()");
    }



    #endregion Show Progress View

    public void CancelDownLoad()
    {
        //回到大厅
        TbAssetsManager.Singleton.AskTo_Close_3DScene();
        // On iOS and Android the native main UI is asked to show; in the Windows editor DesignUI
        // is made visible instead; other platforms get neither. The scene events are then
        // unsubscribed so later repository events no longer drive this panel.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            TbHomeBarNativeObj.Singleton.TbU2A_AskToShow_MainUI();
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            DesignUI.Me.visible = true;
        }
        UnRegistScene3DEvent();
        CloseDownLoadScenePanel();
    }

    /// <summary>
    /// Reverses RegistScene3DEvent and clears its guard so the next ShowDownloadScenePanel
    /// subscribes again. The player plane is destroyed immediately so that the next scene gets a
    /// new one.
    /// </summary>
    public void UnRegistScene3DEvent()
    {
        isDownLoadRegestEvent = false;

        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= this.On_TbEmptyScene_Rep_Obj_LoadScene_Completed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_DataNotReady_Warning -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_DataNotReady_Warning;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_PrepareData_Failed -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_PrepareData_Failed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_LoadScene_PreLoad;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_Download_Failed -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_Download_Failed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_SceneBundle_DownloadProgress_Changed -= this.onTbEmptySceneRepObjSceneBundleDownloadProgressChanged;

        TbDesignSet_SceneData_Obj._on_DesignSet_AllDataReady_FromInit -= this.OnDesignSetAllDataReadyFromInit;
        TbDesignSet_SceneData_Obj._on_DesignSet_PrepareData_Failed -= TbDesignSet_SceneData_Obj__on_DesignSet_PrepareData_Failed;

        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= this.OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_DownloadProgress_Changed -= this.OnTbProductRepObjDownloadProgressChanged;

        TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished -= this.onDesignSetLoadAllProductsInChannelFinished;
        TbDesignSet_SceneData_Obj._on_DesignSet_BasicData_Ready -= TbDesignSet_SceneData_Obj__on_DesignSet_BasicData_Ready;

        TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry -= TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry;
        TbDesignSet_SceneData_Obj._on_DesignSet_EmptyScene_DownloadFailed -= TbDesignSet_SceneData_Obj__on_DesignSet_EmptyScene_DownloadFailed;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded -= TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded;


        UtilGlobalEvent.Me.RegisterEvent((uint)GloablEvent.Camera_Change, onCameraChange);

        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoad -= On_TbMat_Or_Tex_Rep_Obj_LoadAsset_PreLoadEvent;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_DownloadProgress_Changed -= On_TbMat_Or_Tex_Rep_Obj_DownloadProgress_ChangedEvent;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_Download_Failed -= On_TbMat_Or_Tex_Rep_Obj_Download_FailedEvent;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed -= On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;

        if (newPlane != null)
        {
            GameObject.DestroyImmediate(newPlane);
            newPlane = null;
        }
    }

    /// <summary>
    /// Hides the scene download panel, its cancel button and its progress bar, and resets the bar
    /// to 0. Unlike CloseDownLoadPanel, it does not stop the UpdateProgress timer or touch the
    /// isLoading and NewProductStates flags.
    /// </summary>
    public void CloseDownLoadScenePanel()
    {
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
        GameObject download = CoreUtility.findGameObject(this.gameObject, "Download");
        Image fillBar = CoreUtility.findGameObject(downloadProgress, "ProgressBar1_bg").GetComponent<Image>();
        fillBar.fillAmount = 0;
        Text txt = CoreUtility.findGameObject(downloadProgress, "Value").GetComponent<Text>();
        txt.text = "0";
        GameObject cancelDownload = CoreUtility.findGameObject(download, "CancelDownload");
        if (null != cancelDownload)
            cancelDownload.SetActive(false);
        download.SetActive(false);
        downloadProgress.SetActive(false);
    }

    /// <summary>
    /// 下载缩小动画
    /// </summary>
    private void MoveShowDownloadModelPanelAnimator()
    {

        // The target corner is computed once per slide, because MoveToTopRight zeroes setXY. The
        // reference size is stretched to the screen's aspect ratio. For example, reference
        // 1920x1080 on a 2400x1080 screen gives referWidth floor(1080 * 2.222) = 2400, so a
        // 400-wide panel gets setX (2400 - 400) / 2 = 1000. Without a CanvasScaler in the parents,
        // setXY stays zero and the panel eases toward the centre.
        if (setXY == Vector3.zero)
        {
            //根据缩放比获取坐标点
            CanvasScaler scaler = CoreUtility.FindInParents<CanvasScaler>(this.gameObject);
            if (scaler != null)
            {
                int width = Screen.width;
                int height = Screen.height;

                float referWidth = scaler.referenceResolution.x;
                float referHeight = scaler.referenceResolution.y;
                float referRatio = referWidth / referHeight;
                float curRatio = (float)width / height;

                if (referRatio < curRatio)
                {
                    referWidth = Mathf.FloorToInt(referHeight * curRatio);
                }
                else if (referRatio > curRatio)
                {
                    referHeight = Mathf.FloorToInt(referWidth / curRatio);
                }
                float setX = (referWidth - download.GetComponent<RectTransform>().sizeDelta.x) / 2;
                float setY = (referHeight - download.GetComponent<RectTransform>().sizeDelta.y) / 2;
                setXY.x = setX;
                setXY.y = setY;
            }
        }
        // On each tick the panel moves 2 * deltaTime of the remaining distance toward the target,
        // and its alpha eases more slowly toward 0.2. Once x passes 820, the panel snaps to the
        // target and the timer is removed.
        newPosition = Vector3.Lerp(newPosition, setXY, 2 * Time.deltaTime);
        newCanvasGroup = Mathf.Lerp(newCanvasGroup, 0.2f, 0.5f * Time.deltaTime);
        CanvasGroup canvasGroup = download.GetComponent<CanvasGroup>();
        canvasGroup.alpha = newCanvasGroup;
        RectTransform canvas = download.GetComponent<RectTransform>();
        canvas.anchoredPosition3D = newPosition;
        if (newPosition.x > 820)
        {
            canvas.anchoredPosition3D = setXY;
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(MoveShowDownloadModelPanelAnimator);
        }
    }
    public void closeBgImage()
    {
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
    }
    /// <summary>
    /// 关闭进度条
    /// </summary>
    public void CloseDownLoadPanel()
    {
        // Stops the progress timer first, so on_complete_callback is not fired again. It then
        // clears isLoading and NewProductStates, resets the bar and hides the panel; exceptions
        // from CheckEffectCamera are only logged.
        if (null != UtilGlobalTimer.Me)
            UtilGlobalTimer.Me.RemoveTimer(this.UpdateProgress);
        isLoading = false;
        NewProductStates = false;
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
        GameObject download = CoreUtility.findGameObject(this.gameObject, "Download");
        Image fillBar = CoreUtility.findGameObject(downloadProgress, "ProgressBar1_bg").GetComponent<Image>();
        fillBar.fillAmount = 0;
        Text txt = CoreUtility.findGameObject(downloadProgress, "Value").GetComponent<Text>();
        txt.text = "0";
        download.SetActive(false);
        try
        {
            this.CheckEffectCamera();
        }
        catch (Exception e)
        {
            Debug.LogError("513CheckEffectCamera error!" + e.ToString());
        }
    }

    private void CheckEffectCamera()
    {
    }

    /// <summary>
    /// 重载资源
    /// </summary>
    public void RebuildResource()
    {
        // Retry action for the error tip, chosen by resError. After a product download failure,
        // the scene panel reopens and polling for ready data starts again. After a scene or
        // design-set failure, the server is asked to load the same scene with the stored start and
        // edit options. unKnow and any other value do nothing.
        switch (resError)
        {
            case ResourceLoadErrorMsg._on_DownloadAndLoad_Products_Failed:
                // ShowDownloadScenePanel, called next, sets timeout back to timeoutAll and
                // timeoutCount back to 1.
                timeout = 25f;
                CloseResourceError();
                ShowDownloadScenePanel(false);
                ReWaitDownLoadProductData();
                break;
            case ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_DataNotReady_Warning:
            case ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_PrepareData_Failed:
            case ResourceLoadErrorMsg._on_TbEmptyScene_Rep_Obj_Download_Failed:
            case ResourceLoadErrorMsg._on_DesignSet_EmptyScene_DownloadFailed:
            case ResourceLoadErrorMsg._on_DesignSet_Prepare_EmptyScene_RepData_UsedUpAllAutoRetry:
                {
                    CloseResourceError();
                    bool isHall = UtilParam.Me.isHall;
                    TbServerBridge.Singleton.TbCommand_To_Load_Scene(UtilParam.Me.designWorkIdOrEmptySceneId, UtilParam.Me.startOption, UtilParam.Me.editOption, 0, isHall);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 加载错误信息
    /// </summary>
    /// <param name="errMsg"></param>
    /// <param name="bg"></param>
    private void LoadResourceError(string errMsg, bool bg = false)
    {
        // bg controls the full-screen background behind the tip, and the tip's Detail text shows
        // errMsg.
        GameObject background = CoreUtility.findGameObject(this.gameObject, "background");
        if (null != background)
            background.SetActive(bg);
        GameObject tipErrorMsg = CoreUtility.findGameObject(this.gameObject, "TipErrorMsg");
        if (null != tipErrorMsg)
        {
            tipErrorMsg.SetActive(true);
            Text detail = CoreUtility.findGameObjectComponent<Text>(tipErrorMsg, "Detail");
            if (null != detail)
            {
                detail.text = errMsg;
            }
        }
    }

    /// <summary>
    /// 关闭加载错误信息
    /// </summary>
    private void CloseResourceError()
    {
        GameObject tipErrorMsg = CoreUtility.findGameObject(this.gameObject, "TipErrorMsg");
        if (null != tipErrorMsg)
            tipErrorMsg.SetActive(false);
    }

    /// <summary>
    /// After 0.1 s, and only when MainLogic's vipId is "26", places the product named by argsItem
    /// as a 枝型吊灯 layout item and points the camera toward it.
    /// </summary>
    public void DengDengNewProduct()
    {
        TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(0.1f, delegate
        {
            if (!string.IsNullOrEmpty(MainLogic.Instance.vipId) && MainLogic.Instance.vipId == "26")
            {
                IntelliNewProduct(MainLogic.Instance.argsItem, (int)Product_Layout_enum.枝型吊灯, true);
            }
        });
    }
    /// <summary>
    /// Shows the single-product download panel, then adds deng_id to the current space and channel
    /// at pos with rotation rot and tags it with the layout type. The camera is pointed at
    /// fucus_pos only when direction_pos_center is true. The returned repository object's main
    /// object may not be loaded yet.
    /// </summary>
    private TbProduct_Rep_Obj InstanceNewProduct(string deng_id,Vector3 pos,Vector3 fucus_pos,Vector3 rot,int p_select_type,IntelligenceLayout one_key_layout_scripts,bool direction_pos_center)
    {
        if (Me != null)
            Me.ShowNewProductDownLoadPanel(false);
        TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToAdd_NewProduct(deng_id, UtilParam.Me.spaceName, (int)UtilParam.Me.channel, pos, rot, true);
        rep.P_LayoutType = p_select_type;
        if(direction_pos_center)
            one_key_layout_scripts.OnSettingCameraFucus(fucus_pos);
        return rep;
    }
    /// <summary>
    /// Places deng_id for layout type p_select_type. If the product already exists in the relevant
    /// channels, the camera can be pointed at it, and every other product of the same layout type
    /// is swapped for deng_id in place. Only when neither case applies, and the type is 枝型吊灯, does
    /// it look for a named anchor, then the nearest layout marker, then the ceiling centre.
    /// </summary>
    public void IntelliNewProduct(string deng_id, int p_select_type,bool camera_direction_dengdeng=false)
    {
        // Requires a loaded scene with an IntelligenceLayout on TbSceneMarkers, or on the scene
        // root when that node is missing.
        if (null == Util.SceneRoot)
            return;
        GameObject selectParentObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
        if (null == selectParentObj)
        {
            selectParentObj = Util.SceneRoot;
        }
        IntelligenceLayout one_key_layout_scripts = null;
        List<TbProduct_Rep_Obj> other_deng = new List<TbProduct_Rep_Obj>();
        if (null != selectParentObj && null == one_key_layout_scripts)
        {
            one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
        }
        if (null == selectParentObj|| null == one_key_layout_scripts)
        {
            return;
        }
        bool exist_previous_deng = false;
        // When the current channel is ChannelAll or ChannelPrivate, both of those lists are
        // scanned; otherwise only the current channel's list is. A product with a matching id
        // counts as existing only when its main object is loaded.
        Dictionary<int, List<TbProduct_Rep_Obj>> AllProducts = TbAssetsManager.Singleton.AskToGet_AllChannelProductsDictionary();
        if (UtilParam.Me.channel == (uint)MarkChannel.ChannelAll || 
            UtilParam.Me.channel == (uint)MarkChannel.ChannelPrivate)
        {
            if (AllProducts.ContainsKey((int)MarkChannel.ChannelAll))
            {
                for (int i = 0; i < AllProducts[(int)MarkChannel.ChannelAll].Count; ++i)
                {
                    if (AllProducts[(int)MarkChannel.ChannelAll][i].P_ID == deng_id)
                    {
                        if (!exist_previous_deng )
                        {
                            if (null != selectParentObj && null == one_key_layout_scripts)
                            {
                                one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
                            }
                            if (AllProducts[(int)MarkChannel.ChannelAll][i].P_MainAssetObject != null)
                            {
                                // A zero result from ParentCenter is treated as having no centre,
                                // and the object's own position is used for the camera focus
                                // instead.
                                Vector3 pos2 = UtilToolFunction.ParentCenter(AllProducts[(int)MarkChannel.ChannelAll][i].P_MainAssetObject);
                                if (Vector3.zero != pos2)
                                {
                                    if (camera_direction_dengdeng)
                                        one_key_layout_scripts.OnSettingCameraFucus(pos2);
                                    exist_previous_deng = true;
                                }
                                else
                                {
                                    if (camera_direction_dengdeng)
                                        one_key_layout_scripts.OnSettingCameraFucus(AllProducts[(int)MarkChannel.ChannelAll][i].P_MainAssetObject.transform.position);
                                    exist_previous_deng = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (AllProducts[(int)MarkChannel.ChannelAll][i].P_LayoutType == p_select_type)
                        {
                            other_deng.Add(AllProducts[(int)MarkChannel.ChannelAll][i]);
                        }
                    }
                }
            }
            if (AllProducts.ContainsKey((int)MarkChannel.ChannelPrivate))
            {
                for (int i = 0; i < AllProducts[(int)MarkChannel.ChannelPrivate].Count; ++i)
                {
                    if (AllProducts[(int)MarkChannel.ChannelPrivate][i].P_ID == deng_id)
                    {
                        if (!exist_previous_deng)
                        {
                            if (null != selectParentObj && null == one_key_layout_scripts)
                            {
                                one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
                            }
                            if (AllProducts[(int)MarkChannel.ChannelPrivate][i].P_MainAssetObject != null)
                            {
                                Vector3 pos2 = UtilToolFunction.ParentCenter(AllProducts[(int)MarkChannel.ChannelPrivate][i].P_MainAssetObject);
                                if (Vector3.zero != pos2)
                                {
                                    if (camera_direction_dengdeng)
                                        one_key_layout_scripts.OnSettingCameraFucus(pos2);
                                    exist_previous_deng = true;
                                }
                                else
                                {
                                    if (camera_direction_dengdeng)
                                        one_key_layout_scripts.OnSettingCameraFucus(AllProducts[(int)MarkChannel.ChannelPrivate][i].P_MainAssetObject.transform.position);
                                    exist_previous_deng = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (AllProducts[(int)MarkChannel.ChannelPrivate][i].P_LayoutType == p_select_type)
                        {
                            other_deng.Add(AllProducts[(int)MarkChannel.ChannelPrivate][i]);
                        }
                    }
                }
            }
        }
        else if(AllProducts.ContainsKey((int)UtilParam.Me.channel))
        {
            for (int i=0;i<AllProducts[(int)UtilParam.Me.channel].Count; ++i)
            {
                if (AllProducts[(int)UtilParam.Me.channel][i].P_ID == deng_id)
                {
                    if (!exist_previous_deng)
                    {
                        if (null != selectParentObj && null == one_key_layout_scripts)
                        {
                            one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
                        }
                        if (AllProducts[(int)UtilParam.Me.channel][i].P_MainAssetObject != null)
                        {
                            Vector3 pos2 = UtilToolFunction.ParentCenter(AllProducts[(int)UtilParam.Me.channel][i].P_MainAssetObject);
                            if (Vector3.zero != pos2)
                            {
                                if (camera_direction_dengdeng)
                                    one_key_layout_scripts.OnSettingCameraFucus(pos2);
                                exist_previous_deng = true;
                            }
                            else
                            {
                                if (camera_direction_dengdeng)
                                    one_key_layout_scripts.OnSettingCameraFucus(AllProducts[(int)UtilParam.Me.channel][i].P_MainAssetObject.transform.position);
                                exist_previous_deng = true;
                            }
                        }
                    }
                }
                else
                {
                    if (AllProducts[(int)UtilParam.Me.channel][i].P_LayoutType == p_select_type)
                    {
                        other_deng.Add(AllProducts[(int)UtilParam.Me.channel][i]);
                    }
                }
            }
        }
        // Each product of the same layout type is replaced: the new product takes its position and
        // rotation, the camera focus uses its centre, and the old product is removed. Every
        // collected product is expected to have a loaded main object.
        for (int i = 0; i < other_deng.Count; ++i)
        {
            Vector3 center_pos = UtilToolFunction.ParentCenter(other_deng[i].P_MainAssetObject);
            if (Vector3.zero == center_pos)
            {
                center_pos = other_deng[i].P_MainAssetObject.transform.position;
            }

            InstanceNewProduct(deng_id, other_deng[i].P_MainAssetObject.transform.position, center_pos, other_deng[i].P_MainAssetObject.transform.rotation.eulerAngles, p_select_type, one_key_layout_scripts,
              camera_direction_dengdeng);

            TbAssetsManager.Singleton.AskToRemove_Product(other_deng[i]);
        }


        // Finding or replacing anything ends the method; only an empty result goes on to place a
        // new 枝型吊灯.
        if (exist_previous_deng || other_deng.Count>0)
        {
            return;
        }
        if (p_select_type == (int)Product_Layout_enum.枝型吊灯)
        {
            // Named anchors under the "deng" node are tried by space. CT and KT each try KT_DD,
            // then CT_DD; ZW, CW and XHF each try their own anchor. The camera focus point is the
            // anchor moved 0.4 along -x.
            GameObject dengRoot = CoreUtility.findGameObject(Util.SceneRoot.gameObject, "deng");
            if (null != dengRoot)
            {
                GameObject specialObj;
                switch (UtilParam.Me.spaceName)
                {
                    case (int)CSpaceName.CT:
                    case (int)CSpaceName.KT:
                        specialObj = CoreUtility.findGameObject(dengRoot, "KT_DD");
                        if (null != specialObj)
                        {
                            InstanceNewProduct(deng_id, specialObj.transform.position, specialObj.transform.position - new Vector3(0.4f, 0), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                            return;
                        }
                        specialObj = CoreUtility.findGameObject(dengRoot, "CT_DD");
                        if (null != specialObj)
                        {
                            InstanceNewProduct(deng_id, specialObj.transform.position, specialObj.transform.position - new Vector3(0.4f, 0), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                            return;
                        }
                        break;
                    case (int)CSpaceName.ZW:
                        specialObj = CoreUtility.findGameObject(dengRoot, "ZW_DD");
                        if (null != specialObj)
                        {
                            InstanceNewProduct(deng_id, specialObj.transform.position, specialObj.transform.position - new Vector3(0.4f, 0), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                            return;
                        }
                        break;
                    case (int)CSpaceName.CW:
                        specialObj = CoreUtility.findGameObject(dengRoot, "CW_DD");
                        if (null != specialObj)
                        {
                            InstanceNewProduct(deng_id, specialObj.transform.position, specialObj.transform.position - new Vector3(0.4f, 0), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                            return;
                        }
                        break;
                    case (int)CSpaceName.XHF:
                        specialObj = CoreUtility.findGameObject(dengRoot, "XHF_DD");
                        if (null != specialObj)
                        {
                            InstanceNewProduct(deng_id, specialObj.transform.position, specialObj.transform.position - new Vector3(0.4f, 0), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Otherwise the layout marker nearest the main camera is chosen. A used marker is
            // measured from its product's object when that is loaded, and from the marker itself
            // otherwise. The first entry sets the minimum and later entries win only if strictly
            // closer, so for distances 3.2, 1.5 and 1.5 the second entry is chosen.
            List<OneKeyLayoutSaveData> useOrUnused = one_key_layout_scripts.UseOrUnusedMarkerChannelFromSelectTypeList(UtilParam.Me.channel, p_select_type);
            float shortest_distance = 0;
            OneKeyLayoutSaveData shortest_distance_marker = null;
            TbProduct_Rep_Obj new_one = null;
            for (int i = 0; i < useOrUnused.Count; ++i)
            {
                if (i == 0)
                {
                    if (useOrUnused[i].hadUsed)
                    {
                        if (useOrUnused[i].item_rep_obj == null || useOrUnused[i].item_rep_obj.P_MainAssetObject == null)
                            shortest_distance = Vector3.Distance(useOrUnused[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                        else
                            shortest_distance = Vector3.Distance(useOrUnused[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                    }
                    else
                    {
                        shortest_distance = Vector3.Distance(useOrUnused[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                    }

                    shortest_distance_marker = useOrUnused[i];
                }
                else
                {
                    if (useOrUnused[i].hadUsed)
                    {
                        float dis = 0;
                        if (useOrUnused[i].item_rep_obj == null || useOrUnused[i].item_rep_obj.P_MainAssetObject == null)
                            dis = Vector3.Distance(useOrUnused[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                        else
                            dis = Vector3.Distance(useOrUnused[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                        if (dis < shortest_distance)
                        {
                            shortest_distance = dis;
                            shortest_distance_marker = useOrUnused[i];
                        }
                    }
                    else
                    {
                        float dis = Vector3.Distance(useOrUnused[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                        if (dis < shortest_distance)
                        {
                            shortest_distance = dis;
                            shortest_distance_marker = useOrUnused[i];
                        }
                    }
                }
            }
            if (null != shortest_distance_marker)
            {
                // For a used marker, the old product is removed after the new one is added, and a
                // tip naming the replaced product appears only when its object was loaded. In both
                // branches the marker is marked used and linked to the new product.
                if (shortest_distance_marker.hadUsed)
                {
                    if (shortest_distance_marker.item_rep_obj == null || shortest_distance_marker.item_rep_obj.P_MainAssetObject == null)
                    {
                        new_one = InstanceNewProduct(deng_id, shortest_distance_marker.marker_scripts.transform.position, shortest_distance_marker.marker_scripts.transform.position - new Vector3(0,0.4f), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                        TbAssetsManager.Singleton.AskToRemove_Product(shortest_distance_marker.item_rep_obj);
                    }
                    else
                    {
                        new_one = InstanceNewProduct(deng_id, shortest_distance_marker.marker_scripts.transform.position, shortest_distance_marker.marker_scripts.transform.position - new Vector3(0, 0.4f), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);

                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((uint)GloablEvent.Message_Tip, string.Format("替换了吊灯[{0}]", shortest_distance_marker.item_rep_obj.P_ID));
                        TbAssetsManager.Singleton.AskToRemove_Product(shortest_distance_marker.item_rep_obj);
                    }
                    shortest_distance_marker.hadUsed = true;
                    shortest_distance_marker.item_rep_obj = new_one;
                }
                else
                {
                    new_one = InstanceNewProduct(deng_id, shortest_distance_marker.marker_scripts.transform.position, shortest_distance_marker.marker_scripts.transform.position - new Vector3(0, 0.4f), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                    shortest_distance_marker.hadUsed = true;
                    shortest_distance_marker.item_rep_obj = new_one;
                }
                // If the new product's object has not loaded yet, the camera focus falls back to
                // the marker position.
                if (null != new_one.P_MainAssetObject)
                    one_key_layout_scripts.OnSettingCameraFucus(new_one.P_MainAssetObject.transform.position);
                else
                    one_key_layout_scripts.OnSettingCameraFucus(shortest_distance_marker.marker_scripts.transform.position);
            }
            else
            {
                // With no marker at all, the ceiling centre is used; nothing is placed when that
                // centre is Vector3.zero.
                Vector3 ceiling_center = one_key_layout_scripts.CeilingCenterPosition();
                if (Vector3.zero != ceiling_center)
                {
                    InstanceNewProduct(deng_id, ceiling_center, ceiling_center - new Vector3(0, 0.4f), Vector3.zero, p_select_type, one_key_layout_scripts,
                              camera_direction_dengdeng);
                }
            }
        }
    }
    /// <summary>
    /// 进入玩家周围。
    /// </summary>
    private void NewPlaneForPlayer()
    {
        // Reuses the object named NewPlaneForPlayer or creates a plane with that name, removes its
        // renderer so it is invisible, and adds NewPlaneForResetPlayer and a kinematic rigidbody
        // without gravity. A Unity plane primitive is 10 units wide, so a scale of 20 on x and z
        // makes it 200 by 200 units.
        if (null != Util.SceneRoot)
        {
            Vector3 newPlanePos = Vector3.zero;
            newPlane = GameObject.Find("NewPlaneForPlayer");
            if (null == newPlane)
            {
                newPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
                newPlane.name = "NewPlaneForPlayer";
                newPlane.transform.localScale = new Vector3(timeoutAll, 1, timeoutAll);
                MeshRenderer meshRenderer = newPlane.GetComponent<MeshRenderer>();
                if (null != meshRenderer)
                    GameObject.DestroyImmediate(meshRenderer);
                newPlane.AddComponent<NewPlaneForResetPlayer>();
                Rigidbody rigidbody = newPlane.AddComponent<Rigidbody>();
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
                BoxCollider boxCollider = newPlane.GetComponent<BoxCollider>();
                if (null != boxCollider)
                {
                    boxCollider.isTrigger = true;
                    boxCollider.center = new Vector3(0, -0.5f, 0);
                }
            }
            // The plane sits 0.01 below the floor point hit by a 2-unit downward ray cast from 0.5
            // above the scene root on the Floor layer. When nothing is hit, it sits 0.01 below the
            // scene root.
            Vector3 anchorDiff = new Vector3(0, 0.01f, 0);
            RaycastHit location;
            if (Physics.Raycast(new Ray(Util.SceneRoot.transform.position + new Vector3(0, 0.5f, 0), Vector3.down), out location, 2f, 1 << LayerMask.NameToLayer("Floor")))
            {
                newPlanePos = location.point - anchorDiff;
            }
            else
            {
                newPlanePos = Util.SceneRoot.transform.position - anchorDiff;
            }
            newPlane.transform.position = newPlanePos;
        }
    }

    /// <summary>
    /// Asks the plane's NewPlaneForResetPlayer to reset its state; does nothing if there is no
    /// plane.
    /// </summary>
    private void ResetNewPlaneForPlayer()
    {
        if (null != newPlane)
        {
            NewPlaneForResetPlayer newPlaneForResetPlayer = newPlane.GetComponent<NewPlaneForResetPlayer>();
            if (null != newPlaneForResetPlayer)
                newPlaneForResetPlayer.ResetNewPlaneStates();
        }
    }

    /// <summary>
    /// Under the scene's "men" node, pairs the two persistent click targets of each door-controller
    /// button. Other children that have neither a MeshCollider nor a BoxCollider get a
    /// MeshCollider. A ray is then cast between each pair's BoxCollider centres on the Default and
    /// Door layers. An object hit by two pairs is tagged GameController and moved to the Door
    /// layer; otherwise the first object hit is only tagged.
    /// </summary>
    private void NeedSetDoorTag()
    {
        GameObject men = CoreUtility.findGameObject(Util.SceneRoot, "men");
        if (null != men)
        {
            //第一步：遍历men下所有子节点，找到所有doorButton。
            Dictionary<GameObject, GameObject> door = new Dictionary<GameObject, GameObject>();
            for (int i = 0; i < men.transform.childCount; ++i)
            {
                Transform child = men.transform.GetChild(i);
                if (child.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                {
                    Button btn = child.gameObject.GetComponent<Button>();
                    // A pair forms only when the button has exactly two persistent listeners and
                    // both targets are GameObjects; a repeated first target is ignored.
                    if (null != btn && btn.onClick.GetPersistentEventCount() == 2)
                    {
                        GameObject go1 = btn.onClick.GetPersistentTarget(0) as GameObject;
                        GameObject go2 = btn.onClick.GetPersistentTarget(1) as GameObject;
                        if (null != go1 && null != go2 && !door.ContainsKey(go1))
                        {
                            door.Add(go1, go2);
                        }
                    }
                }
                else
                {
                    MeshCollider boxCollider2 = child.GetComponent<MeshCollider>();
                    BoxCollider boxCollider3 = child.GetComponent<BoxCollider>();
                    if (null == boxCollider2)
                    {
                        if (null == boxCollider3)
                        {
                            child.gameObject.AddComponent<MeshCollider>();
                        }
                    }
                }
            }

            //第二步，检查门。哪个门通向地面。
            GameObject specialDoor = null;
            foreach (KeyValuePair<GameObject, GameObject> item in door)
            {
                // Both objects of a pair must carry a BoxCollider. The ray length equals the
                // distance between the centres, so only objects between the two are hit.
                BoxCollider boxColider = item.Key.GetComponent<BoxCollider>();
                BoxCollider boxColider2 = item.Value.GetComponent<BoxCollider>();
                Vector3 center = boxColider.bounds.center;
                Vector3 center2 = boxColider2.bounds.center;
                Ray r = new Ray(center, center2 - center);
                RaycastHit hit;
                if (Physics.Raycast(r, out hit, Vector3.Distance(center, center2), 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Door")))
                {
                    if (null == specialDoor)
                    {
                        specialDoor = hit.collider.gameObject;
                    }
                    else
                    {
                        if (specialDoor == hit.collider.gameObject)
                        {
                            CoreUtility.setGameObject_tag(hit.collider.gameObject.transform, "GameController");
                            CoreUtility.setGameObject_layer(hit.collider.gameObject.transform, LayerMask.NameToLayer("Door"));
                            return;
                        }
                    }
                }
            }
            if (null != specialDoor)
            {
                CoreUtility.setGameObject_tag(specialDoor.transform, "GameController");
            }
        }
    }

    /// <summary>
    /// 进入当前场景中check-in节点。
    /// </summary>
    /// <param name="channel"></param>
    public void QuickGoSpaceFromChannel(int channel)
    {
        // Places the player for UtilParam.Me.channel, using a matching "default" door trigger
        // under "men". When there is no trigger, or no "men" node, the stored player transform of
        // that channel is used instead.
        NeedSetDoorTag();
        Debug.LogErrorFormat("QuickGoSpaceFromChannel()");
        if (null != Util.SceneRoot)
        {
            GameObject men = CoreUtility.findGameObject(Util.SceneRoot, "men");
            if (null != men)
            {
                //0 -- dating mbs 和 5 -- menting 的门打开。
                GameObject men0 = CoreUtility.findGameObject(men, "mbs");
                GameObject men5 = CoreUtility.findGameObject(men, "5_men");
                if (null != men0)
                {
                    // Disabling these MeshColliders lets the player pass through the mbs and 5_men
                    // doors.
                    MeshCollider boxCollider4 = men0.GetComponent<MeshCollider>();
                    if (null != boxCollider4)
                    {
                        boxCollider4.enabled = false;
                    }
                }
                if (null != men5)
                {
                    MeshCollider boxCollider5 = men5.GetComponent<MeshCollider>();
                    if (null != boxCollider5)
                    {
                        boxCollider5.enabled = false;
                    }
                }


                Debug.LogErrorFormat("men");
                List<Transform> default_list = new List<Transform>();
                for (int i = 0; i < men.transform.childCount; ++i)
                {
                    Transform child = men.transform.GetChild(i);
                    // Check-in points are the children of "men" whose name contains "default" and
                    // whose layer is DoorTrigger.
                    if (child.name.Contains("default") && child.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {
                        default_list.Add(child);
                    }
                }
                if (default_list.Count==0)
                {
                    TbTransInfo_InChannel transInfo = TbAssetsManager.Singleton.AskToGet_PlayerTransInfo(UtilParam.Me.channel);
                    Debug.LogErrorFormat("AskToGet_PlayerTransInfo,{0}", transInfo != null ? transInfo.Pos.ToString() : "null");
                    if (transInfo != null)
                    {
                        CharacterController controller = Util.PlayerRoot.GetComponent<CharacterController>();
                        Util.PlayerRoot.transform.position = transInfo.Pos;
                        UtilParam.Me.originPlayerPosition = transInfo.Pos;
                        Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, transInfo.Rot.y, 0);
                        Util.PlayerRoot.transform.localScale = Vector3.one;
                        // Yaw is applied to the player root and pitch to the camera, which is
                        // raised to the configured play height.
                        Util.MainCameraObj.transform.localPosition = new Vector3(0, UtilParam.Me.playHigh, 0);
                        Util.MainCameraObj.transform.localRotation = Quaternion.Euler(transInfo.Rot.x, 0, 0);
                        Util.PlayerRoot.SetActive(true);
                    }
                }
                else
                {
                    for (int i = 0; i < default_list.Count; ++i)
                    {
                        // The channel id is the text after the last '-', or the whole name when
                        // there is no '-'; for example, "default-3" gives 3.
                        int index = default_list[i].name.LastIndexOf('-');
                        string idString = string.Empty;
                        if (-1 == index)
                            idString = default_list[i].name;
                        else
                        {
                            idString = default_list[i].name.Substring(index + 1, default_list[i].name.Length - index - 1);
                        }
                        int idInt = -1;
                        int.TryParse(idString, out idInt);
                        if (-1 != idInt)
                        {
                            if (UtilParam.Me.channel == idInt)
                            {
                                // For channel 0 the stored player position is preferred, and a
                                // mismatch with the marker is logged; other channels use the
                                // marker position.
                                if (idInt == 0)
                                {
                                    //从交换大厅内读取check-in到坐标点
                                    TbTransInfo_InChannel transInfo = TbAssetsManager.Singleton.AskToGet_PlayerTransInfo(UtilParam.Me.channel);
                                    if (transInfo != null)
                                    {
                                        if (transInfo.Pos != default_list[i].transform.position)
                                        {
                                            Debug.LogError("大厅位置不对！！！");
                                        }
                                        Util.PlayerRoot.transform.position = transInfo.Pos;
                                    }
                                    else
                                    {
                                        Util.PlayerRoot.transform.position = default_list[i].transform.position;
                                    }
                                }
                                else
                                {
                                    Util.PlayerRoot.transform.position = default_list[i].transform.position;
                                }
                                // The chosen position is saved as originPlayerPosition. Rotation,
                                // scale and camera are then set as in the stored-transform case,
                                // and the search stops at the first match.
                                UtilParam.Me.originPlayerPosition = Util.PlayerRoot.transform.position;

                                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, default_list[i].transform.eulerAngles.y, 0);
                                Util.PlayerRoot.transform.localScale = Vector3.one;
                                Util.MainCameraObj.transform.localPosition = new Vector3(0, UtilParam.Me.playHigh, 0);
                                Util.MainCameraObj.transform.localRotation = Quaternion.Euler(default_list[i].transform.eulerAngles.x, 0, 0);
                                Util.PlayerRoot.SetActive(true);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                //从交换大厅内读取check-in到坐标点
                TbTransInfo_InChannel transInfo = TbAssetsManager.Singleton.AskToGet_PlayerTransInfo(UtilParam.Me.channel);
                Debug.LogErrorFormat("not men :{0}", transInfo != null ? transInfo.Pos.ToString() : "null");
                if (transInfo != null)
                {
                    CharacterController controller = Util.PlayerRoot.GetComponent<CharacterController>();
                    Util.PlayerRoot.transform.position = transInfo.Pos;
                    UtilParam.Me.originPlayerPosition = transInfo.Pos;
                    Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, transInfo.Rot.y, 0);
                    Util.PlayerRoot.transform.localScale = Vector3.one;
                    Util.MainCameraObj.transform.localPosition = new Vector3(0, UtilParam.Me.playHigh, 0);
                    Util.MainCameraObj.transform.localRotation = Quaternion.Euler(transInfo.Rot.x, 0, 0);
                    Util.PlayerRoot.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Runs when the empty scene has loaded: it switches to landscape, prepares colliders, markers
    /// and the player, and then starts the work for the selected start option.
    /// </summary>
    private void On_TbEmptyScene_Rep_Obj_LoadScene_Completed(TbEmptyScene_Rep_Obj whichEmptyScene, bool wasDownloadOnly, bool isLoaded)
    {
        // Clearing isAttached allows the next AttachedOrAttachInWhichChannel call to run its pass.
        isAttached = false;
        if (Util.UIRootObject != null)
        {
            designconvert writecomponent = Util.UIRootObject.GetComponent<designconvert>();
        }

        UIManagerController.Me.ShowPanel(TypeOfPanel.EasyTouchControls.ToString());
        UnityEngine.Debug.LogErrorFormat("whichEmptyScene.P_ID:{0},{1}", whichEmptyScene.P_ID, MainLogic.Instance.vipId);
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        // Landscape needs the width to be the larger side. A resolution captured in portrait, for
        // example 1080x2340, is set as 2340x1080; one captured in any other orientation is used as
        // it is.
        if (beforeDir == 0)
            Screen.SetResolution(beforeResolution.height, beforeResolution.width, true);
        else
            Screen.SetResolution(beforeResolution.width, beforeResolution.height, true);
        CloseDownLoadScenePanel();
        // Every scene starts in ChannelAll, with spaceName following the channel and no channel
        // marked as requested.
        UtilParam.Me.channel = (byte)MarkChannel.ChannelAll;
        UtilParam.Me.spaceName = UtilParam.Me.channel;
        load_res_states_dict.Clear();
        Util.SceneRoot = whichEmptyScene.P_MainAssetObject;

        if (!String.IsNullOrEmpty(MainLogic.Instance.vipId))
        {
            TbHomeBarNativeObj.Singleton.Tb_U2A_OnUnityLoaded();
        }
        if (null != Util.SceneRoot)
        {
            Debug.LogErrorFormat("after Tb_U2A_OnUnityLoaded");
            // Each box and mesh collider gets a tap or trigger component chosen by its layer:
            // Wall, Floor, Ceiling, DoorTrigger or Curtain. The object of every mesh collider also
            // gets FixedRender.
            BoxCollider[] boxColliders = Util.SceneRoot.GetComponentsInChildren<BoxCollider>();
            MeshCollider[] meshColliders = Util.SceneRoot.GetComponentsInChildren<MeshCollider>();
            for (int i = 0; i < boxColliders.Length; i++)
            {
                if (boxColliders[i].gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    boxColliders[i].gameObject.AddComponent<WallTapMe>();
                }
                else if (boxColliders[i].gameObject.layer == LayerMask.NameToLayer("Floor"))
                {
                    boxColliders[i].gameObject.AddComponent<FloorTapMe>();
                }
                else if (boxColliders[i].gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                {
                    boxColliders[i].gameObject.AddComponent<CeilingTapMe>();
                }
                else if (boxColliders[i].gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                {
                    boxColliders[i].gameObject.AddComponent<DoorTrigger>();
                }
                else if (boxColliders[i].gameObject.layer == LayerMask.NameToLayer("Curtain"))
                {
                    boxColliders[i].gameObject.AddComponent<CurtainTapMe>();
                }
            }

            for (int i = 0; i < meshColliders.Length; i++)
            {
                if (meshColliders[i].gameObject.layer == LayerMask.NameToLayer("Wall"))
                {
                    meshColliders[i].gameObject.AddComponent<WallTapMe>();
                }
                else if (meshColliders[i].gameObject.layer == LayerMask.NameToLayer("Floor"))
                {
                    meshColliders[i].gameObject.AddComponent<FloorTapMe>();
                }
                else if (meshColliders[i].gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                {
                    meshColliders[i].gameObject.AddComponent<CeilingTapMe>();
                }
                else if (meshColliders[i].gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                {
                    meshColliders[i].gameObject.AddComponent<DoorTrigger>();
                }
                else if (meshColliders[i].gameObject.layer == LayerMask.NameToLayer("Curtain"))
                {
                    meshColliders[i].gameObject.AddComponent<CurtainTapMe>();
                }
                meshColliders[i].gameObject.AddComponent<FixedRender>();
            }

            // Makes sure an IntelligenceLayout exists on TbSceneMarkers, or on the scene root when
            // that node is missing, because IntelliNewProduct and the layout steps look for it
            // there.
            GameObject sceneMarkers = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
            if (null == sceneMarkers)
            {
                sceneMarkers = Util.SceneRoot;
            }
            if (null != sceneMarkers)
            {
                ProductMarkerInfo[] MarkerInfos = sceneMarkers.transform.GetComponentsInChildren<ProductMarkerInfo>();
                IntelligenceLayout intelligenceLayoutScript = sceneMarkers.GetComponent<IntelligenceLayout>();
                if (null == intelligenceLayoutScript)
                {
                    intelligenceLayoutScript = sceneMarkers.AddComponent<IntelligenceLayout>();
                }
            }
            else
            {
                IntelligenceLayout intelligenceLayoutScript = Util.SceneRoot.GetComponent<IntelligenceLayout>();
                if (null == intelligenceLayoutScript)
                {
                    intelligenceLayoutScript = Util.SceneRoot.AddComponent<IntelligenceLayout>();
                }
            }



            if (null != Util.PlayerRoot)
            {
                CharacterController controller = Util.PlayerRoot.GetComponent<CharacterController>();
                if (null != controller)
                {
                    // A 70-degree slope limit lets the character controller climb steeper surfaces
                    // than Unity's default of 45.
                    controller.slopeLimit = 70;
                }
            }

            UtilToolFunction.CheckDoorHeight();
            NewPlaneForPlayer();
        }

        // Player placement relies on the colliders and door tags prepared above and on the channel
        // having been set to ChannelAll.
        QuickGoSpaceFromChannel((int)UtilParam.Me.channel);

        // MainRootObj is shown and EntityRoot hidden once the scene is in place.
        Util.MainRootObj.SetActive(true);
        Util.EntityRoot.SetActive(false);

        //切换场景时检测场景材质shader及显示物体
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // Shader and skybox checks run in the editor only, and any exception is swallowed so
            // the load continues.
            try
            {
                UtilToolFunction.CompleteRenderMaterialShader(Util.SceneRoot, "SceneRoot -- " + Util.SceneRoot.name);
                UtilToolFunction.OnCompleteSkybox();
            }
            catch (Exception)
            {
            }
        }

        switch (UtilParam.Me.startOption)
        {
            case Start3DSceneOption.Start_DesignSet:
            case Start3DSceneOption.Start_MyWorks:
                {
                    UtilParam.Me.opeAddEntity = AddEntityPattern.StardardOpe;
                    currentSceneID = whichEmptyScene.P_ID;
                    // For design sets and my works, the products of the current channel are
                    // counted and requested; the panel appears only if there is at least one. If
                    // the request is refused, the panel closes, completion is announced as
                    // Start_DesignSet and the theme data is loaded. Otherwise
                    // onDesignSetLoadAllProductsInChannelFinished finishes the load later.
                    count = TbAssetsManager.Singleton.AskToGet_ProductCounts_InChannl(UtilParam.Me.channel);
                    List<TbProduct_Rep_Obj> allProductInBigHall = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(UtilParam.Me.channel);
                    sum = 0;
                    timeoutCount = 1;

                    timeout = timeoutAll;
                    timeout_count = 0;
                    if (0 != count)
                        showDownloadModelPanel(true);
                    bool reqSuccess = TbAssetsManager.Singleton.AskTo_DownloadAndLoad_Products_InChannel((int)UtilParam.Me.channel, false, false);
                    if (!reqSuccess)
                    {
                        CloseDownLoadPanel();
                        if (null != UtilGlobalEvent.Me)
                            UtilGlobalEvent.Me.TriggerEvent(((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity), Start3DSceneOption.Start_DesignSet);
                        try
                        {
                            if (null != Me)
                            {
                                Me.LoadIntelliThemeData();
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogErrorFormat("LoadIntelliThemeData function throw exception,what:{0}", e.Message);
                        }
                    }
                    else
                    {
                        // Stays set until onDesignSetLoadAllProductsInChannelFinished clears it.
                        DownloadAndLoad_Products_InChannel = true;
                    }
                }
                break;
            case Start3DSceneOption.Start_EmptyScene:
                {
                    // Empty scenes and my-home loads have no products to wait for, so the panel
                    // closes and completion is announced with the matching option.
                    UtilParam.Me.opeAddEntity = AddEntityPattern.StardardOpe;
                    CloseDownLoadPanel();
                    currentSceneID = whichEmptyScene.P_ID;
                    if (null != UtilGlobalEvent.Me)
                        UtilGlobalEvent.Me.TriggerEvent(((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity), Start3DSceneOption.Start_EmptyScene);
                }
                break;
            case Start3DSceneOption.Start_LoadToMyHome:
                {
                    UtilParam.Me.opeAddEntity = AddEntityPattern.StardardOpe;
                    CloseDownLoadPanel();
                    currentSceneID = whichEmptyScene.P_ID;
                    if (null != UtilGlobalEvent.Me)
                        UtilGlobalEvent.Me.TriggerEvent(((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity), Start3DSceneOption.Start_LoadToMyHome);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 允许加载判断
    /// </summary>
    /// <param name="channelID"></param>
    /// <returns></returns>
    public bool CanLoadWhichChannel(byte channelID)
    {
        // Refuses when channelID equals the last accepted id, when less than 2 seconds of real
        // time (unaffected by timeScale) have passed since the last accepted request, or while
        // WWWHelp is still disposing. It never updates the stored id or time itself.
        if ((this.readyLoadChannelID == channelID)                              //重复ID   
            || ((Time.realtimeSinceStartup - this.lastTimeLoad) < 2f)           //2s内重复请求
            || WWWHelp.Instance.GetDisposing())                                 //清理未结束
        {
            Debug.LogError("跟踪有错误，返回，不加载" + Time.realtimeSinceStartup);
            return false;
        }
        return true;
    }
    /// <summary>
    /// 流程
    /// 1、判断加载条件
    /// 2、通知小地图无法操作
    /// 3、清理
    /// 4、加载
    /// </summary>
    /// <param name="channelID"></param>
    public void LoadWhichChannel(byte channelID)
    {
        // Applies the same three checks as CanLoadWhichChannel. On success, the id and time are
        // stored before anything else, so a load accepted at 10.0 s blocks further calls until
        // 12.0 s. The load proper runs in _LoadWhichChannel only after WWWHelp has finished
        // disposing the channel's requests.
        if ((this.readyLoadChannelID == channelID)                              //重复ID   
            || ((Time.realtimeSinceStartup - this.lastTimeLoad) < 2f)           //2s内重复请求
            || WWWHelp.Instance.GetDisposing())                                 //清理未结束
        {
            Debug.LogError("跟踪有错误，返回，不加载" + Time.realtimeSinceStartup);
            return;
        }

        lastTimeLoad = Time.realtimeSinceStartup;
        readyLoadChannelID = channelID;
        //小地图标识
        if (DoorDenoterLogic.Me != null)
            DoorDenoterLogic.Me.gameObject.SetActive(false);
        //加载进度条
        if (LoadingPanel.Me != null)
            LoadingPanel.Me.showDesignReady();

        Debug.LogError("开始清理" + Time.realtimeSinceStartup);
        //clear entity request.
        //清除实体的请求
        WWWHelp.Instance.DisposeChannel(delegate
        {
            //execute channel count repeat,inject other pattern.
            //执行房间重复，和其他模式注入
            _LoadWhichChannel(channelID);
        });
    }

    /// <summary>
    /// 加载指定ID房间
    /// </summary>
    /// <param name="channelID">房间ID</param>
    public void _LoadWhichChannel(byte channelID)
    {
        // Clears the drag target, then does nothing if channelID is already the current channel.
        if (null != ScrollViewDrag.Me)
        {
            ScrollViewDrag.Me.rep_obj = null;
        }

        if (UtilParam.Me.channel == channelID)
        {
            Debug.LogError("重复加载！！！！！");
            return;
        }
        Debug.LogError("开始加载" + channelID);
        //切房间把新产品初始化在玩家位置
        ResetNewPlaneForPlayer();
        //房间实体物体计数
        count = TbAssetsManager.Singleton.AskToGet_ProductCounts_InChannl(channelID);
        //计数清理
        m_downloading.Clear();
        //单一模式
        UtilParam.Me.singlePattern = false;
        // Both timeout values restart for the new channel.
        sum = 0;
        timeout_count = 0;
        timeoutCount = 1;

        timeout = timeoutAll;
        //清理重复标识
        load_res_states_dict.Clear();
        //清理交换厅
        if (Scene3D.Me != null)
        {
            Scene3D.Me.visible = false;
        }
        //判断房间ID是否一致(一致时进度条置零)，房间中物体的计数，重复判断是否出现
        if (UtilParam.Me.channel == channelID || 0 == count)
        {
            Me.CloseDownLoadPanel();
            load_res_states_dict[(int)channelID] = true;
        }
        else if (0 != count)
        {
            //重复出现的情况下
            if (!load_res_states_dict.ContainsKey((int)channelID) || !load_res_states_dict[(int)channelID])
            {

                DownloadAndLoad_Products_InChannel = true;
                Util.EasyTouch.SetActive(false);
                showDownloadModelPanel(true);
                if (UIManagerController.Me != null)
                {
                    UIManagerController.Me.ClosePanel(TypeOfPanel.Scene3D.ToString());
                }
                load_res_states_dict.Clear();
                //请求成功
                load_res_states_dict[(int)channelID] = true;
                load_res_states_dict[(int)UtilParam.Me.channel] = false;

                //请求channelID的数据
                bool reqSuccess = TbAssetsManager.Singleton.AskTo_DownloadAndLoad_Products_InChannel((int)channelID, false, true);
                if (!reqSuccess)
                {
                    Debug.LogError("加载失败！" + Time.realtimeSinceStartup);
                }
            }
        }

        // The current channel and space switch even when the request was refused.
        UtilParam.Me.channel = channelID;
        UtilParam.Me.spaceName = UtilParam.Me.channel;
        //遮罩
        if (null != DoorDenoterLogic.Me)
            DoorDenoterLogic.Me.gameObject.SetActive(true);
        // An empty channel completes at once: theme data is loaded, completion is announced with
        // the current start option, and the quick-go buttons are refreshed if that view is active.
        if (0 == count)
        {
            try
            {
                if (null != Me)
                {
                    Me.LoadIntelliThemeData();
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("LoadIntelliThemeData function throw exception,what:{0}", e.Message);
            }
            if (null != UtilGlobalEvent.Me)
                UtilGlobalEvent.Me.TriggerEvent(((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity), UtilParam.Me.startOption);

            QuickGoSpaceController quickGoSpaceController = CoreUtility.findGameObjectComponent<QuickGoSpaceController>(Util.UIRootObject, "Vr3DUI/QuickGoSpace");//读取跳转协议
            if (quickGoSpaceController != null && quickGoSpaceController.gameObject.activeSelf)
            {
                quickGoSpaceController.CanGoSpaceButton();
            }
        }
        //加载大厅时，判断是户外还是中式,强制换房不执行，自己来执行
        if (on_load_channel != null)
            on_load_channel.Invoke(this, channelID);
    }
    /// <summary>
    /// Entry point for VR; it goes through the same throttling and cleanup as LoadWhichChannel.
    /// </summary>
    public void LoadWhichChannelInVr(byte channelID)
    {
        LoadWhichChannel(channelID);
    }
    /// <summary>
    /// 加载新产品
    /// </summary>
    /// <param name="pro_count"></param>
    public void AskToAdd_NewProduct(List<Add_NewProduct_Struct> pro_count)
    {
        // An empty list restores the touch controls and the 3D UI and returns without showing any
        // progress. Otherwise the batch size becomes count and Complete_NewProducts is subscribed,
        // once per call. The list is then handed over for UpdateProgress to feed to
        // LoadAdd_NewProduct on each tick.
        UtilToolFunction.CloseExtent(false);
        if (pro_count.Count == 0)
        {
            if (null != UIManagerController.Me)
            {
                UIManagerController.Me.ShowPanel(TypeOfPanel.EasyTouchControls.ToString());
                UIManagerController.Me.ShowPanel(TypeOfPanel.Scene3D.ToString());
                Util.EasyTouch.SetActive(true);
            }
            return;
        }
        GameObject selectParentObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
        if (null == selectParentObj)
        {
            selectParentObj = Util.SceneRoot;
        }
        if (selectParentObj != null)
        {
            IntelligenceLayout one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
            if (one_key_layout_scripts != null)
            {
                // Whether added products are linked to their layout markers is read from the
                // layout once, at the start of the batch.
                analysis_exist_layout = one_key_layout_scripts.analysis_exist_layout;
            }
        }

        count = pro_count.Count;
        sum = 0;
        timeout_count = 0;
        m_downloading.Clear();
        this.on_complete_callback += Complete_NewProducts;
        showDownloadModelPanel(true);
        if (pro_count.Count != 0)
        {
            need_to_load_new_product_list = pro_count;
            running_count = 0;
        }
    }

    private void LoadAdd_NewProduct()
    {
        // Called on every UpdateProgress tick, it keeps at most four requests in flight. It
        // iterates over a copy so entries can be removed from the real list, and stops once four
        // are running; the load-completed handler lowers running_count. For example, with 10
        // products queued, the first tick requests 4, and each later completion frees one slot.
        if (need_to_load_new_product_list != null && need_to_load_new_product_list.Count != 0 && running_count < 4)
        {
            List<Add_NewProduct_Struct> need_to_load_new_product_list_temp = 
                new List<Add_NewProduct_Struct>(need_to_load_new_product_list);
            foreach (var elment in need_to_load_new_product_list_temp)
            {
                if (!m_downloading.ContainsKey(elment.productId))
                {
                    m_downloading.Add(elment.productId, 0);
                }
                TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToAdd_NewProduct(elment.productId, elment.spaceName, (int)elment.channel, elment.pos, elment.rot, true);
                rep.P_LayoutType = elment.LayoutType;
                // When linking is on, the marker data and its marker script are marked used, and
                // the marker ID is set from the new product's P_ID, which must parse as an int.
                if (elment.layout_info != null && analysis_exist_layout)
                {
                    elment.layout_info.item_rep_obj = rep;
                    elment.layout_info.hadUsed = true;
                    elment.layout_info.marker_scripts.hadUsed = true;
                    elment.layout_info.marker_scripts.ID = int.Parse(rep.P_ID);
                    elment.layout_info.item_rep_obj.P_LayoutType = elment.LayoutType;
                }
                need_to_load_new_product_list.Remove(elment);
                running_count++;
                if (running_count >= 4)
                    break;
            }
        }
    }

    /// <summary>
    /// 下载商品缩至右上角
    /// </summary>
    /// <param name="top_right"></param>
    public void showDownloadModelPanel(bool top_right = true)
    {
        // Shows the panel centred and, when top_right is true, slides it toward the corner after
        // 0.5 s.
        showSingleDownloadModelPanel();
        MoveToTopRight(top_right);
    }
    /// <summary>
    /// 下载商品缩至左边
    /// </summary>
    public void showDownloadModelPanelToLeft()
    {
        showSingleDownloadModelPanel();
        CanvasGroup canvas = download.GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        RectTransform canvas1 = download.GetComponent<RectTransform>();
        // Places the panel half a screen width plus 200 to the left of centre, for example -1160
        // on a screen 1920 pixels wide. Screen.width is in pixels, so the result depends on the
        // canvas scaling.
        canvas1.anchoredPosition3D = new Vector3(-(Screen.width / 2f + 200f), 0, 0);
    }

    public void showSingleDownloadModelPanel()
    {
        // The timer is removed before it is added, so repeated calls still leave a single 0.02 s
        // UpdateProgress timer. Any running slide is stopped, and the panel is reset to the
        // centre, at full alpha, at 0%.
        if (null != UtilGlobalTimer.Me)
        {
            UtilGlobalTimer.Me.RemoveTimer(this.UpdateProgress);
            UtilGlobalTimer.Me.AddTimer(0.02f, this.UpdateProgress);
        }
        NewProductStates = true;
        visible = true;
        download.SetActive(true);
        if (null != UtilGlobalTimer.Me)
            UtilGlobalTimer.Me.RemoveTimer(this.MoveShowDownloadModelPanelAnimator);
        CanvasGroup canvas = download.GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        RectTransform canvas1 = download.GetComponent<RectTransform>();
        canvas1.anchoredPosition3D = new Vector3(0, 0, 0);
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
        GameObject downloadProgress = CoreUtility.findGameObject(download, "DownloadProgress");
        downloadProgress.SetActive(true);
        detail.text = "加载设计中.";
        percent.text = Convert.ToString(Mathf.Floor(0 * 100));
        percentImg.fillAmount = 0;
    }

    private void MoveToTopRight(bool top_right)
    {
        // Resets the animation state now and again after 0.5 s. The slide starts only if the panel
        // is still shown at that point, so a load that finishes within half a second never slides.
        if (top_right && null != UtilGlobalTimer.Me)
        {
            newCanvasGroup = 1;
            newPosition = Vector3.zero;
            setXY = Vector3.zero;
            UtilGlobalTimer.Me.AddOnceTimer(0.5f, delegate
            {
                //下载界面仍然显示
                if (download.activeSelf)
                {
                    newCanvasGroup = 1;
                    newPosition = Vector3.zero;
                    setXY = Vector3.zero;
                    UtilGlobalTimer.Me.AddTimer(0.02f, MoveShowDownloadModelPanelAnimator);
                }
            });
        }
    }

    /// <summary>
    /// 设计图已经下载，但资源未下载
    /// </summary>
    public void showDesignReady()
    {
        // Shows the centred panel at 0% while the design data is being prepared. Unlike
        // showSingleDownloadModelPanel, it starts no UpdateProgress timer.
        NewProductStates = true;
        visible = true;
        download.SetActive(true);
        if (null != UtilGlobalTimer.Me)
            UtilGlobalTimer.Me.RemoveTimer(this.MoveShowDownloadModelPanelAnimator);
        CanvasGroup canvas = download.GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        RectTransform canvas1 = download.GetComponent<RectTransform>();
        canvas1.anchoredPosition3D = new Vector3(0, 0, 0);
        CoreUtility.findGameObject(this.gameObject, "background").SetActive(false);
        GameObject downloadProgress = CoreUtility.findGameObject(download, "DownloadProgress");
        downloadProgress.SetActive(true);
        detail.text = "数据准备中";
        percent.text = Convert.ToString(Mathf.Floor(0 * 100));
        percentImg.fillAmount = 0;

    }



    public void ShowNewProductDownLoadPanel(bool singleView = false)
    {
        // Skipped while a product progress view is already showing. With count set to 1, the first
        // loaded product makes sum 1 and progress 1, which fires CloseNewProductDownLoadPanel
        // through on_complete_callback.
        if (NewProductStates)
            return;
        count = 1;
        sum = 0;
        timeout_count = 0;
        this.on_complete_callback += CloseNewProductDownLoadPanel;
        showDownloadModelPanel(true);
        Debug.LogError("isDownLoadRegestEvent +" + isDownLoadRegestEvent);
    }

    /// <summary>
    /// Ensures AttachedOrAttachInWhichChannel runs one pass per load. It is cleared when a scene or
    /// channel load finishes and by LoadisAttached.
    /// </summary>
    private bool isAttached = false;

    public void CloseNewProductDownLoadPanel()
    {
        // Removing itself from on_complete_callback during the invocation is allowed: the delegate
        // being invoked is a fixed snapshot, so the current call still completes.
        if (null != ScrollViewDrag.Me)
        {
            ScrollViewDrag.Me.isDownLoadProduct = false;
        }

        this.on_complete_callback -= CloseNewProductDownLoadPanel;

        if (null != UtilGlobalTimer.Me)
            UtilGlobalTimer.Me.RemoveTimer(this.CloseNewProductDownLoadPanel);
        CloseDownLoadPanel();
    }
    /// <summary>
    /// 产品完成后
    /// </summary>
    public void Complete_NewProducts()
    {
        // Ends a batch add. It clears the batch list, the in-flight count, and the wall selector's
        // pending callback and list, then stops progress tracking and closes the panel. Finally it
        // restores the 3D UI, schedules the attach pass for 1 s later, and lets the layout record
        // the scene's existing entities.
        this.on_complete_callback -= Complete_NewProducts;
        WallSelectController.Singleton.on_complete_callback = null;
        WallSelectController.Singleton.need_load_wall_id_list = null;
        need_to_load_new_product_list = null;
        running_count = 0;
        analysis_exist_layout = false;

        Clear3DUpdateData();
        CloseDownLoadPanel();
        if (UIManagerController.Me != null)
        {
            UIManagerController.Me.ShowPanel(TypeOfPanel.EasyTouchControls.ToString());
            UIManagerController.Me.ShowPanel(TypeOfPanel.Scene3D.ToString());
        }
        if (Scene3D.Me != null)
        {
            Scene3D.Me.BlockButton();
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree").transform.localScale = Vector3.one;
        }
        Util.EasyTouch.SetActive(true);

        if (null != UtilGlobalTimer.Me)
            UtilGlobalTimer.Me.AddOnceTimer(1f, delegate
               {
                   if (null != BackgroundWorker.Me)
                       BackgroundWorker.Me.StartCoroutine(AttachedOrAttachInWhichChannel());
               });
        GameObject selectParentObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
        if (null == selectParentObj)
        {
            selectParentObj = Util.SceneRoot;
        }
        if (selectParentObj != null)
        {
            IntelligenceLayout one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
            if (one_key_layout_scripts != null)
            {
                one_key_layout_scripts.LayoutExistSceneEntity();
            }
        }
    }

    /// <summary>
    /// 重新没有下载好的产品数据
    /// </summary>
    private void ReWaitDownLoadProductData()
    {
        // Polls for readyData once per second. When the data is ready, the current channel's
        // products are requested and polling stops. When a round of timeout polls runs out,
        // timeoutCount allows one more round of timeoutAll. With timeout 20 and timeoutCount 1,
        // that is two rounds of 20 polls, about 40 seconds, before the error tip appears and
        // tracking is cleared.
        timeout--;

        if (readyData)
        {
            TbAssetsManager.Singleton.AskTo_DownloadAndLoad_Products_InChannel((int)UtilParam.Me.channel);
        }
        else
        {
            if (timeout > 0)
            {
                TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(1f, ReWaitDownLoadProductData);
            }
            else
            {
                timeoutCount--;
                if (timeoutCount >= 0)
                {
                    timeout = timeoutAll;
                    TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(1f, ReWaitDownLoadProductData);
                }
                else
                {
                    resError = ResourceLoadErrorMsg._on_DownloadAndLoad_Products_Failed;
                    LoadResourceError("加载资源出错了,检查网络是否畅通!");
                    CloseDownLoadPanel();
                    if (null != UtilGlobalTimer.Me)
                        UtilGlobalTimer.Me.RemoveTimer(this.UpdateProgress);
                    Clear3DUpdateData();
                }
            }
        }
    }



    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        // Any product with a loaded object is registered with CombineUtil before the
        // single-product check runs.
        if (null != whichProductObj.P_MainAssetObject)
        {
            TSingleton<CombineUtil>.Me.AddProductToInitDataInfo(whichProductObj);
        }

        // Single-pattern products: in single pattern, only the product referenced by
        // prod_rep_in_single_pattern_list is kept; outside single pattern, every such product is
        // shut down. Products that are shut down do not count toward progress.
        if (whichProductObj.P_Single_Pro && UtilParam.Me.prod_rep_in_single_pattern_list != null)
        {
            if (UtilParam.Me.singlePattern)
            {
                if (whichProductObj != UtilParam.Me.prod_rep_in_single_pattern_list)
                {
                    whichProductObj.ShutDown_RepObj_Completely();
                    return;
                }
            }
            else
            {
                whichProductObj.ShutDown_RepObj_Completely();
                return;
            }
        }

        if (whichProductObj.Pb_IsMainGameObjectLoaded)
        {

            // A loaded product frees a batch slot, counts toward sum and leaves m_downloading.
            if (need_to_load_new_product_list != null)
                running_count--;
            sum++;
            if (m_downloading.ContainsKey(whichProductObj.P_ID))
            {
                m_downloading.Remove(whichProductObj.P_ID);
            }
            if (null != whichProductObj.P_MainAssetObject)
            {
                CoreUtility.setGameObject_layer(whichProductObj.P_MainAssetObject.transform, LayerMask.NameToLayer("Entity"));
                // In VR, the waiting indicators on the crosshair and on its instance object are
                // filled and hidden.
                if (UtilParam.Me.VrMode && null != FollowCemeraCenterCross.Me)
                {
                    if (null != ReplaceListController.Me)
                    {
                        ReplaceListController.Me.TimeOutParam();
                    }
                    GameObject waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.gameObject, "waiting");
                    if (null != waiting)
                    {
                        Image refImage = CoreUtility.findGameObjectComponent<Image>(waiting, "progress");
                        if (null != refImage)
                        {
                            refImage.fillAmount = 1;
                        }
                        waiting.SetActive(false);
                    }
                    waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.instanceObject, "waiting");
                    if (null != waiting)
                    {
                        Image refImage = CoreUtility.findGameObjectComponent<Image>(waiting, "progress");
                        if (null != refImage)
                        {
                            refImage.fillAmount = 1;
                        }
                        waiting.SetActive(false);
                    }
                }
                // A BaseTag and an IOClod are added only the first time; the tag fields are then
                // refreshed from the repository object. P_GoodSpace must name a
                // BaseTag.typeNameTag member, or Enum.Parse throws. P_SpaceName is converted with
                // Enum.ToObject, which accepts any value.
                BaseTag bt = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                if (bt == null)
                {
                    bt = whichProductObj.P_MainAssetObject.AddComponent<BaseTag>();
                    whichProductObj.P_MainAssetObject.AddComponent<IOClod>(); //added input event.
                }

                bt.ID = whichProductObj.P_ID;
                bt.typeName = (BaseTag.typeNameTag)System.Enum.Parse(typeof(BaseTag.typeNameTag), whichProductObj.P_GoodSpace);
                // 地毯 products are tagged InFloor, which the attach pass snaps using inFloorHigh.
                if (bt.typeName == BaseTag.typeNameTag.地毯 && whichProductObj.P_MainAssetObject != null)
                {
                    whichProductObj.P_MainAssetObject.transform.tag = "InFloor";
                }
                bt.channel = (byte)whichProductObj.P_Channel;
                bt.spaceName = (BaseTag.spaceNameTag)System.Enum.ToObject(typeof(BaseTag.spaceNameTag), whichProductObj.P_SpaceName);
                bt.LayoutType = whichProductObj.P_LayoutType;
                bt.catName = whichProductObj.P_ABData.P_Object_CatName;
                if (!UtilParam.Me.singlePattern)
                    UtilToolFunction.AddFingerEvent(whichProductObj.P_MainAssetObject);
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    UtilToolFunction.CompleteRenderMaterialShader(whichProductObj.P_MainAssetObject, whichProductObj.P_MainAssetObject.name);
                }
                bt.gameObject.SetActive(true);
                // Only objects tagged OnFloor have their meshes combined.
                if (bt.tag == "OnFloor")
                {
                    SimpleMeshCombine.Instance.CombineMeshes(bt.transform);
                }
            }
        }
    }



    /// <summary>
    /// Shows the scene bundle progress as text and as a floored percentage; for example, 0.456 is
    /// shown as "45".
    /// </summary>
    private void onTbEmptySceneRepObjSceneBundleDownloadProgressChanged(TbEmptyScene_Rep_Obj whichEmptyScene, string downloadingWhat, LoadingType loadingType, float prog0To1)
    {
        detail.text = downloadingWhat;
        percent.text = Convert.ToString(Mathf.Floor(prog0To1 * 100));
        percentImg.fillAmount = prog0To1;
    }
    public void DebugLog(string text)
    {
        detail.text = text;
    }


    /// <summary>
    /// Marks the design data ready, which ReWaitDownLoadProductData picks up on its next poll.
    /// </summary>
    private void OnDesignSetAllDataReadyFromInit(TbDesignSet_SceneData_Obj whichDesignSetDataObj, Tb_Rep_Base[] dataFailLoad = null)
    {
        readyData = true;
    }

    /// <summary>
    /// In VR, the two progress images are found once and cached on ReplaceListController, then both
    /// are set to the current progress.
    /// </summary>
    private void OnTbProductRepObjDownloadProgressChanged(TbProduct_Rep_Obj whichProductObj, string downloadingWhat, float prog0To1)
    {
        if (UtilParam.Me.VrMode && null != ReplaceListController.Me)
        {
            if (null == ReplaceListController.Me.progress && null != FollowCemeraCenterCross.Me)
            {
                GameObject waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.gameObject, "waiting");
                if (null != waiting)
                {
                    waiting.SetActive(true);
                    ReplaceListController.Me.progress = CoreUtility.findGameObjectComponent<Image>(waiting, "progress");
                }
            }
            if (null == ReplaceListController.Me.instance_progress && null != FollowCemeraCenterCross.Me)
            {
                GameObject waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.instanceObject, "waiting");
                if (null != waiting)
                {
                    waiting.SetActive(true);
                    ReplaceListController.Me.instance_progress = CoreUtility.findGameObjectComponent<Image>(waiting, "progress");
                }
            }
            ReplaceListController.Me.progress.fillAmount = prog0To1;
            ReplaceListController.Me.instance_progress.fillAmount = prog0To1;
        }
        if (m_downloading.ContainsKey(whichProductObj.P_ID))
        {
            m_downloading[whichProductObj.P_ID] = prog0To1;
        }
    }

    /// <summary>
    /// Finishes a channel's product load. It allows a new attach pass, stores the scene data, lets
    /// the layout record existing entities and removes empty repository objects. It then shows the
    /// first guidance step for design sets, closes the panel and announces completion as
    /// Start_DesignSet, which schedules the attach pass. Theme data is loaded and the quick-go
    /// buttons are refreshed afterwards.
    /// </summary>
    private void onDesignSetLoadAllProductsInChannelFinished(TbDesignSet_SceneData_Obj whichDesignSetDataObj, int currentChannel, TbProduct_Rep_Obj[] failedLoads)
    {
        isAttached = false;
        UtilParam.Me.sceneData = whichDesignSetDataObj;
        Debug.LogError("======================== || Load All Products In Channel:" + currentChannel + "|| ==============================");
        DownloadAndLoad_Products_InChannel = false;
        if (null != Util.SceneRoot)
        {

            GameObject selectParentObj = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
            if (null == selectParentObj)
            {
                selectParentObj = Util.SceneRoot;
            }
            if (selectParentObj != null)
            {
                IntelligenceLayout one_key_layout_scripts = selectParentObj.GetComponent<IntelligenceLayout>();
                if (one_key_layout_scripts != null)
                {
                    one_key_layout_scripts.LayoutExistSceneEntity();
                }
            }
        }
        UtilToolFunction.RemoveTbProduct_Rep_ObjWhenEmpty();

        if (UtilParam.Me.startOption == Start3DSceneOption.Start_DesignSet && null != GuidancePanel.Me)
        {
            GuidancePanel.Me.ShowGuidanceByIndex(0);
        }
        CloseDownLoadPanel();
        if (null != UtilGlobalEvent.Me)
            UtilGlobalEvent.Me.TriggerEvent(((uint)GloablEvent.CompleteLoadEmptySceneOrAllEntity), Start3DSceneOption.Start_DesignSet);
        // Goes through Me, so the panel must still exist.
        Me.LoadIntelliThemeData();
        QuickGoSpaceController quickGoSpaceController = CoreUtility.findGameObjectComponent<QuickGoSpaceController>(Util.UIRootObject, "Vr3DUI/QuickGoSpace");//读取跳转协议
        if (quickGoSpaceController != null && quickGoSpaceController.gameObject.activeSelf)
        {
            quickGoSpaceController.CanGoSpaceButton();
        }
    }

    /// <summary>
    /// 处理作品上传数据
    /// </summary>
    public void LoadIntelliThemeData()
    {
        // Ensures a designconvert component on the UI root, starts it, and uploads the player's
        // position with a height of 2; every branch of the switch leaves the height at 2. A player
        // root is required.
        if (Util.UIRootObject != null)
        {
            designconvert writecomponent = Util.UIRootObject.GetComponent<designconvert>();
            if (null == writecomponent)
            {
                writecomponent = Util.UIRootObject.AddComponent<designconvert>();
            }
            Debug.LogErrorFormat("----------------------------Design_upload-------------------------------------------------");
            writecomponent.design_Start();

            float height = 2f;
            switch (UtilParam.Me.designWorkIdOrEmptySceneId)
            {
                case "869":
                case "791":
                case "745":
                case "750":
                case "763":
                    height = 2f;
                    break;
            }
            writecomponent.Design_upload(Util.PlayerRoot.transform.position, height);
        }
    }

    /// <summary>
    /// Snaps a channel's OnCeiling products to the ceiling. From 1 unit below each object, a ray is
    /// cast up and then down, each up to 20 units on the Ceiling layer, and the first hit plus
    /// onCeilingHigh becomes the new position. Products with other tags are left where they are.
    /// </summary>
    private void AfterCompleteChannelCallback(int currentChannel)
    {
        List<TbProduct_Rep_Obj> products = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(currentChannel);
        if (null != products)
        {
            for (int i = 0; i < products.Count; ++i)
            {
                if (products[i].P_MainAssetObject == null)
                    continue;
                switch (products[i].P_MainAssetObject.tag)
                {
                    case "OnCeiling":
                        Ray r1 = new Ray(products[i].P_MainAssetObject.transform.position + new Vector3(0, -1f), Vector3.up);
                        Ray r2 = new Ray(products[i].P_MainAssetObject.transform.position + new Vector3(0, -1f), Vector3.down);
                        RaycastHit hit;
                        if (Physics.Raycast(r1, out hit, timeoutAll, 1 << LayerMask.NameToLayer("Ceiling")) || Physics.Raycast(r2, out hit, timeoutAll, 1 << LayerMask.NameToLayer("Ceiling")))
                        {
                            products[i].P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                        }
                        break;
                    case "OnDesk":
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// For empty scenes, the first guidance step is shown as soon as the scene bundle has
    /// downloaded; GuidancePanel.Me must exist.
    /// </summary>
    private void TbEmptyScene_Rep_Obj__on_TbEmptyScene_Rep_Obj_SceneBundle_DownLoaded(TbEmptyScene_Rep_Obj whichEmptyScene)
    {
        if (UtilParam.Me.startOption == Start3DSceneOption.Start_EmptyScene)
        {
            GuidancePanel.Me.ShowGuidanceByIndex(0);
        }
    }

    void UpdateProgress()
    {
        // Runs on the 0.02 s timer while the panel is shown. It first lets LoadAdd_NewProduct
        // request more batch items, then computes the progress.
        LoadAdd_NewProduct();

        float p = 0;
        // With count items expected, progress is the finished items plus the summed partial
        // downloads, both divided by count. For example, count 4, sum 1 and two downloads at 0.5
        // and 0.3 give 1/4 + 0.8/4 = 0.45, shown as 45. With count 0, the externally fed
        // loadingProgress is used instead.
        if (count != 0)
        {
            foreach (KeyValuePair<string, float> item in m_downloading)
            {
                p += item.Value;
            }
            if (m_downloading.Count != 0)
            {
                p /= count;
            }
            p = sum / (float)count + p;
        }
        else
        {
            p = loadingProgress;
        }
        if (p > 1) p = 1;
        else if (p < 0) p = 0;
        // Any movement of the bar resets timeout_count.
        if (percentImg.fillAmount != p)
        {
            timeout_count = 0;
        }
        percentImg.fillAmount = p;
        percent.text = Convert.ToString(Mathf.Floor(p * 100));
        // At 100% the completion handlers run; the handlers in this class close the panel, which
        // removes this timer.
        if (p >= 1 && null != on_complete_callback)
        {
            on_complete_callback();
            isLoading = false;
        }
    }

    public void Clear3DUpdateData()
    {
        // Drops every tracked download and counter, and stops both the progress timer and any
        // pending ReWaitDownLoadProductData poll.
        m_downloading.Clear();
        count = 0;
        sum = 0;
        timeout_count = 0;
        if (null != UtilGlobalTimer.Me)
        {
            UtilGlobalTimer.Me.RemoveTimer(this.UpdateProgress);
            UtilGlobalTimer.Me.RemoveTimer(this.ReWaitDownLoadProductData);
        }
    }
    /// <summary>
    /// 通知主动切换房间有数据，下次请求数据点击房间后要加上判断
    /// </summary>
    public void LoadisAttached()
    {
        // Allows the next AttachedOrAttachInWhichChannel call to run its pass again.
        isAttached = false;
    }
    public IEnumerator AttachedOrAttachInWhichChannel()
    {
        // Runs one pass per load: the flag is set before anything else, and is cleared only when a
        // load finishes or LoadisAttached is called. The door denoter is shown through
        // DoorDenoterLogic when it exists, otherwise as the DoorDenoter child of Scene3D.
        if (isAttached)
        {
            yield break;
        }
        isAttached = true;
        if (null != DoorDenoterLogic.Me)
        {
            Debug.LogErrorFormat("-------------------------AttachedOrAttachInWhichChannel()-------------------------");

            DoorDenoterLogic.Me.gameObject.SetActive(true);
            DoorDenoterLogic.Me.enabled = true;
        }
        else if (null != Scene3D.Me)
        {
            Debug.LogErrorFormat("-------------------------AttachedOrAttachInWhichChannel()-------------------------");
            GameObject doorDenoter = CoreUtility.findGameObject(Scene3D.Me.gameObject, "DoorDenoter");
            if (null != doorDenoter)
            {
                doorDenoter.SetActive(true);
            }
        }
        // A copy of the product list is walked, so products added or removed during the yields do
        // not disturb the loop. Each product with an object waits one frame before it is handled,
        // which spreads the raycasts over frames, and is skipped if it was destroyed in the
        // meantime.
        List<TbProduct_Rep_Obj> all_load_channel_products = TbAssetsManager.Singleton.AskToGet_AllProductsLists();
        if (all_load_channel_products == null || all_load_channel_products.Count == 0)
        {
            yield break;
        }
        Ray ray = new Ray();
        ray.direction = Vector3.down;
        // -100 marks that no floor height has been found yet; refCount counts successful floor
        // hits.
        float floor_height_in_world = -100;
        int refCount = 0;

        List<TbProduct_Rep_Obj> temp_all_load_channel_products = new List<TbProduct_Rep_Obj>();
        temp_all_load_channel_products.AddRange(all_load_channel_products);
        foreach (TbProduct_Rep_Obj one_product in temp_all_load_channel_products)
        {
            if (null != one_product.P_MainAssetObject)
            {
                yield return null;

                if (one_product == null || one_product.P_MainAssetObject==null)
                {
                    continue;
                }

                RaycastHit hit;
                switch (one_product.P_MainAssetObject.tag)
                {
                    case "OnFloor":
                        // OnFloor items are dropped onto the floor with a 1.5-unit ray cast down
                        // from 1 unit above, but only until two floor hits have been found; later
                        // OnFloor items keep their position. Heights within 0.0001 of 0 are stored
                        // as exactly 0.
                        if ((floor_height_in_world == -100 || refCount < 2))
                        {
                            ray.origin = one_product.P_MainAssetObject.transform.position + Vector3.up;
                            ray.direction = Vector3.down;
                            if (Physics.Raycast(ray, out hit, 1.5f, 1 << LayerMask.NameToLayer("Floor")))
                            {
                                refCount++;
                                floor_height_in_world = hit.point.y;
                                if (Mathf.Abs(floor_height_in_world) < 0.0001f)
                                {
                                    floor_height_in_world = 0;
                                }
                                one_product.P_MainAssetObject.transform.position = new Vector3(one_product.P_MainAssetObject.transform.position.x,
                             floor_height_in_world, one_product.P_MainAssetObject.transform.position.z) + TSingleton<UtilParam>.Me.onFloorHigh;
                            }
                        }
                        break;
                    case "OnWall":
                        // OnWall: after the frame ends, a 2-unit ray cast from 1 unit in front of
                        // the object back along -forward finds the wall, and the object is placed
                        // onWallWidth in front of the hit.
                        yield return new WaitForEndOfFrame();
                        ray.origin = one_product.P_MainAssetObject.transform.position + one_product.P_MainAssetObject.transform.forward * Vector3.up.y;
                        ray.direction = -one_product.P_MainAssetObject.transform.forward;
                        if (Physics.Raycast(ray, out hit, 2f, 1 << LayerMask.NameToLayer("Wall")))
                        {
                            one_product.P_MainAssetObject.transform.position = hit.point + one_product.P_MainAssetObject.transform.forward * TSingleton<UtilParam>.Me.onWallWidth;
                        }
                        break;
                    case "OnDesk":
                        // OnDesk: the product, and any 重属 items found under it, are moved to the
                        // SelectedEntity layer so the Entity raycasts skip them. A 0.3-unit ray
                        // cast down from 0.15 above then looks for a supporting entity. A support
                        // that is not 重属 becomes the parent, and the product sits at the hit plus
                        // onDeskHigh. All moved objects return to the Entity layer.
                        List<GameObject> set_layer_product = new List<GameObject>();
                        set_layer_product.Add(one_product.P_MainAssetObject);
                        CoreUtility.setGameObject_layer(one_product.P_MainAssetObject.transform, LayerMask.NameToLayer("SelectedEntity"));
                        yield return new WaitForEndOfFrame();
                        ray.origin = one_product.P_MainAssetObject.transform.position + new Vector3(0, 0.15f, 0);
                        ray.direction = Vector3.down;
                        bool find_position = false;
                        // Walks down through stacked 重属 items, collecting each one and moving it
                        // out of the Entity layer. The walk ends when a non-重属 entity is hit,
                        // which counts as a found position, or when a hit has no BaseTag.
                        while (Physics.Raycast(ray, out hit, 0.3f, 1 << LayerMask.NameToLayer("Entity")))
                        {
                            BaseTag baseParentTag = hit.collider.gameObject.GetComponentInParent<BaseTag>();
                            if (null != baseParentTag)
                            {
                                if (baseParentTag.typeName == BaseTag.typeNameTag.重属)
                                {
                                    set_layer_product.Add(baseParentTag.gameObject);
                                    CoreUtility.setGameObject_layer(baseParentTag.gameObject.transform, LayerMask.NameToLayer("SelectedEntity"));
                                    ray.origin = baseParentTag.gameObject.transform.position + Vector3.up;
                                    ray.direction = Vector3.down;
                                }
                                else
                                {
                                    find_position = true;
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // A final ray from the last origin attaches the product to a non-重属
                        // support, if one is hit.
                        if (Physics.Raycast(ray, out hit, 0.3f, 1 << LayerMask.NameToLayer("Entity")))
                        {
                            BaseTag baseParentTag = hit.collider.gameObject.GetComponentInParent<BaseTag>();
                            if (null != baseParentTag && baseParentTag.typeName != BaseTag.typeNameTag.重属)
                            {
                                UtilToolFunction.AttachGameObject(one_product.P_MainAssetObject, baseParentTag.gameObject);
                                one_product.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onDeskHigh;
                            }
                        }

                        // When the walk found a support, each collected object is attached to the
                        // entity under the last hit and placed on it.
                        foreach (GameObject product_item in set_layer_product)
                        {
                            if (find_position)
                            {
                                BaseTag baseParentTag = hit.collider.gameObject.GetComponentInParent<BaseTag>();
                                if (null != baseParentTag)
                                {
                                    UtilToolFunction.AttachGameObject(product_item, baseParentTag.gameObject);
                                    product_item.transform.position = hit.point + TSingleton<UtilParam>.Me.onDeskHigh;
                                }
                            }
                            CoreUtility.setGameObject_layer(product_item.transform, LayerMask.NameToLayer("Entity"));
                        }
                        break;
                    case "OnCeiling":
                        // OnCeiling: a 2-unit ray cast up from 1 unit below the object finds the
                        // ceiling, and the object moves to the hit plus onCeilingHigh.
                        ray.origin = one_product.P_MainAssetObject.transform.position + Vector3.down;
                        ray.direction = Vector3.up;
                        if (Physics.Raycast(ray, out hit, 2f, 1 << LayerMask.NameToLayer("Ceiling")))
                        {
                            one_product.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                        }
                        break;
                    case "InFloor":
                        // InFloor: handled like OnFloor for the first two hits, but later InFloor
                        // items reuse the last floor height found, offset by inFloorHigh.
                        if ((floor_height_in_world == -100 || refCount < 2))
                        {
                            ray.origin = one_product.P_MainAssetObject.transform.position + Vector3.up;
                            ray.direction = Vector3.down;
                            if (Physics.Raycast(ray, out hit, 1.5f, 1 << LayerMask.NameToLayer("Floor")))
                            {
                                refCount++;
                                floor_height_in_world = hit.point.y;
                                if (Mathf.Abs(floor_height_in_world) < 0.0001f)
                                {
                                    floor_height_in_world = 0;
                                }
                                one_product.P_MainAssetObject.transform.position = new Vector3(one_product.P_MainAssetObject.transform.position.x,
                             floor_height_in_world, one_product.P_MainAssetObject.transform.position.z) + TSingleton<UtilParam>.Me.inFloorHigh;
                            }
                        }
                        else
                        {
                            one_product.P_MainAssetObject.transform.position = new Vector3(one_product.P_MainAssetObject.transform.position.x,
                             floor_height_in_world, one_product.P_MainAssetObject.transform.position.z) + TSingleton<UtilParam>.Me.inFloorHigh;
                        }
                        break;
                    case "OnWindow":
                        break;
                    case "OnWindowFloor":
                        break;
                    default:
                        break;
                }
            }
        }
        yield break;
    }
    public void Reset()
    {
        // Sets a resolution whose width and height match the current orientation. With a portrait
        // capture of 1080x2340, portrait keeps 1080x2340 and landscape uses 2340x1080; a capture
        // made in any other orientation is handled the opposite way.
        if (beforeDir == 0)
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
                Screen.SetResolution(beforeResolution.width, beforeResolution.height, true);
            else
                Screen.SetResolution(beforeResolution.height, beforeResolution.width, true);
        }
        else
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
                Screen.SetResolution(beforeResolution.height, beforeResolution.width, true);
            else
                Screen.SetResolution(beforeResolution.width, beforeResolution.height, true);
        }

    }

    public bool TryGetP_AB_Data(string p)
    {
        // True if the key, either a product P_ID or a "mat_"-prefixed material id, is still
        // tracked as downloading.
        if (m_downloading.ContainsKey(p))
        {
            return true;
        }
        return false;
    }

    public void ShowProgress(WWW2 www)
    {
    }
}
