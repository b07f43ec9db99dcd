/*
 * Pushes the parent BaseTag entity, together with every entity reachable through its attached
 * lists, away from the walls, windows and door frames it overlaps. On start it casts four
 * horizontal rays from just above the parent's position and records the nearest Wall, Window or
 * DoorController hit in each direction; only those surfaces count. Entering one of them stores a
 * push direction in collDict, leaving removes it, and Update moves the group a small step along
 * each stored direction every frame. With autoDestroy set, emptying collDict makes the colliders
 * solid and removes the Rigidbody and this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorTrigger : MonoBehaviour {

    public Dictionary<Collider, Vector3> collDict = new Dictionary<Collider, Vector3>();
    public bool autoDestroy = false;

    BaseTag tagEntity = null;
    BaseTag parentTag = null;
    List<Collider> hitArround = new List<Collider>();
    /// <summary>
    /// The step is applied once per frame for each overlapping surface and is not scaled by frame
    /// time.
    /// </summary>
    float moveSize = 0.01f;

    void HitRayAround()
    {
        parentTag = CoreUtility.FindInParents<BaseTag>(gameObject);
        if (null != parentTag)
        {
            // Cleared first, so the list holds at most four colliders from the latest scan: the
            // nearest surface in each direction.
            hitArround.Clear();
            RaycastHit hitInfo;
            // Rays start 0.1 above the pivot and reach 20 units; the mask combines all three
            // layers, because << binds tighter than |.
            var pos = parentTag.gameObject.transform.position + new Vector3(0, 0.1f, 0);
            Ray ray = new Ray(pos, Vector3.left);
            Ray ray1 = new Ray(pos, Vector3.right);
            Ray ray2 = new Ray(pos, Vector3.forward);
            Ray ray3 = new Ray(pos, Vector3.back);
            if (Physics.Raycast(ray, out hitInfo, 20, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("DoorController")))
            {
                hitArround.Add(hitInfo.collider);
            }
            if (Physics.Raycast(ray1, out hitInfo, 20, 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("DoorController")))
            {
                hitArround.Add(hitInfo.collider);
            }
            if (Physics.Raycast(ray2, out hitInfo, 20, 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("DoorController")))
            {
                hitArround.Add(hitInfo.collider);
            }
            if (Physics.Raycast(ray3, out hitInfo, 20, 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("DoorController")))
            {
                hitArround.Add(hitInfo.collider);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        HitRayAround();
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == LayerMask.NameToLayer("Wall")
            || coll.gameObject.layer == LayerMask.NameToLayer("Window")
            || coll.gameObject.layer == LayerMask.NameToLayer("DoorController"))
        {
            if (null == parentTag) return;
            // tagEntity is set only here, so Update does nothing until a qualifying surface has
            // been entered.
            tagEntity = parentTag.GetComponent<BaseTag>();
            if (null == tagEntity) return;

            if (hitArround.Contains(coll))
            {
                if (coll.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                {
                    // Each layer gets its own direction helper: doors use the camera object,
                    // windows use the Key of a pair computed from 0.2 above the pivot, and walls
                    // use the wall normal relative to the pivot.
                    Vector3 outDir = UtilToolFunction.ObjectInDoorDirection(coll.gameObject, Util.MainCameraObj);
                    collDict[coll] = outDir;
                }
                else if (coll.gameObject.layer == LayerMask.NameToLayer("Window"))
                {
                    var dirs = UtilToolFunction.WallOrWindowForwardDirect(coll, parentTag.gameObject.transform.position + new Vector3(0, 0.2f, 0));
                    collDict[coll] = dirs.Key;
                }
                else
                {
                    Vector3 outDir = UtilToolFunction.WallNormalDirector(coll, parentTag.transform.position);
                    collDict[coll] = outDir;
                }
            }
            else
            {
                // A surface that is not listed triggers one re-scan, since the entity may have
                // moved since Start; if it is still not among the nearest hits, it is ignored.
                HitRayAround();
                if (hitArround.Contains(coll))
                {
                    if (coll.gameObject.layer == LayerMask.NameToLayer("DoorController"))
                    {
                        Vector3 outDir = UtilToolFunction.ObjectInDoorDirection(coll.gameObject, Util.MainCameraObj);
                        collDict[coll] = outDir;
                    }
                    else if (coll.gameObject.layer == LayerMask.NameToLayer("Window"))
                    {
                        var dirs = UtilToolFunction.WallOrWindowForwardDirect(coll, parentTag.gameObject.transform.position + new Vector3(0, 0.2f, 0));
                        collDict[coll] = dirs.Key;
                    }
                    else
                    {
                        Vector3 outDir = UtilToolFunction.WallNormalDirector(coll, parentTag.transform.position);
                        collDict[coll] = outDir;
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider coll)
    {
        if (collDict.ContainsKey(coll))
        {
            collDict.Remove(coll);
        }

        // Checked on every exit, including exits of colliders that were never stored.
        if (autoDestroy && collDict.Count == 0)
        {
            if (gameObject.GetComponent<MeshCollider>())
            {
                gameObject.GetComponent<MeshCollider>().isTrigger = false;
                gameObject.GetComponent<MeshCollider>().convex = false;
            }

            if (gameObject.GetComponent<BoxCollider>())
            {
                gameObject.GetComponent<BoxCollider>().isTrigger = false;
            }

            Rigidbody r = gameObject.GetComponent<Rigidbody>();
            Destroy(r);

            Destroy(this);
        }
    }

    void Update()
    {
        if (collDict.Count == 0) return;
        if (null != tagEntity)
        {
            foreach(var info in collDict)
            {
                // Each stored direction runs its own breadth-first walk from the parent; for
                // example, directions (1,0,0) and (0,0,1) move the whole group by (0.01,0,0.01) in
                // one frame.
                BaseTag tag = parentTag;
                Queue<BaseTag> bodies = new Queue<BaseTag>();

                bodies.Enqueue(tag);

                while (bodies.Count != 0)
                {
                    tag = bodies.Dequeue();
                    // Translates in world space, so the push ignores the entity's rotation.
                    tag.gameObject.transform.Translate(moveSize * info.Value, Space.World);
                    foreach (GameObject attach in tag.attached)
                    {
                        BaseTag attachedEntity = attach.GetComponent<BaseTag>();
                        if (attachedEntity != null)
                        {
                            bodies.Enqueue(attachedEntity);
                        }
                    }
                }
            }
            
        }
    }
}
