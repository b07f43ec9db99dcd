// The grid of one brand's goods (MainLogic.FBX_DataBrand).
using UnityEngine;

public class GridAndLoopOnBrandGoods : GridAndLoopBase
{
    public static GridAndLoopOnBrandGoods Instance;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last brand-goods grid to wake is the one
        // reachable through it.
        Instance = this;
    }

    protected override int DataCount
    {
        // Reads the list count on each access, so the total follows FBX_DataBrand as it changes.
        get { return MainLogic.Instance.FBX_DataBrand.Count; }
    }

    protected override void FillItem(Transform item, int index)
    {
        MainLogic.Instance.Set_GetBrandListFromSupplier_Value(item, index, index, MainLogic.Instance.FBX_DataBrand);
    }
}
