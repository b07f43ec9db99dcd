/*
 * Builds and runs a catalogue side panel with four tabs: goods categories, collected items,
 * asset-bundle material categories, and supplier brands. All data comes through TbServerBridge.
 * Each tab follows the same path. A request returns a category tree, and a builder creates root
 * rows with hidden child rows recorded in a SaveData list. A root click toggles its children and
 * resizes the panel background. A child click empties the thumbnail grid, shows a mask and
 * requests page one; the response handler appends to that tab's data list and a SetXValue method
 * either enables the looping grid or fills pooled tiles after a drag-requested page. RootId,
 * ChildId, IsCNButtonClick and IsCNButtonDrag are shared by all tabs, and the panel references the
 * builders use are looked up in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;

/// <summary>
/// Scene component that owns the catalogue panel; the static Instance lets other components reach
/// its public data lists, flags and the Set_..._Value tile fillers.
/// </summary>
public class MainLogic : MonoBehaviour
{
    /// <summary>
    /// Assigned at the end of Awake, after every bridge event has been subscribed.
    /// </summary>
    public static MainLogic Instance;
    /// <summary>
    /// Header that shows the chosen brand's picture. Start looks it up at Tree/SpaceName, so any
    /// value set in the inspector is replaced.
    /// </summary>
    public GameObject SpaceName;
    /// <summary>
    /// Template for root category rows; each builder clones it once per top-level category.
    /// </summary>
    public GameObject Inst_RButton;
    /// <summary>
    /// Template for child category rows; clones start inactive and appear only when their root row
    /// is expanded.
    /// </summary>
    public GameObject Inst_CNButton;
    public GameObject Inst_TButton;

    /// <summary>
    /// Each tab has four references, all resolved in Start. The name panel has a BG child whose
    /// height tracks the visible rows, and a Grid under BG parents the rows. The texture panel is a
    /// ScrollRect, and its TextureBG child holds the pooled thumbnail tiles.
    /// </summary>
    public GameObject NamePanelOnGoods;
    public GameObject NameBG_GridOnGoods;
    public GameObject TexturePanelOnGoods;
    public GameObject TextureBGOnGoods;

    public GameObject NamePanelOnCollect;
    public GameObject NameBG_GridOnCollect;
    public GameObject TexturePanelOnCollect;
    public GameObject TextureBGOnCollect;

    public GameObject NamePanelOnAB;
    public GameObject NameBG_GridOnAB;
    public GameObject TexturePanelOnAB;
    public GameObject TextureBGOnAB;

    public GameObject NamePanelOnBrand;
    public GameObject NameBG_GridOnBrand;
    public GameObject TexturePanelOnBrand;
    public GameObject TextureBGOnBrand;
    /// <summary>
    /// The brand tab also has a picture wall of suppliers; its Grid child carries the
    /// GridAndLoopOnBrand component that ClickBrandPic queries.
    /// </summary>
    public GameObject PicPanelOnBrand;
    public GameObject PicPanel_GridOnBrand;

    /// <summary>
    /// Per-tab item lists filled by the list response handlers. Each entry's Index equals its
    /// position in the list, and the lists grow page by page when drag requests append more.
    /// </summary>
    public List<FBXData> FBX_DataGoods = new List<FBXData>();
    public List<FBXData> FBX_DataCollect = new List<FBXData>();
    /// <summary>
    /// Material/texture entries for the asset-bundle tab, cleared on each AB child click and on
    /// each AB menu rebuild that has categories.
    /// </summary>
    public List<MatData> Mat_Data = new List<MatData>();
    /// <summary>
    /// Supplier entries for the brand picture wall. The shown code only ever adds to it, so each
    /// supplier response, first or next page, extends the same list.
    /// </summary>
    public List<SuppliersPic> BrandList = new List<SuppliersPic>();
    public List<FBXData> FBX_DataBrand = new List<FBXData>();

    /// <summary>
    /// RootId and ChildId hold the root and child ids of the latest child click on any tab. Every
    /// list response stamps them onto each new entry, so entries carry the ids of whichever click
    /// set them last.
    /// </summary>
    string RootId = string.Empty;
    public string ChildId = string.Empty;
    public string argsItem;

    /// <summary>
    /// Each of these is set by its tab's list response and cleared by the SetXValue that consumes
    /// it. Combined with IsCNButtonClick or IsCNButtonDrag, it picks a first-page rebuild or a
    /// next-page fill.
    /// </summary>
    bool IsGetGoodListFromSupplier;
    bool IsGetCollectListFromSupplier;
    bool IsGetAbListFromCatId;
    bool IsGetBrandListFromSupplier;
    /// <summary>
    /// Both flags are shared by all four tabs. A child click sets IsCNButtonClick, and a drag that
    /// passes its count check sets IsCNButtonDrag. Whichever SetXValue handles the next non-empty
    /// response clears the flag it used.
    /// </summary>
    bool IsCNButtonClick;
    bool IsCNButtonDrag;
    public bool IsOnState;
    /// <summary>
    /// Set by the first supplier response and not reset anywhere here, so every later supplier
    /// response re-enables the picture wall grid.
    /// </summary>
    public bool IsGetSuppliersList;

    /// <summary>
    /// Set by BrandButtonDrag so the next supplier response also fills picture-wall tiles that are
    /// still inactive; SetSupplierPicValue clears it after that fill.
    /// </summary>
    bool IsDragPicBrand;

    /// <summary>
    /// Bridge singleton captured in Awake. Every server request goes through it, and results come
    /// back through the static events subscribed in Awake.
    /// </summary>
    TbServerBridge _sb;

    /// <summary>
    /// Each child click sets IsLoadNew true and IsLoadDone false. LoadImage sets IsLoadDone true at
    /// every exit, whether the image loaded, failed or had no url.
    /// </summary>
    public bool IsLoadNew = true;
    public bool IsLoadDone;

    public Image BrandSpace;

    /// <summary>
    /// Open-state flags for the thumbnail panels, set to true by each tab's child click.
    /// </summary>
    public bool IsShowOnGoods;
    public bool IsShowOnCollect;
    public bool IsShowOnAB;
    public bool IsClickBrandPic;
    public bool IsShowOnBrand;

    /// <summary>
    /// Total item counts the server reports with each page (the length argument). Each child click
    /// resets its tab's count to zero before sending the request.
    /// </summary>
    public int GoodsListCount;
    public int CollectListCount;
    public int ABListCount;
    public int BrandListCount;


    private string _vipId;

    /// <summary>
    /// Every read and every write of this property is written to the error log together with the
    /// value.
    /// </summary>
    public string vipId
    {
        get
        {
            Debug.LogError("获取VIPID=" + _vipId);
            return _vipId;
        }
        set
        {
            Debug.LogError("设置VIPID=" + value);
            _vipId = value;
        }
    }


    /// <summary>
    /// For each tab, the LastText field holds the Text of the selected child row, so the next click
    /// can restore its idle colour and re-enable its button. The paired Id field holds that row's
    /// root id; a root collapse compares against it to decide whether to close the thumbnail panel.
    /// </summary>
    GameObject CollectLastText;
    string CollectId;
    GameObject AbLastText;
    string ABId;
    GameObject GoodsLastText;
    string GoodsId;
    /// <summary>
    /// Relation id from the last CallRelationToABCat. It is sent again with every AB list request
    /// from ABButtonClick.
    /// </summary>
    string MyRelationId = string.Empty;
    /// <summary>
    /// SupplierId is the brand currently chosen. oldSupperId is the brand whose categories were
    /// last requested; when they match, a repeated pick skips the menu rebuild.
    /// </summary>
    string SupplierId;
    private string oldSupperId;

    GameObject BrandLastText;
    string BrandId;

    List<GameObject> listRButton;

    /// <summary>
    /// Subscribes nine static bridge events. Because the events are static, OnDestroy must remove
    /// the same handlers, or the bridge would keep invoking methods on a destroyed component.
    /// </summary>
    void Awake()
    {
        _sb = TbServerBridge.Singleton;
        TbServerBridge._onGetSpaceToGdCat += onGetSpaceToGdCat;
        TbServerBridge._onGetGoodListFromSupplier += onGetGoodListFromSupplier;
        TbServerBridge._onGetRelationToABCategory += onGetRelationToAbCategory;
        TbServerBridge._onGetABListFromCatId += onGetAbListFromCatId;
        TbServerBridge._onGetCollectCategories += onGetCollectCategories;
        TbServerBridge._onGetCollectListFromSupplier += onGetCollectListFromSupplier;
        TbServerBridge._onGetSuppliersList += OnGetSuppliersList;
        TbServerBridge._onGetSupplierCategories += OnGetSupplierCategories;
        TbServerBridge._onGetBrandListFromSupplier += OnGetBrandListFromSupplier;
        Instance = this;
    }

    /// <summary>
    /// Mirrors Awake exactly; any handler added there needs a matching removal here.
    /// </summary>
    void OnDestroy()
    {
        TbServerBridge._onGetSpaceToGdCat -= onGetSpaceToGdCat;
        TbServerBridge._onGetGoodListFromSupplier -= onGetGoodListFromSupplier;
        TbServerBridge._onGetRelationToABCategory -= onGetRelationToAbCategory;
        TbServerBridge._onGetABListFromCatId -= onGetAbListFromCatId;
        TbServerBridge._onGetCollectCategories -= onGetCollectCategories;
        TbServerBridge._onGetCollectListFromSupplier -= onGetCollectListFromSupplier;
        TbServerBridge._onGetSuppliersList -= OnGetSuppliersList;
        TbServerBridge._onGetSupplierCategories -= OnGetSupplierCategories;
        TbServerBridge._onGetBrandListFromSupplier -= OnGetBrandListFromSupplier;
    }

    IEnumerator LoadImage(string url, Image picture, int index, Action<int> action)
    {
        // A null or empty url skips loading entirely but still marks the load done and reports to
        // the callback.
        if (!string.IsNullOrEmpty(url))
        {
            if (!File.Exists(Application.persistentDataPath + "/" + url.GetHashCode()))
            {
                // Each branch allows up to four attempts. The counter goes 3 → 2 → 1 → 0 after the
                // first three failures, and the fourth failure meets the <= 0 check and breaks.
                var error_count = 3;
                while (true)
                {
                    using (WWW www = new WWW(url))
                    {
                        // Yielding on the WWW suspends until the request finishes; a null error
                        // means the texture is usable.
                        yield return www;
                        if (www.error == null)
                        {
                            IsLoadDone = true;
                            // The callback gets index + 1 before the sprite is assigned. Every
                            // exit of this coroutine makes this call exactly once, so the caller's
                            // sequence advances even after a failed or empty load.
                            action(index + 1);
                            // The rect covers the whole texture, and pivot (0,0) anchors the
                            // sprite at its bottom-left corner.
                            picture.sprite = Sprite.Create(www.texture,
                                new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
                            // Only network downloads are re-encoded as JPG and written to disk, so
                            // later requests for the same url take the file branch.
                            byte[] jpgData = www.texture.EncodeToJPG();
                            File.WriteAllBytes(Application.persistentDataPath + "/" + url.GetHashCode(), jpgData);
                            // loadFinish counts successful loads from both branches; Clean reads
                            // it right after the increment.
                            loadFinish++;
                            Clean();
                            yield break;
                        }
                    }
                    if (error_count <= 0)
                    {
                        break;
                    }
                    error_count--;
                }
                // Reached once all attempts have failed. The picture keeps the sprite it had,
                // which the tile fillers set to null before starting this coroutine.
                IsLoadDone = true;
                action(index + 1);
            }
            else
            {
                var error_count = 3;
                while (true)
                {
                    using (WWW www = new WWW("file:///" + Application.persistentDataPath + "/" + url.GetHashCode()))
                    {
                        yield return www;
                        if (www.error == null)
                        {
                            IsLoadDone = true;
                            action(index + 1);
                            picture.sprite = Sprite.Create(www.texture,
                                new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
                            loadFinish++;
                            Clean();
                            yield break;
                        }
                    }
                    if (error_count <= 0)
                    {
                        break;
                    }
                    error_count--;
                }
                // Cache read failed on every attempt; completion is still reported so the callback
                // sequence continues.
                IsLoadDone = true;
                action(index + 1);
            }
        }
        else
        {
            IsLoadDone = true;
            action(index + 1);
        }
    }

    /// <summary>
    /// Count of successful image loads over this component's life; it is never reset.
    /// </summary>
    int loadFinish;

    /// <summary>
    /// Unloads unused assets only when loadFinish is a multiple of 30, that is after the 30th,
    /// 60th, 90th successful load, and so on.
    /// </summary>
    void Clean()
    {
        if (loadFinish % 30 == 0)
        {
           Resources.UnloadUnusedAssets();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Resolves every panel reference by a fixed hierarchy path under this transform. Renaming
        // or moving any of these children in the scene makes FindChild return null and the
        // following .gameObject access throw.
        SpaceName = transform.FindChild("Tree/SpaceName").gameObject;
        BrandSpace = SpaceName.transform.FindChild("Image/pic").GetComponent<Image>();
        // Clicking the brand header's parent button returns to the supplier picture wall through
        // SpaceNameBack.
        BrandSpace.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(SpaceNameBack);
        TextureBGOnGoods = transform.FindChild("Tree/TexturePanel_Goods/TextureBG").gameObject;
        TexturePanelOnGoods = transform.FindChild("Tree/TexturePanel_Goods").gameObject;
        NameBG_GridOnGoods = transform.FindChild("Tree/NamePanel_Goods/BG/Grid").gameObject;
        NamePanelOnGoods = transform.FindChild("Tree/NamePanel_Goods").gameObject;
        // The goods, collect and AB thumbnail panels start hidden; only a child click shows them.
        TexturePanelOnGoods.SetActive(false);
        TextureBGOnGoods.SetActive(false);

        TextureBGOnCollect = transform.FindChild("Tree/TexturePanel_Collect/TextureBG").gameObject;
        TexturePanelOnCollect = transform.FindChild("Tree/TexturePanel_Collect").gameObject;
        NameBG_GridOnCollect = transform.FindChild("Tree/NamePanel_Collect/BG/Grid").gameObject;
        NamePanelOnCollect = transform.FindChild("Tree/NamePanel_Collect").gameObject;
        TexturePanelOnCollect.SetActive(false);
        TextureBGOnCollect.SetActive(false);

        TextureBGOnAB = transform.FindChild("Tree/TexturePanel_AB/TextureBG").gameObject;
        TexturePanelOnAB = transform.FindChild("Tree/TexturePanel_AB").gameObject;
        NameBG_GridOnAB = transform.FindChild("Tree/NamePanel_AB/BG/Grid").gameObject;
        NamePanelOnAB = transform.FindChild("Tree/NamePanel_AB").gameObject;
        TexturePanelOnAB.SetActive(false);
        TextureBGOnAB.SetActive(false);

        NamePanelOnBrand = transform.FindChild("Tree/NamePanel_Brand").gameObject;
        NameBG_GridOnBrand = transform.FindChild("Tree/NamePanel_Brand/BG/Grid").gameObject;
        TextureBGOnBrand = transform.FindChild("Tree/TexturePanel_Brand/TextureBG").gameObject;
        TexturePanelOnBrand = transform.FindChild("Tree/TexturePanel_Brand").gameObject;
        PicPanelOnBrand = transform.FindChild("Tree/PicPanel_Brand").gameObject;
        PicPanel_GridOnBrand = transform.FindChild("Tree/PicPanel_Brand/Grid").gameObject;

        // MainButton starts at x = 300, the position used whenever a goods, collect or brand
        // thumbnail panel is closed; child clicks on those tabs move it to 780.
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0, 0);
    }

    void Update()
    {
    }

    /// <summary>
    /// Tears down existing collect rows and data before requesting the category tree.
    /// GreatCollectButton runs the same teardown again when the reply arrives.
    /// </summary>
    public void CallSpaceToCollectCat()
    {
        if (SaveData.Button_DataCollect.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataCollect.Count; i++)
            {
                Destroy(SaveData.Button_DataCollect[i].RootButton.gameObject);
                for (int j = 0; j < SaveData.Button_DataCollect[i].ChildButton.Count; j++)
                {
                    Destroy(SaveData.Button_DataCollect[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataCollect.Clear();
        }
        if (FBX_DataCollect.Count > 0)
        {
            FBX_DataCollect.Clear();
        }
        _sb.Tb_GetCollectCategories();
    }

    /// <summary>
    /// Only a completed, error-free reply builds rows; on failure the collect menu stays as
    /// CallSpaceToCollectCat left it.
    /// </summary>
    void onGetCollectCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            GreatCollectButton(returnJsonString);
        }
    }

    /// <summary>
    /// Builds the collect menu synchronously from a JSON array. Each element has id, name and an
    /// s_list of children, each with its own id and name. Roots are shown and children stay hidden
    /// until their root is clicked.
    /// </summary>
    void GreatCollectButton(string TextJson)
    {
        // BG height resets to -800 and later grows by 100 per root; for example, 5 roots give -800
        // + 500 = -300. Root clicks then add or remove 100 per child.
        NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250, -800);
        if (SaveData.Button_DataCollect.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataCollect.Count; i++)
            {
                Destroy(SaveData.Button_DataCollect[i].RootButton.gameObject);
                for (int j = 0; j < SaveData.Button_DataCollect[i].ChildButton.Count; j++)
                {
                    Destroy(SaveData.Button_DataCollect[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataCollect.Clear();
        }
        if (FBX_DataCollect.Count > 0)
        {
            FBX_DataCollect.Clear();
        }

        var childname = SimpleJSON.JSONNode.Parse(TextJson);
        for (int i = 0; i < childname.Count; i++)
        {
            var itemname = childname[i]["s_list"];
            // Instantiated at the origin and then reparented, with local position and scale reset
            // so the grid layout under the parent decides placement.
            GameObject item = Instantiate(Inst_RButton, Vector3.zero, Quaternion.identity) as GameObject;
            item.transform.parent = NameBG_GridOnCollect.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.FindChild("Name").GetComponent<Text>().text = childname[i]["name"].Value;
            // The name encodes id, display name and position. For example, id 12, name Sofa and
            // index 3 give "12-Sofa_3". A root click parses the text after the last '_' to find
            // this row in Button_DataCollect, and the text before the first '-' as its id.
            item.name = childname[i]["id"] + "-" + childname[i]["name"].Value + "_" + i;
            item.SetActive(true);
            // item is a fresh local in each iteration, so every lambda refers to its own root
            // button.
            item.GetComponent<Button>().onClick.AddListener(() => { CollectRButtonClick(item.GetComponent<Button>()); });
            ButtonData TempButton = new ButtonData();
            TempButton.RootButton = item.GetComponent<Button>();
            TempButton.ID = childname[i]["id"];
            TempButton.ChildButton = new List<Button>();
            TempButton.ChildID = new List<string>();
            for (int j = 0; j < itemname.Count; j++)
            {
                GameObject Citem = Instantiate(Inst_CNButton, Vector3.zero, Quaternion.identity) as GameObject;
                Citem.transform.parent = NameBG_GridOnCollect.transform;
                Citem.transform.localPosition = Vector3.zero;
                Citem.transform.localScale = Vector3.one;
                Citem.transform.FindChild("Text").GetComponent<Text>().text = itemname[j]["name"].Value;
                Citem.name = itemname[j]["id"] + "-" + itemname[j]["name"].Value + "_" + j;
                Citem.SetActive(false);
                TempButton.ChildButton.Add(Citem.GetComponent<Button>());
                TempButton.ChildID.Add(itemname[j]["id"]);
                // Copies are taken inside the inner loop so each closure keeps its own pair. The
                // for-loop variables i and j are shared across iterations, and reading them inside
                // the lambda would give their final values.
                string childId = itemname[j]["id"];
                string rootId = childname[i]["id"];
                Citem.GetComponent<Button>().onClick.AddListener(() => { CollectButtonClick(Citem.GetComponent<Button>(), rootId, childId, null, null); });
            }
            // The row's position in Button_DataCollect equals i, which matches the suffix written
            // into the root's name.
            SaveData.Button_DataCollect.Add(TempButton);
        }
        // Counts only roots, because all child rows were created inactive.
        NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
            NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
            100 * SaveData.Button_DataCollect.Count);
    }

    //按钮触发
    public void CollectRButtonClick(Button button)
    {
        // Index must be a valid position in Button_DataCollect. CID is everything before the first
        // '-', which is the root's id.
        int Index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        string CID = button.name.Split('-')[0];

        // A root with no children does nothing when clicked.
        if (SaveData.Button_DataCollect[Index].ChildButton.Count != 0)
        {
            for (int i = 0; i < SaveData.Button_DataCollect[Index].ChildButton.Count; i++)
            {
                // Toggles each child and moves it right below the root. With the root at sibling
                // index 4, its three children land at 5, 6 and 7, so an open group stays
                // contiguous in the grid.
                SaveData.Button_DataCollect[Index].ChildButton[i].gameObject.SetActive(!SaveData.Button_DataCollect[Index].ChildButton[i].gameObject.activeSelf);
                SaveData.Button_DataCollect[Index].ChildButton[i].transform.SetSiblingIndex(button.transform.GetSiblingIndex() + (i + 1));
            }

            // The first child's new state tells whether the group just opened or closed. Opening
            // adds 100 per child to the BG height and closing removes the same amount, so a group
            // of 3 changes it by 300 each way.
            if (SaveData.Button_DataCollect[Index].ChildButton[0].gameObject.activeSelf)
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = Color.white;
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(false);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(true);
                NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
                    NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
                    100 * SaveData.Button_DataCollect[Index].ChildButton.Count);
            }
            else
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(true);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(false);
                NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(
                    250,
                        NamePanelOnCollect.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y -
                        100 * SaveData.Button_DataCollect[Index].ChildButton.Count);


                // Collapsing the group that holds the selected child also closes the thumbnail
                // panel, moves MainButton back to 300, and restores the selected row's idle colour
                // and button.
                if (CID == CollectId)
                {
                    IsShowOnCollect = false;
                    TexturePanelOnCollect.SetActive(false);
                    CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0, 0);
                    if (CollectLastText != null)
                    {
                        CollectLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                        CollectLastText.transform.parent.GetComponent<Button>().enabled = true;
                    }
                }
            }
        }
    }

    //按钮触发
    public void CollectButtonClick(Button button, string rootId, string categoryId, string supplierId, string wkId)
    {
        // Selects a collect child and starts a first-page load for categoryId; supplierId and wkId
        // are not used by this tab.
        IsLoadDone = false;
        IsLoadNew = true;
        CollectId = rootId;

        // The previous selection goes back to its idle colour and is re-enabled. The new one is
        // disabled, so clicking the selected row again has no effect until another row is picked.
        if (CollectLastText != null)
        {
            CollectLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            CollectLastText.transform.parent.GetComponent<Button>().enabled = true;
        }
        CollectLastText = button.gameObject.transform.FindChild("Text").gameObject;
        button.enabled = false;
        CollectLastText.GetComponent<Text>().color = new Color32(250, 192, 61, 255);
        // StopMovement halts any inertia scroll left over from the previous list before the tiles
        // are emptied.
        TexturePanelOnCollect.GetComponent<ScrollRect>().StopMovement();
        TexturePanelOnCollect.SetActive(true);
        IsShowOnCollect = true;
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(780, 0, 0);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(true);
        // If the grid component already has an Instance, its pooled mChild tiles are reset.
        // Otherwise the raw children of TextureBGOnCollect are reset. Either way the tiles end up
        // blank and inactive.
        if (GridAndLoopOnCollect.Instance != null)
        {
            for (int i = 0; i < GridAndLoopOnCollect.Instance.mChild.Count; i++)
            {
                GridAndLoopOnCollect.Instance.mChild[i].GetComponent<DragInstanceButton>().childImage.sprite = null;
                GridAndLoopOnCollect.Instance.mChild[i].GetComponent<DragInstanceButton>().childText.text = string.Empty;
                GridAndLoopOnCollect.Instance.mChild[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < TextureBGOnCollect.transform.childCount; i++)
            {
                TextureBGOnCollect.transform.GetChild(i).FindChild("Text").GetComponent<Text>().text = string.Empty;
                TextureBGOnCollect.transform.GetChild(i).FindChild("Image").transform.GetComponent<Image>().sprite =
                    null;
                TextureBGOnCollect.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Marks the next collect response as a first page for SetCollectValue.
        IsCNButtonClick = true;
        Debug.LogError(rootId);
        Debug.LogError(categoryId);
        FBX_DataCollect.Clear();
        // StopAllCoroutines stops every coroutine this component started, including thumbnail
        // loads for the previous list, so none of them assigns a sprite into the emptied tiles.
        StopAllCoroutines();
        Resources.UnloadUnusedAssets();
        CollectListCount = 0;
        // The response handler stamps ChildId and RootId onto each entry, so both must be set by
        // the time the reply is handled.
        _sb.Tb_GetCollectListFromSupplier(categoryId);
        ChildId = categoryId;
        RootId = rootId;
    }


    /// <summary>
    /// Appends a page. New entries get Index = previous count + i, so with 20 already loaded, a
    /// page of 20 receives indices 20 through 39. The length argument is the server's total, stored
    /// in CollectListCount. A failed request only hides the mask.
    /// </summary>
    void onGetCollectListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            int Length = FBX_DataCollect.Count;
            for (int i = 0; i < goodsInfo.Length; i++)
            {
                FBXData Temp = new FBXData();
                Temp.info = goodsInfo[i];
                Temp.Index = Length + i;
                Temp.RootID = RootId;
                Temp.ChildID = ChildId;
                FBX_DataCollect.Add(Temp);
            }
            CollectListCount = length;
            IsGetCollectListFromSupplier = true;
            SetCollectValue();
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }

    /// <summary>
    /// With data present, a first-page response enables the looping grid with maxIndex equal to the
    /// entry count, and a drag response raises maxIndex and fills the inactive tiles. An empty list
    /// only hides the mask and leaves both flags set.
    /// </summary>
    void SetCollectValue()
    {
        if (FBX_DataCollect.Count != 0)
        {
            // The first branch clears IsGetCollectListFromSupplier, so the two branches never both
            // run for one response.
            if (IsGetCollectListFromSupplier && IsCNButtonClick)
            {
                TextureBGOnCollect.gameObject.SetActive(true);
                TextureBGOnCollect.GetComponent<GridAndLoopOnCollect>().maxIndex = FBX_DataCollect.Count;
                TextureBGOnCollect.GetComponent<GridAndLoopOnCollect>().enabled = true;
                CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
                IsGetCollectListFromSupplier = false;
                IsCNButtonClick = false;
            }
            if (IsGetCollectListFromSupplier && IsCNButtonDrag)
            {
                TextureBGOnCollect.GetComponent<GridAndLoopOnCollect>().maxIndex = FBX_DataCollect.Count;
                // Each inactive child at position i is filled with entry i, and the grid updates
                // its rect size from that tile's local position.
                for (int i = 0; i < TextureBGOnCollect.transform.childCount; i++)
                {
                    if (!TextureBGOnCollect.transform.GetChild(i).gameObject.activeSelf)
                    {
                        TextureBGOnCollect.transform.GetChild(i).gameObject.SetActive(true);
                        TextureBGOnCollect.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = FBX_DataCollect[i].info.Name;
                        TextureBGOnCollect.GetComponent<GridAndLoopOnCollect>().UpdateRectsize(TextureBGOnCollect.transform.GetChild(i).transform.localPosition);
                        Set_GeColldectListFromSupplier_Value(TextureBGOnCollect.transform.GetChild(i), TextureBGOnCollect.transform.GetChild(i).GetComponent<WhetherVisible>(), i, i, FBX_DataCollect);
                    }
                }
                IsCNButtonDrag = false;
                IsGetCollectListFromSupplier = false;
            }
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }
    /// <summary>
    /// Resets a tile, then, when any collect data exists, sets its text from info[realIndex] and
    /// starts the thumbnail load. The Index and Whether_Visible parameters are not read here.
    /// </summary>
    public void Set_GeColldectListFromSupplier_Value(Transform mChild, WhetherVisible Whether_Visible, int Index, int realIndex, List<FBXData> info)
    {
        mChild.GetComponent<DragInstanceButton>().childImage.sprite = null;
        mChild.GetComponent<DragInstanceButton>().childText.text = string.Empty;
        if (FBX_DataCollect.Count != 0)
        {
            mChild.GetComponent<DragInstanceButton>().childText.text = info[realIndex].info.Name;
            // LoadImage hands realIndex + 1 back to the collect grid's LoadItem when it finishes,
            // whatever the outcome.
            StartCoroutine(LoadImage(info[realIndex].info.ThumbUrl, mChild.GetComponent<DragInstanceButton>().childImage, realIndex, GridAndLoopOnCollect.Instance.LoadItem));
        }
    }

    /// <summary>
    /// A next page is requested only once at least 20 entries are loaded; with 19 or fewer, a drag
    /// does nothing.
    /// </summary>
    public void CollectButtonDrag()
    {
        if (FBX_DataCollect.Count >= 20)
        {
            IsCNButtonDrag = true;
            _sb.Tb_GetCollectListFromSupplier_WantNext(true);
        }
    }

    /// <summary>
    /// Stores the relation id so later AB list requests can send it, then asks for that relation's
    /// AB categories.
    /// </summary>
    public void CallRelationToABCat(string relationId)
    {
        MyRelationId = relationId;
        _sb.Tb_RelationToABCategory(relationId);
    }

    void onGetRelationToAbCategory(RequestState reqState, TbAbsoluteData.ErrType err, string msg,
        TbAbCategoryInfoLite[] abCatInfos)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            // Building runs as a coroutine so the rows are created over several frames.
            StartCoroutine(GreatAssetsBundleButton(abCatInfos));
        }
    }

    /// <summary>
    /// Rebuilds the AB menu from the typed category array. An empty array skips the teardown and
    /// build, so the old rows stay and BG is resized to -800 plus 100 per remaining root.
    /// </summary>
    public IEnumerator GreatAssetsBundleButton(TbAbCategoryInfoLite[] abCatInfos)
    {
        NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250, -800);
        if (abCatInfos.Length > 0)
        {
            if (SaveData.Button_DataAB.Count > 0)
            {
                for (int i = 0; i < SaveData.Button_DataAB.Count; i++)
                {
                    // Handlers are removed from each Button2 before its object is destroyed.
                    SaveData.Button_DataAB[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        OnABRButtonClick;
                    Destroy(SaveData.Button_DataAB[i].RootButton.gameObject);
                    for (int j = 0; j < SaveData.Button_DataAB[i].ChildButton.Count; j++)
                    {
                        SaveData.Button_DataAB[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>()
                            .onClickWithArg -= OnABButtonClick;
                        Destroy(SaveData.Button_DataAB[i].ChildButton[j].gameObject);
                    }
                }
                SaveData.Button_DataAB.Clear();
            }
            // Destroy takes effect at the end of the frame, so waiting one frame lets the old rows
            // leave the grid before new ones are added.
            yield return null;
            if (Mat_Data.Count > 0)
            {
                Mat_Data.Clear();
            }
            for (int i = 0; i < abCatInfos.Length; i++)
            {
                GameObject item = Instantiate(Inst_RButton, Vector3.zero, Quaternion.identity) as GameObject;
                // One frame passes per root and per child created, so 5 roots with 4 children each
                // take 25 frames.
                yield return null;
                item.transform.parent = NameBG_GridOnAB.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.FindChild("Name").GetComponent<Text>().text = abCatInfos[i].P_Name;
                // Same naming scheme as the other menus; the root's suffix is its position in
                // Button_DataAB.
                item.name = abCatInfos[i].P_ID + "-" + abCatInfos[i].P_Name + "_" + i;
                item.SetActive(true);
                item.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += OnABRButtonClick;
                ButtonData TempButton = new ButtonData();
                TempButton.RootButton = item.GetComponent<Button>();
                TempButton.ID = abCatInfos[i].P_ID;
                TempButton.ChildButton = new List<Button>();
                TempButton.ChildID = new List<string>();

                for (int j = 0; j < abCatInfos[i].P_Children.Length; j++)
                {
                    GameObject Citem = Instantiate(Inst_CNButton, Vector3.zero, Quaternion.identity) as GameObject;
                    yield return null;
                    Citem.transform.parent = NameBG_GridOnAB.transform;
                    Citem.transform.localPosition = Vector3.zero;
                    Citem.transform.localScale = Vector3.one;
                    Citem.transform.FindChild("Text").GetComponent<Text>().text = abCatInfos[i].P_Children[j].P_Name;
                    Citem.name = abCatInfos[i].P_Children[j].P_ID + "-" + abCatInfos[i].P_Children[j].P_Name + "_" + j;
                    Citem.SetActive(false);
                    TempButton.ChildButton.Add(Citem.GetComponent<Button>());
                    TempButton.ChildID.Add(abCatInfos[i].P_Children[j].P_ID);
                    var childId = abCatInfos[i].P_Children[j].P_ID;
                    var rootId = abCatInfos[i].P_ID;

                    // The root and child ids are stored on the Button2 args and return through
                    // OnABButtonClick when the row is clicked.
                    Citem.GetComponent<UnityEngine.UI.Button2>().args = new ButtonArgs2(rootId, childId);
                    Citem.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += OnABButtonClick;
                }
                SaveData.Button_DataAB.Add(TempButton);
            }
        }
        NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
            NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
            100 * SaveData.Button_DataAB.Count);
    }

    /// <summary>
    /// Unpacks the ButtonArgs2 and passes its id and str on as the root id and category id.
    /// </summary>
    private void OnABButtonClick(Button sender, object args)
    {
        var temp = (ButtonArgs2) args;
        ABButtonClick(sender, temp.id, temp.str);
    }

    /// <summary>
    /// The args are ignored; the root click only needs the sender, whose name carries its index and
    /// id.
    /// </summary>
    private void OnABRButtonClick(Button sender, object args)
    {
        ABRButtonClick(sender);
    }

    //按钮触发
    public void ABRButtonClick(Button button)
    {
        // Same index and id parsing as the collect root click; Index must be a valid position in
        // Button_DataAB.
        int Index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        string CID = button.name.Split('-')[0];

        if (SaveData.Button_DataAB[Index].ChildButton.Count != 0)
        {
            for (int i = 0; i < SaveData.Button_DataAB[Index].ChildButton.Count; i++)
            {
                // Toggles each child and places it right after the root, keeping the open group
                // contiguous.
                SaveData.Button_DataAB[Index].ChildButton[i].gameObject.SetActive(!SaveData.Button_DataAB[Index].ChildButton[i].gameObject.activeSelf);
                SaveData.Button_DataAB[Index].ChildButton[i].transform.SetSiblingIndex(button.transform.GetSiblingIndex() + (i + 1));
            }

            // Opening adds 100 per child to the BG height; closing removes the same amount.
            if (SaveData.Button_DataAB[Index].ChildButton[0].gameObject.activeSelf)
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = Color.white;
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(false);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(true);
                NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
                    NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
                    100 * SaveData.Button_DataAB[Index].ChildButton.Count);
            }
            else
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(true);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(false);
                NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(
                    250,
                    NamePanelOnAB.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y -
                    100 * SaveData.Button_DataAB[Index].ChildButton.Count);


                // Collapsing the group of the selected child closes the AB thumbnail panel and
                // moves Finish back to x = 350. MainButton and IsShowOnAB are left as they are on
                // this path.
                if (CID == ABId)
                {
                    TexturePanelOnAB.SetActive(false);
                    NamePanelOnAB.transform.FindChild("Finish").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(350, 199, 0);
                    if (AbLastText != null)
                    {
                        AbLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                        AbLastText.transform.parent.GetComponent<Button>().enabled = true;
                    }
                }
            }
        }
    }

    //按钮触发
    public void ABButtonClick(Button button, string rootId, string categoryId)
    {
        // Selects an AB child. This tab hides MainButton entirely instead of moving it, moves
        // Finish to x = 830, and sends MyRelationId with the list request.
        IsLoadDone = false;
        IsLoadNew = true;
        ABId = rootId;

        if (AbLastText != null)
        {
            AbLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            AbLastText.transform.parent.GetComponent<Button>().enabled = true;
        }
        AbLastText = button.gameObject.transform.FindChild("Text").gameObject;
        button.enabled = false;

        AbLastText.GetComponent<Text>().color = new Color32(250, 192, 61, 255);
        TexturePanelOnAB.GetComponent<ScrollRect>().StopMovement();
        TexturePanelOnAB.SetActive(true);
        IsShowOnAB = true;
        NamePanelOnAB.transform.FindChild("Finish").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(830, 199, 0);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").gameObject.SetActive(false);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(true);

        // Emptying Mat_Data before the request makes the response's Index values start at 0.
        Mat_Data.Clear();
        // Resets whichever tile set exists, grid pool or raw children, to blank and inactive.
        if (GridAndLoopOnAB.Instance != null)
        {
            for (int i = 0; i < GridAndLoopOnAB.Instance.mChild.Count; i++)
            {
                GridAndLoopOnAB.Instance.mChild[i].GetComponent<ShowColorMatButton>().childImage.sprite = null;
                GridAndLoopOnAB.Instance.mChild[i].GetComponent<ShowColorMatButton>().childText.text = string.Empty;
                GridAndLoopOnAB.Instance.mChild[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < TextureBGOnAB.transform.childCount; i++)
            {
                TextureBGOnAB.transform.GetChild(i).FindChild("Text").GetComponent<Text>().text = string.Empty;
                TextureBGOnAB.transform.GetChild(i).FindChild("Image").transform.GetComponent<Image>().sprite =
                    null;
                TextureBGOnAB.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        Debug.LogError(rootId);
        Debug.LogError(categoryId);
        Debug.LogError(MyRelationId);
        // Stops every coroutine on this component, including AB thumbnail loads still running for
        // the previous category.
        StopAllCoroutines();
        Resources.UnloadUnusedAssets();
        ABListCount = 0;
        _sb.Tb_GetABListFromCatId(categoryId, MyRelationId);
        // RootId and ChildId are read by onGetAbListFromCatId when it stamps the new entries.
        RootId = rootId;
        ChildId = categoryId;
        IsCNButtonClick = true;
    }

    /// <summary>
    /// Appends a page of AB entries with Index continuing from the current count; a failed request
    /// only hides the mask.
    /// </summary>
    void onGetAbListFromCatId(RequestState reqState, TbAbsoluteData.ErrType err,
        string msg, TbMattOrTexABBasicInfo[] abInfo, int length)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            int Length = Mat_Data.Count;
            for (int i = 0; i < abInfo.Length; i++)
            {
                MatData Temp = new MatData();
                Temp.info = abInfo[i];
                Temp.Index = Length + i;
                Temp.RootID = RootId;
                Temp.ChildID = ChildId;
                Mat_Data.Add(Temp);
            }


            ABListCount = length;
            IsGetAbListFromCatId = true;
            SetABValue();
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }

    /// <summary>
    /// Same two-path logic as SetCollectValue, using Mat_Data, the AB grid and the AB tiles.
    /// </summary>
    void SetABValue()
    {
        if (Mat_Data.Count != 0)
        {
            if (IsGetAbListFromCatId && IsCNButtonClick)
            {
                TextureBGOnAB.gameObject.SetActive(true);
                TextureBGOnAB.GetComponent<GridAndLoopOnAB>().maxIndex = Mat_Data.Count;
                TextureBGOnAB.GetComponent<GridAndLoopOnAB>().enabled = true;
                CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
                IsGetAbListFromCatId = false;
                IsCNButtonClick = false;
            }
            if (IsGetAbListFromCatId && IsCNButtonDrag)
            {
                TextureBGOnAB.GetComponent<GridAndLoopOnAB>().maxIndex = Mat_Data.Count;
                for (int i = 0; i < TextureBGOnAB.transform.childCount; i++)
                {
                    if (!TextureBGOnAB.transform.GetChild(i).gameObject.activeSelf)
                    {
                        TextureBGOnAB.transform.GetChild(i).gameObject.SetActive(true);
                        // Tile position i receives Mat_Data entry i.
                        TextureBGOnAB.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = Mat_Data[i].info.P_AB_Name;
                        TextureBGOnAB.GetComponent<GridAndLoopOnAB>().UpdateRectsize(TextureBGOnAB.transform.GetChild(i).transform.localPosition);
                        Set_GetAbListFromCatId_Value(TextureBGOnAB.transform.GetChild(i), TextureBGOnAB.transform.GetChild(i).GetComponent<WhetherVisible>(), i, i, Mat_Data);
                    }
                }
                IsCNButtonDrag = false;
                IsGetAbListFromCatId = false;
            }
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }
    /// <summary>
    /// Resets a tile, then fills its name from P_AB_Name and loads P_AB_ThumbURL when any AB data
    /// exists.
    /// </summary>
    public void Set_GetAbListFromCatId_Value(Transform mChild, WhetherVisible Whether_Visible, int Index, int realIndex, List<MatData> info)
    {
        mChild.GetComponent<ShowColorMatButton>().childImage.sprite = null;
        mChild.GetComponent<ShowColorMatButton>().childText.text = string.Empty;
        if (Mat_Data.Count != 0)
        {
            mChild.GetComponent<ShowColorMatButton>().childText.text = info[realIndex].info.P_AB_Name;
            StartCoroutine(LoadImage(info[realIndex].info.P_AB_ThumbURL, mChild.GetComponent<ShowColorMatButton>().childImage, realIndex, GridAndLoopOnAB.Instance.LoadItem));
        }
    }

    /// <summary>
    /// The next page is requested only when at least 20 AB entries are loaded.
    /// </summary>
    public void ABButtonDrag()
    {
        if (Mat_Data.Count >= 20)
        {
            IsCNButtonDrag = true;
            _sb.Tb_GetABListFromCatId_WantNext(true);
        }
    }

    /// <summary>
    /// Requests the goods category tree for the given space, passing null as the second argument;
    /// the reply arrives through onGetSpaceToGdCat.
    /// </summary>
    public void CallSpaceToGoodsCat(string Space)
    {
        Debug.LogErrorFormat("CallSpaceToGoodsCat,-------------{0}", Space);
        _sb.Tb_GetSpaceToGdCat(Space, null);
    }

    void onGetSpaceToGdCat(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            GreatGoodsButton(returnJsonString);
        }
    }

    /// <summary>
    /// Starts the goods build as a coroutine, so the rows appear over the following frames rather
    /// than on return.
    /// </summary>
    public void GreatGoodsButton(string TextJson)
    {
        StartCoroutine(GreatGoodsButtonAsync(TextJson));
    }

    /// <summary>
    /// Rebuilds the goods menu from a JSON tree with the same shape as the collect one, yielding
    /// one frame per row created. Existing rows are always torn down first, even when the new tree
    /// is empty.
    /// </summary>
    public IEnumerator GreatGoodsButtonAsync(string TextJson)
    {
        NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250, -800);
        if (SaveData.Button_DataGoods.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataGoods.Count; i++)
            {
                SaveData.Button_DataGoods[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                    onGoodsRButtonClick;
                Destroy(SaveData.Button_DataGoods[i].RootButton.gameObject);
                for (int j = 0; j < SaveData.Button_DataGoods[i].ChildButton.Count; j++)
                {
                    SaveData.Button_DataGoods[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        OnGoodsButtonClick;
                    Destroy(SaveData.Button_DataGoods[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataGoods.Clear();
        }

        var childname = SimpleJSON.JSONNode.Parse(TextJson);
        for (int i = 0; i < childname.Count; i++)
        {
            // s_list holds the child categories of this root.
            var itemname = childname[i]["s_list"];
            GameObject item = Instantiate(Inst_RButton, Vector3.zero, Quaternion.identity) as GameObject;
            yield return null;
            item.transform.parent = NameBG_GridOnGoods.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.FindChild("Name").GetComponent<Text>().text = childname[i]["name"].Value;
            item.name = childname[i]["id"] + "-" + childname[i]["name"].Value + "_" + i;
            item.SetActive(true);
            item.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += onGoodsRButtonClick;
            ButtonData TempButton = new ButtonData();
            TempButton.RootButton = item.GetComponent<Button>();
            TempButton.ID = childname[i]["id"];
            TempButton.ChildButton = new List<Button>();
            TempButton.ChildID = new List<string>();
            for (int j = 0; j < itemname.Count; j++)
            {
                GameObject Citem = Instantiate(Inst_CNButton, Vector3.zero, Quaternion.identity) as GameObject;
                yield return null;
                Citem.transform.parent = NameBG_GridOnGoods.transform;
                Citem.transform.localPosition = Vector3.zero;
                Citem.transform.localScale = Vector3.one;
                Citem.transform.FindChild("Text").GetComponent<Text>().text = itemname[j]["name"].Value;
                Citem.name = itemname[j]["id"] + "-" + itemname[j]["name"].Value + "_" + j;
                Citem.SetActive(false);
                TempButton.ChildButton.Add(Citem.GetComponent<Button>());
                TempButton.ChildID.Add(itemname[j]["id"]);
                string childId = itemname[j]["id"];
                string rootId = childname[i]["id"];

                // The root and child ids are stored on the Button2 args and come back through
                // OnGoodsButtonClick.
                Citem.GetComponent<UnityEngine.UI.Button2>().args = new ButtonArgs2(rootId, childId);
                Citem.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += OnGoodsButtonClick;
            }
            SaveData.Button_DataGoods.Add(TempButton);
        }

        // One more frame passes after the last row before the BG height is set.
        yield return null;

        NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
            NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
            100 * SaveData.Button_DataGoods.Count);
        Debug.LogError("end" + Time.time);
        // While the 3D-scene guidance is unfinished, the first root is expanded and its first
        // child selected automatically. This needs at least one root with at least one child, and
        // it reads the child id straight from the JSON.
        if (!GuidancePanel.Me.IsGuidanceFinishBy3DScene)
        {
            GoodsRButtonClick(SaveData.Button_DataGoods[0].RootButton);
            GoodsButtonClick(SaveData.Button_DataGoods[0].ChildButton[0], SaveData.Button_DataGoods[0].ID,
                childname[0]["s_list"][0]["id"], null, null);
        }
    }

    /// <summary>
    /// Forwards the stored ids to BrandButtonClick; supplierId and wkId are passed as null.
    /// </summary>
    private void OnBrandButtonClick(Button sender, object args)
    {
        var temp = (ButtonArgs2) args;
        BrandButtonClick(sender, temp.id, temp.str, null, null);
    }

    /// <summary>
    /// Forwards the stored ids to GoodsButtonClick; null supplierId and wkId go on to the goods
    /// request.
    /// </summary>
    private void OnGoodsButtonClick(Button sender, object args)
    {
        var temp = (ButtonArgs2) args;
        GoodsButtonClick(sender, temp.id, temp.str, null, null);
    }

    private void onGoodsRButtonClick(Button sender, object args)
    {
        GoodsRButtonClick(sender);
    }
    
    //按钮触发
    public void GoodsRButtonClick(Button button)
    {
        // Same index and id parsing as the other root clicks.
        int Index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        string CID = button.name.Split('-')[0];

        // An index beyond the list, or a root with no children, makes the click do nothing.
        if (SaveData.Button_DataGoods != null && SaveData.Button_DataGoods.Count > Index && SaveData.Button_DataGoods[Index].ChildButton.Count != 0)
        {
            for (int i = 0; i < SaveData.Button_DataGoods[Index].ChildButton.Count; i++)
            {
                SaveData.Button_DataGoods[Index].ChildButton[i].gameObject.SetActive(
                    !SaveData.Button_DataGoods[Index].ChildButton[i].gameObject.activeSelf);
                // Places each child right after the root, so a root at sibling index 2 with two
                // children puts them at 3 and 4.
                SaveData.Button_DataGoods[Index].ChildButton[i].transform.SetSiblingIndex(
                    button.transform.GetSiblingIndex() + (i + 1));
            }

            // Opening adds 100 per child to the BG height; closing removes the same amount.
            if (SaveData.Button_DataGoods[Index].ChildButton[0].gameObject.activeSelf)
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = Color.white;
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(false);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(true);
                NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
                    NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
                    100 * SaveData.Button_DataGoods[Index].ChildButton.Count);
            }
            else
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(true);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(false);
                NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(
                    250,
                    NamePanelOnGoods.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y -
                    100 * SaveData.Button_DataGoods[Index].ChildButton.Count);

                // Closing the group that holds the selected child also closes the goods thumbnail
                // panel; an empty id never matches.
                if (!string.IsNullOrEmpty(CID) && CID == GoodsId)
                {
                    ShowGoodsPanel();
                }
            }
        }
    }

    /// <summary>
    /// Hides the goods thumbnail panel, clears IsShowOnGoods, moves MainButton back to 300, and
    /// restores the selected row's idle colour and button.
    /// </summary>
    public void ShowGoodsPanel()
    {
        IsShowOnGoods = false;
        TexturePanelOnGoods.SetActive(false);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D =
            new Vector3(300, 0, 0);
        if (GoodsLastText != null)
        {
            GoodsLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            GoodsLastText.transform.parent.GetComponent<Button>().enabled = true;
        }
    }

    //按钮触发
    public void GoodsButtonClick(Button button, string rootId, string categoryId, string supplierId, string wkId)
    {
        // Selects a goods child. supplierId and wkId go with the list request; both are null when
        // the click comes from a menu row.
        IsLoadDone = false;
        IsLoadNew = true;
        GoodsId = rootId;

        if (GoodsLastText != null)
        {
            GoodsLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            GoodsLastText.transform.parent.GetComponent<Button>().enabled = true;
        }
       
        GoodsLastText =  button.gameObject.transform.FindChild("Text").gameObject;
        button.enabled = false;

        GoodsLastText.GetComponent<Text>().color = new Color32(250, 192, 61, 255);
        TexturePanelOnGoods.GetComponent<ScrollRect>().StopMovement();
        TexturePanelOnGoods.SetActive(true);
        IsShowOnGoods = true;
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D =
            new Vector3(780, 0, 0);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(true);
        if (GridAndLoopOnGoods.Instance != null)
        {
            for (int i = 0; i < GridAndLoopOnGoods.Instance.mChild.Count; i++)
            {
                // Destroys each tile's Sprite object before dropping the reference; the other tabs
                // only set the reference to null.
                Destroy(GridAndLoopOnGoods.Instance.mChild[i].GetComponent<DragInstanceButton>().childImage.sprite);
                GridAndLoopOnGoods.Instance.mChild[i].GetComponent<DragInstanceButton>().childImage.sprite = null;
                GridAndLoopOnGoods.Instance.mChild[i].GetComponent<DragInstanceButton>().childText.text = string.Empty;
                GridAndLoopOnGoods.Instance.mChild[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < TextureBGOnGoods.transform.childCount; i++)
            {
                Destroy(TextureBGOnGoods.transform.GetChild(i).FindChild("Image").transform.GetComponent<Image>().sprite);
                TextureBGOnGoods.transform.GetChild(i).FindChild("Text").GetComponent<Text>().text = string.Empty;
                TextureBGOnGoods.transform.GetChild(i).FindChild("Image").transform.GetComponent<Image>().sprite =
                    null;
                TextureBGOnGoods.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        IsCNButtonClick = true;
        Debug.LogError(rootId);
        Debug.LogError(categoryId);
        FBX_DataGoods.Clear();
        // Stops every coroutine on this component, including goods thumbnail loads still running
        // for the previous category.
        StopAllCoroutines();
        Resources.UnloadUnusedAssets();
        GoodsListCount = 0;
        // The request goes out before ChildId and RootId are updated; onGetGoodListFromSupplier
        // reads both when it stamps entries.
        _sb.Tb_GetGoodsListFromSupplier(categoryId, supplierId, wkId);
        ChildId = categoryId;
        RootId = rootId;
    }


    /// <summary>
    /// Appends a page of goods with Index = previous count + i; a failed request hides the mask.
    /// </summary>
    void onGetGoodListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            int Length = FBX_DataGoods.Count;
            for (int i = 0; i < goodsInfo.Length; i++)
            {
                FBXData Temp = new FBXData();
                Temp.info = goodsInfo[i];
                Temp.Index = Length + i;
                Temp.RootID = RootId;
                Temp.ChildID = ChildId;
                FBX_DataGoods.Add(Temp);
            }
            GoodsListCount = length;
            IsGetGoodListFromSupplier = true;
            SetGoodsValue();
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }

    /// <summary>
    /// A first-page response enables the goods grid with maxIndex equal to the count. A drag
    /// response raises maxIndex and fills inactive tiles with the entry at the same position. An
    /// empty list only hides the mask.
    /// </summary>
    void SetGoodsValue()
    {
        if (FBX_DataGoods.Count != 0)
        {
            if (IsGetGoodListFromSupplier && IsCNButtonClick)
            {
                TextureBGOnGoods.gameObject.SetActive(true);
                TextureBGOnGoods.GetComponent<GridAndLoopOnGoods>().maxIndex = FBX_DataGoods.Count;
                TextureBGOnGoods.GetComponent<GridAndLoopOnGoods>().enabled = true;
                CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
                IsGetGoodListFromSupplier = false;
                IsCNButtonClick = false;
            }
            if (IsGetGoodListFromSupplier && IsCNButtonDrag)
            {
                TextureBGOnGoods.GetComponent<GridAndLoopOnGoods>().maxIndex = FBX_DataGoods.Count;
                for (int i = 0; i < TextureBGOnGoods.transform.childCount; i++)
                {
                    if (!TextureBGOnGoods.transform.GetChild(i).gameObject.activeSelf)
                    {
                        TextureBGOnGoods.transform.GetChild(i).gameObject.SetActive(true);
                        TextureBGOnGoods.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = FBX_DataGoods[i].info.Name;
                        TextureBGOnGoods.GetComponent<GridAndLoopOnGoods>().UpdateRectsize(TextureBGOnGoods.transform.GetChild(i).transform.localPosition);
                        // The goods filler takes no visibility argument, unlike the collect and AB
                        // fillers.
                        Set_GetGoodListFromSupplier_Value(TextureBGOnGoods.transform.GetChild(i), i, i, FBX_DataGoods);
                    }
                }
                IsCNButtonDrag = false;
                IsGetGoodListFromSupplier = false;
            }
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }
    /// <summary>
    /// Resets a tile, then fills its name and starts the thumbnail load when any goods data exists.
    /// </summary>
    public void Set_GetGoodListFromSupplier_Value(Transform mChild, int Index, int realIndex, List<FBXData> info)
    {
        mChild.GetComponent<DragInstanceButton>().childImage.sprite = null;
        mChild.GetComponent<DragInstanceButton>().childText.text = string.Empty;
        if (FBX_DataGoods.Count != 0)
        {
            mChild.GetComponent<DragInstanceButton>().childText.text = info[realIndex].info.Name;
            StartCoroutine(LoadImage(info[realIndex].info.ThumbUrl, mChild.GetComponent<DragInstanceButton>().childImage, realIndex, GridAndLoopOnGoods.Instance.LoadItem));
        }
    }

    /// <summary>
    /// The next goods page is requested only once at least 20 entries are loaded.
    /// </summary>
    public void GoodsButtonDrag()
    {
        if (FBX_DataGoods.Count >= 20)
        {
            IsCNButtonDrag = true;
            _sb.Tb_GetGoodsListFromSupplier_WantNext(true);
        }
    }

    /// <summary>
    /// Requests the supplier list; replies are appended to BrandList and shown on the picture wall.
    /// </summary>
    public void GreatBrandMenu()
    {
        _sb.Tb_GetSupplierList();
    }
    void OnGetSuppliersList(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbSupplierInfoLite[] supplierList)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            // New suppliers continue the numbering, so 15 existing entries plus 10 new ones give
            // indices 15 to 24.
            int Length = BrandList.Count;
            for (int i = 0; i < supplierList.Length; i++)
            {
                SuppliersPic Temp = new SuppliersPic();
                Temp.info = supplierList[i];
                Temp.Index = Length + i;
                BrandList.Add(Temp);
            }
            IsGetSuppliersList = true;
            SetSupplierPicValue();
        }
    }

    /// <summary>
    /// When any suppliers exist, every response re-enables the picture wall grid with the new
    /// maxIndex. When a drag set IsDragPicBrand, inactive tiles are filled as well.
    /// </summary>
    void SetSupplierPicValue()
    {
        if (BrandList.Count != 0)
        {
            if (IsGetSuppliersList)
            {
                PicPanelOnBrand.SetActive(true);
                PicPanel_GridOnBrand.GetComponent<GridAndLoopOnBrand>().maxIndex = BrandList.Count;
                PicPanel_GridOnBrand.GetComponent<GridAndLoopOnBrand>().enabled = true;
            }
            if (IsGetSuppliersList && IsDragPicBrand)
            {
                PicPanel_GridOnBrand.GetComponent<GridAndLoopOnBrand>().maxIndex = BrandList.Count;
                for (int i = 0; i < PicPanel_GridOnBrand.transform.childCount; i++)
                {
                    if (!PicPanel_GridOnBrand.transform.GetChild(i).gameObject.activeSelf)
                    {
                        PicPanel_GridOnBrand.transform.GetChild(i).gameObject.SetActive(true);
                        PicPanel_GridOnBrand.GetComponent<GridAndLoopOnBrand>().UpdateRectsize(PicPanel_GridOnBrand.transform.GetChild(i).transform.localPosition);
                        // Picture-wall tiles get only a thumbnail; no name is set.
                        Set_GeBrandListFromSupplier_Value(PicPanel_GridOnBrand.transform.GetChild(i), i, i, BrandList);
                    }
                }
                IsDragPicBrand = false;
            }
        }
    }
    /// <summary>
    /// Clears a picture-wall tile's image and loads the supplier thumbnail for info[realIndex].
    /// </summary>
    public void Set_GeBrandListFromSupplier_Value(Transform mChild, int Index, int realIndex, List<SuppliersPic> info)
    {
        mChild.GetComponent<BrandPic>().childImage.sprite = null;
        if (BrandList.Count != 0)
        {
            StartCoroutine(LoadImage(info[realIndex].info.ThumbUrl, mChild.GetComponent<BrandPic>().childImage, realIndex, GridAndLoopOnBrand.Instance.LoadItem));
        }
    }

    /// <summary>
    /// Unlike the item lists, the supplier list asks for the next page without any minimum count.
    /// </summary>
    public void BrandButtonDrag()
    {
        IsDragPicBrand = true;
        _sb.Tb_GetSupplierList_WantNext(true);
    }

    /// <summary>
    /// Maps the tapped tile to a BrandList entry through the grid's getRealIndex of its local
    /// position. It then copies that tile's sprite into the header and swaps the picture wall for
    /// the category menu.
    /// </summary>
    public void ClickBrandPic(Transform trans)
    {
        Debug.LogErrorFormat("点击品牌图片请求分类数据,{0}",trans.name);
        PicPanelOnBrand.SetActive(false);
        NamePanelOnBrand.SetActive(true);
        IsClickBrandPic = true;
        SupplierId = BrandList[GridAndLoopOnBrand.Instance.getRealIndex(trans.localPosition)].info.Id;

        BrandSpace.sprite = trans.GetComponent<BrandPic>().childImage.sprite;
        BrandSpace.transform.parent.gameObject.SetActive(true);


        // Choosing the same supplier again keeps the existing menu and thumbnail state. A new
        // supplier closes the thumbnails, moves the side bar button to 300, tears down the brand
        // rows and data, and requests that supplier's categories.
        if (SupplierId != oldSupperId)
        {
            oldSupperId = SupplierId;
            TexturePanelOnBrand.SetActive(false);
            IsShowOnBrand = false;
            SideBarMenuButtonController.Instance.M_MenuButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0, 0);


            if (SaveData.Button_DataBrand.Count > 0)
            {
                for (int i = 0; i < SaveData.Button_DataBrand.Count; i++)
                {
                    SaveData.Button_DataBrand[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        onBrandRButtonClick;
                    Destroy(SaveData.Button_DataBrand[i].RootButton.gameObject);
                    for (int j = 0; j < SaveData.Button_DataBrand[i].ChildButton.Count; j++)
                    {
                        SaveData.Button_DataBrand[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>()
                            .onClickWithArg -= OnBrandButtonClick;
                        Destroy(SaveData.Button_DataBrand[i].ChildButton[j].gameObject);
                    }
                }
                SaveData.Button_DataBrand.Clear();
            }
            if (FBX_DataBrand.Count > 0)
            {
                FBX_DataBrand.Clear();
            }
            Debug.LogErrorFormat("-------------------------点击品牌图片请求分类数据,Tb_GetSupplierCategories:{0},trans:{1}---------------------------",
                                                                SupplierId, trans.name);
            _sb.Tb_GetSupplierCategories(SupplierId);
        }
    }
    
    /// <summary>
    /// Same flow as ClickBrandPic for a known supplier id, but the header is hidden because no
    /// picture is available.
    /// </summary>
    public void ClickBrandPicId(string Id)
    {
        PicPanelOnBrand.SetActive(false);
        NamePanelOnBrand.SetActive(true);
        IsClickBrandPic = true;
        SupplierId = Id;
        BrandSpace.transform.parent.gameObject.SetActive(false);


        if (SupplierId != oldSupperId)
        {
            oldSupperId = SupplierId;
            TexturePanelOnBrand.SetActive(false);
            IsShowOnBrand = false;
            SideBarMenuButtonController.Instance.M_MenuButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0, 0);


            if (SaveData.Button_DataBrand.Count > 0)
            {
                for (int i = 0; i < SaveData.Button_DataBrand.Count; i++)
                {
                    SaveData.Button_DataBrand[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        onBrandRButtonClick;
                    Destroy(SaveData.Button_DataBrand[i].RootButton.gameObject);
                    for (int j = 0; j < SaveData.Button_DataBrand[i].ChildButton.Count; j++)
                    {
                        SaveData.Button_DataBrand[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>()
                            .onClickWithArg -= OnBrandButtonClick;
                        Destroy(SaveData.Button_DataBrand[i].ChildButton[j].gameObject);
                    }
                }
                SaveData.Button_DataBrand.Clear();
            }
            if (FBX_DataBrand.Count > 0)
            {
                FBX_DataBrand.Clear();
            }
            _sb.Tb_GetSupplierCategories(SupplierId);
        }
    }

    /// <summary>
    /// Returns from a brand's category menu to the supplier picture wall. oldSupperId is kept, so
    /// reopening the same supplier reuses its menu.
    /// </summary>
    public void SpaceNameBack()
    {
        IsClickBrandPic = false;
        BrandSpace.transform.parent.gameObject.SetActive(false);
        PicPanelOnBrand.SetActive(true);
        PicPanel_GridOnBrand.SetActive(true);
        NamePanelOnBrand.SetActive(false);
        Debug.LogErrorFormat("---------SpaceNameBack,NamePanelOnBrand:{0}---------", NamePanelOnBrand);
    }

    void OnGetSupplierCategories(RequestState reqState, TbAbsoluteData.ErrType err, string msg, string returnJsonString)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            // The brand menu is built as a coroutine, one frame per row.
            StartCoroutine(GreatBrandButton(returnJsonString));
        }
    }

    /// <summary>
    /// Rebuilds the brand category menu from JSON, tearing down the old rows first; each child row
    /// carries its root and child ids on Button2 args.
    /// </summary>
    public IEnumerator GreatBrandButton(string TextJson)
    {
        NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250, -800);
        if (SaveData.Button_DataBrand.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataBrand.Count; i++)
            {
                SaveData.Button_DataBrand[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                    onBrandRButtonClick;
                Destroy(SaveData.Button_DataBrand[i].RootButton.gameObject);
                for (int j = 0; j < SaveData.Button_DataBrand[i].ChildButton.Count; j++)
                {
                    SaveData.Button_DataBrand[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>()
                        .onClickWithArg -= OnBrandButtonClick;
                    Destroy(SaveData.Button_DataBrand[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataBrand.Clear();
        }
        if (FBX_DataBrand.Count > 0)
        {
            FBX_DataBrand.Clear();
        }

        var childname = SimpleJSON.JSONNode.Parse(TextJson);
        for (int i = 0; i < childname.Count; i++)
        {
            var itemname = childname[i]["s_list"];
            GameObject item = Instantiate(Inst_RButton, Vector3.zero, Quaternion.identity) as GameObject;
            yield return null;
            item.transform.parent = NameBG_GridOnBrand.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.FindChild("Name").GetComponent<Text>().text = childname[i]["name"].Value;
            item.name = childname[i]["id"] + "-" + childname[i]["name"].Value + "_" + i;
            item.SetActive(true);
            item.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += onBrandRButtonClick;
            ButtonData TempButton = new ButtonData();
            TempButton.RootButton = item.GetComponent<Button>();
            TempButton.ID = childname[i]["id"];
            TempButton.ChildButton = new List<Button>();
            TempButton.ChildID = new List<string>();
            for (int j = 0; j < itemname.Count; j++)
            {
                GameObject Citem = Instantiate(Inst_CNButton, Vector3.zero, Quaternion.identity) as GameObject;
                yield return null;
                Citem.transform.parent = NameBG_GridOnBrand.transform;
                Citem.transform.localPosition = Vector3.zero;
                Citem.transform.localScale = Vector3.one;
                Citem.transform.FindChild("Text").GetComponent<Text>().text = itemname[j]["name"].Value;
                // Child rows use the same id-name_index naming as the other menus.
                Citem.name = itemname[j]["id"] + "-" + itemname[j]["name"].Value + "_" + j;

                Citem.SetActive(false);
                TempButton.ChildButton.Add(Citem.GetComponent<Button>());
                TempButton.ChildID.Add(itemname[j]["id"]);
                string childId = itemname[j]["id"];
                string rootId = childname[i]["id"];

                Citem.GetComponent<UnityEngine.UI.Button2>().args = new ButtonArgs2(rootId, childId);
                Citem.GetComponent<UnityEngine.UI.Button2>().onClickWithArg += OnBrandButtonClick;
            }
            SaveData.Button_DataBrand.Add(TempButton);
        }
        // Counts only roots, since child rows start inactive.
        NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
            NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
            100 * SaveData.Button_DataBrand.Count);
    }

    private void onBrandRButtonClick(Button sender, object args)
    {
        BrandRButtonClick(sender);
    }
    
    //按钮触发
    public void BrandRButtonClick(Button button)
    {
        int Index = int.Parse(button.name.Substring(button.name.LastIndexOf('_') + 1));
        string CID = button.name.Split('-')[0];

        if (SaveData.Button_DataBrand[Index].ChildButton.Count != 0)
        {
            for (int i = 0; i < SaveData.Button_DataBrand[Index].ChildButton.Count; i++)
            {
                SaveData.Button_DataBrand[Index].ChildButton[i].gameObject.SetActive(!SaveData.Button_DataBrand[Index].ChildButton[i].gameObject.activeSelf);
                SaveData.Button_DataBrand[Index].ChildButton[i].transform.SetSiblingIndex(button.transform.GetSiblingIndex() + (i + 1));
            }

            // Opening adds 100 per child to the BG height; closing removes the same amount.
            if (SaveData.Button_DataBrand[Index].ChildButton[0].gameObject.activeSelf)
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = Color.white;
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(false);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(true);
                NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(250,
                    NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y +
                    100 * SaveData.Button_DataBrand[Index].ChildButton.Count);
            }
            else
            {
                button.gameObject.transform.FindChild("Name").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                button.gameObject.transform.FindChild("Line").gameObject.SetActive(true);
                button.gameObject.transform.FindChild("Color").gameObject.SetActive(false);
                NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(
                    250,
                        NamePanelOnBrand.transform.FindChild("BG").GetComponent<RectTransform>().sizeDelta.y -
                        100 * SaveData.Button_DataBrand[Index].ChildButton.Count);


                // Collapsing the group that holds the selected brand child closes the brand
                // thumbnail panel and moves MainButton back to 300.
                if (CID == BrandId)
                {
                    IsShowOnBrand = false;
                    TexturePanelOnBrand.SetActive(false);
                    CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(300, 0, 0);
                    if (BrandLastText != null)
                    {
                        BrandLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                        BrandLastText.transform.parent.GetComponent<Button>().enabled = true;
                    }
                }
            }
        }
    }

    //按钮触发
    public void BrandButtonClick(Button button, string rootId, string categoryId, string supplierId, string wkId)
    {
        IsLoadDone = false;
        IsLoadNew = true;
        BrandId = rootId;
        if (BrandLastText != null)
        {
            BrandLastText.GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            BrandLastText.transform.parent.GetComponent<Button>().enabled = true;
        }
        BrandLastText = button.gameObject.transform.FindChild("Text").gameObject;
        button.enabled = false;
        BrandLastText.GetComponent<Text>().color = new Color32(250, 192, 61, 255);
        TexturePanelOnBrand.GetComponent<ScrollRect>().StopMovement();
        TexturePanelOnBrand.SetActive(true);
        IsShowOnBrand = true;
        IsCNButtonClick = true;
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "MainButton").GetComponent<RectTransform>().anchoredPosition3D =
            new Vector3(780, 0, 0);
        CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(true);
        // Resets the brand goods grid's pool, or the raw children of TextureBGOnBrand, to blank
        // and inactive tiles.
        if (GridAndLoopOnBrandGoods.Instance != null)
        {
            for (int i = 0; i < GridAndLoopOnBrandGoods.Instance.mChild.Count; i++)
            {
                GridAndLoopOnBrandGoods.Instance.mChild[i].GetComponent<DragInstanceButton>().childImage.sprite = null;
                GridAndLoopOnBrandGoods.Instance.mChild[i].GetComponent<DragInstanceButton>().childText.text = string.Empty;
                GridAndLoopOnBrandGoods.Instance.mChild[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < TextureBGOnBrand.transform.childCount; i++)
            {
                TextureBGOnBrand.transform.GetChild(i).FindChild("Text").GetComponent<Text>().text = string.Empty;
                TextureBGOnBrand.transform.GetChild(i).FindChild("Image").transform.GetComponent<Image>().sprite =
                    null;
                TextureBGOnBrand.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
   
        Debug.LogErrorFormat("SupplierId:{0}",SupplierId);
        Debug.LogErrorFormat("categoryId:{0}", categoryId);
        FBX_DataBrand.Clear();
        // Stops every coroutine on this component, including brand thumbnail loads and any brand
        // menu build still in progress.
        StopAllCoroutines();
        Resources.UnloadUnusedAssets();
        BrandListCount = 0;
        _sb.Tb_GetBrandListFromSupplier(SupplierId, categoryId);
        ChildId = categoryId;
        RootId = rootId;
    }


    /// <summary>
    /// Appends a page of brand goods with Index continuing from the current count; a failed request
    /// hides the mask.
    /// </summary>
    void OnGetBrandListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoBase[] goodsInfo, int length)
    {
        if (reqState == RequestState.Done && err == TbAbsoluteData.ErrType.NoErr)
        {
            int Length = FBX_DataBrand.Count;
            for (int i = 0; i < goodsInfo.Length; i++)
            {
                FBXData Temp = new FBXData();
                Temp.info = goodsInfo[i];
                Temp.Index = Length + i;
                Temp.RootID = RootId;
                Temp.ChildID = ChildId;
                FBX_DataBrand.Add(Temp);
            }
            BrandListCount = length;
            IsGetBrandListFromSupplier = true;
            SetBrandValue();
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }

    /// <summary>
    /// Same two-path logic as the other SetXValue methods, using FBX_DataBrand and the brand goods
    /// grid.
    /// </summary>
    void SetBrandValue()
    {
        if (FBX_DataBrand.Count != 0)
        {
            if (IsGetBrandListFromSupplier && IsCNButtonClick)
            {
                TextureBGOnBrand.gameObject.SetActive(true);
                TextureBGOnBrand.GetComponent<GridAndLoopOnBrandGoods>().maxIndex = FBX_DataBrand.Count;
                TextureBGOnBrand.GetComponent<GridAndLoopOnBrandGoods>().enabled = true;
                CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
                IsGetBrandListFromSupplier = false;
                IsCNButtonClick = false;
            }
            if (IsGetBrandListFromSupplier && IsCNButtonDrag)
            {
                TextureBGOnBrand.GetComponent<GridAndLoopOnBrandGoods>().maxIndex = FBX_DataBrand.Count;
                for (int i = 0; i < TextureBGOnBrand.transform.childCount; i++)
                {
                    if (!TextureBGOnBrand.transform.GetChild(i).gameObject.activeSelf)
                    {
                        TextureBGOnBrand.transform.GetChild(i).gameObject.SetActive(true);
                        TextureBGOnBrand.transform.GetChild(i).transform.FindChild("Text").GetComponent<Text>().text = FBX_DataBrand[i].info.Name;
                        TextureBGOnBrand.GetComponent<GridAndLoopOnBrandGoods>().UpdateRectsize(TextureBGOnBrand.transform.GetChild(i).transform.localPosition);
                        Set_GetBrandListFromSupplier_Value(TextureBGOnBrand.transform.GetChild(i), i, i, FBX_DataBrand);
                    }
                }
                IsCNButtonDrag = false;
                IsGetBrandListFromSupplier = false;
            }
        }
        else
        {
            CoreUtility.findGameObject(AddEntity.Me.gameObject, "Mask").SetActive(false);
        }
    }
    /// <summary>
    /// Resets a brand goods tile, then fills its name and starts the thumbnail load when any brand
    /// data exists.
    /// </summary>
    public void Set_GetBrandListFromSupplier_Value(Transform mChild, int Index, int realIndex, List<FBXData> info)
    {
        mChild.GetComponent<DragInstanceButton>().childImage.sprite = null;
        mChild.GetComponent<DragInstanceButton>().childText.text = string.Empty;
        if (FBX_DataBrand.Count != 0)
        {
            mChild.GetComponent<DragInstanceButton>().childText.text = info[realIndex].info.Name;
            StartCoroutine(LoadImage(info[realIndex].info.ThumbUrl, mChild.GetComponent<DragInstanceButton>().childImage, realIndex, GridAndLoopOnBrandGoods.Instance.LoadItem));
        }
    }

    /// <summary>
    /// The next page of brand goods is requested only once at least 20 entries are loaded.
    /// </summary>
    public void BrandGoodsButtonDrag()
    {
        if (FBX_DataBrand.Count >= 20)
        {
            IsCNButtonDrag = true;
            _sb.Tb_GetBrandListFromSupplier_WantNext(true);
        }
    }
    
    /// <summary>
    /// Resets EditorTool's space index to -1 and its relation id to empty. It then tears down the
    /// AB and goods menus and their data and hides both thumbnail panels; the collect and brand
    /// menus are left alone.
    /// </summary>
    public void DestoryMyAllButton()
    {
        EditorTool.Instance.spaceIndex = -1;
        EditorTool.Instance.oldrelationId = string.Empty;
        if (SaveData.Button_DataAB.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataAB.Count; i++)
            {
                SaveData.Button_DataAB[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        OnABRButtonClick;
                Destroy(SaveData.Button_DataAB[i].RootButton.gameObject);
                for (int j = 0; j < SaveData.Button_DataAB[i].ChildButton.Count; j++)
                {
                    SaveData.Button_DataAB[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        OnABButtonClick;
                    Destroy(SaveData.Button_DataAB[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataAB.Clear();
        }
        if (Mat_Data.Count > 0)
        {
            Mat_Data.Clear();
        }
        if (SaveData.Button_DataGoods.Count > 0)
        {
            for (int i = 0; i < SaveData.Button_DataGoods.Count; i++)
            {
                    SaveData.Button_DataGoods[i].RootButton.GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        onGoodsRButtonClick;
                    Destroy(SaveData.Button_DataGoods[i].RootButton.gameObject);
                    for (int j = 0; j < SaveData.Button_DataGoods[i].ChildButton.Count; j++)
                    {
                        SaveData.Button_DataGoods[i].ChildButton[j].GetComponent<UnityEngine.UI.Button2>().onClickWithArg -=
                        OnGoodsButtonClick;
                        Destroy(SaveData.Button_DataGoods[i].ChildButton[j].gameObject);
                }
            }
            SaveData.Button_DataGoods.Clear();
        }
        if (FBX_DataGoods.Count > 0)
        {
            FBX_DataGoods.Clear();
        }
        TexturePanelOnGoods.SetActive(false);
        TexturePanelOnAB.SetActive(false);
        IsShowOnAB = false;
        IsShowOnGoods = false;
    }

    /// <summary>
    /// 完成按钮里根据索引获得返回的RootIDString
    /// </summary>
    /// <param name="transforms">面板的transform组件</param>
    /// <returns>返回一个RootIDString</returns>
    public string getRootId(Transform transforms)
    {
        // Always reads from the goods list, mapping the tile's local position to a list index
        // through the goods grid, whatever tab is active.
        var fb = FBX_DataGoods[GridAndLoopOnGoods.Instance.getRealIndex(transforms.localPosition)];

        return fb.RootID;
    }
    /// <summary>
    /// 完成按钮里根据索引获得返回的ChildIDString
    /// </summary>
    /// <param name="transforms">面板的transform组件</param>
    /// <returns>返回一个ChildIDString</returns>
    public string getChildId(Transform transforms)
    {
        FBXData fBXData = null;
        // Picks the list by the side bar's state: Furniture uses goods, Brand uses brand goods,
        // Collect uses collect. Each list is indexed through its own grid's getRealIndex. Only
        // these three states select an entry.
        switch (SideBarMenuButtonController.Instance.ClickStateButton)
        {
            case SideBarMenuButtonController.StateButton.Furniture:
                fBXData = FBX_DataGoods[GridAndLoopOnGoods.Instance.getRealIndex(transforms.localPosition)];
                break;
            case SideBarMenuButtonController.StateButton.Brand:
                fBXData = FBX_DataBrand[GridAndLoopOnBrandGoods.Instance.getRealIndex(transforms.localPosition)];
                break;
            case SideBarMenuButtonController.StateButton.Collect:
                fBXData = FBX_DataCollect[GridAndLoopOnCollect.Instance.getRealIndex(transforms.localPosition)];
                break;
            default:
                break;
        }

        return fBXData.ChildID;
    }
}
