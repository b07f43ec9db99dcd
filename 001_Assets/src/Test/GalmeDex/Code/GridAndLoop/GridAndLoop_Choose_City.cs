// The grid of regions/communities/blocks/buildings/houses in the choose-city panel; Choose_City fills the items.
public class GridAndLoop_Choose_City : GridAndLoopBase
{
}
