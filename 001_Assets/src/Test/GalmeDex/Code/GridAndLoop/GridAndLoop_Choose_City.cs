// The grid of regions/communities/blocks/buildings/houses in the choose-city panel; Choose_City fills each shown item.
using UnityEngine;

public class GridAndLoop_Choose_City : GridAndLoopBase
{
    void Awake()
    {
        onInitializeItem = (GameObject item, int wrapIndex, int realIndex) => MideNex.Choose_City.GetInstance().Set_ChangeCityPanelNew_Value(item.transform, wrapIndex, realIndex);
    }
}
