// Stand-in for Unity's physics: colliders with real world bounds, Physics.Raycast against a box or mesh collider's own
// (oriented) box and against the world bounds of the others, layers; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shapes are reduced to boxes. A mesh collider is tested against its mesh's bounds rather than
    /// its triangles, and a sphere against the box around it, where Unity tests the exact shapes.
    /// Trigger overlap likewise compares world bounding boxes.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.HitCollider(this, ray.origin, ray.direction, maxDistance, out hitInfo);
        }

        // A non-convex mesh is hollow: a ray starting inside it hits its far side.
        internal virtual bool Hollow
        {
            get { return false; }
        }

        // The box in the object's own space that a ray meets, where the collider is one.
        internal virtual bool LocalBox(out Bounds box)
        {
            box = new Bounds();
            return false;
        }
    }

    public sealed class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;
        /// <summary>
        /// The fit happens on the first read or write of center or size, not when the collider is
        /// added as in Unity, so a MeshFilter added later still sets the box.
        /// </summary>
        bool m_Fitted;

        // As in Unity, a new box fits the mesh of its object's MeshFilter.
        public Vector3 center
        {
            get
            {
                Fit();
                return m_Center;
            }
            set
            {
                Fit();
                m_Center = value;
            }
        }

        public Vector3 size
        {
            get
            {
                Fit();
                return m_Size;
            }
            set
            {
                Fit();
                m_Size = value;
            }
        }

        public override Bounds bounds
        {
            get { return Renderer.WorldBounds(new Bounds(center, size), transform); }
        }

        internal override bool LocalBox(out Bounds box)
        {
            box = new Bounds(center, size);
            return true;
        }

        void Fit()
        {
            if (m_Fitted)
            {
                return;
            }
            m_Fitted = true;
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                m_Center = filter.sharedMesh.bounds.center;
                m_Size = filter.sharedMesh.bounds.size;
            }
        }
    }

    public sealed class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        public bool convex { get; set; }

        // As in Unity, a new mesh collider takes the mesh of its object's MeshFilter.
        public Mesh sharedMesh
        {
            // Until a mesh is assigned, this reads the MeshFilter on every call, so a later change
            // to the filter's mesh shows through. Unity copies the mesh once, when the collider is
            // added.
            get
            {
                if (!m_MeshSet)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    return filter != null ? filter.sharedMesh : null;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_MeshSet = true;
            }
        }

        public override Bounds bounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Renderer.WorldBounds(mesh.bounds, transform);
            }
        }

        internal override bool Hollow
        {
            get { return !convex; }
        }

        internal override bool LocalBox(out Bounds box)
        {
            Mesh mesh = sharedMesh;
            box = mesh == null ? new Bounds() : mesh.bounds;
            return mesh != null;
        }
    }

    /// <summary>
    /// Unlike Unity's SphereCollider, it has no center or radius to set, and raycasts meet its
    /// world box rather than the sphere.
    /// </summary>
    public sealed class SphereCollider : Collider
    {
        // Unity's default sphere: radius 0.5 around the object's origin.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.position, Vector3.one * (2f * r));
            }
        }
    }

    public sealed class CharacterController : Collider
    {
        public float slopeLimit { get; set; } = 45f;
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;

        // The capsule's box (Unity's default: radius 0.5, height 2, around the object's origin).
        public override Bounds bounds
        {
            get { return Renderer.WorldBounds(new Bounds(center, new Vector3(2f * radius, height, 2f * radius)), transform); }
        }

        // Moves the transform by the motion; nothing blocks it.
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            // Unity reports which sides the controller touched during the move; this always
            // reports none.
            return CollisionFlags.None;
        }
    }

    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>
    /// These properties are only stored. Velocity, gravity and drag never move the transform here,
    /// whereas Unity's physics step applies them.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool freezeRotation { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in Cast(ray.origin, ray.direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_Ignored[layer1, layer2] = ignore;
            s_Ignored[layer2, layer1] = ignore;
        }

        static readonly bool[,] s_Ignored = new bool[32, 32];
        static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        // Trigger messages as Unity sends them after the physics step: OnTriggerEnter/Stay/Exit(other) to both objects of a
        // pair whose world bounds overlap, where one collider is a trigger and one moves with a Rigidbody or CharacterController.
        internal static void UpdateTriggers()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    if (!a.isTrigger && !b.isTrigger || !Live(a) || !Live(b) || s_Ignored[a.gameObject.layer, b.gameObject.layer])
                    {
                        continue;
                    }
                    Component bodyA = Body(a);
                    Component bodyB = Body(b);
                    if (bodyA == null && bodyB == null || bodyA != null && bodyA == bodyB || !Overlap(a.bounds, b.bounds))
                    {
                        continue;
                    }
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    string message = Touching(s_Touching, a, b) ? "OnTriggerStay" : "OnTriggerEnter";
                    SendTrigger(a, b, message);
                    SendTrigger(b, a, message);
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_Touching)
            {
                if (!Touching(now, pair.Key, pair.Value) && Live(pair.Key) && Live(pair.Value))
                {
                    SendTrigger(pair.Key, pair.Value, "OnTriggerExit");
                    SendTrigger(pair.Value, pair.Key, "OnTriggerExit");
                }
            }
            s_Touching = now;
        }

        static bool Touching(HashSet<KeyValuePair<Collider, Collider>> pairs, Collider a, Collider b)
        {
            return pairs.Contains(new KeyValuePair<Collider, Collider>(a, b)) || pairs.Contains(new KeyValuePair<Collider, Collider>(b, a));
        }

        static bool Live(Collider c)
        {
            return Object.IsAlive(c) && c.enabled && c.gameObject.activeInHierarchy;
        }

        static Component Body(Collider c)
        {
            if (c is CharacterController)
            {
                return c;
            }
            return c.GetComponentInParent<Rigidbody>();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMax.x > bMin.x && aMin.x < bMax.x && aMax.y > bMin.y && aMin.y < bMax.y && aMax.z > bMin.z && aMin.z < bMax.z;
        }

        // To the collider's object and, when its Rigidbody sits on a parent, to that object too (disabled scripts included, as in Unity).
        static void SendTrigger(Collider self, Collider other, string message)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(other))
            {
                return;
            }
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (Object.IsAlive(mb) && mb.m_Awoken)
                {
                    Lifecycle.Send(mb, message, other);
                }
            }
            if (body != null && body.gameObject != self.gameObject)
            {
                foreach (MonoBehaviour mb in body.gameObject.GetComponents<MonoBehaviour>())
                {
                    if (Object.IsAlive(mb) && mb.m_Awoken)
                    {
                        Lifecycle.Send(mb, message, other);
                    }
                }
            }
        }

        // Every active, enabled collider in the mask that the ray meets within maxDistance.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && HitCollider(collider, origin, direction, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits;
        }

        internal static bool HitCollider(Collider collider, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float distance;
            Vector3 normal;
            if (direction.sqrMagnitude == 0f || !collider.gameObject.activeInHierarchy)
            {
                return false;
            }
            direction = direction.normalized;
            Bounds local;
            Matrix4x4 toLocal = collider.transform.worldToLocalMatrix;
            if (collider.LocalBox(out local) && toLocal.m33 != 0f)
            {
                // The ray in the collider's own space: the same parameter reaches the same point, so it is the world distance.
                Vector3 o = toLocal.MultiplyPoint3x4(origin);
                if (!HitBox(local, o, toLocal.MultiplyPoint3x4(origin + direction) - o, collider.Hollow, out distance, out normal) || distance > maxDistance)
                {
                    return false;
                }
                normal = new Vector3(toLocal.m00 * normal.x + toLocal.m10 * normal.y + toLocal.m20 * normal.z,
                    toLocal.m01 * normal.x + toLocal.m11 * normal.y + toLocal.m21 * normal.z,
                    toLocal.m02 * normal.x + toLocal.m12 * normal.y + toLocal.m22 * normal.z).normalized;
            }
            else if (!HitBox(collider.bounds, origin, direction, collider.Hollow, out distance, out normal) || distance > maxDistance)
            {
                return false;
            }
            hit.point = origin + direction * distance;
            hit.normal = normal;
            hit.distance = distance;
            hit.collider = collider;
            return true;
        }

        // Slab test: the entry point when the ray starts outside; for hollow colliders the exit point when it starts inside.
        static bool HitBox(Bounds box, Vector3 origin, Vector3 direction, bool hollow, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 min = box.min;
            Vector3 max = box.max;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int nearAxis = -1;
            int farAxis = -1;
            float nearSign = 0f;
            float farSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = direction[axis];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o) / d;
                float t2 = (max[axis] - o) / d;
                float s1 = -1f;
                float s2 = 1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s1 = 1f;
                    s2 = -1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = axis;
                    nearSign = s1;
                }
                if (t2 < tFar)
                {
                    tFar = t2;
                    farAxis = axis;
                    farSign = s2;
                }
                if (tNear > tFar || tFar < 0f)
                {
                    return false;
                }
            }
            if (tNear >= 0f && nearAxis >= 0)
            {
                distance = tNear;
                normal[nearAxis] = nearSign;
                return true;
            }
            if (hollow && farAxis >= 0)
            {
                distance = tFar;
                normal[farAxis] = -farSign;
                return true;
            }
            return false;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table rather than from the project's layer settings
        /// that Unity reads.
        /// </summary>
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "Entity";
            s_Names[9] = "SelectedEntity";
            s_Names[10] = "Wall";
            s_Names[11] = "Floor";
            s_Names[12] = "Window";
            s_Names[13] = "Door";
            s_Names[14] = "Ceiling";
            s_Names[15] = "DoorController";
            s_Names[16] = "WindowFloor";
            s_Names[17] = "Curtain";
            s_Names[18] = "DoorTrigger";
            s_Names[19] = "PlayerControll";
            s_Names[22] = "VrUI";
            s_Names[23] = "MoveController";
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.value = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        }
    }
}
