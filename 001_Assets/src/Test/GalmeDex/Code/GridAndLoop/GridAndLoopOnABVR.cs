// The VR menu's grid of material bundles (VRABMenu.VRABList).
using UnityEngine;

public class GridAndLoopOnABVR : GridAndLoopBase
{
    public static GridAndLoopOnABVR Instance;

    void Awake()
    {
        // Each Awake overwrites Instance, so if two of these grids are in the scene, the last one
        // to wake wins.
        Instance = this;
    }

    protected override int DataCount
    {
        get { return VRABMenu.Instance.VRABList.Count; }
    }

    protected override void FillItem(Transform item, int index)
    {
        // Passes index twice, as both the wrap index and the real index.
        VRABMenu.Instance.Set_GetABListFromSupplier_Value(item, item.GetComponent<WhetherVisible>(), index, index, VRABMenu.Instance.VRABList);
    }
}
