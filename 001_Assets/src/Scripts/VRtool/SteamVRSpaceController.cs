/*
 * Turns the ray pointer's current contact target into showing and manipulating an EntityBounds
 * around the hit entity. TriggerRaycastPointerInGameObject reads PointerContactTarget, which the
 * raycast controller sets in its Update, and compares it with the previous call's target. A VrUI
 * target goes to its SteamVRUiEvent. A new target closes the old extent and, for Entity layers,
 * opens bounds on its BaseTag ancestor, while the same target keeps the bounds ray running. The
 * static two-slot m_ShowStates array is shared by every instance. Plane movement, touchpad
 * rotation and take-up/put-down then act on whichever bounds was created last.
 */
using UnityEngine;

public class SteamVRSpaceController
{
    private SteamVRRayCastController raycastController;
    /// <summary>
    /// The current and previous targets are compared on each call to detect a change of target.
    /// </summary>
    private Transform m_CurrentContackTarget;
    private Transform m_PrevContackTarget;
    /// <summary>
    /// The BaseTag ancestor of the current entity target; set to null when a non-entity is hit,
    /// which makes the later close a no-op.
    /// </summary>
    private Transform m_CurrentContackTargetParentIfEntity;
    /// <summary>
    /// -1 after a target change with no target, 0 for an entity, 1 for anything else;
    /// SteamVRPlaneMove acts only on 0.
    /// </summary>
    private int m_active_type;

    private bool notActiveStillMove;

    /// <summary>
    /// The most recently created bounds; closing or destroying does not clear this reference, so
    /// later calls still reach it.
    /// </summary>
    EntityBounds bounds;

    /// <summary>
    /// -1 means not yet resolved, so a -1 from the raycast controller is asked again on the next
    /// call.
    /// </summary>
    private int m_DeviceID =-1;

    public SteamVRSpaceController(SteamVRRayCastController raycast)
    {
        raycastController = raycast;
    }

    /// <summary>
    /// Handles the private trackedobj.
    /// </summary>
    /// <returns>The index.</returns>
    public int DeviceID()
    {
        if (m_DeviceID == -1 && raycastController != null)
        {
            m_DeviceID =raycastController.DeviceID();
        }

        return m_DeviceID;
    }

    /// <summary>
    /// Static, so all instances share two slots. When both are full, a new target is not recorded,
    /// but its bounds are still created.
    /// </summary>
    private static Transform[] m_ShowStates = new Transform[2];
    public void TriggerRaycastPointerInGameObject()
    {
        m_CurrentContackTarget = raycastController.PointerContactTarget;

        // UI is tested before change detection, so a UI target is handled on every call, and the
        // previous target is still updated at the end.
        if (null != m_CurrentContackTarget && m_CurrentContackTarget.gameObject.layer == LayerMask.NameToLayer("VrUI"))
        {
            PointerInVRUIButton();
        }
        else if (m_CurrentContackTarget != m_PrevContackTarget)
        {
           
            // Closes using the parent and target from the previous hit; this runs before the
            // parent field is replaced.
            TriggerRaycastPointerOutGameObject();
            m_active_type = -1;

            if (null != m_CurrentContackTarget)
            {
                if (m_CurrentContackTarget.gameObject.layer == LayerMask.NameToLayer("Entity")
                    || (m_CurrentContackTarget.gameObject.layer == LayerMask.NameToLayer("SelectedEntity")))
                {
                    PointerInEntity();
                    m_active_type = 0;
                }
                else
                {
                    // Clearing the parent means StreamVRShowExtent and the next close both return
                    // early for this target.
                    m_active_type = 1;
                    m_CurrentContackTargetParentIfEntity = null;
                    PointerInTexture();
                }
            }
        }
        else
        {
            // Same target as last call: it is shown again if no slot holds it any more, and the
            // bounds ray is restarted each call.
            bool isShow = false;
            for(int i =0;i <m_ShowStates.Length;i++)
            {
                if (m_CurrentContackTarget == m_ShowStates[i])
                {
                    isShow = true;
                    break;
                }
            }

            if (!isShow)
            {
                // With a null parent, from a non-entity target, this returns at once.
                StreamVRShowExtent(m_CurrentContackTargetParentIfEntity,m_CurrentContackTarget);
            }

            if (bounds != null)
            {
                bounds.StartBoundsRay();
            }
            
        }

        m_PrevContackTarget = m_CurrentContackTarget;
    }

    public void TriggerRaycastPointerOutGameObject()
    {
       
        // Uses the previous target, which still holds the outgoing object when called from the
        // change branch.
        StreamVRCloseExtent(m_CurrentContackTargetParentIfEntity, m_PrevContackTarget);
    }

    public void PointerInVRUIButton()
    {
        
        if (null != m_CurrentContackTarget)
        {
            SteamVRUiEvent uiEvent = m_CurrentContackTarget.GetComponent<SteamVRUiEvent>();
            if (null != uiEvent)
            {
                uiEvent.SwitchSpaceBtn(m_CurrentContackTarget.gameObject);
            }
        }
    }

    public void PointerInEntity()
    {
        // If no BaseTag is found, nothing is shown and the parent field keeps its earlier value.
        BaseTag parentObj = CoreUtility.FindInParents<BaseTag>(m_CurrentContackTarget.gameObject);

        if (null != parentObj)
        {
            // A new parent always creates new bounds; the same parent does so only when this
            // target holds no slot.
            if (m_CurrentContackTargetParentIfEntity != parentObj.transform)
            {
                m_CurrentContackTargetParentIfEntity = parentObj.transform;
                StreamVRShowExtent(m_CurrentContackTargetParentIfEntity, m_CurrentContackTarget);
            }
            else
            {
                bool isShow = false;
                for (int i = 0; i < m_ShowStates.Length; i++)
                {
                    if (m_CurrentContackTarget == m_ShowStates[i])
                    {
                        isShow = true;
                        break;
                    }
                }

                if (!isShow)
                {
                    StreamVRShowExtent(m_CurrentContackTargetParentIfEntity, m_CurrentContackTarget);
                }
            }
        }
    }

    public void PointerInTexture()
    {
       
    }
    #region ShowExtent

    /// <summary>
    /// Streams the VR show extent.
    /// </summary>
    /// <param name="parentObject">Parent object.</param>
    /// <param name="subObject">Sub object.</param>
    public void StreamVRShowExtent(Transform parentObject,Transform subObject)
    {
        // Both transforms are required; either one null leaves the slots and the bounds unchanged.
        if (null == parentObject || null == subObject)
            return;
        if (null != subObject)
        {
            for(int i =0;i <m_ShowStates.Length;i++)
            {
                if (null == m_ShowStates[i])
                {
                    m_ShowStates[i] = subObject;
                    break;
                }
            }
        }
        // A new EntityBounds is built on each call, replacing the reference.
        bounds =new EntityBounds(parentObject, subObject);
    }

    /// <summary>
    /// Streams the VR close extent.
    /// </summary>
    /// <param name="parentObject">Parent object.</param>
    /// <param name="subObject">Sub object.</param>
    public void StreamVRCloseExtent(Transform parentObject,Transform subObject)
    {
        if (null == subObject || null == parentObject)
            return;
        // Clears every slot holding the target, then closes the current bounds whether or not they
        // belong to it.
        for (int i = 0; i < m_ShowStates.Length; i++)
        {
            if (subObject == m_ShowStates[i])
            {
                m_ShowStates[i] = null;
            }
        }
   
        if(bounds!=null)
            bounds.CloseExtentSize();
    }

    #endregion

    #region plane

    /// <summary>
    /// Moves the bounds to the point the ray hits.
    /// </summary>
    public void SteamVRPlaneMove()
    {
        // Only for entity targets; turning on hit-touch makes the beam show the touch colour while
        // moving.
        if (m_active_type == 0)
        {
            if (!raycastController.RaycastForHitTouch)
            {
                raycastController.RaycastForHitTouch = true;
            }

            if (bounds != null && bounds.IsSelectTwoGreapThemMove)
            {
                bool rayHit;
                RaycastHit hit;
                // IsOnDesk selects the mask that includes unselected entities as surfaces; the hit
                // point and normal position the bounds.
                raycastController.RaycastBounds(bounds.IsOnDesk, out hit, out rayHit);
                if (rayHit && null != hit.transform)
                {
                    bounds.BoundsRayPlanePosByRayGameObject(hit.transform.gameObject, hit.point, hit.normal);
                }
             
            }
        }

       

    }

    /// <summary>
    /// Stops moving the bounds by ray.
    /// </summary>
    public void SteamVRPlaneStopMove()
    {
        if (raycastController.RaycastForHitTouch)
        {
            raycastController.RaycastForHitTouch = false;
        }
        if (bounds != null)
            bounds.StopBoundsRay();
    }

    //touchpad rotation
    private Vector2 preProjectScreenPoint;
    private Vector2 curProjectScreenPoint;
    private float angleOnce;

    private static bool convertRotate = false;

    /// <summary>
    /// Records the start axis for the touchpad rotation and sets a 15-degree step.
    /// </summary>
    public void SteamVRPlaneStartRotation(Vector2 axis)
    {
        preProjectScreenPoint =axis;

        curProjectScreenPoint = axis;
        angleOnce = 15f;
    }

    /// <summary>
    /// Device touchpad rotation move. 
    /// Computer the press point of the ray plane and calculate the angle simulated rotation.
    /// Convert angle to effective rotation angle.
    /// </summary>
    /// <param name="axis">Axis.</param>
    public void SteamVRPlaneRotation(Vector2 axis)
    {
        curProjectScreenPoint = axis;
        Vector2 from = preProjectScreenPoint - Vector2.zero;
        Vector2 to = curProjectScreenPoint - Vector2.zero;
        // Touchpad axes become Vector3 with z 0, so the cross product's z gives the turn
        // direction: from (1,0) to (0,1) it is +1, and the angle is +90.
        int plusMinus = Vector3.Dot(new Vector3(0, 0, 1), Vector3.Cross(from, to)) < 0 ? -1 : 1;
        float origin_angle = Vector3.Angle(from, to) * plusMinus;

        if (convertRotate)
            plusMinus = -plusMinus;

        // With a nonzero step, the angle from above is added to itself, so a 10-degree swipe sums
        // to 20 and snaps to 15, while a 5-degree swipe sums to 10 and returns with the baseline
        // unchanged.
        if (angleOnce == 0f)
        {
            origin_angle = Vector2.Angle(from, to) * plusMinus;
        }
        else
        {
            origin_angle += Vector2.Angle(from, to) * plusMinus;
            if (Mathf.Abs(origin_angle) < angleOnce)
            {
                return;
            }
            // Snaps to plus or minus one step, so each call rotates by exactly 15 degrees.
            origin_angle = origin_angle < 0f ? -angleOnce : angleOnce;
        }

        // Requires bounds to exist.
        bounds.BoundsRayRotationByTouchPad(origin_angle);
       
        // The baseline moves only after a rotation, so small swipes keep adding up from the old
        // point.
        preProjectScreenPoint = curProjectScreenPoint;
    }

    #endregion

    /// <summary>
    /// set cur select device ray out has entity ,if raycast is extended, it is equal to touchpad down event, 
    /// With the start selects the object operation(contral cube rotation)
    /// </summary>
    /// <returns><c>true</c>, if ray select entity was ised, <c>false</c> otherwise.</returns>
    public bool IsRaySelectEntity()
    {
        bool isSelect = false;
        // True only when the target's BaseTag ancestor is the parent of the current bounds.
        if (bounds != null && null!= raycastController.PointerContactTarget)
        {
            if (raycastController.PointerContactTarget.gameObject.layer == LayerMask.NameToLayer("Entity") 
                || LayerMask.NameToLayer("SelectedEntity") == raycastController.PointerContactTarget.gameObject.layer)
            {
                BaseTag parentObj = CoreUtility.FindInParents<BaseTag>(raycastController.PointerContactTarget.gameObject);

                if (null != parentObj)
                {
                    if (parentObj.transform == bounds.ParentObject)
                    {
                        isSelect = true;
                    }
                }
            }
        }
        return isSelect;
    }

    /// <summary>
    /// If eixt the device space state, hide bounds
    /// </summary>
    public void ExitSpaceRay()
    {
        if(bounds!=null)
            bounds.DestroyBounds();
    }

    public void Update()
    {
        // replace bounds state. box move with the device move and rotation
        if (is_take_up)
        {
            if (bounds != null)
            {
             
                if (null != raycastController.SteamVR_TrackedGameObject 
                    && null != bounds.ParentObject)
                {
                    bounds.ParentObject.transform.position = raycastController.SteamVR_TrackedGameObject.transform.position;
                    bounds.ParentObject.transform.rotation = raycastController.SteamVR_TrackedGameObject.transform.rotation;
                }
            }
        }
    }

    /// <summary>
    /// Set by TakeUpEntityInRay and cleared by PutDownEntityInRay; read only in Update.
    /// </summary>
    bool is_take_up;
    public void TakeUpEntityInRay()
    {
        is_take_up = true;
    }

    public void PutDownEntityInRay()
    {
        is_take_up = false;
    }
}
