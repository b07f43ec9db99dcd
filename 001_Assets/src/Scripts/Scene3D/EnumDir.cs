// The six faces of a cubemap, in the order CubemapMaker2 exports and uploads them.
public enum EnumDir
{
    back,
    forward,
    left,
    right,
    top,
    bottom,
}
