// The grid of brands (MainLogic.BrandList).
using UnityEngine;

public class GridAndLoopOnBrand : GridAndLoopBase
{
    public static GridAndLoopOnBrand Instance;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last brand grid to wake is the one reachable
        // through it.
        Instance = this;
    }

    protected override int DataCount
    {
        // Reads the list count on each access, so the total follows BrandList as it changes.
        get { return MainLogic.Instance.BrandList.Count; }
    }

    protected override void FillItem(Transform item, int index)
    {
        MainLogic.Instance.Set_GeBrandListFromSupplier_Value(item, index, index, MainLogic.Instance.BrandList);
    }
}
