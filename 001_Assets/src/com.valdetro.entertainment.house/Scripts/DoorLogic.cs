/*
 * Teleports the player to the pose of channelObject. If the text after the last '-' in that
 * object's name (or the whole name when there is no dash) parses as a number, that channel is
 * loaded first. The load happens only when the loading panel allows that channel or the player
 * stands on one of three home floor tags. After that the player, camera and tree view are reset
 * and all buttons are destroyed.
 */
using UnityEngine;

public class DoorLogic : MonoBehaviour
{
    public GameObject channelObject;


    public void OpenDoor()
    {
        if (null == channelObject)
        {
            return;
        }
        // For example, "Door-3" gives index 4 and text "3"; "Door" is parsed whole, fails and
        // yields -1, which skips loading but still teleports.
        int channel_index = channelObject.name.LastIndexOf('-');
        string temp = string.Empty;
        if (channel_index == -1)
        {
            temp = channelObject.name;
        }
        else
        {
            temp = channelObject.name.Substring(channel_index + 1, channelObject.name.Length - channel_index - 1);
        }
        int channel = -1;
        if (!int.TryParse(temp, out channel)) channel = -1;

        if (channel != -1)
        {
            UtilToolFunction.CloseExtent();

            bool isInHome = false;
            Ray rayFloor = new Ray(Util.PlayerRoot.transform.position, Vector3.down);
            RaycastHit hitFloor;
            // Looks at most 1.5 units straight down from the player root, on the Floor layer only.
            if (Physics.Raycast(rayFloor, out hitFloor, 1.5f, 1<<LayerMask.NameToLayer("Floor")))
            {
                if (hitFloor.transform.tag.ToString() == BaseTag.channelTag.入户花园.ToString()
                    || hitFloor.transform.tag.ToString() == BaseTag.channelTag.客厅.ToString()
                    || hitFloor.transform.tag.ToString() == BaseTag.channelTag.厨房.ToString())
                {
                    isInHome = true;
                }
            }

            if (null != LoadingPanel.Me)
            {
                if (LoadingPanel.Me.CanLoadWhichChannel((byte)channel) || isInHome)
                {
                    LoadingPanel.Me.LoadWhichChannel((byte)channel);
                }
            }
        }

        Util.PlayerRoot.transform.position = channelObject.transform.position;
        // Only yaw goes to the root and only pitch to the camera, so any roll on channelObject is
        // dropped.
        Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, channelObject.transform.eulerAngles.y, 0);
        Util.PlayerRoot.transform.localScale = Vector3.one;
        Util.MainCameraObj.transform.localPosition = new Vector3(0, TSingleton<UtilParam>.Me.playHigh, 0);
        Util.MainCameraObj.transform.localRotation = Quaternion.Euler(channelObject.transform.eulerAngles.x, 0, 0);
        TreeAnimator tt = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree").GetComponent<TreeAnimator>();
        tt.Load = false;
        tt.ExpandTree();

        MainLogic.Instance.DestoryMyAllButton();
    }
}
