// Stand-in for the Mojing (Baofeng) VR SDK's scene components and native calls: VR-mode flags kept, no rendering; a native call prints one "[native]" line.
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

public class Mojing1stController : MonoBehaviour
{
}

public static class MojingSDK
{
    public static void Unity_SetOverlay3D(int eyeTextureType, int textureId, float width, float height, float distance)
    {
        System.Console.WriteLine("[native] MojingSDK.Unity_SetOverlay3D(" + eyeTextureType + ", " + textureId + ", " + width + ", " + height + ", " + distance + ")");
    }
}
