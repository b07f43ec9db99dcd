/*
 * Shows one labelled progress slider per product asset download and removes it when the download
 * finishes, fails or its asset load completes. Awake finds the slider template, the grid parent
 * and a count label under this object, then subscribes to product, design-set and server-bridge
 * events. progressItemDic ties each product object to its slider, and each removal destroys the
 * slider's row along with dropping its key, so the two stay in step. The class also shows how many
 * products are left to prepare. It keeps an isHide flag that turns on when a 3D scene or
 * single-product view is requested and off when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using Oblavel.HomeBarNative;

public class ProgressBarManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces it.
    /// </summary>
    public static ProgressBarManager Me = null;
    /// <summary>
    /// One slider per product object: an entry is added on the product's first progress event below
    /// 1 and removed at progress 1, on failure, when its asset load completes, or by ForceExist.
    /// </summary>
    private Dictionary<TbProduct_Rep_Obj, Slider> progressItemDic = new Dictionary<TbProduct_Rep_Obj, Slider>();
    GameObject progressPrefab;
    GameObject gridTran;
    private const float _fixedExtraWait = 0.1f;
    private const float _timeToWait = 0.5f;
    private Text showNumberTe;
    private bool isHide;


    void Awake()
    {
        Me = this;

        // These child paths must exist under this object; Find returns null otherwise, and
        // .gameObject or GetComponent then throws here in Awake.
        progressPrefab = transform.Find("ProgressView/SliderItem").gameObject;
        gridTran = transform.Find("ProgressView/Grid").gameObject;
        showNumberTe = transform.Find("ShowNumberTe").GetComponent<Text>();

        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_DownloadProgress_Changed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_DownloadProgress_Changed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress;
        TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_RepData_Updated += TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_RepData_Updated;
        TbServerBridge._on_Load3DScene_Requested += TbServerBridge__on_Load3DScene_Requested;
        TbServerBridge._on_ProductIndieShow_Requested += TbServerBridge__on_ProductIndieShow_Requested;
        TbDesignSet_SceneData_Obj._on_DesignSet_StartClosing3DScene += TbDesignSet_SceneData_Obj__on_DesignSet_StartClosing3DScene;

    }

    /// <summary>
    /// Coroutine, so callers must start it with StartCoroutine; it waits _fixedExtraWait (0.1 s of
    /// scaled game time) before asking the native home bar to show its main UI.
    /// </summary>
    public IEnumerator StartAnimation()
    {
        Debug.LogError("start-----" + Time.time);
        Debug.LogError("Mid-----" + Time.time);
        yield return new WaitForSeconds(_fixedExtraWait);
        Debug.LogError("FUCK导入页的引导");
        TbHomeBarNativeObj.Singleton.TbU2A_AskToShow_MainUI();
        Debug.LogError("end-----" + Time.time);
    }

    private void OnDestroy()
    {
        TbServerBridge._on_Load3DScene_Requested -= TbServerBridge__on_Load3DScene_Requested;
        TbServerBridge._on_ProductIndieShow_Requested -= TbServerBridge__on_ProductIndieShow_Requested;
        TbDesignSet_SceneData_Obj._on_DesignSet_StartClosing3DScene -= TbDesignSet_SceneData_Obj__on_DesignSet_StartClosing3DScene;

        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_DownloadProgress_Changed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_DownloadProgress_Changed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
        TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress;

        TbDesignSet_SceneData_Obj._on_DesignSet_Prepare_RepData_Updated -= TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_RepData_Updated;
        TbDesignSet_SceneData_Obj._on_DesignSet_StartClosing3DScene -= TbDesignSet_SceneData_Obj__on_DesignSet_StartClosing3DScene;
    }


    /// <summary>
    /// 下载被临时停止
    /// </summary>
    /// <param name="whichProductObj"></param>
    /// <param name="wasDownloadOnly"></param>
    /// <param name="isLoaded"></param>
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        // Acts only in the Windows editor; elsewhere the row is not removed here and stays until
        // progress reaches 1 or ForceExist runs.
        if (Application.platform != RuntimePlatform.WindowsEditor)
            return;
        if (!progressItemDic.ContainsKey(whichProductObj))
            return;
        // The slider is read before Remove, since the dictionary entry is the only reference to it
        // kept here.
        DeleteSlider(progressItemDic[whichProductObj]);
        progressItemDic.Remove(whichProductObj);
    }

    //加载失败，被临时停止
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
    {
        // Same editor-only guard and removal as the load-completed handler.
        if (Application.platform != RuntimePlatform.WindowsEditor)
            return;
        if (!progressItemDic.ContainsKey(whichProductObj))
            return;
        DeleteSlider(progressItemDic[whichProductObj]);
        progressItemDic.Remove(whichProductObj);
    }
    private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_DownloadProgress_Changed(TbProduct_Rep_Obj whichProductObj, string downloadingWhat, float prog0To1)
    {
        // Runs in the Windows editor, or on other platforms only when
        // JhShowProInfoManager.Me.IsVIP is true.
        if (Application.platform != RuntimePlatform.WindowsEditor && !JhShowProInfoManager.Me.IsVIP)
            return;
        // First event for a product: a row is made only if progress is still under 1, so a
        // download that reports 1 at once never gets one; the new slider keeps its prefab value
        // until the next event.
        if (!progressItemDic.ContainsKey(whichProductObj))
        {
            //如果没有该下载任务
            if (prog0To1 < 1)
                progressItemDic.Add(whichProductObj, AddProgressUI(whichProductObj.P_ABData.P_AB_Name));
        }
        else
        {
            // Example: events of 0.4 then 1.0 move the bar to 0.4, then remove the row once the
            // value reaches 1.
            progressItemDic[whichProductObj].value = prog0To1;
            if (progressItemDic[whichProductObj].value >= 1)
            {
                DeleteSlider(progressItemDic[whichProductObj]);
                progressItemDic.Remove(whichProductObj);
            }

        }
    }

    /// <summary>
    /// 强制进度条消失
    /// </summary>
    public void ForceExist()
    {
        // Destroys every row first and clears the map after the loop, since a dictionary cannot be
        // changed while it is being enumerated.
        foreach (var item in progressItemDic)
        {
            DeleteSlider(item.Value);
        }
        progressItemDic.Clear();
    }

    private Slider AddProgressUI(string loadObjName)
    {
        // Clones the SliderItem template under the grid and labels it with the asset bundle name.
        var progressUIObj = ApplicationUiTool.Singleton.AddChild(gridTran, progressPrefab);
        progressUIObj.transform.Find("Text").GetComponent<Text>().text = loadObjName;
        var progressUI = progressUIObj.GetComponentInChildren<Slider>();
        return progressUI;
    }

    private void DeleteSlider(Slider slider)
    {
        // Destroys the slider's parent to take the whole row with its label, which relies on the
        // slider being a direct child of the item's root.
        Destroy(slider.transform.parent.gameObject);
    }


    private void TbDesignSet_SceneData_Obj__on_DesignSet_Prepare_RepData_Updated(TbDesignSet_SceneData_Obj whichDesignSetDataObj, TbProduct_Rep_Obj whichProductObj, int numLeftToPrepare)
    {
        // The label hides once nothing is left to prepare; with 3 left it shows the product id
        // followed by the remaining count, 3.
        showNumberTe.enabled = numLeftToPrepare != 0;
        showNumberTe.text = whichProductObj.P_ID + "剩余数量：" + numLeftToPrepare;
    }


    private void TbServerBridge__on_ProductIndieShow_Requested(ProductShowOption showOption, GameObject go, string prodId)
    {
        Debug.Log("////进入单体展示时 call3D");

        // Under native UI the flag is left alone.
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        if (isHide == false)
            isHide = true;
    }

    private void TbServerBridge__on_Load3DScene_Requested(string designWorkIdOrEmptySceneId, Start3DSceneOption startOption, EditOption editOption, int startingChannel, bool isHall)
    {
        Debug.LogError(" //进入3D" + designWorkIdOrEmptySceneId);
        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        if (isHide == false)
            isHide = true;
    }

    /// <summary>
    /// Called from outside this class; only a FromProductId exit clears isHide, and other show
    /// options leave it set.
    /// </summary>
    public void ClossSingleShowEvent(ProductShowOption _showOption)
    {
        Debug.LogError("//退出3D");

        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        if (_showOption == ProductShowOption.FromProductId)
        {
            if (isHide == true)
                isHide = false;
        }
    }

    /// <summary>
    /// Clears isHide when the 3D scene starts closing, unless native UI is in use.
    /// </summary>
    private void TbDesignSet_SceneData_Obj__on_DesignSet_StartClosing3DScene(TbDesignSet_SceneData_Obj whichDesignSetDataObj)
    {
        Debug.LogError("关闭3D 3D");


        if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            return;

        if (isHide == true)
            isHide = false;
    }
}
