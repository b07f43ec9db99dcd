/*
 * Moves the parent object of this component every frame so that it follows the point where the
 * player's camera gaze hits the room, and turns it to face out from the surface that was hit.
 * Awake finds the camera and builds the layer mask, and Start finds the tagged parent and its
 * size. Update then aims the shared ray along the camera and picks a rule for position and
 * rotation from the parent's tag and the layer that was hit. ObjectForward works out which way a
 * hit wall or object faces and caches that answer for the last object it was asked about.
 */
using System.Collections.Generic;
using UnityEngine;

public class VrMoveEntity : MonoBehaviour
{
    //用户组件
    private Transform cameraTransform;
    //父对象
    private GameObject parentObject;
    //射线定义
    private Ray ray;
    /// <summary>
    /// Shared scratch state. Every raycast in this class writes into hit, and ObjectForward also
    /// moves the shared ray, so both only hold the result of the most recent cast.
    /// </summary>
    private RaycastHit hit;
    //碰撞体积
    private Vector3 mesh_size;
    //碰撞的对象
    GameObject hitObject;
    //实体物体朝向mask层，用来射线碰撞检测用户选取的实体落在那个朝向
    private int lastEntityMastLayer;
    //射线碰到的Combined Mesh
    private GameObject needRayObject;
    //射线方向
    private Vector3 rayObjectForward;
    /// <summary>
    /// cameraTransform is set only when both lookups succeed, first the head object under the main
    /// root and then the "Main Camera" below it.
    /// </summary>
    void Awake()
    {
        GameObject headObject = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead");
        if (null != headObject)
        {
            Camera perspectiveCamera = CoreUtility.findGameObjectComponent<Camera>(headObject, "Main Camera");
            if (null != perspectiveCamera)
            {
                cameraTransform = perspectiveCamera.transform;
            }
        }

        // One bit is set for each named layer. Floor, Window and Wall give 1<<f | 1<<w | 1<<wa,
        // and so on. If a name is missing from the project, NameToLayer returns -1, and in C# 1 <<
        // -1 shifts by 31 and sets bit 31.
        lastEntityMastLayer = (1 << LayerMask.NameToLayer("Floor")) | (1 << LayerMask.NameToLayer("Window")) | (1 << LayerMask.NameToLayer("Wall")) |
            (1 << LayerMask.NameToLayer("DoorController")) | (1 << LayerMask.NameToLayer("Door")) | (1 << LayerMask.NameToLayer("WindowFloor")) | (1 << LayerMask.NameToLayer("Ceiling")) | (1 << LayerMask.NameToLayer("Curtain")) | (1 << LayerMask.NameToLayer("DoorController")) | (1 << LayerMask.NameToLayer("Default"));
    }

    void Start()
    {
        // The object that gets moved is the nearest ancestor (or self) carrying BaseTag, not this
        // GameObject. Its tag later chooses the placement rule.
        parentObject = CoreUtility.FindInParents<BaseTag>(gameObject).gameObject;
        // mesh_size.z is later used as the distance the parent is pushed out from a wall along the
        // surface direction.
        mesh_size = UtilToolFunction.MeshBoundExtentsSize(gameObject, parentObject);
    }

    void Update()
    {
        // Placement is recomputed from scratch each frame from the current camera pose. Nothing
        // from the last frame is carried over except the ObjectForward cache.
        OnDragingSetEntityPosition();
    }

    /// <summary>
    /// 射线检测
    /// </summary>
    /// <param name="maskLayer"></param>
    /// <returns></returns>
    Vector3 RetRayCastPosition(int maskLayer)
    {
        // Casts the current shared ray up to 6 units against maskLayer. A miss returns
        // Vector3.zero, which a caller cannot tell apart from a real hit at the world origin.
        if (Physics.Raycast(ray, out hit, 6, maskLayer))
        {
            return hit.point;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// 射线碰撞到的物体的方向判定,在Mesh的情况下,射线方向和rayobject方向是相反的
    /// </summary>
    /// <param name="rayObject"></param>
    /// <param name="hitRayPosition"></param>
    /// <returns></returns>
    Vector3 ObjectForward(GameObject rayObject, Vector3 hitRayPosition)
    {
        // The cache is keyed only by the object, not the hit point, so moving the gaze along the
        // same wall reuses the first result. A zero cached direction counts as no cache, so failed
        // lookups are retried on the next call.
        if (rayObject == needRayObject && rayObjectForward != Vector3.zero)
        {
            return rayObjectForward;
        }

        needRayObject = rayObject;

        // Ceilings and floors skip all geometry tests. Ceilings face straight down and floors
        // straight up.
        if (rayObject.layer == LayerMask.NameToLayer("Ceiling"))
        {
            rayObjectForward = Vector3.down;
            return Vector3.down;
        }
        if (rayObject.layer == LayerMask.NameToLayer("Floor"))
        {
            rayObjectForward = Vector3.up;
            return Vector3.up;
        }

        Vector3 rayDir = Vector3.zero;
        MeshFilter meshFilter = rayObject.GetComponent<MeshFilter>();

        // Meshes whose shared mesh name contains "Combined Mesh" get probed with short rays. Other
        // meshes use the thinnest MeshCollider axis, and everything that falls through uses the
        // BoxCollider test below.
        if (null != meshFilter)
        {
            //多面体，射线测试
            if (meshFilter.sharedMesh.name.Contains("Combined Mesh"))
            {
                //射线点位修正
                Vector3 pointToUserDir = Util.PlayerRoot.transform.position - hitRayPosition;
                // The direction toward the player is flattened to the horizontal plane, so the
                // player's height does not affect which side of the mesh is chosen.
                pointToUserDir = Vector3.ProjectOnPlane(pointToUserDir, Vector3.up).normalized;
                //射线起始点位修正在原来点位加0.05
                Vector3 rayTestHitPoint = hitRayPosition + pointToUserDir * 0.05f;

                // Only object axes that point less than 90 degrees toward the player are kept as
                // candidates. They are checked in the order forward, right, up, then their
                // negatives.
                List<Vector3> dirList = new List<Vector3>();

                if (Vector3.Angle(pointToUserDir, rayObject.transform.forward) < 90)
                {
                    dirList.Add(rayObject.transform.forward);
                }
                if (Vector3.Angle(pointToUserDir, rayObject.transform.right) < 90)
                {
                    dirList.Add(rayObject.transform.right);
                }
                if (Vector3.Angle(pointToUserDir, rayObject.transform.up) < 90)
                {
                    dirList.Add(rayObject.transform.up);
                }

                if (Vector3.Angle(pointToUserDir, -rayObject.transform.forward) < 90)
                {
                    dirList.Add(-rayObject.transform.forward);
                }
                if (Vector3.Angle(pointToUserDir, -rayObject.transform.right) < 90)
                {
                    dirList.Add(-rayObject.transform.right);
                }
                if (Vector3.Angle(pointToUserDir, -rayObject.transform.up) < 90)
                {
                    dirList.Add(-rayObject.transform.up);
                }

                // Each candidate is tested by casting back from 0.05 toward the player, along the
                // opposite of the candidate, for 0.1 units and only on the object's own layer. The
                // first candidate whose probe hits this same object wins.
                RaycastHit testHit;
                for (int i = 0; i < dirList.Count; i++)
                {
                    // These lines overwrite the shared ray field, so the camera ray is gone once
                    // ObjectForward returns. It is rebuilt at the start of the next frame.
                    ray.origin = rayTestHitPoint;
                    ray.direction = -dirList[i];
                    // If no probe hits, control leaves this branch and goes on to the BoxCollider
                    // test. With no BoxCollider, a zero direction is returned and cached.
                    if (Physics.Raycast(ray, out testHit, 0.1f,
                        (1 << rayObject.layer)) && testHit.collider.gameObject == rayObject)
                    {
                        rayObjectForward = dirList[i];
                        return dirList[i];
                    }
                }
            }
            else
            {
                //普通模型的MeshCollider
                MeshCollider meshCollider = rayObject.GetComponent<MeshCollider>();
                if (null != meshCollider)
                {
                    // Mesh bounds are in local space and are scaled only by localScale, so parent
                    // scaling and rotation are not part of the comparison.
                    float xScale = meshFilter.mesh.bounds.size.x * rayObject.transform.localScale.x;
                    float yScale = meshFilter.mesh.bounds.size.y * rayObject.transform.localScale.y;
                    float zScale = meshFilter.mesh.bounds.size.z * rayObject.transform.localScale.z;

                    // Picks the axis with the smallest scaled size, which for a slab is its
                    // normal. Example: x=0.2, y=3, z=4 gives right. x=4, y=3, z=0.2 gives forward.
                    // For a tie such as x=y=1, z=2, x<y is false and y<z is true, so up is chosen.
                    if (xScale < yScale)
                    {
                        if (xScale < zScale)
                        {
                            rayDir = rayObject.transform.right;
                        }
                        else
                        {
                            rayDir = rayObject.transform.forward;
                        }
                    }
                    else
                    {
                        if (yScale < zScale)
                        {
                            rayDir = rayObject.transform.up;
                        }
                        else
                        {
                            rayDir = rayObject.transform.forward;
                        }
                    }

                    // The sign is fixed by comparing with the flat vector from the hit point to
                    // the player. A negative dot product means the axis points away from the
                    // player, so it is flipped to face the player's side.
                    Vector3 rayHitPointOrie = Util.PlayerRoot.transform.position - hitRayPosition;
                    rayHitPointOrie = Vector3.ProjectOnPlane(rayHitPointOrie, Vector3.up);
                    float dotValue = Vector3.Dot(rayHitPointOrie.normalized, rayDir.normalized);
                    if (dotValue < 0)
                    {
                        rayDir = -rayDir;
                    }

                    rayObjectForward = rayDir;
                    return rayDir;
                }
            }
        }

        //方形模型的BoxCollider
        BoxCollider boxCollider = rayObject.GetComponent<BoxCollider>();
        // The same thinnest-axis rule as the mesh branch, but using the box's local size.
        if (null != boxCollider)
        {
            float xScale = boxCollider.size.x * rayObject.transform.localScale.x;
            float yScale = boxCollider.size.y * rayObject.transform.localScale.y;
            float zScale = boxCollider.size.z * rayObject.transform.localScale.z;

            if (xScale < yScale)
            {
                if (xScale < zScale)
                {
                    rayDir = rayObject.transform.right;
                }
                else
                {
                    rayDir = rayObject.transform.forward;
                }
            }
            else
            {
                if (yScale < zScale)
                {
                    rayDir = rayObject.transform.up;
                }
                else
                {
                    rayDir = rayObject.transform.forward;
                }
            }

            Vector3 rayHitPointOrie = Util.PlayerRoot.transform.position - hitRayPosition;
            rayHitPointOrie = Vector3.ProjectOnPlane(rayHitPointOrie, Vector3.up);
            // This dot product is not normalized, unlike the mesh branch, but only its sign is
            // used, so the result is the same.
            if (Vector3.Dot(rayHitPointOrie, rayDir) < 0)
            {
                rayDir = -rayDir;
            }
        }

        // Reached when the BoxCollider path ran, or when nothing matched. In the second case
        // rayDir is still zero and the caller offsets by nothing.
        rayObjectForward = rayDir;
        return rayDir;
    }

    /// <summary>
    /// 在拖拽的时候准确定义位置
    /// </summary>
    private void OnDragingSetEntityPosition()
    {
        if (null != parentObject)
        {
            // The ray is rebuilt from the camera every frame before any cast, because
            // ObjectForward may have moved it during the previous frame.
            ray.origin = cameraTransform.position;
            ray.direction = cameraTransform.forward;

            // Desk items also hit the Entity layer, so they can rest on top of other placed
            // entities. All other tags cast only against the room mask.
            if (parentObject.tag == "OnDesk")
            {
                if (Physics.Raycast(ray, out hit, 20, (1 << LayerMask.NameToLayer("Entity")) | lastEntityMastLayer))
                {
                    // Entity, WindowFloor and Floor hits all place the item upright with zero
                    // rotation, raised by the shared on-floor height.
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Entity") ||
                        hit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor") ||
                        hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
                    {
                        parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                        parentObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                    }
                    else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                    {
                        parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                        // The up vector is down, so the item hangs upside down from the ceiling
                        // while keeping its current facing.
                        parentObject.transform.rotation = Quaternion.LookRotation(parentObject.transform.forward, Vector3.down);
                    }
                    else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") ||
                        hit.collider.gameObject.layer == LayerMask.NameToLayer("Window"))
                    {
                        Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                        // Pushing out by mesh_size.z along the surface direction keeps the item's
                        // depth from sinking into the wall. Example: a hit at (1,1,0) with
                        // direction (0,0,1) and z=0.3 places it at (1,1,0.3).
                        parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                        parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                    }
                    else
                    {
                        Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                        parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                        parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                    }
                }
            }
            else
            {
                // The range here is 20 units, against walls, floors, ceilings, doors, curtains and
                // Default.
                if (Physics.Raycast(ray, out hit, 20, lastEntityMastLayer))
                {
                    // For floor items, hits on a wall, window, door controller or Default layer
                    // stand the item against that surface. A ceiling hit hangs it. Any other hit
                    // drops it onto the surface.
                    if (parentObject.tag == "OnFloor" || parentObject.tag == "InFloor")
                    {
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window"))
                        {
                            Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                            parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                            parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            parentObject.transform.rotation = Quaternion.LookRotation(parentObject.transform.forward, Vector3.down);
                        }

                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                        {
                            Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                            parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                            parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Default"))
                        {
                            // Default-layer hits use ObjectForward too, so ordinary furniture
                            // colliders are handled by the BoxCollider or MeshCollider axis tests.
                            Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                            parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                            parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                        }
                        else if (parentObject.tag == "OnFloor")
                        {
                            // Only OnFloor items get the floor height offset and the upright fix
                            // from the utility. InFloor items go on the next branch and sit
                            // exactly at the hit point.
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            UtilToolFunction.ObjectUpForwardStardard(parentObject);
                        }
                        else
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(parentObject.transform.forward, Vector3.up);
                        }
                    }
                    else if (parentObject.tag == "OnWall")
                    {
                        // Wall items use a fixed wall offset from the shared parameters instead of
                        // their own depth, so every wall item sits the same distance from the
                        // surface.
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") ||
                            hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Default"))
                        {
                            Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                            parentObject.transform.position = hit.point + objectForward * TSingleton<UtilParam>.Me.onWallWidth;
                            parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            // Here the forward axis points down and the item's current up is kept,
                            // which is a different pairing from the other ceiling cases.
                            parentObject.transform.rotation = Quaternion.LookRotation(Vector3.down, parentObject.transform.up);
                        }
                        else
                        {
                            // Any other hit, such as the floor, lays the item at floor height,
                            // facing the same way as the object that was hit.
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, Vector3.up);
                        }
                    }
                    else if (parentObject.tag == "OnCeiling")
                    {
                        // Ceiling items keep normal up when on the ceiling. Only a non-ceiling,
                        // non-wall hit flips them with a down up vector.
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onCeilingHigh;
                            parentObject.transform.rotation = Quaternion.LookRotation(parentObject.transform.forward, Vector3.up);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") ||
                            hit.collider.gameObject.layer == LayerMask.NameToLayer("DoorController") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Door") ||
                            hit.collider.gameObject.layer == LayerMask.NameToLayer("Default") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Curtain"))
                        {
                            // Curtain hits are treated like walls only for ceiling items. For the
                            // other tags, Curtain falls to the final else branch.
                            Vector3 objectForward = ObjectForward(hit.collider.gameObject, hit.point);
                            parentObject.transform.position = hit.point + objectForward * mesh_size.z;
                            parentObject.transform.rotation = Quaternion.LookRotation(objectForward, Vector3.up);
                        }
                        else
                        {
                            parentObject.transform.position = hit.point + TSingleton<UtilParam>.Me.onFloorHigh;
                            parentObject.transform.rotation = Quaternion.LookRotation(parentObject.transform.forward, Vector3.down);
                        }
                    }
                    else if (parentObject.tag == "OnWindowFloor")
                    {
                        // Window-floor items take the hit point with no offset. Their rotation
                        // comes from a second cast along the same ray against walls and windows
                        // only.
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor"))
                        {
                            parentObject.transform.position = hit.point;
                            // This cast overwrites hit. If it misses, the rotation is left
                            // unchanged from the last frame.
                            if (Physics.Raycast(ray, out hit, 20, (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("Window"))))
                            {
                                parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
                            }
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, Vector3.down);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, hit.collider.gameObject.transform.up);
                        }
                        else
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, hit.collider.gameObject.transform.forward);
                        }
                    }
                    else if (parentObject.tag == "OnWindow")
                    {
                        // Window items sit exactly at the hit point. Their rotation uses the hit
                        // object's own axes rather than ObjectForward, so it depends on how that
                        // object is modeled.
                        if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Window") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
                        }
                        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                        {
                            parentObject.transform.position = hit.point;
                            // Using the right vector as up ties the roll of the item to world X
                            // instead of world up.
                            parentObject.transform.rotation = Quaternion.LookRotation(-hit.collider.gameObject.transform.forward, Vector3.right);
                        }
                        else
                        {
                            parentObject.transform.position = hit.point;
                            parentObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, Vector3.right);
                        }
                    }

                }
            }
        }

    }
}
