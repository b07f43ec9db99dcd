// Plane geometry for the combine tool: ground points are taken as 2D points (x, z) -> (x, y, 0).
using UnityEngine;

public static class MathfTool
{
    /// <summary>
    /// (1, 5, 3) becomes (1, 3, 0). The helpers below use only x and y, so ground points must pass
    /// through here first.
    /// </summary>
    public static Vector3 IgnoreYAxis(Vector3 v)
    {
        return new Vector3(v.x, v.z, 0f);
    }

    // Which side of the line (through linePoint along dir) the point lies: 1, -1, or 0 on the line.
    public static int DirectPoint2Line(Vector3 point, Vector3 linePoint, Vector3 dir)
    {
        float cross = Cross(dir, point - linePoint);
        return cross > 0f ? 1 : (cross < 0f ? -1 : 0);
    }

    public static float DisPoint2Line(Vector3 point, Vector3 linePoint, Vector3 dir)
    {
        float length = new Vector2(dir.x, dir.y).magnitude;
        // A zero-length direction yields 0 instead of dividing by zero.
        return length == 0f ? 0f : Mathf.Abs(Cross(dir, point - linePoint)) / length;
    }

    // The crossing of two lines (point and direction each); false when they are parallel.
    public static bool InterPoint(ref Vector3 result, Vector3 point1, Vector3 dir1, Vector3 point2, Vector3 dir2)
    {
        float denom = Cross(dir1, dir2);
        if (Mathf.Abs(denom) < 1e-6f)
        {
            return false;
        }
        // Example: from (0,0) along (1,0) and from (2,-1) along (0,1), denom = 1 and t = 2, giving
        // (2,0).
        float t = Cross(point2 - point1, dir2) / denom;
        result = point1 + dir1 * t;
        return true;
    }

    /// <summary>
    /// This is the z part of the 2D cross product; it is positive when b turns counterclockwise
    /// from a.
    /// </summary>
    private static float Cross(Vector3 a, Vector3 b)
    {
        return a.x * b.y - a.y * b.x;
    }
}
