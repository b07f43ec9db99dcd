/*
 * Stores a product and one of its replaceable groups, and on click shows the DateView and fills it
 * with that group's entries.
 */
using UnityEngine;
using UnityEngine.UI;
using Oblavel;
using Oblavel.AssetBundleManager;

/// <summary>
/// 组按钮脚本
/// </summary>
public class GroupButton : MonoBehaviour {
    TbAssetBundle_Depend_Targets_Group group;
    TbProduct_Rep_Obj productObj;
    DateView dateView;
    void Awake()
    {
        this.GetComponent<Button>().onClick.AddListener(OnBtnClick);
    }
    void Start()
    {
        // The DateView is looked up in Start, so one must exist in the scene by then.
        dateView = GameObject.FindObjectOfType<DateView>();
    }
    public void SetGroupDate(TbAssetBundle_Depend_Targets_Group group, TbProduct_Rep_Obj productObj)
    {
        this.group = group;
        this.productObj = productObj;
    }
    void OnBtnClick()
    {
        // A button whose SetGroupDate never ran ignores clicks.
        if (group != null)
        {
            dateView.Show();
            dateView.GetCurrentGroupAllDate(group,productObj);
        }
    }
}
