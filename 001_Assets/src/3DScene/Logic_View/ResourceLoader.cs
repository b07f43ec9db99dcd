// The app's resource-loader component that UIManagerController adds to itself at start-up.
using UnityEngine;

/// <summary>
/// Has no members; it only exists as a component to be added.
/// </summary>
public class ResourceLoader : MonoBehaviour
{
}
