/*
 * A slide-in panel for picking a product's size and its materials. show_size_select_panel slides
 * the panel in, then Show resets the widgets and requests the product's name and price and its
 * size and material groups. GetMaterialData serves those groups from a per-id cache or fetches and
 * parses them through SetData. On success RefreshData fills the size dropdown and the first part's
 * material types and tiles. Picking a size swaps the product through the replace view. Picking a
 * material raises OnMaterialClick and shows loading spinners, whose fill SetProgress then drives.
 * A tap outside NGUI calls hide, which slides the panel back out and restores the UI camera and
 * the 3D canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using com.welvilin;
using Newtonsoft.Json;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Several fields hold what is currently shown and are overwritten on each fill. MaterialData is
/// the shown product's data, currentSelectMaterialTypeIndex the shown part, and currentKeys the
/// shown part's type names.
/// </summary>
public class SizeAndMaterialChoose : SingletonMonoBehaviour<SizeAndMaterialChoose> {
    public event _OnMaterialClick OnMaterialClick;

    public UILabel ItemName;
    public UILabel ItemPrice;
    public UIPopupList ItemSizes;

    //选择材质界面
    public UIButton ItemMaterialType_1;
    public UIButton ItemMaterialType_2;
    public UISprite ItemBackGround;
    public UISprite ItemHeightBackGround;

    public UILabel MaterialName;
    public UITable MaterialTypeTable;
    public GameObject MaterialTypeGameObject;
    public UITable MaterialListTable;
    public GameObject MaterialGameObject;
    public UISprite LoadingSprite;
    public UISprite LoadingSprite2;

    private UILabel tt;

    private MaterialAndSizeVo MaterialData;

    private List<ItemMaterialUse> mListUse;
    /// <summary>
    /// Maps a material type name to the positions of its materials in
    /// MaterialData.material[currentSelectMaterialTypeIndex].
    /// </summary>
    private Dictionary<string, List<int>> currentTypeDic;
    private Vector3 before;
    private int currentSelectMaterialTypeIndex;

    private List<string> currentKeys;
    private int currentSmallIndex;
    private string currrentProduceID;
    private Vector3 beforeTransformPosition;

    /// <summary>
    /// Holds only successful results, keyed by product id, so a failed fetch is retried the next
    /// time that id is shown.
    /// </summary>
    private Dictionary<string, MaterialAndSizeVo> dicMaterialData;
    private bool show;
    private int lastSizeIndex;

    private bool tweenFinish;
    private float lastClickTime;
    private MaterialItem lastSelectMaterialObj;
    /// <summary>
    /// Holds the name of the last material tile clicked. Tile names carry a timestamp from the
    /// fill, so this only blocks clicking the same tile again until the table is refilled.
    /// </summary>
    private string lastSelectMaterialObjName;

    private ItemSize _currentSizeData;

    /// <summary>
    /// The setter also copies goods_size onto the BaseTag of Util.SpecialEntity when that entity
    /// exists.
    /// </summary>
    public ItemSize currentSizeData {
        get { return _currentSizeData; }
        private set {
            _currentSizeData = value;
            if (Util.SpecialEntity != null) {
                BaseTag component = Util.SpecialEntity.GetComponent<BaseTag>();
                component.size = _currentSizeData.goods_size;
            }
        }
    }

    public bool IsShow {
        get { return show; }
    }

    void Awake() {
        base.Awake();
    }

    void Start() {
        UIEventListener.Get(ItemMaterialType_1.gameObject).onClick = OnMaterialTypeClick;
        UIEventListener.Get(ItemMaterialType_2.gameObject).onClick = OnMaterialTypeClick;

        // The panel moves to a fixed spot on landscape screens narrower than 16:10. For example,
        // 1024x768 gives 1.33. Both the device resolution and the window size are checked.
        Resolution r = Screen.currentResolution;
        float screenParm = (float)r.width / (float)r.height;
        if (screenParm < 1.6f && r.width > r.height) {
            transform.localPosition = new Vector3(265, 171, 3.8f);
        }
        screenParm = (float)Screen.width / (float)Screen.height;
        if (screenParm < 1.6f && Screen.width > Screen.height) {
            transform.localPosition = new Vector3(265, 171, 3.8f);
        }
        // Remembers the on-screen positions, then parks the panel 600 units to the right.
        // show_size_select_panel and hide tween between these two positions.
        before = ItemBackGround.transform.localPosition;
        beforeTransformPosition = transform.localPosition;
        transform.localPosition = beforeTransformPosition + new Vector3(600f, 0f, 0f);
        lastSizeIndex = 0;
        EasyTouch.On_SimpleTap += On_SimpleTap;
    }

    /// <summary>
    /// Any tap not on NGUI closes an open panel.
    /// </summary>
    void On_SimpleTap(Gesture gesture) {
        if (show && !EasyTouch.Instance.GetIsTouchNGUI(gesture.position)) {
            hide();
        }
    }

    /// <summary>
    /// Size changes are ignored while WWWHelp is loading.
    /// </summary>
    void OnSizeSelectionChange() {
        //等待状态下，禁掉选尺寸功能
        if (WWWHelp.Instance.isLoading) {
            return;
        }
        Debug.LogError(ItemSizes.value);
        // items and itemData are filled in step by FillSize, so the index of the chosen label is
        // also the index of its ItemSize.
        int index = ItemSizes.items.IndexOf(ItemSizes.value);
        // lastSizeIndex is reset to 0 and item 0 is preselected, so choosing the first size right
        // after opening does nothing.
        if (index == lastSizeIndex) {
            return;
        }
        lastSizeIndex = index;
        currentSizeData = (ItemSize)ItemSizes.itemData[index];
        // If no replace view exists yet, an inactive ReplaceUI object under Scene3D is placed at x
        // = -1334 and activated. Instance is then checked again.
        if (null == ReplaceUIScrollView.Instance) {
            var replaceUIGameObj = CoreUtility.findGameObject(Scene3D.Me.gameObject, "ReplaceUI");
            if (null != replaceUIGameObj && !replaceUIGameObj.activeSelf) {
                replaceUIGameObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-1334, replaceUIGameObj.GetComponent<RectTransform>().anchoredPosition3D.y, replaceUIGameObj.GetComponent<RectTransform>().anchoredPosition3D.z);
                replaceUIGameObj.SetActive(true);
            }
        }
        if (null != ReplaceUIScrollView.Instance) {
            ReplaceUIScrollView.Instance.gameObject.SetActive(true);
            // The name and price labels are updated only when the replace callback runs.
            ReplaceUIScrollView.Instance.ReplaceProduct(currentSizeData.goods_id, (item) => {
                ItemName.text = currentSizeData.goods_name;
                ItemPrice.text = currentSizeData.shop_price;
            }, true);
        }
    }

    /// <summary>
    /// The part index comes from the text after the button's last '_'. For example, "Type_1" gives
    /// 1, which selects MaterialData.material[1].
    /// </summary>
    void OnMaterialTypeClick(GameObject go) {
        string[] vs2 = go.name.Split('_');
        int index = int.Parse(vs2[vs2.Length - 1]);
        ToFillUI(index);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The slide-in starts at once, while the data requests begin one frame later in the Show
    /// coroutine.
    /// </summary>
    public void show_size_select_panel(string id) {
        tweenFinish = false;
        TweenPosition tp = TweenPosition.Begin(gameObject, 0.2f, beforeTransformPosition);
        tp.AddOnFinished(onTweenFinish);
        StartCoroutine(Show(id));
    }

    private IEnumerator Show(string id) {
        yield return null;
        UtilToolFunction.HideUI(false);
        Reset();
        // Name and price come from the goods detail request, which is independent of the material
        // request and may return in either order.
        TbServerBridge.Singleton.Tb_GetGoodsDetail(id, data => {
            ItemName.text = data.P_Good_Name;
            ItemPrice.text = data.P_Shop_Price;
        });
        // Only a non-null result fills the panel. On a cache hit this callback runs before the
        // lines below it.
        GetMaterialData(id, t => {
            if (t == null) {
                return;
            }
            RefreshData();
            RefreshItemName(t);
        });
        currrentProduceID = id;
        // A culling mask of 0 makes the UI camera draw nothing while the panel is open; hide
        // restores the UI layer.
        Util.UICamera.cullingMask = 0;
        show = true;
    }

    void onTweenFinish() {
        tweenFinish = true;
    }

    /// <summary>
    /// The first button is labelled only if there is at least one part, and the second only if
    /// there are two. An empty part name falls back to a default label.
    /// </summary>
    void RefreshItemName(MaterialAndSizeVo vo) {
        if (vo.material == null) {
            return;
        }
        if (vo.material.Count > 0) {
            ItemMaterialType_1.GetComponentInChildren<UILabel>().text = vo.part.part_1 == string.Empty ? "材质" : vo.part.part_1;
        }
        else {
            ItemMaterialType_1.GetComponentInChildren<UILabel>().text = string.Empty;
            ItemMaterialType_2.GetComponentInChildren<UILabel>().text = string.Empty;
        }

        if (vo.material.Count > 1) {
            ItemMaterialType_2.GetComponentInChildren<UILabel>().text = vo.part.part_2 == string.Empty ? "颜色" : vo.part.part_2;
        }
        else {
            ItemMaterialType_2.GetComponentInChildren<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Hides every type button and material tile and clears the labels.
    /// </summary>
    private void Reset() {
        int totalTypeNumber = MaterialTypeTable.transform.childCount;
        MaterialName.text = string.Empty;
        ItemMaterialType_1.GetComponentInChildren<UILabel>().text = string.Empty;
        ItemMaterialType_2.GetComponentInChildren<UILabel>().text = string.Empty;
        for (int i = 0; i < totalTypeNumber; i++) {
            MaterialTypeTable.transform.GetChild(i).gameObject.SetActive(false);
        }
        int totalMaterialNumber = MaterialListTable.transform.childCount;
        for (int i = 0; i < totalMaterialNumber; i++) {
            MaterialListTable.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (MaterialData != null)
            MaterialData.Reset();
        // The size handler is detached here, so FillSize can set the dropdown's first value
        // without it reaching OnSizeSelectionChange. RefreshData attaches it again afterwards.
        EventDelegate.Remove(ItemSizes.onChange, OnSizeSelectionChange);
        lastSizeIndex = 0;
    }

    /// <summary>
    /// On a cache hit MaterialData is set and the callback runs at once. Otherwise the raw reply
    /// goes through SetData, and a non-null result is cached before the callback runs.
    /// </summary>
    public void GetMaterialData(string id, Action<MaterialAndSizeVo> callback) {
        if (dicMaterialData == null) {
            dicMaterialData = new Dictionary<string, MaterialAndSizeVo>();
        }
        if (dicMaterialData.ContainsKey(id)) {
            MaterialAndSizeVo materialAndSizeVo = dicMaterialData[id];
            MaterialData = materialAndSizeVo;
            callback(dicMaterialData[id]);
            return;
        }
        TbServerBridge.Singleton.Find_group_goods(id, data => {
            Debug.LogError("材质数据" + data);
            SetData(data, t => {
                if (t != null) {
                    dicMaterialData[id] = t;
                }
                callback(t);
            });
        });
    }

    /// <summary>
    /// Calling hide on a hidden panel does nothing.
    /// </summary>
    public void hide() {
        if (!show) {
            return;
        }
        // The panel slides back to the parked spot 600 units right of its shown position.
        TweenPosition.Begin(gameObject, 0.5f, beforeTransformPosition + new Vector3(600f, 0f, 0f));
        show = false;
        // Restores the UI camera to the UI layer only, undoing the zero mask set in Show.
        Util.UICamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
        if (Scene3D.Me != null) {
            Scene3D.Me.gameObject.GetComponent<Canvas>().targetDisplay = 0;
            Scene3D.Me.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
        }
        if (LoadingSprite2 != null) {
            LoadingSprite2.GetComponent<LoadingCircle>().enabled = false;
        }
    }

    /// <summary>
    /// Empty input, or an envelope whose error is not "0", yields a null callback. MaterialData is
    /// only replaced on success.
    /// </summary>
    public void SetData(string data, Action<MaterialAndSizeVo> callBack) {
        if (string.IsNullOrEmpty(data)) {
            if (callBack != null) {
                callBack(null);
            }
            return;
        }
        Debug.LogError("返回数据" + data);
        ServerMessage message = JsonConvert.DeserializeObject<ServerMessage>(data);
        if (message.error != "0") {
            if (callBack != null) {
                callBack(null);
            }
            Debug.LogError("获取数据出错" + message.error);
            return;
        }
        // result arrives as a generic object, so it is turned back into JSON text and parsed as
        // MaterialAndSizeVo.
        MaterialAndSizeVo materialAndSizeVo = JsonConvert.DeserializeObject<MaterialAndSizeVo>(message.result.ToString());
        MaterialData = materialAndSizeVo;
        if (callBack != null) {
            callBack(materialAndSizeVo);
        }
    }

    /// <summary>
    /// Runs the steps in this order: it fills sizes, shows the first part, slides the panel in and
    /// disables the 3D canvas's raycaster.
    /// </summary>
    private void RefreshData() {
        FillSize();
        ToFillUI(0);
        TweenPosition.Begin(gameObject, 1f, beforeTransformPosition);
        if (Scene3D.Me != null) {
            Scene3D.Me.gameObject.GetComponent<Canvas>().targetDisplay = 1;
            Scene3D.Me.gameObject.GetComponent<GraphicRaycaster>().enabled = false;
        }
        // The handler is removed before it is added, so repeated refreshes never register it
        // twice.
        EventDelegate.Remove(ItemSizes.onChange, OnSizeSelectionChange);
        EventDelegate.Add(ItemSizes.onChange, OnSizeSelectionChange);
        // The first size is preselected so its goods_size reaches the special entity.
        if (ItemSizes.itemData.Count > 0) {
            currentSizeData = (ItemSize)ItemSizes.itemData[0];
        }
    }

    //设置尺寸
    private bool FillSize() {
        // A null size list leaves the dropdown empty.
        List<ItemSize> sizes = MaterialData.size;
        ItemSizes.items.Clear();
        ItemSizes.itemData.Clear();
        if (sizes == null) {
            return false;
        }
        // More than five sizes get the shorter 30-unit row height, and five or fewer get 52.
        if (sizes.Count > 5) {
            ItemSizes.DropHeight = 30;
        }
        else {
            ItemSizes.DropHeight = 52;
        }
        for (int i = 0; i < sizes.Count; i++) {
            ItemSizes.items.Add(sizes[i].goods_size);
            ItemSizes.itemData.Add(sizes[i]);
        }
        if (ItemSizes.items != null && ItemSizes.items.Count > 0) {
            ItemSizes.value = ItemSizes.items[0];
        }
        return false;
    }

    /// <summary>
    /// index picks the part, 0 or 1. The background tweens to its stored spot for part 0 and 200
    /// units right for part 1.
    /// </summary>
    private void ToFillUI(int index) {
        if (MaterialData.material == null || MaterialData.material.Count < 1) {
            return;
        }
        /** 先添加材质类型 */
        Vector3 pos = index == 0 ? before : before + new Vector3(200f, 0f, 0f);
        // Does nothing when there are no material lists. An index at or past the list count would
        // fail below.
        TweenPosition.Begin(ItemBackGround.gameObject, 0.5f, pos);
        List<ItemMaterial> currentList = MaterialData.material[index];
        // Groups material positions by type. Types [A, B, A] give {A: [0, 2], B: [1]}.
        currentTypeDic = new Dictionary<string, List<int>>();
        for (int i = 0; i < currentList.Count; i++) {
            if (!currentTypeDic.ContainsKey(currentList[i].materail_type)) {
                currentTypeDic[currentList[i].materail_type] = new List<int>();
            }
            currentTypeDic[currentList[i].materail_type].Add(i);
        }
        // Keys are taken in dictionary enumeration order. Button ItemType_i shows keys[i], and its
        // Index is i, which OnMaterialTypeSelect uses to look the type up again.
        List<string> keys = new List<string>();
        foreach (var key in currentTypeDic.Keys) {
            keys.Add(key);
        }
        int totalTypeNumber = MaterialTypeTable.transform.childCount;
        for (int i = 0; i < totalTypeNumber; i++) {
            MaterialTypeTable.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < keys.Count; i++) {
            // The table needs a child named ItemType_i for every type.
            GameObject go1 = MaterialTypeTable.transform.Find("ItemType_" + i).gameObject;
            go1.SetActive(true);
            if (go1.GetComponent<MaterialItem>() == null) {
                go1.AddComponent<MaterialItem>().name = keys[i] + "_" + Time.realtimeSinceStartup;
            }
            // The highlight starts on the first type, matching the materials filled below.
            if (i == 0) {
                ItemHeightBackGround.gameObject.SetActive(true);
                ItemHeightBackGround.transform.localPosition = go1.transform.localPosition;
            }

            MaterialItem tt = go1.GetComponent<MaterialItem>();
            tt.Index = i;
            tt.AddEventlistner();
            tt.callBack = OnMaterialTypeSelect;
            UILabel tempt = go1.GetComponentInChildren<UILabel>();
            if (tempt != null) {
                tempt.text = keys[i];
            }
        }
        currentKeys = keys;
        currentSmallIndex = 0;
        // The tiles first show the materials of the first type.
        List<int> currentV = currentTypeDic[currentKeys[currentSmallIndex]];
        FillMaterialTable(index, currentV);
        currentSelectMaterialTypeIndex = index;
    }

    /// <summary>
    /// values are positions into MaterialData.material[index], as stored in currentTypeDic.
    /// </summary>
    private void FillMaterialTable(int index, List<int> values) {
        //下方继续添加材质
        if (MaterialData.material == null) {
            return;
        }
        List<ItemMaterial> temp = new List<ItemMaterial>();
        for (int i = 0; i < values.Count; i++) {
            var vv = values[i];
            temp.Add(MaterialData.material[index][vv]);
        }
        int totalMaterialTypeNumber = MaterialListTable.transform.childCount;
        for (int i = 0; i < totalMaterialTypeNumber; i++) {
            MaterialListTable.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < temp.Count; i++) {
            // The table needs a child named Texture_i for every material shown.
            GameObject go1 = MaterialListTable.transform.Find("Texture_" + i).gameObject;
            go1.SetActive(true);
            if (go1.GetComponent<MaterialItem>() == null) {
                go1.AddComponent<MaterialItem>();
            }
            MaterialItem tt = go1.GetComponent<MaterialItem>();
            tt.AddEventlistner();
            tt.Index = i;
            // The tile's Awake has already run by now, so setting data starts its thumbnail
            // download.
            tt.data = temp[i];
            // The timestamp makes each fill's tile names distinct for the repeat-click check in
            // OnMaterialSelect.
            tt.name = tt.data.material_name + "_" + Time.realtimeSinceStartup;
            tt.callBack = OnMaterialSelect;
        }
    }

    /// <summary>
    /// Shows the materials of the clicked type within the current part and moves the highlight onto
    /// that button.
    /// </summary>
    private void OnMaterialTypeSelect(MaterialItem obj) {
        //获取其相应的下标，然后逻辑处理
        Debug.LogError(obj.Index);
        List<int> currentV = currentTypeDic[currentKeys[obj.Index]];
        currentSmallIndex = obj.Index;
        FillMaterialTable(currentSelectMaterialTypeIndex, currentV);
        ItemHeightBackGround.transform.localPosition = obj.transform.localPosition;
    }

    private void OnMaterialTypeSelect(ItemMaterial obj) {
        Debug.LogError(Time.realtimeSinceStartup + "item" + obj);
    }

    /// <summary>
    /// Clicks are dropped within 1 s of the last accepted one. They are also dropped while the
    /// loader shows partial progress and under 5 s have passed, and when the same tile is clicked
    /// again. For example, after a click at t=10, one at t=10.5 is dropped, one at t=12 with fill
    /// 0.4 is dropped, and one at t=16 passes.
    /// </summary>
    private void OnMaterialSelect(MaterialItem obj) {
        if (Time.realtimeSinceStartup - lastClickTime < 1f) {
            return;
        }
		if (LoadingSprite.fillAmount > 0 && LoadingSprite.fillAmount < 1f && Time.realtimeSinceStartup - lastClickTime < 5f) {
            return;
        }
        if (lastSelectMaterialObjName == obj.name) {
            return;
        }

        // Subscribers get the product id, the part index as text and the chosen material.
        if (OnMaterialClick != null) {
            OnMaterialClick(currrentProduceID, (currentSelectMaterialTypeIndex).ToString(), obj.data);
        }
        MaterialName.text = "材质选择：" + obj.data.material_name;
        if (LoadingSprite != null) {
            LoadingSprite.gameObject.SetActive(true);
            // Both spinners sit on the clicked tile, and the fill starts at 0 for SetProgress to
            // advance.
            LoadingSprite.transform.localPosition = obj.transform.localPosition - new Vector3(0.4f, 0f, 0f);
            LoadingSprite.fillAmount = 0;
        }

        if (LoadingSprite2 != null) {
            LoadingSprite2.gameObject.SetActive(true);
            LoadingSprite2.GetComponent<LoadingCircle>().enabled = true;
            LoadingSprite2.transform.localPosition = LoadingSprite.transform.localPosition;
        }
        // The time and name are recorded only for clicks that get through the checks above.
        lastClickTime = Time.realtimeSinceStartup;
        lastSelectMaterialObjName = obj.name;
    }

    public void SetProgress(float currentMaterialProgress) {
        if (LoadingSprite != null) {
            LoadingSprite.fillAmount = currentMaterialProgress;
        }
    }

    public void UpdateInfo(ItemNew itemNew) {
        ItemName.text = itemNew.goods_name;
        ItemPrice.text = itemNew.shop_price;
    }

    /// <summary>
    /// The signature of OnMaterialClick handlers.
    /// </summary>
    public delegate void _OnMaterialClick(string produceID, string typeID, ItemMaterial itemMaterial);
}
