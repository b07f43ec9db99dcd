// The VR camera rig (MojingMain, the head at its origin): put at eye height over where the player stands when VR starts
// (as VrPlayerController keeps it over the walking player).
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
        transform.position = position + new Vector3(0f, TSingleton<UtilParam>.Me.playHigh, 0f);
    }
}
