// The grid of the user's collected goods (MainLogic.FBX_DataCollect).
using UnityEngine;

public class GridAndLoopOnCollect : GridAndLoopBase
{
    public static GridAndLoopOnCollect Instance;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last collection grid to wake is the one reachable
        // through it.
        Instance = this;
    }

    protected override int DataCount
    {
        get { return MainLogic.Instance.FBX_DataCollect.Count; }
    }

    protected override void FillItem(Transform item, int index)
    {
        // Passes the item's WhetherVisible component, which is null if the item has none, and
        // passes index as both wrap and real index.
        MainLogic.Instance.Set_GeColldectListFromSupplier_Value(item, item.GetComponent<WhetherVisible>(), index, index, MainLogic.Instance.FBX_DataCollect);
    }
}
