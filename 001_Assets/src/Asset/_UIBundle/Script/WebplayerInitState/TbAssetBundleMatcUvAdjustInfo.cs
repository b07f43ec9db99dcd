/*
 * Holds four floats, a tiling pair and an offset pair. The parameterless constructor gives tiling
 * 1,1 and offset 0,0, which leave UVs unchanged when used as a texture scale and offset.
 */
using UnityEngine;
using Oblavel;
public class TbMattUvPosSizeInfo
{
    public TbMattUvPosSizeInfo(float tx,float ty,float ox,float oy)
    {
        TileX = tx;
        TileY = ty;
        OffsetX = ox;
        OffsetY = oy;
    }

    public TbMattUvPosSizeInfo()
    {
        TileX = 1.0f;
        TileY = 1.0f;
        OffsetX = 0.0f;
        OffsetY = 0.0f;
    }

    public float TileX;
    public float TileY;
    public float OffsetX;
    public float OffsetY;
    
};
