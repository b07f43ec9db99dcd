/*
 * Lets the user pick a wall object in the 3D scene, shows a cancel button with a tiling slider,
 * and swaps the wall's material by creating a TbAssetBundle_Data_Obj from an asset-bundle id and
 * waiting for its static completion event. The completion handler assigns the loaded material to
 * currentTargetDate through TbAssetsManager. For batches, it then takes the next pair from
 * need_load_wall_id_list, so each load starts only after the previous one completes. Handlers are
 * subscribed in OnEnable and removed in OnDestroy. abDate, sceneDate, currentTargetDate,
 * abDateWatingRes and designload are shared between the select, load and completion methods.
 */
using System.Collections.Generic;
using com.welvilin;
using UnityEngine;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine.UI;
using HybridWebSocket;
using Effect.FingerGesture;



public class WallSelectController : MonoBehaviour
{
    /// <summary>
    /// Incremented on each successful asset-bundle completion that matches abDate.
    /// </summary>
    public int currentSelectWallObjsign = 0;
    private GameObject wallBgObj;
    private Button cancelBtn;
    private static WallSelectController _wallSelectController = null;


    /// <summary>
    /// Reuses a component already in the scene if one exists; only a component created here is
    /// marked DontDestroyOnLoad.
    /// </summary>
    public static WallSelectController Singleton
    {
        get
        {
            if (_wallSelectController == null)
            {
                _wallSelectController = GameObject.FindObjectOfType<WallSelectController>();
                if (_wallSelectController == null)
                {
                    var go = new GameObject("WallSelectController");
                    _wallSelectController = go.AddComponent<WallSelectController>();
                    DontDestroyOnLoad(go);
                }
            }
            return _wallSelectController;
        }
    }
    /// <summary>
    /// Both events are static, so OnDestroy must remove these handlers.
    /// </summary>
    void  OnEnable() {
        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed += TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;

        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed += On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;
    }

    /// <summary>
    /// Selects how a successful or failed load ends: 0 (OnMaterialBtnClick) closes the loading
    /// status, 1 (OnMaterialBtnClick2) leaves it open.
    /// </summary>
    int designload = 0;




    private string lastUrl = string.Empty;

    GameObject lastSelectObject = null;

    Transform lastTargetTransform;

    bool needToDispose;

    int again;

    /// <summary>
    /// Does not check which object raised the event; it records the latest material object, its
    /// bundle URL and the wall it was loaded for.
    /// </summary>
    void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, bool wasdownloadonly, bool isloaded)
    {
        // When the same wall gets another material, the previous one's main asset is released
        // first, so only the newest is held per wall.
        if (lastSelectObject == currentSelectWallObj && lastMaterialOrTexture != null)
        {
            lastMaterialOrTexture.Release_MainAsset();
            lastMaterialOrTexture = null;
        }
        lastMaterialOrTexture = whichobj;
        lastUrl = whichobj.AssignInfo.P_AssignedBundleData.P_File_URL;
        lastSelectObject = currentSelectWallObj;
    }

    /// <summary>
    /// Closes the last held material and detaches from the static events, so they no longer call
    /// into this destroyed component.
    /// </summary>
    void OnDestroy() {
        if (lastMaterialOrTexture != null)
        {
            lastMaterialOrTexture.DoGeneralClosing();
            lastMaterialOrTexture = null;
        }
        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed -= TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed -= On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;
    }

    /// <summary>
    /// Returns the background overlay found in SelectSingleTarget, not the selected wall.
    /// </summary>
    public GameObject currentSelect
    {
        get
        {
            return wallBgObj;
        }
    }
    private GameObject currentSelectWallObj;
    private TbAssetBundle_Depend_Target currentTargetDate;

    private MatData currentMaterialDate;
    public int objlayer;
    private Slider scaleSlider;
    private MeshRenderer mr;
    private float newDistance;
    private float oldDistance;
    private int catIdInt;
    /// <summary>
    /// Starts an interactive wall selection. It needs no selection to be active (CancelSelectWall
    /// clears it) and no material load still pending.
    /// </summary>
    public void SelectSingleTarget(GameObject obj)
    {
        if (MainLogic.Instance == null || obj == null || Scene3D.Me == null) return;
        if (null != WWWHelp.Instance && WWWHelp.Instance.isLoadingOrDispoing)
        {
            Debug.LogError("正在加载" + Time.realtimeSinceStartup);
            return;
        }
        // A non-null target means a selection is already open, so a second click is ignored until
        // it is cancelled.
        if (currentTargetDate != null)
        {
            Debug.LogError("已经在选！" + currentTargetDate);

            return;
        }
        // The click state is set before the hall, pending-load and guidance checks, so it stays
        // Wall even if one of them returns.
        Scene3D.Me.OnClickState = Scene3D.OnState.Wall;
        if (TSingleton<UtilParam>.Me.isHall) return;
        if (abDateWatingRes) return;
        if (!GuidancePanel.Me.IsGuidanceFinishBy3DScene) return;
        #region

        currentTargetDate = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(obj);

        if (currentTargetDate == null && lastCurrentTargetDate != null)
        {
            currentTargetDate = lastCurrentTargetDate;
        }
        if (currentTargetDate == null)
        {
            return;
        }
        catIdInt = TbAmConstantData.Tb_GetIntIdFromTargetNameString(currentTargetDate.P_Target_Name);

        // A value of 0 or less means the target name has no type-id prefix. The target is cleared
        // again so the guard above does not block the next selection.
        if (catIdInt <= 0)
        {
            ApplicationUiTool.Singleton.ShowTip("被选中的target没有按正确的命名标准，请检查命名前是否追加类型ID");
            currentTargetDate = null;
            return;
        }



        #region Get UI Objects

        if (null == wallBgObj)
        {
            wallBgObj = UIManagerController.FindObjectOfType<UIManagerController>().transform.Find("UICamera/WallBg").gameObject;
        }

        // The lookup and listener setup run only while cancelBtn is still unset, so the click and
        // slider listeners are added once.
        if (null == cancelBtn)
        {
            if (null == Scene3D.Me) return;
            Transform btnTrs = Scene3D.Me.transform.Find("WallCancelSelectBtn");
            if (null != btnTrs)
            {
                cancelBtn = btnTrs.GetComponent<Button>();
                if (null != cancelBtn)
                {
                    cancelBtn.onClick.AddListener(CancelSelectWall);

                    scaleSlider = cancelBtn.transform.GetComponentInChildren<Slider>();
                    scaleSlider.onValueChanged.AddListener(ScaleMeshRenderer);
                    scaleSlider.maxValue = TbAmConstantData.MaxValueAllowed_TexModTO;
                    scaleSlider.minValue = TbAmConstantData.MinValueAllowed_TexModTO;

                }
            }
        }
        #endregion
        if (null != cancelBtn) cancelBtn.gameObject.SetActive(true);
        // Records that a different wall is now selected; ChangeWallMaterial and
        // ChangeWallMaterial2 reset the flag.
        if (currentSelectWallObj != obj)
        {
            wallObjChange = true;
        }
        currentSelectWallObj = obj;
        #endregion
        wallBgObj.gameObject.SetActive(true);


        // The wall is moved to layer 20 while selected; the saved layer is restored in
        // CancelSelectWall.
        objlayer = obj.layer;
        obj.layer = 20;
        mr = currentSelectWallObj.GetComponent<MeshRenderer>();
        var tileset = Oblavel.AssetBundleManager.TbAssetsManager.Singleton.AskToGet_Texture_TileOrOffset(mr, TbModTexOption.Tiling);
        // The slider shows the current x tiling, clamped to the min/max above. When the value
        // changes, onValueChanged calls ScaleMeshRenderer, which writes (x, x) back.
        scaleSlider.value = tileset.x;
        
        EditorTool.Instance.AddBtn(SideBarMenuButtonController.StateButton.Finish, true, "墙壁", catIdInt.ToString());

    }
    /// <summary>
    /// Does nothing if no target is selected. Otherwise it undoes SelectSingleTarget: restores the
    /// layer, drops any pending batch and its callback, and hides the overlay and button.
    /// </summary>
    public void CancelSelectWall()
    {

        if (currentTargetDate == null)
        {
            return;
        }
        currentSelectWallObj.layer = objlayer;
        currentTargetDate = null;
        currentSelectWallObj = null;

        need_load_wall_id_list = null;
        on_complete_callback = null;
        if (wallBgObj != null) wallBgObj.gameObject.SetActive(false);
        if (cancelBtn != null) cancelBtn.gameObject.SetActive(false);
        
        if (EditorTool.Instance != null) EditorTool.Instance.AddBtn(SideBarMenuButtonController.StateButton.Finish, false, "墙壁",catIdInt.ToString());

        EntityTapMe.lastSelect = null;
    }
    TbAssetBundle_Depend_Target lastCurrentTargetDate = null;

    TbMaterial_Or_Texture_Rep_Obj lastMaterialOrTexture = null;//用于摧毁

    MatData lastMaterialData;

    /// <summary>
    /// 从面板里拿到材质信息
    /// </summary>
    /// <param name="materialDate"></param>
    public void OnMaterialBtnClick(MatData materialDate)
    {
        // Ignored while a download runs, or when this same material was already applied to the
        // wall currently selected (lastSelectObject is set by the load-completed handler).
        if (WWWHelp.Instance.isLoading|| (lastMaterialData == materialDate&&lastSelectObject==currentSelectWallObj))
        {

            Debug.LogError("正在加载！！" + materialDate);
            return;
        }
        lastMaterialData = materialDate;

        on_complete_callback = null;
        currentMaterialDate = materialDate;
        Debug.LogErrorFormat("materialDate {0} ", materialDate);
        designload = 0;
        ChangeWallMaterial();
    }
    bool wallObjChange = false;
    /// <summary>
    /// 改变材质
    /// </summary>
    public void ChangeWallMaterial()
    {
        // Only stores the new data object in abDate and marks it pending. The work continues in
        // the completion handler, which acts only on an event for this same object.
        ApplicationUiTool.Singleton.ShowLoadingStatu(false);
        LoadingPanel.Me.gameObject.SetActive(true);
        LoadingPanel.Me.showDownloadModelPanel(true);

        wallObjChange = false;
        sceneDate = TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();
        abDate = new TbAssetBundle_Data_Obj(currentMaterialDate.info.P_AB_ID);
        // While true, SelectSingleTarget refuses new selections. It is cleared on failure, or on
        // success when no batch list exists.
        abDateWatingRes = true;


    }

    /// <summary>
    /// 从面板里拿到材质信息黑模状态下
    /// </summary>
    /// <param name="materialDate"></param>
    public void OnMaterialBtnClick2(MatData materialDate)
    {
        if (WWWHelp.Instance.isLoading)
        {
            Debug.LogError("正在加载！！");
            return;
        }

        on_complete_callback = null;
        currentMaterialDate = materialDate;
        // No same-material check here; designload 1 keeps the loading status open after
        // completion.
        designload = 1;
        ChangeWallMaterial2();
    }

    public void ChangeWallMaterial2()
    {
        Debug.LogErrorFormat("ChangeWallMaterial2************");
        wallObjChange = false;
        sceneDate = TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();
        abDate = new TbAssetBundle_Data_Obj(currentMaterialDate.info.P_AB_ID);
        Debug.LogErrorFormat("mater {0}", currentMaterialDate.info.P_AB_ID.ToString());
        abDateWatingRes = true;
        LoadingPanel.Me.gameObject.SetActive(true);

    }

    public void SelectSingleTarget2(GameObject obj)
    {
        // Selects without UI or guards. A null target is only logged, so a later completion would
        // assign to a null target.
        currentTargetDate = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(obj);

        if (currentTargetDate == null && lastCurrentTargetDate != null)
        {
            currentTargetDate = lastCurrentTargetDate;
        }
        if (currentTargetDate == null)
        {
            Debug.LogErrorFormat("被选中的target没有按正确的命名标准，请检查命名前是否追加类型ID");
        }
        // Both the saved and the current layer are "Wall", so CancelSelectWall leaves the object
        // on the Wall layer.
        objlayer = LayerMask.NameToLayer("Wall");
        obj.layer = LayerMask.NameToLayer("Wall");
        if (currentSelectWallObj != obj)
        {
            wallObjChange = true;
        }
        currentSelectWallObj = obj;
    }

    /// <summary>
    /// Pairs of wall object and asset-bundle id still waiting to load. The completion handler takes
    /// one pair per finished load.
    /// </summary>
    public List<KeyValuePair<GameObject, string>> need_load_wall_id_list;

    public RetLoadResourceMessageCallback on_complete_callback;

    /// <summary>
    /// Starts a batch. The input is copied, and each pair is removed from the copy as it is
    /// examined. Pairs whose object has no depend target are skipped. The first pair that has one
    /// starts a load and the loop stops, leaving the rest for the completion handler. Example: for
    /// [(A,"1"),(B,"2"),(C,"3")] where A has no target, A is dropped, "2" is loaded and [C]
    /// remains. An empty input starts nothing and never calls the callback.
    /// </summary>
    public void ChangeMaterialList(List<KeyValuePair<GameObject, string>> wall_id_keypair, RetLoadResourceMessageCallback callback)
    {
        on_complete_callback = callback;
        if (sceneDate == null)
        {
            sceneDate = TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();

        }
        need_load_wall_id_list = new List<KeyValuePair<GameObject, string>>();
        need_load_wall_id_list.AddRange(wall_id_keypair);
        foreach (var item in wall_id_keypair)
        {
            need_load_wall_id_list.Remove(item);

            currentTargetDate = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(item.Key);
            if (currentTargetDate == null)
            {
                // The callback fires here only when the skipped pair was the last one left, so a
                // batch with no valid targets still completes.
                if (need_load_wall_id_list == null || need_load_wall_id_list.Count == 0)
                {
                    if (need_load_wall_id_list != null) need_load_wall_id_list = null;
                    if (on_complete_callback != null) on_complete_callback();
                }
            }
            else
            {
                abDate = new TbAssetBundle_Data_Obj(item.Value);
                break;

            }

        }

    }

    /// <summary>
    /// Slider listener: applies the value as uniform tiling to the renderer cached by
    /// SelectSingleTarget.
    /// </summary>
    private void ScaleMeshRenderer(float scaleValue)
    {
        Debug.Log(scaleValue);
        TbAssetsManager.Singleton.AskTo_Mod_Texture_TileOrOffset_For_Target(mr, currentTargetDate, TbModTexOption.Tiling, new Vector2(scaleValue, scaleValue));
    }


    public void ScaleMeshRenderer2(float scaleValue)
    {
        Debug.Log(scaleValue + " " + currentSelectWallObj.name + " " + currentTargetDate + " " + TbModTexOption.Tiling);

        // Re-reads the renderer from the current wall, because SelectSingleTarget2 does not cache
        // it.
        mr = currentSelectWallObj.GetComponent<MeshRenderer>();
        TbAssetsManager.Singleton.AskTo_Mod_Texture_TileOrOffset_For_Target(mr, currentTargetDate, TbModTexOption.Tiling, new Vector2(scaleValue, scaleValue));
    }


    #region Methods and Data


    bool abDateWatingRes;
    TbEmptyScene_Rep_Obj sceneDate;
    TbAssetBundle_Data_Obj abDate;
    void TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(
    TbAssetBundle_Data_Obj dataObj, bool isSucceed)
    {
        // Completion events for any other data object are ignored, because only abDate is awaited.
        if (abDate != dataObj)
        {
            Debug.LogError("数据不符合！");
            return;
        }
        
        if(isSucceed)
        {
            currentSelectWallObjsign +=1;
            if (sceneDate == null || abDate == null)
            {
                if (need_load_wall_id_list == null || need_load_wall_id_list.Count == 0)
                {
                    if (need_load_wall_id_list != null) need_load_wall_id_list = null;
                    if (on_complete_callback != null) on_complete_callback();

                    return;
                }
                return;
            }


            // Assigns the loaded bundle as material or texture to currentTargetDate. That target
            // must still be the one chosen when the load started.
            TbAssetsManager.Singleton.AskToAssign_MaterialOrTexture_ToDependTarget(
                sceneDate, currentTargetDate, abDate);
        }else
        {
            // On failure, the waiting flag is cleared and the callback is invoked even if batch
            // pairs remain. need_load_wall_id_list is left as it is.
            ApplicationUiTool.Singleton.ShowTip("网络异常，稍后再试");
            abDateWatingRes = false;
            if (designload == 0) ApplicationUiTool.Singleton.ClossLoadingStatu();
            if (on_complete_callback != null) on_complete_callback();
            return;
        }
        if (need_load_wall_id_list != null)
        {
            // Iterates a copy so pairs can be removed from the live list during the loop.
            var tmp_list = new List<KeyValuePair<GameObject, string>>();
            tmp_list.AddRange(need_load_wall_id_list);

            foreach (var item in tmp_list)
            {
                need_load_wall_id_list.Remove(item);

                currentTargetDate = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(item.Key);
                
                if (currentTargetDate==null)
                {
                    if (need_load_wall_id_list == null || need_load_wall_id_list.Count == 0)
                    {
                        if (need_load_wall_id_list != null) need_load_wall_id_list = null;
                        if (on_complete_callback != null) on_complete_callback();
                        return;
                    }
                }
                else
                {
                    // Starts the next load and returns; this handler runs again when that load
                    // completes. Example: with [C] left, C is removed (list now empty) and loaded.
                    // On C's completion the empty list skips the loop and reaches the final
                    // callback.
                    abDate = new TbAssetBundle_Data_Obj(item.Value);
                    return;

                }
            }
        }else
        {

            // Single-selection path: no batch list, so the pending flag ends here.
            abDateWatingRes = false;
            if (designload == 0) ApplicationUiTool.Singleton.ClossLoadingStatu();
        }



        // Ends a batch whose list is empty: the list is cleared to null and the caller's callback
        // runs.
        if (need_load_wall_id_list == null || need_load_wall_id_list.Count == 0)
        {
            if (need_load_wall_id_list != null) need_load_wall_id_list = null;
            if (on_complete_callback != null) on_complete_callback();
        }
    }
    #endregion
}
