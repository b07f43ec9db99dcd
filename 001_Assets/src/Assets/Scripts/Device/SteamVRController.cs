/*
 * Switches the scene between the normal player camera and SteamVR mode. SwitchSteamVR hides the
 * player's children and the UI camera, instantiates the SteamVR, camera rig and UI prefabs, finds
 * the two controllers and the head by child name, and builds the SteamVRInteface that handles
 * movement and rays. While VR runs, Update polls each tracked controller and turns raw touch and
 * press events into one-shot or per-frame interface calls. On the first tracked head frame it
 * places the rig at a stored pose. SwitchNormalCamera undoes all of this and drops the player onto
 * the floor under the last head position.
 */
using UnityEngine;
using System.Collections.Generic;
public class SteamVRController : MonoBehaviour
{
    public GameObject m_CameraRig;
    public GameObject m_Status;
    public GameObject m_SteamVR;
    public GameObject m_SteamVR_UI;

    /// <summary>
    /// SwitchSteamVR fills the tracked objects from the rig's direct children by name.
    /// HeadsetTransform and CameraRigTransform derive from the head object.
    /// </summary>
    SteamVR_TrackedObject leftTrackObject;
    public SteamVR_TrackedObject LeftTrackObject { get { return leftTrackObject; } }

    SteamVR_TrackedObject rightTrackObject;
    public SteamVR_TrackedObject RightTrackObject { get { return rightTrackObject; } }

    SteamVR_TrackedObject headTrackObject;
    public SteamVR_TrackedObject HeadTrackObject { get { return headTrackObject; } }

    /// <summary>
    /// Every object that SwitchSteamVR instantiates, kept so SwitchNormalCamera can destroy them
    /// all.
    /// </summary>
    private List<GameObject> m_InstVRGameObject = new List<GameObject>();
    /// <summary>
    /// Objects deactivated by HideNotVRCamera and reactivated on leaving VR; each object appears
    /// once.
    /// </summary>
    private List<GameObject> m_HideCamera = new List<GameObject>();

    private GameObject HTCVRUI;

    /// <summary>
    /// True from entering VR until SwitchNormalCamera. It gates Update, FixedUpdate and a second
    /// SwitchSteamVR().
    /// </summary>
    private bool m_htc_running = false;

    /// <summary>
    /// Edge flags per hand. A down event calls the interface only when its flag is clear, and an up
    /// event only when it is set, so each touch gives one start call and one stop call.
    /// </summary>
    private bool leftTrigger = false;
    private bool rightTrigger = false;

    private bool leftPressTouchpad = false;
    private bool rightPressTouchpad = false;

    private bool leftTouchpad = false;
    private bool rightTouchpad = false;

    /// <summary>
    /// One flag for both hands: while a grip is held, a grip press on either hand is ignored until
    /// a grip release is seen.
    /// </summary>
    private bool pressGrip = false;
    /// <summary>
    /// When true, a hand without a partner sends its touchpad to TouchPadAndGrip (turning or entity
    /// rotation) instead of TouchTouchPad (walking).
    /// </summary>
    private bool switchCameraRotationGrip = false;

    /// <summary>
    /// Set each Update from the controller object's active state. It decides the touchpad and grip
    /// routing of the other hand.
    /// </summary>
    private bool isLeftConnect = false;
    private bool isRightConnect = false;

    SteamVRInteface intera = null;
    /// <summary>
    /// The instance whose Awake ran last; the static entry points and the other VR classes go
    /// through it.
    /// </summary>
    public static SteamVRController Me;
    /// <summary>
    /// Pose applied once the head is tracked (while isInitVRCamera is set). recov_pos is also where
    /// the player goes on exit when no floor is found.
    /// </summary>
    private Vector3 recov_pos = Vector3.zero;
    private Vector3 recov_rot = Vector3.zero;
    private bool isInitVRCamera = false;

    void Awake()
    {
        // Objects on PlayerControll stop colliding with each other, with selected entities and
        // with door triggers. The rig's collider sits on Ignore Raycast and is kept off selected
        // entities.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerControll"), LayerMask.NameToLayer("PlayerControll"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerControll"), LayerMask.NameToLayer("SelectedEntity"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerControll"), LayerMask.NameToLayer("DoorTrigger"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("SelectedEntity"), true);
        Me = this;
    }

    /// <summary>
    /// Enters VR. A pose with zero position and zero rotation counts as none and leaves the
    /// pending-pose fields untouched.
    /// </summary>
    public void SwitchSteamVR(Vector3 initPos, Vector3 initRot)
    {
        if (initPos != Vector3.zero || initRot != Vector3.zero)
        {
            recov_pos = initPos;
            recov_rot = initRot;
            isInitVRCamera = true;
        }

        HideNotVRCamera();
        if (null != m_SteamVR)
        {
            GameObject parent = GameObject.Instantiate(m_SteamVR) as GameObject;
            m_InstVRGameObject.Add(parent);
        }

        if (null != m_CameraRig)
        {
            GameObject gameObject = GameObject.Instantiate(m_CameraRig) as GameObject;
            m_InstVRGameObject.Add(gameObject);

            // Only yaw is kept for the rig; e.g. initRot (20, 90, 5) gives a rig turned 90 degrees
            // about Y.
            gameObject.transform.position = initPos;
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, initRot.y, 0));
            // Only direct children are searched. A name that matches none of the three leaves the
            // references unchanged.
            foreach (Transform child in gameObject.transform)
            {
                SteamVR_TrackedObject trackObj = child.GetComponent<SteamVR_TrackedObject>();
                if (null != trackObj)
                {
                    if (trackObj.name == "Controller (left)")
                    {
                        leftTrackObject = trackObj;
                    }
                    else if (trackObj.name == "Controller (right)")
                    {
                        rightTrackObject = trackObj;
                    }
                    else if (trackObj.name == "Camera (head)")
                    {
                        headTrackObject = trackObj;
                    }
                }
            }
        }

        if (null != m_SteamVR_UI)
        {
            GameObject parentUI = GameObject.Instantiate(m_SteamVR_UI) as GameObject;
            parentUI.transform.position = Vector3.zero;
            parentUI.transform.rotation = Quaternion.identity;

            HTCVRUI = parentUI;
            m_InstVRGameObject.Add(parentUI);
        }

        // Built after the tracked objects are set, because InitInteface reads the controllers and
        // headset through Me.
        intera = new SteamVRInteface();
        intera.InitInteface();

        m_htc_running = true;
    }

    /// <summary>
    /// Moves the rig (the head's parent) to initPos raised by camera_to_floor_distance, with yaw
    /// only; e.g. initPos (2,0,3) puts the rig at (2,1,3) with the default of 1. Does nothing
    /// before a head is found.
    /// </summary>
    public void SwitchSteamVRCamera(Vector3 initPos, Vector3 initRot)
    {
        if (null != headTrackObject && null != headTrackObject.transform.parent)
        {
            headTrackObject.transform.parent.transform.position = initPos + new Vector3(0, SteamVRCharacterController.camera_to_floor_distance, 0);
            headTrackObject.transform.parent.transform.rotation = Quaternion.Euler(new Vector3(0, initRot.y, 0));
        }
    }

    /// <summary>
    /// Shows the QuickGoSpace child of the instantiated VR UI. Nothing happens when the UI was not
    /// instantiated or has no such child.
    /// </summary>
    public void Open3DSwitchUI()
    {
        if (null != HTCVRUI)
        {
            Transform child = HTCVRUI.transform.FindChild("QuickGoSpace");
            if (null != child)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Counterpart of Open3DSwitchUI that hides the same child under the same conditions.
    /// </summary>
    public void Close3DSwitchUI()
    {
        if (null != HTCVRUI)
        {
            Transform child = HTCVRUI.transform.FindChild("QuickGoSpace");
            if (null != child)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Entry used by StartSteamVR. It is ignored while VR already runs; otherwise it asks the
    /// character controller for the normal camera pose and enters VR with it.
    /// </summary>
    public void SwitchSteamVR()
    {
        if (m_htc_running)
        {
            return;
        }

        Vector3 recovPos = Vector3.zero;
        // This local is separate from the field of the same name; the field changes only inside
        // SwitchSteamVR, when the pose is non-zero.
        Vector3 recov_rot = Vector3.zero;
        SteamVRCharacterController.FindNormalCameraPosAndRot(ref recovPos, ref recov_rot);

        SwitchSteamVR(recovPos, recov_rot);
    }

    public void SwitchNormalCamera()
    {
        // Runs while the UI and the VR objects still exist, before they are destroyed below.
        Close3DSwitchUI();
        if (null != intera)
        {
            intera.ExitHTCVRNormal();
        }

        Vector3 init_pos = Vector3.zero;
        Vector3 init_rot = Vector3.zero;
        for (int i = 0; i < m_InstVRGameObject.Count; i++)
        {
            if (null != m_InstVRGameObject[i])
            {
                // Instantiated copies get a suffix added to their name, hence Contains. The head's
                // world pose is preferred; the rig's position with zero rotation is the fallback.
                if (m_InstVRGameObject[i].name.Contains("[CameraRig]"))
                {
                    init_pos = m_InstVRGameObject[i].transform.position;
                    Transform cameraTran = m_InstVRGameObject[i].transform.FindChild("Camera (head)");
                    if (null != cameraTran)
                    {
                        init_pos = cameraTran.transform.position;
                        init_rot = cameraTran.transform.eulerAngles;
                    }
                }
                // Destroyed now rather than at the end of the frame, and the list is cleared so a
                // later SwitchSteamVR starts empty.
                GameObject.DestroyImmediate(m_InstVRGameObject[i]);
            }
        }
        m_InstVRGameObject.Clear();

        for (int i = 0; i < m_HideCamera.Count; i++)
        {
            if (null != m_HideCamera[i])
            {
                m_HideCamera[i].SetActive(true);
            }
        }
        m_HideCamera.Clear();

        // A zero head position means no rig was found, and the player is left where it was.
        if (init_pos != Vector3.zero)
        {
            GameObject playGo = GameObject.Find("WorldRoot/Player");
            if (null != playGo)
            {
                RaycastHit hitInfo;
                // Looks up to 5 units straight down from the head, against the Floor layer only;
                // e.g. a head at (4,1.7,6) over a floor at y 0 puts the player at (4,0.02,6).
                if (Physics.Raycast(init_pos, Vector3.down, out hitInfo, 5, 1 << LayerMask.NameToLayer("Floor")))
                {
                    playGo.transform.position = hitInfo.point + new Vector3(0, 0.02f, 0);
                }
                else
                {
                    // With no floor below, the player falls back to the position stored on
                    // entering VR. That stays zero if no non-zero pose was ever stored.
                    playGo.transform.position = recov_pos;
                }
                // Yaw goes to the player body and pitch to its Camera child, which splits the
                // head's orientation between the two; roll is dropped.
                playGo.transform.localRotation = Quaternion.Euler(new Vector3(0, init_rot.y, 0));

                Transform childcamera = playGo.transform.FindChild("Camera");
                if (null != childcamera)
                {
                    childcamera.transform.localRotation = Quaternion.Euler(new Vector3(init_rot.x, 0, 0));
                }
            }
        }

        // Undoes the touch input disabling done in HideNotVRCamera.
        EasyTouch.SetEnabled(true);
        m_htc_running = false;

        // Dropping the interface stops FixedUpdate forwarding and lets the next entry build a new
        // one.
        intera = null;
    }

    /// <summary>
    /// Deactivates each direct child of WorldRoot/Player, while the player object itself stays
    /// active, and also the UI camera, recording each for SwitchNormalCamera. GameObject.Find only
    /// finds active objects, so anything already hidden is skipped.
    /// </summary>
    public void HideNotVRCamera()
    {
        GameObject playController = GameObject.Find("WorldRoot/Player");
        if (null != playController)
        {
            foreach (Transform child in playController.transform)
            {
                child.gameObject.SetActive(false);

                if (!m_HideCamera.Contains(child.gameObject))
                {
                    m_HideCamera.Add(child.gameObject);
                }
            }
        }
        GameObject uicamera = GameObject.Find("UIRoot/UICamera");
        if (null != uicamera)
        {
            uicamera.SetActive(false);
            if (!m_HideCamera.Contains(uicamera))
            {
                m_HideCamera.Add(uicamera);
            }
        }
        UtilToolFunction.CloseExtent(false);

        // Touch input stays off until SwitchNormalCamera turns it back on.
        EasyTouch.SetEnabled(false);
    }

    /// <summary>
    /// 启动HTCVR系统
    /// </summary>
    public static void StartSteamVR()
    {
        // Only the Windows player and editor enter VR; other platforms do nothing.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // With no instance yet, one is fetched from UIRoot or added to it. AddComponent runs
            // Awake at once, which sets Me. Nothing happens if UIRoot is missing or inactive.
            if (null == Me)
            {
                GameObject uiroot = GameObject.Find("UIRoot");
                if (null != uiroot)
                {
                    SteamVRController sc = uiroot.GetComponent<SteamVRController>();
                    if (null == sc)
                    {
                        sc = uiroot.AddComponent<SteamVRController>();
                    }
                    sc.SwitchSteamVR();
                }
            }
            else
            {
                Me.SwitchSteamVR();    //切换到htc  vr模式
            }
        }
    }

    /// <summary>
    /// 关闭HTCVR系统
    /// </summary>
    public static void StopSteamVR()
    {
        // Leaves VR through the current instance. SwitchNormalCamera also runs when VR was never
        // entered and then finds nothing to destroy.
        if (null != Me)
        {
            Me.SwitchNormalCamera();
        }
    }

    /// <summary>
    /// Steps the walk collider and the ray controllers at the physics rate, only while VR runs.
    /// </summary>
    void FixedUpdate()
    {
        if (m_htc_running)
        {
            if (null != intera)
            {
                intera.FixedUpdate();
            }
        }
    }

    void Update()
    {
        if (m_htc_running)
        {

            if (null != leftTrackObject)
            {
                // An index of None means the controller is not tracked yet, and it counts as
                // disconnected.
                if (leftTrackObject.index != SteamVR_TrackedObject.EIndex.None)
                {
                    SteamVR_Controller.Device device = SteamVR_Controller.Input((int)leftTrackObject.index);
                    if (null != device)
                    {
                        isLeftConnect = leftTrackObject.gameObject.activeSelf;
                        // The trigger uses touch events, not full presses. The down call fires
                        // once per touch, the up call only after a matching down, and
                        // TouchLeftTrigger every frame while touched.
                        if (device.GetTouchDown(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            if (!leftTrigger)
                            {
                                leftTrigger = true;
                                intera.PressLeftTriggerDown();
                            }
                        }
                        if (device.GetTouchUp(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            if (leftTrigger)
                            {
                                intera.PressLeftTriggerUp();
                            }
                            leftTrigger = false;
                        }
                        if (device.GetTouch(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            intera.TouchLeftTrigger();
                        }

                        // Records whether the pad is clicked, so each touched frame below can pick
                        // PressTouchpad or TouchNotPressTouchPad.
                        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (!leftPressTouchpad)
                            {
                                leftPressTouchpad = true;
                            }
                        }
                        if (device.GetPressUp(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            leftPressTouchpad = false;
                        }
                        if (device.GetTouch(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (leftPressTouchpad)
                            {
                                intera.PressTouchpad(device);
                            }
                            else
                            {
                                intera.TouchNotPressTouchPad(device);
                            }

                            // With the right controller connected, the left pad always goes to
                            // TouchPadAndGrip and the right pad to TouchTouchPad, so one hand
                            // turns and the other walks. A single hand follows the grip mode
                            // instead.
                            if (isRightConnect)
                            {
                                intera.TouchPadAndGrip(device);
                            }
                            else
                            {
                                if (switchCameraRotationGrip)
                                {
                                    intera.TouchPadAndGrip(device);
                                }
                                else
                                {
                                    intera.TouchTouchPad(device);
                                }
                            }
                        }

                        // StartLeftTouchPad runs once when a touch starts and StopLeftTouchPad
                        // once when it ends, guarded by leftTouchpad.
                        if (device.GetTouchDown(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (!leftTouchpad)
                            {
                                leftTouchpad = true;
                                intera.StartLeftTouchPad(device);
                            }
                        }
                        if (device.GetTouchUp(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (leftTouchpad)
                            {
                                intera.StopLeftTouchPad(device);
                            }
                            leftTouchpad = false;
                        }

                        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Grip))
                        {
                            // With both hands connected, the left grip forces turning mode and the
                            // right grip forces walking mode. With one hand, either grip flips the
                            // mode, e.g. false → true → false over three presses.
                            if (!pressGrip)
                            {
                                if (isRightConnect)
                                {
                                    switchCameraRotationGrip = true;
                                }
                                else
                                {
                                    switchCameraRotationGrip = !switchCameraRotationGrip;
                                }
                                intera.LeftToggleGrip(switchCameraRotationGrip);
                                pressGrip = true;
                            }
                        }
                        if (device.GetPressUp(SteamVR_Controller.ButtonMask.Grip))
                        {
                            pressGrip = false;
                        }
                    }
                    else
                    {
                        isLeftConnect = false;
                    }
                }
                else
                {
                    isLeftConnect = false;
                }
            }
            // The right controller is handled like the left, with the pad routing and the grip
            // mode mirrored.
            if (null != rightTrackObject)
            {
                if (rightTrackObject.index != SteamVR_TrackedObject.EIndex.None)
                {
                    SteamVR_Controller.Device device = SteamVR_Controller.Input((int)rightTrackObject.index);
                    if (null != device)
                    {
                        isRightConnect = rightTrackObject.gameObject.activeSelf;
                        if (device.GetTouchDown(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            if (!rightTrigger)
                            {
                                rightTrigger = true;
                                intera.PressRightTriggerDown();
                            }
                        }
                        if (device.GetTouchUp(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            if (rightTrigger)
                            {
                                intera.PressRightTriggerUp();
                            }
                            rightTrigger = false;
                        }
                        if (device.GetTouch(SteamVR_Controller.ButtonMask.Trigger))
                        {
                            intera.TouchRightTrigger();
                        }

                        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (!rightPressTouchpad)
                            {
                                rightPressTouchpad = true;
                            }
                        }
                        if (device.GetPressUp(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            rightPressTouchpad = false;
                        }
                        if (device.GetTouch(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (rightPressTouchpad)
                            {
                                intera.PressTouchpad(device);
                            }
                            else
                            {
                                intera.TouchNotPressTouchPad(device);
                            }

                            if (isLeftConnect)
                            {
                                intera.TouchTouchPad(device);
                            }
                            else
                            {
                                if (switchCameraRotationGrip)
                                {
                                    intera.TouchPadAndGrip(device);
                                }
                                else
                                {
                                    intera.TouchTouchPad(device);
                                }
                            }
                        }

                        if (device.GetTouchDown(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (!rightTouchpad)
                            {
                                rightTouchpad = true;
                                intera.StartRightTouchPad(device);
                            }
                        }
                        if (device.GetTouchUp(SteamVR_Controller.ButtonMask.Touchpad))
                        {
                            if (rightTouchpad)
                            {
                                intera.StopRightTouchPad(device);
                            }
                            rightTouchpad = false;
                        }

                        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Grip))
                        {
                            if (!pressGrip)
                            {
                                if (isLeftConnect)
                                {
                                    switchCameraRotationGrip = false;
                                }
                                else
                                {
                                    switchCameraRotationGrip = !switchCameraRotationGrip;
                                }
                                intera.RightToggleGrip(switchCameraRotationGrip);
                                pressGrip = true;
                            }
                        }
                        if (device.GetPressUp(SteamVR_Controller.ButtonMask.Grip))
                        {
                            pressGrip = false;
                        }
                    }
                    else
                    {
                        isRightConnect = false;
                    }
                }
                else
                {
                    isRightConnect = false;
                }
            }
            if (null != headTrackObject)
            {
                if (headTrackObject.index != SteamVR_TrackedObject.EIndex.None)
                {
                    SteamVR_Controller.Device device = SteamVR_Controller.Input((int)headTrackObject.index);
                    if (null != device)
                    {
                        // Applies the pending pose once, on the first frame the head device is
                        // valid, and opens the quick-switch UI at the same time.
                        if (isInitVRCamera)
                        {
                            Open3DSwitchUI();
                            isInitVRCamera = false;
                            if (null != headTrackObject.transform.parent)
                            {
                                // Yaw is set before the offset is measured, because turning the
                                // rig moves the head; the rig is then shifted so the head lands on
                                // recov_pos. E.g. rig (0,0,0), head (0.3,1.6,0.2) and recov_pos
                                // (5,1.7,5) move the rig to (4.7,0.1,4.8) and the head to
                                // (5,1.7,5).
                                headTrackObject.transform.parent.transform.rotation = Quaternion.Euler(new Vector3(0, recov_rot.y, 0));
                                Vector3 distance = headTrackObject.transform.parent.position - headTrackObject.transform.position;
                                headTrackObject.transform.parent.transform.position = recov_pos + distance;
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Null until SwitchSteamVR finds the head, and again after SwitchNormalCamera destroys it,
    /// because a destroyed Unity object compares equal to null.
    /// </summary>
    public Transform HeadsetTransform
    {
        get
        {
            if (null != headTrackObject)
            {
                return headTrackObject.transform;
            }
            return null;
        }
    }
    /// <summary>
    /// The rig is the head's direct parent, so both properties return null together.
    /// </summary>
    public Transform CameraRigTransform
    {
        get
        {
            if (null != headTrackObject)
            {
                return headTrackObject.transform.parent;
            }
            return null;
        }
    }
}
