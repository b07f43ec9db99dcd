/*
 * Builds one GroupButton per replaceable group of a product, cloned from a "ButtonPre" child into
 * "Grid". SetGoupView clears the old buttons and hides the panel when the product has no dependent
 * objects. Otherwise it shows the panel and passes each group, with the product, to its button;
 * clicking one of these buttons then fills the DateView.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel.AssetBundleManager;

public class GroupView : MonoBehaviour {
    /// <summary>
    /// 组按钮预制体
    /// </summary>
    GameObject btnPre;
    /// <summary>
    /// 容器Transform
    /// </summary>
    Transform gridTran;
    void Awake()
    {
        this.btnPre = this.transform.Find("ButtonPre").gameObject;
        this.gridTran = this.transform.Find("Grid");
    }
    /// <summary>
    /// 设置可替换的组的信息
    /// </summary>
    /// <param name="productObj"></param>
    public void SetGoupView(TbProduct_Rep_Obj productObj)
    {
        ClearChild();
        // Clearing runs before this check, so a product without groups leaves no stale buttons
        // from the previous product.
        if (!productObj.Pb_HasDependObjs)
        {
            //没有可替换的物体
            Hide();
            return;
        }

        Show();
        //获得所有可修改的组
        TbAssetBundle_Depend_Targets_Group[] groups = productObj.AllDependTargetsGroups;
        Debug.Log("当前商品可交互的部位组有：--"+groups.Length+"--处    ");
        for (int index = 0; index < groups.Length; index++)
        {
            //创建组按钮UI
            GameObject go = ApplicationUiTool.Singleton.AddChild(this.gridTran.gameObject, btnPre);
            // The label is the group's ToString result.
            go.GetComponentInChildren<Text>().text = groups[index].ToString();
            GroupButton GroupBtn = go.GetComponent<GroupButton>();
            GroupBtn.SetGroupDate(groups[index], productObj);
        }
    }
    void ClearChild()
    {
        // Returns early when the grid was not found in Awake.
        if (this.gridTran == null)
        {
            return;
        }
        int Num = gridTran.childCount;
        for (int index = Num-1; index >= 0; index--)
        {
            Destroy(gridTran.GetChild(index).gameObject);
        }
    }
    void Hide()
    {
        this.gameObject.SetActive(false);
    }
    void Show()
    {
        this.gameObject.SetActive(true);
    }
}
