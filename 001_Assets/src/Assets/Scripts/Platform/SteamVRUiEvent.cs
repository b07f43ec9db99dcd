/*
 * Handles a VR button that moves the player to another space. It places the player rig and camera
 * at the zhandian marker under the chosen door item's parent, loads the channel named by that
 * parent, hides the 3D switch UI and reopens it four seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class SteamVRUiEvent : MonoBehaviour {

    /// <summary>
    /// Timer callback that reopens the 3D switch UI; it checks for a live controller when it fires.
    /// </summary>
    UtilTimer.OnTimerCallback delayCallback = delegate () {
        if (null != SteamVRController.Me)
        {
            SteamVRController.Me.Open3DSwitchUI();
        }
    };

    public void SwitchSpaceBtn(GameObject doorItem)
    {
        if(null != doorItem && null != doorItem.transform.parent)
        {
            GameObject zhandian = CoreUtility.findGameObject(doorItem.transform.parent.gameObject, "zhandian");
            if(null != zhandian)
            {
                // The rig gets only the marker's local position and yaw. The pitch goes to the
                // camera, which sits playHigh above the rig.
                Util.PlayerRoot.transform.position = zhandian.transform.localPosition;
                Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, zhandian.transform.localEulerAngles.y, 0);
                Util.PlayerRoot.transform.localScale = Vector3.one;

                Util.MainCameraObj.transform.localPosition = new Vector3(0, TSingleton<UtilParam>.Me.playHigh, 0);
                Util.MainCameraObj.transform.localRotation = Quaternion.Euler(zhandian.transform.localEulerAngles.x, 0, 0);

                SteamVRController.Me.SwitchSteamVRCamera(zhandian.transform.localPosition, new Vector3(0, zhandian.transform.localEulerAngles.y, 0));
                if (null != LoadingPanel.Me)
                {
                    // The parent's name must parse as an int, and the byte cast keeps only its low
                    // 8 bits.
                    LoadingPanel.Me.LoadWhichChannel((byte)(int.Parse(doorItem.transform.parent.name)));
                }
            }
            // Closing the UI and the 4-second reopen timer run even when no marker is found.
            if (null != SteamVRController.Me)
            {
                SteamVRController.Me.Close3DSwitchUI();
            }

            if (null != TSingletonX<UtilGlobalTimer>.Me)
            {
                TSingletonX<UtilGlobalTimer>.Me.AddOnceTimer(4.0f, delayCallback);
            }
        }
    }
}
