/*
 * Runs the scene's VR mode. It swaps the normal 3D camera for the Mojing stereo head, casts a
 * laser ray from `laser` every frame while VR mode is on, and turns key presses into menu
 * navigation, product selection, moving and rotating. Start finds the cameras and registers the
 * global select, unselect, move and rotate handlers. ConvertVirtualVRPattern and
 * Convert3DScenePattern add and remove the door and single-product handlers. Each frame
 * GetPointerBeamLength turns the ray hit into shared selection state, and VrGetInput then reads
 * that state. While a product is being moved, this class raises ProductMove and ProductRotation
 * events and also handles them.
 */
using Effect;
using com.welvilin;
using MojingSample.CrossPlatformInput;
using System.Collections;
using System.Collections.Generic;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Fields below hold the VR camera references, the laser pointer objects, and the selection and
/// mode flags. GetPointerBeamLength writes those flags each frame and VrGetInput reads them right
/// after.
/// </summary>
public class VrController : MonoBehaviour {

    //场景根目录
    private GameObject worldRoot;
    //玩家根目录
    private GameObject playerRoot;
    //摄相机根目录
    private GameObject cameraObject;
    //左眼
    private Camera lCamera;
    //有眼
    private Camera rCamera;
    //中间眼
    private Camera centerCamera;

    //游标
    private GameObject CenterPointer;

    /// <summary>
    /// Set to this component in Awake, so other scripts can reach the controller before any Start
    /// runs. It stays null until some VrController has awoken.
    /// </summary>
    public static VrController Me = null;

    //射击对象
    private GameObject hitObject;

    //VR模式下射击对象
    private GameObject vrHitObject;
    /// <summary>
    /// Parent of the last mesh the ray selected. This is the object that is dragged to the laser
    /// tip, rotated in 15 degree steps, and cloned for single-product view.
    /// TriggerProductRotationInVr ignores events while it is null.
    /// </summary>
    public GameObject vrHitObjectParent;

    //开门图片
    private Texture openDoorTex;

    //单体产品图片
    private Texture singleEntityTex;

    //是否开门
    private bool isDrawDoorImg;

    //是否打开单体产品
    private bool isDrawSingleEntityImg;

    //是否是单体模式
    private bool isVrSinglePattern;

    //射击状态
    private bool selected_states = true;

    //删除
    private bool vrDelete = true;

    //单体镜头
    private bool vrMoveObject;

    //旋转产品
    private bool vrRotateObject;

    //单体非单体
    private bool monomerShow;

    //保存vr旋转y轴的值
    private float saveVrRotateY;

    public GameObject select_sub_product_entity;

    private GameObject OldObj;

    private float t1;

    /// <summary>
    /// Read by VrGetInput: when true and no product is being moved, the K key raises OpenVrDoor. It
    /// is set from outside through IsDrawOpenDoorBtn and cleared every time VR mode is entered.
    /// </summary>
    public bool IsDrawDoorImg {
        get { return isDrawDoorImg; }
    }

    /// <summary>
    /// Cleared by GetPointerBeamLength whenever the ray misses or stops on a layer not named in
    /// `lay`, and also cleared on entering VR.
    /// </summary>
    public bool IsDrawSinlgeEntityImg {
        get { return isDrawSingleEntityImg; }
    }

    /// <summary>
    /// True from the moment OpenVrSingleEntityBtn runs until CloseVrSingleEntityBtn clears it.
    /// </summary>
    public bool IsVrSinglePattern {
        get { return isVrSinglePattern; }
    }

    /// <summary>
    /// While true, GetPointerBeamLength drags `vrHitObjectParent` to the laser tip every frame and
    /// raises move and rotate events. CallVrMoveObjectEventBack and Return3DScene clear it.
    /// </summary>
    public bool VrMoveObject {
        get { return vrMoveObject; }
        set { vrMoveObject = value; }
    }

    /// <summary>
    /// Forced to true on every frame that `vrMoveObject` is set, and cleared together with it.
    /// </summary>
    public bool VrRotateObject
    {
        get { return vrRotateObject; }
        set { vrRotateObject = value; }
    }

    public GameObject PlayerRoot {
        get { return playerRoot; }
    }

    /// <summary>
    /// False means a selection is pending. The next GetPointerBeamLength call whose hit has a
    /// parent consumes the request, picks that object and sets the flag back to true. VrGetInput
    /// sets it false on K when no menu is open.
    /// </summary>
    public bool Selected_States {
        get { return selected_states; }
        set { selected_states = value; }
    }

    /// <summary>
    /// The mesh collider's object picked by the last selection. Its parent is kept separately in
    /// `vrHitObjectParent`.
    /// </summary>
    public GameObject VrHitObject {
        get { return vrHitObject; }
        set { vrHitObject = value; }
    }

    /// <summary>
    /// The object currently under the ray on a layer named in `lay`. It is null after a miss or a
    /// hit on any other layer.
    /// </summary>
    public GameObject HitObject {
        get { return hitObject; }
        set { hitObject = value; }
    }

    /// <summary>
    /// True means no product has been picked for editing. Selecting an Entity clears it, and the C
    /// key ends a move only while it is false. Both reset paths set it back to true.
    /// </summary>
    public bool VrDelete {
        get { return vrDelete; }
        set { vrDelete = value; }
    }

    /// <summary>
    /// Read by the L key handling: with the first menu open, true makes L close single-product view
    /// instead of returning to the plain 3D state.
    /// </summary>
    public bool MonomerShow
    {
        get { return monomerShow; }
        set { monomerShow = value; }
    }

    public Camera LCamera
    {
        get { return lCamera; }
    }

    public Camera RCamera
    {
        get { return rCamera; }
    }

    public Camera CenterCamera
    {
        get { return centerCamera; }
    }


    

    //激光
    public Transform laser;

    // 激光指针尖
    private GameObject pointerTip;

    // 激光指针尖大小
    private Vector3 pointerTipScale = new Vector3(0.03f, 0.03f, 0.03f);

    // 激光指针 游戏对象
    private GameObject pointer;

    // 游标物  激光射向的物体
    private Transform pointerContactTarget;

    // 该物体到玩家的距离[激光指针射到的物体到玩家的距离]
    private float pointerContactDistance;

    // 目标位置
    private Vector3 destinationPosition;

    // 激光指针
    public float pointerThickness = 0.003f;

    // 激光扫描的长度
    public float pointerLength = 100f;

    // 射击挡板
    private bool rayHit;

    // 是否显示激光指针尖
    public bool showPointerTip = true;

    // 射击碰撞
    private RaycastHit pointerCollidedWith;

    /// <summary>
    /// Applied by SetPointMaterail to the MeshRenderer of each child of `laser`.
    /// </summary>
    private Material pointerMaterial;

    /// <summary>
    /// Passed to UpdatePointerMaterial when the ray stops on a layer that `lay` accepts.
    /// </summary>
    public Color pointerHitColor = new Color(0, 0.5f, 0f, 1);

    /// <summary>
    /// Passed to UpdatePointerMaterial when the ray misses, changes target, or stops on a layer
    /// that `lay` does not accept.
    /// </summary>
    public Color pointerMissColor = new Color(0.8f, 0, 0, 1);

    //射击遮罩
    private int maskRay;

    //射击状态
    private bool rayDown;

    //图层
    private string lay;

    //对象id
    private string objID;

    //布局类型
    private string layType;

    /// <summary>
    /// True only while the ray rests on a collider whose layer name occurs in `lay`. Several K and
    /// L actions, and CallVrMoveObjectEventBack, require it.
    /// </summary>
    public bool RayDown {
        get { return rayDown; }
    }

    /// <summary>
    /// Filled by GetObjectID from the BaseTag of the selected Entity parent. It keeps its old value
    /// when the parent has no BaseTag.
    /// </summary>
    public string ObjID {
        get { return objID; }
    }

    /// <summary>
    /// String form of the selected BaseTag's LayoutType, filled together with `objID`.
    /// </summary>
    public string LayType {
        get { return layType; }
    }

    //角度
    public RotationAngle rotateAngle;

    public MenuController menu_controller;

    /// <summary>
    /// Second-level menu, driven while `SecondUiController.show_flag` is set. The right arrow opens
    /// it when the first menu's current index is 1.
    /// </summary>
    public SecondUiController secondUi_controller;

    /// <summary>
    /// Collects joystick x input from ProductRotation events until its magnitude reaches 1. At that
    /// point one fixed 15 degree step is applied and the sum is reset. With x = 1 each event adds
    /// 0.2, so a step happens about every fifth frame of full deflection.
    /// </summary>
    private float sum_angle;

    /// <summary>
    /// Last per-frame player displacement computed by Entity_Move_Offset. The local of the same
    /// name in TriggerProductMoveInVr hides this field there.
    /// </summary>
    private Vector3 move_offset;

    //是否显示实体UI
    bool showEntityUI = true;

    /// <summary>
    /// Gate for opening a menu on selection. GetPointerBeamLength opens the entity or building menu
    /// only while it is true and clears it at once. Further selections therefore open no menu until
    /// it is set true again through this property.
    /// </summary>
    public bool ShowEntityUI
    {
        get
        {
            return showEntityUI;
        }
        set
        {
            showEntityUI = value;
        }
    }

    /// <summary>
    /// Player position from the previous Entity_Move_Offset call, with Vector3.zero meaning no
    /// baseline yet. TriggerSelectProductEntityEvent resets it so every new selection starts from a
    /// zero offset.
    /// </summary>
    private Vector3 pre_position = Vector3.zero;

    /// <summary>
    /// Publishes `Me` and sets the default ray filter before any Start runs. `lay` becomes the text
    /// "EntityWallFloor", and a hit counts when that text contains the hit layer's name. `maskRay`
    /// sets the bits of the same three layers so the physics ray only stops on them.
    /// </summary>
    private void Awake() {

        Me = this;

        lay = string.Format("{0}{1}{2}", "Entity", "Wall", "Floor");
        maskRay = 1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Floor");
    }

    /// <summary>
    /// Looks up objects by fixed hierarchy paths: the player and its normal camera under WorldRoot,
    /// and the Mojing head cameras and gaze pointer under Util.MainRootObj. A missing eye object
    /// leaves the matching Camera field null. Afterwards the global product handlers are registered
    /// and the laser pointer primitives are built.
    /// </summary>
    private void Start() {
        worldRoot = GameObject.Find("WorldRoot");
        playerRoot = CoreUtility.findGameObject(worldRoot, "Player");
        cameraObject = CoreUtility.findGameObject(playerRoot, "Camera");

        mojingCenterCamera = CoreUtility.findGameObject(Util.MainRootObj, 
            "MojingRoot/MojingMain/MojingVrHead/Main Camera").transform;

        GameObject lCameraObj = CoreUtility.findGameObject(
            Util.MainRootObj,
            "MojingRoot/MojingMain/MojingVrHead/VR Camera Left");

        GameObject rCameraObj = CoreUtility.findGameObject(
            Util.MainRootObj,
            "MojingRoot/MojingMain/MojingVrHead/VR Camera Right");

        GameObject centerCameraObj = CoreUtility.findGameObject(
           Util.MainRootObj,
           "MojingRoot/MojingMain/MojingVrHead/Main Camera");

        this.CenterPointer = CoreUtility.findGameObject(
           Util.MainRootObj,
           "MojingRoot/MojingMain/MojingVrHead/GazePointer");
        if (null != lCameraObj) {
            lCamera = lCameraObj.GetComponent<Camera>();
        }

        if (null != rCameraObj) {
            rCamera = rCameraObj.GetComponent<Camera>();
        }

        if (null != centerCameraObj) {
            centerCamera = centerCameraObj.GetComponent<Camera>();
        }

        RegisterVrOperationEvent();
        InitPointer();
    }


    /// <summary>
    /// Removes the four handlers added in RegisterVrOperationEvent, so the global dispatcher no
    /// longer calls into this component after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
       
        UnRegisterVrOperationEvent();

    }

    #region vr事件
    /// <summary>
    /// 注册vr操作事件
    /// </summary>
    private void RegisterVrOperationEvent()
    {
        // Registration happens only here, from Start. If the UtilGlobalEvent singleton does not
        // exist at that moment, these four handlers stay unregistered for the component's
        // lifetime.
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            //取消选择产品
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.UnSelectProductEntity, this.TriggerUnSelectProductEntityEvent);
            //选择产品
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.SelectProductEntity, this.TriggerSelectProductEntityEvent);
            //移动产品
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.ProductMove, this.TriggerProductMoveInVr);
            //旋转产品
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.ProductRotation, this.TriggerProductRotationInVr);
        }
    }


    /// <summary>
    /// 取消你注册的vr操作事件
    /// </summary>
    private void UnRegisterVrOperationEvent()
    {
        // Mirrors RegisterVrOperationEvent event for event, passing the same method groups. It is
        // likewise skipped when the singleton is already gone.
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.UnSelectProductEntity, this.TriggerUnSelectProductEntityEvent);
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.SelectProductEntity, this.TriggerSelectProductEntityEvent);
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.ProductMove, this.TriggerProductMoveInVr);
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.ProductRotation, this.TriggerProductRotationInVr);
        }
    }

    /// <summary>
    /// 关闭详细信息界面和摄像机脚本
    /// </summary>
    /// <param name="sub"></param>
    private void TriggerUnSelectProductEntityEvent(object sub)
    {
        // Unselecting only closes the detail view through CloseExtent(false); the event payload is
        // ignored.
        UtilToolFunction.CloseExtent(false);
    }

    /// <summary>
    /// 显示官方实体UI
    /// </summary>
    /// <param name="sub"></param>
    private void TriggerSelectProductEntityEvent(object sub)
    {
        // Resetting the move baseline here makes the first Entity_Move_Offset after a selection
        // return zero, instead of the player's travel since an earlier selection.
        pre_position = Vector3.zero;
        // The payload is expected to be a GameObject; GetPointerBeamLength sends `vrHitObject`. A
        // null payload skips everything below, and a payload of any other type makes the cast
        // throw.
        GameObject ray_hit = (GameObject)sub;
        if (null != ray_hit)
        {
            // When EntityTapMe recorded a different object as the last selection, this event only
            // closes the detail view and returns. Nothing is shown and no component is added for
            // the new object.
            if (EntityTapMe.lastSelect != null && EntityTapMe.lastSelect != ray_hit)
            {
                //当前选中的物体与上一个选中的物体不相同
                UtilToolFunction.CloseExtent(false);
                return;
            }
            // The BaseTag is looked up from the hit object through FindInParents. The detail view
            // opens for it unless its object is Util.SpecialEntity.
            BaseTag entityTag = CoreUtility.FindInParents<BaseTag>(ray_hit);
            if (null != entityTag && entityTag.gameObject != Util.SpecialEntity)
            {
                UtilToolFunction.ShowExtent(entityTag.gameObject, ray_hit);
            }

            // Makes sure the hit object carries an ExternForceLimitEditorProducts. MoveEntity
            // later looks for this component on Util.SpecialSubObj and hands the move offset to
            // it.
            ExternForceLimitEditorProducts extern_component = ray_hit.GetComponent<ExternForceLimitEditorProducts>();
            if (null == extern_component)
            {
                extern_component = ray_hit.AddComponent<ExternForceLimitEditorProducts>();
            }
        }
    }

    /// <summary>
    /// 移动产品
    /// </summary>
    /// <param name="obj"></param>
    private void TriggerProductMoveInVr(object obj)
    {

        // Moves act on Util.SpecialEntity, not on `vrHitObjectParent`. While it is null the event
        // is ignored.
        if (null == Util.SpecialEntity)
        {//当前选择为空
            return;
        }

        // The payload is the player's world displacement from Entity_Move_Offset. Its y part is
        // dropped in both moving branches below.
        Vector3 move_offset = (Vector3)obj;
        // The placement tag chooses the motion. Floor, ceiling and window-floor items shift in the
        // horizontal plane, and wall and window items slide along their own right and up axes.
        // Desk items and any unlisted tag do not move.
        switch (Util.SpecialEntity.tag)
        {
            case "OnFloor":
            case "InFloor":
            case "OnCeiling":
            case "OnWindowFloor":
                MoveEntity(Util.SpecialEntity, new Vector3(move_offset.x, 0, move_offset.z));
                break;
            case "OnWindow":
            case "OnWall":
                MoveEntityInPlane(Util.SpecialEntity, new Vector3(move_offset.x, 0, move_offset.z));
                break;
            case "OnDesk":
                break;

        }
    }

    /// <summary>
    /// 移动空间中的产品
    /// </summary>
    /// <param name="move_object"></param>
    void MoveEntity(GameObject move_object, Vector3 offsetToOriginal)
    {
        // Needs Util.SpecialSubObj. When that object has an ExternForceLimitEditorProducts, the
        // offset goes to AfterMoveResult and the method returns before the hierarchy walk below.
        if (null == Util.SpecialSubObj)
        {
            return;
        }
        ExternForceLimitEditorProducts extern_component = Util.SpecialSubObj.GetComponent<ExternForceLimitEditorProducts>();
        if (null != extern_component)
        {
            offsetToOriginal = extern_component.AfterMoveResult(offsetToOriginal);
            return;
        }

        //物体图纸产品总根为 move_object
        BaseTag entityTag = move_object.GetComponent<BaseTag>();

        // Without a BaseTag on the root, nothing moves.
        if (null == entityTag)
        {
            return;
        }

        // Breadth-first walk over the `attached` lists, so everything attached to the product, and
        // whatever is attached to those, shifts by the same offset. The offset is added to
        // localPosition, so it acts in each object's parent space. An object listed under two
        // parents is enqueued and shifted once per listing.
        Queue<BaseTag> entityBases = new Queue<BaseTag>();
        entityBases.Enqueue(entityTag);
        while (entityBases.Count != 0)
        {
            entityTag = entityBases.Dequeue();
            entityTag.gameObject.transform.localPosition += offsetToOriginal;
            foreach (GameObject each in entityTag.attached)
            {
                BaseTag tag = each.GetComponent<BaseTag>();
                if (tag != null)
                {
                    entityBases.Enqueue(tag);
                }
            }
        }


    }

    /// <summary>
    /// 移动窗户，墙面挂载的产品
    /// </summary>
    /// <param name="move_object"></param>
    /// <param name="offsetToOrigin"></param>
    void MoveEntityInPlane(GameObject move_object, Vector3 offsetToOrigin)
    {
        // Maps the horizontal offset onto the object's own axes: x along its right vector and z
        // along its up vector. For example, walking 0.5 units forward raises a wall item 0.5 units
        // along its up axis. Only the passed object moves; its attached items are not walked.
        move_object.transform.position = move_object.transform.position + move_object.transform.right * offsetToOrigin.x +
            move_object.transform.up * offsetToOrigin.z;
    }


    /// <summary>
    /// 旋转产品
    /// </summary>
    /// <param name="obj"></param>
    private void TriggerProductRotationInVr(object obj)
    {
        // Rotation targets `vrHitObjectParent` rather than Util.SpecialEntity, so events that
        // arrive before any selection are ignored.
        if (null == vrHitObjectParent)
        {
            return;
        }

        // Only the x component is read; the payload must be a Vector2, which GetPointerBeamLength
        // sends.
        Vector2 rotate_offset = (Vector2)obj;
        sum_angle += rotate_offset.x;
        // The sign of the collected sum gives the direction of one fixed 15 degree step. Any
        // overshoot is discarded because the sum restarts at 0. With x = -0.2 per event, the sum
        // reaches about -1 after five events, one -15 step is applied, and counting starts again.
        if (Mathf.Abs(sum_angle) >= 1)
        {
            RotationEntity(vrHitObjectParent, sum_angle > 0 ? 15 : -15);
            sum_angle = 0;
        }
    }

    /// <summary>
    /// 旋转对物体
    /// </summary>
    /// <param name="rotation_object"></param>
    void RotationEntity(GameObject rotation_object, float angle)
    {
        //物体图纸产品总根为 move_object
        BaseTag entityTag = rotation_object.GetComponent<BaseTag>();

        // Without a BaseTag on the object, nothing turns.
        if (null == entityTag)
        {
            return;
        }
        // Uses the same breadth-first walk over `attached` as MoveEntity. The root turns in place
        // while each attached item orbits the root's position by the same angle, so the group
        // keeps its arrangement.
        Queue<BaseTag> entityBases = new Queue<BaseTag>();
        entityBases.Enqueue(entityTag);
        // Wall and window items turn about their own forward axis. Every other tag turns about the
        // object's up axis.
        switch (rotation_object.tag)
        {
            case "OnWindow":
            case "OnWall":
                while (entityBases.Count != 0)
                {
                    entityTag = entityBases.Dequeue();
                    if (entityTag.gameObject == rotation_object)
                    {
                        // Lowering local z by `angle` turns the root about its own forward axis in
                        // the same sense as the RotateAround about -forward used for attached
                        // items. The new local z is then broadcast as a RotationAngle event.
                        entityTag.gameObject.transform.localEulerAngles = new Vector3(entityTag.gameObject.transform.localEulerAngles.x, entityTag.gameObject.transform.localEulerAngles.y, entityTag.gameObject.transform.localEulerAngles.z - angle);
                        if (null!= TSingletonX<UtilGlobalEvent>.Me)
                        {
                            //旋转产品时,更新角度
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.RotationAngle, rotation_object.transform.localEulerAngles.z);
                        }
                    }
                    else
                    {
                        // Attached items orbit the root's world position, so their offsets from
                        // the root rotate along with it.
                        entityTag.gameObject.transform.RotateAround(rotation_object.transform.position, -rotation_object.transform.forward, angle);
                    }
                    foreach (GameObject each in entityTag.attached)
                    {
                        BaseTag tag = each.GetComponent<BaseTag>();
                        if (tag != null)
                        {
                            entityBases.Enqueue(tag);
                        }
                    }
                }
                break;
            default:
                while (entityBases.Count != 0)
                {
                    entityTag = entityBases.Dequeue();
                    if (entityTag.gameObject == rotation_object)
                    {
                        // The root rotates in world space about its negative up vector, and its
                        // resulting local y is broadcast through RotationAngle.
                        entityTag.gameObject.transform.Rotate(-rotation_object.transform.up, angle, Space.World);
                        if (null != TSingletonX<UtilGlobalEvent>.Me)
                        {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.RotationAngle, rotation_object.transform.localEulerAngles.y);
                        }
                    }
                    else
                    {
                        // Attached items orbit the root's position about the same negative up axis
                        // by the same angle.
                        entityTag.gameObject.transform.RotateAround(rotation_object.transform.position, -rotation_object.transform.up, angle);
                    }
                    foreach (GameObject each in entityTag.attached)
                    {
                        BaseTag tag = each.GetComponent<BaseTag>();
                        if (tag != null)
                        {
                            entityBases.Enqueue(tag);
                        }
                    }

                }
                break;
        }
    }

    #endregion

    /// <summary>
    /// Escape leaves VR from any state. Raycast, pointer update and input handling run only while
    /// UtilParam.VrMode is true, in that order. A selection requested by K in VrGetInput is
    /// therefore carried out by GetPointerBeamLength on the following frame.
    /// </summary>
    private void Update() {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuiteVR();
        }
        if (TSingleton<UtilParam>.Me.VrMode)
        {
            // The ray only stops on layers set in `maskRay`. On a miss the hit struct is left at
            // its default, with a null transform, and GetPointerBeamLength's selection branch
            // relies on that.
            rayHit = Physics.Raycast(laser.position, laser.forward, out pointerCollidedWith, pointerLength, maskRay);
            SetPointerTransform(GetPointerBeamLength(rayHit, pointerCollidedWith), pointerThickness);
            VrGetInput();
        }
    }

    /// <summary>
    /// 退出vr模式
    /// </summary>
    private void QuiteVR()
    {
        // Does nothing outside VR mode. It first restores the 3D scene, then closes the first VR
        // menu and the building-material menu if either is open, and finally hides the VRMenu
        // overlay.
        if (TSingleton<UtilParam>.Me.VrMode)
        {
            Convert3DScenePattern();
            if (VrUiEvent.instance.firstMenuOpen)
            {
                VrUiEvent.instance.HideFirstMenu();
            }
            if (BuildingMaterialUiEvent.instance.EnterSecondMenu)
            {
                BuildingMaterialUiEvent.instance.ReturnScene3D();
            }
            //隐藏vr界面遮罩
            CoreUtility.findGameObject(Util.UIRootObject, "VRMenu").gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// 
    /// 产品移动偏移量
    /// </summary>
    /// <returns></returns>
    Vector3 Entity_Move_Offset()
    {
        // Returns the player's world displacement since the previous call and stores the current
        // position as the new baseline. Example: a baseline of (1,0,2) with the player now at
        // (1.5,0,2) returns (0.5,0,0), and the next call without movement returns zero. A player
        // standing exactly at the origin looks like an unset baseline, so every call there returns
        // zero.
        if (null == playerRoot)
        {
            return Vector3.zero;
        }

        if(pre_position==Vector3.zero)
        {
            pre_position = playerRoot.transform.position;
        }

        move_offset = playerRoot.transform.position - pre_position;
        pre_position = playerRoot.transform.position;
        return move_offset;
    }

    /// <summary>
    /// Handler for OpenVrDoor, registered only while in VR. It opens the scene's OpenDoor object
    /// through its DoorLogic, and only while `isDrawDoorImg` is true.
    /// </summary>
    private void OpenVrDoorBtn(object obj)
    {
        if (null != Scene3D.Me && isDrawDoorImg)
        {
            GameObject openDoor = CoreUtility.findGameObject(Scene3D.Me.gameObject, "OpenDoor");
            DoorLogic doorL = openDoor.GetComponent<DoorLogic>();
            doorL.OpenDoor();
        }
    }

    /// <summary>
    /// Reverses OpenVrSingleEntityBtn. It shows the laser, moves the main root back to the origin,
    /// restores the saved head position, turns the stereo eyes and head back on, re-enables
    /// first-person control, and removes the cloned product with its RotateScaleProductInVr.
    /// </summary>
    private void CloseVrSingleEntityBtn(object obj)
    {
        laser.gameObject.SetActive(true);
        isVrSinglePattern = false;
        Util.MainRootObj.transform.position = new Vector3(0, 0, 0);
        //停止陀螺仪
        GameObject wsRootObject = GameObject.Find("WorldRoot");
        // `mojingPlayerTran` holds what OpenVrSingleEntityBtn saved; before any such call it is
        // Vector3.zero.
        CoreUtility.findGameObject(wsRootObject, "MojingRoot/MojingMain").transform.localPosition = mojingPlayerTran;
        GameObject mojingObj = CoreUtility.findGameObject(wsRootObject, "MojingRoot/Mojing");
        GameObject InputManager = CoreUtility.findGameObject(wsRootObject, "MojingRoot/IntegrateInputManager");
        //开启头显
        MojingVRHead mojingVr = CoreUtility.findGameObjectComponentX<MojingVRHead>(wsRootObject, "MojingRoot/MojingMain/MojingVrHead");
        if (null != mojingVr) {
            // The head's parent rotation is zeroed so the stereo view restarts facing the default
            // direction.
            mojingVr.transform.parent.eulerAngles = new Vector3(0, 0, 0);
            MojingEye[] mojingEyes = mojingVr.gameObject.GetComponentsInChildren<MojingEye>();
            //开启左右眼
            for (int i = 0; i < mojingEyes.Length; ++i) {
                // Only the left and right eyes are re-enabled, each with its component, stereo
                // mode and Camera switched on.
                if (Mojing.Eye.Left == mojingEyes[i].eye || Mojing.Eye.Right == mojingEyes[i].eye) {
                    mojingEyes[i].enabled = true;
                    mojingEyes[i].VRModeEnabled = true;
                    mojingEyes[i].GetComponent<Camera>().enabled = true;
                }

            }
            mojingVr.enabled = true;
            mojingVr.VRModeEnabled = true;
            GameObject centerCameraObj = CoreUtility.findGameObject(
      Util.MainRootObj,
      "MojingRoot/MojingMain/MojingVrHead/Main Camera");
            if ( null!= centerCamera) {
                centerCameraObj.transform.localPosition = Vector3.zero;
                centerCameraObj.transform.localRotation = Quaternion.identity;
            }
        }
      
        Mojing1stController stController = Util.PlayerRoot.GetComponent<Mojing1stController>();
        if (null != stController) {
            stController.enabled = true;
        }
        GameObject product = CoreUtility.findGameObject(Util.MainRootObj, "MojingRoot/Product");
        if (null != product) {
            RotateScaleProductInVr rotateScaleProduct = product.GetComponent<RotateScaleProductInVr>();
            if (null != rotateScaleProduct) {
                // The product's rotate script is destroyed first; then every child of the Product
                // object, which holds the clone made on entry, is destroyed immediately.
                Destroy(rotateScaleProduct);
            }
            CoreUtility.DestroyAllChildrenImmediate(product);
        }
    }

    /// <summary>
    /// Local position of MojingRoot/MojingMain, saved when single-product view opens and written
    /// back when it closes.
    /// </summary>
    private Vector3 mojingPlayerTran;
    private Transform mojingCenterCamera;
    /// <summary>
    /// 打开vr单体场景
    /// </summary>
    private void OpenVrSingleEntityBtn(object obj)
    {
        isVrSinglePattern = true;
       if (null != Scene3D.Me && null != vrHitObjectParent)
        {
            //产品挂点组件
            BaseTag vrEntity = vrHitObjectParent.GetComponent<BaseTag>();

            if (null != vrEntity)
            {
                // Moves the main root to (0, 800, 0). CloseVrSingleEntityBtn sets it back to the
                // origin.
                Util.MainRootObj.transform.position = new Vector3(0, 800, 0);
                //禁用2D下第一视角
                Mojing1stController stController = Util.PlayerRoot.GetComponent<Mojing1stController>();
                if (null != stController) {
                    stController.enabled = false;
                }
                //停止陀螺仪
                GameObject wsRootObject = GameObject.Find("WorldRoot");
                // The head rig's local position is saved before anything else changes, so the exit
                // path can restore it.
                mojingPlayerTran =CoreUtility.findGameObject(wsRootObject, "MojingRoot/MojingMain").transform.localPosition;
                GameObject mojingObj = CoreUtility.findGameObject(wsRootObject, "MojingRoot/Mojing");
                GameObject InputManager = CoreUtility.findGameObject(wsRootObject, "MojingRoot/IntegrateInputManager");
                MojingVRHead mojingVr = CoreUtility.findGameObjectComponentX<MojingVRHead>(wsRootObject, "MojingRoot/MojingMain/MojingVrHead");
                if (null != mojingVr) {
                    // Every MojingEye under the head, and the head itself, is disabled while the
                    // single product is shown.
                    MojingEye[] mojingEyes = mojingVr.gameObject.GetComponentsInChildren<MojingEye>();
                   
                    for (int i = 0; i < mojingEyes.Length; ++i)
                    {
                        mojingEyes[i].enabled = false;

                    }
                    mojingVr.enabled = false;
                  
                }
                // The selected product is copied and, when MojingRoot/Product exists, parented
                // under it after that object is turned 180 degrees about y. The clone gets zero
                // local offset, no local rotation and unit scale. Without the Product object the
                // clone stays unparented at its copied pose.
                GameObject prdocut = UnityEngine.Object.Instantiate(vrEntity.gameObject);
                GameObject productFlag = CoreUtility.findGameObject(Util.MainRootObj, "MojingRoot/Product");
                //挂载克隆实体
                if (null != productFlag) {
                    productFlag.transform.rotation = Quaternion.Euler(new Vector3(0,180,0));
                    prdocut.transform.SetParent(productFlag.transform);
                    prdocut.transform.localPosition = Vector3.zero;
                    prdocut.transform.localRotation = Quaternion.identity;
                    prdocut.transform.localScale = Vector3.one;
                }

                //单体状态下隐藏激光
                laser.gameObject.SetActive(false);
                //添加旋转脚本
              if(null!=productFlag)
                {
                    // RotateScaleProductInVr drives the clone in VR control mode with the centre
                    // camera. It is initialised only when `centerCamera` was found in Start.
                    RotateScaleProductInVr rotateScaleProductInVr = productFlag.AddComponent<RotateScaleProductInVr>();

                    //显示头显摄像机
                    GameObject spetialCenterCamera = CoreUtility.findGameObject(
     Util.MainRootObj,
     "MojingRoot/MojingMain/MojingVrHead/Main Camera");
                    if (null != centerCamera) {
                        Camera spetialCameraCom = centerCamera.GetComponent<Camera>();
                        rotateScaleProductInVr.ControlType = ControlType.VrControl;
                        rotateScaleProductInVr.InitData(spetialCameraCom, prdocut, true);
                    }
                }

            }

        }
    }

    /// <summary>
    /// Sets the door flag read by OpenVrDoorBtn and by the K key; ConvertVirtualVRPattern resets it
    /// to false.
    /// </summary>
    public void IsDrawOpenDoorBtn(bool isd)
    {
        isDrawDoorImg = isd;
    }

    /// <summary>
    /// 转换为vr模式
    /// </summary>
    public void ConvertVirtualVRPattern()
    {

        //操作提示
        OpenNewVrOperationCall();

        // The selection texture is loaded from Resources once per VR session;
        // Convert3DScenePattern sets it back to null.
        if (null == singleEntityTex)
        {
            singleEntityTex = Resources.Load("Texture/家具选中") as Texture;
            if (null != singleEntityTex)
            {
            }
        }

        if (null == openDoorTex)
        {
            // The door texture is taken from the Image under the scene's OpenDoor object, before
            // that object is hidden further down.
            GameObject openDoor = CoreUtility.findGameObject(Scene3D.Me.gameObject, "OpenDoor/Image");
            if (null != openDoor)
            {
                openDoorTex = openDoor.GetComponent<Image>().mainTexture;
            }
        }

        // Hides the other UI panels while VR is active; Convert3DScenePattern shows them again
        // with CloseXPanelShowOther.
        if (null != UIManagerController.Me)
        {
            UIManagerController.Me.ShowXPanelCloseOther("");
        }

        if (null != Scene3D.Me)
        {
            GameObject openDoor = CoreUtility.findGameObject(Scene3D.Me.gameObject, "OpenDoor");
            if (null != openDoor)
            {
                openDoor.SetActive(false);
            }
        }

        //开门
        TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.OpenVrDoor, OpenVrDoorBtn);
        //打开单体vr
        TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.OpenVrSingleEntity, OpenVrSingleEntityBtn);

        //退出单体vr
        TSingletonX<UtilGlobalEvent>.Me.RegisterEvent((int)UtilGlobalEvent.EventType.CloseVrSingleEntity, CloseVrSingleEntityBtn);


        // From now on Update runs the raycast and VR input every frame.
        TSingleton<UtilParam>.Me.VrMode = true;
        //显示vr界面
        CoreUtility.findGameObject(Util.UIRootObject, "VRMenu").gameObject.SetActive(true);
        // The door and single-product flags start cleared every time VR is entered.
        isDrawDoorImg = false;
        isDrawSingleEntityImg = false;
        //K6操作控制
        GameObject mainCam = CoreUtility.findGameObject(worldRoot, "MojingRoot/MojingMain");
        GameObject input = CoreUtility.findGameObject(worldRoot, "MojingRoot/IntegrateInputManager");
        // MojingMain and the input manager are switched on unconditionally. The player's own
        // camera is hidden only when the Mojing object exists.
        mainCam.SetActive(true);
        input.SetActive(true);

        GameObject mojing = CoreUtility.findGameObject(worldRoot, "MojingRoot/Mojing");
        if (null != mojing)
        {
            mojing.SetActive(true);

            Mojing moj = mojing.GetComponent<Mojing>();
            moj.VRModeEnabled = true;

            if (null != playerRoot)
            {
                // The player's first-person controller is switched on while in VR;
                // QuiteVR(GameObject) switches it off again.
                playerRoot.GetComponent<Mojing1stController>().enabled = true;
                GameObject vrHead = CoreUtility.findGameObject(
                    worldRoot,
                    "MojingRoot/MojingMain/MojingVrHead");

            }

            if (null != cameraObject)
            {
                cameraObject.SetActive(false);
            }
            
        }

        //VR视角切换
        if (VRCamera.Instance != null)
        {
            // Looks for a child named MojingMain under this component's own transform and resets
            // its VRCamera to the player's position.
            var mainCamera = transform.FindChild("MojingMain").gameObject;
            mainCamera.SetActive(true);
            var camera = mainCamera.GetComponent<VRCamera>();
            camera.ResetPostion(Util.PlayerRoot.transform.position);
            
        }
        //进入vr模式隐藏建筑切割UI
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.BuildingUiInVrReShow,true);
        // SteamVR is started last, after the scene is switched; Convert3DScenePattern stops it.
        SteamVRController.StartSteamVR();
    }

     /// <summary>
     /// 由vr模式转为3d模式
     /// </summary>
    public void Convert3DScenePattern()
    {


        //隐藏操作提示
        CloseNewVrOperationCall();

        // Re-enables EasyTouch input for the 3D view.
        Util.EasyTouch.SetActive(true);

        if (null != UIManagerController.Me)
        {

            UIManagerController.Me.CloseXPanelShowOther("");
        }

        //取消注册vr按键事件
        TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.OpenVrDoor, OpenVrDoorBtn);
        TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.OpenVrSingleEntity, OpenVrSingleEntityBtn);
        TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent((int)UtilGlobalEvent.EventType.CloseVrSingleEntity, CloseVrSingleEntityBtn);
        // Clearing VrMode stops the per-frame raycast and input handling in Update.
        TSingleton<UtilParam>.Me.VrMode = false;


        GameObject mojing = CoreUtility.findGameObject(worldRoot, "MojingRoot/Mojing");

        if (null != mojing)
        {

            Mojing moj = mojing.GetComponent<Mojing>();
            if(moj != null)
            {
                // VRModeEnabled is toggled, not set. QuiteVR(mojing) therefore runs only when it
                // was true beforehand; if it was false it becomes true and the Mojing objects stay
                // active.
                moj.VRModeEnabled = !moj.VRModeEnabled;
                if (!moj.VRModeEnabled)
                {
                    QuiteVR(mojing);
                }
                if (null != openDoorTex)
                {
                    MojingSDK.Unity_SetOverlay3D(3, openDoorTex.GetNativeTexturePtr().ToInt32(), 0, 0, 1);
                }

                if (null != singleEntityTex)
                {
                    MojingSDK.Unity_SetOverlay3D(3, singleEntityTex.GetNativeTexturePtr().ToInt32(), 0, 0, 1);
                }
            }

           
        }
        else
        {
            // Without a Mojing object, MojingMain is passed instead and is deactivated in its
            // place.
            QuiteVR(CoreUtility.findGameObject(worldRoot, "MojingRoot/MojingMain"));
        }

        //清空单体家具
        singleEntityTex = null;
        //清空开门图片
        openDoorTex = null;

        // Forgets the hovered object, then resets move, rotate and selection state and the default
        // ray filter through Return3DScene.
        this.hitObject = null;
        Return3DScene();

        //退出vr模式显示建筑切割UI
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.BuildingUiInVrReShow, false);
        // Stops what ConvertVirtualVRPattern started.
        SteamVRController.StopSteamVR();
    }


    /// <summary>
    /// 退出Vr操作
    /// </summary>
    /// <param name="mojing"></param>
    private void QuiteVR(GameObject mojing)
    {
        Debug.LogError("退出vr!");
        GameObject vrHead = CoreUtility.findGameObject(worldRoot, "MojingRoot/MojingMain/MojingVrHead");
        if (null != vrHead)
        {
            // The player takes only the head's yaw, so the 3D camera faces where the user was
            // looking; pitch and roll are dropped.
            playerRoot.transform.rotation = Quaternion.Euler(new Vector3(0, vrHead.transform.rotation.eulerAngles.y, 0));
        }
        playerRoot.GetComponent<Mojing1stController>().enabled = false;
        GameObject mojingMain = CoreUtility.findGameObject(worldRoot, "MojingRoot/MojingMain");
        GameObject input = CoreUtility.findGameObject(worldRoot, "MojingRoot/IntegrateInputManager");
        // The passed object, MojingMain and the input manager are deactivated and the normal
        // camera is shown again. This needs `playerRoot` and `cameraObject` from Start.
        mojing.SetActive(false);
        mojingMain.SetActive(false);
        input.SetActive(false);
        cameraObject.SetActive(true);

    }

    /// <summary>
    /// 操作提示
    /// </summary>
    private void OpenNewVrOperationCall()
    {
        // Shows the centre crosshair and the VR hint UI when they exist; CloseNewVrOperationCall
        // hides the same two objects.
        GameObject cross = CoreUtility.findGameObject(Util.UIRootObject, "VrCenterCross");
        if (null != cross)
        {
            cross.SetActive(true);
        }
        GameObject vrOperation = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI");
        if (null != vrOperation)
        {
            vrOperation.SetActive(true);
        }


    }

    /// <summary>
    /// 隐藏操作提示
    /// </summary>
    private void CloseNewVrOperationCall()
    {
        // Objects that cannot be found are skipped without error.
        GameObject cross = CoreUtility.findGameObject(Util.UIRootObject, "VrCenterCross");
        if (null != cross)
        {
            cross.SetActive(false);
        }
        GameObject vrOperation = CoreUtility.findGameObject(Util.UIRootObject, "Vr3DUI");
        if (null != vrOperation)
        {
            vrOperation.SetActive(false);
        }
    }

    /// <summary>
    /// 添加射线寻找
    /// </summary>
    /// <param name="isAdd"></param>
    private void EntityAddRayCastEvent(bool isAdd)
    {
        // Walks every product listed by TbAssetsManager and visits each EntityTapMe under its main
        // asset. isAdd true adds a RayCastMe there, and false destroys an existing one
        // immediately. Adding does not check for an existing RayCastMe, so two add calls leave two
        // components.
        List<TbProduct_Rep_Obj> prdouctObjs =
            SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToGet_AllProductsLists();
        foreach (TbProduct_Rep_Obj each in prdouctObjs)
        {
            if (null != each.P_MainAssetObject)
            {
                EntityTapMe[] entitys = each.P_MainAssetObject.transform.GetComponentsInChildren<EntityTapMe>();
                for (int i = 0; i < entitys.Length; ++i)
                {
                    if (isAdd)
                    {
                        entitys[i].gameObject.AddComponent<RayCastMe>();
                    }
                    else
                    {
                        RayCastMe rayCastMe = entitys[i].gameObject.GetComponent<RayCastMe>();
                        if (null != rayCastMe)
                        {
                            DestroyImmediate(rayCastMe);
                        }
                    }
                }

            }
        }

    }


    /// <summary>
    /// Ends a move or rotate, but only while the ray is on a target. It clears the move and rotate
    /// flags, marks nothing as picked, detaches the product, marks the first menu closed, raises
    /// UnSelectProductEntity, and restores the Entity, Wall and Floor filter. With `rayDown` false
    /// the call does nothing, and the product keeps following the pointer.
    /// </summary>
    public void CallVrMoveObjectEventBack()
    {
        if (rayDown)
        {
            vrMoveObject = false;
            vrRotateObject = false;
            vrDelete = true;
            lay = string.Format("{0}{1}{2}", "Entity", "Wall", "Floor");
            // Clearing the parent leaves the product at the scene root while keeping its world
            // position.
            vrHitObjectParent.transform.parent = null;
            VrUiEvent.instance.firstMenuOpen = false;
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.UnSelectProductEntity);


            maskRay = 1 << LayerMask.NameToLayer("Entity")
               | 1 << LayerMask.NameToLayer("Wall")
               | 1 << LayerMask.NameToLayer("Floor");
        }
    }

    //退出单体操作
    public void Return3DScene()
    {

        // Same reset as CallVrMoveObjectEventBack, but without the `rayDown` check, the detaching
        // or the menu flag. It runs when leaving VR and when L closes the first menu.
        vrMoveObject = false;
        vrRotateObject = false;
        vrDelete = true;
        lay = string.Format("{0}{1}{2}", "Entity", "Wall", "Floor");
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.UnSelectProductEntity);


        maskRay = 1 << LayerMask.NameToLayer("Entity")
           | 1 << LayerMask.NameToLayer("Wall")
           | 1 << LayerMask.NameToLayer("Floor");
    }


    /// <summary>
    /// Snaps the selected mesh's parent to the laser tip and makes the mesh a trigger.
    /// `vrHitObject` must carry a MeshCollider and have a parent.
    /// </summary>
    public void VrMoveObjectEvent()
    {
        vrHitObject.GetComponent<MeshCollider>().isTrigger = true;
        vrHitObject.transform.parent.position = pointerTip.transform.position;
    }

    /// <summary>
    /// 创建激光
    /// </summary>
    private void InitPointer() {
        // Builds the beam as a cube and the tip as a sphere, both children of `laser`, with
        // trigger colliders. They are placed on layer 2, Unity's Ignore Raycast layer.
        pointer = GameObject.CreatePrimitive(PrimitiveType.Cube);
        pointer.transform.name = string.Format("Ray", gameObject.name);
        pointer.transform.SetParent(laser);
        pointer.GetComponent<BoxCollider>().isTrigger = true;
        pointer.layer = 2;

        pointerTip = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        pointerTip.transform.name = string.Format("pointerTip", gameObject.name);
        pointerTip.transform.SetParent(laser);
        pointerTip.transform.localScale = pointerTipScale;
        pointerTip.GetComponent<SphereCollider>().isTrigger = true;
        pointerTip.layer = 2;

        // The tip starts at full `pointerLength` until the first raycast in Update shortens it.
        SetPointerTransform(pointerLength, pointerLength);
    }

    /// <summary>
    /// 设置长和宽
    /// </summary>
    /// <param name="setLength"></param>
    /// <param name="setThicknes"></param>
    private void SetPointerTransform(float setLength, float setThicknes)
    {
        // Only the tip moves, to `setLength` along the laser's local forward axis. For example, a
        // hit 2.5 units away puts it at local (0, 0, 2.5).
        pointerTip.transform.localPosition = new Vector3(0f, 0f, setLength);
    }

    /// <summary>
    /// 获取射线得长度
    /// </summary>
    /// <param name="hasRayHit"></param>
    /// <param name="collidedWith"></param>
    /// <returns></returns>
    private float GetPointerBeamLength(bool hasRayHit, RaycastHit collidedWith) {
        // Use default or distance
        float actualLength = pointerLength;
        //射中物体
       
        if (!selected_states && collidedWith.transform != null && collidedWith.transform.parent != null)
        {
            //获取射中的物体
            vrHitObject = collidedWith.transform.gameObject;
            // A pending selection takes whatever the ray hit this frame, as long as that object
            // has a parent. The hit object becomes `vrHitObject` and its parent becomes
            // `vrHitObjectParent`. A miss leaves the request pending.
            vrHitObjectParent = collidedWith.transform.parent.gameObject;

            // A parent on the Entity layer opens the product menu, records the product's ID and
            // marks it picked. Otherwise a hit on Wall or Floor opens the building-material menu.
            // Either menu opens only while `showEntityUI` allows it, and both paths clear that
            // flag.
            if (vrHitObjectParent.layer == LayerMask.NameToLayer("Entity"))
            {
                if (showEntityUI)
                {
                    showEntityUI = false;
                    vrDelete = false;
                    GetObjectID(vrHitObjectParent);
                    VrUiEvent.instance.ShowFirstMenu();
                }
            }
            else if (vrHitObject.layer == LayerMask.NameToLayer("Wall") || vrHitObject.layer == LayerMask.NameToLayer("Floor"))
            {
                if (showEntityUI)
                {
                    showEntityUI=false;
                    BuildFourMenuController.instance.GetData(vrHitObject);
                    BuildingMaterialUiEvent.instance.ShowBuildFirstMenu();
                }
            }


            // SelectProductEntity fires for every parented hit, whether or not a menu opened.
            // `selected_states` then returns to true, so one request makes one selection.
            if (null != TSingletonX<UtilGlobalEvent>.Me) {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent
                    ((int)UtilGlobalEvent.EventType.SelectProductEntity, vrHitObject);
            }
            selected_states = true;
        }

        //是否可移动
        if (vrMoveObject)
        {
            // While moving, every frame hides the menu, narrows the ray filter to the surfaces the
            // product's tag allows, and raises a rotate event from the controller's x axis and a
            // move event from the player's displacement. These reach TriggerProductRotationInVr
            // and TriggerProductMoveInVr through the global dispatcher.
            vrRotateObject = true;
            VrUiEvent.instance.MoveObjHideMenu();
            SetVrMoveObjectPositionEvent(vrHitObjectParent);
            VRMainMenu.Instance.ClickMoveAndRotation();

            // The rotate payload is the controller x scaled by 0.2; the handler does not read its
            // y part.
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.ProductRotation,new Vector2(MojingSample.CrossPlatformInput.MojingInput.MojingInputManager.Instance.x * 0.2f, 0.01f));
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.ProductMove, Entity_Move_Offset());

            //获取移动或者旋转的组件
            if (rotateAngle ==null)
            {
                // The angle display is looked up once under the centre camera's parent, then given
                // the product's local y every frame.
                rotateAngle = CoreUtility.findGameObject(centerCamera.transform.parent.gameObject, "Canvas/VRMoveAndRotation").GetComponent<RotationAngle>();
            }
            rotateAngle.SetAngle(vrHitObjectParent.transform.localEulerAngles.y);

        }

        // Check if we have a hit
        if (!hasRayHit
            || (pointerContactTarget && pointerContactTarget != collidedWith.transform))
        {
            // A miss, or a hit on something other than the previous contact, resets contact state,
            // colour, `rayDown` and `hitObject`. When the new hit is a target, the next branch
            // sets them again in the same call.
            pointerContactDistance = 0.0f;
            pointerContactTarget = null;
            destinationPosition = Vector3.zero;
            UpdatePointerMaterial(pointerMissColor);

            isDrawSingleEntityImg = false;
            rayDown = false;
            hitObject = null;
        }

        // Membership is a substring test on the layer name. With `lay` = "WindowFloor", hits on
        // layers named Window, Floor and WindowFloor all count as targets.
        if (hasRayHit && lay.Contains(LayerMask.LayerToName(collidedWith.collider.gameObject.layer)))
        {

            pointerContactDistance = collidedWith.distance;
            pointerContactTarget = collidedWith.transform;
            destinationPosition = pointerTip.transform.position;
            UpdatePointerMaterial(pointerHitColor);

            hitObject = collidedWith.transform.gameObject;

            rayDown = true;

            //是否可移动
            if (vrMoveObject)
            {
                // During a move the product follows the tip exactly. Its first MeshCollider
                // becomes a trigger so the dragged product does not push against what it passes.
                MeshCollider mCollider2 = vrHitObjectParent.GetComponentInChildren<MeshCollider>();
                if (mCollider2 != null)
                {
                    mCollider2.isTrigger = true;
                }
                vrHitObjectParent.transform.position = pointerTip.transform.position;
            }
        }
        else if (hasRayHit && !lay.Contains(LayerMask.LayerToName(collidedWith.collider.gameObject.layer)))
        {

            // Hits on layers the filter rejects still stop the beam but show the miss colour and
            // clear `rayDown`. In move mode the product follows only the tip's x and z and keeps
            // its current height.
            pointerContactDistance = collidedWith.distance;
            pointerContactTarget = collidedWith.transform;
            destinationPosition = pointerTip.transform.position;
            UpdatePointerMaterial(pointerMissColor);

            rayDown = false;
            isDrawSingleEntityImg = false;
            hitObject = null;


            //可移动状态下
            if (vrMoveObject)
            {
                MeshCollider mCollider3 = vrHitObjectParent.GetComponentInChildren<MeshCollider>();
                if (mCollider3 != null)
                {
                    mCollider3.isTrigger = true;
                }
                vrHitObjectParent.transform.position = new Vector3(pointerTip.transform.position.x,
                    vrHitObjectParent.transform.position.y, pointerTip.transform.position.z);

            }
        }

        // Adjust for distance
        if (hasRayHit && pointerContactDistance < pointerLength) {
            // The beam ends at the contact when a hit is closer than `pointerLength`, and
            // otherwise uses the full length. For example, a hit at 3.2 with length 100 gives 3.2,
            // while a miss gives 100.
            actualLength = pointerContactDistance;
        }

        return actualLength;
    }

    /// <summary>
    /// 更新激光颜色
    /// </summary>
    /// <param name="color"></param>
    private void UpdatePointerMaterial(Color color)
    {
    }

    /// <summary>
    /// Gives `pointerMaterial` to every direct child of `laser`; each child must have a
    /// MeshRenderer.
    /// </summary>
    private void SetPointMaterail()
    {
        foreach (Transform each in laser)
        {
            each.GetComponent<MeshRenderer>().material = pointerMaterial;
        }

    }


    /// <summary>
    /// vr下操作产品移动轨迹
    /// </summary>
    /// <param name="obj"></param>
    private void SetVrMoveObjectPositionEvent(GameObject obj)
    {
        // Narrows the ray for a product being moved. `lay` names the surface the product may sit
        // on, and `maskRay` lists the layers that may stop the ray: that surface plus blockers
        // such as walls and doors. Unlisted tags leave both unchanged.
        if (null == obj)
        {
            return;
        }
        if (null != obj)
        {
            switch (obj.tag)
            {
                case "OnFloor":
                case "InFloor":
                    // For a floor item the ray can stop on Wall, Floor or Door, but only Floor
                    // hits count. Pointing at a wall therefore slides the product to the tip's x
                    // and z at its current height.
                    lay = "Floor";
                    maskRay = 1 << LayerMask.NameToLayer("Wall")
                        | 1 << LayerMask.NameToLayer("Floor")
                        | 1 << LayerMask.NameToLayer("Door");
                    break;
                case "OnCeiling":
                    lay = "Ceiling";
                    maskRay = 1 << LayerMask.NameToLayer("Wall")
                        | 1 << LayerMask.NameToLayer("Ceiling")
                        | 1 << LayerMask.NameToLayer("Door");
                    break;
                case "OnWindowFloor":
                    // "WindowFloor" also contains "Window" and "Floor", so hits on all three
                    // layers count as targets here.
                    lay = "WindowFloor";
                    maskRay = 1 << LayerMask.NameToLayer("Wall")
                        | 1 << LayerMask.NameToLayer("Floor")
                        | 1 << LayerMask.NameToLayer("Door")
                        | 1 << LayerMask.NameToLayer("Window")
                        | 1 << LayerMask.NameToLayer("WindowFloor");
                    break;
                case "OnWindow":
                    lay = "Window";
                    maskRay = 1 << LayerMask.NameToLayer("Wall")
                        | 1 << LayerMask.NameToLayer("Floor")
                        | 1 << LayerMask.NameToLayer("Door")
                        | 1 << LayerMask.NameToLayer("Window")
                        | 1 << LayerMask.NameToLayer("WindowFloor");
                    break;
                case "OnWall":
                    // Wall items count only Wall hits as targets; doors and windows still stop the
                    // ray.
                    lay = "Wall";
                    maskRay = 1 << LayerMask.NameToLayer("Wall")
                        | 1 << LayerMask.NameToLayer("Door")
                        | 1 << LayerMask.NameToLayer("Window")
                        | 1 << LayerMask.NameToLayer("WindowFloor");
                    break;
                case "OnDesk":
                    // Desk items count Entity hits as targets, so they follow the tip onto other
                    // products.
                    lay = "Entity";
                    maskRay = 1 << LayerMask.NameToLayer("Entity")
                        | 1 << LayerMask.NameToLayer("Floor")
                        | 1 << LayerMask.NameToLayer("Window")
                        | 1 << LayerMask.NameToLayer("WindowFloor");
                    break;

            }

        }
    }

    /// <summary>
    /// 获取物体数据接口标示
    /// </summary>
    /// <param name="obj"></param>
    private void GetObjectID(GameObject obj)
    {
        // Copies the ID and layout type from the selected parent's BaseTag; without a BaseTag the
        // previous values stay.
        BaseTag baseTag = obj.GetComponent<BaseTag>();
        if (null != baseTag)
        {
            objID = baseTag.ID;
            Debug.LogError("ID  " + objID);
            layType = baseTag.LayoutType.ToString();

        }
    }

    public void VrGetInput()
    {

        //射线点击物体

        if (Input.GetKeyDown(KeyCode.K))
        {
            //点击射击，可移动模式下
            if (IsDrawDoorImg && !VrMoveObject)
            {
                // K opens the door when the door flag is on and nothing is being moved.
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.OpenVrDoor);
            }

            if (TSingleton<UtilParam>.Me.VrMode && RayDown)
            {
                if (!VrUiEvent.instance.firstMenuOpen
                    && !BuildingMaterialUiEvent.instance.BuildFirstMenuShow
                    && !vrMoveObject &&!BuildingMaterialUiEvent.instance.EnterSecondMenu)
                {
                    // With the ray on a target, no menu open and no move running, K requests a
                    // selection that GetPointerBeamLength carries out on the next frame.
                    selected_states = false;
                }
            }

            //点击射击，可移动模式下
            if (VrMoveObject && RayDown)
            {
                // K while moving and on a target drops the product: the menus are hidden and the
                // move state is reset.
                VrUiEvent.instance.HideFirstMenu();
                SecondUiController.show_flag = false;
                CallVrMoveObjectEventBack();
                VrUiEvent.instance.HideRotateMenu();
            }

            //建筑进入detail菜单
            if (TSingleton<UtilParam>.Me.VrMode &&  RayDown
                && BuildingMaterialUiEvent.instance.BuildFirstMenuShow)
            {
                // With the building menu showing, K passes the wall or floor object to that menu
                // and opens its second level.
                BuildingMaterialUiEvent.instance.GetGameObjectCatId(vrHitObject);
                BuildingMaterialUiEvent.instance.SelectBuildSecondMenuBtn();

            }
            //进入第四个菜单按下enter键触发该事件
            if (BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                // In the fourth building menu, K presses its current button.
                BuildFourMenuController.instance.PressCurBtn();
            }
        }

        //退出键
        else if (Input.GetKeyDown(KeyCode.L))
        {
            // L drops a moving product the same way K does.
            if (VrMoveObject && RayDown)
            {
                //单体vr界面状态下
                VrUiEvent.instance.HideFirstMenu();
                SecondUiController.show_flag = false;
                CallVrMoveObjectEventBack();
                VrUiEvent.instance.HideRotateMenu();
            }

            if (TSingleton<UtilParam>.Me.VrMode && VrUiEvent.instance.firstMenuOpen
                && !SecondUiController.show_flag && !monomerShow)
            {
                // L with only the first menu open, outside single-product view, closes that menu
                // and resets to the plain 3D state.
                VrUiEvent.instance.ReturnFirstMenu();
                VrUiEvent.instance.HideFirstMenu();
                Return3DScene();
            }
            //如果第二级界面存在
            if (VrUiEvent.instance.firstMenuOpen && SecondUiController.show_flag)
            {
                // L with the second menu open steps back to the first menu.
                VrUiEvent.instance.ReturnFirstMenu();
            }
            //如果第一菜单存在
            if (VrUiEvent.instance.firstMenuOpen && monomerShow)
            {
                // In single-product view, L raises CloseVrSingleEntity, which
                // CloseVrSingleEntityBtn handles while VR is on, and then hides the first menu.
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilGlobalEvent.EventType.CloseVrSingleEntity);
                VrUiEvent.instance.HideFirstMenu();

            }
            //如果处于二级菜单让墙面可点击
            if (BuildingMaterialUiEvent.instance.EnterSecondMenu
                || BuildingMaterialUiEvent.instance.BuildFirstMenuShow)
            {
                // L in any building menu returns the building UI to the scene.
                BuildingMaterialUiEvent.instance.ReturnScene3D();
            }
            //第四个菜单初始化
            if (BuildingMaterialUiEvent.instance.EnterthreeMenu)
            {
                // Leaving the third building menu resets it and clears its entered flag.
                BuildingMaterialUiEvent.instance.initializeBuildThreeMenu();
                BuildingMaterialUiEvent.instance.EnterthreeMenu = false;
            }
        }
        else if (Input.GetKeyDown(KeyCode.C))
        {
            // C ends a move only after a product has been picked, that is while `VrDelete` is
            // false.
            if (!VrDelete && VrMoveObject)
            {
                CallVrMoveObjectEventBack();
            }
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {

            if (VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.PressCurrent();
            }


            //enter 两级菜单操作
            if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.PressCurrent();
            }


        }

        //上箭头
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            // Up and down go to the deepest open menu in a fixed order: first menu, second menu,
            // then the building second, third and fourth menus. Only the first matching menu
            // moves.
            if (menu_controller != null && VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.HoverPrev();
            }
            else if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.HoverPrev();
            }
            //建筑切割
            else if (BuildingMaterialUiEvent.instance.EnterSecondMenu
                && !BuildingMaterialUiEvent.instance.EnterthreeMenu)
            {
                BuildSecondMenuController.instance.HoverPrev();
            }
            else if (BuildingMaterialUiEvent.instance.EnterthreeMenu
                && !BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildThreeMenuController.instance.HoverPrev();
            }
            else if (BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildFourMenuController.instance.HoverPrev();
            }

        }

        //下箭头按钮
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {

            //第一个菜单当前选中改变
            if (menu_controller != null && VrUiEvent.instance.firstMenuOpen && !SecondUiController.show_flag)
            {
                menu_controller.HoverNext();
            }
            //第二菜单选中改变
            else if (secondUi_controller != null && SecondUiController.show_flag)
            {
                secondUi_controller.HoverNext();
            }
            //建筑切割
            else if (BuildingMaterialUiEvent.instance.EnterSecondMenu
                && !BuildingMaterialUiEvent.instance.EnterthreeMenu)
            {
                BuildSecondMenuController.instance.HoverNext();
            }
            else if (BuildingMaterialUiEvent.instance.EnterthreeMenu
                && !BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildThreeMenuController.instance.HoverNext();
            }
            else if (BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildFourMenuController.instance.HoverNext();
            }
        }


        //右箭头按钮
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {

            // Right opens the second menu when the first menu's current index is 1 and no style is
            // loading, and it hovers the second menu's first button.
            if (!VrUiEvent.instance.LoadObjStyle && MenuController.buttonCurIndex == 1)
            {
                secondUi_controller.Show();
                SecondUiController.show_flag = true;
                //打开之后让第一个按钮处于选中状态
                secondUi_controller.HoverNext();
            }
            //建筑切割
            if (BuildingMaterialUiEvent.instance.EnterSecondMenu
                && !BuildingMaterialUiEvent.instance.EnterthreeMenu)
            {
                if(!BuildingMaterialUiEvent.instance.EnterthreeMenu)
                {
                    BuildThreeMenuController.instance.HoverNext();
                    BuildFourMenuController.instance.Show();
                }
                // In the building second menu, right hovers the first third-menu entry, shows the
                // fourth menu, and starts ControllerThreeMenu with 0.05 on this component.
                StartCoroutine(BuildingMaterialUiEvent.instance.ControllerThreeMenu(0.05f));
            }
            //第三菜单右边点击后，激活第四个菜单
            if (BuildingMaterialUiEvent.instance.EnterthreeMenu)
            {
                // In the third menu, the first right press hovers the first fourth-menu entry and
                // marks the fourth menu as entered; later presses only keep that flag set.
                if (!BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
                {
                    BuildFourMenuController.instance.HoverNext();
                }
                BuildingMaterialUiEvent.instance.EnterbuildFourMenu = true;
            }

        }
        //左箭头按钮
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Left returns to the first menu unless a style is loading. In the building menus it
            // steps back one level, and leaving the third menu hides the fourth and resets its
            // index to -1.
            if (!VrUiEvent.instance.LoadObjStyle)
            {
                VrUiEvent.instance.ReturnFirstMenu();
            }

            //建筑切割后退
            if (BuildingMaterialUiEvent.instance.EnterthreeMenu
                && !BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildingMaterialUiEvent.instance.initializeBuildThreeMenu();
                BuildingMaterialUiEvent.instance.EnterthreeMenu = false;
                BuildingMaterialUiEvent.instance.buildFourMenu.SetActive(false);
                BuildFourMenuController.instance.ButtonCurIndex = -1;
            }
            if (BuildingMaterialUiEvent.instance.EnterbuildFourMenu)
            {
                BuildingMaterialUiEvent.instance.initializeBuildFourMenu();
                BuildingMaterialUiEvent.instance.EnterbuildFourMenu = false;
            }

        }

    }
}
