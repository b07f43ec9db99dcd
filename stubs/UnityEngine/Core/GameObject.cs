// Stand-in for Unity's GameObject: components, activation, tags/layers, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null, true)
        {
        }

        internal GameObject(string name, Type transformType, bool register)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform), true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register)
            {
                EngineLoop.Register(this);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        internal void ReplaceTransform(Transform t)
        {
            m_Transform = t;
            m_Components[0] = t;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    t = t.m_Parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (parentActive)
            {
                Lifecycle.HierarchyActiveChanged(this, value);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(typeof(T), list);
            return list.ToArray();
        }

        internal void CollectComponents<T>(Type type, List<T> list)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf)
                {
                    continue;
                }
                c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        internal Component GetComponentInParent(Type type)
        {
            Transform t = m_Transform;
            while (t != null)
            {
                if (t.m_GameObject.activeInHierarchy)
                {
                    Component c = t.m_GameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
                t = t.m_Parent;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(typeof(T), includeInactive, list);
            return list.ToArray();
        }

        internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, list);
            foreach (Transform child in m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    child.m_GameObject.CollectInChildren(type, includeInactive, list);
                }
            }
        }

        public void SendMessage(string methodName, object value)
        {
            Lifecycle.SendMessage(this, methodName, value);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Vector3 half = type == PrimitiveType.Plane ? new Vector3(5f, 0f, 5f) : type == PrimitiveType.Quad ? new Vector3(0.5f, 0.5f, 0f) : new Vector3(0.5f, 0.5f, 0.5f);
            // The mesh holds only the eight corners of the shape's box and no triangles, unlike
            // Unity's full primitive meshes; the Plane box still spans 10 by 10 and the Quad 1 by
            // 1, as in Unity.
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
            }
            mesh.vertices = corners;
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            else if (type == PrimitiveType.Sphere)
            {
                go.AddComponent<SphereCollider>();
            }
            else
            {
                go.AddComponent<MeshCollider>();
            }
            return go;
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.FindGameObject(name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.FindGameObjectsWithTag(tag);
        }
    }

    /// <summary>
    /// Capsule and Cylinder are absent, unlike Unity's enum, while the members shown keep Unity's
    /// numbers.
    /// </summary>
    public enum PrimitiveType
    {
        Sphere = 0,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }
}
