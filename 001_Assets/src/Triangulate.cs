// Polygons of 2D points (x, y) for the combine tool: point-in-polygon and area.
using UnityEngine;

public static class Triangulate
{
    /// <summary>
    /// Ray casting that counts the edges crossed by a ray running right from the point, using only
    /// x and y; an odd count means inside, and an empty array gives false.
    /// </summary>
    public static bool IndidePolygons(Vector3[] polygon, Vector3 point)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            // The straddle test also guarantees the two y values differ, so the division below
            // never divides by zero.
            if ((polygon[i].y > point.y) != (polygon[j].y > point.y)
                && point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    public static float Area(Vector3[] polygon)
    {
        float area = 0f;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            // Shoelace sum; halving and Abs make the result independent of winding, e.g. the unit
            // square gives 1.
            area += polygon[j].x * polygon[i].y - polygon[i].x * polygon[j].y;
        }
        return Mathf.Abs(area * 0.5f);
    }
}
