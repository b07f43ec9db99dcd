// Marks the selected product's part that the VR controller operates.
using UnityEngine;

public class VrOperationMe : MonoBehaviour
{
}
