// A position, rotation (Euler angles) and scale read from a design's or scene's transform data.
using UnityEngine;

/// <summary>
/// Rot holds Euler angles, not a quaternion; a default value is all zeros.
/// </summary>
public struct TbTransInfoNode
{
    public Vector3 Pos;
    public Vector3 Rot;
    public Vector3 Scal;
}
