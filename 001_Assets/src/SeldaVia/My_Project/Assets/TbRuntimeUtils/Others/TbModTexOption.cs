// Which texture transform of a material slot to change: its tiling (scale) or its offset.
public enum TbModTexOption
{
    Tiling,
    Offset,
}
