/*
 * Fills a grid with one DateButton per replaceable bundle entry, either for a product group or for
 * an empty-scene target. Each button is cloned from the "ButtonPre" child into "Grid", and Awake
 * must run first because every method relies on the two transforms it finds. Each fill clears the
 * previous buttons and asks the asset manager singleton for the entry group. It then hands each
 * entry, with its context, to a new button, which applies that entry when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel.AssetBundleManager;

public class DateView : MonoBehaviour {
    /// <summary>
    /// date按钮预制体
    /// </summary>
    private GameObject btnPre;
    private Transform gridTran;
    void Awake()
    {
        this.btnPre = this.transform.Find("ButtonPre").gameObject;
        this.gridTran = this.transform.Find("Grid");
    }
    /// <summary>
    /// 清除Grid中的所有对象
    /// </summary>
    public  void OnClearGrid()
    {
        // Walking from the highest index down keeps each GetChild index valid. Destroy takes
        // effect at the end of the frame, so old buttons still sit in the grid while new ones are
        // added in the same call.
        int Num = gridTran.childCount;
        for (int index = Num-1; index >= 0; index--)
        {
            Destroy(gridTran.GetChild(index).gameObject);
        }
    }
    /// <summary>
    /// 获得组中可替换的所有date经过Group按钮点击后调用
    /// </summary>
    /// <param name="group"></param>
    /// <param name="productObj"></param>
    public void GetCurrentGroupAllDate(TbAssetBundle_Depend_Targets_Group group, TbProduct_Rep_Obj productObj)
    {
        // A non-null group clears and shows the panel before validation, so a null productObj
        // still hides it at the next step.
        if (group != null)
        {
            OnClearGrid();
            Show();
        }
        if (group == null || productObj == null)
        {
            Debug.Log("物体为空");
            Hide();
            return;
        }
        TbAssetBundle_Data_Obj_Group datas = TbAssetsManager.Singleton.AskToTry_GetDependBundle_ForTarget_InProduct(productObj, group);
        TbAssetBundle_Data_Obj[] dataObjs = datas.P_AllBundleDatas;
        // Each entry gets its own button, labelled with its bundle name and in the same order;
        // three entries in P_AllBundleDatas give three buttons.
        for (int index = 0; index < dataObjs.Length; index++)
        {
           GameObject go= ApplicationUiTool.Singleton.AddChild(this.gridTran.gameObject, btnPre);
            go.GetComponentInChildren<Text>().text = dataObjs[index].P_AB_Name;
            DateButton btnContr = go.GetComponent<DateButton>();
            btnContr.SetGroupDate(dataObjs[index], group, productObj);

        }
    }
    /// <summary>
    /// 设置空场景可更换数据
    /// </summary>
    /// <param name="whichTarget">对应target物体</param>
    /// <param name="repObj_Scene">空场景对象</param>
    public void GetCurrentEmptyAllDate(TbAssetBundle_Depend_Target whichTarget, TbEmptyScene_Rep_Obj repObj_Scene)
    {
        if (whichTarget != null)
        {
            OnClearGrid();
        }
        // A null target returns with the panel's visibility unchanged; a null scene object returns
        // after the grid is already cleared.
        if (whichTarget == null || repObj_Scene == null)
        {
            Debug.Log("物体为空");
            return;
        }
        TbAssetBundle_Data_Obj_Group datas= TbAssetsManager.Singleton.AskToTry_GetDependBundle_ForTarget_InScene(whichTarget);
        foreach (var data in datas.P_AllBundleDatas)
        {
            // The clone is reparented with worldPositionStays false so it takes the grid's layout
            // space. It is activated explicitly, since Instantiate copies the template's active
            // state.
            GameObject go = GameObject.Instantiate(btnPre);
            go.transform.SetParent(gridTran, false);
            go.SetActive(true);
            go.GetComponentInChildren<Text>().text = data.P_AB_Name;
            DateButton btnContr = go.GetComponent<DateButton>();
            btnContr.SetEmptyDate(data, whichTarget, repObj_Scene);
        }
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
}
