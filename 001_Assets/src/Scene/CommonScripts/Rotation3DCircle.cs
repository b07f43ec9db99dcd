/*
 * Drives an in-scene rotation gizmo for a placed entity. Start walks up from subObject to the
 * owning BaseTag entity, snaps the shared RotationController to it and lays out its Forward, Left
 * and Right handles according to the entity's placement tag. Update keeps the gizmo on the entity
 * and turns a mouse press on a handle into RotationStart, then RotationDown on every held frame,
 * then RotationUp. RotationDown measures how far the pointer swept around the entity's screen
 * projection and releases it in 15-degree steps to the entity and everything reachable through
 * BaseTag.attached. During the drag the sub-object is made a kinematic trigger, and RotationUp
 * undoes that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rotation3DCircle : MonoBehaviour {
    public GameObject SubObject {
        get {
            return subObject;
        }
        set {
            subObject = value;
        }
    }
    /// <summary>
    /// World positions that Start gives to the Forward, Left and Right handles; they are read only
    /// in Start, so they must be set before it runs.
    /// </summary>
    public Vector3 X { get => x; set => x = value; }
    public Vector3 Y { get => y; set => y = value; }
    public Vector3 Z { get => z; set => z = value; }
    /// <summary>
    /// Start adjusts this before using it as a uniform scale: above 1.2 it becomes 0.8, below 0.4
    /// it becomes 0.4, otherwise it is kept (0.6 stays 0.6).
    /// </summary>
    public float RotationSize { get => rotationSize; set => rotationSize = value; }

    private GameObject parentObject;
    private GameObject subObject;

    private GameObject CameraObject;
    private GameObject RotationController;

    /// <summary>
    /// Pointer samples for the sweep measurement; Vector2.zero in preProjectScreenPoint means no
    /// sample yet, and RotationDown then seeds both from the mouse.
    /// </summary>
    private Vector2 preProjectScreenPoint;
    private Vector2 curProjectScreenPoint;

    private Vector3 x;                            //RoationController的X、Y、Z。
    private Vector3 y;
    private Vector3 z;
    /// <summary>
    /// Set only when a press lands on a handle; it gates the held-button and release handling in
    /// Update.
    /// </summary>
    private bool isTouch;

    /// <summary>
    /// Offset added to the entity position every Update: 0.005 along the entity's forward for walls
    /// and windows, 0.005 down for ceilings, 0.005 up otherwise.
    /// </summary>
    private Vector3 attachDistance;
    //绕同轴目标物体旋转的最大角度
    private float angleOnce;
    /// <summary>
    /// Sweep in degrees accumulated across frames and not yet applied; it is compared against
    /// angleOnce, which Start sets to 15.
    /// </summary>
    private float angle;

    /// <summary>
    /// Set only for OnCeiling placement; RotationDown flips the sign of the measured direction when
    /// it is true.
    /// </summary>
    private bool convertRotate;

    private SceneLookPattern pattern = SceneLookPattern.SmallFreeWall;

    float rotationSize;
    // Use this for initialization
    void Start () {
        // With no sub-object nothing is set up and RotationController stays null, so Update does
        // not move any gizmo.
        if (null == subObject) {
            return;
        }
        BaseTag parentTag = CoreUtility.FindInParents<BaseTag>(subObject);
        if (null == parentTag) {
            parentObject = null;
            return;
        }
        CameraObject = Util.MainCameraObj;
        parentObject = parentTag.gameObject;
        attachDistance = Vector3.zero;
        angleOnce = 15;
        // The controller is looked up by name under the main root and snapped to the entity's pose
        // before its handles are placed, so the handle rotations and nudges below are relative to
        // the entity.
        RotationController = CoreUtility.findGameObject(Util.MainRootObj, "RotationController");
        if (null != RotationController) {
            RotationController.transform.position = parentObject.transform.position;
            RotationController.transform.rotation = parentObject.transform.rotation;
            // Worked example: 1.5 is replaced by 0.8, 0.2 by 0.4.
            if(rotationSize > 1.2f) {
                rotationSize = 0.8f;
            } else if (rotationSize < 0.4f) {
                rotationSize = 0.4f;
            }
            RotationController.transform.localScale = new Vector3(rotationSize, rotationSize, rotationSize);
            GameObject forward = CoreUtility.findGameObject(RotationController, "Forward");
            GameObject left = CoreUtility.findGameObject(RotationController, "Left");
            GameObject right = CoreUtility.findGameObject(RotationController, "Right");
            //如果目标实物为墙体或窗户，则RotationController的局部坐标系分别为：Forward（0,90,90）、Left（90,0,0）、Right（270,180,0）
            switch (parentObject.tag) {
                case "OnWindow":
                case "OnWall":
                forward.transform.localRotation = Quaternion.Euler(0, 90, 90);
                left.transform.localRotation = Quaternion.Euler(90, 0, 0);
                right.transform.localRotation = Quaternion.Euler(270, 180, 0);
                // Handles are first put at the world points X, Y, Z, then nudged 0.25 units in
                // their parent's local space.
                forward.transform.position = x;
                left.transform.position = y;

                right.transform.position = z;
                forward.transform.localPosition += new Vector3(0, -0.25f, 0);
                left.transform.localPosition += new Vector3(-0.25f, 0, 0);
                right.transform.localPosition += new Vector3(0.25f, 0, 0);
                attachDistance = parentObject.transform.forward * 0.005f;
                convertRotate = false;
                break;
                //墙体或窗户放置在屋顶上时RotationController的局部坐标轴方向为：Forward（0,270,180）、Left（0,180,180）、Right（0,0,180）
                case "OnCeiling":
                // The ceiling branch places handles at X, Y, Z without the 0.25 nudge and offsets
                // the gizmo downward.
                attachDistance = new Vector3(0, -0.005f, 0);
                forward.transform.localRotation = Quaternion.Euler(0, 270, 180);
                left.transform.localRotation = Quaternion.Euler(0, 180, 180);
                right.transform.localRotation = Quaternion.Euler(0, 0, 180);
                forward.transform.position = x;
                left.transform.position = y;
                right.transform.position = z;
                convertRotate = true;
                break;
                //其余放置表面时RotationController的局部坐标轴方向为：Forward（0,90,0）、Left（0,0,0）、Right（0,180,0）
                default:
                attachDistance = new Vector3(0, 0.005f, 0);
                forward.transform.localRotation = Quaternion.Euler(0, 90, 0);
                left.transform.localRotation = Quaternion.Euler(0, 0, 0);
                right.transform.localRotation = Quaternion.Euler(0, 180, 0);
                forward.transform.position = x;
                left.transform.position = y;
                right.transform.position = z;
                convertRotate = false;
                break;
            }
        }
    }

    /// <summary>
    /// 旋转操作开始
    /// </summary>
    private void RotationStart() {
        // The right joystick is forbidden for the whole drag; RotationUp recovers it.
        if (null != EasyTouchControls.Me) {
            GameObject JoystickrightControl = CoreUtility.findGameObject(EasyTouchControls.Me.gameObject, "JoystickrightControl");
            if (null != JoystickrightControl) {
                JoystickrightControl JoystickrightControlBehavior = JoystickrightControl.GetComponent<JoystickrightControl>();
                JoystickrightControlBehavior.ForbidJoystick();
            }
        }
        // Zeroing the samples makes the next RotationDown reseed them from the current mouse
        // position.
        preProjectScreenPoint = Vector2.zero;
        curProjectScreenPoint = Vector2.zero;
        angle = 0;
    }

    /// <summary>
    /// 旋转操作结束
    /// </summary>
    void RotationUp() {
        // The restore path mirrors RotationDown: it runs only when the sub-object has
        // EntityTouchMe and the entity has a BaseTag.
        if (null != subObject) {
            EntityTouchMe entityTouch = subObject.GetComponent<EntityTouchMe>();
            if (null != entityTouch) {
                BaseTag baseTag = parentObject.GetComponent<BaseTag>();
                if (null != baseTag) {
                    RemoveForceForLimitExtent(subObject, baseTag);
                }
            }
        }
        if (null != EasyTouchControls.Me) {
            GameObject JoystickrightControl = CoreUtility.findGameObject(EasyTouchControls.Me.gameObject, "JoystickrightControl");
            if (null != JoystickrightControl) {
                JoystickrightControl JoystickrightControlBehavior = JoystickrightControl.GetComponent<JoystickrightControl>();
                JoystickrightControlBehavior.RecoveryJoystick();
            }
        }
        preProjectScreenPoint = Vector2.zero;
        curProjectScreenPoint = Vector2.zero;
        angle = 0;
    }

    void RotationDown() {
        // RotationDown runs on every held frame, so AddForceForLimitExtent is reapplied each
        // frame; it adds components only when they are missing.
        if (null != subObject) {
            EntityTouchMe entityTouch = subObject.GetComponent<EntityTouchMe>();
            if (null != entityTouch) {
                BaseTag baseTag = parentObject.GetComponent<BaseTag>();
                if (null != baseTag) {
                    AddForceForLimitExtent(subObject, baseTag);
                }
            }
        }
        // The entity's position projected to screen is the pivot around which the pointer sweep is
        // measured.
        Vector2 projectScreenPoint = Util.MainCamera.WorldToScreenPoint(parentObject.transform.position);
        // On the first sample both points equal the mouse, so v1 equals v2 and the measured angle
        // is 0.
        if (preProjectScreenPoint == Vector2.zero) {
            preProjectScreenPoint = Input.mousePosition;
            curProjectScreenPoint = Input.mousePosition;
        } else {
            preProjectScreenPoint = curProjectScreenPoint;
            curProjectScreenPoint = Input.mousePosition;
        }
        Vector2 v1 = preProjectScreenPoint - projectScreenPoint;                                     //开始点和投影点的方向
        Vector2 v2 = curProjectScreenPoint - projectScreenPoint;                                     //当前目标点和投影点的方向
        // The Vector2s become Vector3s with z 0, so the cross product has only z = v1.x*v2.y -
        // v1.y*v2.x; a counterclockwise screen sweep gives dir 1, clockwise gives -1, and zero
        // counts as 1.
        int dir = Vector3.Dot(new Vector3(0, 0, 1), Vector3.Cross(v1, v2)) < 0 ? -1 : 1;
        if (convertRotate) {
            dir = -dir;
        }
        if (angleOnce == 0) {
            angle = Vector2.Angle(v1, v2) * dir;
        } else {
            // Example: frame sweeps of 6, 5 and 6 degrees accumulate to 17, which is applied as
            // +15 and then cleared at the end, so the extra 2 degrees are dropped;
            // opposite-direction frames cancel out.
            angle += Vector2.Angle(v1, v2) * dir;
            if (Mathf.Abs(angle) < angleOnce) {
                // Below one step, the accumulated angle is kept for the next frame and nothing
                // turns.
                return;
            }
            angle = angle < 0 ? -angleOnce : angleOnce;
        }

        // Breadth-first walk starting at the entity and following each BaseTag's attached list, so
        // attached objects and their own attachments turn together.
        BaseTag curBaseTag = parentObject.GetComponent<BaseTag>();
        Queue<BaseTag> baseTagQ = new Queue<BaseTag>();
        baseTagQ.Enqueue(curBaseTag);
        //如果为墙或者窗模型，绕法线方法旋转
        switch (parentObject.gameObject.tag) {
            case "OnWindow":
            case "OnWall":
            while (baseTagQ.Count != 0) {
                curBaseTag = baseTagQ.Dequeue();
                if (curBaseTag.gameObject == parentObject) {
                    // Walls and windows turn by subtracting the step from the local z Euler angle;
                    // the event then reports that new local z to listeners such as the slider and
                    // UI circle.
                    parentObject.transform.localEulerAngles = new Vector3(parentObject.transform.localEulerAngles.x, parentObject.transform.localEulerAngles.y, parentObject.transform.localEulerAngles.z - angle);
                    if (TSingletonX<UtilGlobalEvent>.Me != null) {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilEventID.EntityRotationAngleChange, parentObject.transform.localEulerAngles.z);
                    }
                } else {
                    // Attached objects orbit the entity's position about -forward by the same
                    // step, which keeps their placement relative to it.
                    curBaseTag.gameObject.transform.RotateAround(parentObject.transform.position, -parentObject.transform.forward, angle);
                }
                foreach (GameObject subObj in curBaseTag.attached) {
                    BaseTag tag = subObj.GetComponent<BaseTag>();
                    if (tag != null) {
                        baseTagQ.Enqueue(tag);
                    }

                }
            }
            break;
            default:
            while (baseTagQ.Count != 0) {
                curBaseTag = baseTagQ.Dequeue();
                if (curBaseTag.gameObject == parentObject) {
                    // Other placements turn about the entity's -up axis in world space; attached
                    // objects orbit that axis and the event reports local y.
                    curBaseTag.gameObject.transform.Rotate(-parentObject.transform.up, angle, Space.World);
                    if (TSingletonX<UtilGlobalEvent>.Me != null) {
                        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)UtilEventID.EntityRotationAngleChange, parentObject.transform.localEulerAngles.y);
                    }
                } else {
                    curBaseTag.gameObject.transform.RotateAround(parentObject.transform.position, -parentObject.transform.up, angle);
                }
                foreach (GameObject subObj in curBaseTag.attached) {
                    BaseTag tag = subObj.GetComponent<BaseTag>();
                    if (tag != null) {
                        baseTagQ.Enqueue(tag);
                    }

                }
            }
            break;
        }
        // Clearing after a step restarts accumulation from zero.
        angle = 0;
    }

    // Update is called once per frame
    void Update () {
		if (null != RotationController) {
            // The gizmo follows the entity every frame with the surface offset chosen in Start.
            RotationController.transform.position = parentObject.transform.position + attachDistance;
            RotationController.transform.rotation = parentObject.transform.rotation;
        }
        if (Input.GetMouseButtonDown(0)) {
            RaycastHit hit;
            Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
            // The ray reaches 20 units and tests only the MoveController layer; only hits on
            // objects named Forward, Left or Right start a rotation.
            if (Physics.Raycast(ray, out hit, 20.0f, 1 << LayerMask.NameToLayer("MoveController"))) {
                if (hit.collider.gameObject.name == "Forward" || hit.collider.gameObject.name == "Left" || hit.collider.gameObject.name == "Right") {
                    isTouch = true;
                    RotationStart();
                }
            } 
        } else if (Input.GetMouseButtonUp(0) && isTouch) {
            isTouch = false;
            RotationUp();
        }
        // GetMouseButton is also true on the press frame, so RotationDown runs in the same frame
        // as RotationStart; the equal seeded samples make that first pass turn nothing.
        if (Input.GetMouseButton(0) && isTouch) {
            RotationDown();
        }
	}
    /// <summary>
    /// 子模型添加碰撞体积的时候，将被旋转实物及关联下所有实物恢复到Entity层、设置collider.isTrigger为false
    /// </summary>
    /// <param name="subObject"></param>
    /// <param name="parentObjectBaseTag"></param>
    public void RemoveForceForLimitExtent(GameObject subObject, BaseTag parentObjectBaseTag) {
        if (null != subObject) {
            Debug.LogErrorFormat("RemoveForceForLimitExtent()");
            BaseTag parentObjectBasetTag = parentObjectBaseTag;
            // Without the entity's tag nothing is restored.
            if (null == parentObjectBasetTag) {
                return;
            }
            // Every object reachable through attached lists goes back to the Entity layer;
            // "Shadow" is passed through to setGameObject_layer.
            Queue<BaseTag> queue = new Queue<BaseTag>();
            queue.Enqueue(parentObjectBasetTag);
            while (queue.Count != 0) {
                parentObjectBasetTag = queue.Dequeue();
                CoreUtility.setGameObject_layer(parentObjectBasetTag.gameObject.transform, LayerMask.NameToLayer("Entity"), "Shadow");
                foreach (GameObject obj in parentObjectBasetTag.attached) {
                    BaseTag objBaseTag = obj.GetComponent<BaseTag>();
                    if (objBaseTag != null) {
                        queue.Enqueue(objBaseTag);
                    }
                }
            }
            FloorTrigger floorTriggerTemp = subObject.GetComponent<FloorTrigger>();
            if (null != floorTriggerTemp) {
                // Only when collDict is empty are the colliders made solid again and the trigger
                // component and any Rigidbody destroyed; isTrigger is cleared before convex is
                // turned off because Unity does not allow a trigger MeshCollider to be non-convex.
                if (floorTriggerTemp.collDict.Count == 0) {
                    if (subObject.GetComponent<MeshCollider>()) {
                        subObject.GetComponent<MeshCollider>().isTrigger = false;
                        subObject.GetComponent<MeshCollider>().convex = false;
                    }
                    if (subObject.GetComponent<BoxCollider>()) {
                        subObject.GetComponent<BoxCollider>().isTrigger = false;
                    }
                    DestroyImmediate(floorTriggerTemp);
                    Rigidbody rigid = subObject.GetComponent<Rigidbody>();
                    DestroyImmediate(rigid);
                } else {
                    // With entries still in collDict, the component, colliders and Rigidbody are
                    // left in place and autoDestroy is set.
                    floorTriggerTemp.autoDestroy = true;
                }
            }

            WallTrigger wallTriggerTemp = subObject.GetComponent<WallTrigger>();
            if (null != wallTriggerTemp) {
                if (wallTriggerTemp.collDict.Count == 0) {
                    if (subObject.GetComponent<MeshCollider>()) {
                        subObject.GetComponent<MeshCollider>().isTrigger = false;
                        subObject.GetComponent<MeshCollider>().convex = false;
                    }
                    if (subObject.GetComponent<BoxCollider>()) {
                        subObject.GetComponent<BoxCollider>().isTrigger = false;
                    }
                    DestroyImmediate(wallTriggerTemp);
                    Rigidbody rigid = subObject.GetComponent<Rigidbody>();
                    DestroyImmediate(rigid);
                } else {
                    wallTriggerTemp.autoDestroy = true;
                }
            }
        }
    }

    /// <summary>
    /// 子模型添加碰撞体积的时候，将被旋转实物及关联下所有实物设置到SelectedEntity层、并设置collider.isTrigger为true
    /// </summary>
    /// <param name="subObject"></param>
    /// <param name="parentObjectBasetTag"></param>
    public void AddForceForLimitExtent(GameObject subObject, BaseTag parentObjectBasetTag) {
        BaseTag parentObjectBasetTag1 = parentObjectBasetTag;
        // Same breadth-first walk as RemoveForceForLimitExtent, moving the entity and its
        // attachments to the SelectedEntity layer.
        Queue<BaseTag> queue = new Queue<BaseTag>();
        queue.Enqueue(parentObjectBasetTag1);
        while (queue.Count != 0) {
            parentObjectBasetTag1 = queue.Dequeue();
            CoreUtility.setGameObject_layer(parentObjectBasetTag1.gameObject.transform, LayerMask.NameToLayer("SelectedEntity"), "Shadow");
            foreach (GameObject obj in parentObjectBasetTag1.attached) {
                BaseTag objBaseTag = obj.GetComponent<BaseTag>();
                if (objBaseTag != null) {
                    queue.Enqueue(objBaseTag);
                }
            }
        }


        // convex is enabled before isTrigger, since Unity supports trigger MeshColliders only when
        // convex.
        if (subObject.GetComponent<MeshCollider>()) {
            subObject.GetComponent<MeshCollider>().convex = true;
            subObject.GetComponent<MeshCollider>().isTrigger = true;
        }

        if (subObject.GetComponent<BoxCollider>()) {
            subObject.GetComponent<BoxCollider>().isTrigger = true;
        }
        // OnFloor and OnDesk entities get FloorTrigger, OnWall gets WallTrigger, other tags such
        // as OnWindow or OnCeiling get none; an existing component has autoDestroy cleared so one
        // left pending by RemoveForceForLimitExtent is kept.
        switch (parentObjectBasetTag.gameObject.tag) {
            case "OnFloor":
            case "OnDesk":
            FloorTrigger floorTrigger = subObject.GetComponent<FloorTrigger>();
            if (null == floorTrigger) {
                subObject.AddComponent<FloorTrigger>();
            } else {
                subObject.GetComponent<FloorTrigger>().autoDestroy = false;
            }
            break;
            case "OnWall":
            WallTrigger wallTrigger = subObject.GetComponent<WallTrigger>();
            if (null == wallTrigger) {
                subObject.AddComponent<WallTrigger>();
            } else {
                subObject.GetComponent<WallTrigger>().autoDestroy = false;
            }
            break;
            default:
            break;
        }


        // The Rigidbody is kinematic without gravity so physics does not move the object while its
        // trigger colliders take part in collisions.
        if (null == subObject.GetComponent<Rigidbody>()) {
            Rigidbody rigid1 = subObject.AddComponent<Rigidbody>();
            rigid1.useGravity = false;
            rigid1.isKinematic = true;
        } else {
            Rigidbody rigid = subObject.GetComponent<Rigidbody>();
            rigid.useGravity = false;
            rigid.isKinematic = true;
        }
    }
}
