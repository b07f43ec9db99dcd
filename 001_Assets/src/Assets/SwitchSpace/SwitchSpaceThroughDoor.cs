/*
 * Places floating room-switch labels at the doorways of the loaded scene for a VR headset. Each
 * time the object is enabled, CanGoSpaceButton rebuilds everything. It reads numbered doors under
 * the scene's "men" object and clones one "Item" label per room other than the current channel. It
 * then pins those labels onto door-controller colliders in three passes and staggers their
 * heights. Update then turns each label to the headset's facing and scales it by distance.
 * Disabling removes the labels and the door components added for them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class SwitchSpaceThroughDoor : MonoBehaviour
{
    /// <summary>
    /// Label scale runs from minScale at minDis or closer to maxScale at maxDis or farther, and is
    /// linear in between. At 6 units it is 3 + (6 - 2) * 0.25 = 4, and at 10 the ramp reaches
    /// exactly 5, so it meets both clamps.
    /// </summary>
    public const int maxScale = 5;
    public const int minScale = 3;
    public const float minDis = 2f;
    public const float maxDis = 10f;
    public const bool only_show_enable = true;
    /// <summary>
    /// Headset object, cached on the first CanGoSpaceButton call; Update and SetScaleForDis read it
    /// whenever labels exist.
    /// </summary>
    private GameObject mojingVrHead;
    /// <summary>
    /// These three lists stay parallel: index i holds a placed label's door controller, the label
    /// itself and that door collider's bounds centre. They are always added to together and cleared
    /// together.
    /// </summary>
    private List<Transform> door_object = new List<Transform>();
    private List<Transform> center_ui = new List<Transform>();
    private List<Vector3> center_position = new List<Vector3>();
    void Update()
    {
        // Labels are matched to center_position by index, so a destroyed label is skipped but
        // keeps its slot.
        for (int i = 0; i < center_ui.Count; i++)
        {
            if (null == center_ui[i])
            {
                continue;
            }
            // Aiming at a point one step along the headset's forward gives the label the same
            // forward axis as the head, keeping it parallel to the view instead of pointed at the
            // head.
            center_ui[i].LookAt(center_ui[i].position + mojingVrHead.transform.forward, Vector3.up);
            // Distance is taken to the door centre, not to the label, so the height offset added
            // in SetScaleForDis does not change the scale.
            float dis = Vector3.Distance(mojingVrHead.transform.position, center_position[i]);
            if (dis >= SwitchSpaceThroughDoor.maxDis)
            {
                center_ui[i].localScale = new Vector3(maxScale, maxScale, 1f);
            }
            else if (dis <= minDis)
            {
                center_ui[i].localScale = new Vector3(minScale, minScale, 1f);
            }
            else
            {
                float k = minScale + (dis - 2) * 0.25f;
                center_ui[i].localScale = new Vector3(k, k, 1f);
            }
        }
    }
    /// <summary>
    /// Run once at the end of CanGoSpaceButton. It applies the same facing and scale as Update,
    /// then sorts the labels by horizontal bearing around the headset. It lifts them in a repeating
    /// 0, 0.3, 0.5 height pattern, so labels next to each other in bearing order sit at different
    /// heights.
    /// </summary>
    void SetScaleForDis()
    {
        List<Transform> tempTransform = new List<Transform>();
        // A copy is sorted so center_ui keeps its order and stays parallel with center_position
        // and door_object.
        tempTransform.AddRange(center_ui);
        List<float> tempAngleValue = new List<float>();
        for (int i = 0; i < center_ui.Count; i++)
        {
            center_ui[i].LookAt(center_ui[i].position + mojingVrHead.transform.forward, Vector3.up);
            float dis = Vector3.Distance(mojingVrHead.transform.position, center_position[i]);
            // The direction from head to door is flattened onto the ground plane so only bearing
            // counts. The unsigned angle to Vector3.left (0 to 180) takes its sign from the
            // vertical part of the cross product, giving a signed bearing from -180 to 180.
            Vector3 forwdthor = center_position[i] - mojingVrHead.transform.position;
            forwdthor = Vector3.ProjectOnPlane(forwdthor, Vector3.up);
            float angle = Vector3.Angle(forwdthor, Vector3.left);
            int uporlowValue = (Vector3.Dot(new Vector3(0, 1, 0), Vector3.Cross(forwdthor, Vector3.left)) < 0) ? -1 : 1;
            angle *= uporlowValue;
            tempAngleValue.Add(angle);

            if (dis >= SwitchSpaceThroughDoor.maxDis)
            {
                center_ui[i].localScale = new Vector3(maxScale, maxScale, 1f);
            }
            else if (dis <= minDis)
            {
                center_ui[i].localScale = new Vector3(minScale, minScale, 1f);
            }
            else
            {
                float k = minScale + (dis - 2) * 0.25f;
                center_ui[i].localScale = new Vector3(k, k, 1f);
            }
        }

        // Exchange sort putting the bearings in ascending order, swapping the transform copy in
        // step so each label keeps its own angle.
        for (int i = 0; i < tempAngleValue.Count; i++)
        {
            for (int j = i + 1; j < tempAngleValue.Count; j++)
            {
                if (tempAngleValue[j] < tempAngleValue[i])
                {
                    float tempAngleValue0 = tempAngleValue[j];
                    tempAngleValue[j] = tempAngleValue[i];
                    tempAngleValue[i] = tempAngleValue0;

                    Transform tempTransform0 = tempTransform[j];
                    tempTransform[j] = tempTransform[i];
                    tempTransform[i] = tempTransform0;
                }
            }
        }

        // index counts only labels still found in center_ui. For four sorted labels the lifts are
        // 0, 0.3, 0.5 and 0 above their door centres.
        int index = 0;
        for (int i = 0; i < tempTransform.Count; i++)
        {
            // IndexOf recovers the label's original slot so its door centre can be read.
            int tempUIindex = center_ui.IndexOf(tempTransform[i]);
            if (tempUIindex != -1)
            {
                if (index % 3 == 1)
                {
                    tempTransform[i].transform.position = new Vector3(center_position[tempUIindex].x, center_position[tempUIindex].y + 0.3f, center_position[tempUIindex].z);
                }
                else if (index % 3 == 2)
                {
                    tempTransform[i].transform.position = new Vector3(center_position[tempUIindex].x, center_position[tempUIindex].y + 0.5f, center_position[tempUIindex].z);
                }
                else
                {
                    tempTransform[i].transform.position = new Vector3(center_position[tempUIindex].x, center_position[tempUIindex].y, center_position[tempUIindex].z);
                }
                index++;
            }
        }
    }
    void OnEnable()
    {
        // Each enable rebuilds the labels against the current scene and current channel.
        CanGoSpaceButton();
    }
    void OnDisable()
    {
        DestroyRes();
    }
    /// <summary>
    /// Removes the IOClodDoorInVR component from every recorded door, empties the three lists and
    /// destroys every child of Content, which holds the cloned labels. Destroying immediately means
    /// a rebuild in the same frame cannot find stale labels by name in Content.
    /// </summary>
    void DestroyRes()
    {
        for (int i = 0; i < door_object.Count; i++)
        {
            IOClodDoorInVR temp = door_object[i].GetComponent<IOClodDoorInVR>();
            if (null != temp)
            {
                DestroyImmediate(temp);
            }
        }
        door_object.Clear();
        center_ui.Clear();
        center_position.Clear();
        GameObject contentObject = CoreUtility.findGameObject(this.gameObject, "Content");
        if (null != contentObject)
        {
            CoreUtility.DestroyAllChildrenImmediate(contentObject);
        }
    }
    /// <summary>
    /// Rebuilds from scratch, so it may be called repeatedly. If Util.SceneRoot or its "men" child
    /// is missing, no labels are made and the lists stay empty.
    /// </summary>
    public void CanGoSpaceButton()
    {
        DestroyRes();
        if (null == mojingVrHead)
        {
            mojingVrHead = SteamVRController.Me.HeadsetTransform.gameObject;
        }
        // texB is the template cloned once per room; theContent is the parent the clones live
        // under and are later looked up in by name.
        GameObject texB = CoreUtility.findGameObject(this.gameObject, "Item");
        GameObject theContent = CoreUtility.findGameObject(this.gameObject, "Content");

        if (null != Util.SceneRoot)
        {
            GameObject men = CoreUtility.findGameObject(Util.SceneRoot, "men");
            if (null != men)
            {
                List<Transform> tempDoor = new List<Transform>();
                List<Transform> tempDoorController = new List<Transform>();
                List<Transform> randomBtns = new List<Transform>();
                door_object.Clear();
                center_ui.Clear();
                center_position.Clear();
                for (int i = 0; i < men.transform.childCount; i++)
                {
                    Transform doorTransform = men.transform.GetChild(i);
                    // Trigger objects with "default" in their name supply the room numbers;
                    // DoorController objects are where labels get placed.
                    if (doorTransform.name.Contains("default") && doorTransform.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {
                        tempDoor.Add(doorTransform);
                    }
                    if (doorTransform.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                    {
                        tempDoorController.Add(doorTransform);
                    }
                }
                // Only when no "default" trigger exists are "zhandian" triggers used instead.
                if (tempDoor.Count == 0)
                {
                    for (int i = 0; i < men.transform.childCount; i++)
                    {
                        Transform doorTransform = men.transform.GetChild(i);
                        if (doorTransform.name.Contains("zhandian") && doorTransform.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                        {
                            tempDoor.Add(doorTransform);
                        }
                    }
                }
                for (int i = 0; i < tempDoor.Count; i++)
                {
                    // The room number is the text after the last '-', or the whole name when there
                    // is none, so "door-12" gives 12. Names that fail to parse are reset to -1 and
                    // skipped, as is the room the user is already in.
                    int lastIndexofUnder = tempDoor[i].name.LastIndexOf('-');
                    string nameString = string.Empty;
                    if (lastIndexofUnder == -1)
                    {
                        nameString = tempDoor[i].name;
                    }
                    else
                    {
                        nameString = tempDoor[i].name.Substring(lastIndexofUnder + 1, tempDoor[i].name.Length - lastIndexofUnder - 1);
                    }
                    int tempIndex = -1;
                    if (!int.TryParse(nameString, out tempIndex)) tempIndex = -1;
                    if (tempIndex != -1 && TSingleton<UtilParam>.Me.channel != tempIndex)
                    {
                        // A number with no channelTag member prints as the number itself in the
                        // label text.
                        BaseTag.channelTag channeltag = (BaseTag.channelTag)tempIndex;
                        GameObject go = Object.Instantiate(texB);
                        go.transform.SetParent(theContent.transform);
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;

                        TextMesh textMesh = CoreUtility.findGameObjectComponent<TextMesh>(go, "detailText");
                        if (null != textMesh)
                        {
                            textMesh.text = channeltag.ToString();
                        }
                        // Naming the clone by its room number is what lets the controller passes
                        // find it with findGameObject(theContent, number).
                        go.name = tempIndex.ToString();
                        go.SetActive(true);
                        // An empty child named "zhandian" stores the trigger's world position and
                        // rotation as its local values.
                        GameObject tempRandomBtn = new GameObject();
                        tempRandomBtn.transform.SetParent(go.transform);
                        tempRandomBtn.transform.localPosition = tempDoor[i].transform.position;
                        tempRandomBtn.transform.localRotation = tempDoor[i].transform.rotation;
                        tempRandomBtn.transform.localScale = Vector3.one;
                        tempRandomBtn.name = "zhandian";
                        // randomBtns keeps every clone in creation order for the fallback pass.
                        randomBtns.Add(go.transform);
                    }
                }
                // First pass places at most one label: on the first controller whose button has
                // exactly two persistent listeners, one of them being the current room. The label
                // shown is the other room's number, and hadUsed ends both loops after one success.
                bool hadUsed = false;
                for (int i = 0; i < tempDoorController.Count; i++)
                {
                    Transform currentDoorBtn = tempDoorController[i];
                    Button tempbtn = currentDoorBtn.GetComponent<Button>();
                    if (null != tempbtn)
                    {
                        // Two listeners are read as the two rooms a door joins; buttons with any
                        // other count are skipped in this pass.
                        int indexCount = tempbtn.onClick.GetPersistentEventCount();
                        if (indexCount != 2)
                        {
                            continue;
                        }
                        for (int j = 0; j < indexCount; j++)
                        {
                            GameObject tempGo = tempbtn.onClick.GetPersistentTarget(j) as GameObject;
                            if (null != tempGo)
                            {
                                int lastIndexofUnder = tempGo.name.LastIndexOf('-');
                                string nameString = string.Empty;
                                if (lastIndexofUnder == -1)
                                {
                                    nameString = tempGo.name;
                                }
                                else
                                {
                                    nameString = tempGo.name.Substring(lastIndexofUnder + 1, tempGo.name.Length - lastIndexofUnder - 1);
                                }
                                int tempIndex = -1;
                                int.TryParse(nameString, out tempIndex);
                                if (tempIndex == -1)
                                {
                                    continue;
                                }
                                if (TSingleton<UtilParam>.Me.channel == tempIndex)
                                {
                                    // Switch to the other listener: j 0 reads target 1, j 1 reads
                                    // target 0.
                                    if (j == 0)
                                    {
                                        tempGo = tempbtn.onClick.GetPersistentTarget(1) as GameObject;
                                    }
                                    else
                                    {
                                        tempGo = tempbtn.onClick.GetPersistentTarget(0) as GameObject;
                                    }
                                    if (null != tempGo)
                                    {
                                        lastIndexofUnder = tempGo.name.LastIndexOf('-');
                                        nameString = string.Empty;
                                        if (lastIndexofUnder == -1)
                                        {
                                            nameString = tempGo.name;
                                        }
                                        else
                                        {
                                            nameString = tempGo.name.Substring(lastIndexofUnder + 1, tempGo.name.Length - lastIndexofUnder - 1);
                                        }
                                        tempIndex = -1;
                                        int.TryParse(nameString, out tempIndex);
                                        if (tempIndex == -1)
                                        {
                                            continue;
                                        }
                                    }
                                    GameObject tempButton = CoreUtility.findGameObject(theContent, tempIndex.ToString());
                                    if (null != tempButton)
                                    {
                                        BoxCollider tempDoorBox = currentDoorBtn.GetComponent<BoxCollider>();
                                        // A door or label already recorded is not reused, and the
                                        // door needs a BoxCollider because its bounds centre
                                        // becomes the label position.
                                        if (null != tempDoorBox && !door_object.Contains(currentDoorBtn) && !center_ui.Contains(tempButton.transform))
                                        {
                                            if (!center_ui.Contains(tempButton.transform))
                                            {
                                                center_ui.Add(tempButton.transform);
                                                center_position.Add(tempDoorBox.bounds.center);
                                                door_object.Add(currentDoorBtn);
                                                tempButton.transform.position = tempDoorBox.bounds.center;
                                            }
                                            hadUsed = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (hadUsed)
                        {
                            break;
                        }
                    }
                }
                // Second pass: every controller with a Button, with any listener count, gets the
                // first target room that is not the current one and whose label is not yet placed.
                // The break after placing limits each controller to one label.
                for (int i = 0; i < tempDoorController.Count; i++)
                {
                    Transform currentDoorBtn = tempDoorController[i];
                    Button tempbtn = currentDoorBtn.GetComponent<Button>();
                    if (null != tempbtn)
                    {
                        for (int j = 0; j < tempbtn.onClick.GetPersistentEventCount(); j++)
                        {
                            GameObject tempGo = tempbtn.onClick.GetPersistentTarget(j) as GameObject;
                            if (null != tempGo)
                            {
                                int lastIndexofUnder = tempGo.name.LastIndexOf('-');
                                string nameString = string.Empty;
                                if (lastIndexofUnder == -1)
                                {
                                    nameString = tempGo.name;
                                }
                                else
                                {
                                    nameString = tempGo.name.Substring(lastIndexofUnder + 1, tempGo.name.Length - lastIndexofUnder - 1);
                                }
                                int tempIndex = -1;
                                int.TryParse(nameString, out tempIndex);
                                if (tempIndex == -1)
                                {
                                    continue;
                                }
                                if (TSingleton<UtilParam>.Me.channel == tempIndex)
                                {
                                    continue;
                                }
                                // Placed labels are compared by name, which is the room number
                                // string.
                                bool exist = false;
                                foreach (Transform usedBtn in center_ui)
                                {
                                    if (usedBtn.name == nameString)
                                    {
                                        exist = true;
                                        break;
                                    }
                                }
                                if (exist)
                                {
                                    continue;
                                }
                                if (tempIndex != -1 && TSingleton<UtilParam>.Me.channel != tempIndex)
                                {
                                    GameObject tempButton = CoreUtility.findGameObject(theContent, tempIndex.ToString());
                                    if (null != tempButton)
                                    {
                                        BoxCollider tempDoorBox = currentDoorBtn.GetComponent<BoxCollider>();
                                        if (null != tempDoorBox && !door_object.Contains(currentDoorBtn) && !center_ui.Contains(tempButton.transform))
                                        {
                                            if (!center_ui.Contains(tempButton.transform))
                                            {
                                                center_ui.Add(tempButton.transform);
                                                center_position.Add(tempDoorBox.bounds.center);
                                                door_object.Add(currentDoorBtn);
                                                tempButton.transform.position = tempDoorBox.bounds.center;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Last pass: each controller still without a label takes the next clone not yet
                // placed, in creation order, whatever its number. Clones left over stay at
                // Content's origin and are not turned or scaled by Update.
                for (int i = 0; i < tempDoorController.Count; i++)
                {
                    if (door_object.Contains(tempDoorController[i]))
                    {
                        continue;
                    }
                    for (int j = 0; j < randomBtns.Count; j++)
                    {
                        if (center_ui.Contains(randomBtns[j]))
                        {
                            continue;
                        }
                        BoxCollider tempDoorBox = tempDoorController[i].GetComponent<BoxCollider>();
                        if (null != tempDoorBox)
                        {
                            randomBtns[j].transform.position = tempDoorBox.bounds.center;
                            if (!center_ui.Contains(randomBtns[j].transform))
                            {
                                center_ui.Add(randomBtns[j].transform);
                                center_position.Add(tempDoorBox.bounds.center);
                                door_object.Add(tempDoorController[i]);
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Runs even when nothing was placed; with empty lists it changes nothing.
        SetScaleForDis();
    }
}
