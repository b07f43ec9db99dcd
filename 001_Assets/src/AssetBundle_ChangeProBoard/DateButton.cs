/*
 * Holds one replaceable bundle entry behind a list button and, when clicked, asks the asset
 * manager singleton to apply it. One of two setters must run before a click. SetGroupDate fills
 * the product and group fields for the grouped case. SetEmptyDate fills the target and scene
 * object for the empty-scene case. Each setter also sets isEmptyScene, so the click sends the
 * matching request, while the fields of the other setter keep whatever they held.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel.AssetBundleManager;

/// <summary>
/// 挂在DateButton预制体上的脚本
/// </summary>
public class DateButton : MonoBehaviour {
    private TbProduct_Rep_Obj productObj;
    private TbAssetBundle_Depend_Targets_Group byGroup;
    private TbAssetBundle_Data_Obj objDate;
    /// <summary>
    /// 如果是空场景，该字段才存在
    /// </summary>
    private TbEmptyScene_Rep_Obj repObj_Scene;
    /// <summary>
    /// 如果空场景，该物体才存在
    /// </summary>
    private TbAssetBundle_Depend_Target whichTarget;

    /// <summary>
    /// 是否是空场景
    /// </summary>
    private bool isEmptyScene;

    void Awake()
    {
        // The listener is added in Awake, so it is in place before the creating view calls either
        // setter.
        this.GetComponent<Button>().onClick.AddListener(OnBtnClick);
    }
    /// <summary>
    /// 设置可更换的组数据，通过组按钮点击传来参数
    /// </summary>
    /// <param name="objDate"></param>
    /// <param name="byGroup"></param>
    /// <param name="productObj"></param>
    public void SetGroupDate(TbAssetBundle_Data_Obj objDate, TbAssetBundle_Depend_Targets_Group byGroup, TbProduct_Rep_Obj productObj)
    {
        isEmptyScene = false;
        this.productObj = productObj;
        this.objDate = objDate;
        this.byGroup = byGroup;
    }
    /// <summary>
    /// 设置空场景可更换数据
    /// </summary>
    /// <param name="objDate"></param>
    /// <param name="whichTarget"></param>
    /// <param name="repObj_Scene"></param>
    public void SetEmptyDate(TbAssetBundle_Data_Obj objDate, TbAssetBundle_Depend_Target whichTarget, TbEmptyScene_Rep_Obj repObj_Scene)
    {
        isEmptyScene = true;
        this.objDate = objDate;
        this.whichTarget = whichTarget;
        this.repObj_Scene = repObj_Scene;
    }
    /// <summary>
    /// 可更换数据按钮点击
    /// </summary>
    void OnBtnClick()
    {
        // The branch follows whichever setter ran last; for example, after SetEmptyDate the flag
        // is true and the group request is never sent.
        if (!isEmptyScene)
        {
            //如果不是空场景
            if (objDate != null && byGroup != null)
            {
                Debug.Log("----productObj------" + productObj.P_ID);
                Debug.Log("----byGroup------" + byGroup.P_TargetGrp.Length);
                Debug.Log("----objDate------" + objDate.P_Object_Name);
                TbAssetsManager.Singleton.AskToAssign_MaterialOrTexture_ToDependTargetsGroup(productObj, byGroup, objDate);
            }
        }
        else
        {
            //如果是空场景
            TbAssetsManager.Singleton.AskToAssign_MaterialOrTexture_ToDependTarget(repObj_Scene, whichTarget, objDate);
        }
    }
}
