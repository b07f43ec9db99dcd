/*
 * Handles selecting a curtain object in the 3D scene, adjusting its texture tiling with a slider,
 * and swapping its material. SelectSingleTarget checks the scene state, resolves the object's
 * depend target and category id, and moves the object to layer 21. It also shows the background
 * and cancel button and seeds the slider from the current tiling. A material click builds a new
 * abDate and raises abDateWatingRes, which blocks further selections. The static completion event
 * then applies the loaded material only when it reports that same abDate. CancelSelectWall
 * restores the saved layer and hides the controls.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using Oblavel.AssetBundleManager;

public class CurtainSelectController : MonoBehaviour
{

    private GameObject wallBgObj;
    private Button cancelBtn;

    private GameObject currentSelectWallObj;
    private TbAssetBundle_Depend_Target currentTargetDate;
    private MatData currentMaterialDate;

    private Slider scaleSlider;
    private float newDistance, oldDistance;

    private int catIdInt;

    private int objlayer;

    private MeshRenderer mr;

    private static CurtainSelectController _curtainSelectController = null;

    /// <summary>
    /// Uses an existing instance in the scene if there is one; otherwise creates a GameObject that
    /// survives scene loads.
    /// </summary>
    public static CurtainSelectController Singleton
    {
        get
        {
            if (_curtainSelectController == null)
            {

                _curtainSelectController = FindObjectOfType(typeof(CurtainSelectController)) as CurtainSelectController;
                if (_curtainSelectController == null)
                {
                    GameObject go = new GameObject("CurtainSelectController");
                    _curtainSelectController = go.AddComponent<CurtainSelectController>();
                    DontDestroyOnLoad(go);
                }
            }
            return _curtainSelectController;
        }
    }


    void OnEnable()
    {
        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed += TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed += On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;
    }

    /// <summary>
    /// Closes the loading status whenever any material or texture load completes, without checking
    /// which object loaded.
    /// </summary>
    void On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent(TbMaterial_Or_Texture_Rep_Obj whichobj, bool wasdownloadonly, bool isloaded)
    {
        ApplicationUiTool.Singleton.ClossLoadingStatu();
    }

    void OnDestroy()
    {
        TbAssetBundle_Data_Obj._On_AssetBundle_Data_Obj_StartFromIdOnly_Completed -= TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed;
        TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed -= On_TbMat_Or_Tex_Rep_Obj_LoadAsset_CompletedEvent;
    }


    /// <summary>
    /// 选中一个墙体
    /// </summary>
    /// <param name="obj"></param>
    public void SelectSingleTarget(GameObject obj)
    {
        // Set before the guards below, so the click state changes even when the selection is
        // refused.
        Scene3D.Me.OnClickState = Scene3D.OnState.Curtain;
        if (TSingleton<UtilParam>.Me.isHall)
            return;

        // While a material bundle is still loading, new selections are ignored.
        if (abDateWatingRes)
            return;

        if (!GuidancePanel.Me.IsGuidanceFinishBy3DScene) return;



        currentTargetDate = TbAssetsManager.Singleton.AskToTry_GetDependTarget_For_SceneElement(obj);

        if (currentTargetDate == null)
            return;

        // The category id is parsed from the target name; a value of 0 or less means the name
        // lacks its type-id prefix.
        catIdInt = TbAmConstantData.Tb_GetIntIdFromTargetNameString(currentTargetDate.P_Target_Name);

        if (catIdInt <= 0)
        {
            Debug.LogError("ccc7" + catIdInt);
            ApplicationUiTool.Singleton.ShowTip("被选中的target没有按正确的命名标准，请检查命名前是否追加类型ID", AlertViewDuration.Short);
            return;
        }

        if (null == wallBgObj)
        {
            wallBgObj = UIManagerController.Me.transform.Find("UICamera/WallBg").gameObject;
        }

        // One-time wiring, guarded by the null check so listeners are not added twice; the slider
        // range comes from TbAmConstantData.
        if (null == cancelBtn)
        {
            cancelBtn = Scene3D.Me.transform.Find("CurtainSelectBtn").GetComponent<Button>();
            cancelBtn.onClick.AddListener(CancelSelectWall);
            scaleSlider = cancelBtn.transform.GetComponentInChildren<Slider>();
            scaleSlider.onValueChanged.AddListener(ScaleMeshRenderer);
            scaleSlider.maxValue = TbAmConstantData.MaxValueAllowed_TexModTO;
            scaleSlider.minValue = TbAmConstantData.MinValueAllowed_TexModTO;
        }


        cancelBtn.gameObject.SetActive(true);
        currentSelectWallObj = obj;
        wallBgObj.gameObject.SetActive(true);

        // Saved so CancelSelectWall can put the object back on its own layer after the temporary
        // layer 21.
        objlayer = obj.layer;


        obj.layer = 21;


        mr = currentSelectWallObj.GetComponent<MeshRenderer>();


        Vector2 scaleModifer = TbAssetsManager.Singleton.AskToGet_Texture_TileOrOffset(mr, TbModTexOption.Tiling);

        // Only x is read. Assigning value raises onValueChanged when it differs, and
        // ScaleMeshRenderer then applies (v, v) uniformly.
        scaleSlider.value = scaleModifer.x;

        EditorTool.Instance.AddBtn(SideBarMenuButtonController.StateButton.Finish, true, "窗帘", catIdInt.ToString());
    }


    /// <summary>
    /// Assumes a prior SelectSingleTarget, since it restores the layer on currentSelectWallObj.
    /// </summary>
    private void CancelSelectWall()
    {

        currentSelectWallObj.layer = objlayer;


        currentTargetDate = null;
        currentSelectWallObj = null;
        wallBgObj.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(false);
        EditorTool.Instance.AddBtn(SideBarMenuButtonController.StateButton.Finish, false, "窗帘", catIdInt.ToString());
        EntityTapMe.lastSelect = null;
    }


    public void OnMaterialBtnClick(MatData materialDate)
    {
        currentMaterialDate = materialDate;


        ChangeWallMaterial();
    }


    /// <summary>
    /// Replacing abDate means a completion for any earlier bundle fails the identity check in the
    /// handler below.
    /// </summary>
    public void ChangeWallMaterial()
    {
        if (WWWHelp.Instance.isLoadingOrDispoing)
            return;
        sceneDate = TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj();
        abDate = new TbAssetBundle_Data_Obj(currentMaterialDate.info.P_AB_ID, TestOnly_ForceAssetPlatform.DefaultOption);
        abDateWatingRes = true;


        LoadingPanel.Me.gameObject.SetActive(true);
        LoadingPanel.Me.showDownloadModelPanel(true);

    }







    /// <summary>
    /// 缩放mesh平铺
    /// </summary>
    /// <param name="scaleValue"></param>
    void ScaleMeshRenderer(float scaleValue)
    {
        Debug.Log(scaleValue);


        TbAssetsManager.Singleton.AskTo_Mod_Texture_TileOrOffset_For_Target(mr, currentTargetDate, TbModTexOption.Tiling, new Vector2(scaleValue, scaleValue));
    }


    TbEmptyScene_Rep_Obj sceneDate;
    TbAssetBundle_Data_Obj abDate;
    bool abDateWatingRes;



    /// <summary>
    /// The event is static, so it fires for every bundle load; only the one requested in
    /// ChangeWallMaterial is handled.
    /// </summary>
    void TbAssetBundle_Data_Obj__On_AssetBundle_Data_Obj_StartFromIdOnly_Completed(TbAssetBundle_Data_Obj dataObj, bool isSucceed)
    {
        if (abDate != dataObj)
            return;

        // Cleared before the success test, so a failed load also unblocks selection.
        abDateWatingRes = false;

        if (isSucceed)
        {
            if (sceneDate == null || abDate == null)
                return;

            TbAssetsManager.Singleton.AskToAssign_MaterialOrTexture_ToDependTarget(sceneDate, currentTargetDate, dataObj);
        }
        else
        {
            ApplicationUiTool.Singleton.ShowTip("网络异常，稍后再试", AlertViewDuration.Short);
        }
    }
}
