/*
 * Builds and drives floating "quick go" labels for a VR scene, one per door, each showing a
 * channel name and used to jump the player to another channel's spawn point. On enable,
 * CanGoSpaceButton reads the scene's "men" object. It makes one label per numbered trigger, binds
 * labels to doors through each door Button's persistent click targets, and stores matching entries
 * in three parallel lists. Update keeps every bound label facing the camera's forward direction
 * and scales it by distance. Global events show or hide the label of a given door. Finishing a
 * ray-cast animation on a label hides three 3D UI panels, waits for the frame to end, then moves
 * the player and loads that channel. OnDisable unsubscribes and tears everything down through
 * DestroyRes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickGoSpaceController : MonoBehaviour
{
    #region 变量
    /// <summary>
    /// Camera object found once under the main root by a fixed path and then reused. Update and
    /// SetScaleForDis read it without a null check, so it must be set before any label is bound.
    /// </summary>
    private GameObject mojingVrHead;
    /// <summary>
    /// door_object, center_ui and center_position are parallel: the same index always refers to one
    /// door, its label and that door's collider centre. They are only appended together and cleared
    /// together, so VrShowDoorUI can use a door's index to reach its label.
    /// </summary>
    private List<Transform> door_object = new List<Transform>();//发生碰撞的门
    private List<Transform> center_ui = new List<Transform>();//跟随主摄像机中心指示器的UI
    /// <summary>
    /// World-space anchor for each label. It stays fixed while SetScaleForDis may lift the label
    /// itself above it.
    /// </summary>
    private List<Vector3> center_position = new List<Vector3>();//跟随主摄像机中心指示器的UI的位置
    /// <summary>
    /// Scale grows linearly between minDis and maxDis at 1.5 per unit. With these constants that
    /// slope meets maxScale exactly at maxDis: 3 + (10 - 2) * 1.5 = 15.
    /// </summary>
    public const int maxScale = 15;//UI的最大大小
    public const int minScale = 3;//UI的最小大小
    public const float minDis = 2;//缩放开始的距离
    public const float maxDis = 10;//缩放结束的距离
    public const bool only_show_enable = true;//是否只显示开启的频道
    #endregion

    /// <summary>
    /// Runs each frame over bound labels only. Labels that never got a door keep their spawn
    /// transform and are not scaled here.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < center_ui.Count; i++)
        {
            // Aims the label at a point one camera-forward step ahead of itself. This makes it
            // parallel to the view plane rather than turned toward the camera position.
            center_ui[i].LookAt(center_ui[i].position + mojingVrHead.transform.forward, Vector3.up);
            float disOnPlane = Vector3.Distance(mojingVrHead.transform.position, center_position[i]);
            if (disOnPlane >= maxDis)
            {
                center_ui[i].localScale = new Vector3(maxScale, maxScale, 1);
            }
            else if (disOnPlane <= minDis)
            {
                center_ui[i].localScale = new Vector3(minScale, minScale, 1);
            }
            else
            {
                // Example: the camera is 6 units from the anchor, so the scale is 3 + (6 - 2) *
                // 1.5 = 9. Z stays 1 so only the label's face grows.
                float scale = minScale + (disOnPlane - minDis) * 1.5f;
                center_ui[i].localScale = new Vector3(scale, scale, 1);
            }
        }
        // Lets the height staggering be recomputed at runtime from the camera's current position.
        if (Input.GetKeyDown(KeyCode.Y))
        { 
            SetScaleForDis();
        }
    }

    /// <summary>
    /// Rescales every label like Update does, then staggers label heights in order of horizontal
    /// bearing from the camera. This keeps labels in neighbouring directions from overlapping. It
    /// is called once at the end of CanGoSpaceButton and again on the Y key.
    /// </summary>
    private void SetScaleForDis()
    {
        // Copy of center_ui that gets sorted, so the parallel lists keep their order.
        List<Transform> tempList = new List<Transform>();
        tempList.AddRange(center_ui);
        List<float> tempAngleList = new List<float>();
        for (int i = 0; i < center_ui.Count; i++)
        {
            center_ui[i].LookAt(center_ui[i].position + mojingVrHead.transform.forward, Vector3.up);
            float disOnPlane = Vector3.Distance(mojingVrHead.transform.position, center_position[i]);
            //距离与方向转换
            Vector3 angleVector = center_position[i] - mojingVrHead.transform.position;
            // Drops the vertical part so only the horizontal direction counts. Vector3.Angle then
            // gives 0 to 180 degrees from world left.
            angleVector = Vector3.ProjectOnPlane(angleVector, Vector3.up);
            float angle = Vector3.Angle(angleVector, Vector3.left);
            // The sign comes from the cross product's y. For an anchor straight ahead along +z,
            // Cross((0,0,1),(-1,0,0)) = (0,-1,0), so the angle becomes -90. Straight behind gives
            // +90. A direction exactly along left gives a zero cross product and stays +0.
            int angleDir = Vector3.Dot(new Vector3(0, 1, 0), Vector3.Cross(angleVector, Vector3.left)) < 0 ? -1 : 1;
            angle = angle * angleDir;
            tempAngleList.Add(angle);
            //缩放
            if (disOnPlane >= maxDis)
            {
                center_ui[i].localScale = new Vector3(maxScale, maxScale, 1);
            }
            else if (disOnPlane <= minDis)
            {
                center_ui[i].localScale = new Vector3(minScale, minScale, 1);
            }
            else
            {
                float scale = minScale + (disOnPlane - minDis) * 1.5f;
                center_ui[i].localScale = new Vector3(scale, scale, 1);
            }
        }
        //根据角度排序
        for (int i = 0; i < tempAngleList.Count; i++)
        {
            for (int j = i + 1; j < tempAngleList.Count; j++)
            {
                // Exchange sort into ascending signed angle. The transform list is swapped in step
                // so each label keeps its own angle.
                if (tempAngleList[j] < tempAngleList[i])
                {
                    float tempf = tempAngleList[j];
                    tempAngleList[j] = tempAngleList[i];
                    tempAngleList[i] = tempf;
                    Transform Tran = tempList[j];
                    tempList[j] = tempList[i];
                    tempList[i] = Tran;
                }
            }
        }
        //设置高度
        int count = 0;
        float posy = 0;
        for (int i = 0; i < tempList.Count; i++)
        {
            // tempList holds the same transforms as center_ui, so the index is always found and
            // count advances with i. The index leads back to the unsorted anchor position.
            int index = center_ui.IndexOf(tempList[i]);
            if (index != -1)
            {
                // Cycles heights by sorted position: offsets 0, +0.3, +0.5, then back to 0. With
                // four labels they end at +0, +0.3, +0.5 and +0 above their anchors. Update never
                // resets position, so the stagger lasts until this runs again.
                if (count % 3 == 1)
                {
                    tempList[i].transform.position = new Vector3(center_position[index].x, center_position[index].y + 0.3f, center_position[index].z);
                }
                else if (count % 3 == 2)
                {
                    tempList[i].transform.position = new Vector3(center_position[index].x, center_position[index].y + 0.5f, center_position[index].z);
                }
                else
                {
                    tempList[i].transform.position = new Vector3(center_position[index].x, center_position[index].y, center_position[index].z);
                }
                count++;
            }
        }

    }

    void FollowCemeraCenterCross_On_RayCastEnd(RayCastInfo rayInfo)
    {
    }

    /// <summary>
    /// Runs when a ray-cast animation finishes. The hit object's parent is compared with each bound
    /// label, so the cast is expected to hit a child of a label. The hit object must have a parent
    /// or the lookup throws.
    /// </summary>
    void FollowCemeraCenterCross_On_RayCastCompleteAnimator(RayCastInfo rayInfo)
    {
        foreach (Transform ui in center_ui)
        {
            if (rayInfo.currentRayCastObject.transform.parent.gameObject == ui.gameObject)
            {
                // The coroutine is started on BackgroundWorker.Me's behaviour, so its life follows
                // that object and not this one.
                BackgroundWorker.Me.StartCoroutine(QuickGoSpaceReleaseResource(ui.gameObject));
            }
        }
    }

    /// <summary>
    /// Subscriptions are added before the rebuild. OnDisable removes the same four handlers so they
    /// don't pile up across enable cycles. The global events are skipped if the singleton doesn't
    /// exist yet.
    /// </summary>
    void OnEnable()
    {
        Debug.LogErrorFormat("------------------------------------------OnEnable()------------------------------------------");
        if (null != TSingletonX<UtilGlobalEvent>.Me)
        {
            // Events 212 and 213 carry a door GameObject and map to showing and hiding that door's
            // label.
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent(212, VrShowDoorUI);
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent(213, VrHideDoorUI);
        }
        FollowCemeraCenterCross.On_RayCastCompleteAnimator += FollowCemeraCenterCross_On_RayCastCompleteAnimator;
        FollowCemeraCenterCross.On_RayCastEnd += FollowCemeraCenterCross_On_RayCastEnd;
        // Rebuilds labels and bindings every time the object is enabled.
        CanGoSpaceButton();
    }

    /// <summary>
    /// Mirrors OnEnable, then destroys the labels and clears the lists so the next enable starts
    /// empty.
    /// </summary>
    void OnDisable()
    {
        Debug.LogErrorFormat("------------------------------------------OnDisable()------------------------------------------");
        if (null != TSingletonX<UtilGlobalEvent>.Me)
        {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent(212, VrShowDoorUI);
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent(213, VrHideDoorUI);
        }
        FollowCemeraCenterCross.On_RayCastCompleteAnimator -= FollowCemeraCenterCross_On_RayCastCompleteAnimator;
        FollowCemeraCenterCross.On_RayCastEnd -= FollowCemeraCenterCross_On_RayCastEnd;

        DestroyRes();
    }

    /// <summary>
    /// Ignores payloads that are not GameObjects and doors that were never bound. A bound door
    /// turns its label on.
    /// </summary>
    void VrShowDoorUI(object obj)
    {
        GameObject triggerObject = obj as GameObject;
        if (null != triggerObject)
        {
            // Uses the parallel-list invariant: the door's index in door_object is its label's
            // index in center_ui.
            int index = door_object.IndexOf(triggerObject.transform);
            if (index != -1)
            {//射线射到触发器的角色上
                center_ui[index].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same lookup as VrShowDoorUI, but turns the label off.
    /// </summary>
    void VrHideDoorUI(object obj)
    {
        GameObject triggerObject = obj as GameObject;
        if (null != triggerObject)
        {
            int index = door_object.IndexOf(triggerObject.transform);
            if (index != -1)
            {//射线射到触发器的角色上
                center_ui[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Undoes a build. It strips the VR door component from each bound door, empties the three
    /// parallel lists, and destroys every label under Content.
    /// </summary>
    private void DestroyRes()
    {
        for (int i = 0; i < door_object.Count; i++)
        {
            // Only the IOClodDoorInVR component added during binding is removed here.
            IOClodDoorInVR door = door_object[i].GetComponent<IOClodDoorInVR>();
            if (null != door)
            {
                DestroyImmediate(door);
            }
        }
        door_object.Clear();
        center_ui.Clear();
        center_position.Clear();
        // Content holds all instantiated labels, bound or not, so clearing it also removes unbound
        // ones.
        GameObject content = CoreUtility.findGameObject(this.gameObject, "Content");
        if (null != content)
        {
            CoreUtility.DestroyAllChildrenImmediate(content);
        }
    }

    /// <summary>
    /// Public entry that rebuilds every label and binding for the current channel. It creates one
    /// label per numbered trigger other than the current channel. It then binds doors to labels in
    /// three passes: a two-target swap pass, a general pass, and a leftover pass. Finally it
    /// staggers the results. Every bound door has its IOClodDoor components replaced by one
    /// IOClodDoorInVR.
    /// </summary>
    public void CanGoSpaceButton()
    {
        Debug.LogErrorFormat("-----------------canGospaceButton()----------------------");
        // Clears any earlier build so labels and list entries are not duplicated.
        DestroyRes();

        // The camera is looked up only on the first build.
        if (null == mojingVrHead)
        {
            mojingVrHead = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
        }
        GameObject item = CoreUtility.findGameObject(this.gameObject, "Item");
        GameObject content = CoreUtility.findGameObject(this.gameObject, "Content");
        if (null != Util.SceneRoot)
        {
            // With no scene root or no "men" object, nothing is created and SetScaleForDis runs on
            // empty lists.
            GameObject obj = CoreUtility.findGameObject(Util.SceneRoot, "men");
            if (null != obj)
            {
                List<Transform> trigger_door = new List<Transform>();
                List<Transform> trigger_door2 = new List<Transform>();
                List<Transform> trigger_zhandian = new List<Transform>();
                door_object.Clear();
                center_ui.Clear();
                center_position.Clear();

                for (int i = 0; i < obj.transform.childCount; i++)
                {
                    Transform childObject = obj.transform.GetChild(i);
                    // Collects two sets from the direct children of "men". Triggers are
                    // DoorTrigger-layer children whose names contain "default". Doors are
                    // DoorController-layer children. A child can be in both sets.
                    if (childObject.name.Contains("default") && childObject.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {//调整过的Trigger
                        trigger_door.Add(childObject);
                    }
                    if (childObject.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                    {
                        trigger_door2.Add(childObject);
                    }
                }
                // Falls back to DoorTrigger children whose names contain "zhandian" only when no
                // "default" trigger was found.
                if (trigger_door.Count == 0)
                {//没调整Trigger层下全是男厕所或第一类广场,调男厕所的"zhandian"
                    for (int i = 0; i < obj.transform.childCount; i++)
                    {
                        Transform childObject = obj.transform.GetChild(i);
                        if (childObject.name.Contains("zhandian") && childObject.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                        {
                            trigger_door.Add(childObject);
                        }
                    }
                }
                for (int i = 0; i < trigger_door.Count; i++)
                {
                    // The channel number is the text after the last '-', or the whole name if
                    // there is none. For example, "default-12" gives "12" and then 12. A name with
                    // no number fails TryParse, stays -1 and is skipped.
                    int index = trigger_door[i].name.LastIndexOf('-');
                    string triggerNum = string.Empty;
                    if (-1 == index)
                    {
                        triggerNum = trigger_door[i].name;
                    }
                    else
                    {
                        triggerNum = trigger_door[i].name.Substring(index + 1, trigger_door[i].name.Length - index - 1);
                    }
                    int triggerInt = -1;
                    if (!int.TryParse(triggerNum, out triggerInt)) triggerInt = -1;
                    if (triggerInt != -1)
                    {
                        // The current channel gets no label, so a label always names another
                        // channel.
                        if (TSingleton<UtilParam>.Me.channel != triggerInt)
                        {
                            BaseTag.channelTag tag = (BaseTag.channelTag)triggerInt;
                            // The "Item" template is cloned under Content at local origin. Its
                            // text shows the channel enum name for the number.
                            GameObject child = GameObject.Instantiate(item);
                            child.transform.SetParent(content.transform);
                            child.transform.localScale = Vector3.one;
                            child.transform.localPosition = Vector3.zero;

                            TextMesh detail = CoreUtility.findGameObjectComponent<TextMesh>(child, "detailText");
                            if (null != detail)
                            {
                                detail.text = tag.ToString();
                            }

                            // The label is named by its number so later passes can find it under
                            // Content and QuickGoUIBtnClick can parse it back.
                            child.name = triggerInt.ToString();
                            child.SetActive(true);
                            // The trigger's world position and rotation are written into this
                            // child's local fields, and its scale is zeroed. QuickGoUIBtnClick
                            // reads them back as local values, so the stored pose survives however
                            // the label moves.
                            GameObject zhandian = new GameObject();
                            zhandian.transform.SetParent(child.transform);
                            zhandian.transform.localPosition = trigger_door[i].transform.position;
                            zhandian.transform.localRotation = trigger_door[i].transform.rotation;
                            zhandian.transform.localScale = Vector3.zero;
                            zhandian.name = "zhandian";
                            // trigger_zhandian keeps every created label for the leftover pass.
                            trigger_zhandian.Add(child.transform);
                        }
                    }
                }
                // First pass: only for doors whose Button has exactly two persistent click
                // targets. Once one door is bound, bNeedReturn stops both loops, so this pass
                // binds at most one door.
                bool bNeedReturn = false;
                for (int i = 0; i < trigger_door2.Count; i++)
                {
                    Transform door = trigger_door2[i];
                    Button btn = door.GetComponent<Button>();
                    if (null != btn)
                    {
                        // Doors with other listener counts are left to the later passes.
                        int count = btn.onClick.GetPersistentEventCount();
                        if (count != 2)
                        {
                            continue;
                        }
                        for (int j = 0; j < count; j++)
                        {
                            GameObject selectObject = btn.onClick.GetPersistentTarget(j) as GameObject;
                            if (null != selectObject)
                            {
                                int jndex = selectObject.name.LastIndexOf('-');
                                string jumpNum = string.Empty;
                                if (-1 == jndex)
                                {
                                    jumpNum = selectObject.name;
                                }
                                else
                                {
                                    jumpNum = selectObject.name.Substring(jndex + 1, selectObject.name.Length - jndex - 1);
                                }
                                int jump = -1;
                                if (!int.TryParse(jumpNum, out jump)) jump = -1;
                                if (jump == -1)
                                {
                                    continue;
                                }
                                // If this target is the current channel, the other target's number
                                // is used instead. With targets "a-3" and "b-7" on channel 3, the
                                // label used is "7". On channel 5, the label is "3".
                                if (TSingleton<UtilParam>.Me.channel == jump)
                                {
                                    if (j == 0)
                                    {
                                        selectObject = btn.onClick.GetPersistentTarget(1) as GameObject;
                                    }
                                    else
                                    {
                                        selectObject = btn.onClick.GetPersistentTarget(0) as GameObject;
                                    }
                                    if (null != selectObject)
                                    {
                                        jndex = selectObject.name.LastIndexOf('-');
                                        jumpNum = string.Empty;
                                        if (-1 == jndex)
                                        {
                                            jumpNum = selectObject.name;
                                        }
                                        else
                                        {
                                            jumpNum = selectObject.name.Substring(jndex + 1, selectObject.name.Length - jndex - 1);
                                        }
                                        jump = -1;
                                        if (!int.TryParse(jumpNum, out jump)) jump = -1;
                                        if (jump == -1)
                                        {
                                            continue;
                                        }
                                    }
                                    // Finds the label for the chosen number under Content. Missing
                                    // labels, such as the current channel's, are skipped.
                                    GameObject contents = CoreUtility.findGameObject(content, jump.ToString());
                                    if (null != contents)
                                    {
                                        BoxCollider collider = door.GetComponent<BoxCollider>();
                                        // Binding needs a BoxCollider for the anchor, and both the
                                        // door and the label must still be unbound. This keeps the
                                        // one-to-one pairing.
                                        if (null != collider 
                                            && !door_object.Contains(door)
                                            && !center_ui.Contains(contents.transform))
                                        {
                                            if (!center_ui.Contains(contents.transform))
                                            {
                                                center_ui.Add(contents.transform);
                                                center_position.Add(collider.bounds.center);
                                                door_object.Add(door);
                                                // Removes the door's IOClodDoor components and adds
                                                // an IOClodDoorInVR if none is present.
                                                IOClodDoor[] doorList = door.GetComponents<IOClodDoor>();
                                                if (null != doorList)
                                                {
                                                    for (int j2 = 0; j2 < doorList.Length; j2++)
                                                    {
                                                        DestroyImmediate(doorList[j2]);
                                                    }
                                                }
                                                if (!door.GetComponent<IOClodDoorInVR>())
                                                {
                                                    door.gameObject.AddComponent<IOClodDoorInVR>();
                                                }
                                                // Places the label at the door collider's centre,
                                                // the same point stored in center_position.
                                                contents.transform.position = collider.bounds.center;
                                            }
                                            bNeedReturn = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (bNeedReturn)
                        {
                            break;
                        }
                    }
                }

                // Second pass: every DoorController door with a Button, whatever its listener
                // count. The first usable target other than the current channel is bound to its
                // label.
                for (int i = 0; i < trigger_door2.Count; i++)
                {
                    Transform door = trigger_door2[i];
                    Button btn = door.GetComponent<Button>();
                    if (null != btn)
                    {
                        for (int j2 = 0; j2 < btn.onClick.GetPersistentEventCount(); j2++)
                        {
                            GameObject selectObject = btn.onClick.GetPersistentTarget(j2) as GameObject;
                            if (null != selectObject)
                            {
                                int jndex = selectObject.name.LastIndexOf('-');
                                string jumpNum = string.Empty;
                                if (-1 == jndex)
                                {
                                    jumpNum = selectObject.name;
                                }
                                else
                                {
                                    jumpNum = selectObject.name.Substring(jndex + 1, selectObject.name.Length - jndex - 1);
                                }
                                int jump = -1;
                                if (!int.TryParse(jumpNum, out jump)) jump = -1;
                                if (jump == -1)
                                {
                                    continue;
                                }
                                if (TSingleton<UtilParam>.Me.channel == jump)
                                {
                                    continue;
                                }
                                // Skips numbers whose label is already bound. This compares names,
                                // so it relies on labels being named with int.ToString.
                                bool bNeed = false;
                                foreach (Transform ui in center_ui)
                                {
                                    if (ui.name == jumpNum)
                                    {
                                        bNeed = true;
                                        break;
                                    }
                                }
                                if (bNeed)
                                {
                                    continue;
                                }
                                if (jump != -1 && TSingleton<UtilParam>.Me.channel != jump)
                                {
                                    GameObject contents = CoreUtility.findGameObject(content, jump.ToString());
                                    if (null != contents)
                                    {
                                        BoxCollider collider = door.GetComponent<BoxCollider>();
                                        if (null != collider
                                            && !door_object.Contains(door)
                                            && !center_ui.Contains(contents.transform))
                                        {
                                            if (!center_ui.Contains(contents.transform))
                                            {
                                                center_ui.Add(contents.transform);
                                                center_position.Add(collider.bounds.center);
                                                door_object.Add(door);
                                                IOClodDoor[] doorList = door.GetComponents<IOClodDoor>();
                                                if (null != doorList)
                                                {
                                                    for (int j = 0; j < doorList.Length; j++)
                                                    {
                                                        DestroyImmediate(doorList[j]);
                                                    }
                                                }
                                                if (!door.GetComponent<IOClodDoorInVR>())
                                                {
                                                    door.gameObject.AddComponent<IOClodDoorInVR>();
                                                }
                                                contents.transform.position = collider.bounds.center;
                                            }
                                            // Leaves this door's remaining targets once it has a
                                            // label, so each door gets at most one.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Third pass: each door still unbound takes the first created label that is not
                // yet bound, in creation order, and moves it to the door's collider centre. Doors
                // without a BoxCollider stay unbound. Once all labels are used, the remaining
                // doors get none.
                for (int i = 0; i < trigger_door2.Count; i++)
                {
                    if (!door_object.Contains(trigger_door2[i]))
                    {
                        for (int j = 0; j < trigger_zhandian.Count; j++)
                        {
                            if (!center_ui.Contains(trigger_zhandian[j]))
                            {
                                BoxCollider collider = trigger_door2[i].GetComponent<BoxCollider>();
                                if (null != collider)
                                {
                                    trigger_zhandian[j].transform.position = collider.bounds.center;
                                    if (!center_ui.Contains(trigger_zhandian[j].transform))
                                    {
                                        center_ui.Add(trigger_zhandian[j].transform);
                                        center_position.Add(collider.bounds.center);
                                        door_object.Add(trigger_door2[i]);
                                        IOClodDoor[] doorList = trigger_door2[i].GetComponents<IOClodDoor>();
                                        if (null != doorList)
                                        {
                                            for (int j2 = 0; j2 < doorList.Length; j2++)
                                            {
                                                DestroyImmediate(doorList[j2]);
                                            }
                                        }
                                        if (!trigger_door2[i].GetComponent<IOClodDoorInVR>())
                                        {
                                            trigger_door2[i].gameObject.AddComponent<IOClodDoorInVR>();
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Sets starting scales and staggered heights for whatever was bound, including none.
        SetScaleForDis();
    }

    /// <summary>
    /// Moves the player to the spawn pose stored in the label's "zhandian" child, then asks
    /// LoadingPanel to load the channel named by the label. Nothing happens if the child is absent.
    /// </summary>
    public void QuickGoUIBtnClick(GameObject objectItem)
    {
        GameObject zhandian = CoreUtility.findGameObject(objectItem, "zhandian");
        if (null != zhandian)
        {
            // The child's local position and rotation hold the trigger's world pose saved in
            // CanGoSpaceButton. The root takes only the yaw, and the camera below takes only the
            // pitch.
            Util.PlayerRoot.transform.position = zhandian.transform.localPosition;
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0, zhandian.transform.localEulerAngles.y, 0);
            Util.PlayerRoot.transform.localScale = Vector3.one;
            // Resets the camera to eye height playHigh on the root's vertical axis.
            Util.MainCameraObj.transform.localPosition = new Vector3(0, TSingleton<UtilParam>.Me.playHigh, 0);
            Util.MainCameraObj.transform.localRotation = Quaternion.Euler(zhandian.transform.localEulerAngles.x, 0, 0);
            UtilToolFunction.CloseExtent(false);
            if (null != LoadingPanel.Me)
            {
                // The label's name is its channel number, for example "12" becomes 12. int.Parse
                // throws on a name that isn't numeric.
                LoadingPanel.Me.LoadWhichChannelInVr((byte)(int.Parse(objectItem.gameObject.name)));
            }
        }
    }

    /// <summary>
    /// Hides the ReplaceView, DetailView and start_menu panels under the 3D UI if they are found.
    /// It then waits until the current frame has finished rendering before the jump.
    /// </summary>
    private IEnumerator QuickGoSpaceReleaseResource(GameObject doorItem)
    {
        GameObject replaceObject = CoreUtility.findGameObject(Vr3DUI.Me.gameObject, "ReplaceView");
        GameObject detailObject = CoreUtility.findGameObject(Vr3DUI.Me.gameObject, "DetailView");
        GameObject startObject = CoreUtility.findGameObject(Vr3DUI.Me.gameObject, "start_menu");
        if (null != replaceObject)
        {
            replaceObject.SetActive(false);
        }
        if (null != detailObject)
        {
            detailObject.SetActive(false);
        }
        if (null != startObject)
        {
            startObject.SetActive(false);
        }
        yield return new WaitForEndOfFrame();
        // CloseExtent(false) is called here and again inside QuickGoUIBtnClick.
        UtilToolFunction.CloseExtent(false);
        QuickGoUIBtnClick(doorItem);
    }
}
