/*
 * Lets the user move and rotate a selected entity, along with the entities linked to it through
 * BaseTag attached lists, by dragging the handles of the shared gizmo Util.TranController. Update
 * runs three phases keyed on the left mouse button. On press it picks a handle by raycast and
 * prepares the selection. On each held frame it applies that handle's motion under the rules of
 * the parent's placement tag. On release it snaps the group back onto its surface and undoes the
 * press-time setup. The phases share state through the instance fields (movecontrollerstate,
 * isstartdown, OldHitPoint, placementObject, tagEntity) and the static TheSelectedParent and
 * TheSelected, and most motions walk the attached graph breadth-first from tagEntity so the group
 * moves as one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update reads Util.MainCamera and Util.TranController on every press and drag without a null
/// check, so both must be assigned before the first click. The selection itself is read from
/// Util.SpecialEntity and Util.SpecialSubObj only at press time.
/// </summary>
public class ObjectTranController : MonoBehaviour {
    public ControlType controlType;
    /// <summary>
    /// Identifies the gizmo handle grabbed by the current press. It is set from the hit handle's
    /// name on press and read on every held frame to pick the motion. With None, the drag block
    /// does nothing.
    /// </summary>
    enum MoveControllerState {
        Entity,
        Move,
        X,
        Y,
        Z,
        Rotation,
        None
    }
    /// <summary>
    /// Reset to None at the start of each press, before the handle lookup, so a press that misses
    /// the gizmo cannot reuse the mode of an earlier drag.
    /// </summary>
    MoveControllerState movecontrollerstate = MoveControllerState.None;
    /// <summary>
    /// Bit mask for the MoveController layer alone, built once in Start. The press raycast uses it
    /// so that only gizmo handles can start a drag.
    /// </summary>
    private int maskRay;
    public static GameObject MoveController;
    /// <summary>
    /// Entity being transformed, copied from Util.SpecialEntity on press. Its tag (OnFloor,
    /// InFloor, OnDesk, OnWall, OnWindow, OnWindowFloor, OnCeiling) selects the placement rules in
    /// every phase. It is static, so the current selection is visible outside this component.
    /// </summary>
    public static GameObject TheSelectedParent;
    /// <summary>
    /// Sub-object of the selection, from Util.SpecialSubObj. Its mesh bounds give centerDistance,
    /// and during a drag it carries the trigger colliders, the kinematic Rigidbody and the
    /// FloorTrigger or WallTrigger.
    /// </summary>
    public static GameObject TheSelected;
    /// <summary>
    /// Lift of 0.02 units added above the floor hit point when an OnFloor entity is snapped on
    /// release.
    /// </summary>
    Vector3 floorHigh = new Vector3(0,0.02f,0);
    Vector3 ceilingHigh = new Vector3(0,-0.01f,0);
    /// <summary>
    /// Half-size of the selected mesh along whichever of its local axes lines up with the parent's
    /// forward. When an OnFloor entity turns to face a wall, it is held that far off the wall
    /// point.
    /// </summary>
    private float centerDistance;
    /// <summary>
    /// For Rotation, a smoothed horizontal drag rate; for the X and Z handles, the clamped pixel
    /// length of the projected drag. It is zeroed on press and on every frame the button is not
    /// held.
    /// </summary>
    float currentSpeed;
    /// <summary>
    /// Mouse position of the previous drag frame; paired with curProjectScreenPoint it gives the
    /// per-frame pixel delta. Both start at the press position, so the delta on the press frame is
    /// zero.
    /// </summary>
    Vector2 preProjectScreenPoint;
    Vector2 curProjectScreenPoint;
    /// <summary>
    /// Sign applied along the handle axis for X, Y and Z. It is -1 when the drag runs within 45
    /// degrees of the axis's screen direction, 1 within 45 degrees of the opposite direction, and 0
    /// in between, where the drag produces no motion.
    /// </summary>
    int direction;
    /// <summary>
    /// Press flag with three states: True when the press hit a handle, False when it missed, None
    /// when idle. The release reads it to decide whether the gizmo tint and trigger cleanup must
    /// run, then sets it back to None.
    /// </summary>
    enum IsStartDown {
        True,
        False,
        None
    }

    IsStartDown isstartdown = IsStartDown.None;
    /// <summary>
    /// Collider the drag ray hit on the previous frame. The OnWall X and Z branches and the OnDesk
    /// branch compare against it to tell a continued drag on one surface from a move onto a new
    /// one. It is cleared on release so each drag starts without a previous surface.
    /// </summary>
    private GameObject placementObject;
    /// <summary>
    /// BaseTag of TheSelectedParent and the root of every breadth-first walk over the attach graph.
    /// It is not cleared on release, so it keeps the last selection until the next press replaces
    /// it.
    /// </summary>
    private BaseTag tagEntity;
    /// <summary>
    /// Last world point the drag ray hit; per-frame motion is the difference from it. It is seeded
    /// on press with the gizmo's position. So in branches that do not first check placementObject,
    /// the first drag offset is the gap between the gizmo and the surface point under the cursor.
    /// </summary>
    private Vector3 OldHitPoint;
    /// <summary>
    /// Holds the current frame's motion vector after it is projected onto the allowed axis or
    /// plane.
    /// </summary>
    private Vector3 offsetToOriginal;
    /// <summary>
    /// Gets one entry per entity visited during the press-time layer change. Only its count is
    /// read: on release, a non-empty queue shows the group was moved to SelectedEntity and must be
    /// set back to the Entity layer.
    /// </summary>
    Queue<int> instQueue = new Queue<int>();
    /// <summary>
    /// Raycast result shared by the release snapping and the drag branches. The press branch
    /// declares its own local hit instead, which hides this field there.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// Surface the entity was last aligned to. In OnFloor Move it makes the push-off from a wall
    /// happen once per new surface. In OnWall Move it tells a pan on the same wall from a jump to
    /// another surface. It is never reset here, so it keeps its value from one drag to the next.
    /// </summary>
    public GameObject hitObject;
    /// <summary>
    /// Builds the handle mask once, before the first Update runs.
    /// </summary>
    void Start() {
        maskRay = 1 << LayerMask.NameToLayer("MoveController");
    }
    /// <summary>
    /// The press and release branches are exclusive, but the held-button block further down is a
    /// separate if. Input.GetMouseButton is also true on the press frame, so drag motion already
    /// runs in the same frame as the press.
    /// </summary>
    void Update() {
        if(Input.GetMouseButtonDown(0)) {
            // Discards the layer bookkeeping from the previous drag, so the count checked on
            // release reflects only this press.
            instQueue.Clear();
            // Both points start at the cursor, so the pixel-based handles see a zero delta on the
            // press frame instead of a jump from a stale position.
            curProjectScreenPoint =(Vector2)( Input.mousePosition);
            preProjectScreenPoint =(Vector2)( Input.mousePosition);
            movecontrollerstate = MoveControllerState.None;
            currentSpeed = 0f;
            isstartdown = IsStartDown.None;
            RaycastHit hit;
            // Ray from the main camera through the cursor, limited to 20 units and to the
            // MoveController mask. Only a handle within that reach can start a drag.
            Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray,out hit,20,maskRay)) {
                isstartdown = IsStartDown.True;
                // Seeds the drag origin with the gizmo's world position; the Move branches measure
                // their first offset from it.
                OldHitPoint = Util.TranController.transform.position;
                // Locks the right joystick while a handle is held; the release calls
                // RecoveryJoystick on the same object. Both steps are skipped when
                // EasyTouchControls.Me or its JoystickrightControl child is missing.
                if(null!=EasyTouchControls.Me) {
                    GameObject JoystickrightControlObj = CoreUtility.findGameObject(EasyTouchControls.Me.gameObject,"JoystickrightControl");
                    if(null!=JoystickrightControlObj) {
                        JoystickrightControl jc = JoystickrightControlObj.GetComponent<JoystickrightControl>();
                        jc.ForbidJoystick();
                    }
                }
                // Looks for a child named "render" under the hit handle. If it exists, its tint is
                // set to green until the release turns every gizmo renderer white again. Reading
                // .material gives that renderer its own material instance.
                GameObject seleRenderer = CoreUtility.findGameObject(Util.TranController,hit.collider.transform.name+"/render");
                if(null!=seleRenderer) {
                    seleRenderer.GetComponent<MeshRenderer>().material.SetColor("_ColorTint",Color.green);
                }
                // The handle's object name picks the mode. Any other name leaves None, so held
                // frames move nothing.
                switch(hit.collider.transform.name) {
                    case "Move":
                        movecontrollerstate = MoveControllerState.Move;
                        break;
                    case "X":
                        movecontrollerstate = MoveControllerState.X;
                        break;
                    case "Z":
                        movecontrollerstate = MoveControllerState.Z;
                        break;
                    case "Rotation":
                        movecontrollerstate = MoveControllerState.Rotation;
                        break;
                    case "Y":
                        movecontrollerstate = MoveControllerState.Y;
                        break;
                    default:
                        movecontrollerstate = MoveControllerState.None;
                        break;
                }
                // The selection is read from Util only now. If the entity or its BaseTag is
                // missing, the handler returns before any layer, collider, trigger or rigidbody
                // change.
                TheSelectedParent = Util.SpecialEntity;
                if(null==TheSelectedParent) {
                    return;
                }
                tagEntity = TheSelectedParent.GetComponent<BaseTag>();
                if(null==tagEntity) {
                    return;
                }
                TheSelected = Util.SpecialSubObj;
                // Chooses which mesh extent becomes centerDistance, with exact angle comparisons.
                // If the child's forward is parallel or opposite to the parent's forward,
                // extents.z is used. Otherwise, if the child's up lines up with it, extents.y is
                // used, else extents.x. For example, a child turned 90 degrees about x, whose up
                // now points along the parent's forward, uses extents.y. The extents are
                // half-sizes in mesh space, so a mesh 0.8 units deep gives 0.4.
                float angle = Vector3.Angle(TheSelectedParent.transform.forward,TheSelected.transform.forward);
                if(angle == 0|| angle ==180) {
                    centerDistance = TheSelected.GetComponent<MeshFilter>().mesh.bounds.extents.z;
                }
                else {
                    angle = Vector3.Angle(TheSelectedParent.transform.forward,TheSelected.transform.up);
                    if(angle == 0|| angle ==180) {
                        centerDistance = TheSelected.GetComponent<MeshFilter>().mesh.bounds.extents.y;
                    }
                    else {
                        centerDistance = TheSelected.GetComponent<MeshFilter>().mesh.bounds.extents.x;
                    }
                }



                // Walks breadth-first over tagEntity and everything reachable through the attached
                // lists. Each visited entity is moved to the SelectedEntity layer. Later rays that
                // mask Entity but not SelectedEntity, such as the OnDesk drag ray, then do not
                // land on the dragged group itself.
                BaseTag go = tagEntity;
                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                BTQ.Enqueue(go);
                while(BTQ.Count!=0) {
                    go = BTQ.Dequeue();
                    instQueue.Enqueue(go.gameObject.layer);
                    CoreUtility.setGameObject_layer(go.gameObject.transform,LayerMask.NameToLayer("SelectedEntity"));
                    foreach(GameObject g in go.attached) {
                        BaseTag item = g.GetComponent<BaseTag>();
                        if(item!=null) {
                            BTQ.Enqueue(item);
                        }
                    }
                }

                // Unity lets a MeshCollider act as a trigger only when it is convex, so convex is
                // set before isTrigger. The release clears them in the opposite order.
                if(TheSelected.GetComponent<MeshCollider>()) {
                    TheSelected.GetComponent<MeshCollider>().convex = true;
                    TheSelected.GetComponent<MeshCollider>().isTrigger = true;
                }
                if(TheSelected.GetComponent<BoxCollider>()) {
                    TheSelected.GetComponent<BoxCollider>().isTrigger = true;
                }
                // OnFloor and OnDesk entities get a FloorTrigger, OnWall ones a WallTrigger. An
                // existing component is reused with autoDestroy set to false; the release sets it
                // back to true when contacts remain. Other tags get no trigger component.
                switch(TheSelectedParent.tag) {
                    case "OnFloor":
                    case "OnDesk":
                        FloorTrigger f = TheSelected.GetComponent<FloorTrigger>();
                        if(null==f) {
                            TheSelected.AddComponent<FloorTrigger>();
                        }
                        else {
                            TheSelected.GetComponent<FloorTrigger>().autoDestroy = false;
                        }
                        break;
                    case "OnWall":
                        WallTrigger w = TheSelected.GetComponent<WallTrigger>();
                        if(null==w) {
                            TheSelected.AddComponent<WallTrigger>();
                        }
                        else {
                            TheSelected.GetComponent<WallTrigger>().autoDestroy = false;
                        }
                        break;
                }
                // Unity reports trigger contacts only when a Rigidbody takes part. Making it
                // kinematic and gravity-free lets contacts register while the scripts keep full
                // control of the position.
                if(null==TheSelected.GetComponent<Rigidbody>()) {
                    Rigidbody rg = TheSelected.AddComponent<Rigidbody>();
                    rg.useGravity = false;
                    rg.isKinematic = true;
                }
                else {
                    Rigidbody rg = TheSelected.GetComponent<Rigidbody>();
                    rg.useGravity = false;
                    rg.isKinematic = true;

                }
            }else {
                // A press on empty space marks the click as a miss, so the release only resets the
                // flag.
                isstartdown = IsStartDown.False;
            }
        }else if(Input.GetMouseButtonUp(0)) {
            // Forgets the previous surface so the next drag does not treat its first hit as a
            // continuation.
            placementObject = null;
            if(null!=EasyTouchControls.Me) {
                GameObject JoystickrightControlObj = CoreUtility.findGameObject(EasyTouchControls.Me.gameObject,"JoystickrightControl");
                if(null!=JoystickrightControlObj) {
                    JoystickrightControl jc = JoystickrightControlObj.GetComponent<JoystickrightControl>();
                    jc.RecoveryJoystick();
                }
            }
            // A press that misses the gizmo clears instQueue and resets movecontrollerstate, so
            // the steps below do nothing for it even though the previous selection is still
            // stored.
            if(null== tagEntity||null== TheSelectedParent) {
                return;
            }
            // Walks the same graph as on press and puts each entity back on the Entity layer,
            // whatever layer was recorded for it then.
            if(instQueue.Count!=0) {
                BaseTag go1 = tagEntity;
                if(null== go1) {
                    return;
                }
                Queue<BaseTag> BTQ1 = new Queue<BaseTag>();
                BTQ1.Enqueue(go1);
                while(BTQ1.Count!=0) {
                    go1 = BTQ1.Dequeue();
                    CoreUtility.setGameObject_layer(go1.gameObject.transform,LayerMask.NameToLayer("Entity"));
                    foreach(GameObject g in go1.attached) {
                        BaseTag item = g.GetComponent<BaseTag>();
                        if(item!=null) {
                            BTQ1.Enqueue(item);
                        }
                    }
                }

            }
            // After a Move drag, the group is re-seated on the surface its tag calls for, cast
            // from the parent's current pivot.
            if(movecontrollerstate == MoveControllerState.Move) {
                switch(TheSelectedParent.tag) {
                    case "OnFloor":
                    case "InFloor":
                        // Both rays start 0.1 units above the pivot along the parent's up and run
                        // straight up and down to the Floor layer, so the floor is found whether
                        // the pivot ended above or below it. touchv3 is the parent's displacement,
                        // including the 0.02 lift for OnFloor. For example, a pivot at y 0.10 over
                        // a floor at y 0 moves by -0.08 in y.
                        Ray ray = new Ray(TheSelectedParent.transform.position+TheSelectedParent.transform.up*0.1f,Vector3.up);
                        Ray ray1 = new Ray(TheSelectedParent.transform.position+TheSelectedParent.transform.up*0.1f,-Vector3.up);
                        // The || stops at the first hit: the upward ray is tried first, and the
                        // downward one only when it finds no Floor collider within 20 units.
                        if(Physics.Raycast(ray,out hit,20,1<<LayerMask.NameToLayer("Floor"))|| Physics.Raycast(ray1,out hit,20,1<<LayerMask.NameToLayer("Floor"))) {
                            Vector3 touchv3;
                            if(TheSelectedParent.tag=="OnFloor") {
                                touchv3 = hit.point-TheSelectedParent.transform.position+floorHigh;
                            }else {
                                touchv3 = hit.point-TheSelectedParent.transform.position;
                            }
                            BaseTag go = tagEntity;
                            if(null== go) {
                                return;
                            }
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                // The parent is placed exactly on the hit point (plus the lift for
                                // OnFloor), and the gizmo copies its position and rotation. Every
                                // other entity in the group gets the same displacement touchv3, so
                                // the group keeps its layout.
                                if(go.gameObject==TheSelectedParent) {
                                    if(TheSelectedParent.tag=="OnFloor") {
                                        go.gameObject.transform.position = hit.point+floorHigh;
                                    }else {
                                        go.gameObject.transform.position = hit.point;
                                    }
                                    Util.TranController.transform.position = TheSelectedParent.transform.position;
                                    Util.TranController.transform.rotation = TheSelectedParent.transform.rotation;
                                }else {
                                    go.gameObject.transform.position += touchv3;
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                        break;
                    case "OnWindow":
                        // Window items are re-seated by casting along the parent's forward first,
                        // then backward, against the Window layer. The same parent-exact,
                        // others-offset rule applies.
                        Ray ray2 = new Ray(TheSelectedParent.transform.position,TheSelectedParent.transform.forward);
                        Ray ray3 = new Ray(TheSelectedParent.transform.position,-TheSelectedParent.transform.forward);
                        if(Physics.Raycast(ray2,out hit,20,1<<LayerMask.NameToLayer("Window"))|| Physics.Raycast(ray3,out hit,20,1<<LayerMask.NameToLayer("Window"))) {
                            Vector3 touchv3 = hit.point-TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            if(null== go) {
                                return;
                            }
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                if(go.gameObject==TheSelectedParent) {
                                    go.gameObject.transform.position = hit.point;
                                    Util.TranController.transform.position = TheSelectedParent.transform.position;
                                }else {
                                    go.gameObject.transform.position += touchv3;
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                        break;
                    case "OnWindowFloor":
                        // Switch sections share one scope in C#, so these assign the ray and ray1
                        // declared in the OnFloor section. Here the downward ray is tried first.
                        ray = new Ray(TheSelectedParent.transform.position,Vector3.up);
                        ray1 = new Ray(TheSelectedParent.transform.position,-Vector3.up);
                        if(Physics.Raycast(ray1,out hit,20,1<<LayerMask.NameToLayer("WindowFloor"))|| Physics.Raycast(ray,out hit,20,1<<LayerMask.NameToLayer("WindowFloor"))) {
                            Vector3 touchv3 = hit.point-TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            if(null== go) {
                                return;
                            }
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                if(go.gameObject==TheSelectedParent) {
                                    go.gameObject.transform.position = hit.point;
                                    Util.TranController.transform.position = TheSelectedParent.transform.position;
                                }else {
                                    go.gameObject.transform.position += touchv3;
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                        break;
                    case "OnWall":
                        // The origin is offset 0.1 on world z, not along the parent's axis, and
                        // only the -forward direction is cast, looking for a Wall collider within
                        // 20 units.
                        ray2 = new Ray(TheSelectedParent.transform.position+new Vector3(0,0,0.1f),-TheSelectedParent.transform.forward);

                        if(Physics.Raycast(ray2,out hit,20,1<<LayerMask.NameToLayer("Wall"))) {
                            Vector3 touchv3 = hit.point-TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            if(null== go) {
                                return;
                            }
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                if(go.gameObject==TheSelectedParent) {
                                    go.gameObject.transform.position = hit.point;
                                    Util.TranController.transform.position = TheSelectedParent.transform.position;
                                }else {
                                    go.gameObject.transform.position += touchv3;
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // Cleanup that applies only when the press actually grabbed a handle.
            if(isstartdown == IsStartDown.True) {
                isstartdown = IsStartDown.None;
                // Returns every gizmo renderer to white, including the handle tinted green on
                // press.
                MeshRenderer[] mr = Util.TranController.GetComponentsInChildren<MeshRenderer>();
                foreach(MeshRenderer item in mr) {
                    item.GetComponent<MeshRenderer>().material.SetColor("_ColorTint",Color.white);
                }
                // When the trigger's collDict has no entries, the colliders become solid again and
                // the trigger and Rigidbody are removed at once with DestroyImmediate, not at the
                // end of the frame. Otherwise only autoDestroy is set to true, and the colliders
                // stay as triggers for now.
                if(null!=TheSelected) {
                    FloorTrigger fg = TheSelected.GetComponent<FloorTrigger>();
                    if(null!= fg) {
                        if(fg.collDict.Count==0) {
                            // isTrigger is cleared before convex, because a MeshCollider cannot
                            // stay a trigger once it is no longer convex.
                            if(TheSelected.GetComponent<MeshCollider>()) {
                                TheSelected.GetComponent<MeshCollider>().isTrigger = false;
                                TheSelected.GetComponent<MeshCollider>().convex = false;
                            }
                            if(TheSelected.GetComponent<BoxCollider>()) {
                                TheSelected.GetComponent<BoxCollider>().isTrigger = false;
                            }
                            DestroyImmediate(fg);
                            Rigidbody rg = TheSelected.GetComponent<Rigidbody>();
                            DestroyImmediate(rg);
                        }else {
                            fg.autoDestroy = true;
                        }
                    }
                    // Same cleanup as above for wall-mounted selections that were given a
                    // WallTrigger on press.
                    WallTrigger fh = TheSelected.GetComponent<WallTrigger>();
                    if(null!= fh) {
                        if(fh.collDict.Count==0) {
                            if(TheSelected.GetComponent<MeshCollider>()) {
                                TheSelected.GetComponent<MeshCollider>().isTrigger = false;
                                TheSelected.GetComponent<MeshCollider>().convex = false;
                            }
                            if(TheSelected.GetComponent<BoxCollider>()) {
                                TheSelected.GetComponent<BoxCollider>().isTrigger = false;
                            }
                            DestroyImmediate(fh);
                            Rigidbody rg = TheSelected.GetComponent<Rigidbody>();
                            DestroyImmediate(rg);
                        }else {
                            fh.autoDestroy = true;
                        }
                    }
                }
            }else if(isstartdown == IsStartDown.False) {
                // A missed press had nothing to undo; only the flag returns to idle.
                isstartdown = IsStartDown.None;
            }






        }
        if(Input.GetMouseButton(0)) {
            // Drag motion needs a handle press and a complete selection. tagEntity is checked
            // separately because it can be null while TheSelectedParent is set.
            if(isstartdown == IsStartDown.True&&null!=TheSelectedParent&&null!=TheSelected) {
                if(null== tagEntity) {
                    return;
                }
                if(movecontrollerstate == MoveControllerState.Rotation) {
                    // The rotation rate comes from the horizontal pixel delta between this frame
                    // and the last; vertical motion is ignored.
                    preProjectScreenPoint = curProjectScreenPoint;
                    curProjectScreenPoint = (Vector2)Input.mousePosition;
                    Vector2 tch = curProjectScreenPoint-preProjectScreenPoint;
                    // Mathf.Lerp clamps its factor to 0..1, so currentSpeed eases toward the
                    // frame's delta. At 60 fps (dt about 0.0167), a 30-pixel delta from rest gives
                    // currentSpeed 1.0 and angle 0.0167 * 1.0 * 3, about 0.05 degrees for that
                    // frame.
                    currentSpeed = Mathf.Lerp(currentSpeed,tch.x,2f*Time.deltaTime);
                    float angle = Time.deltaTime*currentSpeed*3;
                    BaseTag go = tagEntity;
                    Queue<BaseTag> BTQ = new Queue<BaseTag>();
                    BTQ.Enqueue(go);
                    // Wall and window items spin in their own plane about -forward; the others
                    // spin about -up in the default branch.
                    switch(TheSelectedParent.tag) {
                        case "OnWindow":
                        case "OnWall":
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                if(go.gameObject==TheSelectedParent) {
                                    // The parent turns by lowering its local z Euler angle by
                                    // angle, while each attached entity orbits the parent's pivot
                                    // about -forward by the same angle.
                                    go.gameObject.transform.localEulerAngles = new Vector3(go.gameObject.transform.localEulerAngles.x,go.gameObject.transform.localEulerAngles.y,go.gameObject.transform.localEulerAngles.z-angle);
                                }else {
                                    go.gameObject.transform.RotateAround(TheSelectedParent.transform.position,-TheSelectedParent.transform.forward,angle);
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                            // The gizmo copies the parent's orientation, then is tipped 90 degrees
                            // about its own right axis in world space, and is placed on the
                            // parent's pivot.
                            Util.TranController.transform.eulerAngles = TheSelectedParent.transform.eulerAngles;
                            Util.TranController.transform.Rotate(Util.TranController.transform.right,90,Space.World);
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            break;
                        default:
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                if(go.gameObject==TheSelectedParent) {
                                    // The parent turns in place while every attached entity orbits
                                    // the parent's pivot by the same angle, keeping its offset and
                                    // facing relative to the parent.
                                    go.gameObject.transform.Rotate(-TheSelectedParent.transform.up,angle,Space.Self);
                                }else {
                                    go.gameObject.transform.RotateAround(TheSelectedParent.transform.position,-TheSelectedParent.transform.up,angle);
                                }
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                            // The gizmo copies the parent's final orientation and position for
                            // this frame.
                            Util.TranController.transform.eulerAngles = TheSelectedParent.transform.eulerAngles;
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            break;
                    }
                }else if(movecontrollerstate == MoveControllerState.X) {

                    // On horizontal surfaces the X handle slides the group along the parent's
                    // right axis, driven by how the drag lines up with that axis on screen.
                    if(TheSelectedParent.tag == "OnFloor"||TheSelectedParent.tag == "OnDesk"||TheSelectedParent.tag == "OnWindowFloor"|| TheSelectedParent.tag == "OnCeiling") {

                        // Projects the pivot and a point one unit along the parent's right into
                        // screen space. Their difference is the axis's screen direction, and the
                        // drag is measured against it.
                        Vector3 viewPoint1 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position);
                        Vector3 viewPoint2 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position+TheSelectedParent.transform.right);
                        Vector2 projectNormal = viewPoint2-viewPoint1;
                        preProjectScreenPoint = curProjectScreenPoint;
                        curProjectScreenPoint = (Vector2)Input.mousePosition;
                        Vector2 projectMove = curProjectScreenPoint-preProjectScreenPoint;
                        float projectAngle = Vector2.Angle(projectNormal,projectMove);
                        // Keeps only the drag component along the axis, so a diagonal drag moves
                        // less than a straight one: at 60 degrees, half the pixels count.
                        projectMove *= Mathf.Cos(projectAngle*Mathf.Deg2Rad);
                        // The clamp caps the step at 5 pixels; as a magnitude the value is never
                        // below 0, so only the upper bound takes effect.
                        currentSpeed = Mathf.Clamp(projectMove.magnitude,-5f,5f);
                        if(projectAngle<45) {
                            direction = -1;
                        }else if(projectAngle>135) {
                            direction = 1;
                        }else {
                            direction = 0;
                        }
                        BaseTag go = tagEntity;
                        Queue<BaseTag> BTQ = new Queue<BaseTag>();
                        BTQ.Enqueue(go);
                        while(BTQ.Count!=0) {
                            go = BTQ.Dequeue();
                            // direction -1 times -right gives +right, so dragging toward the
                            // axis's screen direction moves along it. A 4-pixel drag moves every
                            // entity 0.04 units; a 12-pixel drag is capped at 0.05.
                            go.gameObject.transform.Translate(direction*-TheSelectedParent.transform.right*currentSpeed*0.01f,Space.World);
                            foreach(GameObject g in go.attached) {
                                BaseTag item = g.GetComponent<BaseTag>();
                                if(item!=null) {
                                    BTQ.Enqueue(item);
                                }
                            }
                        }
                        // The gizmo follows the parent after the whole group has moved.
                        Util.TranController.transform.position = TheSelectedParent.transform.position;

                    }else if(TheSelectedParent.tag == "OnWall") {
                        // Wall items slide horizontally by following the cursor's hit point on
                        // room surfaces up to 1000 units away.
                        Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                        if(Physics.Raycast(ray,out hit,1000f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window"))) {
                            // The delta is applied only when the same collider was hit on the
                            // previous frame. A first hit or a new collider only re-seeds
                            // OldHitPoint, so crossing from one surface to another causes no jump.
                            if(hit.collider.gameObject==placementObject) {
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                // Keeps only the component along the parent's right. For example,
                                // a world delta of (0.3, 0.2, 0) with right along world x gives
                                // (0.3, 0, 0).
                                offsetToOriginal = Vector3.Project(offsetToOriginal,TheSelectedParent.transform.right);
                                // The parent moves here so the gizmo can follow at once; the loop
                                // below then skips the parent to avoid moving it twice.
                                TheSelectedParent.transform.localPosition += offsetToOriginal;
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    if(go.gameObject!=TheSelectedParent) {
                                        go.gameObject.transform.localPosition += offsetToOriginal;
                                    }
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }

                            }else {
                                OldHitPoint = hit.point;
                            }
                            placementObject = hit.collider.gameObject;
                        }
                    }else if(TheSelectedParent.tag == "OnWindow") {
                        // This branch does not check placementObject, and it shifts only the
                        // parent; attached entities are not moved.
                        Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                        if(Physics.Raycast(ray,out hit,1000f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window"))) {
                            offsetToOriginal = hit.point-OldHitPoint;
                            OldHitPoint = hit.point;
                            offsetToOriginal = Vector3.Project(offsetToOriginal,TheSelectedParent.transform.right);
                            TheSelectedParent.transform.localPosition += offsetToOriginal;
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                        }
                    }
                }else if(movecontrollerstate == MoveControllerState.Z) {
                    // Same screen-projection scheme as the X handle, but along the parent's
                    // forward axis.
                    if(TheSelectedParent.tag == "OnFloor"||TheSelectedParent.tag == "OnDesk"||TheSelectedParent.tag == "OnWindowFloor"|| TheSelectedParent.tag == "OnCeiling") {

                        Vector3 viewPoint1 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position);
                        // Screen direction of the parent's forward: the difference between the
                        // projected pivot and a point one unit ahead.
                        Vector3 viewPoint2 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position+TheSelectedParent.transform.forward);
                        Vector2 projectNormal = viewPoint2-viewPoint1;
                        preProjectScreenPoint = curProjectScreenPoint;
                        curProjectScreenPoint = (Vector2)Input.mousePosition;
                        Vector2 projectMove = curProjectScreenPoint-preProjectScreenPoint;
                        float projectAngle = Vector2.Angle(projectNormal,projectMove);
                        projectMove *= Mathf.Cos(projectAngle*Mathf.Deg2Rad);
                        currentSpeed = Mathf.Clamp(projectMove.magnitude,-5f,5f);
                        if(projectAngle<45) {
                            direction = -1;
                        }else if(projectAngle>135) {
                            direction = 1;
                        }else {
                            direction = 0;
                        }
                        BaseTag go = tagEntity;
                        Queue<BaseTag> BTQ = new Queue<BaseTag>();
                        BTQ.Enqueue(go);
                        while(BTQ.Count!=0) {
                            go = BTQ.Dequeue();
                            // Same sign rule as X: a drag toward the forward axis's screen
                            // direction moves the group forward, up to 0.05 units per frame.
                            go.gameObject.transform.Translate(direction*-TheSelectedParent.transform.forward*currentSpeed*0.01f,Space.World);
                            foreach(GameObject g in go.attached) {
                                BaseTag item = g.GetComponent<BaseTag>();
                                if(item!=null) {
                                    BTQ.Enqueue(item);
                                }
                            }
                        }
                        Util.TranController.transform.position = TheSelectedParent.transform.position;
                    }else if(TheSelectedParent.tag == "OnWall") {
                        // On walls the Z handle slides the group vertically along the parent's up,
                        // using the same same-collider check as X but with a 20-unit ray.
                        Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                        if(Physics.Raycast(ray,out hit,20,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window"))) {
                            if(hit.collider.gameObject==placementObject) {
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                offsetToOriginal = Vector3.Project(offsetToOriginal,TheSelectedParent.transform.up);
                                // The gizmo is placed before the group moves, so it shows the
                                // parent's position from before this frame's offset.
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.localPosition += offsetToOriginal;

                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }else {
                                OldHitPoint = hit.point;
                            }
                            placementObject = hit.collider.gameObject;
                        }
                    }else if(TheSelectedParent.tag == "OnWindow") {
                        // Every entity, the parent included, is shifted along the parent's up.
                        // There is no same-collider check, so a change of surface is applied as a
                        // normal delta.
                        Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                        if(Physics.Raycast(ray,out hit,1000f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window"))) {
                            offsetToOriginal = hit.point-OldHitPoint;
                            OldHitPoint = hit.point;
                            offsetToOriginal = Vector3.Project(offsetToOriginal,TheSelectedParent.transform.up);
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                go.gameObject.transform.localPosition += offsetToOriginal;
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                    }
                }else if(movecontrollerstate == MoveControllerState.Move) {
                    Ray ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
                    // Floor items pan across the floor. Hitting a wall, door or window instead
                    // also turns them to face that surface.
                    if(TheSelectedParent.tag == "OnFloor"||TheSelectedParent.tag == "InFloor") {
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window"))) {
                            // On the floor the move is the hit-point delta with its component
                            // along the parent's up removed. For example, (0.3, 0.1, -0.2) with up
                            // along world y becomes (0.3, 0, -0.2).
                            if(hit.collider.gameObject.layer==LayerMask.NameToLayer("Floor")) {
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.up);
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.localPosition += offsetToOriginal;
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }else {
                                // The same pan, applied when the cursor is over a wall, door or
                                // window, before the entity turns toward it.
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.up);
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.localPosition += offsetToOriginal;
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }

                                // The turn rate is 1 radian per second. At 60 fps that is about
                                // 0.0167 radians, close to 1 degree, per frame.
                                float speed = 1f;
                                speed *= Time.deltaTime;
                                Util.TranController.transform.rotation = TheSelectedParent.transform.rotation;
                                // angle and touchv3 start at zero. The root is dequeued first and
                                // is the parent's own BaseTag, so both are computed before any
                                // attached entity uses them.
                                float angle = 0;
                                Vector3 touchv3 = Vector3.zero;
                                go = tagEntity;
                                BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    if(go.gameObject!=TheSelectedParent) {
                                        // Attached entities orbit the parent by the angle the
                                        // parent turns this frame, and take the same push-off.
                                        go.gameObject.transform.RotateAround(TheSelectedParent.transform.transform.position,TheSelectedParent.transform.up,angle);
                                        go.gameObject.transform.localPosition += touchv3;
                                    }else {
                                        // Turns the parent's forward toward the hit collider's up
                                        // by at most speed radians. A maximum magnitude change of
                                        // 0 keeps the vector's length.
                                        Vector3 viewpoint = Vector3.RotateTowards(TheSelectedParent.transform.forward,hit.collider.gameObject.transform.up,speed,0);
                                        angle = Vector3.Angle(TheSelectedParent.transform.forward,viewpoint);
                                        // The sign comes from the cross product's component along
                                        // world up: negative means a clockwise turn seen from
                                        // above, so angle becomes negative to match the attached
                                        // orbit.
                                        float angle1 = Vector3.Dot(Vector3.up,Vector3.Cross(TheSelectedParent.transform.forward,viewpoint))<0 ? -1 : 1;
                                        angle *= angle1;
                                        // Once the parent faces the surface (angle 0) and the
                                        // surface is new, the parent is pushed along -forward by
                                        // the distance to the hit point minus centerDistance. For
                                        // example, with the point 1.2 units back and
                                        // centerDistance 0.4, it moves 0.8. hitObject records the
                                        // surface so this runs once per surface.
                                        if(angle == 0 && hit.collider.gameObject!=hitObject) {
                                            Vector3 OA = Vector3.Project(hit.point-TheSelectedParent.transform.position,-TheSelectedParent.transform.forward);
                                            touchv3 =-TheSelectedParent.transform.forward*(OA.magnitude-centerDistance);
                                            go.gameObject.transform.localPosition += touchv3;
                                            hitObject = hit.collider.gameObject;
                                        }
                                        // LookRotation with the default world up also removes any
                                        // roll.
                                        TheSelectedParent.transform.rotation = Quaternion.LookRotation(viewpoint);
                                    }
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }
                        }
                    }else if(TheSelectedParent.tag == "OnDesk") {
                        // Desk items can land on other entities, so this ray includes the Entity
                        // layer. The dragged group sits on SelectedEntity and is not hit.
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Entity")|1<<LayerMask.NameToLayer("Window"))) {
                            if(hit.collider.gameObject.layer==LayerMask.NameToLayer("Entity")) {
                                // Relinking runs only when the hovered entity changes, not on
                                // every frame spent over the same entity.
                                if(placementObject!=hit.collider.gameObject) {
                                    // Removes the parent from the attached list of each entity it
                                    // was linked to, so the old owners no longer carry it.
                                    if(tagEntity.attach.Count!=0) {
                                        foreach(GameObject item in tagEntity.attach) {
                                            BaseTag gg = item.GetComponent<BaseTag>();
                                            if(null!= gg) {
                                                gg.attached.Remove(TheSelectedParent);
                                            }
                                        }
                                    }
                                    // The owner is the nearest BaseTag found by FindInParents on
                                    // the hit collider. attach is reset to that one owner, and
                                    // Remove before Add keeps the parent from being listed twice
                                    // in the owner's attached list.
                                    BaseTag gg1 = hit.collider.gameObject.FindInParents<BaseTag>();
                                    if(gg1!=null) {
                                        tagEntity.attach.Clear();
                                        tagEntity.attach.Add(gg1.gameObject);
                                        gg1.attached.Remove(TheSelectedParent);
                                        gg1.attached.Add(TheSelectedParent);
                                    }
                                }
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                // The offset puts the parent exactly on the hit point, and every
                                // other entity shifts by the same amount. For example, a parent at
                                // (1, 0.8, 2) over a hit at (1.2, 0.75, 2) moves by (0.2, -0.05,
                                // 0).
                                Vector3 deskOffset = hit.point-TheSelectedParent.transform.position;
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.position += deskOffset;
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }else {
                                // Moving off an entity onto a floor, wall or window unlinks the
                                // parent from its previous owners, once per change of surface.
                                if(placementObject!=hit.collider.gameObject &&tagEntity.attach.Count!=0) {
                                    foreach(GameObject item in tagEntity.attach) {
                                        BaseTag gg = item.GetComponent<BaseTag>();
                                        if(null!= gg) {
                                            gg.attached.Remove(TheSelectedParent);
                                        }
                                    }
                                    tagEntity.attach.Clear();
                                }
                                // OldHitPoint is kept current even though this branch places the
                                // group by deskOffset.
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                Vector3 deskOffset = hit.point-TheSelectedParent.transform.position;
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.position += deskOffset;
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }
                            // Recorded on every hit so the next frame can tell whether the surface
                            // changed.
                            placementObject = hit.collider.gameObject;
                        }
                    }else if(TheSelectedParent.tag == "OnWall") {
                        // The ray also takes floor and ceiling, so the drag keeps tracking when
                        // the cursor leaves the wall.
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("Floor")|1<<LayerMask.NameToLayer("Wall")|1<<LayerMask.NameToLayer("Door")|1<<LayerMask.NameToLayer("Window")|1<<LayerMask.NameToLayer("Ceiling"))) {
                            if(hit.collider.gameObject.layer==LayerMask.NameToLayer("Wall") ||
                                hit.collider.gameObject.layer==LayerMask.NameToLayer("Door")||
                                hit.collider.gameObject.layer==LayerMask.NameToLayer("Window")) {
                                // On the same wall as last frame, the group pans within the wall
                                // plane (the delta minus its component along the parent's
                                // forward), and the gizmo sits at the hit point.
                                if(hitObject==hit.collider.gameObject) {
                                    offsetToOriginal = hit.point-OldHitPoint;
                                    OldHitPoint = hit.point;
                                    offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.forward);
                                    Util.TranController.transform.position = hit.point;
                                    BaseTag go = tagEntity;
                                    Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                    BTQ.Enqueue(go);
                                    while(BTQ.Count!=0) {
                                        go = BTQ.Dequeue();
                                        go.gameObject.transform.position += offsetToOriginal;
                                        foreach(GameObject g in go.attached) {
                                            BaseTag item = g.GetComponent<BaseTag>();
                                            if(item!=null) {
                                                BTQ.Enqueue(item);
                                            }
                                        }
                                    }
                                }else {
                                    // On a new wall, door or window, only the parent jumps to the
                                    // hit point and turns to face along that collider's up.
                                    // OldHitPoint is re-seeded so the next frame pans from there.
                                    OldHitPoint = hit.point;
                                    TheSelectedParent.transform.position = hit.point;
                                    TheSelectedParent.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
                                }
                                hitObject = hit.collider.gameObject;
                            }else {
                                // Over floor or ceiling, the group still pans in the plane normal
                                // to the parent's forward from the last hit point.
                                offsetToOriginal = hit.point-OldHitPoint;
                                OldHitPoint = hit.point;
                                offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.forward);
                                Util.TranController.transform.position = TheSelectedParent.transform.position;
                                BaseTag go = tagEntity;
                                Queue<BaseTag> BTQ = new Queue<BaseTag>();
                                BTQ.Enqueue(go);
                                while(BTQ.Count!=0) {
                                    go = BTQ.Dequeue();
                                    go.gameObject.transform.localPosition += offsetToOriginal;
                                    foreach(GameObject g in go.attached) {
                                        BaseTag item = g.GetComponent<BaseTag>();
                                        if(item!=null) {
                                            BTQ.Enqueue(item);
                                        }
                                    }
                                }
                            }
                        }
                    }else if(TheSelectedParent.tag == "OnWindow") {
                        // Only Window colliders count, so the item stops moving while the cursor
                        // is off a window.
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("Window"))) {
                            offsetToOriginal = hit.point-OldHitPoint;
                            OldHitPoint = hit.point;
                            offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.forward);
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                go.gameObject.transform.localPosition += offsetToOriginal;
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                    }else if(TheSelectedParent.tag == "OnWindowFloor") {
                        // Pans across WindowFloor colliders only, in the plane normal to the
                        // parent's up.
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("WindowFloor"))) {
                            offsetToOriginal = hit.point-OldHitPoint;
                            OldHitPoint = hit.point;
                            offsetToOriginal = Vector3.ProjectOnPlane(offsetToOriginal,TheSelectedParent.transform.up);
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                go.gameObject.transform.localPosition += offsetToOriginal;
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                        }
                    }else if(TheSelectedParent.tag == "OnCeiling") {
                        // Each entity in the group, not only the parent, is set exactly to the
                        // ceiling hit point.
                        if(Physics.Raycast(ray,out hit,20f,1<<LayerMask.NameToLayer("Ceiling"))) {
                            Util.TranController.transform.position = TheSelectedParent.transform.position;
                            BaseTag go = tagEntity;
                            Queue<BaseTag> BTQ = new Queue<BaseTag>();
                            BTQ.Enqueue(go);
                            while(BTQ.Count!=0) {
                                go = BTQ.Dequeue();
                                go.gameObject.transform.position =hit.point;
                                foreach(GameObject g in go.attached) {
                                    BaseTag item = g.GetComponent<BaseTag>();
                                    if(item!=null) {
                                        BTQ.Enqueue(item);
                                    }
                                }
                            }
                            placementObject = hit.collider.gameObject;
                        }
                    }
                }else if(movecontrollerstate == MoveControllerState.Y) {
                    // The Y handle uses the same screen-projection scheme along the parent's up,
                    // without the 5-pixel clamp used by X and Z.
                    Vector3 viewPoint1 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position);
                    Vector3 viewPoint2 = Util.MainCamera.WorldToScreenPoint(TheSelectedParent.transform.position+TheSelectedParent.transform.up);
                    Vector2 projectNormal = viewPoint2-viewPoint1;
                    preProjectScreenPoint = curProjectScreenPoint;
                    curProjectScreenPoint = (Vector2)Input.mousePosition;
                    Vector2 projectMove = curProjectScreenPoint-preProjectScreenPoint;
                    float projectAngle = Vector2.Angle(projectNormal,projectMove);
                    // Keeps the drag component along the up axis's screen direction, scaled by the
                    // cosine of the angle between them.
                    Vector2 touchv2 = projectMove*Mathf.Cos(projectAngle*Mathf.Deg2Rad);
                    if(projectAngle<45) {
                        direction = -1;
                    }else if(projectAngle>135) {
                        direction = 1;
                    }else {
                        direction = 0;
                    }
                    BaseTag go = tagEntity;
                    Queue<BaseTag> BTQ = new Queue<BaseTag>();
                    BTQ.Enqueue(go);
                    while(BTQ.Count!=0) {
                        go = BTQ.Dequeue();
                        // direction -1 times -up gives +up. A 20-pixel drag straight along the
                        // axis's screen direction raises every entity by 0.2 units.
                        go.gameObject.transform.Translate(direction*-TheSelectedParent.transform.up*touchv2.magnitude*0.01f,Space.World);
                        foreach(GameObject g in go.attached) {
                            BaseTag item = g.GetComponent<BaseTag>();
                            if(item!=null) {
                                BTQ.Enqueue(item);
                            }
                        }
                    }
                    Util.TranController.transform.position = TheSelectedParent.transform.position;
                }
            }
        }else {
            // Runs on every frame without the button held, including the release frame, so the
            // next drag starts from rest.
            currentSpeed = 0f;
            preProjectScreenPoint = Vector2.zero;
            curProjectScreenPoint = Vector2.zero;
            direction = 0;
        }
    }
}
