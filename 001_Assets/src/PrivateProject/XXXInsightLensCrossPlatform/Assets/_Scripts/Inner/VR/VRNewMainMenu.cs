/*
 * Drives a VR furniture menu: it shows whether the selected model is collected, loads the
 * supplier's goods into a scrolling grid page by page, and handles the menu buttons.
 * VrMainButtonInit stores the model IDs and asks the server bridge for the collect state, which
 * comes back through onGetCollectState and switches the two icons. ClickReplacementFurniture
 * clears VrGoodsList and requests the first page. GoodsButtonDrag requests later pages. Each page
 * arrives in onGetGoodListFromSupplier, which appends it and calls SetGoodsValue. The public flags
 * IsCNButtonClick, IsCNButtonDrag and IsGetGoodListFromSupplier tell SetGoodsValue whether a page
 * should open the grid or fill hidden cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using Oblavel.HomeBarNative;
using Oblavel;

#region 组名:VRNewMainMenu：解释说明:VR主菜单元素添加事件
public class VRNewMainMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run, and a later
    /// instance replaces it.
    /// </summary>
    public static VRNewMainMenu Instance = null;
    private GameObject NotCollect;
    private GameObject HasCollect;
    /// <summary>
    /// Total number of goods reported by the last goods-list callback; GoodsButtonDrag compares
    /// VrGoodsList.Count against it to decide whether more pages remain.
    /// </summary>
    private int count;
    /// <summary>
    /// Set true when each thumbnail attempt ends, whether it loaded, ran out of retries or had no
    /// URL; ClickReplacementFurniture resets it to false.
    /// </summary>
    public bool IsLoadDone = false;
    public bool IsCNButtonClick { get; set; }
    public bool IsGetGoodListFromSupplier { get; set; }
    /// <summary>
    /// IsCNButtonDrag主要控制在用户拖动滚动条时触发Tb_GetGoodsListFromSupplier_WantNext的判断条件
    /// </summary>
    public bool IsCNButtonDrag { get; set; }
    /// <summary>
    /// 模型的ID
    /// </summary>
    public string Obj_ID { get; set; }
    /// <summary>
    /// 模型的商家ID
    /// </summary>
    public string Obj_CatID { get; set; }
    /// <summary>
    /// 存放空间下软装物品列表
    /// </summary>
    public List<FBXData> VrGoodsList = new List<FBXData>();
    /// <summary>
    /// Until a state callback arrives, a collect click takes the NoCollection path and requests an
    /// add.
    /// </summary>
    private CollectStateOption ThisCollectState = CollectStateOption.NoCollection;
    public bool IsLoadNew = true;
    void Start()
    {
        Instance = this;
        // The bridge events are static, so the handlers added here are removed again in OnDestroy;
        // otherwise the events would keep calling into a destroyed component.
        RegisterEvent();
        NotCollect = CoreUtility.findGameObjectX(this.gameObject, "Panel/CollectionBtn/Icon_NotCollect");
        HasCollect = CoreUtility.findGameObjectX(this.gameObject, "Panel/CollectionBtn/Icon_HasCollect");
    }
    /// <summary>
    /// 获取模型ID
    /// </summary>
    /// <param name="ObjID">模型ID</param>
    /// <param name="CatID">商家ID</param>
    /// 获取模型收藏状态
    public void VrMainButtonInit(string ObjID,string CatID)
    {
        this.Obj_ID = ObjID;
        this.Obj_CatID = CatID;
        // The answer arrives asynchronously through onGetCollectState, registered in Start.
        TbServerBridge.Singleton.Tb_GetCollectState(null, null, ObjID);
    }
    void Update()
    {

    }
    #region 函数名:RegisterEvent:解释说明:该函数主要注册事件服务器回调事件，如收藏状态回调，刷新货品信息列表回调
    /// <summary>
    /// 该函数主要注册事件服务器回调事件，如收藏状态回调，刷新货品信息列表回调
    /// </summary>
    private void RegisterEvent()
    {
        TbServerBridge._onCollectAddAndDelete += new OnCollectAddAndDelete(TbServerBridge__onCollectAddAndDelete);
        TbServerBridge._onGetCollectState += new OnGetCollectState(onGetCollectState);
        TbServerBridge._onGetGoodListFromSupplier += new OnGetGoodListFromSupplier(onGetGoodListFromSupplier);
    }
    void OnDestroy()
    {
        // Removing with a newly built delegate works because C# delegate equality compares the
        // target object and the method, not the instance.
        TbServerBridge._onCollectAddAndDelete -= new OnCollectAddAndDelete(TbServerBridge__onCollectAddAndDelete);
        TbServerBridge._onGetCollectState -= new OnGetCollectState(onGetCollectState);
        TbServerBridge._onGetGoodListFromSupplier -= new OnGetGoodListFromSupplier(onGetGoodListFromSupplier);
    }
    /// <summary>
    /// 主要处理收藏成功回调和收藏失败回调
    /// </summary>
    /// <param name="reqState">请求状态：成功，失败</param>
    /// <param name="err">错误信息，暂时都是成功的错误信息</param>
    //以下函数处理收藏
    private void TbServerBridge__onCollectAddAndDelete(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectOption state)
    {
        // Any other request state or error is ignored, so the icons are left unchanged.
        if (reqState == RequestState.Success && err == TbAbsoluteData.ErrType.AllRight)
        {
            switch (state)
            {
                case CollectOption.unknown:
                    break;
                case CollectOption.Success:
                    // After an add or delete succeeds, the state is fetched again, so the icons
                    // follow the server rather than being toggled locally.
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
    /// 获取收藏信息，是否已经收藏
    /// </summary>
    /// <param name="reqState">请求状态：成功，失败</param>
    /// <param name="err">错误信息，暂时都是成功的错误信息</param>
    /// <param name="state">返回值：是否收藏</param>
    //以下函数处理是否收藏
    private void onGetCollectState(RequestState reqState, TbAbsoluteData.ErrType err, string msg, CollectStateOption state)
    {
        if (reqState == RequestState.Success && err == TbAbsoluteData.ErrType.AllRight)
        {
            // The stored state decides whether ClickFurnitureCollect adds or removes the
            // collection.
            ThisCollectState = state;
            // The icons are reset to "not collected" first, so the unknown and NoId states also
            // show that icon.
            NotCollect.SetActive(true);
            HasCollect.SetActive(false);
            switch (state)
            {
                case CollectStateOption.unknown:
                    break;
                case CollectStateOption.HasCollection:
                    NotCollect.SetActive(false);
                    HasCollect.SetActive(true);
                    break;
                case CollectStateOption.NoCollection:
                    NotCollect.SetActive(true);
                    HasCollect.SetActive(false);
                    break;
                case CollectStateOption.NoId:
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 获取空间及下物品列表列表
    /// </summary>
    /// <param name="reqState">请求状态：成功，失败</param>
    /// <param name="err">错误信息，暂时都是成功的错误信息</param>
    /// <param name="goodsInfo">返回值值：商品列表数组</param>
    //以下函数处理是否取得空间及下物品列表
    private void onGetGoodListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length)
    {
        if (reqState == RequestState.Success && err == TbAbsoluteData.ErrType.AllRight)
        {
            // New entries are numbered after the existing ones. For example, with 20 held and 10
            // arriving, Index runs 20 to 29. Pages keep appending, and only
            // ClickReplacementFurniture clears the list.
            int actural = VrGoodsList.Count;
            for (int i = 0; i < goodsInfo.Length; i++)
            {
                FBXData fbxData = new FBXData();
                fbxData.info = goodsInfo[i];
                fbxData.Index = actural + i;
                fbxData.RootID = null;
                fbxData.ChildID = Obj_CatID;
                VrGoodsList.Add(fbxData);
            }
            // The length parameter is taken as the total available and becomes the paging bound.
            this.count = length;
            IsGetGoodListFromSupplier = true;
            
            SetGoodsValue();
        }
    }
    #endregion

    #region 函数名:SetGoodsValue:解释说明:该函数为UI显示界面数据赋值
    /// <summary>
    /// 该函数为UI显示界面数据赋值,首先会判断VrGoodsList空间物品信息列表，如果不为空，然后判断是物品名称没有赋值还是滚动条在点击拖动时赋值
    /// </summary>
    private void SetGoodsValue()
    {
        if (this.VrGoodsList.Count != 0)
        {
            // First-page path, reached only after ClickReplacementFurniture set the click flag. It
            // shows the grid, sets the content to a fixed size and position, sets maxIndex to the
            // items held, and enables the looping grid.
            bool IsSuccessBtn = IsGetGoodListFromSupplier && IsCNButtonClick;
            if (IsSuccessBtn)
            {
                //加载list
                RF_GridLogic.Instance.gameObject.SetActive(true);
                RF_GridLogic.Instance.Content.SetActive(true);
                RF_GridLogic.Instance.gameObject.transform.localScale = Vector3.one;
                RF_GridLogic.Instance.Content.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 0);
                RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99, 30);
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().maxIndex = VrGoodsList.Count;
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().enabled = true;
                // Both flags are cleared, so this branch does not run again for later pages, and
                // the drag check below cannot pass in the same call.
                IsGetGoodListFromSupplier = false;
                IsCNButtonClick = false;
            }
            // Later-page path: IsCNButtonDrag was set by GoodsButtonDrag before the next page was
            // requested.
            bool IsSuccessDrag = IsGetGoodListFromSupplier && IsCNButtonDrag;
            if (IsSuccessDrag)
            {
                RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().maxIndex = VrGoodsList.Count;
                // Only inactive cells are activated and filled. Child position i indexes
                // VrGoodsList directly, as both the cell index and the item index.
                for (int i = 0; i < RF_GridLogic.Instance.Content.transform.childCount; i++)
                {
                    if (!RF_GridLogic.Instance.Content.transform.GetChild(i).gameObject.activeSelf)
                    {
                        RF_GridLogic.Instance.Content.transform.GetChild(i).gameObject.SetActive(true);
                        RF_GridLogic.Instance.Content.transform.GetChild(i).transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = VrGoodsList[i].info.Name;
                        RF_GridLogic.Instance.Content.GetComponent<GridAndLoopOnVR>().UpdateRectsize(RF_GridLogic.Instance.Content.transform.GetChild(i).transform.localPosition);
                        Set_GetGoodListFromSupplier_Value(RF_GridLogic.Instance.Content.transform.GetChild(i), i,i , VrGoodsList);
                    }
                }
                IsCNButtonDrag = false;
                IsGetGoodListFromSupplier = false;

            }
        }
    }
    #region 函数名:Set_GetGoodListFromSupplier_Value:解释说明:该函数为VR的Goods的ICON和文字赋值
    /// <summary>
    /// 该函数为VR的Goods的ICON和文字赋值
    /// </summary>
    /// <param name="mChild">需要赋值的节点</param>
    /// <param name="Index">物品列表的所引</param>
    /// <param name="info">物品集合</param>
    public void Set_GetGoodListFromSupplier_Value(Transform mChild, int Index,int realIndex, List<FBXData> info)
    {
        // Sprite and text are cleared first, so a reused cell shows nothing of its previous item
        // while its thumbnail loads; with an empty list the cell stays blank.
        mChild.GetComponent<VRGoodsListItem>().childImage.sprite = null;
        mChild.GetComponent<VRGoodsListItem>().childText.text = string.Empty;
        if (VrGoodsList.Count != 0)
        {
            //realIndex是物品实际列表的索引值，Index是滚动物品ICON格子的索引，可以超出物品实际列表的值
            mChild.GetComponent<VRGoodsListItem>().childText.text = info[realIndex].info.Name;
            // The thumbnail loads in a coroutine on this component; realIndex lets the loader ask
            // the grid for the following item when it finishes.
            StartCoroutine(loadingpicOnGoods(info[realIndex].info.ThumbUrl, mChild.GetComponent<VRGoodsListItem>().childImage, realIndex));
        }
    }
    #endregion
    #endregion

    #region 函数名:UpMove:解释说明:物品信息列表向上滚动
    /// <summary>
    /// 物品信息列表向上滚动
    /// </summary>
    public void UpMove()
    {
        // Moves the content up by a fixed step of 311 units on the y axis, keeping x as it is.
        RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector3(RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.x, RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.y + 311f);
    }
    #endregion

    #region 函数名:DownMove：解释说明:物品信息列表向下滚动
    /// <summary>
    /// 物品信息列表向下滚动
    /// </summary>
    public void DownMove()
    {
        RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition = new Vector3(RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.x, RF_GridLogic.Instance.Content.GetComponent<RectTransform>().anchoredPosition.y - 311f);
    }
    #endregion

    #region 函数名:GoodsButtonDrag:解释说明:加载下一页物品信息列表
    /// <summary>
    /// 加载下一页物品信息列表
    /// </summary>
    /// <param name="index">当前index滚动的索引，如果等于物品列表数量减6且物品还未取完，则接着访问下一页面的服务器地址</param>
    public void GoodsButtonDrag(int index)
    {
        // A page is requested only when index equals exactly Count minus 6 and fewer than the
        // total are held. For example, with 20 held of 50, index 14 triggers a request and index
        // 15 does not.
        if(this.VrGoodsList.Count - 6 == index && this.VrGoodsList.Count < count)
        {
            IsCNButtonDrag = true;
            TbServerBridge.Singleton.Tb_GetGoodsListFromSupplier_WantNext(true);
        }
    }
    #endregion

    #region 函数名:loadingpicOnGoods:解释说明:动态加载远程图片
    private IEnumerator loadingpicOnGoods(string url, UnityEngine.UI.Image picture,int index)
    {
        if (!String.IsNullOrEmpty(url))
        {
            // Allows 3 retries after the first failure, so 4 requests at most.
            int error_count = 3;
            while (true)
            {
                // The using block disposes each WWW request, including when continue starts the
                // next attempt.
                using (var www = new UnityEngine.WWW(url))
                {
                    yield return www;
                    if (www.error == null)
                    {
                        IsLoadDone = true;
                        // On success the next item is requested before this sprite is assigned.
                        // The sprite covers the full texture with its pivot at (0,0), because new
                        // Vector2() is zero.
                        GridAndLoopOnVR.Instance.LoadItem(index + 1);
                        picture.sprite = UnityEngine.Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height),
                       new Vector2());
                        yield break;
                    }
                    else
                    {
                        if (error_count > 0)
                        {
                            error_count--;
                            // Starts a fresh request; once the retries are used up, the break
                            // below leaves the loop.
                            continue;
                        }
                    }
                }
                break;
            }
            // A failed load still advances the chain, so one bad URL does not stop the items after
            // it from loading.
            IsLoadDone = true;
            GridAndLoopOnVR.Instance.LoadItem(index + 1);
        }
        else
        {
            // An empty or null URL skips loading but still advances the chain in the same way.
            IsLoadDone = true;
            GridAndLoopOnVR.Instance.LoadItem(index + 1);
            yield break;
        }
    }
    #endregion



    #region 函数名:ClickMoveAndRotation:解释说明:点击VR菜单界面上的按钮
    /// <summary>
    /// 点击VR菜单界面上的按钮
    /// </summary>
    public void ClickMoveAndRotation()
    {
        // The move-and-rotation panel is looked up under the parent of the VR centre camera.
        var button = CoreUtility.findGameObject(VrController.Me.CenterCamera.transform.parent.gameObject, "Canvas/VRMoveAndRotation");
        button.gameObject.SetActive(true);
    }

    /// <summary>
    /// 点击物品更换界面上的按钮
    /// </summary>
    public void ClickReplacementFurniture()
    {
        // LoadObjStyle gates the request and is cleared afterwards, so repeated clicks do nothing
        // until it is set true again.
        if(VrUiEvent.instance.LoadObjStyle)
        {
            this.IsCNButtonClick = true;
            this.IsLoadDone = false;
            this.IsLoadNew = true;
            // The list is cleared before the request, so the callback numbers the new goods from
            // 0.
            VrGoodsList.Clear();
            MainLogic.Instance.ShowGoodsPanel();
            TbServerBridge.Singleton.Tb_GetGoodsListFromSupplier(Obj_CatID, null, null);
            VrUiEvent.instance.LoadObjStyle = false;
        }
    }

    /// <summary>
    /// 点击家具详情界面上的按钮
    /// </summary>
    public void ClickFurnitureInformation()
    {
    }

    /// <summary>
    /// 点击家具收藏界面上的按钮
    /// </summary>
    public void ClickFurnitureCollect()
    {
        // A user who is not logged in gets a short toast and, in native UI mode, a request for the
        // login view; no collect request is sent.
        if (!TbServerBridge.Singleton.P_IsUserLogIn)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后在保存");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            return;
        }
        // The unknown and NoId states send nothing.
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

    /// <summary>
    /// 点击删除家具
    /// </summary>
    public void ClickDeleteFurniture()
    {
        // Destroys the parent of the object hit by the VR controller, then hides the main menu and
        // marks the first menu as closed.
        UtilToolFunction.DestroyEntity(VrController.Me.VrHitObject.transform.parent.gameObject,true);
        CoreUtility.findGameObjectX(Util.UICameraObject, "VRMenu/Menu/MainMenu").gameObject.SetActive(false);
        VrUiEvent.instance.firstMenuOpen = false;
    }
    #endregion
}
#endregion
