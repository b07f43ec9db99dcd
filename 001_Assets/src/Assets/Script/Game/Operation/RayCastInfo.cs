// What the VR centre cross is pointing at: the object, where, since when and for how long, and whether it is VR UI.
using UnityEngine;

/// <summary>
/// A struct, so changes to a copy don't reach the stored value.
/// </summary>
public struct RayCastInfo
{
    public bool isVrUI;
    public GameObject currentRayCastObject;
    public Vector3 rayPosition;
    public float startTime;
    public float rayLongTime;
    public bool afterLongTime;
}
