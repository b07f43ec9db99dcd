/*
 * Builds a two-level category menu of asset bundles for VR mode, then shows a scrolling list of
 * the bundles in the chosen sub-category. GetABButtonData asks the server for the categories. Its
 * callback destroys the old buttons, builds new root and child buttons, and records them in
 * SaveData.Button_DataVRAB; each button's name carries its ID and index for the click handlers to
 * parse. A child click requests the bundle list. That response appends to VRABList and, guided by
 * the click and drag flags, either sets up the grid or fills newly shown cells. Thumbnails load in
 * coroutines, and each coroutine passes the next index to the grid whether or not its download
 * succeeds.
 */
using UnityEngine;
using Oblavel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class VRABMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null for any caller that runs before this component's Start.
    /// </summary>
    public static VRABMenu Instance;

    public GameObject Inst_Button;            //实例化按钮

    public GameObject NameButtonParent;         //一级按钮的父对象

    public GameObject NameChildButtonParent;      //二级按钮的父对象

    public GameObject ABContent;                  //二级材质的父对象

    /// <summary>
    /// Set false when a sub-category is clicked, and true once a thumbnail download finishes, fails
    /// or is skipped.
    /// </summary>
    public bool IsLoadDone;

    /// <summary>
    /// Marks that the next list response came from a sub-category click, so SetVRABValue takes the
    /// full grid setup path; that path clears it.
    /// </summary>
    public bool IsCNButtonClick { get; set; }

    /// <summary>
    /// Raised by each successful list response and cleared by whichever SetVRABValue path uses it;
    /// it stays raised if neither the click flag nor the drag flag is set.
    /// </summary>
    public bool IsGetAbListFromCatId { get; set; }

    public string RootId { get; set; }             //一级目录的ID

    public string ChildId { get; set; }            //二级目录的ID

    /// <summary>
    /// Set by ABButtonDrag before it requests the next page, so the response fills extra cells
    /// instead of resetting the grid.
    /// </summary>
    public bool IsCNButtonDrag { get; set; }

    /// <summary>
    /// Relation ID from the last GetABButtonData call, sent again with each sub-category list
    /// request.
    /// </summary>
    private string s_relationId = string.Empty;

    /// <summary>
    /// Holds pages of results: a new sub-category click clears it and each page response appends to
    /// it.
    /// </summary>
    public List<MatData> VRABList = new List<MatData>();           //AB包数据集合

    public bool IsLoadNew = true;

	void Start ()
	{
	    Instance = this;

        // Handlers are added here and removed in OnDestroy, so a destroyed menu is no longer
        // called back.
        TbServerBridge._onGetRelationToABCategory += onGetRelationToAbCategory;

        TbServerBridge._onGetABListFromCatId += onGetAbListFromCatId;
	}

    void OnDestroy()
    {
        TbServerBridge._onGetRelationToABCategory -= onGetRelationToAbCategory;
        TbServerBridge._onGetABListFromCatId -= onGetAbListFromCatId;
    }

    private void onGetRelationToAbCategory(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbAbCategoryInfoLite[] abCatInfos)
    {
        // Responses that arrive while VR mode is off are ignored.
        if (!TSingleton<UtilParam>.Me.VrMode)
        {
            return;
        }

        if (reqState == RequestState.Complete && err == TbAbsoluteData.ErrType.Success)
        {
            // GreatVRAssetsBundleButton refills BuildSecondMenuController's buildSecondMenuBtn
            // list before the two calls below run.
            GreatVRAssetsBundleButton(abCatInfos);
            BuildSecondMenuController.instance.HoverNext();  
            BuildingMaterialUiEvent.instance.SelectBuildSecondMenuBtn();
        }
    }

    /// <summary>
    /// 获取数据
    /// </summary>
    public void GetABButtonData(string relationId)
    {
        EditorTool.Me.oldrelationId = string.Empty;
        TbServerBridge.Singleton.Tb_RelationToABCategory(relationId);
        // Stored for later sub-category clicks, which send it with their list request.
        s_relationId = relationId;                                     //记录当前的ID
    }

    //创建两级目录按钮
    public void GreatVRAssetsBundleButton(TbAbCategoryInfoLite[] abCatInfos)
    {
        // An empty result returns here and leaves the previous buttons and list in place.
        if (!TSingleton<UtilParam>.Me.VrMode || abCatInfos.Length <= 0)
        {
            return;
        }

        //每次刷新的时候，必须把存储的按钮全部销毁
        if (SaveData.Button_DataVRAB.Count > 0)
        {
            // Destroys every root and child button from the last build, so repeated responses do
            // not stack duplicates.
            for (int i = 0; i < SaveData.Button_DataVRAB.Count; i++)
            {
                Destroy(SaveData.Button_DataVRAB[i].RootButton.gameObject);

                for (int j = 0; j < SaveData.Button_DataVRAB[i].ChildButton.Count; j++)
                {
                    Destroy(SaveData.Button_DataVRAB[i].ChildButton[j].gameObject);
                }
            }

            SaveData.Button_DataVRAB.Clear();
        }

        if (VRABList.Count > 0)
        {
            VRABList.Clear();
        }

        // The shared second-menu list is cleared here and refilled below with one entry per root
        // button.
        if (BuildSecondMenuController.instance.buildSecondMenuBtn != null)
        {
            BuildSecondMenuController.instance.buildSecondMenuBtn.Clear();
        }

        //资源获取到之后生成相应按钮
        for (int i = 0; i < abCatInfos.Length; i++)
        {
            //产生一级目录按钮
            GameObject preab = Instantiate(Inst_Button, Vector3.zero, Quaternion.identity) as GameObject;
            // Assigning transform.parent keeps the world position, so local position, scale and
            // rotation are reset explicitly for the layout parent.
            preab.transform.parent = NameButtonParent.transform;
            preab.transform.localPosition = Vector3.zero;
            preab.transform.localScale = Vector3.one;
            preab.transform.localEulerAngles = Vector3.zero;
            preab.transform.FindChild("Image").GetComponent<Image>().color = new Color32(0, 0, 0, 255);
            preab.transform.FindChild("Name").GetComponent<Text>().text = abCatInfos[i].P_Name;
            // Name format is ID-Name_index. For example, ID 12, name Tiles and position 3 give
            // 12-Tiles_3; the click handlers read the ID before the first '-' and the index after
            // the last '_'.
            preab.name = abCatInfos[i].P_ID + "-" + abCatInfos[i].P_Name + "_" + i;
            // Root buttons are shown; their child buttons start hidden until the root is clicked.
            preab.SetActive(true);

            ButtonData mButton = new ButtonData();

            mButton.RootButton = preab.GetComponent<Button>();   //一级按钮

            mButton.ID = abCatInfos[i].P_ID;
            mButton.ChildButton = new List<Button>();       //二级按钮
            mButton.ChildID = new List<string>();           //二级按钮对应的ID

            // ChildButton and ChildID are filled in step, so the same j indexes a child's button
            // and its ID.
            for (int j = 0; j < abCatInfos[i].P_Children.Length; j++)
            {
                //产生二级材质按钮
                GameObject prechildAB = Instantiate(Inst_Button, Vector3.zero, Quaternion.identity) as GameObject;
                prechildAB.transform.parent = NameChildButtonParent.transform;
                prechildAB.transform.localPosition = Vector3.zero;
                prechildAB.transform.localScale = Vector3.one;
                prechildAB.transform.localEulerAngles = Vector3.zero;
                prechildAB.transform.FindChild("Image").GetComponent<Image>().color = new Color32(0, 0, 0, 255);
                prechildAB.transform.FindChild("Name").GetComponent<Text>().text = abCatInfos[i].P_Children[j].P_Name;
                // The child suffix j counts within one root only, so children of different roots
                // can share a suffix.
                prechildAB.name = abCatInfos[i].P_Children[j].P_ID + "-" + abCatInfos[i].P_Children[j].P_Name + "_" + j;
                prechildAB.SetActive(false);

                mButton.ChildButton.Add(prechildAB.GetComponent<Button>());
                mButton.ChildID.Add(abCatInfos[i].P_Children[j].P_ID);
            }

            BuildSecondMenuController.instance.buildSecondMenuBtn.Add(preab.transform);

            // Added in loop order, so a root's position in Button_DataVRAB equals the index in its
            // name.
            SaveData.Button_DataVRAB.Add(mButton);
        }
    }

    /// <summary>
    /// 内容上移（不是整个父对象上移 是ContentABVR的上移）
    /// </summary>
    public void UpMove()
    {
        // Each call shifts the list content by 65 units on y; DownMove is the mirror. Only the
        // anchored y changes.
        ABContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(ABContent.GetComponent<RectTransform>().anchoredPosition.x, ABContent.GetComponent<RectTransform>().anchoredPosition.y + 65f);
    }

    /// <summary>
    /// 内容下移（不是整个父对象上移 是ContentABVR的上移）
    /// </summary>
    public void DownMove()
    {
        ABContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(ABContent.GetComponent<RectTransform>().anchoredPosition.x, ABContent.GetComponent<RectTransform>().anchoredPosition.y - 65f);
    }

    //一级按钮的回调
    public void VRABMainButtonClick(GameObject button)
    {
        // Takes the text after the last '_', so underscores inside the category name do not
        // matter; a name without a numeric suffix makes int.Parse throw.
        int index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        string rootid=button.name.Split('-')[0];

        // Hides the children of every other root and shows those of the clicked root, so only one
        // child group is visible at a time.
        for (int i = 0; i < SaveData.Button_DataVRAB.Count; i++)
        {
            if (i != index)
            {
                for (int j = 0; j < SaveData.Button_DataVRAB[i].ChildButton.Count; j++)
                {
                    SaveData.Button_DataVRAB[i].ChildButton[j].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int j = 0; j < SaveData.Button_DataVRAB[index].ChildButton.Count; j++)
                {
                    SaveData.Button_DataVRAB[index].ChildButton[j].gameObject.SetActive(true);
                }
            }
        }
    }

    //二级按钮的回调
    public void VRABTwoButtonClick(GameObject button)
    {
        int index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        // The part before the first '-' is the sub-category ID sent to the server.
        string childid = button.name.Split('-')[0];

        // Clearing before the request makes the response's indexes start at 0.
        VRABList.Clear();

        // These flags route the coming response through the first-load path of SetVRABValue.
        IsCNButtonClick = true;
        IsLoadDone = false;
        IsLoadNew = true;

        TbServerBridge.Singleton.Tb_GetABListFromCatId(childid, s_relationId);

        BuildFourMenuController.instance.ButtonCurIndex = -1;   //重新加载二级按钮后把目录四上次选中的按钮清空--以便记录此次选中的按钮
    }

    /// <summary>
    /// 根据二级目录ID获取部材列表
    /// </summary>
    private void onGetAbListFromCatId(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbMattOrTexABBasicInfo[] abInfo, int length)
    {
        if (reqState == RequestState.Complete && err == TbAbsoluteData.ErrType.Success)
        {
            // The existing count offsets the new page: with 20 items held and 10 received, the new
            // entries get Index 20 to 29.
            int firstCount = VRABList.Count;

            for (int i = 0; i < abInfo.Length; i++)
            {
                MatData data = new MatData();

                data.info = abInfo[i];
                data.Index = firstCount + i;
                data.RootID = null;
                data.ChildID = null;

                VRABList.Add(data);
            }

            // Raised before SetVRABValue, which acts only while this flag is set.
            IsGetAbListFromCatId = true;

            SetVRABValue();

        }
    }

    private void SetVRABValue()
    {
        // An empty list does nothing and leaves the flags set.
        if (VRABList.Count != 0)
        {
            if (IsGetAbListFromCatId && IsCNButtonClick)                                       //当点击二级按钮的时候
            {
                // First-load path: shows the content and its parent, resets the content's size and
                // position, and gives GridAndLoopOnABVR the item count before enabling it.
                ABContent.transform.parent.gameObject.SetActive(true);
                ABContent.SetActive(true);

                ABContent.transform.parent.localScale = Vector3.one;
                ABContent.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 0f);
                ABContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, 30f);
                ABContent.GetComponent<GridAndLoopOnABVR>().maxIndex = VRABList.Count;
                ABContent.GetComponent<GridAndLoopOnABVR>().enabled = true;

                // Clearing IsGetAbListFromCatId here also keeps the drag branch below from running
                // for the same response.
                IsGetAbListFromCatId = false;
                IsCNButtonClick = false;
            }
            // Next-page path: raises maxIndex to the new total and wakes the inactive cells.
            if (IsGetAbListFromCatId && IsCNButtonDrag)                                         //当向下滑动的时候
            {
                ABContent.GetComponent<GridAndLoopOnABVR>().maxIndex = VRABList.Count;

                for (int i = 0; i < ABContent.transform.childCount; i++)
                {
                    // The inactive cell at child position i is shown and filled from VRABList[i].
                    if (!ABContent.transform.GetChild(i).gameObject.activeSelf)
                    {
                        ABContent.transform.GetChild(i).gameObject.SetActive(true);
                        ABContent.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = VRABList[i].info.P_AB_Name;

                        ABContent.GetComponent<GridAndLoopOnABVR>().UpdateRectsize(ABContent.transform.GetChild(i).transform.localPosition);
                        Set_GetABListFromSupplier_Value(ABContent.transform.GetChild(i), ABContent.transform.GetChild(i).GetComponent<WhetherVisible>(), i, i, VRABList);
                    }
                }

                IsCNButtonDrag = false;
                IsGetAbListFromCatId = false;
            }
        }
    }

    /// <summary>
    /// 从服务器获取到数据后对AB包进行赋值
    /// </summary>
    /// <param name="mChild">父对象</param>
    /// <param name="Whether_Visible">脚本挂载在Content上判断物体是否在显示范围内</param>
    /// <param name="Index">父对象的索引</param>
    /// <param name="realIndex">真实索引</param>
    /// <param name="info">后台返回的物体数据</param>
    public void Set_GetABListFromSupplier_Value(Transform mChild, WhetherVisible Whether_Visible, int Index, int realIndex, List<MatData> info)
    {
        // Cleared first, so a reused cell shows no stale picture or name while its thumbnail
        // loads.
        mChild.GetComponent<VRGoodsListItem>().childImage.sprite = null;
        mChild.GetComponent<VRGoodsListItem>().childText.text = string.Empty;

        if (VRABList.Count != 0)
        {
            mChild.GetComponent<VRGoodsListItem>().childText.text = info[realIndex].info.P_AB_Name;

            // The coroutine receives realIndex and, when it ends, passes realIndex + 1 to the
            // grid.
            StartCoroutine(loadingpicOnABVR(info[realIndex].info.P_AB_ThumbURL, mChild.GetComponent<VRGoodsListItem>().childImage, realIndex));
        }
    }

    /// <summary>
    /// 响应 GridAndLoop 中的页面拖动事件
    /// </summary>
    public void ABButtonDrag(int index)
    {
        // Requests the next page when the grid reports the index six below the loaded count, for
        // example index 14 with 20 items held.
        if (VRABList.Count - 6 == index)           //当滑到最底下
        {
            IsCNButtonDrag = true;

            TbServerBridge.Singleton.Tb_GetABListFromCatId_WantNext(true);
        }
    }

    private IEnumerator loadingpicOnABVR(string url, Image picture, int index)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Tries the download up to four times: failures drop error_count 3, 2, 1, 0, and the
            // fourth failure sees 0 and breaks out.
            int error_count = 3;

            while (true)
            {
                using (WWW www = new WWW(url))
                {
                    yield return www;
                    if (www.error == null)
                    {
                        // On success the grid is advanced before the sprite is set; the sprite
                        // covers the whole texture, with its pivot at the bottom-left corner.
                        IsLoadDone = true;

                        GridAndLoopOnABVR.Instance.LoadItem(index + 1);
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

            // After the last failed try, the cell keeps the empty sprite set earlier, but the flag
            // and grid advance as on success.
            IsLoadDone = true;

            GridAndLoopOnABVR.Instance.LoadItem(index + 1);

            yield break;
        }
        else
        {
            // With no URL nothing is downloaded, but the grid is still passed the next index.
            IsLoadDone = true;

            GridAndLoopOnABVR.Instance.LoadItem(index + 1);
            yield break;
        }
    }
}
