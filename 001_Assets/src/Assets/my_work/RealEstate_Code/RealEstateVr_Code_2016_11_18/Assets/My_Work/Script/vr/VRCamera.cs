// The VR camera rig (MojingMain): put where the player stands when VR starts.
using UnityEngine;

public class VRCamera : MonoBehaviour
{
    public static VRCamera Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ResetPostion(Vector3 position)
    {
        transform.position = position;
    }
}
