/*
 * Lets the user drag a product icon out of a UI list and drop the product into the 3D room. Once
 * the pointer leaves the source icon, StartInstanceGameObject makes a floating copy of the icon
 * and asks TbAssetsManager to add the product at the origin. When the asset-load event reports
 * that product, the model is placed by raycasting against floor, wall, ceiling, window, door and
 * entity layers, with the rule chosen by the model's tag. OnDrag keeps moving the loaded model
 * under the pointer, and OnEndDrag records the final hits and checks or snaps the placement. The
 * shared fields (rep_obj, subObj, the last hits, coll_to_normal and the drag flags) tie these
 * callbacks together, so their order matters. A model that cannot be placed is reported through
 * global event 200 and removed with AskToRemove_Product.
 */
using System;
using System.Collections.Generic;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewDrag : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Pointer y position at the start of the drag, recorded by OnBeginDrag.
    /// </summary>
    private float positionY;

    /// <summary>
    /// Refreshed from EventSystem.current on each IsAddEntityOverUI call rather than cached once,
    /// so it follows whichever event system is active.
    /// </summary>
    private EventSystem uiEventSystem;

    /// <summary>
    /// False from OnBeginDrag until OnDrag sees the pointer leave the dragged icon, then true until
    /// OnEndDrag finishes. OnCompleteSetEntityPosition branches on it: true means the model
    /// finished loading while the pointer is still dragging, and false means the drop already
    /// happened and its recorded hits are used.
    /// </summary>
    private bool startingDrag;

    /// <summary>
    /// Set in StartInstanceGameObject when the download is requested and cleared by the matching
    /// load-completed event. While it is true a new drag is refused, so only one product is in
    /// flight at a time.
    /// </summary>
    public bool isDownLoadProduct;

    /// <summary>
    /// Product currently being added. The load-completed handler compares it by reference against
    /// the reported product, because that static event fires for every product, not just this
    /// drag's.
    /// </summary>
    public TbProduct_Rep_Obj rep_obj;

    /// <summary>
    /// Texture written into the dropped-on surface's material when dragTag is Texture; nothing is
    /// applied while it is null.
    /// </summary>
    private Texture rep_text;

    /// <summary>
    /// Child of the loaded model returned by FindSubGameObject. It supplies mesh_size, is handed to
    /// ShowExtent, and is what the trigger helpers change; a null value after loading makes the
    /// product be removed.
    /// </summary>
    private GameObject subObj;

    /// <summary>
    /// Floating UI copy of the dragged icon. Created in StartInstanceGameObject, moved by OnDrag,
    /// and destroyed either when the real model has loaded or in OnEndDrag, whichever comes first.
    /// </summary>
    private GameObject instImg;

    /// <summary>
    /// Last pointer ray. NoTouchSetEntityParam reuses it for its fallback raycast, so it must
    /// already hold a ray from the current pointer before that method runs.
    /// </summary>
    private Ray ray;

    /// <summary>
    /// Vertical probe rays, cast from just off a surface, used to find the floor above or below a
    /// point.
    /// </summary>
    private Ray rayUp;

    private Ray rayDown;

    /// <summary>
    /// Scratch hit shared by the drag update and the end-of-drag checks. OnEndDragSetEntityPosition
    /// leaves the last check's result in it and then passes it to NoTouchSetEntityParam.
    /// </summary>
    private RaycastHit hit;

    /// <summary>
    /// Last pointer hit against room surfaces only (floor, wall, ceiling, window sill, window,
    /// door, door controller, curtain) with no Entity layer. Set in OnEndDrag or
    /// TouchSetEntittyParam and read by the placement methods.
    /// </summary>
    private RaycastHit lastEmptyScenehit;

    /// <summary>
    /// Same raycast as lastEmptyScenehit but with the Entity layer included, so it can land on
    /// furniture; OnDesk placement reads this one.
    /// </summary>
    private RaycastHit lastEntityhit;

    /// <summary>
    /// Reused by every UI raycast, so dragging does not allocate a new list per event.
    /// </summary>
    private List<RaycastResult> uiRaycastResultCache = new List<RaycastResult>();

    /// <summary>
    /// Extents of subObj relative to the loaded model. Its z component is the distance used to step
    /// a model out from a wall, window or door surface so it does not sink into it.
    /// </summary>
    private Vector3 mesh_size;

    /// <summary>
    /// Icon object being dragged, set from outside through CopyImg. Its child id gives the
    /// product's layout type. The load-completed handler resets it to null after every event it
    /// handles.
    /// </summary>
    private GameObject copyImg;

    /// <summary>
    /// Set to true at the start of each drag and overwritten by global event 101. In
    /// IntelligenceOpe mode, while it is true, OnDrag and OnEndDrag skip their own placement.
    /// </summary>
    private bool isItelliPlaceMent;

    /// <summary>
    /// Set once guidance step 3 has been hidden after loading; OnEndDrag then shows step 4 on the
    /// placed model.
    /// </summary>
    private bool isHideGuidanceThree;

    /// <summary>
    /// Lets the load-completed handler show guidance step 4 only if the drag has already ended;
    /// otherwise OnEndDrag shows it.
    /// </summary>
    private bool isEndDrag;

    //为了吊灯用的  
    private List<GameObject> ceilingPoint = new List<GameObject>();
    /// <summary>
    /// Static handle to the instance, assigned in Awake; with several instances, the last one to
    /// wake wins.
    /// </summary>
    public static ScrollViewDrag Me = null;
    public void clearCeilingPoint() {
        ceilingPoint.Clear();
    }
    /// <summary>
    /// Must be set to the dragged icon before OnDrag leaves it, or no product is instantiated for
    /// that drag.
    /// </summary>
    public GameObject CopyImg {
        get { return copyImg; }
        set { copyImg = value; }
    }
    #region 自动布置需要
    /// <summary>
    /// Outward normal cached per wall-like collider (wall, door, door controller, window, curtain).
    /// It is computed once from the camera position when first hit and is used instead of
    /// transform.up. OnDrag clears it whenever a new product drag starts, so a normal stays fixed
    /// for a whole drag even if the camera moves.
    /// </summary>
    private Dictionary<GameObject, Vector3> coll_to_normal = new Dictionary<GameObject, Vector3>();
    /// <summary>
    /// Model is set by StartInstanceGameObject. Texture makes OnEndDragSetEntityPosition paint the
    /// hit surface and makes drag updates do nothing.
    /// </summary>
    WorldObjectsTag dragTag;
    /// <summary>
    /// Cleared at drag start and set when this drag's model has loaded; drag and end-drag placement
    /// do nothing until it is true.
    /// </summary>
    private bool load_complete = false;
    #endregion

    void Awake() {
        // Assigned in Awake so other scripts can reach the instance from their Start.
        Me = this;
    }
    void Start()
    {
        // These are static events shared by every product, so the handler filters on rep_obj. They
        // are unsubscribed in OnDestroy, or the static delegate would keep calling into a
        // destroyed component.
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        // The event-101 handler is registered only if the event hub already exists when Start
        // runs.
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent(101, IsIntelligencePlamentPlace);
        }
    }

    void OnDestroy()
    {
        // Mirrors every subscription made in Start.
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent(101, IsIntelligencePlamentPlace);
        }
    }
    // 下载失败
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
    }
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly)
    {
    }
    //一键布置第二次摆放的情况
    private void IsIntelligencePlamentPlace(object obj)
    {
        // The payload must be a bool or the cast throws. A false value lifts the drag-time
        // suppression and places rep_obj right away through OnCompleteSetEntityPosition, using the
        // branch that matches the current startingDrag.
        isItelliPlaceMent = (bool)obj;
        if (!isItelliPlaceMent)
        {
            OnCompleteSetEntityPosition(rep_obj);
        }
    }

    /// <summary>
    /// Runs when any product's asset finishes loading. For this drag's product it sets the layer
    /// and guidance, and checks that the model has a tag and a sub object. It then hands placement
    /// either to event 100 (IntelligenceOpe mode) or to OnCompleteSetEntityPosition plus event 107.
    /// Any model still at the origin with identity rotation afterwards is removed. Every failure
    /// posts event 200 and asks the asset manager to remove the product.
    /// </summary>
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        // Reference check: events for other products skip straight to the CopyImg reset at the
        // end.
        if (rep_obj == whichProductObj)
        {
            // Cleared before checking the result, so even a failed load lets the next drag begin.
            isDownLoadProduct = false;
            if (null != whichProductObj.P_MainAssetObject)
            {
                load_complete = true;
                // Hides any extent display before the new model is shown; ShowExtent turns it back
                // on once the model is placed.
                UtilToolFunction.CloseExtent(false);
                // The drag raycast masks never include SelectedEntity, so putting the model on
                // that layer keeps pointer rays from hitting the model being dragged.
                whichProductObj.P_MainAssetObject.transform.setGameObject_layer(LayerMask.NameToLayer("SelectedEntity"));

                // Any exception from the guidance panel is swallowed so that placement still goes
                // ahead.
                try
                {
                    GuidancePanel.Me.HideGuidanceByIndex(3, null);
                    if (isEndDrag)
                    {
                        GuidancePanel.Me.ShowGuidanceByIndex(4, whichProductObj.P_MainAssetObject.transform);
                    }
                    isHideGuidanceThree = true;
                }
                catch (Exception)
                {
                }

                // An untagged model matches no placement rule, so it is removed. The early return
                // also skips the CopyImg reset at the end of the method.
                if (whichProductObj.P_MainAssetObject.tag == "Untagged")
                {
                    if (TSingletonX<UtilGlobalEvent>.Me != null)
                    {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("[{0}] 模型标志出错，没有标志放在哪里", whichProductObj.P_ID));
                    }
                    TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                    return;
                }
                // The real model now exists, so the floating icon copy is no longer needed.
                if (null != instImg)
                {
                    DestroyImmediate(instImg);
                    instImg = null;
                }
                subObj = whichProductObj.P_MainAssetObject.FindSubGameObject();
                if (null != subObj)
                {
                    // Measured once here and reused by every later offset along a surface normal.
                    mesh_size = subObj.MeshBoundExtentsSize(whichProductObj.P_MainAssetObject);
                    EntityTapMe.lastSelect = subObj;
                  
                    // In IntelligenceOpe mode this method places nothing itself. It sets the
                    // layout type, raises event 100 with the product for other code to place it,
                    // and shows the extent.
                    if (TSingleton<UtilParam>.Me.opeAddEntity == AddEntityPattern.IntelligenceOpe)
                    {
                        // When copyImg is null, childId is null; TryParse then returns false and
                        // P_LayoutType keeps its current value.
                        string childId = null != copyImg ? MainLogic.Instance.getChildId(copyImg.transform) : null;
                        int intParse;
                        if (Int32.TryParse(childId, out intParse))
                        {
                            whichProductObj.P_LayoutType = intParse;
                        }

                        if (TSingletonX<UtilGlobalEvent>.Me != null)
                        {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(100, whichProductObj);
                        }

                        if (null != whichProductObj.P_MainAssetObject)
                        {
                            UtilToolFunction.ShowExtent(whichProductObj.P_MainAssetObject, subObj);
                        }
                    }
                    else
                    {
                        // Here copyImg is read without a null check. Any exception from it or from
                        // getChildId is caught and reported, and placement still continues.
                        try
                        {
                            string childId = MainLogic.Instance.getChildId(copyImg.transform);
                            int intParse;
                            if (Int32.TryParse(childId, out intParse))
                            {
                                whichProductObj.P_LayoutType = intParse;
                            }
                        }
                        catch (Exception) {
                            if (TSingletonX<UtilGlobalEvent>.Me != null) {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("某人代码获得模型类型出错,模型id:{0}", whichProductObj.P_ID));
                            }
                        }
                        // Places the model at once, using the drag or the drop branch according to
                        // startingDrag.
                        OnCompleteSetEntityPosition(whichProductObj);

                        if (TSingletonX<UtilGlobalEvent>.Me != null) {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(107, whichProductObj);
                        }
                    }
                    // The product was added at Vector3.zero with no rotation, so a model that no
                    // placement step moved is still at the origin with identity rotation, and it
                    // is removed.
                    if (null != whichProductObj.P_MainAssetObject &&
                        Vector3.zero == whichProductObj.P_MainAssetObject.transform.position &&
                        Quaternion.identity == whichProductObj.P_MainAssetObject.transform.rotation)
                    {
                        if (TSingletonX<UtilGlobalEvent>.Me != null)
                        {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}]摆放位置回到原点被删掉了", whichProductObj.P_ID));
                        }
                        TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                    }
                }
                else
                {
                    // No sub object means there is nothing to measure or show extents for, so the
                    // product is dropped.
                    if (TSingletonX<UtilGlobalEvent>.Me != null)
                    {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}]没有设置碰撞器", whichProductObj.P_ID));
                    }
                    TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                }
            }
            else
            {
                // The load produced no model; the product is removed and the download panel, if
                // any, is closed.
                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("加载出来的[id,{0}]模型GameObject是NULL,确保网络畅通或者模型有ab库", whichProductObj.P_ID));
                }
                TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                if (null != LoadingPanel.Me) {
                    LoadingPanel.Me.CloseNewProductDownLoadPanel();
                }
            }
        }

        // Runs for every load-completed event that does not take the untagged early return,
        // including events for other products, so the icon reference never outlives one load.
        CopyImg = null;

     

    }

    /// <summary>
    /// Turns subObj's colliders into triggers and gives it a kinematic, gravity-free Rigidbody,
    /// reusing one that already exists. Convex is set before isTrigger because Unity supports
    /// trigger MeshColliders only when they are convex. Every call also writes an error-level log
    /// line.
    /// </summary>
    private void AddTriggerOper()
    {
        Debug.LogErrorFormat("AddTriggerOper");
        if (null == subObj)
        {
            return;
        }
        if (subObj.GetComponent<MeshCollider>())
        {
            subObj.GetComponent<MeshCollider>().convex = true;
            subObj.GetComponent<MeshCollider>().isTrigger = true;
        }

        if (subObj.GetComponent<BoxCollider>())
        {
            subObj.GetComponent<BoxCollider>().isTrigger = true;
        }
        if (null == subObj.GetComponent<Rigidbody>())
        {
            Rigidbody rigidbody = subObj.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }
        else
        {
            Rigidbody rigidbody = subObj.GetComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }
    }

    /// <summary>
    /// Undoes AddTriggerOper in reverse order: isTrigger is cleared before convex is turned off, so
    /// a MeshCollider is never left as a non-convex trigger. The Rigidbody is destroyed rather than
    /// restored, so one that was present before AddTriggerOper is removed as well.
    /// </summary>
    private void RemoveTriggerOper()
    {
        if (null == subObj)
        {
            return;
        }
        if (subObj.GetComponent<MeshCollider>())
        {
            subObj.GetComponent<MeshCollider>().isTrigger = false;
            subObj.GetComponent<MeshCollider>().convex = false;
        }
        if (subObj.GetComponent<BoxCollider>())
        {
            subObj.GetComponent<BoxCollider>().isTrigger = false;
        }
        Rigidbody tempRigid = subObj.GetComponent<Rigidbody>();
        if (null != tempRigid)
        {
            DestroyImmediate(tempRigid);
        }
    }
    /// <summary>
    /// Checks the given hit and, if it has no collider, looks for one on the Default layer. It then
    /// writes the hit surface's space name onto the product and its BaseTag. It returns false,
    /// after removing the product, only when no surface can be found. RaycastHit is a struct, so
    /// the fallback raycast below fills only this local copy.
    /// </summary>
    private bool NoTouchSetEntityParam(TbProduct_Rep_Obj whichProductObj, RaycastHit tempRaycastHit)
    {
        if (null == tempRaycastHit.collider)
        {
            bool isFind = false;
            // The fallback uses the ray field, so callers must have set it from the current
            // pointer first; the reach is 20 units.
            if (Physics.Raycast(ray, out tempRaycastHit, 20, 1 << LayerMask.NameToLayer("Default")))
            {
                // Walks up from the hit object's parent, not the object itself, until an ancestor
                // is named Curtain, Window, Wall, Floor or Celling. A match moves the hit object
                // to the matching layer and adds the tap component, so later layer-masked raycasts
                // find it directly. Example: a hit mesh under "Group" under "Floor" goes past
                // "Group" on the first pass and matches "Floor" on the second.
                Transform child_transform = tempRaycastHit.collider.gameObject.transform.parent;
                while (null != child_transform)
                {
                    switch (child_transform.name)
                    {
                        case "Curtain":
                        case "Window":
                        case "Wall":
                            tempRaycastHit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Wall"));
                            tempRaycastHit.collider.gameObject.AddComponent<WallTapMe>();
                            isFind = true;
                            break;
                        case "Floor":
                            tempRaycastHit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Floor"));
                            tempRaycastHit.collider.gameObject.AddComponent<FloorTapMe>();
                            isFind = true;
                            break;
                        case "Celling":
                            tempRaycastHit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Ceiling"));
                            tempRaycastHit.collider.gameObject.AddComponent<CeilingTapMe>();
                            isFind = true;
                            break;
                        default:
                            child_transform = child_transform.parent;
                            break;
                    }
                    if (isFind) break;
                }
            }
            // Also reached when the Default-layer raycast hits nothing. The hub is used here
            // without a null check.
            if (!isFind)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}] 放在周围没有标志天花、地板、墙体碰撞器", whichProductObj.P_ID));
                TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                return false;
            }
        }

        //设定spaceName
        try
        {
            if (null == tempRaycastHit.collider)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}] 放在周围没有标志天花、地板、墙体碰撞器", whichProductObj.P_ID));
                TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                return false;
            }
            // Enum.Parse throws for a tag that is not a spaceNameTag name, and the catch then
            // falls back to the current UtilParam.spaceName. An Untagged surface is retagged with
            // the current space's name so later drops on it resolve to the same space. Example: an
            // Untagged floor while spaceName holds value k gets k's name as its tag, which parses
            // back to k below.
            BaseTag.spaceNameTag spaceNameTag = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), tempRaycastHit.collider.gameObject.tag);
            if (spaceNameTag == BaseTag.spaceNameTag.Untagged)
            {
                BaseTag.spaceNameTag spaceName = (BaseTag.spaceNameTag)TSingleton<UtilParam>.Me.spaceName;
                tempRaycastHit.collider.transform.setGameObject_tag(spaceName.ToString());
            }
            // Parsed again because the tag may just have been rewritten.
            whichProductObj.Set_SpaceName((int)Enum.Parse(typeof(BaseTag.spaceNameTag), tempRaycastHit.collider.gameObject.tag));
            if (null != whichProductObj.P_MainAssetObject)
            {
                // The model's BaseTag gets the same space name, if it has one.
                BaseTag spaceNamevar = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != spaceNamevar)
                {
                    spaceNamevar.spaceName = (BaseTag.spaceNameTag)whichProductObj.P_SpaceName;
                }
            }

        }
        catch (Exception)
        {
            // Reached on a parse failure or a failed retag; the current space is used unchanged.
            whichProductObj.Set_SpaceName(TSingleton<UtilParam>.Me.spaceName);
            if (null != whichProductObj.P_MainAssetObject)
            {
                BaseTag spaceNamevar = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != spaceNamevar)
                {
                    spaceNamevar.spaceName = (BaseTag.spaceNameTag)whichProductObj.P_SpaceName;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Used when the model finishes loading in the middle of a drag. It casts from the live mouse
    /// position: once against room surfaces into lastEmptyScenehit, and once with furniture
    /// included into lastEntityhit. It caches wall normals, then runs the same Default-layer
    /// fallback and space-name step as NoTouchSetEntityParam, but on the field itself, so the
    /// fallback's hit is kept.
    /// </summary>
    private bool TouchSetEntittyParam(TbProduct_Rep_Obj whichProductObj)
    {
        ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
        // On a miss the out parameter is reset to an empty hit, so an earlier hit never survives
        // into the null check below.
        if (Physics.Raycast(ray, out lastEmptyScenehit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Wall") |
              1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("DoorController") |
              1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Door")
            ))
        {
            if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Door")
                || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
              lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
            { //墙体特出部分要用到一次来判断方向  

                // The camera position is used only on the first hit of each collider; later hits
                // on that collider reuse the cached direction.
                if (!coll_to_normal.ContainsKey(lastEmptyScenehit.collider.gameObject))
                {
                    Vector3 normal = UtilToolFunction.WallNormalDirector(lastEmptyScenehit.collider, Util.MainCameraObj.transform.position);
                    coll_to_normal.Add(lastEmptyScenehit.collider.gameObject, normal);
                }
            }
        }
        // Adds the Entity layer so that OnDesk models can land on furniture.
        if (Physics.Raycast(ray, out lastEntityhit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Wall") |
              1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("DoorController") |
              1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Door")
            ))
        {
            if (lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
              lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
            {//墙体特出部分要用到一次来判断方向

                if (!coll_to_normal.ContainsKey(lastEntityhit.collider.gameObject))
                {
                    Vector3 normal = UtilToolFunction.WallNormalDirector(lastEntityhit.collider, Util.MainCameraObj.transform.position);
                    coll_to_normal.Add(lastEntityhit.collider.gameObject, normal);
                }
            }
        }
        // Same parent-name search as in NoTouchSetEntityParam, but it writes into
        // lastEmptyScenehit, so the surface it finds is also used for positioning.
        if (null == lastEmptyScenehit.collider)
        {
            bool isFind = false;
            if (Physics.Raycast(ray, out lastEmptyScenehit, 20, 1 << LayerMask.NameToLayer("Default")))
            {
                Transform child_transform = lastEmptyScenehit.collider.gameObject.transform.parent;
                while (null != child_transform)
                {
                    switch (child_transform.name)
                    {
                        case "Curtain":
                        case "Window":
                        case "Wall":
                            lastEmptyScenehit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Wall"));
                            lastEmptyScenehit.collider.gameObject.AddComponent<WallTapMe>();
                            isFind = true;
                            break;
                        case "Floor":
                            lastEmptyScenehit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Floor"));
                            lastEmptyScenehit.collider.gameObject.AddComponent<FloorTapMe>();
                            isFind = true;
                            break;
                        case "Celling":
                            lastEmptyScenehit.collider.gameObject.transform.setGameObject_layer(LayerMask.NameToLayer("Ceiling"));
                            lastEmptyScenehit.collider.gameObject.AddComponent<CeilingTapMe>();
                            isFind = true;
                            break;
                        default:
                            child_transform = child_transform.parent;
                            break;
                    }
                    if (isFind) break;
                }
            }
            if (!isFind)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}] 放在周围没有标志天花、地板、墙体碰撞器", whichProductObj.P_ID));
                TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                return false;
            }
        }
        
        //设定spaceName
        try
        {
            // Same space-name rules as in NoTouchSetEntityParam: Untagged is retagged with the
            // current space, and a tag that fails to parse falls back to UtilParam.spaceName.
            BaseTag.spaceNameTag spaceNameTag = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), lastEmptyScenehit.collider.gameObject.tag);
            if (spaceNameTag == BaseTag.spaceNameTag.Untagged)
            {
                BaseTag.spaceNameTag spaceName = (BaseTag.spaceNameTag)TSingleton<UtilParam>.Me.spaceName;
                lastEmptyScenehit.collider.transform.setGameObject_tag(spaceName.ToString());
            }
            whichProductObj.Set_SpaceName((int)Enum.Parse(typeof(BaseTag.spaceNameTag), lastEmptyScenehit.collider.gameObject.tag));
            if (null != whichProductObj.P_MainAssetObject)
            {
                BaseTag spaceNamevar = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != spaceNamevar)
                {
                    spaceNamevar.spaceName = (BaseTag.spaceNameTag)whichProductObj.P_SpaceName;
                }
            }
        }
        catch (Exception)
        {
            whichProductObj.Set_SpaceName(TSingleton<UtilParam>.Me.spaceName);
            if (null != whichProductObj.P_MainAssetObject)
            {
                BaseTag spaceNamevar = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != spaceNamevar)
                {
                    spaceNamevar.spaceName = (BaseTag.spaceNameTag)whichProductObj.P_SpaceName;
                }
            }
        }
    
        return true;
    }

    /// <summary>
    /// Puts a freshly loaded model in place according to its tag. When the drop has already
    /// happened (startingDrag false) it uses the hits recorded by OnEndDrag and removes the product
    /// if the surface is wrong for its tag. While the drag is still going it raycasts from the
    /// pointer and accepts any surface, because OnEndDrag will check the final spot.
    /// </summary>
    private void OnCompleteSetEntityPosition(TbProduct_Rep_Obj whichProductObj)
    {
        if (null == whichProductObj.P_MainAssetObject)
        {
            return;
        }

        if (!startingDrag)
        {
            // The hit is passed by value, so a Default-layer fallback inside does not update
            // lastEmptyScenehit; the null guard below covers that case.
            if (NoTouchSetEntityParam(whichProductObj, lastEmptyScenehit))
            {

                if (null == lastEmptyScenehit.collider || null == lastEmptyScenehit.collider.gameObject)
                {
                    return;
                }
                // Defaults to the surface's up axis; wall-like surfaces swap in their cached
                // outward normal.
                Vector3 normal = lastEmptyScenehit.collider.gameObject.transform.up;
                if (coll_to_normal.ContainsKey(lastEmptyScenehit.collider.gameObject))
                {
                    normal = coll_to_normal[lastEmptyScenehit.collider.gameObject];
                }
                switch (whichProductObj.P_MainAssetObject.tag)
                {
                    // Both floor tags then go through OnCompleteSetEntityFloorPosition, which
                    // projects the model down or up onto the floor, even when the drop hit a wall,
                    // window or door.
                    case "InFloor":
                    case "OnFloor":
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
                        {
                            if (whichProductObj.P_MainAssetObject.tag == "OnFloor")
                            {
                                // OnFloor models are lifted by the onFloorHigh offset; InFloor
                                // models sit right at the hit point.
                                whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            }
                            else
                            {
                                whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point;
                            }
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        OnCompleteSetEntityFloorPosition(whichProductObj);
                        break;
                    case "OnWall":
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                        {
                            // Moved out from the wall by onWallWidth along its normal and turned
                            // to face that normal.
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + normal * TSingleton<UtilParam>.Me.onWallWidth;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        else
                        {
                            // Any other surface gets a pose and is then removed with a
                            // must-be-on-a-wall message.
                            if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                            {
                                whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point;
                                whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-(lastEmptyScenehit.collider.gameObject.transform.forward), Vector3.up);
                            }
                            else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Window"))
                            {
                                whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point;
                                whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                            }
                            else
                            {
                                whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point;
                                whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(lastEmptyScenehit.collider.gameObject.transform.forward, Vector3.up);
                            }

                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}] 必须放在墙上面", whichProductObj.P_ID));
                            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                        }
                        break;
                    case "OnCeiling":
                        // OnCeiling on a ceiling hangs onCeilingHigh below the hit with a fixed
                        // facing. Any other surface falls through to the layout markers.
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
                        }
                        else
                        {
                            // Markers are looked up under the TbSceneMarkers object, or on the
                            // scene root when that object is missing.
                            GameObject one_key_layout = Util.SceneRoot.findGameObject("TbSceneMarkers");
                            IntelligenceLayout one_key_layout_scripts = null;
                            if (null == one_key_layout)
                            {
                                one_key_layout = Util.SceneRoot;
                            }
                            if (null != one_key_layout)
                            {
                                one_key_layout_scripts = one_key_layout.GetComponent<IntelligenceLayout>();
                                //区分通道
                                List<OneKeyLayoutSaveData> m_bakThisSceneProductList_num2 = one_key_layout_scripts.UseOrUnusedMarkerChannelFromSelectTypeList(TSingleton<UtilParam>.Me.channel, 15);
                                // Picks the entry closest to the camera. A used entry is measured
                                // from the product already on it, or from its marker when that
                                // product has no model; an unused entry is measured from its
                                // marker. Ties keep the earlier entry. Example: distances 4, 2.5
                                // and 3 pick the second entry.
                                one_key_layout_scripts.BindMarkerChannelFromSelectType(m_bakThisSceneProductList_num2);
                                //排序一下====>如果之前都有摆放家具就选择离摄像机最近的地方
                                float tempDistance = 0;
                                OneKeyLayoutSaveData tempConSaveData = null;
                                for (int i = 0; i < m_bakThisSceneProductList_num2.Count; i++)
                                {
                                    if (0 == i)
                                    {
                                        if (m_bakThisSceneProductList_num2[i].hadUsed)
                                        {
                                            if (m_bakThisSceneProductList_num2[i].item_rep_obj == null || null == m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject)
                                            {
                                                tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                            }
                                            else
                                            {
                                                tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                                            }
                                        }
                                        else
                                        {
                                            tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                        }
                                        tempConSaveData = m_bakThisSceneProductList_num2[i];
                                    }
                                    else
                                    {
                                        if (m_bakThisSceneProductList_num2[i].hadUsed)
                                        {
                                            float otherDis = 0;
                                            if (m_bakThisSceneProductList_num2[i].item_rep_obj == null || null == m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject)
                                            {
                                                otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                            }
                                            else
                                            {
                                                otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                                            }
                                            if (otherDis < tempDistance)
                                            {
                                                tempDistance = otherDis;
                                                tempConSaveData = m_bakThisSceneProductList_num2[i];
                                            }
                                        }
                                        else
                                        {
                                            float otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                            if (otherDis < tempDistance)
                                            {
                                                tempDistance = otherDis;
                                                tempConSaveData = m_bakThisSceneProductList_num2[i];
                                            }
                                        }
                                    }
                                }
                                // A used slot is taken over: the new lamp takes the old product's
                                // pose, or the marker's pose if the old one has no model, and the
                                // old product is removed. A free slot takes the marker pose and
                                // marks the marker as used.
                                if (tempConSaveData != null)
                                {
                                    if (tempConSaveData.hadUsed)
                                    {
                                        if (tempConSaveData.item_rep_obj == null || null == tempConSaveData.item_rep_obj.P_MainAssetObject)
                                        {
                                            whichProductObj.P_MainAssetObject.transform.position = tempConSaveData.marker_scripts.transform.position;
                                            whichProductObj.P_MainAssetObject.transform.rotation = tempConSaveData.marker_scripts.transform.rotation;
                                            TbAssetsManager.Singleton.AskToRemove_Product(tempConSaveData.item_rep_obj);
                                        }
                                        else {
                                            whichProductObj.P_MainAssetObject.transform.position = tempConSaveData.item_rep_obj.P_MainAssetObject.transform.position;
                                            whichProductObj.P_MainAssetObject.transform.rotation = tempConSaveData.item_rep_obj.P_MainAssetObject.transform.rotation;
                                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("替换了吊灯[{0}]", tempConSaveData.item_rep_obj.P_ID));
                                            TbAssetsManager.Singleton.AskToRemove_Product(tempConSaveData.item_rep_obj);
                                        }
                                        tempConSaveData.hadUsed = true;
                                        tempConSaveData.item_rep_obj = whichProductObj;
                                    }
                                    else
                                    {
                                        whichProductObj.P_MainAssetObject.transform.position = tempConSaveData.marker_scripts.transform.position;
                                        whichProductObj.P_MainAssetObject.transform.rotation = tempConSaveData.marker_scripts.transform.rotation;
                                        tempConSaveData.hadUsed = true;
                                        tempConSaveData.item_rep_obj = whichProductObj;
                                        tempConSaveData.marker_scripts.hadUsed = true;
                                        // int.Parse throws unless P_ID is plain integer text.
                                        tempConSaveData.marker_scripts.itemId = int.Parse(whichProductObj.P_ID);
                                    }
                                    // Points the camera at the placed lamp.
                                    one_key_layout_scripts.OnSettingCameraFucus(whichProductObj.P_MainAssetObject.transform.position);
                                }
                                else
                                {
                                    // No marker entries: fall back to replacing the existing lamp
                                    // nearest the camera's view, or to a ceiling found above the
                                    // drop point.
                                    IntelliPlaceLanterns(whichProductObj, one_key_layout_scripts, lastEmptyScenehit.point);
                                }
                            }
                        }
                        break;
                    // OnDesk reads lastEntityhit, which can land on furniture; that hit's collider
                    // is used without a null check.
                    case "OnDesk":
                        normal = lastEntityhit.collider.gameObject.transform.up;
                        if (coll_to_normal.ContainsKey(lastEntityhit.collider.gameObject))
                        {
                            normal = coll_to_normal[lastEntityhit.collider.gameObject];
                        }

                        // On furniture the model sits at the hit point and faces the same way as
                        // the furniture's BaseTag. It is then linked both ways: the furniture's
                        // attached list gains the model, and the model's attach list is reset to
                        // just that furniture.
                        if (lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Entity"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEntityhit.point;
                            BaseTag baseTagTemp = CoreUtility.FindInParents<BaseTag>(lastEntityhit.collider.gameObject);
                            if (null != baseTagTemp)
                            {
                                whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(baseTagTemp.transform.forward, Vector3.up);
                            }
                            else
                            {
                                whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
                            }

                            BaseTag basetagVar = CoreUtility.FindInParents<BaseTag>(lastEntityhit.collider.gameObject);
                            if (null != basetagVar)
                            {
                                basetagVar.attached.Add(whichProductObj.P_MainAssetObject);
                                BaseTag basetagVar1 = whichProductObj.P_MainAssetObject.GetComponent<BaseTag>();
                                if (null != basetagVar1)
                                {
                                    basetagVar1.attach.Clear();
                                    basetagVar1.attach.Add(basetagVar.gameObject);
                                }
                            }
                        }
                        else
                        {
                            // Reads rep_obj, which is the same product as whichProductObj on both
                            // shown call paths.
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在家具上面", rep_obj.P_ID));
                            TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                            return;
                        }
                        break;
                    case "OnWindow":
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                        {
                            // Stepped out from the window or curtain surface by the model's z
                            // extent.
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + normal * mesh_size.z;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        else
                        {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在窗上面", whichProductObj.P_ID));
                            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                        }


                        break;
                    case "OnWindowFloor":
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                        {
                            // Offset and facing use the fixed world back direction rather than the
                            // sill's normal.
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + Vector3.back * mesh_size.z;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.back);
                        }
                        else
                        {
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在窗台上面", whichProductObj.P_ID));
                            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                        }
                        break;
                    default:
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 不知道放在哪里", whichProductObj.P_ID));
                        TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                        break;
                }
                // Shown after every tag branch, including the ones that have just asked for
                // removal.
                UtilToolFunction.ShowExtent(whichProductObj.P_MainAssetObject, subObj);
            }
        }
        else
        {//开始拖动的
            // The drag-time branch: TouchSetEntittyParam refreshes both hits from the live
            // pointer, and the pose follows whatever surface is under it. Only a missing hit for
            // OnDesk or an unknown tag removes the product here.
            if (TouchSetEntittyParam(whichProductObj))
            {
                if (null == lastEmptyScenehit.collider || null == lastEmptyScenehit.collider.gameObject)
                {
                    return;
                }
                Vector3 normal = lastEmptyScenehit.collider.gameObject.transform.up;
                if (coll_to_normal.ContainsKey(lastEmptyScenehit.collider.gameObject))
                {
                    normal = coll_to_normal[lastEmptyScenehit.collider.gameObject];
                }
                switch (whichProductObj.P_MainAssetObject.tag)
                {
                    case "InFloor":
                    case "OnFloor":
                        //放在天花上
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-normal, Vector3.down);
                        }
                        else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Floor") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        else
                        {
                            // Walls, doors, windows and curtains: stepped out by the z extent and
                            // turned toward the normal.
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + normal * mesh_size.z;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        break;
                    case "OnWall":
                    case "OnWindow":
                    case "OnWindowFloor":
                        // Wall, window and sill models share one rule: ceiling and floor hits get
                        // fixed offsets, and any other surface is offset by onWallWidth along its
                        // normal.
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-lastEmptyScenehit.collider.gameObject.transform.forward, Vector3.up);
                        }
                        else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Floor") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(lastEmptyScenehit.collider.gameObject.transform.forward, Vector3.up);
                        }
                        else
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + normal * TSingleton<UtilParam>.Me.onWallWidth;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal);
                        }
                        break;
                    case "OnCeiling":
                        // OnCeiling on a ceiling uses the same hang height and fixed facing as in
                        // the drop branch.
                        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
                        }
                        else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Floor") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal, Vector3.down);
                        }
                        else
                        {
                            whichProductObj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + normal * mesh_size.z;
                            whichProductObj.P_MainAssetObject.transform.rotation = whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
                        }
                        break;
                    // OnDesk prefers the furniture-inclusive hit. On a piece of furniture it takes
                    // the furniture's BaseTag forward direction and rests at onFloorHigh above the
                    // hit.
                    case "OnDesk":
                        {
                            if (null != lastEntityhit.collider)
                            {
                                normal = lastEntityhit.collider.gameObject.transform.up;
                                if (coll_to_normal.ContainsKey(lastEntityhit.collider.gameObject))
                                {
                                    normal = coll_to_normal[lastEntityhit.collider.gameObject];
                                }
                            }

                            if (null == lastEntityhit.collider)
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("[{0}]周围环境没有碰撞器", whichProductObj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                            }
                            else
                            {
                                if (lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    whichProductObj.P_MainAssetObject.transform.position = lastEntityhit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                                    whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(lastEntityhit.collider.gameObject.transform.up, -(lastEntityhit.collider.gameObject.transform.forward));
                                }
                                else if (lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Entity"))
                                {
                                    BaseTag baseTagVar = lastEntityhit.collider.transform.GetComponentInParent<BaseTag>();
                                    if (null != baseTagVar)
                                    {
                                        normal = baseTagVar.transform.forward;
                                    }
                                    whichProductObj.P_MainAssetObject.transform.position = lastEntityhit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                                    whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
                                }
                                else
                                {
                                    whichProductObj.P_MainAssetObject.transform.position = lastEntityhit.point + normal * mesh_size.z;
                                    whichProductObj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
                                }
                                break;
                            }
                        }
                        break;
                    default:
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("模型[{0}] 不知道放在哪里", whichProductObj.P_ID));
                        TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Settles a floor-tagged model onto the floor after a drop; the caller has already made sure
    /// lastEmptyScenehit has a collider. Wall, window and door-controller hits move the probe start
    /// off the surface by the z extent on the side chosen from the camera. Each of these also turns
    /// the model to face outward. Floor hits start the probe 0.1 above the hit point. The probe
    /// tries upward first, then downward, against the Floor layer with a 20-unit reach.
    /// </summary>
    private void OnCompleteSetEntityFloorPosition(TbProduct_Rep_Obj rep_obj_tmp)
    {
        //射线检测有点高度，所以上下都是射线检测
        if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            // The wall's own up axis serves as its outward direction here, not the cached normal.
            rayUp = new Ray(lastEmptyScenehit.point + lastEmptyScenehit.collider.gameObject.transform.up * mesh_size.z, Vector3.up);
            rayDown = new Ray(lastEmptyScenehit.point + lastEmptyScenehit.collider.gameObject.transform.up * mesh_size.z, Vector3.down);
            rep_obj_tmp.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(lastEmptyScenehit.collider.gameObject.transform.up, Vector3.up);
        }
        //解决后面窗户和墙体并列的时候，使用哪个问题 
        else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Window"))
        {
            // Picks which face of the window to step out from, judged from the camera position.
            Vector3 whichPostion = UtilToolFunction.WallOrWindowForwardPosition(lastEmptyScenehit.point, Util.MainCamera.transform.position);
            KeyValuePair<Vector3, Vector3> kv_tmp = UtilToolFunction.WallOrWindowForwardDirect(lastEmptyScenehit.collider, whichPostion);
            rayUp = new Ray(lastEmptyScenehit.point + kv_tmp.Key * mesh_size.z, Vector3.up);
            rayDown = new Ray(lastEmptyScenehit.point + kv_tmp.Key * mesh_size.z, Vector3.down);
            rep_obj_tmp.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(kv_tmp.Key, Vector3.up);
        }
        else if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController"))
        {
            Vector3 whichPostion = UtilToolFunction.ObjectInDoorDirection(lastEmptyScenehit.collider.gameObject, Util.MainCameraObj);
            rayUp = new Ray(lastEmptyScenehit.point + whichPostion * mesh_size.z, Vector3.up);
            rayDown = new Ray(lastEmptyScenehit.point + whichPostion * mesh_size.z, Vector3.down);
            rep_obj_tmp.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(whichPostion, Vector3.up);
        }
        else
        {
            // Example: a floor hit at y=0 starts at y=0.1. If there is no floor above within 20
            // units, the downward ray hits y=0, and an OnFloor model ends at that point plus
            // onFloorHigh.
            rayUp = new Ray(lastEmptyScenehit.point + new Vector3(0, 0.1f, 0), Vector3.up);
            rayDown = new Ray(lastEmptyScenehit.point + new Vector3(0, 0.1f, 0), Vector3.down);
        }
        // The upward ray is tried first, so if there is a floor above the start point it wins over
        // the one below.
        if (Physics.Raycast(rayUp, out hit, 20, 1 << LayerMask.NameToLayer("Floor")) || Physics.Raycast(rayDown, out hit, 20, 1 << LayerMask.NameToLayer("Floor")))
        {

            if (rep_obj_tmp.P_MainAssetObject.tag == "OnFloor")
            {
                rep_obj_tmp.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
            }
            else
            {
                rep_obj_tmp.P_MainAssetObject.transform.position = hit.point;
            }
            // Applied after every successful floor placement.
            UtilToolFunction.AutoForceLimitExtent(rep_obj_tmp.P_MainAssetObject);
        }
        else
        {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须放在地面上", rep_obj_tmp.P_ID));
            TbAssetsManager.Singleton.AskToRemove_Product(rep_obj_tmp);
            return;
        }
    }

    /// <summary>
    /// Called from every OnDrag event once the drag has begun, and does nothing until the model has
    /// loaded. OnDesk models raycast with furniture included but without door controllers; all
    /// other tags include door controllers but not furniture. Texture drags change nothing while
    /// moving.
    /// </summary>
    private void OnDragingSetEntityPosition()
    {
        switch (dragTag)
        {
            case WorldObjectsTag.Model:
                if (load_complete && rep_obj != null && null != rep_obj.P_MainAssetObject)
                {
                    ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                    if (rep_obj.P_MainAssetObject.tag == "OnDesk")
                    {
                        if (Physics.Raycast(ray, out hit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall")
                            | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("Entity") |
                            1 << LayerMask.NameToLayer("Curtain")))
                        {
                            // The model's own children can be hit on the Entity layer. Moving them
                            // back to SelectedEntity takes them out of the mask from the next
                            // event on, and this event's update is skipped. The hit object must
                            // have a parent here.
                            if (hit.collider.gameObject.transform.parent.gameObject == rep_obj.P_MainAssetObject)
                            {
                                hit.collider.gameObject.transform.parent.setGameObject_layer(LayerMask.NameToLayer("SelectedEntity"));
                                return;
                            }

                            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                                 || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
                               hit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                            {//墙体特出部分要用到一次来判断方向 

                                if (!coll_to_normal.ContainsKey(hit.collider.gameObject))
                                {
                                    Vector3 normal = UtilToolFunction.WallNormalDirector(hit.collider, Util.MainCameraObj.transform.position);
                                    coll_to_normal.Add(hit.collider.gameObject, normal);
                                }
                            }

                            Vector3 normalTemp = hit.collider.gameObject.transform.up;
                            if (coll_to_normal.ContainsKey(hit.collider.gameObject))
                            {
                                normalTemp = coll_to_normal[hit.collider.gameObject];
                            }
                            // Floors, sills and furniture: the model rests at onFloorHigh above
                            // the hit. On furniture it faces the furniture's forward direction,
                            // otherwise the surface normal.
                            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Entity") || hit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Entity"))
                                {
                                    BaseTag baseTagVar = hit.collider.gameObject.transform.GetComponentInParent<BaseTag>();
                                    if (null != baseTagVar)
                                    {
                                        normalTemp = baseTagVar.transform.forward;
                                    }
                                }
                                rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                                rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normalTemp, Vector3.up);
                            }
                            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                            {
                                rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                                // On a ceiling the model faces along the ceiling's up axis, with
                                // the ceiling's back direction as up.
                                rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, -(hit.collider.gameObject.transform.forward));
                            }
                            else
                            {
                                rep_obj.P_MainAssetObject.transform.position = hit.point + normalTemp * mesh_size.z;
                                rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normalTemp, Vector3.up);
                            }
                        }
                    }
                    else
                    {
                        if (Physics.Raycast(ray, out hit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall")
                            | 1 << LayerMask.NameToLayer("DoorController") | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Ceiling")
                            | 1 << LayerMask.NameToLayer("Curtain")))
                        {
                            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                                 || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
                               hit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                            {//墙体特出部分要用到一次来判断方向 

                                if (!coll_to_normal.ContainsKey(hit.collider.gameObject))
                                {
                                    Vector3 normal = UtilToolFunction.WallNormalDirector(hit.collider, Util.MainCameraObj.transform.position);
                                    coll_to_normal.Add(hit.collider.gameObject, normal);
                                }
                            }
                            Vector3 normalTemp = hit.collider.gameObject.transform.up;
                            if (coll_to_normal.ContainsKey(hit.collider.gameObject))
                            {
                                normalTemp = coll_to_normal[hit.collider.gameObject];
                            }
                            // Floor and in-floor models on a vertical surface are pushed out by
                            // the z extent; on a ceiling they are flipped upside down; on a floor
                            // or sill they keep their rotation.
                            if (rep_obj.P_MainAssetObject.tag == "OnFloor" || rep_obj.P_MainAssetObject.tag == "InFloor")
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
                                    hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") ||
                                    hit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + normalTemp * mesh_size.z;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normalTemp);
                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-(hit.collider.gameObject.transform.up), Vector3.down);
                                }
                                else if (rep_obj.P_MainAssetObject.tag == "OnFloor")
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                                }
                                else
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                }
                            }
                            else if (rep_obj.P_MainAssetObject.tag == "OnWall")
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
                                    hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") ||
                                    hit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(normalTemp);
                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-(hit.collider.gameObject.transform.forward), Vector3.up);
                                }
                                else
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, Vector3.up);
                                }
                            }
                            else if (rep_obj.P_MainAssetObject.tag == "OnCeiling")
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + normalTemp * mesh_size.z;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
                                }
                                else
                                {
                                    // Over any other surface the hang offset is subtracted,
                                    // raising the model above the hit instead of lowering it
                                    // below.
                                    rep_obj.P_MainAssetObject.transform.position = hit.point - TSingleton<UtilParam>.Me.onCeilingHigh;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.down);
                                }
                            }
                            else if (rep_obj.P_MainAssetObject.tag == "OnWindowFloor")
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    // A second raycast along the same ray looks for a wall or
                                    // window behind the sill. Its result replaces hit and only
                                    // sets the facing, while the position stays on the sill.
                                    if (Physics.Raycast(ray, out hit, 20, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
                                    {
                                        rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
                                    }

                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, Vector3.down);
                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, hit.collider.gameObject.transform.up);
                                }
                                else
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, hit.collider.gameObject.transform.forward);
                                }
                            }
                            else if (rep_obj.P_MainAssetObject.tag == "OnWindow")
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
                                }
                                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(-(hit.collider.gameObject.transform.forward), Vector3.right);
                                }
                                else
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, Vector3.right);
                                }
                            }
                        }
                    }
                }
                break;
            case WorldObjectsTag.Texture:
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Runs at the drop once the model has loaded. It checks that the surface under the pointer
    /// suits the tag, within 10 units, and removes the product and returns when it does not. Floor
    /// models are snapped onto the floor, and OnDesk models are linked to their furniture.
    /// OnCeiling models may be moved to a marker or an existing lamp. Whatever check last filled
    /// hit is then used to set the space name. Texture drops paint the surface recorded in
    /// lastEmptyScenehit.
    /// </summary>
    private void OnEndDragSetEntityPosition()
    {
        switch (dragTag)
        {
            case WorldObjectsTag.Model:
                if (load_complete && rep_obj != null && null != rep_obj.P_MainAssetObject)
                {
                    ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                    switch (rep_obj.P_MainAssetObject.tag)
                    {
                        case "OnFloor":
                        case "InFloor":
                            // The probe starts 0.1 along the model's own up axis from its current
                            // position, so a model lying flush with the floor still finds it.
                            Ray rayUP = new Ray(rep_obj.P_MainAssetObject.transform.position + rep_obj.P_MainAssetObject.transform.up * 0.1f, Vector3.up);
                            Ray rayDown = new Ray(rep_obj.P_MainAssetObject.transform.position + rep_obj.P_MainAssetObject.transform.up * 0.1f, Vector3.down);
                            if (Physics.Raycast(rayUP, out hit, 20, 1 << LayerMask.NameToLayer("Floor")) || Physics.Raycast(rayDown, out hit, 20, 1 << LayerMask.NameToLayer("Floor")))
                            {
                                if (rep_obj.P_MainAssetObject.tag == "OnFloor")
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                                }
                                else
                                {
                                    rep_obj.P_MainAssetObject.transform.position = hit.point;
                                }
                                // Keeps the heading from the drag but levels the model against
                                // world up.
                                rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(rep_obj.P_MainAssetObject.transform.forward, Vector3.up);
                                UtilToolFunction.AutoForceLimitExtent(rep_obj.P_MainAssetObject);
                            }
                            else
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在地面上", rep_obj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                return;
                            }
                            break;
                        case "OnWall":
                            // Only checks for a wall under the pointer; the position from the drag
                            // is kept.
                            if (Physics.Raycast(ray, out hit, 10, 1 << LayerMask.NameToLayer("Wall")))
                            {
                            }
                            else
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在墙上面", rep_obj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                return;
                            }
                            break;
                        case "OnDesk":

                            // Links the model to the furniture under the pointer both ways, the
                            // same way the load-time OnDesk placement does.
                            if (Physics.Raycast(ray, out hit, 10, 1 << LayerMask.NameToLayer("Entity")))
                            {
                                BaseTag baseTagVar = CoreUtility.FindInParents<BaseTag>(hit.collider.gameObject);
                                if (null != baseTagVar)
                                {
                                    baseTagVar.attached.Add(rep_obj.P_MainAssetObject);
                                    BaseTag basetagVar1 = rep_obj.P_MainAssetObject.GetComponent<BaseTag>();
                                    if (null != basetagVar1)
                                    {
                                        basetagVar1.attach.Clear();
                                        basetagVar1.attach.Add(baseTagVar.gameObject);
                                    }
                                }
                            }
                            else
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须要放在家具上面", rep_obj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                return;
                            }
                            break;
                        case "OnCeiling":
                            {
                                if (Physics.Raycast(ray, out hit, 10, 1 << LayerMask.NameToLayer("Ceiling")))
                                {
                                    // Takes its position from lastEmptyScenehit, recorded by
                                    // OnEndDrag along the same pointer ray with a 20-unit reach,
                                    // not from the 10-unit check that just passed.
                                    rep_obj.P_MainAssetObject.transform.position = lastEmptyScenehit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                                    rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(Vector3.left, Vector3.up);
                                }
                                else
                                {
                                    // Same nearest-entry search as in the load-time placement, but
                                    // without binding the channel list first and without marking
                                    // the marker itself as used.
                                    GameObject one_key_layout = Util.SceneRoot.findGameObject("TbSceneMarkers");
                                    IntelligenceLayout one_key_layout_scripts = null;
                                    if (null == one_key_layout)
                                    {
                                        one_key_layout = Util.SceneRoot;
                                    }
                                    if (null != one_key_layout)
                                    {
                                        one_key_layout_scripts = one_key_layout.GetComponent<IntelligenceLayout>();
                                        //区分通道
                                        List<OneKeyLayoutSaveData> m_bakThisSceneProductList_num2 = one_key_layout_scripts.UseOrUnusedMarkerChannelFromSelectTypeList(TSingleton<UtilParam>.Me.channel, 15);
                                        //排序一下====>如果之前都有摆放家具就选择离摄像机最近的地方
                                        float tempDistance = 0;
                                        OneKeyLayoutSaveData tempConSaveData = null;
                                        // A miss above leaves hit empty, so the space-name step
                                        // after the switch runs its Default-layer fallback for
                                        // this tag.
                                        for (int i = 0; i < m_bakThisSceneProductList_num2.Count; i++)
                                        {
                                            if (0 == i)
                                            {
                                                if (m_bakThisSceneProductList_num2[i].hadUsed)
                                                {
                                                    if (m_bakThisSceneProductList_num2[i].item_rep_obj == null || null == m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject)
                                                    {
                                                        tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                                    }
                                                    else
                                                    {
                                                        tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                                                    }
                                                }
                                                else
                                                {
                                                    tempDistance = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                                }
                                                tempConSaveData = m_bakThisSceneProductList_num2[i];
                                            }
                                            else
                                            {
                                                if (m_bakThisSceneProductList_num2[i].hadUsed)
                                                {
                                                    float otherDis = 0;
                                                    if (m_bakThisSceneProductList_num2[i].item_rep_obj == null || null == m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject)
                                                    {
                                                        otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                                    }
                                                    else
                                                    {
                                                        otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].item_rep_obj.P_MainAssetObject.transform.position, Util.MainCameraObj.transform.position);
                                                    }
                                                    if (otherDis < tempDistance)
                                                    {
                                                        tempDistance = otherDis;
                                                        tempConSaveData = m_bakThisSceneProductList_num2[i];
                                                    }
                                                }
                                                else
                                                {
                                                    float otherDis = Vector3.Distance(m_bakThisSceneProductList_num2[i].marker_scripts.transform.position, Util.MainCameraObj.transform.position);
                                                    if (otherDis < tempDistance)
                                                    {
                                                        tempDistance = otherDis;
                                                        tempConSaveData = m_bakThisSceneProductList_num2[i];
                                                    }
                                                }
                                            }
                                        }
                                        if (tempConSaveData != null)
                                        {
                                            if (tempConSaveData.hadUsed)
                                            {
                                                if (tempConSaveData.item_rep_obj == null || null == tempConSaveData.item_rep_obj.P_MainAssetObject)
                                                {
                                                    rep_obj.P_MainAssetObject.transform.position = tempConSaveData.marker_scripts.transform.position;
                                                    rep_obj.P_MainAssetObject.transform.rotation = tempConSaveData.marker_scripts.transform.rotation;
                                                    TbAssetsManager.Singleton.AskToRemove_Product(tempConSaveData.item_rep_obj);
                                                }else {
                                                    rep_obj.P_MainAssetObject.transform.position = tempConSaveData.item_rep_obj.P_MainAssetObject.transform.position;
                                                    rep_obj.P_MainAssetObject.transform.rotation = tempConSaveData.item_rep_obj.P_MainAssetObject.transform.rotation;
                                                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("替换了吊灯[{0}]", tempConSaveData.item_rep_obj.P_ID));
                                                    TbAssetsManager.Singleton.AskToRemove_Product(tempConSaveData.item_rep_obj);
                                                }
                                                tempConSaveData.hadUsed = true;
                                                tempConSaveData.item_rep_obj = rep_obj;
                                            }
                                            else
                                            {
                                                rep_obj.P_MainAssetObject.transform.position = tempConSaveData.marker_scripts.transform.position;
                                                rep_obj.P_MainAssetObject.transform.rotation = tempConSaveData.marker_scripts.transform.rotation;
                                                tempConSaveData.hadUsed = true;
                                                tempConSaveData.item_rep_obj = rep_obj;
                                            }

                                            // Focuses on the placed model when it still exists,
                                            // otherwise on the chosen marker.
                                            if (null != rep_obj.P_MainAssetObject)
                                            {
                                                one_key_layout_scripts.OnSettingCameraFucus(rep_obj.P_MainAssetObject.transform.position);
                                            }
                                            else
                                            {
                                                one_key_layout_scripts.OnSettingCameraFucus(tempConSaveData.marker_scripts.transform.position);
                                            }

                                        }
                                        else
                                        {
                                            // The recorded drop point serves as the starting point
                                            // for the ceiling search.
                                            IntelliPlaceLanterns(rep_obj, one_key_layout_scripts, lastEmptyScenehit.point);
                                        }
                                    }
                                }
                            }
                            break;
                        case "OnWindow":
                            if (Physics.Raycast(ray, out hit, 10, 1 << LayerMask.NameToLayer("Window")))
                            {

                            }
                            else
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须放在窗上面", rep_obj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                return;
                            }
                            break;
                        case "OnWindowFloor":
                            if (Physics.Raycast(ray, out hit, 10, 1 << LayerMask.NameToLayer("WindowFloor")))
                            {
                            }
                            else
                            {
                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 必须放在窗台上面", rep_obj.P_ID));
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                return;
                            }
                            break;
                        default:
                            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动模型[{0}] 没有位置摆放", rep_obj.P_ID));
                            TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                            return;
                    }
                    NoTouchSetEntityParam(rep_obj, hit);
                    UtilToolFunction.ShowExtent(rep_obj.P_MainAssetObject, subObj);
                }
                break;
            case WorldObjectsTag.Texture:
                // sharedMaterial is the shared material asset, so the detail texture shows up on
                // every renderer that uses that material, not just the one dropped on.
                if (null != lastEmptyScenehit.collider && null != rep_text)
                {
                    MeshRenderer mr = lastEmptyScenehit.collider.gameObject.GetComponent<MeshRenderer>();
                    if (null != mr)
                    {
                        mr.sharedMaterial.SetTexture("_DetailAlbedoMap", rep_text);
                    }
                }
                break;
            default:
                break;
        }
    }

    //是否在UI上  
    private bool IsAddEntityOverUI(PointerEventData uiPointerEventData)
    {
        // Returns true only when one of the UI raycast results is this component's own object, so
        // it answers whether the pointer is still over the dragged icon, not over UI in general.
        // With no EventSystem it returns false, and the drag starts at once.
        uiEventSystem = EventSystem.current;
        if (uiEventSystem != null)
        {
            uiEventSystem.RaycastAll(uiPointerEventData, uiRaycastResultCache);
            foreach (RaycastResult uiRaycast in uiRaycastResultCache)
            {
                //拖动的图标
                if (uiRaycast.gameObject == gameObject)
                {
                    return true;
                }
            }
            return false;
        }
        else { return false; }
    }
    //开始拖动
    public void StartInstanceGameObject(GameObject imgBtn)
    {

        //正在下载
        if (isDownLoadProduct || WWWHelp.Instance.isLoadingOrDispoing)
        {
           
            // Refuses while a product or a web request is still busy. It returns before rep_obj is
            // reset, so the pending product stays tracked.
            if (TSingletonX<UtilGlobalEvent>.Me != null)
            {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, "等待正在下载的家具完成在拖动其他家具");
            }
            return;
        }
        // Clears the previous product so that the load handler, the drag update and the drop
        // ignore it from here on.
        rep_obj = null;
        subObj = null;
        instImg = new GameObject();
        // Parented under the InstanceGameObject holder so the copy is drawn inside that UI; if the
        // holder is missing, the copy stays at the scene root.
        GameObject target = AddEntity.Me.gameObject.findGameObject("InstanceGameObject");
        if (null != target)
        {
            instImg.transform.SetParent(target.transform);
        }
        instImg.name = "copyInstance";
        //加载图标  
        Image img = instImg.AddComponent<Image>();
        // The sprite comes from the source button's child named Image; without one, the copy has
        // no sprite.
        Image icon = imgBtn.findGameObjectComponent<Image>("Image");
        if (null != icon)
        {
            img.sprite = icon.sprite;
        }
        // Adding the Image above also added a RectTransform, because UI graphics require one, so
        // this lookup succeeds.
        instImg.GetComponent<RectTransform>().transform.position = imgBtn.GetComponent<RectTransform>().transform.position;
        instImg.GetComponent<RectTransform>().sizeDelta = imgBtn.GetComponent<RectTransform>().sizeDelta;
        // Scale is set after parenting so that the holder's scale does not shrink or enlarge the
        // copy.
        instImg.transform.localScale = Vector3.one;
        GameObject treeCache = AddEntity.Me.gameObject.findGameObject("Tree");
        if (null != treeCache)
        {
            TreeAnimator tae = treeCache.GetComponent<TreeAnimator>();
            tae.ExpandTree();
        }
        // Without a Button nothing is requested: rep_obj stays null and dragTag keeps its previous
        // value.
        Button btn = imgBtn.GetComponent<Button>();
        if (null != btn)
        {
            FBXData fbxData = null;
            try
            {
                // The product data comes from the list of the active sidebar tab, indexed through
                // that grid's getRealIndex of the button's local position. Any exception posts
                // event 200 and returns before a download starts; rep_obj is null at that point,
                // so the message carries a null id.
                switch (SideBarMenuButtonController.Instance.ClickStateButton)
                {
                    case SideBarMenuButtonController.StateButton.Furniture:
                        fbxData = MainLogic.Instance.FBX_DataGoods[GridAndLoopOnGoods.Instance.getRealIndex(btn.transform.localPosition)];
                        break;
                    case SideBarMenuButtonController.StateButton.Brand:
                        fbxData = MainLogic.Instance.FBX_DataBrand[GridAndLoopOnBrandGoods.Instance.getRealIndex(btn.transform.localPosition)];
                        break;
                    case SideBarMenuButtonController.StateButton.Collect:
                        fbxData = MainLogic.Instance.FBX_DataCollect[GridAndLoopOnCollect.Instance.getRealIndex(btn.transform.localPosition)];
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                if (TSingletonX<UtilGlobalEvent>.Me != null)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("某人代码获得模型id:{0}信息错误，比较难维护代码有空再改,exception:{1}", rep_obj == null ? null : rep_obj.P_ID, exception.Message));
                }
                return;
            }
            // Order matters: the download flag is raised before the request, and the product is
            // added at the origin with no rotation. The load handler checks that origin pose to
            // spot a model no placement step moved.
            LoadingPanel.Me.ShowNewProductDownLoadPanel(true);
            dragTag = WorldObjectsTag.Model;
            isDownLoadProduct = true;
            rep_obj = TbAssetsManager.Singleton.AskToAdd_NewProduct(fbxData.info.Good_ID, TSingleton<UtilParam>.Me.spaceName,
                (int)TSingleton<UtilParam>.Me.channel, Vector3.zero, Vector3.zero, true);
            // When an icon is known, its child id overrides the layout type right away; the load
            // handler sets it again later.
            if (null != copyImg)
            {
                string childId = MainLogic.Instance.getChildId(copyImg.transform);
                int intParse;
                if (Int32.TryParse(childId, out intParse))
                {
                    rep_obj.P_LayoutType = intParse;
                }
            }


        }
    }

    /// <summary>
    /// Resets all per-drag state. isItelliPlaceMent starts true, so in IntelligenceOpe mode drag
    /// placement stays off until event 101 sends false.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        isHideGuidanceThree = false;
        isEndDrag = false;
        startingDrag = false;
        isItelliPlaceMent = true;
        load_complete = false;
        positionY = data.position.y;
    }

    /// <summary>
    /// Has two phases. Until the pointer leaves the source icon nothing happens; the first event
    /// off the icon then starts the product and clears the normal cache. After that, each event
    /// moves the floating icon and, unless suppressed, the loaded model.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        if (!startingDrag)
        {
            if (!IsAddEntityOverUI(data))
            {
                // Set even when CopyImg is null, so the drag still counts as started but there is
                // no product behind it.
                startingDrag = true;
                //碰触到开始拖动的物体
                if (null != CopyImg)
                {
                    coll_to_normal.Clear();
                    StartInstanceGameObject(CopyImg);
                }
            }
          
        }
        else
        {
            if (null != instImg)
            {
                Vector2 localPos;
                GameObject target = AddEntity.Me.gameObject.findGameObject("InstanceGameObject");
                Canvas parent_canvas = AddEntity.Me.gameObject.GetComponent<Canvas>();
                // An overlay canvas uses screen coordinates directly. Other render modes convert
                // the pointer into the holder's local space through the Scene3D canvas camera, and
                // the icon stays put when that conversion fails.
                switch (parent_canvas.renderMode)
                {
                    case RenderMode.ScreenSpaceOverlay:
                        //参考rectTransform的例子
                        instImg.transform.position = data.position;
                        break;
                    default:
                        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(target.GetComponent<RectTransform>(), Input.mousePosition, Scene3D.Me.GetComponent<Canvas>().worldCamera, out localPos))
                        {
                            instImg.transform.localPosition = localPos;
                        }
                        break;
                }
            }

            // In IntelligenceOpe mode the model is not moved while suppression is on.
            if (TSingleton<UtilParam>.Me.opeAddEntity == AddEntityPattern.IntelligenceOpe && isItelliPlaceMent)
            {
                return;
            }

            OnDragingSetEntityPosition();

        }
    }
    /// <summary>
    /// Records the final pointer hits and then places or checks the model. When the model is still
    /// loading, the recorded hits and the cleared startingDrag send the later load-completed call
    /// down the drop branch.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if (isHideGuidanceThree && rep_obj.P_MainAssetObject != null)
        {
            GuidancePanel.Me.ShowGuidanceByIndex(4, rep_obj.P_MainAssetObject.transform);
        }
        // Set before the early return so the load handler knows the drop has happened even when
        // the drag never left the icon.
        isEndDrag = true;
        
        if (!startingDrag)
        {
            return;
        }
        // Uses the event's position rather than Input.mousePosition.
        ray = Util.MainCamera.ScreenPointToRay(data.position);
        //解决后面窗户和墙体并列的时候，使用哪个问题
        if (Physics.Raycast(ray, out lastEmptyScenehit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Wall") |
              1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Window")
            | 1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("DoorController") | 1 << LayerMask.NameToLayer("Door")))
        {
            if (lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
              lastEmptyScenehit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
            {//墙体特出部分要用到一次来判断方向

                if (!coll_to_normal.ContainsKey(lastEmptyScenehit.collider.gameObject))
                {
                    Vector3 normal = UtilToolFunction.WallNormalDirector(lastEmptyScenehit.collider, Util.MainCameraObj.transform.position);
                    coll_to_normal.Add(lastEmptyScenehit.collider.gameObject, normal);
                }
            }
        }

        if (Physics.Raycast(ray, out lastEntityhit, 20, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Wall") |
              1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Window") |
              1 << LayerMask.NameToLayer("Curtain") | 1 << LayerMask.NameToLayer("Entity") | 1 << LayerMask.NameToLayer("DoorController") |
              1 << LayerMask.NameToLayer("Door")
            ))
        {
            if (lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController")
                || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Door")
                || lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Window") ||
              lastEntityhit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
            {//墙体特出部分要用到一次来判断方向

                if (!coll_to_normal.ContainsKey(lastEntityhit.collider.gameObject))
                {
                    Vector3 normal = UtilToolFunction.WallNormalDirector(lastEntityhit.collider, Util.MainCameraObj.transform.position);
                    coll_to_normal.Add(lastEntityhit.collider.gameObject, normal);
                }
            }
        }

        // Cleared before placement so that a model loading later takes the drop branch.
        startingDrag = false;
        DestroyImmediate(instImg);
        instImg = null;
        // In IntelligenceOpe mode, while suppressed, the drop is left to whatever later sends
        // event 101.
        if (TSingleton<UtilParam>.Me.opeAddEntity == AddEntityPattern.IntelligenceOpe && isItelliPlaceMent)
        {
            return;
        }
        // Does nothing until the model has loaded; the load handler does the placement in that
        // case.
        OnEndDragSetEntityPosition();
    }    //为了吊灯服务的  
      
    /// <summary>
    /// Places a ceiling lamp that has no marker to use. From all loaded products with layout type
    /// 15, it takes the one closest to the camera's view direction, copies its pose and removes it.
    /// Failing that, it looks for a ceiling above the point halfway between the drop point and the
    /// camera. When neither works, the new product itself is removed.
    /// </summary>
    public void IntelliPlaceLanterns(TbProduct_Rep_Obj rep_obj, IntelligenceLayout one_key_layout_scripts, Vector3 hitPosition)
    {
        bool isFindLamp = false;
        Dictionary<int, List<TbProduct_Rep_Obj>> tempVardic = TbAssetsManager.Singleton.AskToGet_AllChannelProductsDictionary();
        List<TbProduct_Rep_Obj> tempCeiling = new List<TbProduct_Rep_Obj>();
        foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> dic in tempVardic)
        {
            foreach (TbProduct_Rep_Obj tempTbData in dic.Value)
            {
                if (null != tempTbData.P_MainAssetObject && tempTbData.P_LayoutType == 15)
                {
                    // Skips the product being placed so it cannot pick itself.
                    if (rep_obj == tempTbData)
                    {
                        continue;
                    }
                    tempCeiling.Add(tempTbData);
                }
            }
        }

        TbProduct_Rep_Obj choose = null;
        if (tempCeiling.Count != 0)
        { //在这里查找最近的  
            float mindistanceAngle = 0;
            // The camera is looked up under the player root; without it no candidate is chosen,
            // and the fallback below cannot run either.
            GameObject camera_obj = Util.PlayerRoot.findGameObject("Camera");
            if (null != camera_obj)
            {
                for (int i = 0; i < tempCeiling.Count; i++)
                {

                    //选择最近的天花板摆放  
                    float dis_tmp = Vector3.Angle(camera_obj.transform.forward, tempCeiling[i].P_MainAssetObject.transform.position - camera_obj.transform.position);
                    if (null == choose)
                    {
                        mindistanceAngle = dis_tmp;
                        choose = tempCeiling[i];
                    }
                    else
                    {
                        if (mindistanceAngle > dis_tmp)
                        {
                            mindistanceAngle = dis_tmp;
                            choose = tempCeiling[i];
                        }
                    }
                }
            }
        }

        if (choose != null)
        {
            if (null != rep_obj.P_MainAssetObject)
            {
                // The new lamp takes the old one's exact pose, and the old product is removed.
                isFindLamp = true;
                rep_obj.P_MainAssetObject.transform.position = choose.P_MainAssetObject.transform.position;
                rep_obj.P_MainAssetObject.transform.rotation = choose.P_MainAssetObject.transform.rotation;
                if (TSingletonX<UtilGlobalEvent>.Me != null) {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("替换掉原来放置的[id,{0}]吊灯", choose.P_ID));
                }
                TbAssetsManager.Singleton.AskToRemove_Product(choose); 
            }
        }
        else
        {
            //在这里需要判断其是否在墙里面，因为会在编辑模式点击空白创建
            GameObject camera_obj = Util.PlayerRoot.findGameObject("Camera");
            // A zero hit position counts as no hit. Example: a hit at (2,0,4) with the camera at
            // (0,1.6,0) gives a midpoint of (1,0.8,2), and the ray goes straight up from there for
            // up to 10 units against the Ceiling layer.
            if (null != camera_obj && Vector3.zero != hitPosition)
            {
                Vector3 center_camera = (hitPosition + camera_obj.transform.position) / 2;
                rayUp = new Ray(center_camera, Vector3.up);
                RaycastHit hitPoint;
                if (Physics.Raycast(rayUp, out hitPoint, 10, 1 << LayerMask.NameToLayer("Ceiling")))
                {
                    isFindLamp = true;
                    // Only the position changes here; the lamp keeps its current rotation.
                    rep_obj.P_MainAssetObject.transform.position = hitPoint.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                }
            }
        }

        // Focuses the camera on the lamp only when a layout component was supplied.
        if (isFindLamp)
        {
            if (null != one_key_layout_scripts)
            {
                one_key_layout_scripts.OnSettingCameraFucus(rep_obj.P_MainAssetObject.transform.position);
            }
        }
        else
        {
            if (TSingletonX<UtilGlobalEvent>.Me != null) {
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("吊灯[id,{0}]应该放在吊灯上面", rep_obj.P_ID));
            }
            TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
        }
    }
}
