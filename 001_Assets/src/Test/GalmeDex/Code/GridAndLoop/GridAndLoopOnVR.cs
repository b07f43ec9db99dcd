// The VR menu's grid of goods (VrGoodsList of the VR main menu in use).
using UnityEngine;

public class GridAndLoopOnVR : GridAndLoopBase
{
    public static GridAndLoopOnVR Instance;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last VR goods grid to wake wins.
        Instance = this;
    }

    protected override int DataCount
    {
        get
        {
            // VRMainMenu takes precedence when both menus exist. With neither menu, the grid has
            // zero items.
            if (null != VRMainMenu.Instance)
            {
                return VRMainMenu.Instance.VrGoodsList.Count;
            }
            return null != VRNewMainMenu.Instance ? VRNewMainMenu.Instance.VrGoodsList.Count : 0;
        }
    }

    protected override void FillItem(Transform item, int index)
    {
        // Checks the menus in the same order as DataCount, so the count and the items come from
        // the same menu's VrGoodsList.
        if (null != VRMainMenu.Instance)
        {
            VRMainMenu.Instance.Set_GetGoodListFromSupplier_Value(item, index, index, VRMainMenu.Instance.VrGoodsList);
        }
        else
        {
            VRNewMainMenu.Instance.Set_GetGoodListFromSupplier_Value(item, index, index, VRNewMainMenu.Instance.VrGoodsList);
        }
    }
}
