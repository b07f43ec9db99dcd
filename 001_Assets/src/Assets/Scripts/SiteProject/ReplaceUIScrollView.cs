using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton component; the static members below use Instance to check that the panel is still
/// active before filling the size list.
/// </summary>
public class ReplaceUIScrollView : com.welvilin.SingletonMonoBehaviour<ReplaceUIScrollView> {
    private const int max_rep_count = 600;
    /// <summary>
    /// Category id of the goods currently listed. It is compared with the selected product's
    /// P_LayoutType to decide whether the list must be rebuilt, sent as cat_id in every list
    /// request, and stamped on each newly added product.
    /// </summary>
    private int cur_cat_id = 0;
    /// <summary>
    /// Number of pages received so far. The next-page request asks for cur_page + 1, and every
    /// successful reply increments it, so after the first page it is 1 and the next request asks
    /// for page 2.
    /// </summary>
    private int cur_page = 0;
    /// <summary>
    /// Thumbnail cache keyed by data index (the position in listItem). It stays null until the
    /// first category is loaded, and the download handler evicts entries exactly 50 indices away
    /// from each newly loaded one.
    /// </summary>
    private Dictionary<int, Sprite> listSprit = null;
    /// <summary>
    /// Goods rows in display order; a row's position here is the dataIndex that UIWarpContent
    /// passes to onInitializeItem and the index that ReplaceProduct(int) reads.
    /// </summary>
    private List<Network.MessageReceive.ret_goods_list_struct.goods_list_struct> listItem = new List<Network.MessageReceive.ret_goods_list_struct.goods_list_struct>();
    /// <summary>
    /// Found only after the first page of a category arrives, so it is null until then and code
    /// touching it checks for null.
    /// </summary>
    private UIWarpContent warpContent = null;
    /// <summary>
    /// True while a next-page request is in flight, so the scrollbar sitting at the bottom cannot
    /// send duplicates; the reply callback clears it on success and on error alike.
    /// </summary>
    private bool network_lock = false;
    /// <summary>
    /// Product currently being loaded as the replacement. The load-completed handler compares every
    /// finished product with it to ignore loads that are not the latest request.
    /// </summary>
    private TbProduct_Rep_Obj new_add_rep_object = null;
    /// <summary>
    /// Product that the next replacement will remove. After a successful swap it is set to the new
    /// product, so repeated clicks keep replacing whatever now stands in that spot.
    /// </summary>
    private TbProduct_Rep_Obj need_replaced_rep_object = null;
    private GameObject same_group_object = null;
    /// <summary>
    /// Direction of both animation phases, chosen in ReplaceProduct from the "OnCeiling" tag:
    /// ceiling products move upward, all others downward.
    /// </summary>
    private animator_down_or_up down_or_up;
    /// <summary>
    /// Phase flag for Remove_Replace_Animator: true while the old model moves away, false while the
    /// new model slides in.
    /// </summary>
    private bool temp_add_or_remove_obj_animator_states = false;
    /// <summary>
    /// Animation progress from 0 toward 1, eased with Lerp on each tick and reset to 0 at the start
    /// of each phase.
    /// </summary>
    private float rep_percent = 0f;
    /// <summary>
    /// Vertical extent of the new model, with x and z zeroed so offsets built from it move only
    /// along the y axis.
    /// </summary>
    private Vector3 new_add_rep_object_height;
    private Vector3 need_replaced_rep_object_height;
    /// <summary>
    /// Offset used to spawn the new product 3 units above or below the old one, keeping the two
    /// apart while the old model is animated away.
    /// </summary>
    private Vector3 need_replaced_offset_height = new Vector3(0f, 3f, 0f);
    /// <summary>
    /// Current animation offset from origin_product_position, recomputed on every tick from the
    /// height and rep_percent.
    /// </summary>
    private Vector3 fix_update_offset_height = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// World position of the replaced model, captured in ReplaceProduct. Both phases are offset
    /// from it, and the new model ends exactly on it.
    /// </summary>
    private Vector3 origin_product_position;
    /// <summary>
    /// Static so the static size-panel methods share the same gate as the replace methods.
    /// </summary>
    public static bool can_load = true;
    //size_select_panel
    private GameObject sizeBtnClick = null;
    public float clickDeltaTime = 0;
    /// <summary>
    /// Cached "same_group" panel found under the Scene3D root; it is looked up lazily by both
    /// size-panel methods.
    /// </summary>
    public static GameObject size_view_object = null;
    /// <summary>
    /// A data-prepare failure only reopens can_load so another replacement can be started;
    /// new_add_rep_object is left unchanged.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed(TbProduct_Rep_Obj whichProductObj)
    {
        can_load = true;
    }
    /// <summary>
    /// A download failure likewise only reopens can_load.
    /// </summary>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
        can_load = true;
    }
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly)
    {
    }
    /// <summary>
    /// Continues a replacement started by ReplaceProduct once a product's assets finish loading.
    /// Only the product matching new_add_rep_object proceeds; any other one is reported through
    /// event 200 and removed. A load failure shows a message, a missing main object only reopens
    /// can_load, and a successful load measures the new model and starts the removal phase of the
    /// animation on a 0.02 s timer.
    /// </summary>
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded) {
        if (whichProductObj != new_add_rep_object) {
            //不是当前替换对象
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("重复加载模型ID:{0}", whichProductObj.P_ID));
            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
            can_load = true;
            return;
        }
        // On a failed load the replacement ends here: can_load is reopened, and the old product
        // stays in place because the animation never starts.
        if (whichProductObj.IsLoadFailed) {
            can_load = true;
            //Show Error Message
            TbHomeBarNativeObj.Singleton.ShowMessage("模型不存在！", 5f);
            return;
        }
        // The completion event can fire without the main game object loaded; that case is handled
        // in the else branch at the end.
        if (whichProductObj.Pb_IsMainGameObjectLoaded) {
            if (null != whichProductObj.P_MainAssetObject) {
                DragUI.go_index = null;
                // Height is taken from the mesh bounds with x and z zeroed; for example a mesh
                // size of (1.2, 0.8, 0.5) becomes (0, 0.8, 0), so 2 × height is 1.6 units straight
                // up.
                new_add_rep_object_height = UtilToolFunction.MeshSize(whichProductObj.P_MainAssetObject);
                new_add_rep_object_height.x = 0;
                new_add_rep_object_height.z = 0;
                // Any timer still running from an earlier replacement is removed first, so only
                // one timer advances rep_percent.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
                //下架
                IOClod iOClod = need_replaced_rep_object.P_MainAssetObject.GetComponent<IOClod>();
                if (null != iOClod) {
                    DestroyImmediate(iOClod);
                }
                // Starts the removal phase at zero progress; Remove_Replace_Animator reads these
                // two fields on every tick.
                temp_add_or_remove_obj_animator_states = true;
                rep_percent = 0;
                if (null != TSingletonX<UtilGlobalTimer>.Me) {
                    // Remove_Replace_Animator runs on this 0.02 s timer until it removes the timer
                    // itself at the end of the insertion phase.
                    TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.02f, Remove_Replace_Animator);
                }
            }
            else {
                // A loaded product without a main asset object ends the replacement without any
                // animation.
                can_load = true;
            }
        }
        else {
            // Nothing usable was loaded, so can_load is reopened and new_add_rep_object is cleared
            // so that no animation phase touches this product; the product is then reported
            // through event 200 and handed back to the asset manager.
            can_load = true;
            if (new_add_rep_object == whichProductObj) {
                new_add_rep_object = null;
            }
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("加载出来的模型是空的ID:{0}", whichProductObj.P_ID));
            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
        }
    }

    /// <summary>
    /// Timer callback that animates a replacement in two phases. In the removal phase the old model
    /// moves away from origin_product_position; at 75% progress its attachment links and layout
    /// markers are moved to the new model, the old product is removed, and the new model is placed
    /// two heights off origin. In the insertion phase the new model slides back toward origin,
    /// snaps onto it at 85%, has its attached objects re-dropped, becomes the next replace target,
    /// and the timer is removed.
    /// </summary>
    private void Remove_Replace_Animator()
    {
        if (temp_add_or_remove_obj_animator_states)
        {
            // The editor eases faster than other platforms, with rates of 5 against 1.5 here.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Lerp toward 1 by a fraction of the remaining gap: with deltaTime 0.02 the
                // fraction is 0.1, so progress goes 0, 0.1, 0.19, 0.271 and only approaches 1,
                // which is why the phase ends at a threshold below 1.
                rep_percent = Mathf.Lerp(rep_percent, 1f, 5f * Time.deltaTime);
            }
            else
            {
                rep_percent = Mathf.Lerp(rep_percent, 1f, 1.5f * Time.deltaTime);
            }
            // The offset grows to 3 × height × progress; with a height of 0.8 at the 0.75
            // threshold the old model is 1.8 units from origin.
            fix_update_offset_height = 3f * need_replaced_rep_object_height * rep_percent;
            // End of the removal phase; everything in this branch runs once, on the first tick
            // that reaches 0.75.
            if (rep_percent >= 0.75)
            {
                // Attachment links are transferred only when both models carry a BaseTag. attached
                // lists the objects resting on a model, and attach lists the objects it rests on.
                BaseTag need_tag = need_replaced_rep_object.P_MainAssetObject.GetComponent<BaseTag>();
                BaseTag new_tag = new_add_rep_object.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != need_tag && null != new_tag)
                {
                    // Each object resting on the old model is added to the new model's attached
                    // list, and its own attach list is repointed from the old model to the new
                    // one, without duplicates.
                    foreach (GameObject obj in need_tag.attached)
                    {
                        if (!new_tag.attached.Contains(obj))
                        {
                            new_tag.attached.Add(obj);
                            var tag = obj.GetComponent<BaseTag>();
                            if(null != tag)
                            {
                                tag.attach.Remove(need_replaced_rep_object.P_MainAssetObject);
                                if (!tag.attach.Contains(new_add_rep_object.P_MainAssetObject))
                                {
                                    tag.attach.Add(new_add_rep_object.P_MainAssetObject);
                                }
                            }
                        }
                    }
                    // Each object the old model rests on swaps the old model for the new one in
                    // its attached list, and is added to the new model's attach list.
                    foreach (GameObject obj in need_tag.attach)
                    {
                        // Entries may be destroyed objects, which Unity compares equal to null, so
                        // they are skipped.
                        if (null == obj)
                            continue;
                        var tag = obj.GetComponent<BaseTag>();
                        if (null != tag)
                        {
                            if (tag.attached.Contains(need_replaced_rep_object.P_MainAssetObject))
                            {
                                tag.attached.Remove(need_replaced_rep_object.P_MainAssetObject);
                                tag.attached.Add(new_add_rep_object.P_MainAssetObject);
                                if (!new_tag.attach.Contains(obj))
                                {
                                    new_tag.attach.Add(obj);
                                }
                            }
                        }
                    }
                }
                // Places the new model at the start of the insertion phase, two heights off origin
                // in the phase direction. This replaces the fixed 3-unit spawn offset; for example
                // a height of 0.8 gives a start point 1.6 units off origin.
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position + (2f * new_add_rep_object_height);
                }
                else
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position - (2f * new_add_rep_object_height);
                }
                // Resets progress so the insertion phase starts from zero on the next tick.
                rep_percent = 0;
                // Markers live under "TbSceneMarkers" if that object exists, otherwise the scene
                // root is used; IntelligenceLayout then points its marker entry at the new
                // product.
                var tbSceneMarkers = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
                if(null == tbSceneMarkers)
                {
                    tbSceneMarkers = Util.SceneRoot;
                }
                if (null != tbSceneMarkers)
                {
                    var intelligenceLayout = tbSceneMarkers.GetComponent<IntelligenceLayout>();
                    intelligenceLayout.ReplaceMarkerLayoutRepObj(need_replaced_rep_object, new_add_rep_object);
                }
                // The old product is released only after links and markers have been handed to the
                // new one, and the replace target is cleared at the same time.
                TbAssetsManager.Singleton.AskToRemove_Product(need_replaced_rep_object);
                need_replaced_rep_object = null;
                fix_update_offset_height = Vector3.zero;
                // With the flag cleared, the timer's next tick enters the insertion phase below.
                temp_add_or_remove_obj_animator_states = false;
            }
            else
            {
                // During the removal phase only the old model moves, upward for ceiling products
                // and downward for all others.
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    need_replaced_rep_object.P_MainAssetObject.transform.position = origin_product_position + fix_update_offset_height;
                }
                else
                {
                    need_replaced_rep_object.P_MainAssetObject.transform.position = origin_product_position - fix_update_offset_height;
                }
            }
        }
        else
        {
            // Insertion eases at twice the removal rates: 10 in the editor and 3 elsewhere.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                rep_percent = Mathf.Lerp(rep_percent, 1f, 10f * Time.deltaTime);
            }
            else
            {
                rep_percent = Mathf.Lerp(rep_percent, 1f, 3f * Time.deltaTime);
            }
            // The offset grows to 2 × height × progress and is subtracted from the starting gap.
            // With a height of 0.8 and progress 0.5 the offset is 0.8, so an upward product sits
            // at origin + 1.6 − 0.8 = origin + 0.8.
            fix_update_offset_height = 2f * new_add_rep_object_height * rep_percent;
            // At 85% the remaining gap (0.15 × 2 × height, for example 0.24 units for a height of
            // 0.8) is closed in one step by snapping the model onto origin.
            if (rep_percent > 0.85f)
            {
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position;
                }
                else
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position;
                }
                // The BaseTag is searched on the new model and its parents. The extent display is
                // shown only when that tag's object is not Util.SpecialEntity.
                BaseTag tag = CoreUtility.FindInParents<BaseTag>(new_add_rep_object.P_MainAssetObject);
                if (null != tag)
                {
                    if(tag.gameObject != Util.SpecialEntity)
                    {
                        var meshObject = UtilToolFunction.FindSubGameObject(new_add_rep_object.P_MainAssetObject);
                        UtilToolFunction.ShowExtent(tag.gameObject, meshObject);
                    }
                    // Attached objects are deactivated first so their own colliders cannot be hit
                    // by the raycasts below, since inactive objects take no part in physics
                    // queries.
                    foreach (GameObject obj in tag.attached)
                    {
                        obj.SetActive(false);
                    }
                    // Each attached object is re-dropped onto the new model: a ray starts two
                    // heights above its position and looks 2.5 units down on the SelectedEntity
                    // layer only. An object with no hit keeps its position.
                    foreach (GameObject obj in tag.attached)
                    {
                        Vector3 pos = obj.transform.position + 2f * new_add_rep_object_height;
                        Ray ray = new Ray(pos, Vector3.down);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit, 2.5f, 1 << LayerMask.NameToLayer("SelectedEntity")))
                        {
                            obj.transform.position = hit.point;
                        }
                    }
                    // Objects are reactivated only after all of them have been repositioned.
                    foreach (GameObject obj in tag.attached)
                    {
                        obj.SetActive(true);
                    }
                }
                // The swap is complete: can_load is reopened and the new product becomes the
                // replace target for the next click.
                can_load = true;
                need_replaced_rep_object = new_add_rep_object;
                new_add_rep_object = null;
                // Event 107 announces the new product unless the add-entity mode is
                // IntelligenceOpe.
                if (TSingleton<UtilParam>.Me.opeAddEntity != AddEntityPattern.IntelligenceOpe)
                {
                    if (null != TSingletonX<UtilGlobalEvent>.Me)
                    {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(107, need_replaced_rep_object);
                    }
                }
                // Removing the timer ends the animation; the next ReplaceProduct call adds a new
                // one through the load-completed handler.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
            }
            else
            {
                // The new model moves from its start point back toward origin_product_position, so
                // the gap shrinks as progress rises.
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = (origin_product_position + 2f * new_add_rep_object_height) - fix_update_offset_height;
                }
                else
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = (origin_product_position - 2f * new_add_rep_object_height) + fix_update_offset_height;
                }
            }
        }
    }

    /// <summary>
    /// Starts replacing the selected product with the goods row at index in listItem. Unless force
    /// is set, it is gated by can_load and closes the gate; force skips the gate and leaves the
    /// flag untouched. It gives up while WWWHelp is loading, stops any running animation, records
    /// the old model's height and position, and asks the asset manager for the new product with the
    /// old one's space name, channel and rotation. The work continues in
    /// OnTbProductRepObjLoadAssetCompleted.
    /// </summary>
    public void ReplaceProduct(int index, bool force = false) {
        Debug.Log("ReplaceProduct1");
        if (!force)
        {
            if (!can_load) return;
            can_load = false;
        }
        // While a WWWHelp load is in progress the request is dropped, and the gate is reopened if
        // this call closed it.
        if (null != WWWHelp.Instance && WWWHelp.Instance.isLoading)
        {
            if (!force) can_load = true;
            return;
        }
        // Stops the animation timer so a previous swap cannot keep moving models during this
        // setup.
        if(null != TSingletonX<UtilGlobalTimer>.Me)
        {
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
        }
        // With no replace target, or one without a loaded model, there is nothing to swap and only
        // the gate is reopened.
        if (null != need_replaced_rep_object && null != need_replaced_rep_object.P_MainAssetObject)
        {
            if (null != LoadingPanel.Me)
            {
                LoadingPanel.Me.ShowNewProductDownLoadPanel(false);
            }
            UtilToolFunction.CloseExtent(true);
            // Height and origin are captured here because the animation handler uses them after
            // the new product has loaded.
            need_replaced_rep_object_height = UtilToolFunction.MeshSize(need_replaced_rep_object.P_MainAssetObject);
            need_replaced_rep_object_height.x = 0;
            need_replaced_rep_object_height.z = 0;
            origin_product_position = need_replaced_rep_object.P_MainAssetObject.transform.position;
            // Ceiling products spawn their replacement 3 units above the old model and animate
            // upward; all others spawn 3 units below and animate downward.
            if (need_replaced_rep_object.P_MainAssetObject.tag == "OnCeiling")
            {
                down_or_up = animator_down_or_up.animator_up;
                new_add_rep_object = TbAssetsManager.Singleton.AskToAdd_NewProduct(listItem[index].goods_id, //使用id作为主key
                                                                                    need_replaced_rep_object.P_SpaceName,
                                                                                    need_replaced_rep_object.P_Channel,
                                                                                    origin_product_position + need_replaced_offset_height,
                                                                                    need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            else {
                down_or_up = animator_down_or_up.animator_down;
                new_add_rep_object = TbAssetsManager.Singleton.AskToAdd_NewProduct(listItem[index].goods_id, //使用id作为主key
                                                                                    need_replaced_rep_object.P_SpaceName,   //使用和所替换的对象相同的场景名字
                                                                                    need_replaced_rep_object.P_Channel,      //使用和所替换的对象相同的渠道
                                                                                    origin_product_position - need_replaced_offset_height,
                                                                                    need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            // The new product inherits the list's category, so RequireReplaceList keeps the same
            // list when it later becomes the selected product.
            new_add_rep_object.P_LayoutType = cur_cat_id;
        }
        else
        {
            // Reopens the gate because no load was started that would reopen it later.
            can_load = true;
        }
    }

    /// <summary>
    /// Hides the base Awake with new and only forwards to it, so the singleton setup in the base
    /// still runs.
    /// </summary>
    new void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Same replacement as the index overload, but the goods are named by id and there is no
    /// WWWHelp check. The optional callback is given the newly requested product as soon as the add
    /// request returns.
    /// </summary>
    public void ReplaceProduct(string id, Action<TbProduct_Rep_Obj> callBack = null, bool force = false)
    {
        Debug.Log("ReplaceProduct2");
        if (!force)
        {
            if (!can_load) return;
            can_load = false;
        }
        if (null != TSingletonX<UtilGlobalTimer>.Me)
        {
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
        }
        if (null != need_replaced_rep_object && null != need_replaced_rep_object.P_MainAssetObject)
        {
            if (null != LoadingPanel.Me)
            {
                LoadingPanel.Me.ShowNewProductDownLoadPanel(false);
            }
            UtilToolFunction.CloseExtent(true);
            need_replaced_rep_object_height = UtilToolFunction.MeshSize(need_replaced_rep_object.P_MainAssetObject);
            need_replaced_rep_object_height.x = 0;
            need_replaced_rep_object_height.z = 0;
            origin_product_position = need_replaced_rep_object.P_MainAssetObject.transform.position;
            if (need_replaced_rep_object.P_MainAssetObject.tag == "OnCeiling")
            {
                down_or_up = animator_down_or_up.animator_up;
                new_add_rep_object = TbAssetsManager.Singleton.AskToAdd_NewProduct(id, //使用id作为主key
                                                                                    need_replaced_rep_object.P_SpaceName,
                                                                                    need_replaced_rep_object.P_Channel,
                                                                                    origin_product_position + need_replaced_offset_height,
                                                                                    need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            else
            {
                down_or_up = animator_down_or_up.animator_down;
                new_add_rep_object = TbAssetsManager.Singleton.AskToAdd_NewProduct(id, //使用id作为主key
                                                                                    need_replaced_rep_object.P_SpaceName,   //使用和所替换的对象相同的场景名字
                                                                                    need_replaced_rep_object.P_Channel,      //使用和所替换的对象相同的渠道
                                                                                    origin_product_position - need_replaced_offset_height,
                                                                                    need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            new_add_rep_object.P_LayoutType = cur_cat_id;
            // The callback runs before the product's assets have loaded, so at this point it only
            // receives the product object.
            if (callBack != null)
            {
                callBack(new_add_rep_object);
            }
        }
    }

    /// <summary>
    /// Handles a click on a size button built by show_size_select_panel. Each button's name is a
    /// goods id, so the name is passed to ReplaceProduct. Clicking the already selected button does
    /// nothing.
    /// </summary>
    public void ReplaceSizeBtnClick(GameObject sizeObject)
    {
        Debug.Log("ReplaceSizeBtnClick");
        if (null != sizeObject && sizeObject != sizeBtnClick)
        {
            // Marks the new selection by hiding its background image, showing its "selected" child
            // and turning its text black; the previous button gets the reverse with white text.
            sizeObject.GetComponent<Image>().enabled = false;
            Transform t = sizeObject.transform.Find("selected");
            if (null != t)
            {
                t.gameObject.SetActive(true);
            }
            Color c = Color.black;
            sizeObject.transform.Find("Text").GetComponent<Text>().color = c;
            if (null != sizeBtnClick)
            {
                sizeBtnClick.GetComponent<Image>().enabled = true;
                t = sizeBtnClick.transform.Find("selected");
                if (null != t)
                {
                    t.gameObject.SetActive(false);
                }
                c = Color.white;
                sizeBtnClick.transform.Find("Text").GetComponent<Text>().color = c;
            }
            sizeBtnClick = sizeObject;
            // The selection is recorded before the replacement starts; if ReplaceProduct returns
            // at the can_load gate, the button still shows as selected.
            ReplaceProduct(sizeObject.name);
        }
    }
    /// <summary>
    /// The load events are static, so every subscription here is matched by an unsubscription in
    /// OnDisable; the list is then refreshed for whatever entity is selected.
    /// </summary>
    private void OnEnable()
    {
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
        RequireReplaceList();
    }

    /// <summary>
    /// Rebuilds the goods list for the product attached to Util.SpecialEntity. It reopens can_load
    /// and stores that product as the replace target. A product with layout type 0 is reported and
    /// gets an empty list. Otherwise the list is rebuilt only when the category changed or the list
    /// is empty, in which case all cached state is reset and the first page is requested from one
    /// of two endpoints.
    /// </summary>
    public void RequireReplaceList() {
        Debug.Log("RequireReplaceList");
        can_load = true;
        if (null != Util.SpecialEntity)
        {
            TbProduct_Rep_Obj t_Obj = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(Util.SpecialEntity);
            // The replace target is overwritten even when the lookup returns null, so a later
            // ReplaceProduct finds no target.
            need_replaced_rep_object = t_Obj;
            if (null != t_Obj) {
                // Layout type 0 is treated as a category that was never set: it is reported
                // through event 200 with the product id and the list is emptied.
                if (t_Obj.P_LayoutType == 0)
                {
                    if (null != TSingletonX<UtilGlobalEvent>.Me)
                    {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("替换模型[{0}]分类(P_LayoutType参数)没有设置", t_Obj.P_ID));
                    }
                    if (null != warpContent)
                    {
                        // Scrollbar listeners are removed first so emptying the content cannot
                        // trigger a next-page request for the old category.
                        warpContent.scrollRect.verticalScrollbar.onValueChanged.RemoveAllListeners();
                    }
                    // Removes every cell, sets the scrollbar to 1 (the end opposite the 0 that
                    // triggers paging), and collapses the content height.
                    var content = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Content");
                    if (null != content)
                    {
                        CoreUtility.DestroyAllChildrenImmediate(content);
                        var scrollBar = CoreUtility.findGameObject(gameObject, "Scroll View/Scrollbar Vertical");
                        if (null != scrollBar)
                        {
                            Scrollbar sb = scrollBar.GetComponent<Scrollbar>();
                            if (null != sb)
                            {
                                sb.value = 1;
                            }
                        }
                        content.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    }
                    return;
                }
                else {
                    // Selecting another product of the same category keeps the loaded list, scroll
                    // position and caches.
                    if (cur_cat_id != t_Obj.P_LayoutType || listItem.Count == 0)
                    {
                        cur_cat_id = t_Obj.P_LayoutType;
                        if (t_Obj.P_LayoutType != 0)
                        {
                            if (null != warpContent)
                            {
                                warpContent.scrollRect.verticalScrollbar.onValueChanged.RemoveAllListeners();
                            }
                            var content = CoreUtility.findGameObject(gameObject, "Scroll View/Viewport/Content");
                            if (null != content)
                            {
                                CoreUtility.DestroyAllChildrenImmediate(content);
                                var scrollBar = CoreUtility.findGameObject(gameObject, "Scroll View/Scrollbar Vertical");
                                if (null != scrollBar)
                                {
                                    Scrollbar sb = scrollBar.GetComponent<Scrollbar>();
                                    if (null != sb)
                                    {
                                        sb.value = 1;
                                    }
                                }
                                content.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                            }
                            // The sprite cache is emptied when it exists and created on the first
                            // category load, so onInitializeItem can use it.
                            if (null != listSprit)
                            {
                                listSprit.Clear();
                                for (int i = 0; i < 200; i++)
                                {
                                    UnityEngine.Object.Destroy(sprites[i]);
                                }
                            }
                            else
                            {
                                listSprit = new Dictionary<int, Sprite>();
                            }
                            // Resets paging and the download scheduler state. stop_coroutine is
                            // set so the next AppendCoroute starts a fresh scheduler loop.
                            listItem.Clear();
                            removelist.Clear();
                            unusedlist.Clear();
                            appendlist.Clear();
                            coroutine_count = 0;
                            runninglist.Clear();
                            stop_coroutine = true;
                            network_lock = false;
                            cur_page = 0;
                            // Writes the category name one character per line for a vertical
                            // title; for example "Sofa" becomes "S\no\nf\na\n".
                            Text category_title = CoreUtility.findGameObjectComponentX<Text>(gameObject, "Title/Furniture/Text");
                            if (null != category_title)
                            {
                                string title = String.Empty;
                                foreach (char c in t_Obj.P_ABData.P_Object_CatName)
                                {
                                    title += c + "\n";
                                }
                                category_title.text = title;
                            }
                            // When the suppliers-list mode is off, goods are requested from
                            // supplier_goods_list with the user's vipId; otherwise goods_list is
                            // used with empty supplier and work ids.
                            if(!MainLogic.Instance.IsGetSuppliersList)
                            {
                                var work_id_param = new Dictionary<string, string>();
                                work_id_param.Add("cat_id", cur_cat_id.ToString());

                                work_id_param.Add("supplier_id", MainLogic.Instance.vipId);
                                work_id_param.Add("only_3d", "1");	//筛选3D的家具
                                work_id_param.Add("no_sale", "1");	//不是促销活动的家具数据
                                                                    //没有经销商ID但有设计师ID并且设计师也是经销商的情况
                                if (!String.IsNullOrEmpty(MainLogic.Instance.vipId))
                                {
                                    // is_merchants is sent only when vipId is present.
                                    work_id_param.Add("is_merchants", "1");
                                }
                                // On success the first page sets cur_page to 1, fills listItem and
                                // initialises UIWarpContent with that page's row count; an error
                                // reply is passed to JsonRequireError and changes nothing else.
                                TSingleton<Network.Message>.Me.SendCommand(Oblavel.NetWorkMessageEvent.supplier_goods_list, Network.HttpSendType.Get, work_id_param, delegate (object data) {
                                    if (data is Oblavel.TbAbsoluteData.ErrType)
                                    {
                                        UtilToolFunction.JsonRequireError((Oblavel.TbAbsoluteData.ErrType)data);
                                    }
                                    else
                                    {
                                        cur_page++;
                                        Network.MessageReceive.ret_goods_list_struct data_struct = (Network.MessageReceive.ret_goods_list_struct)data;
                                        if (null != data_struct.goods_list)
                                        {
                                            listItem.AddRange(data_struct.goods_list);
                                            warpContent = transform.gameObject.GetComponentInChildren<UIWarpContent>();
                                            // viewCount is the number of rows that fit, rounded
                                            // up; for example a 600-unit viewport with 140-unit
                                            // cells gives ceil(4.29) = 5 rows.
                                            warpContent.viewCount = Mathf.CeilToInt(warpContent.GetComponent<RectTransform>().rect.size.y / warpContent.cellHeight);
                                            warpContent.onInitializeItem = onInitializeItem;
                                            warpContent.Init(data_struct.goods_list.Length);
                                            if (null != warpContent.scrollRect && null != warpContent.scrollRect.verticalScrollbar)
                                            {
                                                warpContent.scrollRect.verticalScrollbar.onValueChanged.RemoveAllListeners();
                                                // Reaching the bottom (scrollbar value 0) with no
                                                // request pending stops the scroll motion, locks
                                                // paging and fetches the next page.
                                                warpContent.scrollRect.verticalScrollbar.onValueChanged.AddListener((float val) => {
                                                    if (val == 0 && (network_lock) == false)
                                                    {
                                                        warpContent.scrollRect.velocity = Vector2.zero;
                                                        network_lock = true;
                                                        RequireNextPage();
                                                    }
                                                });
                                            }
                                            // If the first page cannot fill the view, scrolling
                                            // can never reach the bottom, so the next page is
                                            // fetched at once when the server reports more goods.
                                            // For example 5 rows × 3 per line = 15 > 10 received,
                                            // with a total count of 40, triggers a request.
                                            if (warpContent.viewCount * warpContent.maxPerLine > data_struct.goods_list.Length)
                                            {
                                                if (data_struct.count > data_struct.goods_list.Length)
                                                {
                                                    network_lock = true;
                                                    RequireNextPage();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A reply without a goods list is reported through
                                            // event 200 together with the requested category id.
                                            if (null != TSingletonX<UtilGlobalEvent>.Me)
                                            {
                                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("请求家具分类列表没有数据,分类ID:{0}", work_id_param["cat_id"]));
                                            }
                                        }
                                    }
                                });
                            }
                            else
                            {
                                // Same handling as the branch above, against the goods_list
                                // endpoint.
                                var work_id_param = new Dictionary<string, string>();
                                work_id_param.Add("cat_id", cur_cat_id.ToString());
                                work_id_param.Add("suppliers_id", string.Empty);//没有经销商ID但有设计师ID并且设计师也是经销商的情况
                                work_id_param.Add("work_id", string.Empty);//没有加工商ID但有经销商ID并且经销商也是加工商的情况
                                work_id_param.Add("only_3d", "1");//筛选3D的家具
                                work_id_param.Add("no_sale", "1");//不是促销活动的家具数据
                                TSingleton<Network.Message>.Me.SendCommand(Oblavel.NetWorkMessageEvent.goods_list, Network.HttpSendType.Get, work_id_param, delegate (object data) {
                                    if (data is Oblavel.TbAbsoluteData.ErrType)
                                    {
                                        UtilToolFunction.JsonRequireError((Oblavel.TbAbsoluteData.ErrType)data);
                                    }
                                    else
                                    {
                                        cur_page++;
                                        Network.MessageReceive.ret_goods_list_struct data_struct = (Network.MessageReceive.ret_goods_list_struct)data;
                                        if (null != data_struct.goods_list)
                                        {
                                            listItem.AddRange(data_struct.goods_list);
                                            warpContent = transform.gameObject.GetComponentInChildren<UIWarpContent>();
                                            warpContent.viewCount = Mathf.CeilToInt(warpContent.GetComponent<RectTransform>().rect.size.y / warpContent.cellHeight);
                                            warpContent.onInitializeItem = onInitializeItem;
                                            warpContent.Init(data_struct.goods_list.Length);
                                            if (null != warpContent.scrollRect && null != warpContent.scrollRect.verticalScrollbar)
                                            {
                                                warpContent.scrollRect.verticalScrollbar.onValueChanged.RemoveAllListeners();
                                                warpContent.scrollRect.verticalScrollbar.onValueChanged.AddListener((float val) => {
                                                    if (val == 0 && (network_lock) == false)
                                                    {
                                                        warpContent.scrollRect.velocity = Vector2.zero;
                                                        network_lock = true;
                                                        RequireNextPage();
                                                    }
                                                });
                                            }
                                            if (warpContent.viewCount * warpContent.maxPerLine > data_struct.goods_list.Length)
                                            {
                                                if (data_struct.count > data_struct.goods_list.Length)
                                                {
                                                    network_lock = true;
                                                    RequireNextPage();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (null != TSingletonX<UtilGlobalEvent>.Me)
                                            {
                                                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("请求家具分类列表没有数据,分类ID:{0}", work_id_param["cat_id"]));
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The size panel is closed and the static load events are unsubscribed, so a disabled panel no
    /// longer reacts to product loads.
    /// </summary>
    private void OnDisable()
    {
        close_size_select_panel();
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_PrepareData_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_PrepareData_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
    }

    /// <summary>
    /// Fetches page cur_page + 1 of the current category from the same endpoint the first page used
    /// and appends it to listItem and UIWarpContent. The callback clears network_lock before
    /// anything else, so both errors and successes allow the next request.
    /// </summary>
    void RequireNextPage()
    {
        Debug.Log("RequireNextPage");
        if (!MainLogic.Instance.IsGetSuppliersList)
        {
            var work_id_param = new Dictionary<string, string>();
            work_id_param.Add("cat_id", cur_cat_id.ToString());
            work_id_param.Add("supplier_id", MainLogic.Instance.vipId);
            work_id_param.Add("only_3d", "1");	//筛选3D的家具
            work_id_param.Add("no_sale", "1");	//不是促销活动的家具数据
            work_id_param.Add("page", (cur_page + 1).ToString());
            TSingleton<Network.Message>.Me.SendCommand(Oblavel.NetWorkMessageEvent.supplier_goods_list, Network.HttpSendType.Get, work_id_param, delegate (object data) {
                network_lock = false;
                if (data is Oblavel.TbAbsoluteData.ErrType)
                {
                    // Error code 6 is reported as an empty next page; every other code is reported
                    // as the request not being available.
                    if ((int)data == 6)
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RetJsonNextPageEmpty);
                    }
                    else
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RequestNotAvailable);
                    }
                }
                else
                {
                    cur_page++;
                    Network.MessageReceive.ret_goods_list_struct data_struct = (Network.MessageReceive.ret_goods_list_struct)data;
                    if (null != data_struct.goods_list)
                    {
                        // Rows are appended at the end, each at its new index; for example with 20
                        // rows and 10 new ones, indices 20 to 29 are inserted and each is
                        // announced to UIWarpContent with AddItem.
                        int start = listItem.Count;
                        for (int i = 0; i < data_struct.goods_list.Length; i++)
                        {
                            listItem.Insert(start + i, data_struct.goods_list[i]);
                            warpContent.AddItem(start + i);
                        }
                    }
                }
            });
        }
        else
        {
            // Same paging request against the goods_list endpoint.
            var work_id_param = new Dictionary<string, string>();
            work_id_param.Add("cat_id", cur_cat_id.ToString());
            work_id_param.Add("suppliers_id", string.Empty);//没有经销商ID但有设计师ID并且设计师也是经销商的情况
            work_id_param.Add("work_id", string.Empty);//没有加工商ID但有经销商ID并且经销商也是加工商的情况
            work_id_param.Add("only_3d", "1");//筛选3D的家具
            work_id_param.Add("no_sale", "1");//不是促销活动的家具数据
            work_id_param.Add("page", (cur_page + 1).ToString());
            TSingleton<Network.Message>.Me.SendCommand(Oblavel.NetWorkMessageEvent.goods_list, Network.HttpSendType.Get, work_id_param, delegate (object data) {
                network_lock = false;
                if (data is Oblavel.TbAbsoluteData.ErrType)
                {
                    if ((int)data == 6)
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RetJsonNextPageEmpty);
                    }
                    else
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RequestNotAvailable);
                    }
                }
                else
                {
                    cur_page++;
                    Network.MessageReceive.ret_goods_list_struct data_struct = (Network.MessageReceive.ret_goods_list_struct)data;
                    if (null != data_struct.goods_list)
                    {
                        int start = listItem.Count;
                        for (int i = 0; i < data_struct.goods_list.Length; i++)
                        {
                            listItem.Insert(start + i, data_struct.goods_list[i]);
                            warpContent.AddItem(start + i);
                        }
                    }
                }
            });
        }
       
    }

    /// <summary>
    /// UIWarpContent callback that binds a cell to the row at dataIndex: it sets the name, shows
    /// the cached thumbnail or queues its download, and points the button at ReplaceProduct for
    /// that index. Cells are reused, so every call must fully overwrite what the previous binding
    /// set.
    /// </summary>
    void onInitializeItem(GameObject go, int dataIndex)
    {
        Debug.Log("onInitializeItem");
        CoreUtility.findGameObjectComponent<UnityEngine.UI.Text>(go, "Text").text = listItem[dataIndex].goods_name;
        var image = CoreUtility.findGameObjectComponent<UnityEngine.UI.Image>(go, "Image");
        // Cleared first so a reused cell never shows the previous row's thumbnail while the new
        // one downloads.
        image.sprite = null;
        if (listSprit.ContainsKey(dataIndex))
        {
            image.sprite = listSprit[dataIndex];
        }
        else
        {
            // Download request carrying the cell and its data index; the handler below runs when
            // the download finishes.
            extern_coroutine_param coroute_param = new extern_coroutine_param();
            coroute_param.index = dataIndex;
            coroute_param.url = listItem[dataIndex].goods_thumb;
            coroute_param.obj = go;
            // A null cell means the cell was rebound before this download finished, so the result
            // is dropped. Otherwise a sprite is built from the whole texture and stored in the
            // sprites array (indices below 200 only) and in the cache, and cache entries exactly
            // 50 indices away are evicted.
            coroute_param.handler = (source_image, index_item, texture) =>
            {
                if (null == source_image)
                {
                    return;
                }
                var thumb_image = CoreUtility.findGameObjectComponent<UnityEngine.UI.Image>(source_image, "Image");
                thumb_image.sprite = null;
                thumb_image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                if (index_item < sprites.Length)
                {
                    sprites[index_item] = thumb_image.sprite;
                }
                listSprit[index_item] = thumb_image.sprite;
                int range = 50;
                if (listSprit.ContainsKey(index_item + range))
                {
                    listSprit.Remove(index_item + range);
                }
                // For example index 120 evicts 170 and 70; index 50 evicts nothing below it
                // because 50 − 50 is not greater than 0.
                if (index_item - range > 0 && listSprit.ContainsKey(index_item - range))
                {
                    listSprit.Remove(index_item - range);
                }
                // Each finished thumbnail is counted so Clean can free unused assets at regular
                // intervals.
                loadFinish++;
                Clean();
            };
            // Cancels downloads still pending for this reused cell before queuing the new one:
            // queued requests are removed, and in-flight ones lose their cell so their result is
            // ignored.
            RemoveCoroute(go);
            AppendCoroute(coroute_param);
        }
        Button btn = go.transform.GetComponent<Button>();
        // Old listeners are removed so a reused cell triggers only its current index.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate ()
        {
            ReplaceProduct(dataIndex);
        });
    }
    private int loadFinish = 0;
    /// <summary>
    /// Calls Resources.UnloadUnusedAssets on every 30th finished thumbnail (counts 30, 60, 90 …) to
    /// free textures whose sprites are no longer referenced.
    /// </summary>
    void Clean()
    {
        if((loadFinish % 30) == 0)
            Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Static; requests the size variants of goods id and fills the "same_group" panel with one
    /// button per variant. It is gated by can_load, and the gate is reopened at the end of the
    /// reply callback whatever the reply. The list is built only when the reply is non-empty and
    /// the singleton's object is still active.
    /// </summary>
    public static void show_size_select_panel(string id)
    {
        if (!can_load) return;
        can_load = false;
        if (null == size_view_object)
        {
            size_view_object = CoreUtility.findGameObject(Scene3D.Me.gameObject, "same_group");
        }
        if (null != size_view_object)
        {
            Dictionary<string, string> work_id_param = new Dictionary<string, string>();
            work_id_param.Add("goods_id", id);
            TSingleton<Network.Message>.Me.SendCommand(Oblavel.NetWorkMessageEvent.find_group_goods, Network.HttpSendType.Get, work_id_param, delegate (object data) {
                if (data is Oblavel.TbAbsoluteData.ErrType)
                {
                    Debug.LogErrorFormat("ErrType:{0}", data.ToString());
                    // Error code 6 is reported as an empty page, like in paging; every other code
                    // as the request not being available.
                    if ((int)data == 6)
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RetJsonNextPageEmpty);
                    }
                    else
                    {
                        UtilToolFunction.JsonRequireError(Oblavel.TbAbsoluteData.ErrType.RequestNotAvailable);
                    }
                }
                else
                {
                    var data_struct = (Network.MessageReceive.ret_find_group_goods_list_struct[])data;
                    if (null != data_struct && null != ReplaceUIScrollView.Instance && ReplaceUIScrollView.Instance.gameObject.activeSelf &&
                    data_struct != null && data_struct.Length != 0)
                    {
                        var rectTransform = size_view_object.GetComponent<RectTransform>();
                        if (null != rectTransform)
                        {
                            // Panel height is 70 units per row, capped at 10 rows: 3 variants give
                            // 210 units and 14 give 700, while the content below gets the full 14
                            // × 70 so it can scroll.
                            if (data_struct.Length > 10)
                            {
                                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 10 * 70);
                            }
                            else
                            {
                                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, data_struct.Length * 70);
                            }
                        }
                        var content = CoreUtility.findGameObject(size_view_object, "Viewport/Content");
                        var item = CoreUtility.findGameObject(size_view_object, "Viewport/Item");
                        if (null != content && null != item)
                        {
                            CoreUtility.DestroyAllChildrenImmediate(content);
                            for (int i = 0; i < data_struct.Length; i++)
                            {
                                // Each button is a clone of the hidden template item and is named
                                // with its goods id, which ReplaceSizeBtnClick reads back as the
                                // id to load.
                                var new_go = UnityEngine.GameObject.Instantiate(item) as GameObject;
                                new_go.transform.SetParent(content.transform);
                                new_go.transform.localScale = Vector3.one;
                                new_go.SetActive(true);
                                new_go.name = data_struct[i].goods_id;
                                Transform textTransform = new_go.transform.Find("Text");
                                textTransform.GetComponent<Text>().text = data_struct[i].goods_size;
                            }
                            RectTransform contentRect = content.GetComponent<RectTransform>();
                            if (null != contentRect)
                            {
                                // Content is moved back to the top before the panel is shown.
                                contentRect.anchoredPosition3D = new Vector3(0, 0);
                                contentRect.sizeDelta = new Vector2(0, data_struct.Length * 70);
                            }
                            size_view_object.SetActive(true);
                            UIGrid uIGrid = content.GetComponent<UIGrid>();
                            if(null != uIGrid)
                            {
                                uIGrid.enabled = true;
                            }
                        }
                    }
                }
                can_load = true;
            });
        }
    }

    /// <summary>
    /// Hides the size panel if it is showing. It is looked up lazily only when Scene3D exists, so
    /// calling this before the scene is ready does nothing.
    /// </summary>
    public static void close_size_select_panel()
    {
        if (null == size_view_object && null != Scene3D.Me)
        {
            size_view_object = CoreUtility.findGameObject(Scene3D.Me.gameObject, "same_group");
        }
        if (null != size_view_object && null != size_view_object)
        {
            if (size_view_object.activeSelf)
            {
                size_view_object.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True while no scheduler loop is running. AppendCoroute starts a loop when it is true, and
    /// StartListCoroute sets it false while running and true again when it exits.
    /// </summary>
    private bool stop_coroutine = true;
    /// <summary>
    /// One thumbnail request: the image url, the row's data index, the cell that shows it (set to
    /// null to drop the result), and the handler called with the texture.
    /// </summary>
    public class extern_coroutine_param {
        public string url;
        public int index;
        public GameObject obj;
        public RetRawImageMessageHandler handler;
    }

    /// <summary>
    /// Scheduler entry wrapping a request together with its running state.
    /// </summary>
    public class CoroutineParam
    {
        public enum Coroutine_States
        {
            unstart,
            running,
            end,
        }
        public Coroutine_States coroutine_states;
        public extern_coroutine_param extern_param;
    }

    /// <summary>
    /// Number of downloads in flight; StartListCoroute keeps it at most 4, and each ItemCoroute
    /// decrements it when it finishes.
    /// </summary>
    private int coroutine_count = 0;
    /// <summary>
    /// Scheduler queues. unusedlist is the batch being walked, appendlist collects new requests for
    /// the next pass, removelist marks entries of the current batch to skip, and runninglist holds
    /// downloads in flight.
    /// </summary>
    private List<CoroutineParam> unusedlist = new List<CoroutineParam>();
    private List<CoroutineParam> appendlist = new List<CoroutineParam>();
    private List<CoroutineParam> removelist = new List<CoroutineParam>();
    private List<CoroutineParam> runninglist = new List<CoroutineParam>();
    /// <summary>
    /// Replaces the pending queues with the given requests and starts the scheduler loop by name.
    /// </summary>
    public void StartListCorouteEx(List<extern_coroutine_param> coroute_list) {
        unusedlist.Clear();
        appendlist.Clear();
        removelist.Clear();
        for (int i = 0; i < coroute_list.Count; i++) {
            CoroutineParam coroute_operation = new CoroutineParam();
            coroute_operation.extern_param = coroute_list[i];
            coroute_operation.coroutine_states = CoroutineParam.Coroutine_States.unstart;
            unusedlist.Add(coroute_operation);
        }
        running_coroutine = StartCoroutine("StartListCoroute");
    }
    private Dictionary<GameObject, Coroutine> coroutine_handler = new Dictionary<GameObject, Coroutine>();
    private Coroutine running_coroutine = null;
    /// <summary>
    /// Fixed 200-slot sprite store indexed by data index; the download handler fills only indices
    /// below 200.
    /// </summary>
    private UnityEngine.Sprite[] sprites = new UnityEngine.Sprite[200];
    /// <summary>
    /// Queues a request for the scheduler's next pass and starts a loop if none is running.
    /// </summary>
    private void AppendCoroute(extern_coroutine_param param)
    {
        CoroutineParam coroute_operation = new CoroutineParam();
        coroute_operation.extern_param = param;
        coroute_operation.coroutine_states = CoroutineParam.Coroutine_States.unstart;
        appendlist.Add(coroute_operation);
        if (stop_coroutine) {
            StartCoroutine(StartListCoroute());
        }
    }

    /// <summary>
    /// Marks queued requests for a data index as cancelled by adding them to removelist, so the
    /// scheduler skips them.
    /// </summary>
    private void RemoveCoroute(int item) {
        Debug.LogErrorFormat("removeCoroute:{0}", item);
        foreach (CoroutineParam param in unusedlist) {
            if (param.extern_param.index == item)
            {
                Debug.LogErrorFormat("unusedlist remove");
                removelist.Add(param);
            }
        }
        foreach (CoroutineParam param in appendlist) {
            if (param.extern_param.index == item)
            {
                Debug.LogErrorFormat("appendlist remove");
                removelist.Add(param);
            }
        }
    }

    /// <summary>
    /// Cancels work for a cell. In-flight requests keep running but lose their cell, so their
    /// handler returns early and failed downloads are not retried. Entries of the current batch are
    /// only marked in removelist, because the scheduler may be partway through a foreach over
    /// unusedlist and changing that list would break its enumeration. appendlist entries are
    /// removed through a copy, since removing while enumerating the same list throws.
    /// </summary>
    private void RemoveCoroute(GameObject item) {
        foreach (CoroutineParam param in runninglist) {
            if (param.extern_param.obj == item) {
                param.extern_param.obj = null;
            }
        }
        foreach (CoroutineParam param in unusedlist) {
            if (param.extern_param.obj == item) {
                removelist.Add(param);
            }
        }
        List<CoroutineParam> list = new List<CoroutineParam>();
        list.AddRange(appendlist);
        foreach (CoroutineParam param in list) {
            if (param.extern_param.obj == item)
            {
                appendlist.Remove(param);
            }
        }
    }

    /// <summary>
    /// Scheduler loop. It walks the current batch, skips cancelled entries, waits while four
    /// downloads run, and starts one download per frame. After each pass it moves appendlist into
    /// the batch and repeats. When nothing is queued it keeps waiting a frame at a time while
    /// downloads are still running, so requests appended meanwhile are picked up. It exits once
    /// everything is empty and idle, resetting its state so AppendCoroute can start a new loop.
    /// </summary>
    IEnumerator StartListCoroute() {
        runninglist.Clear();
        coroutine_count = 0;
        stop_coroutine = false;
        while (true)
        {
            foreach (var item in unusedlist)
            {
                if (removelist.Contains(item))
                    continue;
                while (coroutine_count >= 4)
                {
                    yield return new WaitForEndOfFrame();
                }
                coroutine_count++;
                runninglist.Add(item);
                item.coroutine_states = CoroutineParam.Coroutine_States.running;
                StartCoroutine(ItemCoroute(item));
                yield return new WaitForEndOfFrame();
                if (stop_coroutine)
                {
                    stop_coroutine = true;
                    yield break;
                }
            }
            // The batch has been fully walked, so it and its cancellation marks are discarded
            // together.
            removelist.Clear();
            unusedlist.Clear();
            if (appendlist.Count != 0)
            {
                unusedlist.AddRange(appendlist);
                appendlist.Clear();
                continue;
            }
            // Downloads still running keep the loop alive, so requests appended meanwhile are
            // picked up instead of starting a second loop.
            if (coroutine_count > 0)
            {
                yield return new WaitForEndOfFrame();
                continue;
            }
            break;
        }
        appendlist.Clear();
        runninglist.Clear();
        coroutine_count = 0;
        stop_coroutine = true;
    }

    /// <summary>
    /// Downloads one thumbnail with WWW and hands the texture to the request's handler. A failed
    /// download is retried up to 3 more times (4 attempts in all), and only while the request still
    /// has a cell. After success or the last failure it releases its slot in the scheduler.
    /// </summary>
    IEnumerator ItemCoroute(CoroutineParam coroute_param) {
        string source_url = coroute_param.extern_param.url;
        RetRawImageMessageHandler handler = coroute_param.extern_param.handler;
        int error_count = 3;
        bool again = true;
        while (again)
        {
            again = false;
            using (WWW hPost = new WWW(source_url))
            {
                yield return hPost;
                if (System.String.IsNullOrEmpty(hPost.error))
                {
                    if (null != handler)
                    {
                        handler(coroute_param.extern_param.obj, coroute_param.extern_param.index, hPost.texture);
                    }
                }
                else
                {
                    if (null != coroute_param.extern_param.obj)
                    {
                        // error_count counts down 3, 2, 1, 0, so after the fourth failure again
                        // stays false and the request ends without calling the handler.
                        if (error_count > 0)
                        {
                            error_count--;
                            again = true;
                        }
                    }
                }
                hPost.Dispose();
            }
        }
        // Frees the slot that StartListCoroute waits on and removes the entry from the in-flight
        // list.
        coroute_param.coroutine_states = CoroutineParam.Coroutine_States.end;
        coroutine_count--;
        runninglist.Remove(coroute_param);
    }

    private static Network.RetUnserializeMessageHandler sy = null;

    //两个类型
    public enum animator_down_or_up {
        /// <summary>
        /// Used for products not tagged "OnCeiling": the replacement spawns below and the old model
        /// sinks.
        /// </summary>
        animator_down,
        /// <summary>
        /// Used for "OnCeiling" products: the replacement spawns above and the old model rises.
        /// </summary>
        animator_up,
    }
}
