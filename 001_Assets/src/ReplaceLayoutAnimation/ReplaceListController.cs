/*
 * Lets the user swap the product attached to Util.SpecialEntity for another product of the same
 * layout category, using gaze in a VR panel. Goods are fetched page by page from the goods_list
 * service into listItem and shown in a CustomCircleList. Thumbnails for its items are downloaded
 * through a queue that runs at most four WWW coroutines at once. Gaze events on the Next, Prefix
 * and Current children scroll the list or confirm a choice; confirming asks TbAssetsManager to
 * spawn the chosen product offset from the old one, and the load-completed event then starts a
 * timer-driven two-phase animation that slides the old object out, hands its BaseTag links to the
 * new one and slides the new one in. can_load serializes replacements, network_lock serializes
 * page requests, and InitRequireNetwork or OnDisable resets the shared list and queue state before
 * a new category is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Network;
using static Oblavel.TbAbsoluteData;
using Oblavel;
using Oblavel.AssetBundleManager;
using com.welvilin;

public class ReplaceListController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code can reach the active panel; the last instance to wake replaces
    /// any earlier one.
    /// </summary>
    public static ReplaceListController Me = null;
    private const int max_rep_count = 600;

    /// <summary>
    /// Category id sent as cat_id; 0 means no list is loaded, and OnEnable compares it with the
    /// layout type of the object being replaced to decide whether to fetch again.
    /// </summary>
    int cur_cat_id = 0;
    /// <summary>
    /// Number of pages received so far; the first request counts as page 1, so RequireNextPage asks
    /// for cur_page + 1.
    /// </summary>
    int cur_page = 0;
    /// <summary>
    /// All goods received for the current category in page order; its indexes are the data indexes
    /// the circle list passes to onInitializeCircleItem and the index ReplaceProduct uses to pick
    /// goods_id.
    /// </summary>
    List<Network.MessageReceive.ret_goods_list_struct.goods_list_struct> listItem = new List<Network.MessageReceive.ret_goods_list_struct.goods_list_struct>();
    /// <summary>
    /// Thumbnail cache keyed by data index; it is created in InitRequireNetwork, so it stays null
    /// until the first category is loaded.
    /// </summary>
    Dictionary<int, Texture> listTexture;
    /// <summary>
    /// Last page known to exist; -1 means unknown. It is set when a next-page request returns an
    /// error, after which RequireNextPage stops asking.
    /// </summary>
    int max_page = -1;
    /// <summary>
    /// Found under this object when the first page with data arrives; OnSelectOK reports a null
    /// value as a NetworkError event.
    /// </summary>
    CustomCircleList circle_list_content;

    /// <summary>
    /// True while a next-page request is in flight, so repeated requests from the list do not send
    /// the same page twice.
    /// </summary>
    bool network_lock = false;

    /// <summary>
    /// Product spawned by ReplaceProduct and awaited in the load-completed callback; any other
    /// product that finishes loading there is discarded.
    /// </summary>
    TbProduct_Rep_Obj new_add_rep_object = null;
    /// <summary>
    /// Product currently shown on Util.SpecialEntity, which the next replacement acts on; after a
    /// successful swap it becomes the newly added product, so the user can replace again.
    /// </summary>
    TbProduct_Rep_Obj need_replaced_rep_object = null;

    /// <summary>
    /// Vertical gap at which the new product is spawned: 3 units above the old one for ceiling
    /// items and 3 below for all others.
    /// </summary>
    Vector3 need_replaced_offset_height = new Vector3(0, 3.0f, 0);
    public enum animator_down_or_up
    {
        animator_down,
        animator_up,
    }
    /// <summary>
    /// Chosen in ReplaceProduct from the OnCeiling tag: ceiling objects move up and every other
    /// object moves down.
    /// </summary>
    animator_down_or_up down_or_up = animator_down_or_up.animator_down;

    /// <summary>
    /// Cleared by ReplaceProduct and set again when a load fails or the swap animation ends, so
    /// only one replacement runs at a time.
    /// </summary>
    bool can_load = true;
    // temp replace or remove obj animator states
    // remove - remove obj animator states
    // add - add obj animator states
    bool temp_add_or_remove_obj_animator_states;
    /// <summary>
    /// Animation progress, eased toward 1 by Mathf.Lerp on each timer tick and reset to 0 when the
    /// first phase hands over to the second.
    /// </summary>
    float rep_percent = 0;
    /// <summary>
    /// Mesh size of the new product with x and z zeroed, so it acts as a pure vertical offset; for
    /// example, a mesh 0.8 tall gives (0, 0.8, 0).
    /// </summary>
    Vector3 new_add_rep_object_height = Vector3.zero;
    /// <summary>
    /// The same vertical-only size for the object being replaced, measured in ReplaceProduct before
    /// the new one is spawned.
    /// </summary>
    Vector3 need_replaced_rep_object_height = Vector3.zero;
    /// <summary>
    /// Current displacement from origin_product_position, recomputed from rep_percent on each tick.
    /// </summary>
    Vector3 fix_update_offset_height = Vector3.zero;
    /// <summary>
    /// World position of the replaced object when the swap started; both objects move relative to
    /// it, and the new one ends exactly on it.
    /// </summary>
    Vector3 origin_product_position = Vector3.zero;

    /// <summary>
    /// Orientation reference for LookCameraUpdate; that method does nothing while this is
    /// unassigned.
    /// </summary>
    public Transform sourceObject;
    /// <summary>
    /// Set to 1.9 in Start; LookCameraUpdate only checks that it is non-zero.
    /// </summary>
    float distance;
    float offsetHorizotalAngle;

    /// <summary>
    /// Gaze targets found by name under this object in Awake; the ray-cast handlers compare the hit
    /// object against them by reference.
    /// </summary>
    GameObject Next;
    GameObject Current;
    GameObject Prefix;

    public Image progress;
    public Image instance_progress;

    /// <summary>
    /// Records which arrow the gaze rests on; HandleNextCallback reads it to pick the scroll
    /// direction, and it is cleared when the gaze leaves.
    /// </summary>
    GameObject LookingGameObject;

    /// <summary>
    /// Keyboard shortcuts for testing outside VR: 0 loads category 15, 8 logs the selected item,
    /// and keypad 0 and 1 scroll; the last three expect the list to exist already.
    /// </summary>
    void SimulateKey()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            InitRequireNetwork();
            // Set after InitRequireNetwork because that method resets cur_cat_id to 0.
            cur_cat_id = 15;
            StartRequireNetwork();
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            CustomCircleItem select_item = circle_list_content.GetSelectedCustomCircleItem();
            if (null != select_item)
            {
                CustomCircleItem temp_item = select_item.GetComponent<CustomCircleItem>();
                Debug.LogErrorFormat("select index,{0}", temp_item.name);
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            Debug.LogErrorFormat("MoveForward");
            circle_list_content.MoveForward();
        }

        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            Debug.LogErrorFormat("MoveBackward");
            circle_list_content.MoveBackward();
        }
    }

    /// <summary>
    /// handle vr ui transform
    /// </summary>
    /// <param name="subObject"></param>
    /// <param name="mainObject"></param>
    /// <param name="entityObject"></param>
    public void HandleVrUITransform(GameObject subObject, GameObject mainObject, GameObject entityObject)
    {
        // Passes placement to FollowCemeraCenterCross with the TopLeft offset option.
        FollowCemeraCenterCross.Me.ShowVisualEntity(subObject, mainObject, entityObject, UtilToolFunction.OffsetEntity.TopLeft);
    }

    private void Awake()
    {
        // Looked up once here so the gaze handlers can compare the hit object by reference.
        Next = CoreUtility.findGameObject(this.gameObject, "Next");
        Current = CoreUtility.findGameObject(this.gameObject, "Current");
        Prefix = CoreUtility.findGameObject(this.gameObject, "Prefix");

        Me = this;
    }

    void Start()
    {
        // Start values; distance serves only as a non-zero switch in LookCameraUpdate.
        distance = 1.9f;
        offsetHorizotalAngle = 0.0f;
    }

    /// <summary>
    /// 照相机射线离开的事件
    /// </summary>
    /// <param name="rayInfo"></param>
    void FollowCemeraCenterCross_On_RayCastEnd(RayCastInfo rayInfo)
    {
        // Leaving either arrow stops the pending scroll callback; leaving Current does nothing
        // here, so its 20-second timeout still runs.
        if (rayInfo.currentRayCastObject == Next)
        {
            LookingGameObject = null;
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                // HandleNextCallback serves both arrows, so the same removal is used for Prefix
                // below.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(HandleNextCallback);
            }
        }
        else if (rayInfo.currentRayCastObject == Prefix)
        {
            LookingGameObject = null;
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(HandleNextCallback);
            }
        }
    }

    /// <summary>
    /// 照相机进入成功的事件
    /// </summary>
    /// <param name="rayInfo"></param>
    void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo)
    {
        // One step is taken as soon as the gaze animation completes, and HandleNextCallback is
        // scheduled 2 seconds later to scroll again in the direction stored in LookingGameObject.
        if (rayInfo.currentRayCastObject == Next)
        {
            LookingGameObject = Next;
            if (null != circle_list_content)
            {
                circle_list_content.MoveForward();
            }
            if (null != FollowCemeraCenterCross.Me)
            {
                FollowCemeraCenterCross.Me.CurrentParaInt = 0;
            }
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                // Removing first keeps a single pending callback when the gaze re-enters before
                // the previous one has fired.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(HandleNextCallback);
                TSingletonX<UtilGlobalTimer>.Me.AddTimer(2.0f, HandleNextCallback);
            }
        }
        else if (rayInfo.currentRayCastObject == Prefix)
        {
            LookingGameObject = Prefix;
            if (null != circle_list_content)
            {
                circle_list_content.MoveBackward();
            }
            if (null != FollowCemeraCenterCross.Me)
            {
                FollowCemeraCenterCross.Me.CurrentParaInt = 0;
            }
            if (TSingletonX<UtilGlobalTimer>.Me != null)
            {
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(HandleNextCallback);
                TSingletonX<UtilGlobalTimer>.Me.AddTimer(2.0f, HandleNextCallback);
            }
        }
        else if (rayInfo.currentRayCastObject == Current)
        {
            // Confirming starts the replacement, then sets CurrentParaInt to -1 and forbitRay on
            // the cross until TimeOutParam restores them after 20 seconds.
            OnSelectOK();
            if (null != FollowCemeraCenterCross.Me)
            {
                if (TSingletonX<UtilGlobalTimer>.Me != null)
                {
                    // Removing before AddOnceTimer means repeated confirmations restart the
                    // 20-second window instead of stacking timeouts.
                    TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(TimeOutParam);
                    TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(20.0f, TimeOutParam);
                }
                FollowCemeraCenterCross.Me.CurrentParaInt = -1;
                FollowCemeraCenterCross.Me.forbitRay = true;
            }
            if (null != FollowCemeraCenterCross.Me)
            {
                // Shows the waiting indicator both on the cross and on its instanceObject, with
                // progress reset to 0; the Image references are cached after the first lookup.
                GameObject waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.gameObject, "waiting");
                if (null != waiting)
                {
                    waiting.SetActive(true);
                    if (null == progress)
                    {
                        progress = CoreUtility.findGameObjectComponent<Image>(waiting, "progress");
                    }
                    if (null != progress)
                    {
                        progress.fillAmount = 0;
                    }
                }
                GameObject instance_waiting = CoreUtility.findGameObject(FollowCemeraCenterCross.Me.instanceObject, "waiting");
                if (null != instance_waiting)
                {
                    instance_waiting.SetActive(true);
                    if (null == instance_progress)
                    {
                        instance_progress = CoreUtility.findGameObjectComponent<Image>(instance_waiting, "progress");
                    }
                    if (null != instance_progress)
                    {
                        instance_progress.fillAmount = 0;
                    }
                }
            }
        }
    }


    /// <summary>
    /// TimeOut 
    /// </summary>
    public void TimeOutParam()
    {
        // Restores the gaze cross after a confirmation by clearing both params and allowing ray
        // casts again.
        if (TSingletonX<UtilGlobalTimer>.Me != null)
        {
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(TimeOutParam);
        }
        FollowCemeraCenterCross.Me.CurrentParaInt = 0;
        FollowCemeraCenterCross.Me.CurrentAnimationParam = 0;
        FollowCemeraCenterCross.Me.forbitRay = false;
    }

    void HandleNextCallback()
    {
        // Scrolls one more step toward whichever arrow is still being looked at; does nothing once
        // the gaze has left.
        if (LookingGameObject == Next)
        {
            circle_list_content.MoveForward();
        }
        else if (LookingGameObject == Prefix)
        {
            circle_list_content.MoveBackward();
        }
    }

    /// <summary>
    /// 注册照相机的FollowCemeraCenterCross事件
    /// </summary>
    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a hidden panel does not react to gaze or
        // load events.
        FollowCemeraCenterCross.On_RayCastCompleteAnimator += FollowCemeraCenterCross_On_RayCastCompleteAnimator;
        FollowCemeraCenterCross.On_RayCastEnd += FollowCemeraCenterCross_On_RayCastEnd;

        // Lets the panel learn when the product requested by ReplaceProduct finishes loading.
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;

        HandleVrUITransform(Util.SpecialSubObj, Util.SpecialEntity, gameObject);

        // Allows a new replacement each time the panel is shown, whatever state the last one ended
        // in.
        can_load = true;

        if (null != Util.SpecialEntity)
        {
            // The object to replace is whatever product TbAssetsManager holds for
            // Util.SpecialEntity; when it is null, ReplaceProduct spawns nothing.
            TbProduct_Rep_Obj rep = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToTry_GetProductsRepObj(Util.SpecialEntity);
            need_replaced_rep_object = rep;
            if (rep != null)
            {
                // Keeps the loaded list when the category has not changed; because OnDisable
                // resets cur_cat_id to 0, after a disable this matches only a layout type of 0,
                // while a type such as 7 resets the list and requests category 7.
                if (cur_cat_id == rep.P_LayoutType)
                {
                    return;
                }
                else if (rep.P_LayoutType != 0)
                {
                    InitRequireNetwork();
                    cur_cat_id = rep.P_LayoutType;
                    StartRequireNetwork();
                }
            }
        }
    }

    void OnDisable()
    {
        FollowCemeraCenterCross.On_RayCastCompleteAnimator -= FollowCemeraCenterCross_On_RayCastCompleteAnimator;
        FollowCemeraCenterCross.On_RayCastEnd -= FollowCemeraCenterCross_On_RayCastEnd;

        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
        // Resets the same state as InitRequireNetwork, so the next OnEnable starts from an empty
        // list with cur_cat_id 0.
        if (listTexture != null)
        {
            listTexture.Clear();
        }

        listItem.Clear();

        removelist.Clear();
        unusedlist.Clear();
        appendlist.Clear();

        coroutine_count = 0;
        runninglist.Clear();
        // A running scheduler checks this flag after each yield and quits; the flag also lets the
        // next AppendCoroute start a fresh scheduler.
        stop_coroutine = true;
        network_lock = false;
        cur_page = 0;
        max_page = -1;
        cur_cat_id = 0;


        // Destroys the spawned list items at once rather than at frame end, so a later InitList
        // starts with no leftover children.
        GameObject towercirclelist = CoreUtility.findGameObject(this.gameObject, "TowerCircleList");
        if (null != towercirclelist)
        {
            CustomCircleItem[] circle_item = towercirclelist.GetComponentsInChildren<CustomCircleItem>();
            foreach (var item in circle_item)
            {
                if (null == item)
                {
                    continue;
                }
                GameObject.DestroyImmediate(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Turns the panel so its forward and up match sourceObject's, making it face the same way as
    /// the reference rather than toward it.
    /// </summary>
    void LookCameraUpdate()
    {
        if (null != sourceObject && 0 != distance)
        {
            transform.LookAt(transform.position + sourceObject.forward, sourceObject.up);
        }
    }

    /// <summary>
    /// Init circleitem callback
    /// </summary>
    /// <param name="go"></param>
    /// <param name="dataIndex"></param>
    void onInitializeCircleItem(GameObject go, int dataIndex)
    {
        // Called by the circle list when an item GameObject is bound to a data index; indexes at
        // or beyond listItem.Count are ignored.
        if (listItem.Count > dataIndex)
        {
            // A cached thumbnail is applied at once; otherwise a download is queued for this
            // GameObject.
            if (listTexture.ContainsKey(dataIndex))
            {
                Renderer rd = go.GetComponent<Renderer>();
                rd.material.SetTexture("_DetailAlbedoMap", listTexture[dataIndex]);
            }
            else
            {
                extern_coroutine_param param = new extern_coroutine_param();
                param.index = dataIndex;
                param.url = listItem[dataIndex].goods_thumb;
                param.obj = go;
                // The handler writes to the captured go; source_image is null when the item was
                // recycled during the download, because RemoveCoroute(GameObject) clears obj on
                // running entries, and the late texture is then dropped without being cached.
                param.handler = (GameObject source_image, int index_item, Texture2D texture) =>
                {
                    if (null == source_image)
                    {
                        return;
                    }
                    Renderer rd = go.GetComponent<Renderer>();
                    rd.material.SetTexture("_DetailAlbedoMap", texture);
                    listTexture[index_item] = texture;
                    // Keeps the cache to a window around the latest index by evicting the entries
                    // exactly 50 away on either side; for example, loading 60 drops 110 and 10,
                    // while loading 50 drops only 100, since 0 is not above 0.
                    int clear_threshold = 50;
                    if (listTexture.ContainsKey(index_item + clear_threshold))
                    {
                        listTexture.Remove(index_item + clear_threshold);
                    }
                    if (index_item - clear_threshold > 0)
                    {
                        if (listTexture.ContainsKey(index_item - clear_threshold))
                        {
                            listTexture.Remove(index_item - clear_threshold);
                        }
                    }
                };
                // Cancels any earlier download bound to this recycled GameObject before queuing
                // the new one, so an older thumbnail cannot overwrite it.
                RemoveCoroute(go);
                AppendCoroute(param);
            }
        }
    }

    /// <summary>
    /// require next page callback
    /// </summary>
    /// <param name="curIndex"></param>
    /// <param name="dataCount"></param>
    void onRequireNextPageData(int curIndex, int dataCount)
    {
        // Forwards the list's request for more data to RequireNextPage, which decides whether
        // another page exists.
        RequireNextPage();
    }

    void RequireNextPage()
    {
        // Allows one request at a time; the callback clears the lock whether the request succeeded
        // or failed.
        if (network_lock)
        {
            return;
        }
        int needtoRequestPage = cur_page + 1;
        // Once max_page is known, stops here; for example, if the request for page 4 failed,
        // max_page is 3 and any later request for page 4 returns.
        if (max_page > 0 && needtoRequestPage > max_page)
        {
            return;
        }
        network_lock = true;
        Dictionary<string, string> work_id_param = new Dictionary<string, string>();
        work_id_param.Add("cat_id", cur_cat_id.ToString());
        work_id_param.Add("supplier_id", MainLogic.Instance.vipId);
        work_id_param.Add("only_3d", "1");
        work_id_param.Add("no_sale", "1");
        work_id_param.Add("page", needtoRequestPage.ToString());
        TSingleton<Network.Message>.Me.SendCommand(NetWorkMessageEvent.goods_list
                                               , Network.HttpSendType.Get, work_id_param,
                                               delegate (object data)
                                               {
                                                   network_lock = false;
                                                   if (data is ErrType)
                                                   {
                                                       // An error is taken as the end of the data, so the
                                                       // last good page becomes max_page.
                                                       max_page = cur_page;
                                                   }
                                                   else
                                                   {
                                                       // A page of 20 added to 40 items gives a DataCount
                                                       // of 60, which lets the circle list show the new
                                                       // items.
                                                       cur_page++;
                                                       Network.MessageReceive.ret_goods_list_struct ret_data = (Network.MessageReceive.ret_goods_list_struct)data;

                                                       if (ret_data.goods_list != null)
                                                       {
                                                           int startIndex = listItem.Count;
                                                           for (int i = 0; i < ret_data.goods_list.Length; i++)
                                                           {
                                                               // Inserting at startIndex + i is equivalent to
                                                               // appending, so page order is kept.
                                                               listItem.Insert(startIndex + i, ret_data.goods_list[i]);
                                                           }
                                                           circle_list_content.DataCount = listItem.Count;
                                                       }
                                                   }
                                               });
    }

    /// <summary>
    /// Clears the previous category's items, thumbnails, queued downloads and paging state; callers
    /// set cur_cat_id afterwards, since this resets it to 0.
    /// </summary>
    void InitRequireNetwork()
    {
        if (listTexture != null)
        {
            listTexture.Clear();
        }
        else
        {
            listTexture = new Dictionary<int, Texture>();
        }
        listItem.Clear();

        removelist.Clear();
        unusedlist.Clear();
        appendlist.Clear();

        coroutine_count = 0;
        runninglist.Clear();
        // Makes a running scheduler stop after its next yield and lets the next AppendCoroute
        // start a new one.
        stop_coroutine = true;

        network_lock = false;
        cur_page = 0;
        max_page = -1;
        cur_cat_id = 0;
    }

    /// <summary>
    /// Requests the first page without a page parameter; on success the list is bound to the
    /// callbacks and initialized, and later pages come through RequireNextPage.
    /// </summary>
    void StartRequireNetwork()
    {
        Dictionary<string, string> work_id_param = new Dictionary<string, string>();
        work_id_param.Add("cat_id", cur_cat_id.ToString());
        work_id_param.Add("supplier_id", MainLogic.Instance.vipId);
        work_id_param.Add("only_3d", "1");
        work_id_param.Add("no_sale", "1");
        TSingleton<Network.Message>.Me.SendCommand(NetWorkMessageEvent.goods_list
                                               , Network.HttpSendType.Get, work_id_param,
                                               delegate (object data)
                                               {
                                                   network_lock = false;
                                                   if (data is ErrType)
                                                   {
                                                       Debug.LogErrorFormat("ErrType:{0}", data.ToString());
                                                   }
                                                   else
                                                   {
                                                       // cur_page becomes 1, so the first RequireNextPage
                                                       // asks for page 2.
                                                       cur_page++;

                                                       Network.MessageReceive.ret_goods_list_struct ret_data = (Network.MessageReceive.ret_goods_list_struct)data;
                                                       if (ret_data.goods_list != null)
                                                       {
                                                           listItem.AddRange(ret_data.goods_list);

                                                           // The list component is looked up only here, so
                                                           // circle_list_content stays null until a first page
                                                           // with data arrives.
                                                           circle_list_content = gameObject.transform.GetComponentInChildren<CustomCircleList>();
                                                           circle_list_content.onInitializeItem = onInitializeCircleItem;
                                                           circle_list_content.onRequireNextPageData = onRequireNextPageData;
                                                           // The list is sized to the first page; later pages
                                                           // raise DataCount instead of calling InitList again.
                                                           circle_list_content.InitList(ret_data.goods_list.Length, 4);
                                                       }
                                                       else
                                                       {
                                                           Debug.LogErrorFormat("goods_list no data cat_id:{0}", work_id_param["cat_id"]);
                                                       }
                                                   }
                                               });
    }

    /// <summary>
    /// Replaces the product with the item currently selected in the list; each outcome, including
    /// success, is reported through a NetworkError event whose message names the case.
    /// </summary>
    public void OnSelectOK()
    {
        if (null == circle_list_content)
        {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.NetworkError, "OnSelectOK");
            return;
        }

        CustomCircleItem select_item = circle_list_content.GetSelectedCustomCircleItem();
        if (null != select_item)
        {
            CustomCircleItem temp_item = select_item.GetComponent<CustomCircleItem>();
            // The item's Index is a position in listItem, which ReplaceProduct uses to pick the
            // goods_id.
            ReplaceProduct(temp_item.Index);
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.NetworkError, string.Format("OnSelectOK:{0}", temp_item.Index));
        }
        else
        {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.NetworkError, "OnSelectOK==");
        }
    }

    /// <summary>
    /// Scroll entry points for other UI; they need the list to have been created by a first page.
    /// </summary>
    public void MoveForward()
    {
        circle_list_content.MoveForward();
    }
    public void MoveBackward()
    {
        circle_list_content.MoveBackward();
    }

    /// <summary>
    /// Keeps only the product from the latest ReplaceProduct and removes any other, re-arming
    /// replacement. A loaded product with a main object starts the first animation phase, and one
    /// without a main object only re-arms replacement. A failed load clears new_add_rep_object,
    /// reports RepObjFail and removes the product.
    /// </summary>
    void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        if (null != LoadingPanel.Me)
        {
            LoadingPanel.Me.CloseLoadingImgs();
        }

        // Any other product that finishes loading here is reported as a duplicate and removed.
        if (whichProductObj != new_add_rep_object)
        {
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.RepObjFail, string.Format("重复加载模型ID:{0}", whichProductObj.P_ID));
            SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToRemove_Product(whichProductObj);
            can_load = true;
            return;
        }

        if (whichProductObj.Pb_IsMainGameObjectLoaded)
        {
            if (null != whichProductObj.P_MainAssetObject)
            {
                // Only the vertical extent is kept, so later offsets move purely along y.
                new_add_rep_object_height = UtilToolFunction.MeshSize(whichProductObj.P_MainAssetObject);
                new_add_rep_object_height.x = 0;
                new_add_rep_object_height.z = 0;

                // Stops any animation still running before restarting it for this swap.
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
                UtilToolFunction.CloseExtent(true);
                // need_replaced_rep_object is set here because ReplaceProduct spawns only when it
                // exists; its IOClod component is destroyed before the object is animated away.
                IOClod from_planningCloth = need_replaced_rep_object.P_MainAssetObject.GetComponent<IOClod>();
                if (null != from_planningCloth)
                {
                    GameObject.DestroyImmediate(from_planningCloth);
                }
                // true selects the first phase of Remove_Replace_Animator, which moves the old
                // object out.
                temp_add_or_remove_obj_animator_states = true;
                rep_percent = 0;

                if (TSingletonX<UtilGlobalTimer>.Me != null)
                {
                    // The animation advances in this timer callback every 0.02 seconds and ends by
                    // removing the timer.
                    TSingletonX<UtilGlobalTimer>.Me.AddTimer(0.02f, Remove_Replace_Animator);
                }
            }
            else
            {
                can_load = true;
            }
        }
        else
        {
            can_load = true;
            if (new_add_rep_object == whichProductObj)
            {
                new_add_rep_object = null;
            }
            TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.RepObjFail, string.Format("加载出来的模型是空的ID:{0}", whichProductObj.P_ID));
            SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToRemove_Product(whichProductObj);
        }
    }

    /// <summary>
    /// Runs the two-phase swap from the timer. Phase one moves the old object away from
    /// origin_product_position, and phase two moves the new object from its start offset onto that
    /// position. Each tick eases rep_percent toward 1, faster in the Windows editor.
    /// </summary>
    void Remove_Replace_Animator()
    {
        if (temp_add_or_remove_obj_animator_states)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Lerp(p, 1, k) adds (1 - p) * k per tick; for example, with Time.deltaTime at
                // 0.02 outside the editor k is 0.03, giving 0.03 and then about 0.059, so progress
                // slows as it nears 1.
                rep_percent = Mathf.Lerp(rep_percent, 1.0f, 5 * Time.deltaTime);
            }
            else
            {
                rep_percent = Mathf.Lerp(rep_percent, 1.0f, 1.5f * Time.deltaTime);
            }
            // The old object travels toward 3 times its own height, and at the 0.75 cut-off it has
            // moved 2.25 heights.
            fix_update_offset_height = 3.0f * need_replaced_rep_object_height * rep_percent;
            // Past 0.75 the old object is handed over: links are copied, the new object is placed
            // at its start offset, the old product is removed and phase two begins.
            if (rep_percent >= 0.75f)
            {
                // BaseTag links are copied only when both objects carry a BaseTag.
                BaseTag tag_1 = need_replaced_rep_object.P_MainAssetObject.GetComponent<BaseTag>();
                BaseTag tag_2 = new_add_rep_object.P_MainAssetObject.GetComponent<BaseTag>();
                if (null != tag_1 && null != tag_2)
                {
                    //复制一份拓扑关系
                    foreach (var item in tag_1.attached)
                    {
                        // Each object attached to the old one is also attached to the new one, and
                        // its back-reference in attach moves from the old object to the new.
                        if (!tag_2.attached.Contains(item))
                        {
                            tag_2.attached.Add(item);
                            BaseTag tag = item.GetComponent<BaseTag>();
                            if (null != tag)
                            {
                                tag.attach.Remove(need_replaced_rep_object.P_MainAssetObject);
                                if (!tag.attach.Contains(new_add_rep_object.P_MainAssetObject))
                                {
                                    tag.attach.Add(new_add_rep_object.P_MainAssetObject);
                                }
                            }
                        }
                    }
                    // Each object the old one is attached to swaps the old object for the new one
                    // in its attached list and is added to the new object's attach list.
                    foreach (var item in tag_1.attach)
                    {
                        if (null == item)
                        {
                            continue;
                        }
                        BaseTag tag = item.GetComponent<BaseTag>();
                        if (null != tag && tag.attached.Contains(need_replaced_rep_object.P_MainAssetObject))
                        {
                            tag.attached.Remove(need_replaced_rep_object.P_MainAssetObject);
                            tag.attached.Add(new_add_rep_object.P_MainAssetObject);
                            if (!tag_2.attach.Contains(item))
                            {
                                tag_2.attach.Add(item);
                            }
                        }
                    }
                }
                // Places the new object 2 of its heights past the origin on the side the old
                // object left toward; phase two starts from exactly here because the offset is 0
                // at rep_percent 0.
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position + 2.0f * new_add_rep_object_height;
                }
                else
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position - 2.0f * new_add_rep_object_height;
                }
                // Resetting to 0, with the flag cleared below, starts phase two from the
                // beginning.
                rep_percent = 0;

                // Check Intelligence
                GameObject markerRoot = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
                // Falls back to the scene root when there is no TbSceneMarkers child; the
                // IntelligenceLayout on that object is told about the swap.
                if (null == markerRoot)
                {
                    markerRoot = Util.SceneRoot;
                }
                if (null != markerRoot)
                {
                    IntelligenceLayout _IntelligenceLayout = markerRoot.GetComponent<IntelligenceLayout>();
                    _IntelligenceLayout.ReplaceMarkerLayoutRepObj(need_replaced_rep_object, new_add_rep_object);
                }

                // The old product is removed only after its links and layout entry have moved to
                // the new one.
                SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToRemove_Product(need_replaced_rep_object);
                need_replaced_rep_object = null;
                fix_update_offset_height = Vector3.zero;
                temp_add_or_remove_obj_animator_states = false;
            }
            else
            {
                // Below the cut-off the old object keeps moving away from the origin in its
                // direction.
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
            // Phase two eases twice as fast as phase one on each platform: 10 against 5, and 3
            // against 1.5.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                rep_percent = Mathf.Lerp(rep_percent, 1.0f, 10 * Time.deltaTime);
            }
            else
            {
                rep_percent = Mathf.Lerp(rep_percent, 1.0f, 3 * Time.deltaTime);
            }
            // The offset grows toward 2 heights, so the position origin ± 2h ∓ offset approaches
            // the origin; at 0.85 the new object is still 0.3 heights away and is snapped onto it.
            fix_update_offset_height = 2.0f * new_add_rep_object_height * rep_percent;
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
                // Finds the nearest BaseTag on the new object or its parents, whose attached
                // objects are then re-seated on the new surface.
                BaseTag base_tag = CoreUtility.FindInParents<BaseTag>(new_add_rep_object.P_MainAssetObject);
                if (null != base_tag)
                {
                    // The extent display is shown unless the tagged object is the special entity
                    // itself.
                    if (base_tag.gameObject != Util.SpecialEntity)
                    {
                        GameObject obj = UtilToolFunction.FindSubGameObject(new_add_rep_object.P_MainAssetObject);
                        if (null != obj)
                        {
                            UtilToolFunction.ShowExtent(base_tag.gameObject, obj);
                        }
                    }

                    // The attached objects are deactivated during the raycasts so their own
                    // colliders cannot be hit, then reactivated.
                    foreach (var item in base_tag.attached)
                    {
                        item.SetActive(false);
                    }
                    // adjust front
                    foreach (var item in base_tag.attached)
                    {
                        // Each item is dropped from 2 new-object heights above its position onto
                        // the first SelectedEntity surface within 2.5 units; an item with no hit
                        // stays where it is.
                        Vector3 temp_pos = item.transform.position + 2.0f * new_add_rep_object_height;
                        Ray temp_ray = new Ray(temp_pos, Vector3.down);
                        RaycastHit hit;
                        if (Physics.Raycast(temp_ray, out hit, 2.5f, (1 << LayerMask.NameToLayer("SelectedEntity"))))
                        {
                            item.transform.position = hit.point;
                        }
                    }
                    foreach (var item in base_tag.attached)
                    {
                        item.SetActive(true);
                    }
                }

                // The swap is finished: replacement is re-armed, and the new product becomes the
                // one a further replacement acts on.
                can_load = true;
                need_replaced_rep_object = new_add_rep_object;
                new_add_rep_object = null;

                // Success is broadcast except while entities are being added in the
                // IntelligenceOpe pattern.
                if (TSingleton<UtilParam>.Me.opeAddEntity != AddEntityPattern.IntelligenceOpe)
                {
                    if (TSingletonX<UtilGlobalEvent>.Me != null)
                    {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(RepObjEvent.RepObj_Replace_Success, need_replaced_rep_object);
                    }
                }
                TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
            }
            else
            {
                // Moves the new object from origin ± 2h toward the origin by the growing offset.
                if (down_or_up == animator_down_or_up.animator_up)
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position + 2.0f * new_add_rep_object_height - fix_update_offset_height;
                }
                else
                {
                    new_add_rep_object.P_MainAssetObject.transform.position = origin_product_position - 2.0f * new_add_rep_object_height + fix_update_offset_height;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the goods at listItem[index] beside the current object with its rotation, space and
    /// channel, and the load-completed callback continues the swap. If there is no current object
    /// with a main asset, nothing is spawned and can_load stays false until OnEnable or a load
    /// callback sets it again.
    /// </summary>
    public void ReplaceProduct(int index)
    {
        if (!can_load)
        {
            return;
        }
        can_load = false;

        if (TSingletonX<UtilGlobalTimer>.Me != null)
        {
            // Cancels a running animation before the next swap is measured.
            TSingletonX<UtilGlobalTimer>.Me.RemoveTimer(Remove_Replace_Animator);
        }

        if (need_replaced_rep_object != null && null != need_replaced_rep_object.P_MainAssetObject)
        {
            need_replaced_rep_object_height = UtilToolFunction.MeshSize(need_replaced_rep_object.P_MainAssetObject);
            need_replaced_rep_object_height.x = 0;
            need_replaced_rep_object_height.z = 0;

            origin_product_position = need_replaced_rep_object.P_MainAssetObject.transform.position;
            // OnCeiling objects get the new product spawned 3 units above and animate upward; all
            // others spawn it 3 units below and animate downward.
            if (need_replaced_rep_object.P_MainAssetObject.tag == "OnCeiling")
            {
                down_or_up = animator_down_or_up.animator_up;
                new_add_rep_object = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToAdd_NewProduct(listItem[index].goods_id, need_replaced_rep_object.P_SpaceName,
                    need_replaced_rep_object.P_Channel, origin_product_position + need_replaced_offset_height, need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            else
            {
                down_or_up = animator_down_or_up.animator_down;
                new_add_rep_object = SingletonSpawningMonoBehaviour<TbAssetsManager>.Singleton.AskToAdd_NewProduct(listItem[index].goods_id, need_replaced_rep_object.P_SpaceName,
                    need_replaced_rep_object.P_Channel, origin_product_position - need_replaced_offset_height, need_replaced_rep_object.P_MainAssetObject.transform.rotation.eulerAngles, true);
            }
            // Tags the new product with the current category, so that OnEnable can compare it with
            // cur_cat_id the next time.
            new_add_rep_object.P_LayoutType = cur_cat_id;
        }
    }

    #region COROUTE_CONTRO
    // 协程参数类
    public class CoroutineParam
    {
        /// <summary>
        /// Pairs one queued download with its progress through unstart, running and end.
        /// </summary>
        public extern_coroutine_param extern_param;
        public Coroutine_States coroutine_states;
        public enum Coroutine_States
        {
            unstart,
            running,
            end
        }

    }

    public class extern_coroutine_param
    {
        /// <summary>
        /// Download data: the url, the data index, the bound list item (cleared if recycled during
        /// the download) and the callback that receives the texture.
        /// </summary>
        public string url;
        public int index;
        public GameObject obj;
        public RetRawImageMessageHandler handler;
    }

    /// <summary>
    /// coroutine handler
    /// </summary>
    Dictionary<GameObject, Coroutine> coroutine_handler = new Dictionary<GameObject, Coroutine>();

    //协程数控制
    int coroutine_count = 0;
    //暂停开始协程
    bool stop_coroutine = true;
    /// <summary>
    /// Holds the coroutine started by StartListCorouteEx.
    /// </summary>
    Coroutine running_coroutine;
    //已经暂停协程但还在执行的协程队列
    List<CoroutineParam> unusedlist = new List<CoroutineParam>();
    /// <summary>
    /// New downloads queued while the scheduler runs; they move into unusedlist once a pass
    /// finishes.
    /// </summary>
    List<CoroutineParam> appendlist = new List<CoroutineParam>();
    /// <summary>
    /// Marks entries in unusedlist to skip; marking is used instead of removal because the
    /// scheduler may be enumerating unusedlist across a yield, and changing a List during foreach
    /// makes its enumerator throw.
    /// </summary>
    List<CoroutineParam> removelist = new List<CoroutineParam>();
    /// <summary>
    /// Downloads whose ItemCoroute has started and not finished; RemoveCoroute(GameObject) clears
    /// their obj so their result is dropped.
    /// </summary>
    List<CoroutineParam> runninglist = new List<CoroutineParam>();

    /// <summary>
    /// 开始协程
    /// </summary>
    /// <param name="coroute_list"></param>
    public void StartListCorouteEx(List<extern_coroutine_param> coroute_list)
    {
        // Replaces the pending queue with the given list and starts the scheduler on this
        // component by name.
        unusedlist.Clear();
        appendlist.Clear();
        removelist.Clear();
        for (int i = 0; i < coroute_list.Count; i++)
        {
            CoroutineParam param = new CoroutineParam();
            param.extern_param = coroute_list[i];
            param.coroutine_states = CoroutineParam.Coroutine_States.unstart;
            unusedlist.Add(param);
        }
        running_coroutine = StartCoroutine("StartListCoroute");
    }

    /// <summary>
    /// 增加未执行协程
    /// </summary>
    /// <param name="param"></param>
    private void AppendCoroute(extern_coroutine_param param)
    {
        // Queues one download; if no scheduler is running, it starts one on BackgroundWorker.Me,
        // and otherwise the entry waits in appendlist until a scheduler picks it up.
        CoroutineParam coroute_param = new CoroutineParam();
        coroute_param.extern_param = param;
        coroute_param.coroutine_states = CoroutineParam.Coroutine_States.unstart;
        appendlist.Add(coroute_param);
        if (stop_coroutine && null != BackgroundWorker.Me)
        {
            BackgroundWorker.Me.StartCoroutine(StartListCoroute());
        }
    }

    /// <summary>
    /// 移除未执行协程
    /// </summary>
    /// <param name="item"></param>
    private void RemoveCoroute(int item)
    {
        // Marks queued entries with this data index for skipping, logging each match.
        Debug.LogErrorFormat("removeCoroute:{0}", item);
        foreach (var t in unusedlist)
        {
            if (t.extern_param.index == item)
            {
                Debug.LogErrorFormat("unusedlist remove");
                removelist.Add(t);
            }
        }

        foreach (var t in appendlist)
        {
            if (t.extern_param.index == item)
            {
                Debug.LogErrorFormat("appendlist remove");
                removelist.Add(t);
            }
        }
    }

    private void RemoveCoroute(GameObject item)
    {
        // A running download cannot be cancelled, so its obj is cleared instead: its handler then
        // returns early and ItemCoroute stops retrying.
        foreach (var t in runninglist)
        {
            if (t.extern_param.obj == item)
            {
                t.extern_param.obj = null;
            }
        }
        foreach (var t in unusedlist)
        {
            if (t.extern_param.obj == item)
            {
                removelist.Add(t);
            }
        }

        // appendlist is iterated through a copy, because removing from it inside its own foreach
        // would throw.
        List<CoroutineParam> temp_list = new List<CoroutineParam>();
        temp_list.AddRange(appendlist);
        foreach (var t in temp_list)
        {
            if (t.extern_param.obj == item)
            {
                appendlist.Remove(t);
            }
        }
    }

    /// <summary>
    /// 远程协程执行入口
    /// </summary>
    /// <returns></returns>
    IEnumerator StartListCoroute()
    {
        // Walks unusedlist, starting at most four downloads at a time and one per frame, then
        // takes in anything added to appendlist and repeats. It ends once no work remains and
        // nothing is running, or right after a yield if stop_coroutine is set.
        runninglist.Clear();
        coroutine_count = 0;
        stop_coroutine = false;
        while (true)
        {
            foreach (var item in unusedlist)
            {
                if (removelist.Contains(item))
                {
                    continue;
                }
                // Enforces the limit of four: it waits frame by frame until a running ItemCoroute
                // finishes and decrements coroutine_count.
                while (coroutine_count >= 4)
                {
                    yield return new WaitForEndOfFrame();
                }
                coroutine_count++;

                runninglist.Add(item);
                item.coroutine_states = CoroutineParam.Coroutine_States.running;
                StartCoroutine(ItemCoroute(item));
                yield return new WaitForEndOfFrame();

                // InitRequireNetwork and OnDisable set this flag; checking it after the yield lets
                // the loop exit before the enumerator resumes over a list they have cleared.
                if (stop_coroutine)
                {
                    stop_coroutine = true;
                    yield break;
                }
            }
            removelist.Clear();
            unusedlist.Clear();
            if (appendlist.Count != 0)
            {
                unusedlist.AddRange(appendlist);
                appendlist.Clear();
                continue;
            }
            //大循环
            if (coroutine_count > 0)
            {
                // Waits for running downloads, so entries queued while they finish are still
                // picked up before the scheduler exits.
                yield return new WaitForEndOfFrame();
                continue;
            }
            break;
        }
        //缓存冗余
        appendlist.Clear();
        // Resets state so the next AppendCoroute finds stop_coroutine true and starts a new
        // scheduler.
        runninglist.Clear();
        coroutine_count = 0;
        stop_coroutine = true;
    }

    /// <summary>
    /// 单个协程
    /// </summary>
    /// <param name="coroute_param"></param>
    /// <returns></returns>
    IEnumerator ItemCoroute(CoroutineParam coroute_param)
    {
        // Downloads one thumbnail with WWW and passes the texture to the handler. On error it
        // retries up to 3 more times while the entry still has a target object, so four failures
        // in a row end with no callback. Afterwards it frees its slot for the scheduler.
        string source_url = coroute_param.extern_param.url;
        RetRawImageMessageHandler handler = coroute_param.extern_param.handler;
        int error_count = 3;
        while (true)
        {
            // using disposes each WWW, including on a retry, since continue leaves the block.
            using (var hPost = new WWW(source_url))
            {
                yield return hPost;
                if (string.IsNullOrEmpty(hPost.error))
                {
                    if (handler != null)
                    {
                        handler(coroute_param.extern_param.obj, coroute_param.extern_param.index, hPost.texture);
                    }
                }
                else
                {
                    if (null != coroute_param.extern_param.obj && error_count > 0)
                    {
                        error_count--;
                        continue;
                    }
                }
            }
            break;
        }
        // Runs after a success or the final failure, freeing one of the four slots.
        coroute_param.coroutine_states = CoroutineParam.Coroutine_States.end;
        coroutine_count--;
        runninglist.Remove(coroute_param);
    }
    #endregion
}
