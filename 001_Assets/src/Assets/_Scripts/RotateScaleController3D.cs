/*
 * Orbits a camera around a product and drives an NGUI thumbnail list for swapping the product's
 * model or texture. Framing puts CameraRoot at the object's computed center and moves MainCamera
 * back along local z by Dis. That sets the zoom limits and turns on isStart. From then on each
 * Update converts mouse or touch input into smoothed speeds, yaws Product, pitches CameraRoot,
 * dollies MainCamera, and clamps pitch and distance. The list cells come from either a goods list
 * or a material bundle list. A click asks the asset manager for a new model, or loads a texture
 * bundle onto the renderer last hit by a raycast. Completions arrive through static events that
 * InitData(BaseTag) subscribes to and OnDisable removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Network.MessageReceive;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine.EventSystems;
using Oblavel.HomeBarNative;
using com.welvilin;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// 旋转缩放 控制器
/// </summary>
public class RotateScaleController3D : MonoBehaviour, IPointerDownHandler
{
    #region FieldDefination



    /// <summary>
    /// The _min max offset.
    /// 用于计算相机的最小距离与最大距离
    /// </summary>
    private const float _minMaxOffset = 0.75f;

    /// <summary>
    /// 控制模式
    /// </summary>
    public ControlType ControlType;

    /// <summary>
    /// 模型对象
    /// </summary>
    public Transform Product;

    /// <summary>
    /// 相机根节点
    /// </summary>
    public Transform CameraRoot;

    /// <summary>
    /// 主相机
    /// </summary>
    public Transform MainCamera;
    public Transform mojingmain;

    public Mojing1stController Mojing1St;

    /// <summary>
    /// 加速阻尼
    /// </summary>
    public float _accelerateDamping;

    /// <summary>
    /// 减速阻尼
    /// </summary>
    public float _decelerateDamping;

    /// <summary>
    /// 旋转速度缩放因子
    /// </summary>
    public float _rotSpeedScalar;

    /// <summary>
    /// 限制相机Y轴旋转角度最小值
    /// </summary>
    public float _minAngleY;

    /// <summary>
    /// 限制相机Y轴旋转角度最大值
    /// </summary>
    public float _maxAngleY;

    /// <summary>
    /// 当前绕X轴旋转速度
    /// </summary>
    public float _curRotateSpeedX;

    /// <summary>
    /// 当前绕Y轴旋转速度
    /// </summary>
    public float _curRotateSpeedY;

    /// <summary>
    /// 最大角度限制
    /// </summary>
    public float maxAngleLimit = 270f;

    /// <summary>
    /// 缩放速度因子
    /// </summary>
    public float _scalSpeedScalar;

    /// <summary>
    /// The _min distance.
    /// 限制相机最小距离
    /// </summary>
    public float _minDistance;

    /// <summary>
    /// The _max distance.
    /// 限制相机最大距离
    /// </summary>
    public float _maxDistance;

    /// <summary>
    /// The _cur scale speed.
    /// 当前缩放速度
    /// </summary>
    public float _curScaleSpeed;

    /// <summary>
    /// The _current gesture.
    /// 当前手势
    /// </summary>
    public Vector2 _currentGesture;

    /// <summary>
    ///  内存待显示的材质列表
    /// </summary>
    private List<int> currentMaterailList = new List<int>();

    /// <summary>
    /// The instance.
    /// 单例
    /// </summary>
    public static RotateScaleController3D Instance;

    /// <summary>
    /// Pixel width and height given to a list thumbnail once its image loads, and to the goods-mode
    /// placeholder tile.
    /// </summary>
    private int itemSize = 138;

    #endregion

    #region AdditionalFieldDefination

    /// <summary>
    /// 是否初始化好，开始操作
    /// </summary>
    public bool isStart;

    /// <summary>
    /// 旋转中心到相机距离
    /// </summary>
    public float Dis;

    // 上次Y轴旋转速度
    private float lastCurRotateSpeedY;

    // 当前方向方向
    private int dirY = 1;

    /// <summary>
    /// Local camera position last targeted by the detail toggle. After a model swap its x and y are
    /// reapplied, so the sideways detail offset survives reframing.
    /// </summary>
    private Vector3 lastPostion;

    private Quaternion lastRotation;

    private TweenPosition tweenPostion;

    #endregion


    //////////////////////////////////////////////////////////////////////////////

    #region ToolButtonLogicControll

    /// <summary>
    /// 控制物体尽心缩放和旋转操作
    /// </summary>
    public void Awake()
    {
        // Static access point; a later Awake on another instance overwrites it.
        Instance = this;
    }

    public void Start()
    {
        // On the Windows editor or player, or when isComputer is set, the inspector's ControlType
        // is overridden with mouse control.
        if (Application.platform == RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || isComputer)
        {
            ControlType = ControlType.MouseControl;
        }
        // Mouse mode gets larger scalars (16 rotate, 10 zoom) than touch and VR (1.6 and 1); an
        // unlisted enum value throws.
        switch (this.ControlType)
        {
            case global::ControlType.MouseControl:
                this._rotSpeedScalar = 16f;
                this._scalSpeedScalar = 10f;
                break;
            case global::ControlType.TouchControl:
                this._rotSpeedScalar = 1.6f;
                this._scalSpeedScalar = 1f;
                break;
            case ControlType.VrControl:
                _rotSpeedScalar = 1.6f;
                _scalSpeedScalar = 1f;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // These overwrite inspector values. Each Lerp moves damping × deltaTime of the remaining
        // gap per frame: at 60 fps, 2/60 ≈ 3% when speeding up and 3.5/60 ≈ 6% when slowing, so
        // motion fades faster than it builds.
        this._accelerateDamping = 2f;
        this._decelerateDamping = 3.5f;
        this._maxAngleY = 85f;
        // A 1×1 texture used to blank list cells that have no entry.
        blankTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);// 创建纹理
        defaultTexture = new Texture2D(128, 128, TextureFormat.RGB24, false);

        // Hooks the home bar delegates only when its singleton exists; plain assignment replaces
        // any handler set before.
        if (TbHomeBarNativeObj.Singleton)
        {
            TbHomeBarNativeObj.Singleton.ShowOrHideDetail = ShowOrHideDetail;
            TbHomeBarNativeObj.Singleton.ChangeModel = ChangeModel;
        }
    }

    private void ChageModel(string obj)
    {

    }

    /// <summary>
    /// Nothing runs until a framing method sets isStart; rotation is applied before zoom, and zoom
    /// before selection.
    /// </summary>
    public void Update()
    {
        if (!isStart)
        {
            return;
        }
        RotateTarget();
        ScaleTarget();
        UpdateSelect();
    }

    /// <summary>
    /// 更新对象选取
    /// </summary>
    private void UpdateSelect()
    {
        // On a left press, casts a ray up to 20 units against the Entity layer only. The hit's
        // Renderer becomes the target for texture changes, or null if the hit object has none.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = MainCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 20, 1 << LayerMask.NameToLayer("Entity")))
            {
                lastRender = hit.transform.gameObject.GetComponent<Renderer>();
            }
        }
    }

    /// <summary>
    /// 初始化场景数据
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="mainObject"></param>
    /// <param name="useBoundCenter"></param>
    public void InitSceneData(Camera cam, GameObject mainObject, bool useBoundCenter)
    {
        // The camera is unparented while it is posed in world space: one forward unit from the
        // center, 0.2 up, facing the object. Only then is the framing distance computed.
        var worldParent = MainCamera.parent;
        MainCamera.parent = null;

        // Resets the product to yaw 180 and the root to a 15° pitch, so every framing starts from
        // the same view.
        Product.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        CameraRoot.localEulerAngles = new Vector3(15, 0, 0);

        var isUseBoundCenter = useBoundCenter;
        var upData = TbAmConstantData.Tb_GetFrameUpData(mainObject.transform, true, isUseBoundCenter);
        var centerPostion = upData.P_Substantial_Center;
        var temPostion = centerPostion + mainObject.transform.forward;

        MainCamera.position = temPostion + new Vector3(0, 0.2f, 0);
        MainCamera.forward = (mainObject.transform.position - MainCamera.position).normalized;

        Dis = TbAmConstantData.Tb_FrameCameraOnMeshObject_DistOnly(cam, mainObject.transform, useBoundingCenter: isUseBoundCenter);

        CameraRoot.position = centerPostion;
        // After reparenting, the camera is zeroed locally and pushed back by Dis, so CameraRoot's
        // position and pitch alone decide the view.
        MainCamera.parent = worldParent;
        MainCamera.localPosition = Vector3.zero;
        MainCamera.localRotation = Quaternion.identity;

        MainCamera.localPosition += new Vector3(0, 0, -Dis);

        // With Dis = 2 the limits are 0.5 and 3.5, so ClampScaleDis keeps local z between -3.5 and
        // -0.5.
        _minDistance = Dis - Dis * _minMaxOffset;
        _maxDistance = Dis + Dis * _minMaxOffset;

        isStart = true;
    }

    private static bool ClampTouch()
    {
        return true;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData(Camera cam, TbProduct_Rep_Obj whichProductObj, bool useBoundCenter)
    {
        // Same framing sequence as InitSceneData, applied to the product's main asset object.
        var worldParent = MainCamera.parent;
        MainCamera.parent = null;

        Product.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        CameraRoot.localEulerAngles = new Vector3(15, 0, 0);

        var isUseBoundCenter = useBoundCenter;
        var upData = TbAmConstantData.Tb_GetFrameUpData(whichProductObj.P_MainAssetObject.transform, true, isUseBoundCenter);
        var centerPostion = upData.P_Substantial_Center;
        var temPostion = centerPostion + whichProductObj.P_MainAssetObject.transform.forward;

        MainCamera.position = temPostion + new Vector3(0, 0.2f, 0);
        MainCamera.forward = (whichProductObj.P_MainAssetObject.transform.position - MainCamera.position).normalized;

        Dis = TbAmConstantData.Tb_FrameCameraOnMeshObject_DistOnly(cam, whichProductObj.P_MainAssetObject.transform, useBoundingCenter: isUseBoundCenter);
        // Only in the Windows editor, the object's materials are run through the shader completion
        // step with shadow casting off.
        if (null != whichProductObj.P_MainAssetObject && Application.platform == RuntimePlatform.WindowsEditor)
        {
            UtilToolFunction.CompleteRenderMaterialShader(whichProductObj.P_MainAssetObject, whichProductObj.P_MainAssetObject.name, UnityEngine.Rendering.ShadowCastingMode.Off);
        }

        CameraRoot.position = centerPostion;
        MainCamera.parent = worldParent;
        MainCamera.localPosition = Vector3.zero;
        MainCamera.localRotation = Quaternion.identity;

        MainCamera.localPosition += new Vector3(0, 0, -Dis);

        _minDistance = Dis - Dis * _minMaxOffset;
        _maxDistance = Dis + Dis * _minMaxOffset;

        isStart = true;

        // Unlike Start, assigns without checking the home bar singleton first.
        TbHomeBarNativeObj.Singleton.ShowOrHideDetail = ShowOrHideDetail;
        // Moves the ReflectFatory singleton to the product's position.
        SingletonSpawningMonoBehaviour<ReflectFatory>.Instance.resetPosition(Product.transform.position);
    }

    //详情
    private void ShowOrHideDetail(bool show)
    {
        UnityEngine.Debug.LogError("开始旋转" + show);
        // Reset to the undisplaced pose first; each branch then replaces it with its tween target.
        lastPostion = new Vector3(0F, 0F, -Dis);

        if (show)
        {

            // Shows details by shifting the camera 0.57 to the right of its current local x while
            // forcing z to -Dis. For example, (0,0,-2) tweens to (0.57,0,-2) over one second,
            // while the list tween plays in reverse and slides the list back down.
            var postion = MainCamera.localPosition + new Vector3(0.57f, 0F, -Dis);
            postion = new Vector3(postion.x, postion.y, -Dis);
            TweenPosition.Begin(MainCamera.gameObject, 1, postion);
            up.Play(false);
            // Records that details were shown; OnMenuClick passes this flag to the download panel.
            __show = show;
            lastPostion = postion;
        }
        else
        {
            // Hiding undoes the shift with -0.57 on x and replays the list tween forward.
            var postion = MainCamera.localPosition + new Vector3(-0.57f, 0F, -Dis);
            postion = new Vector3(postion.x, postion.y, -Dis);
            TweenPosition.Begin(MainCamera.gameObject, 1, postion);
            up.Play(true);
            lastPostion = postion;
        }
        // The list is shown exactly when details are hidden.
        wc.GetComponent<NguiListHelper>().ShoworHide(!show);
    }
    /// <summary>
    /// Frames the tag's object, then builds the menu from the Resources prefab once; later calls
    /// reuse the existing bMenu.
    /// </summary>
    public void InitData(Camera cam, BaseTag bt, bool useBoundCenter, Action<GameObject> changeLastGameobj)
    {
        InitDataRefresh(cam, bt, useBoundCenter, changeLastGameobj);
        if (bMenu == null)
        {
            var obj = Resources.Load<GameObject>(@"Prefabs/NGUI/Horizontal");
            bMenu = Instantiate(obj);
            bMenu.transform.parent = SingletonMonoBehaviour<UIRoot>.Instance.transform;
            bMenu.transform.localPosition = Vector3.zero;
            bMenu.transform.localScale = Vector3.one;
        }
        // Starts the wrap list in goods mode; onGetAbListFromCatId later switches the callback to
        // OnUpdateMaterial.
        wc = bMenu.GetComponentInChildren<UIWrapContent>();
        wc.onInitializeItem = OnUpdateItem;
        wc.GetComponent<NguiListHelper>().ShoworHide(true);
        currentList = new List<ret_goods_list_struct.goods_list_struct>();
        sv = wc.transform;
        // Places the list at y = -130 and tweens it up to y = 0 over one second. The tween is kept
        // in up so ShowOrHideDetail can replay it.
        sv.localPosition = new Vector3(sv.localPosition.x, -130, 0);
        if (sv != null)
        {
            up = TweenPosition.Begin(sv.gameObject, 1, new Vector3(sv.localPosition.x, 0.0f, 0));
            up.Play();
        }
        currentLayoutType = bt.LayoutType;

        currentBt = bt;
        GetPageData(1);
        can_load = true;
        this.changeLastGameobj = changeLastGameobj;
        // Removing before adding keeps repeated calls from stacking handlers on the static events;
        // removing a handler that isn't subscribed does nothing.
        UnRegEvent();
        RegEvent();
        // Tells the home bar that the detail view for this tag's ID is open; the menu object is
        // then deactivated.
        TbHomeBarNativeObj.Singleton.U2A_OpenGoodsDetail(bt.ID, true);
        bMenu.SetActive(false);
    }

    /// <summary>
    /// Walks o and every active descendant. Any transform whose name contains neither "yy" nor "pz"
    /// (case-insensitive) gets another MeshCollider on each call. Transforms with such names have
    /// an existing collider disabled.
    /// </summary>
    private void AddConsider(GameObject o)
    {
        var lts = o.GetComponentsInChildren<Transform>();
        foreach (var lt in lts)
        {
            if (!lt.gameObject.name.ToLower().Contains("yy") && !lt.gameObject.name.ToLower().Contains("pz"))
            {
                lt.gameObject.AddComponent<MeshCollider>();
            }
            else if (lt.GetComponent<MeshCollider>())
            {
                lt.GetComponent<MeshCollider>().enabled = false;
            }


        }

    }
    /// <summary>
    /// Roughly reverses AddConsider. Colliders on objects named with "pz" (e.g. "Leg_PZ") are
    /// re-enabled; every other MeshCollider in the hierarchy is destroyed. A null object is
    /// ignored.
    /// </summary>
    private void RemoveConsider(GameObject o)
    {
        if (o == null)
        {
            return;
        }
        var ms = o.GetComponentsInChildren<MeshCollider>();
        foreach (var meshCollider in ms)
        {
            if (!meshCollider.gameObject.name.ToLower().Contains("pz"))
            {
                UnityEngine.Object.Destroy(meshCollider);
            }
            else
            {
                meshCollider.enabled = true;
            }

        }
    }
    /// <summary>
    /// Framing only, with no menu work. The camera is stored in cam so
    /// OnTbProductRepObjLoadAssetCompleted can reframe a replacement model with it.
    /// </summary>
    public void InitDataRefresh(Camera cam, BaseTag bt, bool useBoundCenter, Action<GameObject> changeLastGameobj)
    {
        var whichProductObj = bt.gameObject;

        var worldParent = MainCamera.parent;
        MainCamera.parent = null;
        this.cam = cam;
        Product.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        CameraRoot.localEulerAngles = new Vector3(15, 0, 0);

        var isUseBoundCenter = useBoundCenter;
        var upData = TbAmConstantData.Tb_GetFrameUpData(whichProductObj.transform, true, isUseBoundCenter);
        var centerPostion = upData.P_Substantial_Center;
        var temPostion = centerPostion + whichProductObj.transform.forward;

        MainCamera.position = temPostion + new Vector3(0, 0.2f, 0);
        MainCamera.forward = (whichProductObj.transform.position - MainCamera.position).normalized;

        Dis = TbAmConstantData.Tb_FrameCameraOnMeshObject_DistOnly(cam, whichProductObj.transform, useBoundingCenter: isUseBoundCenter);
        if (null != whichProductObj && Application.platform == RuntimePlatform.WindowsEditor)
        {
            UtilToolFunction.CompleteRenderMaterialShader(whichProductObj, whichProductObj.name, UnityEngine.Rendering.ShadowCastingMode.Off);
        }

        CameraRoot.position = centerPostion;
        MainCamera.parent = worldParent;
        MainCamera.localPosition = Vector3.zero;
        MainCamera.localRotation = Quaternion.identity;

        MainCamera.localPosition += new Vector3(0, 0, -Dis);

        _minDistance = Dis - Dis * _minMaxOffset;
        _maxDistance = Dis + Dis * _minMaxOffset;

        isStart = true;

        SingletonSpawningMonoBehaviour<ReflectFatory>.Instance.resetPosition(Product.transform.position);
        // Switches the UI root to constrained scaling while a product is framed.
        SingletonMonoBehaviour<UIRoot>.Instance.scalingStyle = UIRoot.Scaling.Constrained;
    }

    /// <summary>
    /// The events are static, so they hold this component until UnRegEvent removes the handlers;
    /// OnDisable does that.
    /// </summary>
    private void RegEvent()
    {
        // 更新模型
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed +=
            OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed +=
            TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed +=
            TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad +=
            TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        // The material list for the thumbnail menu arrives through this event.
        TbServerBridge._onGetABListFromCatId += onGetAbListFromCatId;

        // Completion of a bundle created in OnMenuClick's material branch leads to the texture
        // download below.
        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed +=
              TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;

    }

    // 换材质
    private void TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(
         TbAssetBundle_Data_Obj dataobj, bool issucceed)
    {
        // Only successful completions start a download. Failures leave the loading panel as it is.
        if (issucceed)
        {
            // change material wwwhelper
            var www2 = new WWW2(dataobj.P_File_URL, dataobj.P_AB_Hash, AssetType.Texture2DObj,
                www2P =>
                {
                    if (String.IsNullOrEmpty(www2P.error))
                    {
                        // The bundle's main asset is cast to Texture2D. It is applied to both the
                        // main and detail albedo slots of lastRender's own material instance.
                        var texture2D = (Texture2D)SingletonSpawningMonoBehaviour<WWWHelp>.Instance.GetMainAssetsFromBundle(www2P.assetBundle);
                        if (texture2D != null && lastRender != null)
                        {
                            lastRender.material.SetTexture("_MainTex", texture2D);
                            lastRender.material.SetTexture("_DetailAlbedoMap", texture2D);
                        }
                    }
                    // The panel closes whether or not the download reported an error.
                    LoadingPanel.Me.CloseDownLoadPanel();
                });
            LoadingPanel.Me.ShowProgress(www2);
        }
    }
    /// <summary>
    /// Last material list received. OnUpdateMaterial fills cells from it, and OnMenuClick uses it
    /// once currentList is empty.
    /// </summary>
    Oblavel.TbMattOrTexABBasicInfo[] abinfo;

    /// <summary>
    /// 获取材质列表
    /// </summary>
    /// <param name="reqstate"></param>
    /// <param name="err"></param>
    /// <param name="msg"></param>
    /// <param name="abinfo"></param>
    /// <param name="length"></param>
    void onGetAbListFromCatId(RequestState reqstate, TbAbsoluteData.ErrType err, string msg, TbMattOrTexABBasicInfo[] abinfo, int length)
    {
        // On success, switches the list to material mode. For 5 entries maxIndex becomes 4;
        // culling is turned off and the layout is re-sorted.
        if (reqstate == RequestState.Done && err == TbAbsoluteData.ErrType.Succeed)
        {

            this.abinfo = abinfo;
            wc.cullContent = false;
            wc.maxIndex = abinfo.Length - 1;
            wc.onInitializeItem = OnUpdateMaterial;
            wc.SortBasedOnScrollMovement();
            // Position reset is deferred a frame through the coroutine.
            StartCoroutine(ResetPostion());
            // 清空待显示的货物
            currentList.Clear();
        }
    }

    /// <summary>
    /// Removes exactly the handlers RegEvent adds.
    /// </summary>
    private void UnRegEvent()
    {
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -=
            OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed -=
           TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -=
            TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -=
            TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        TbServerBridge._onGetABListFromCatId -= onGetAbListFromCatId;

        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed -=
              TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
    }

    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichproductobj,
        bool wasdownloadonly)
    {

    }

    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichproductobj,
        TbAssetBundle_Data_Obj whichassetdataobj, bool wasdownloadonly)
    {

    }

    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichproductobj)
    {

    }

    /// <summary>
    /// Handles every completion raised on the static event while subscribed, without checking which
    /// product it belongs to. A loaded model replaces the current tag's object and takes its place
    /// in the scene.
    /// </summary>
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichproductobj, bool wasdownloadonly,
        bool isloaded)
    {

        if (whichproductobj.P_MainAssetObject != null && currentBt != null)
        {
            // The new model joins the old one's parent, and attachment links move to it before the
            // old object is destroyed.
            whichproductobj.P_MainAssetObject.transform.parent = currentBt.transform.parent;
            ReCheckAttach(currentBt.gameObject, whichproductobj.P_MainAssetObject);
            UtilToolFunction.DestroySingleEntity(currentBt.gameObject);
            Destroy(currentBt.gameObject);
            // The replacement must carry a BaseTag; otherwise this throws, after the old object
            // was already destroyed.
            currentBt = whichproductobj.P_MainAssetObject.GetComponent<BaseTag>();
            if (currentBt == null)
            {
                throw new UnityException(" currentBt =null");
            }
            if (changeLastGameobj != null)
            {
                changeLastGameobj(whichproductobj.P_MainAssetObject);
            }
            // Reframes with bound-center framing, which resets Dis and the zoom limits for the new
            // model.
            InitDataRefresh(cam, currentBt, true, changeLastGameobj);
            // Keeps the detail offset across the swap. For example, lastPostion (0.57,0,-2) with a
            // new Dis of 3 gives (0.57,0,-3).
            MainCamera.localPosition = new Vector3(lastPostion.x, lastPostion.y, -Dis);
        }
    }

    /// <summary>
    /// Moves two mirrored link lists from the old object to the new one: each old.attached item has
    /// the old object in its attach list, and each old.attach item has it in its attached list.
    /// </summary>
    void ReCheckAttach(GameObject oldGameObject, GameObject newGameObject)
    {
        BaseTag oldBaseTag = oldGameObject.GetComponent<BaseTag>();
        BaseTag newBaseTag = newGameObject.GetComponent<BaseTag>();

        if (null != oldBaseTag && null != newBaseTag)
        {
            // Items already in the new attached list are skipped entirely, so their own attach
            // lists are not updated.
            foreach (var item in oldBaseTag.attached)
            {
                if (!newBaseTag.attached.Contains(item))
                {
                    newBaseTag.attached.Add(item);
                    BaseTag attachBaseTag = item.GetComponent<BaseTag>();
                    if (null != attachBaseTag)
                    {
                        attachBaseTag.attach.Remove(oldGameObject);
                        if (!attachBaseTag.attach.Contains(newGameObject))
                            attachBaseTag.attach.Add(newGameObject);
                    }
                }
            }

            // Null entries are skipped; an item is transferred only if its attached list still
            // names the old object.
            foreach (var item in oldBaseTag.attach)
            {
                if (null == item)
                    continue;

                BaseTag attachBaseTag = item.GetComponent<BaseTag>();
                if (null != attachBaseTag && attachBaseTag.attached.Contains(oldGameObject))
                {
                    attachBaseTag.attached.Remove(oldGameObject);
                    attachBaseTag.attached.Add(newGameObject);
                    if (!newBaseTag.attach.Contains(item))
                        newBaseTag.attach.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// NGUI calls this whenever a cell is filled or recycled, with realindex as the data position.
    /// </summary>
    void OnUpdateMaterial(GameObject go, int wrapindex, int realindex)
    {
        if (abinfo != null && realindex < abinfo.Length)
        {
            var abName = abinfo[realindex].P_AB_Name;
            // Names longer than 10 characters are cut: a 14-character name shows its first 10
            // characters plus "...".
            go.GetComponentInChildren<UILabel>().text = abName.Length > 10 ? abName.Substring(0, 10) + "..." : abName;
            // The cell name carries the index that OnMenuClick parses back with int.Parse.
            go.name = realindex.ToString();
            // Every "https" in the URL is replaced with "http" before the thumbnail request is
            // sent.
            string url = abinfo[realindex].P_AB_ThumbURL.Replace("https", "http");
            new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    // Keeps the cell's current texture only if no default is stored yet.
                    if (defaultTexture == null)
                    {
                        defaultTexture = go.GetComponentInChildren<UITexture>().mainTexture;
                    }
                    go.GetComponentInChildren<UITexture>().mainTexture = res.DataAsTexture2D;
                    // 绑定事件
                    UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick -= OnMenuClick;
                    UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick += OnMenuClick;
                    go.GetComponentInChildren<UITexture>().width = itemSize;
                    go.GetComponentInChildren<UITexture>().height = itemSize;
                }
                else
                {
                    UnityEngine.Debug.LogError("加载错误！" + url);
                }
            }).Send();
        }
        else if (currentMaterailList.Count == 0)
        {
            // Out-of-range cells with no pending materials are blanked and shrunk to zero size.
            go.GetComponentInChildren<UILabel>().text = string.Empty;
            go.GetComponentInChildren<UITexture>().mainTexture = blankTexture;
            go.GetComponentInChildren<UITexture>().width = 0;
            go.GetComponentInChildren<UITexture>().height = 0;
        }
        else
        {
            // Otherwise the cell gets a fresh material with a random saturated color (value 0.5–1)
            // and a 70-pixel tile.
            go.GetComponentInChildren<UITexture>().material = new Material(Shader.Find("nguiTexture"));
            go.GetComponentInChildren<UITexture>().material.SetColor("_Color", UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f));
            // 绑定事件
            UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick -= OnMenuClick;
            UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick += OnMenuClick;
            go.GetComponentInChildren<UITexture>().width = 70;
            go.GetComponentInChildren<UITexture>().height = 70;
        }
    }

    /// <summary>
    /// Goods-mode counterpart of OnUpdateMaterial: the label is cleared instead of named, and
    /// placeholder tiles use itemSize.
    /// </summary>
    private void OnUpdateItem(GameObject go, int wrapindex, int realindex)
    {
        if (currentList.Count > 0 && realindex < currentList.Count)
        {
            var name = currentList[realindex].goods_name;
            go.GetComponentInChildren<UILabel>().text = string.Empty;
            go.name = realindex.ToString();
            string url = currentList[realindex].goods_thumb.Replace("https", "http");
           new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Get, (req, res) =>
            {
                if (res.IsSuccess)
                {
                    if (defaultTexture == null)
                    {
                        defaultTexture = go.GetComponentInChildren<UITexture>().mainTexture;
                    }
                    go.GetComponentInChildren<UITexture>().mainTexture = res.DataAsTexture2D;
                    // 绑定事件
                    UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick -= OnMenuClick;
                    UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick += OnMenuClick;
                    go.GetComponentInChildren<UITexture>().width = itemSize;
                    go.GetComponentInChildren<UITexture>().height = itemSize;
                }
                else
                {
                    UnityEngine.Debug.LogError("加载错误！" + url);
                }
            }).Send();
        }
        else if (currentMaterailList.Count == 0)
        {
            go.GetComponentInChildren<UILabel>().text = string.Empty;
            go.GetComponentInChildren<UITexture>().mainTexture = blankTexture;
            go.GetComponentInChildren<UITexture>().width = 0;
            go.GetComponentInChildren<UITexture>().height = 0;
        }
        else
        {
            go.GetComponentInChildren<UITexture>().material = new Material(Shader.Find("nguiTexture"));
            go.GetComponentInChildren<UITexture>().material.SetColor("_Color", UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f));
            // 绑定事件
            UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick -= OnMenuClick;
            UIEventListener.Get(go.GetComponentInChildren<UITexture>().gameObject).onClick += OnMenuClick;
            go.GetComponentInChildren<UITexture>().width = itemSize;
            go.GetComponentInChildren<UITexture>().height = itemSize;
        }
    }

    private void OnMenuClick(GameObject go)
    {
        // The index comes from the cell name set by the update callbacks.
        int index = int.Parse(go.name);

        // 避免重复点击下载
        if (null != LoadingPanel.Me)
        {
            // A click during an ongoing download is ignored, so the same item is not fetched
            // twice.
            if (LoadingPanel.Me.IsLoading)
            {
                return;
            }
            LoadingPanel.Me.ShowNewProductDownLoadPanel(__show);
        }


        // Goods mode: requests the item's detail, starts the model swap, and tells the home bar
        // which goods ID is open.
        if (currentList.Count > 0)
        {
            TbServerBridge.Singleton.Tb_GetGoodsDetail(currentList[index].goods_id);
            ChangeModel(currentList[index].goods_id);
            TbHomeBarNativeObj.Singleton.U2A_OpenGoodsDetail(currentList[index].goods_id, true);
        }
        else if (abinfo != null && abinfo.Length > 0)
        {
            UnityEngine.Debug.LogError("换材质！" + abinfo[index].P_AB_Name);
            // The new object is not kept; its texture reaches lastRender only through the static
            // completion handler subscribed in RegEvent.
            new TbAssetBundle_Data_Obj(abinfo[index].P_AB_ID, TestOnly_ForceAssetPlatform.DefaultOption);
        }
    }

    /// <summary>
    /// Does nothing without a current tag. The new product is requested at the tag's space,
    /// channel, position and rotation, and inherits the layout type. Its load completion later
    /// replaces the old model.
    /// </summary>
    public void ChangeModel(string id)
    {
        if (currentBt == null)
        {
            return;
        }
        TbProduct_Rep_Obj obj = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.
            AskToAdd_NewProduct(id, (int)currentBt.spaceName
            , (int)currentBt.channel, currentBt.gameObject.transform.
            position, currentBt.gameObject.transform.rotation.eulerAngles, loadGameObjectWhenDataReady: true);
        obj.P_LayoutType = currentLayoutType;
    }
    /// 下一页
    private void GetPageData(int index)
    {
    }

    /// <summary>
    /// yield return null resumes on the next frame, so the reset runs after the re-sort made this
    /// frame.
    /// </summary>
    private IEnumerator ResetPostion()
    {
        yield return null;
        wc.resetPosition();
    }

    /// <summary>
    /// 执行物体旋转
    /// </summary>
    private void RotateTarget()
    {
        switch (this.ControlType)
        {
            case global::ControlType.MouseControl:
                // While the left button is held, axis ÷ deltaTime gives a rate. Mouse X 0.5 at dt
                // 0.02 gives 25, and a Lerp with t = 2 × 0.02 moves a zero speed to 1 on the first
                // frame.
                if (Input.GetMouseButton(0))
                {
                    if (Input.GetAxis("Mouse X") != 0)
                    {
                        _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, Input.GetAxis("Mouse X") / Time.deltaTime,
                            _accelerateDamping * Time.deltaTime);
                        ;
                    }
                    else
                    {
                        _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, 0f, _decelerateDamping * Time.deltaTime);
                    }

                    if (Input.GetAxis("Mouse Y") != 0)
                    {
                        _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, Input.GetAxis("Mouse Y") / Time.deltaTime,
                            _accelerateDamping * Time.deltaTime);
                        ;
                    }
                    else
                    {
                        _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, 0f, _decelerateDamping * Time.deltaTime);
                    }
                }
                else
                {
                    // With the button released, both speeds decay toward zero, so rotation coasts
                    // to a stop.
                    _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, 0f, _decelerateDamping * Time.deltaTime);
                    _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, 0f, _decelerateDamping * Time.deltaTime);
                }
                break;

            case global::ControlType.TouchControl:
                // Only a single moving finger rotates; two or more fingers leave rotation decaying
                // and go to zooming.
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, Input.GetTouch(0).deltaPosition.x / Time.deltaTime,
                            _accelerateDamping * Time.deltaTime);
                        _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, Input.GetTouch(0).deltaPosition.y / Time.deltaTime,
                            _accelerateDamping * Time.deltaTime);
                    }
                    else
                    {
                        _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, 0f, _decelerateDamping * Time.deltaTime);
                        _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, 0f, _decelerateDamping * Time.deltaTime);
                    }
                }
                else
                {
                    _curRotateSpeedX = Mathf.Lerp(_curRotateSpeedX, 0f, _decelerateDamping * Time.deltaTime);
                    _curRotateSpeedY = Mathf.Lerp(_curRotateSpeedY, 0f, _decelerateDamping * Time.deltaTime);
                }
                // Each touch frame rebinds CameraRoot to the camera's current parent, so pitch
                // applies to whatever holds the camera.
                CameraRoot = MainCamera.parent;
                break;
            // VR leaves the speeds untouched; the rotations below still apply whatever speed
            // remains.
            case global::ControlType.VrControl:

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Yaw turns the product, not the camera. Speed 25 × scalar 16 × dt 0.02 gives -8° this
        // frame.
        Product.Rotate(0f, -Time.deltaTime * _curRotateSpeedX * _rotSpeedScalar, 0f);
        // Pitch goes to the root, and the result is clamped immediately after.
        CameraRoot.Rotate(ClampIncremental(), 0f, 0f);

        ClampRotateAngle();
    }

    /// <summary>
    /// 限制X轴旋转角度
    /// </summary>
    private void ClampRotateAngle()
    {
        // localEulerAngles.x reads 0–360, so -10° appears as 350°. Sines compare correctly within
        // ±90°: sin 350° ≈ -0.17 = sin(-10°).
        var curSin = Math.Sin(CameraRoot.localEulerAngles.x * Mathf.Deg2Rad);
        var maxSin = Math.Sin(_maxAngleY * Mathf.Deg2Rad);
        var minSin = Math.Sin(_minAngleY * Mathf.Deg2Rad);
        // Pitch 88° has sine 0.999, above sin 85° ≈ 0.996, so the root snaps to 85° with y and z
        // zeroed.
        if (curSin > maxSin)
        {
            CameraRoot.localEulerAngles = new Vector3(_maxAngleY, 0, 0);
        }

        if (curSin < minSin)
        {
            CameraRoot.localEulerAngles = new Vector3(_minAngleY, 0, 0);
        }
    }

    private float ClampIncremental()
    {
        // dirY is 1 when speed fell or stayed the same since last frame, and -1 when it rose.
        if (lastCurRotateSpeedY - _curRotateSpeedY >= 0f)
        {
            dirY = 1;
        }
        else
        {
            dirY = -1;
        }

        // A step beyond ±5° becomes ±8°. For example, speed 25 × 16 × 0.02 gives -8 and stays -8,
        // while speed 10 gives -3.2 unchanged.
        var sp = -Time.deltaTime * _curRotateSpeedY * _rotSpeedScalar;
        if (sp < -5)
            sp = -8F;
        if (sp > 5)
            sp = 8F;
        lastCurRotateSpeedY = _curRotateSpeedY;

        return sp;
    }

    /// <summary>
    /// 执行物体缩放
    /// </summary>
    private void ScaleTarget()
    {
        switch (this.ControlType)
        {
            case global::ControlType.MouseControl:
                if (MainCamera == null)
                {
                    break;
                }
                // Scroll ÷ deltaTime is the target rate; the result is capped at 1 only on the
                // positive side.
                this._curScaleSpeed = Math.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0
                    ? Mathf.Lerp(this._curScaleSpeed, Input.GetAxis("Mouse ScrollWheel") / Time.deltaTime,
                        this._accelerateDamping * Time.deltaTime)
                    : Mathf.Lerp(this._curScaleSpeed, 0f, this._decelerateDamping * Time.deltaTime);
                this._curScaleSpeed = this._curScaleSpeed > 1f ? 1f : this._curScaleSpeed;
                speedl = Time.deltaTime * this._curScaleSpeed * this._scalSpeedScalar * this.Dis;
                speedl = float.IsNaN(speedl) ? 0f : speedl;
                // Translates along the camera's local z. The camera sits at -Dis facing +z, so
                // positive values move closer: speed 1 × 10 × Dis 2 × dt 0.02 = 0.4 units.
                MainCamera.Translate(0f, 0f, Time.deltaTime * this._curScaleSpeed * this._scalSpeedScalar * this.Dis);
                break;
            case global::ControlType.TouchControl:
                if (Input.touchCount >= 2)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        // Zoom strength is the sum of both fingers' movement this frame.
                        float delta = Input.GetTouch(0).deltaPosition.magnitude + Input.GetTouch(1).deltaPosition.magnitude;
                        Vector2 vec = Input.touches[1].position - Input.touches[0].position;
                        // Fingers spreading compared with the last stored separation push toward a
                        // positive rate (closer), and pinching pushes toward a negative one. An
                        // equal separation decays.
                        if (vec.sqrMagnitude > this._currentGesture.sqrMagnitude)
                        {
                            this._curScaleSpeed = Mathf.Lerp(this._curScaleSpeed, delta / Time.deltaTime,
                                this._accelerateDamping * Time.deltaTime);
                        }
                        else if (vec.sqrMagnitude < this._currentGesture.sqrMagnitude)
                        {
                            this._curScaleSpeed = Mathf.Lerp(this._curScaleSpeed, (-delta) / Time.deltaTime,
                                this._accelerateDamping * Time.deltaTime);
                        }
                        else
                        {
                            this._curScaleSpeed = Mathf.Lerp(this._curScaleSpeed, 0f,
                                this._decelerateDamping * Time.deltaTime);
                        }

                        // The separation is stored only on frames where a finger moved.
                        this._currentGesture = vec;
                    }
                }
                else
                {
                    this._curScaleSpeed = Mathf.Lerp(this._curScaleSpeed, 0f, this._decelerateDamping * Time.deltaTime);
                }
                // The 0.015 factor scales pixel-based touch rates down to scene units.
                speedl = Time.deltaTime * this._curScaleSpeed * this._scalSpeedScalar * this.Dis * 0.015f;
                // If deltaTime is 0, delta ÷ 0 is infinite and Lerp with t = 0 returns NaN, so the
                // step is zeroed instead of moving the camera.
                speedl = float.IsNaN(speedl) ? 0f : speedl;
                MainCamera.Translate(0f, 0f, speedl);
                break;
            case ControlType.VrControl:


                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        ClampScaleDis();
    }

    private float speedl;

    /// <summary>
    /// 限制相机的可调视角
    /// </summary>
    private void ClampScaleDis()
    {
        // z is read once; both checks use the value from before either snap.
        var distance = MainCamera.localPosition.z;
        // With Dis 2, z = -0.3 is too close and becomes -0.5, while z = -4 is too far and becomes
        // -3.5.
        if (distance >= -_minDistance)
        {
            MainCamera.localPosition = new Vector3(MainCamera.localPosition.x, MainCamera.localPosition.y,
                -_minDistance);
        }

        if (distance <= -_maxDistance)
        {
            MainCamera.localPosition = new Vector3(MainCamera.localPosition.x, MainCamera.localPosition.y,
                -_maxDistance);
        }
    }

    #endregion

    #region RareFunction

    /// <summary>
    /// Inspector context-menu action: lets the pitch go down to -50° and gives the child camera a
    /// black background.
    /// </summary>
    [ContextMenu("Set_VIP")]
    private void VIP()
    {
        this._minAngleY = -50f;
        CameraRoot.GetComponentInChildren<Camera>().backgroundColor = Color.black;
    }
    /// <summary>
    /// Hides the menu and drops the static handlers. It strips added colliders from the current
    /// object and tells the home bar its detail view closed.
    /// </summary>
    private void OnDisable()
    {
        if (this.bMenu != null)
        {
            this.bMenu.SetActive(false);
        }
        UnRegEvent();
        if (currentBt)
        {
            RemoveConsider(currentBt.gameObject);
            TbHomeBarNativeObj.Singleton.U2A_OpenGoodsDetail(currentBt.ID, false);
            currentBt = null;
        }
        changeLastGameobj = null;
        if (SingletonSpawningMonoBehaviour<ReflectFatory>.Instance != null)
        {
            // ReflectFatory is moved back to the origin only if its instance exists.
            SingletonSpawningMonoBehaviour<ReflectFatory>.Instance.resetPosition(Vector3.zero);
        }
    }

    void OnEnable()
    {
        // The lower pitch limit depends on the special entity: -75° for one tagged OnCeiling,
        // allowing views from below, otherwise 5°. Without an entity, the previous value stays.
        if (Util.SpecialEntity != null)
        {
            if (Util.SpecialEntity.tag == "OnCeiling")
            {
                this._minAngleY = -75f;
            }
            else
            {
                this._minAngleY = 5f;
            }
        }
    }
    #endregion

    #region 动态物体抓取

    /// <summary>
    /// The current layout type.
    /// 前一个物体类型
    /// </summary>
    private int currentLayoutType;

    /// <summary>
    /// 换材质菜单
    /// </summary>
    GameObject bMenu;

    /// <summary>
    /// The wc.
    /// </summary>
    private UIWrapContent wc;

    /// <summary>
    /// Goods shown in the list. While it is non-empty, clicks swap models instead of textures.
    /// </summary>
    private List<ret_goods_list_struct.goods_list_struct> currentList;

    private Texture defaultTexture;

    private bool can_load = false;

    /// <summary>
    /// Tag on the model now framed. It is replaced on every load completion, and null makes
    /// ChangeModel a no-op.
    /// </summary>
    private BaseTag currentBt;

    private GameObject lastSelectionGameobj;
    /// <summary>
    /// Caller-supplied callback that receives each replacement model.
    /// </summary>
    private Action<GameObject> changeLastGameobj;

    /// <summary>
    /// Camera used for framing, kept for reframing after a model swap.
    /// </summary>
    private Camera cam;

    private UnityEngine.Texture2D blankTexture;

    /// <summary>
    /// False unless changed elsewhere; when true, Start forces mouse control on any platform.
    /// </summary>
    bool isComputer = false;

    Transform sv;

    /// <summary>
    /// The list slide tween created in InitData(BaseTag); ShowOrHideDetail replays it forward or in
    /// reverse.
    /// </summary>
    TweenPosition up;
    #endregion

    /// <summary>
    /// Renderer picked by UpdateSelect that receives downloaded textures.
    /// </summary>
    Renderer lastRender;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Logs the pressed object's name at error level.
        Debug.LogError(eventData.lastPress.name);
    }
    bool changeM = false;
    EventDelegate oneShot;

    bool __show;
}
