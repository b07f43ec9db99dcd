/*
 * Guards a moved entity: it records where the entity stood before a drag and moves it back
 * afterwards when the new placement breaks its rules. PrevOpe must run first. It reads the floor
 * region under the object, folding several room tags into one key, and saves the position and
 * rotation; for a wall object it also checks that wall lies behind it. AfterOpe repeats the floor
 * probe. If the region changed, or a wall object now has ceiling or no wall behind a probe point,
 * it restores the object and shifts the objects linked through BaseTag.attached by the same
 * offset. RecoveryYZaxis then snaps the object onto its surface according to its tag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 实体非法检查器
/// </summary>
public class EntityIllegal
{
    /// <summary>
    /// Returns five probe origins. Index 0 is the parent's own position. Indices 1 to 4 are the
    /// corners of a rectangle centred on the sub-object's mesh bound centre, spanned by the
    /// parent's right and up axes scaled by extents_size times percent, then pushed dist along
    /// normal. Both callers pass percent 1, normal forward and dist 1, so the corners sit one unit
    /// in front of the centre and a 2-unit ray back along -forward ends one unit behind it.
    /// extents_size must already have been set by PrevOpe.
    /// </summary>
    UnityEngine.Vector3[] arround_pos2(float percent, UnityEngine.Vector3 normal, float dist = 0.3f) {  
        UnityEngine.Vector3 center = UtilToolFunction.MeshBoundCenter(this.m_subObject, null);
        UnityEngine.Vector3[] vsw = new UnityEngine.Vector3[5];
        vsw[0] = m_parentObject.transform.position; //取自己的位置
        vsw[1] = center + m_parentObject.transform.right * this.extents_size.x * percent + m_parentObject.transform.up * this.extents_size.y * percent + normal * dist;
        vsw[2] = center - m_parentObject.transform.right * this.extents_size.x * percent + m_parentObject.transform.up * this.extents_size.y * percent + normal * dist;
        vsw[3] = center - m_parentObject.transform.right * this.extents_size.x * percent - m_parentObject.transform.up * this.extents_size.y * percent + normal * dist;
        vsw[4] = center + m_parentObject.transform.right * this.extents_size.x * percent - m_parentObject.transform.up * this.extents_size.y * percent + normal * dist;
        return vsw;
    }

    UnityEngine.GameObject m_parentObject = null;
    /// <summary>
    /// Set in the constructor from the parent's first Collider, which belongs to the parent itself;
    /// it stays null when the parent has no Collider, and PrevOpe then skips the wall check.
    /// </summary>
    UnityEngine.GameObject m_subObject = null;

    /// <summary>
    /// Region key read under the object by PrevOpe; AfterOpe compares against it, and an empty
    /// value makes AfterOpe return at once.
    /// </summary>
    string startTag;
    /// <summary>
    /// Pose captured by PrevOpe; AfterOpe restores it when a move is rejected.
    /// </summary>
    UnityEngine.Vector3 pos;
    UnityEngine.Vector3 rot;

    UnityEngine.GameObject startRayFloorObject = null;

    /// <summary>
    /// Filled by PrevOpe from UtilToolFunction.MeshBoundExtentsSize, only for OnWall objects with a
    /// sub-object.
    /// </summary>
    UnityEngine.Vector3 extents_size;

    /// <summary>
    /// Queue state for the attached-object walk in AfterOpe; both fields are reset at the start of
    /// each rollback.
    /// </summary>
    BaseTag p = null;
    Queue<BaseTag> q = null;

    /// <summary>
    /// When set, RecoveryPosAndRot gives its CheckColliderGameObject the same pose as the parent.
    /// </summary>
    EntityBounds bounds = null;

    /**
     * Eentity's tag
     * OnWall
     * OnDesk
     * OnCeiling
     * InFloor
     * OnFloor
     */

    public EntityIllegal(UnityEngine.GameObject parent, EntityBounds repBounds)
    {
        m_parentObject = parent;
        bounds = repBounds;

        // GetComponents looks only at the parent object, not its children.
        UnityEngine.Collider[] cds = parent.GetComponents<UnityEngine.Collider>();
        if (cds != null && cds.Length > 0)
            m_subObject = cds[0].gameObject;
    }

    public void PrevOpe()
    {
        UnityEngine.Vector3 ray = UnityEngine.Vector3.zero;
        if (null != m_parentObject)
        {
            // Wall objects probe from 0.2 in front of them and other objects from 0.2 above them;
            // the probe always points straight down.
            if (m_parentObject.tag == "OnWall")
            {
                ray = m_parentObject.transform.position + m_parentObject.transform.forward * 0.2f;
            }
            else
            {
                ray = m_parentObject.transform.position + new UnityEngine.Vector3(0, 0.2f, 0);
            }

            UnityEngine.Ray leftray = new UnityEngine.Ray(ray, UnityEngine.Vector3.down);
            UnityEngine.RaycastHit lefthit;
            // The Floor layer is tried first, up to 5 units. The Default layer is tried only when
            // no Floor is hit. If neither ray hits, startTag keeps the value it already had.
            if (UnityEngine.Physics.Raycast(leftray, out lefthit, 5, 1 << UnityEngine.LayerMask.NameToLayer("Floor")))
            {
                switch (lefthit.collider.gameObject.tag)
                {
                    // These four tags share one key, so moving between them does not count as a
                    // region change.
                    case "客厅":
                    case "餐厅":
                    case "InFloor":
                    case "入户花园":
                        startTag = "客厅";
                        break;
                    default:
                        startTag = lefthit.collider.gameObject.tag;
                        break;
                }
            }
            else {
                if (UnityEngine.Physics.Raycast(leftray, out lefthit, 5, 1 << UnityEngine.LayerMask.NameToLayer("Default")))
                {
                    startRayFloorObject = lefthit.collider.gameObject;
                    switch (startRayFloorObject.tag)
                    {
                        case "客厅":
                        case "餐厅":
                        case "InFloor":
                        case "入户花园":
                            startTag = "客厅";
                            break;
                        default:
                            startTag = startRayFloorObject.tag;
                            break;
                    }
                }
            }

            // Snapshot that AfterOpe rolls back to.
            this.pos = m_parentObject.transform.position;
            this.rot = m_parentObject.transform.eulerAngles;

            // For a wall object, each of the five points from arround_pos2 must find a wall,
            // window, door, curtain or door controller within 2 units behind it. A single miss
            // clears startTag, which turns AfterOpe off for this drag.
            if (null != m_subObject && m_parentObject.tag == "OnWall")
            {
                extents_size = UtilToolFunction.MeshBoundExtentsSize(m_subObject, m_parentObject);
                UnityEngine.Vector3[] points = arround_pos2(1,m_parentObject.transform.forward, 1);
                if (null != points)
                {
                    for (int i = 0; i < points.Length; i++)
                    {
                        leftray = new UnityEngine.Ray(points[i], -m_parentObject.transform.forward);
                        if (!UnityEngine.Physics.Raycast(leftray, out lefthit, 2, 
                            1 << UnityEngine.LayerMask.NameToLayer("Wall") |
                            1 << UnityEngine.LayerMask.NameToLayer("Window") | 
                            1 << UnityEngine.LayerMask.NameToLayer("Door") | 
                            1 << UnityEngine.LayerMask.NameToLayer("Curtain")|
                            1 << UnityEngine.LayerMask.NameToLayer("DoorController")))
                        {
                            this.startTag = string.Empty;
                            break;
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Validates the pose after a drag against the snapshot from PrevOpe, rolls back on failure,
    /// and always finishes with RecoveryYZaxis.
    /// </summary>
    public void AfterOpe()
    {
        if (string.IsNullOrEmpty(startTag))
            return;

        if (null != m_parentObject)
        {
            bool youRoleIsOutSide = false;

            UnityEngine.RaycastHit lefthit;
            string startTag2 = string.Empty;

            UnityEngine.Vector3 ray = UnityEngine.Vector3.zero;

            if (m_parentObject.tag == "OnWall")
            {
                ray = m_parentObject.transform.position + m_parentObject.transform.forward * 0.2f;
            }
            else
            {
                ray = m_parentObject.transform.position + new UnityEngine.Vector3(0, 0.2f, 0);
            }
            if (ray == UnityEngine.Vector3.zero)
                return;

            UnityEngine.Ray leftray = new UnityEngine.Ray(ray, UnityEngine.Vector3.down);

            // The Floor probe reaches 8 units here, against 5 in PrevOpe. When nothing is hit,
            // startTag2 stays empty, which differs from any non-empty startTag and so forces a
            // rollback.
            if (UnityEngine.Physics.Raycast(leftray, out lefthit, 8, 1 << UnityEngine.LayerMask.NameToLayer("Floor")))
            {
                switch (lefthit.collider.gameObject.tag)
                {
                    case "客厅":
                    case "餐厅":
                    case "InFloor":
                    case "入户花园":
                        startTag2 = "客厅";
                        break;
                    default:
                        startTag2 = lefthit.collider.gameObject.tag;
                        break;
                }
            }
            else if (UnityEngine.Physics.Raycast(leftray, out lefthit, 5, 1 << UnityEngine.LayerMask.NameToLayer("Default")))
            {
                switch (lefthit.collider.gameObject.tag)
                {
                    case "客厅":
                    case "餐厅":
                    case "InFloor":
                    case "入户花园":
                        startTag2 = "客厅";
                        break;
                    default:
                        startTag2 = lefthit.collider.gameObject.tag;
                        break;
                }
            }

            if (startTag2 != startTag)
            {
                // Offset from the current pose back to the snapshot. For example, saved (1,0,2)
                // and current (3,0,2) give grot (-2,0,0). It must be taken before
                // RecoveryPosAndRot, because afterwards it would be zero.
                UnityEngine.Vector3 grot = pos - m_parentObject.transform.position;
                UnityEngine.Vector3 drot = rot - m_parentObject.transform.eulerAngles;

                RecoveryPosAndRot(this.pos, this.rot);

                BaseTag btb = m_parentObject.GetComponent<BaseTag>();
                if (null != btb)
                {
                    // Breadth-first walk over BaseTag.attached, starting at the parent. The parent
                    // is already restored, so only the other objects get grot added to
                    // localPosition and drot added to eulerAngles.
                    p = btb;
                    q = new Queue<BaseTag>();
                    q.Enqueue(p);

                    int rangeCtrl = 0;
                    while (q.Count != 0)
                    {
                        // At most 25 dequeues are made; this also ends the walk if the attached
                        // links form a cycle.
                        rangeCtrl++;
                        if (rangeCtrl > 25)
                        {
                            break;
                        }

                        p = q.Dequeue();
                        if (p != btb)
                        {
                            p.gameObject.transform.localPosition += grot;
                            p.gameObject.transform.eulerAngles += drot;
                        }

                        for(int i = 0; i < p.attached.Count;i++)
                        {
                            var go = p.attached[i];
                            // Destroyed entries in attached are logged and skipped.
                            if (null == go)
                            {
                                UnityEngine.Debug.LogError("drag GameObject have destroy!!!");
                                continue;
                            }
                            BaseTag bt = go.GetComponent<BaseTag>();
                            if (bt != null)
                            {
                                q.Enqueue(bt);
                            }
                        }
                    }
                }
            }
            else if (m_parentObject.tag == "OnWall")
            {
                    // Same region and a wall object: the five probes are cast back again. Either a
                    // ceiling within 2 units or a point with no wall-type hit marks the object as
                    // outside.
                    UnityEngine.Vector3[] points = arround_pos2(1,this.m_parentObject.transform.forward, 1);
                    if (null != points)
                    {
                        for (int i = 0; i < points.Length; i++)
                        {
                            leftray = new UnityEngine.Ray(points[i], -m_parentObject.transform.forward);

                            if (UnityEngine.Physics.Raycast(leftray, out lefthit, 2,
                                1 << UnityEngine.LayerMask.NameToLayer("Ceiling")))
                            {
                                youRoleIsOutSide = true;
                                break;
                            }

                            
                            if (!UnityEngine.Physics.Raycast(leftray, out lefthit, 2,
                            1 << UnityEngine.LayerMask.NameToLayer("Wall") |
                            1 << UnityEngine.LayerMask.NameToLayer("Window") | 
                            1 << UnityEngine.LayerMask.NameToLayer("Door") | 
                            1 << UnityEngine.LayerMask.NameToLayer("Curtain")|
                            1 << UnityEngine.LayerMask.NameToLayer("DoorController")))
                            {
                                youRoleIsOutSide = true;
                                break;
                            }
                           
                        }
                    }

                    if (youRoleIsOutSide)
                    {
                        // Same rollback as for a region change, with the offset again taken before
                        // the restore.
                        UnityEngine.Vector3 grot = pos - m_parentObject.transform.position;
                        UnityEngine.Vector3 drot = rot - m_parentObject.transform.eulerAngles;
                        RecoveryPosAndRot(this.pos, this.rot);

                        BaseTag btb = m_parentObject.GetComponent<BaseTag>();
                        if (null != btb)
                        {
                            p = btb;
                            q = new Queue<BaseTag>();
                            q.Enqueue(p);

                            int rangeCtrl = 0;
                            while (q.Count != 0)
                            {
                                rangeCtrl++;
                                if (rangeCtrl > 25)
                                {
                                    break;
                                }

                                p = q.Dequeue();
                                if (p != btb)
                                {
                                    p.gameObject.transform.localPosition += grot;
                                    p.gameObject.transform.eulerAngles += drot;
                                }

                                for (int i = 0; i < p.attached.Count; i++)
                                {
                                    var go = p.attached[i];
                                    if (null == go)
                                    {
                                        UnityEngine.Debug.LogError("drag GameObject have destroy!!!");
                                        continue;
                                    }
                                    BaseTag bt = go.GetComponent<BaseTag>();
                                    if (bt != null)
                                    {
                                        q.Enqueue(bt);
                                    }
                                }
                            }
                        }
                    }
            }
            // This also runs after a rollback, so even a restored object is snapped onto its
            // surface.
            RecoveryYZaxis();
        }
    }

    /// <summary>
    /// Snaps the parent onto the surface its tag names, adding a per-surface offset from UtilParam.
    /// </summary>
    void RecoveryYZaxis()
    {
        if (null != m_parentObject)
        {
            UnityEngine.Vector3 ray = UnityEngine.Vector3.zero;

            UnityEngine.RaycastHit lefthit;
            if (m_parentObject.tag == "OnWall" || m_parentObject.tag == "OnWindow")
            {
                ray = m_parentObject.transform.position + m_parentObject.transform.forward * 0.2f;
                // Casts from 0.5 in front back along -forward for 2 units, so a wall up to 1.5
                // behind the position is found. The object is then placed onWallWidth out from the
                // hit along forward.
                UnityEngine.Ray leftray = new UnityEngine.Ray(m_parentObject.transform.position + m_parentObject.transform.forward * 0.5f, -m_parentObject.transform.forward);
                if (UnityEngine.Physics.Raycast(leftray, out lefthit, 2, 1 << UnityEngine.LayerMask.NameToLayer("Wall")))
                {
                    m_parentObject.transform.position = lefthit.point + m_parentObject.transform.forward * TSingleton<UtilParam>.Me.onWallWidth;
                }
            }
            else if (m_parentObject.tag == "OnCeiling")
            {
                ray = m_parentObject.transform.position + new UnityEngine.Vector3(0, 0.2f, 0);
                // Starts 1 unit below and looks up 4 units, so the ceiling must be within 3 units
                // above the object.
                UnityEngine.Ray leftray = new UnityEngine.Ray(m_parentObject.transform.position + UnityEngine.Vector3.down, UnityEngine.Vector3.up);
                if (UnityEngine.Physics.Raycast(leftray, out lefthit, 4, 1 << UnityEngine.LayerMask.NameToLayer("Ceiling")))
                {
                    m_parentObject.transform.position = lefthit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                }
            }
            else if (m_parentObject.tag == "OnDesk") {

                // Maps each OnDesk item in the stack to the position it will get before onDeskHigh
                // is added; the parent starts with its current position.
                Dictionary<UnityEngine.GameObject, UnityEngine.Vector3> worryGoPos = new Dictionary<UnityEngine.GameObject, UnityEngine.Vector3>();
                worryGoPos.Add(m_parentObject, m_parentObject.transform.position);
                // The Entity-only raycast below can hit only objects still on the Entity layer.
                // The parent and each desk item found are passed to setGameObject_layer with
                // SelectedEntity, and the others are passed back with Entity after placement.
                CoreUtility.setGameObject_layer(m_parentObject.transform, UnityEngine.LayerMask.NameToLayer("SelectedEntity"));

                UnityEngine.Ray leftray = new UnityEngine.Ray(m_parentObject.transform.position + new UnityEngine.Vector3(0,0.15f,0), UnityEngine.Vector3.down);
                bool floor = false;
                // The tenth hit breaks the loop, so at most nine hits are used.
                int protect_queue_nums = 10;
                UnityEngine.GameObject preObject = m_parentObject;
                UnityEngine.GameObject floor_deskObj = null;
                // A 0.3-unit ray starting 0.15 above the current item, so only a supporter within
                // 0.15 below it counts.
                while (UnityEngine.Physics.Raycast(leftray, out lefthit, 0.3f, 1 << UnityEngine.LayerMask.NameToLayer("Entity")))
                {
                    protect_queue_nums--;
                    if (protect_queue_nums <= 0)
                        break;

                    // The item above is placed on this hit point.
                    worryGoPos[preObject] = lefthit.point;

                    // An OnDesk supporter continues the stack, and any other tagged supporter ends
                    // it and becomes the attach target. A hit with no BaseTag leaves the ray
                    // unchanged, so the same hit repeats until the counter runs out.
                    BaseTag btb = lefthit.collider.gameObject.GetComponentInParent<BaseTag>();
                    if (null != btb)
                    {
                        if (btb.gameObject.tag == "OnDesk") {
                            preObject = btb.gameObject;
                            worryGoPos.Add(btb.gameObject, btb.gameObject.transform.position);
                            CoreUtility.setGameObject_layer(btb.gameObject.transform, UnityEngine.LayerMask.NameToLayer("SelectedEntity"));
                            leftray.origin = btb.gameObject.transform.position + new UnityEngine.Vector3(0, 0.15f, 0);
                            leftray.direction = UnityEngine.Vector3.down;
                        }else
                        {
                            floor_deskObj = btb.gameObject;
                            floor = true;
                            break;
                        }
                    }
                }

                // Example: a cup (the parent) on a tray tagged OnDesk, on a table with another
                // tag. This stores cup to the hit on the tray and tray to the hit on the table;
                // both are attached to the table and raised by onDeskHigh. An item whose ray found
                // nothing keeps its own position but is still raised.
                foreach (var v in worryGoPos) {

                    if (floor && null != floor_deskObj) {
                        UtilToolFunction.AttachGameObject(v.Key, floor_deskObj);
                    }
                    v.Key.transform.position = v.Value + TSingleton<UtilParam>.Me.onDeskHigh;

                    // Every other item returns to the Entity layer, while the parent keeps
                    // SelectedEntity.
                    if (m_parentObject != v.Key) {
                        CoreUtility.setGameObject_layer(v.Key.transform, UnityEngine.LayerMask.NameToLayer("Entity"));
                    }
                }
            } else
            {
                // Looks down first, then up, 5 units each on Floor; when the down ray misses, the
                // up ray's hit is used.
                UnityEngine.Ray leftray = new UnityEngine.Ray(m_parentObject.transform.position + m_parentObject.transform.up *0.1f, UnityEngine.Vector3.down);
                UnityEngine.Ray leftray2 = new UnityEngine.Ray(m_parentObject.transform.position + m_parentObject.transform.up * 0.1f, UnityEngine.Vector3.up);
                if (UnityEngine.Physics.Raycast(leftray, out lefthit, 5, 1 << UnityEngine.LayerMask.NameToLayer("Floor")) ||
                    UnityEngine.Physics.Raycast(leftray2, out lefthit, 5, 1 << UnityEngine.LayerMask.NameToLayer("Floor")))
                {
                    // InFloor objects use inFloorHigh and all others use onFloorHigh.
                    if (m_parentObject.tag == "InFloor")
                    {
                        m_parentObject.transform.position = lefthit.point + TSingleton<UtilParam>.Me.inFloorHigh;
                    }
                    else
                    {
                        m_parentObject.transform.position = lefthit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts the parent back to the given pose and, when bounds has a check collider object, gives
    /// it the same pose so the two stay aligned.
    /// </summary>
    void RecoveryPosAndRot(UnityEngine.Vector3 pos, UnityEngine.Vector3 rot)
    {
        m_parentObject.transform.position = pos;
        m_parentObject.transform.eulerAngles = rot;

        if (null != this.bounds)
        {
            if(null != this.bounds.CheckColliderGameObject)
            {
                this.bounds.CheckColliderGameObject.transform.position = pos;
                this.bounds.CheckColliderGameObject.transform.eulerAngles = rot;
            }
        }
    }
}
