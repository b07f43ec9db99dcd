// Marks the product shown alone in the product view (its parts can be told apart there).
using UnityEngine;

/// <summary>
/// Has no members; the component's presence on an object is the mark.
/// </summary>
public class SplitProjectParts : MonoBehaviour
{
}
