// Where the normal (non-VR) camera stands: the player's "Camera" child, so that VR can start from there (SwitchNormalCamera puts it back).
using UnityEngine;

public partial class SteamVRCharacterController
{
    public static void FindNormalCameraPosAndRot(ref Vector3 pos, ref Vector3 rot)
    {
        GameObject playGo = GameObject.Find("WorldRoot/Player");
        if (null == playGo)
        {
            return;
        }
        Transform childcamera = playGo.transform.Find("Camera");
        pos = null == childcamera ? playGo.transform.position : childcamera.position;
        rot = new Vector3(null == childcamera ? 0f : childcamera.localEulerAngles.x, playGo.transform.eulerAngles.y, 0f);
    }
}
