// Stand-in for Unity's script messages: Awake/OnEnable/Start/Update/OnDisable/OnDestroy and SendMessage, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && (paramCount < 0 || m.GetParameters().Length == paramCount))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_Cache[key] = found;
                return found;
            }
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m != null)
            {
                object result = Call(mb, m, null);
                if (message == "Start" && result is IEnumerator routine && Object.IsAlive(mb))
                {
                    Coroutines.Start(mb, routine);
                }
            }
        }

        internal static void Send(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 1);
            if (m != null)
            {
                Call(mb, m, new[] { arg });
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Send(mb, "Awake");
        }

        internal static void Enable(MonoBehaviour mb)
        {
            mb.m_OnEnableSent = true;
            Send(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!EngineLoop.OnMainThread("AddComponent"))
            {
                return null;
            }
            // On a destroyed GameObject this stub only logs an error and returns null, whereas
            // Unity throws a MissingReferenceException when AddComponent is called on a destroyed
            // object.
            if (!Object.IsAlive(go))
            {
                Debug.LogError("AddComponent on a destroyed GameObject.");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(req.m_Type0) == null)
                {
                    AddComponent(go, req.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because it already has one.");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && go.activeInHierarchy)
            {
                Awake(mb);
                if (mb.m_Enabled && Object.IsAlive(mb) && go.activeInHierarchy && !mb.m_OnEnableSent)
                {
                    Enable(mb);
                }
            }
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.RegisterBehaviour(mb);
            }
        }

        static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            t.CopyPoseFrom(old);
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = t;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            EngineLoop.ReplaceRoot(old, t);
            go.ReplaceTransform(t);
            old.m_Destroyed = true;
            return t;
        }

        // Pre-order list of the GameObjects under root whose own active flag is set (those whose activeInHierarchy follows root).
        static List<GameObject> ActiveSubtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if ((!t.m_GameObject.m_ActiveSelf && t.m_GameObject != root) || t.m_Destroyed)
                {
                    continue;
                }
                list.Add(t.m_GameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
            return list;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.m_GameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
            return list;
        }

        static List<MonoBehaviour> Behaviours(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    list.Add(mb);
                }
            }
            return list;
        }

        internal static void HierarchyActiveChanged(GameObject root, bool active)
        {
            foreach (GameObject go in ActiveSubtree(root))
            {
                foreach (MonoBehaviour mb in Behaviours(go))
                {
                    if (active)
                    {
                        if (!go.activeInHierarchy || mb.m_Destroyed)
                        {
                            continue;
                        }
                        if (!mb.m_Awoken)
                        {
                            Awake(mb);
                        }
                        if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && go.activeInHierarchy)
                        {
                            Enable(mb);
                        }
                    }
                    else
                    {
                        if (go.activeInHierarchy)
                        {
                            continue;
                        }
                        Coroutines.StopAll(mb);
                        Disable(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy || mb.m_Destroyed)
            {
                return;
            }
            if (enabled)
            {
                if (!mb.m_Awoken)
                {
                    Awake(mb);
                }
                if (!mb.m_OnEnableSent)
                {
                    Enable(mb);
                }
            }
            else
            {
                Disable(mb);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
                Coroutines.StopAll(mb);
                mb.m_Invokes.Clear();
            }
            if (c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            c.m_Destroyed = true;
        }

        internal static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Subtree(root);
            foreach (GameObject go in all)
            {
                foreach (MonoBehaviour mb in Behaviours(go))
                {
                    Coroutines.StopAll(mb);
                    Disable(mb);
                }
            }
            foreach (GameObject go in all)
            {
                foreach (MonoBehaviour mb in Behaviours(go))
                {
                    if (mb.m_Awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    mb.m_Invokes.Clear();
                }
            }
            Transform t = root.transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            foreach (GameObject go in all)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
                EngineLoop.Unregister(go);
            }
        }

        static MethodInfo FindReceiver(Type type, string name, bool hasValue, object value)
        {
            if (hasValue)
            {
                MethodInfo one = FindMethod(type, name, 1);
                if (one != null)
                {
                    Type p = one.GetParameters()[0].ParameterType;
                    if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
                    {
                        return one;
                    }
                }
            }
            return FindMethod(type, name, 0);
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.activeInHierarchy ? Behaviours(go) : new List<MonoBehaviour>())
            {
                MethodInfo m = FindReceiver(mb.GetType(), methodName, true, value);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindReceiver(mb.GetType(), methodName, value != null, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
        }
    }
}
