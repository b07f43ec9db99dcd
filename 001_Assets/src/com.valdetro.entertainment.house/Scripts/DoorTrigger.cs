/*
 * Lets the player pick a door by looking at it while standing inside this trigger volume. The door
 * list, the OpenDoor object and its DoorLogic are static, so every DoorTrigger shares them:
 * entering adds this object's button click targets to the list, and exiting removes them and hides
 * OpenDoor. While inside, a ray from the view centre on the DoorController layer looks for a
 * listed door whose button has exactly two targets, one being this trigger's object. The other
 * target becomes doorLogic.channelObject, and the open-door button is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DoorTrigger : MonoBehaviour
{

    private static GameObject OpenDoor;
    private static DoorLogic doorLogic;
    private Vector3 beforePosition;
    /// <summary>
    /// Holds the click targets of every trigger the player is in; entering twice adds duplicates,
    /// and each exit removes one occurrence per target.
    /// </summary>
    private static List<GameObject> door = new List<GameObject>();

    void Awake()
    {
        beforePosition = transform.localPosition;
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag != "Player")
        {
            return;
        }

        // Looked up once, on the first player entry while Scene3D.Me exists, and then reused by
        // all instances.
        if (null == OpenDoor && null != Scene3D.Me)
        {
            OpenDoor = CoreUtility.findGameObject(Scene3D.Me.gameObject, "OpenDoor");
            doorLogic = OpenDoor.GetComponent<DoorLogic>();
        }

        Button btn = gameObject.GetComponent<Button>();
        if (null != btn)
        {
            for (int i = 0; i<btn.onClick.GetPersistentEventCount(); i++)
            {
                // A target that is a component rather than a GameObject is added as null.
                door.Add(btn.onClick.GetPersistentTarget(i) as GameObject);
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag != "Player")
        {
            return;
        }

        if (null != OpenDoor)
        {
            OpenDoor.SetActive(false);
        }

        Button btn = gameObject.GetComponent<Button>();
        if (null != btn)
        {
            for (int i = 0; i<btn.onClick.GetPersistentEventCount(); i++)
            {
                door.Remove(btn.onClick.GetPersistentTarget(i) as GameObject);
            }
        }
    }

    void OnTriggerStay(Collider collider)
    {
        if (collider.gameObject.tag != "Player")
        {
            return;
        }

        // VR aims from the headset centre camera up to 10 units; otherwise the ray goes through
        // the screen centre up to 20 units.
        if (TSingleton<UtilParam>.Me.VrMode && VrController.Me)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(VrController.Me.CenterCamera.transform.position, VrController.Me.CenterCamera.transform.forward, out hitInfo, 10, 1 << LayerMask.NameToLayer("DoorController")))
            {
                if (door.Contains(hitInfo.collider.gameObject))
                {
                    Button btn = hitInfo.collider.gameObject.GetComponent<Button>();
                    // The button must link exactly two targets, this trigger's object and the
                    // destination, so 1 - i picks the other one (i = 0 gives 1, i = 1 gives 0).
                    if (null != btn && btn.onClick.GetPersistentEventCount() == 2)
                    {
                        for (int i = 0; i<2; i++)
                        {
                            if (btn.onClick.GetPersistentTarget(i) == this.gameObject)
                            {
                                GameObject obj = btn.onClick.GetPersistentTarget(1 - i) as GameObject;
                                if (null != obj)
                                {
                                    VrController.Me.IsDrawOpenDoorBtn(true);
                                }
                                if (null != doorLogic)
                                {
                                    doorLogic.channelObject = obj;
                                }
                                return;
                            }
                        }

                    }
                }
                else
                {
                    // Looking at a door outside the shared list, or at nothing on that layer,
                    // hides the VR open-door button.
                    VrController.Me.IsDrawOpenDoorBtn(false);
                }
            }
            else
            {
                VrController.Me.IsDrawOpenDoorBtn(false);
            }
        }
        else
        {
            Ray ray = Util.MainCamera.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 20, 1 << LayerMask.NameToLayer("DoorController")))
            {
                if (door.Contains(hitInfo.collider.gameObject))
                {
                    Button btn = hitInfo.collider.gameObject.GetComponent<Button>();
                    if (null != btn)
                    {
                        if (btn.onClick.GetPersistentEventCount() == 2)
                        {
                            for (int i = 0; i<2; i++)
                            {
                                if (btn.onClick.GetPersistentTarget(i) == this.gameObject)
                                {
                                    GameObject obj = btn.onClick.GetPersistentTarget(1 - i) as GameObject;
                                    // Showing OpenDoor and setting channelObject both require the
                                    // other target to be a GameObject.
                                    if (null != obj)
                                    {
                                        if (null != OpenDoor)
                                        {
                                            if (false == OpenDoor.activeSelf)
                                            {
                                                OpenDoor.SetActive(true);
                                            }
                                        }
                                        if (null != doorLogic)
                                        {
                                            doorLogic.channelObject = obj;
                                        }
                                    }
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Logged every frame while the gaze rests on a listed door whose
                            // button does not have exactly two targets.
                            Debug.LogErrorFormat("door[{0}] trigger count no right", hitInfo.collider.gameObject);
                        }
                    }
                    
                }
                else if (null != OpenDoor)
                {
                    OpenDoor.SetActive(false);
                }
            }
            else if (null != OpenDoor)
            {
                OpenDoor.SetActive(false);
            }
        }
    }

}
