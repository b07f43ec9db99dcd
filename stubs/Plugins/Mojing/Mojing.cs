// Stand-in for the Mojing (Baofeng) VR SDK's scene components and native calls: VR-mode flags kept, no rendering; the
// first-person controller carries its camera rig with the player; a native call prints one "[native]" line.
using UnityEngine;

public class Mojing : MonoBehaviour
{
    public enum Eye
    {
        Center,
        Left,
        Right
    }

    public bool VRModeEnabled;
}

public class MojingVRHead : MonoBehaviour
{
    public bool VRModeEnabled;
}

public class MojingEye : MonoBehaviour
{
    public Mojing.Eye eye = Mojing.Eye.Center;
    public bool VRModeEnabled;
}

// The SDK's first-person controller on the player: while it is on, the camera rig it carries (set in the inspector) moves
// with the player (walking, or put elsewhere), as VrPlayerController moves the rig itself when the controller is off.
public class Mojing1stController : MonoBehaviour
{
    public Transform cameraRig;
    Vector3 m_Last;

    void OnEnable()
    {
        m_Last = transform.position;
    }

    void LateUpdate()
    {
        if (cameraRig != null)
        {
            cameraRig.position += transform.position - m_Last;
        }
        m_Last = transform.position;
    }
}

public static class MojingSDK
{
    public static void Unity_SetOverlay3D(int eyeTextureType, int textureId, float width, float height, float distance)
    {
        System.Console.WriteLine("[native] MojingSDK.Unity_SetOverlay3D(" + eyeTextureType + ", " + textureId + ", " + width + ", " + height + ", " + distance + ")");
    }
}
