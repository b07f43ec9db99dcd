/*
 * Drives the VR menu for a selected furniture object. It keeps the object and category IDs, asks
 * TbServerBridge for the object's collection state, and adds or removes the collection when the
 * collect button is pressed. Server replies come back through static TbServerBridge events, which
 * Start subscribes to and OnDestroy removes. The replacement flow clears VrGoodsList and requests
 * the category's goods. Each reply appends items and then either opens the RF_GridLogic grid after
 * a click or fills inactive grid children after a scroll. Thumbnails load in a coroutine that
 * retries, then tells GridAndLoopOnVR to load the next index.
 */
using UnityEngine;
using System.Collections;
using Oblavel;
using System.Collections.Generic;
using UnityEngine.UI;

public class VRMainMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static VRMainMenu Instance;

    #region 网络 物件列表
    public string Obj_ID { get; set; }  // 物件 ID
    public string Obj_CatID { get; set; } // 物件 目录分类

   //判断更换界面物品是否要加载
    public bool IsCNButtonClick { get; set; }

    /// <summary>
    /// Set by every successful list reply and cleared by whichever SetGoodsValue branch runs; if
    /// neither branch runs it stays true.
    /// </summary>
    public bool IsGetGoodListFromSupplier { get; set; }

    /// <summary>
    /// Set by GoodsButtonDrag when a further page is requested; it selects the append path in
    /// SetGoodsValue.
    /// </summary>
    public bool IsCNButtonDrag { get; set; }

    /// <summary>
    /// Holds the MainMenu transform itself plus all of its descendants, because
    /// GetComponentsInChildren includes the root.
    /// </summary>
    private Transform[] MyButton;

    //判断界面是否加载好了
    public bool IsLoadDone;

    /// <summary>
    /// Accumulates across pages and is cleared only in ClickReplacementFurniture, so each entry's
    /// Index continues from the previous page.
    /// </summary>
    public List<FBXData> VrGoodsList = new List<FBXData>();                     //VR物件列表

    /// <summary>
    /// Total item count reported with the last list reply; GoodsButtonDrag stops requesting pages
    /// once VrGoodsList reaches it.
    /// </summary>
    private int count;
    public bool IsLoadNew = true;
    #endregion

    void Start()
    {
        Instance = this;

        // Pairing this with the removals in OnDestroy keeps the static events from calling into a
        // destroyed component.
        RegisterEvent();

        // Requires a child named MainMenu under this object.
        MyButton = transform.FindChild("MainMenu").GetComponentsInChildren<Transform>();
    }

    /// <summary>
    /// VR界面初始化
    /// </summary>
    public void VrMainButtonInit(string ObjID, string CatID)
    {
        // Stored so later callbacks (the collection refresh and list replies) work on the current
        // object and category.
        Obj_ID = ObjID;
        Obj_CatID = CatID;

        foreach (var item in MyButton)
        {
        }

        // The reply arrives in onGetCollectState, which updates the collect button label.
        TbServerBridge.Singleton.Tb_GetCollectState(null, null, ObjID);
    }

    void Update()
    {
    }

    #region Click Event

    private void RegisterEvent()
    {
        TbServerBridge._onCollectAddAndDelete += TbServerBridge__onCollectAddAndDelete;

        TbServerBridge._onGetCollectState += onGetCollectState;

        TbServerBridge._onGetGoodListFromSupplier += onGetGoodListFromSupplier;
    }

    void OnDestroy()
    {
        TbServerBridge._onCollectAddAndDelete -= TbServerBridge__onCollectAddAndDelete;

        TbServerBridge._onGetCollectState -= onGetCollectState;

        TbServerBridge._onGetGoodListFromSupplier -= onGetGoodListFromSupplier;
    }

    private void TbServerBridge__onCollectAddAndDelete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectOption state)
    {
        if (reqState == RequestState.Complete && err == TbAbsoluteData.ErrType.Success)
        {
            switch (state)
            {
                case CollectOption.unknown:
                    break;
                case CollectOption.Success:
                    // After a successful add or delete, the state is fetched again, so the label
                    // and ThisCollectState follow the server instead of being flipped locally.
                    TbServerBridge.Singleton.Tb_GetCollectState(null, null, Obj_ID);
                    break;
                case CollectOption.Failure:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Last state reported by the server, which ClickFurnitureCollect reads to choose between add
    /// and delete. It starts as NoCollection, so a click before any reply sends an add.
    /// </summary>
    private CollectStateOption ThisCollectState = CollectStateOption.NoCollection;

    /// <summary>
    /// 获取物件收藏状态
    /// </summary>
    private void onGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectStateOption state)
    {
        if (reqState == RequestState.Complete && err == TbAbsoluteData.ErrType.Success)
        {
            ThisCollectState = state;

            Text text = CoreUtility.findGameObjectComponentX<Text>(this.gameObject, "MainMenu/FurnitureCollect/Text");

            // The default label is set first, so the unknown and NoId states keep it.
            text.text = "收藏";
            switch (state)
            {
                case CollectStateOption.unknown:
                    break;
                case CollectStateOption.HasCollection:
                    text.text = "已收藏";
                    break;
                case CollectStateOption.NoCollection:
                    text.text = "收藏";
                    break;
                case CollectStateOption.NoId:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 根据物品分类获取列表 -- VR
    /// </summary>
    /// <param name="reqState"></param>
    /// <param name="err"></param>
    /// <param name="msg"></param>
    /// <param name="goodsInfo"></param>
    private void onGetGoodListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length)
    {
        if (reqState == RequestState.Complete && err == TbAbsoluteData.ErrType.Success)
        {
            // Example: if 20 items are already held and 10 arrive, the new entries get Index 20 to
            // 29.
            int firstCount = VrGoodsList.Count;         //为了上拉加载缓存前面的数据

            for (int i = 0; i < goodsInfo.Length; i++)
            {
                FBXData data = new FBXData();
                data.info = goodsInfo[i];
                data.Index = firstCount + i;
                data.RootID = null;
                data.ChildID = Obj_CatID;

                VrGoodsList.Add(data);
            }

            // length is the server's total, not the size of this page.
            count = length;

            IsGetGoodListFromSupplier = true;

            SetGoodsValue();
        }
    }

    /// <summary>
    /// 将值赋给列表
    /// </summary>
    private void SetGoodsValue()
    {
        // An empty list does nothing here and leaves the flags set.
        if (VrGoodsList.Count != 0)
        {
            if (IsGetGoodListFromSupplier && IsCNButtonClick)                                       //当调用接口的时候并且点击了CN产品按钮
            {
                RF_GridLogic.Instance.gameObject.SetActive(true);
                RF_GridLogic.Instance.Content.SetActive(true);

                RF_GridLogic.Instance.gameObject.transform.localScale = Vector3.one;
                // The size and position are reset to fixed values every time the grid is opened.
                RF_GridLogic.Instance.Content.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 0f);
                RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, 30f);
                // maxIndex tells the grid how many items exist to scroll through.
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().maxIndex = VrGoodsList.Count;
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().enabled = true;

                IsGetGoodListFromSupplier = false;
                IsCNButtonClick = false;
            }
            // Because the first branch clears IsGetGoodListFromSupplier, at most one branch runs
            // per call.
            if (IsGetGoodListFromSupplier && IsCNButtonDrag)                                                 //当向下滑动的时候
            {
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().maxIndex = VrGoodsList.Count;

                // Only inactive children are filled, and child i shows VrGoodsList[i], so the list
                // must hold at least as many entries as the highest inactive child index.
                for (int i = 0; i < RF_GridLogic.Instance.Content.transform.childCount; i++)
                {
                    if (!RF_GridLogic.Instance.Content.transform.GetChild(i).gameObject.activeSelf)
                    {
                        RF_GridLogic.Instance.Content.transform.GetChild(i).gameObject.SetActive(true);
                        RF_GridLogic.Instance.Content.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = VrGoodsList[i].info.Name;

                        RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().UpdateRectsize(RF_GridLogic.Instance.Content.transform.GetChild(i).transform.localPosition);
                        Set_GetGoodListFromSupplier_Value(RF_GridLogic.Instance.Content.transform.GetChild(i), i, i, VrGoodsList);
                    }
                }

                IsCNButtonDrag = false;
                IsGetGoodListFromSupplier = false;
            }
        }
    }

    /// <summary>
    /// 从服务器获取到数据后对子对象进行赋值
    /// </summary>
    /// <param name="mChild">父对象</param>
    /// <param name="Index">子对象索引</param>
    /// <param name="realIndex">真实索引</param>
    /// <param name="info">包含部材基础信息列表</param>
    public void Set_GetGoodListFromSupplier_Value(Transform mChild, int Index, int realIndex, List<FBXData> info)
    {
        // The slot is cleared first, so a reused item shows no stale picture or name while the new
        // one loads.
        mChild.GetComponent<VRGoodsListItem>().childImage.sprite = null;
        mChild.GetComponent<VRGoodsListItem>().childText.text = string.Empty;

        // Checks the VrGoodsList field, not the info argument.
        if (VrGoodsList.Count != 0)
        {
            mChild.GetComponent<VRGoodsListItem>().childText.text = info[realIndex].info.Name;

            StartCoroutine(loadingpicOnGoods(info[realIndex].info.ThumbUrl, mChild.GetComponent<VRGoodsListItem>().childImage, realIndex));
        }
    }

    /// <summary>
    /// 内容上移（不是整个父对象上移 是ContentVR的上移）
    /// </summary>
    public void UpMove()
    {
        // Shifts only the content up by 65 units per call, keeping x; the Vector3 is converted to
        // a Vector2 with z dropped.
        RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector3(RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.x, RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.y + 65f);
    }

    /// <summary>
    /// 内容下移（不是整个父对象上移 是ContentVR的上移）
    /// </summary>
    public void DownMove()
    {
        RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector3(RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.x, RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.y - 65f);
    }

    /// <summary>
    /// 响应 GridAndLoop 中的页面拖动事件
    /// </summary>
    public void GoodsButtonDrag(int index)
    {
        // Equality is used, so only the exact index triggers a request. Example: with count 50 and
        // 20 items held, reaching index 14 requests the next page.
        if (VrGoodsList.Count - 6 == index && VrGoodsList.Count < count)           //当滑到最底下
        {
            IsCNButtonDrag = true;

            // The reply reaches onGetGoodListFromSupplier while IsCNButtonDrag is set, so the
            // append path runs.
            TbServerBridge.Singleton.Tb_GetGoodsListFromSupplier_WantNext(true);
        }
    }

    private IEnumerator loadingpicOnGoods(string url, Image picture, int index)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Allows four attempts in total: a failed attempt checks the counter (3, 2, 1),
            // decrements it, and retries, and the fourth failure sees 0 and leaves the loop.
            int error_count = 3;

            while (true)
            {
                // The using block disposes each WWW request before the next attempt.
                using (WWW www = new WWW(url))
                {
                    yield return www;
                    if (www.error == null)
                    {
                        IsLoadDone = true;

                        // Loading index + 1 chains the items, so thumbnails load one after
                        // another.
                        GridAndLoopOnVR.Instance.LoadItem(index + 1);

                        // The sprite covers the whole texture, with its pivot at the bottom-left
                        // corner.
                        picture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                        yield break;
                    }

                    if (error_count <= 0)
                    {
                        break;
                    }

                    error_count--;
                }
            }

            // Even after every attempt fails, the chain still moves on to the next item.
            IsLoadDone = true;

            GridAndLoopOnVR.Instance.LoadItem(index + 1);
            yield break;
        }
        else
        {
            // An empty or null URL skips the download but still advances the chain.
            IsLoadDone = true;

            GridAndLoopOnVR.Instance.LoadItem(index + 1);
            yield break;
        }
    }

    #endregion

    #region new UI

    public void ClickVrMenuButton(GameObject objButton)
    {
        // Dispatch uses the button GameObject's name; DeleteFurniture and unknown names do
        // nothing.
        switch (objButton.name)
        {
            case "MoveAndRotation":
                ClickMoveAndRotation();
                break;
            case "ReplacementFurniture":
                ClickReplacementFurniture();
                break;
            case "FurnitureInformation":
                ClickFurnitureInformation();
                break;
            case "FurnitureCollect":
                ClickFurnitureCollect();
                break;
            case "DeleteFurniture":
                break;
            default:
                break;
        }
    }

    public void ClickMoveAndRotation()
    {
        // Opens the VRMoveAndRotation canvas, which sits under the parent of the VR centre camera.
        CoreUtility.findGameObject(VrController.Me.CenterCamera.transform.parent.gameObject, "Canvas/VRMoveAndRotation").gameObject.SetActive(true);
    }

    public void ClickReplacementFurniture()
    {
        // LoadObjStyle gates the request and is cleared afterwards, so further clicks do nothing
        // until it is set true again.
        if (VrUiEvent.instance.LoadObjStyle)
        {
            IsCNButtonClick = true;
            IsLoadDone = false;
            IsLoadNew = true;

            // Clearing the list restarts entry indices at 0 for the new list.
            VrGoodsList.Clear();

            MainLogic.Instance.ShowGoodsPanel();
            TbServerBridge.Singleton.Tb_GetGoodsListFromSupplier(Obj_CatID, null, null);

            VrUiEvent.instance.LoadObjStyle = false;
        }
    }

    public void ClickFurnitureInformation()
    {
    }

    public void ClickFurnitureCollect()
    {
        // Without a login, the user sees a toast, the native login view opens when the native UI
        // is in use, and no request is sent.
        if (TbServerBridge.Singleton.P_IsUserLogIn == false)
        {
            Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后在保存");

            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                //那就直接呼叫app寫好的login介面
                Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }

            return;
        }

        // HasCollection sends a removal (false) and NoCollection sends an addition (true); the
        // result comes back through TbServerBridge__onCollectAddAndDelete.
        switch (ThisCollectState)
        {
            case CollectStateOption.unknown:
                break;
            case CollectStateOption.HasCollection:
                TbServerBridge.Singleton.Tb_CollectAddAndDelete(Obj_ID, false);
                break;
            case CollectStateOption.NoCollection:
                TbServerBridge.Singleton.Tb_CollectAddAndDelete(Obj_ID, true);
                break;
            case CollectStateOption.NoId:
                break;
            default:
                break;
        }
    }

    #endregion
}
