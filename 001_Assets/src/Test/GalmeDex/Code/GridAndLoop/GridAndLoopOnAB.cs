// The grid of material bundles (MainLogic.Mat_Data) in the wall/curtain material panel.
using UnityEngine;

public class GridAndLoopOnAB : GridAndLoopBase
{
    public static GridAndLoopOnAB Instance;

    void Awake()
    {
        Instance = this;
    }

    protected override int DataCount
    {
        get { return MainLogic.Instance.Mat_Data.Count; }
    }

    protected override void FillItem(Transform item, int index)
    {
        MainLogic.Instance.Set_GetAbListFromCatId_Value(item, item.GetComponent<WhetherVisible>(), index, index, MainLogic.Instance.Mat_Data);
    }
}
