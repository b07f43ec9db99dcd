// The four steps of the publish panel in the personal centre.
public enum PanelIDType
{
    /// <summary>
    /// Declared in step order, so the values run 0 to 3.
    /// </summary>
    OneP,
    TwoP,
    ThreeP,
    FourP,
}
