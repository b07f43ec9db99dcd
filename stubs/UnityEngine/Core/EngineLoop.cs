// Stand-in for Unity's player loop: one frame per Step (Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Queue<Action> s_Posted = new Queue<Action>();
        // The thread that runs the frames (the last to Reset or Step): the scene is walked and changed on it only.
        static int s_MainThread = Environment.CurrentManagedThreadId;

        // Counted up by each Reset (a test host's fresh engine): a request still in flight from an earlier run ends in none.
        public static int Run { get; private set; }

        // Set by Application.Quit; the Player stops when it sees it.
        public static bool QuitRequested
        {
            get { return Application.s_Quitting; }
        }

        public static void Post(Action action)
        {
            lock (s_Posted)
            {
                s_Posted.Enqueue(action);
            }
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            Time.s_FrameCount++;
            Time.s_DeltaTime = deltaTime;
            Time.s_Time += deltaTime;

            RunPosted();

            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && Live(mb))
                {
                    mb.m_Started = true;
                    Lifecycle.Send(mb, "Start");
                }
            }
            // FixedUpdate runs exactly once per step whatever deltaTime is; Unity runs it zero or
            // more times per frame on its fixed timestep.
            SendAll(behaviours, "FixedUpdate");
            Physics.UpdateTriggers();
            SendAll(behaviours, "Update");
            Coroutines.RunInvokes();
            Coroutines.RunPhase(false);
            SendAll(behaviours, "LateUpdate");
            // OnGUI is sent once per step here; Unity may call it several times a frame, once per
            // GUI event.
            SendAll(behaviours, "OnGUI");
            Coroutines.RunPhase(true);
            // Destroys run here after the end-of-frame coroutines; Unity finishes pending destroys
            // before rendering, so before WaitForEndOfFrame resumes.
            RunPendingDestroys();
            Input.EndFrame();
        }

        internal static bool IsMainThread
        {
            get { return Environment.CurrentManagedThreadId == s_MainThread; }
        }

        // As in Unity, a scene call from another thread (a worker, the GC's finalizer) fails with an error and the caller
        // goes on: nothing thrown there can end the process.
        internal static bool OnMainThread(string api)
        {
            if (IsMainThread)
            {
                return true;
            }
            Debug.LogError(api + " can only be called from the main thread.");
            return false;
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;
        }

        static void SendAll(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Started && Live(mb))
                {
                    Lifecycle.Send(mb, message);
                }
            }
        }

        static void RunPosted()
        {
            while (true)
            {
                Action a;
                lock (s_Posted)
                {
                    if (s_Posted.Count == 0)
                    {
                        return;
                    }
                    a = s_Posted.Dequeue();
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void RunPendingDestroys()
        {
            foreach (KeyValuePair<Object, float> p in s_PendingDestroy.ToArray())
            {
                if (p.Value <= Time.time)
                {
                    s_PendingDestroy.Remove(p);
                    DestroyNow(p.Key);
                }
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Lifecycle.Send(mb, "OnApplicationQuit");
                }
            }
        }

        static void Broadcast(string message, bool value)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Lifecycle.Send(mb, message, value);
                }
            }
        }

        public static void Reset()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            // An OnDestroy may make new objects (a spawning singleton asked for during teardown): they go too.
            for (int pass = 0; pass < 10 && s_Roots.Count > 0; pass++)
            {
                foreach (Transform root in s_Roots.ToArray())
                {
                    s_Roots.Remove(root);
                    if (!root.m_GameObject.m_Destroyed)
                    {
                        Lifecycle.DestroyGameObject(root.m_GameObject);
                    }
                }
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            lock (s_Posted)
            {
                s_Posted.Clear();
            }
            Run++;
            Coroutines.Clear();
            Time.s_Time = 0f;
            Time.s_DeltaTime = 0f;
            Time.s_FrameCount = 0;
            Application.s_Quitting = false;
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.s_LoadedFrom = null;
            Screen.ResetState();
            Input.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static void Register(GameObject go)
        {
            if (!OnMainThread("Creating a GameObject"))
            {
                return;
            }
            s_Roots.Add(go.transform);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void Unregister(GameObject go)
        {
            s_Roots.Remove(go.transform);
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    s_Behaviours.Remove(mb);
                }
            }
        }

        internal static void RootChanged(Transform t)
        {
            if (t.m_Parent == null)
            {
                if (!s_Roots.Contains(t) && !t.m_GameObject.m_Destroyed)
                {
                    s_Roots.Add(t);
                }
            }
            else
            {
                s_Roots.Remove(t);
            }
        }

        internal static void ReplaceRoot(Transform old, Transform replacement)
        {
            int i = s_Roots.IndexOf(old);
            if (i >= 0)
            {
                s_Roots[i] = replacement;
            }
        }

        internal static int RootIndex(Transform t)
        {
            return s_Roots.IndexOf(t);
        }

        internal static void SetRootIndex(Transform t, int index)
        {
            s_Roots.Remove(t);
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), t);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.IsAlive(obj) || !OnMainThread("Destroy"))
            {
                return;
            }
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || !OnMainThread("DestroyImmediate"))
            {
                return;
            }
            if (obj is GameObject go)
            {
                Lifecycle.DestroyGameObject(go);
            }
            else if (obj is Component c)
            {
                Lifecycle.DestroyComponent(c);
                if (c is MonoBehaviour mb)
                {
                    s_Behaviours.Remove(mb);
                }
            }
            else
            {
                // Other objects are only flagged; Unity also sends OnDestroy to a ScriptableObject
                // when it is destroyed.
                obj.m_Destroyed = true;
            }
        }

        internal static void MarkDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && OnMainThread("DontDestroyOnLoad"))
            {
                // A child's root is marked here; Unity instead warns that DontDestroyOnLoad only
                // works for root GameObjects and components on them.
                go.transform.root.m_GameObject.m_DontDestroyOnLoad = true;
            }
        }

        static IEnumerable<Transform> Walk(bool activeOnly)
        {
            foreach (Transform root in s_Roots.ToArray())
            {
                Stack<Transform> stack = new Stack<Transform>();
                stack.Push(root);
                while (stack.Count > 0)
                {
                    Transform t = stack.Pop();
                    if (t.m_Destroyed || (activeOnly && !t.m_GameObject.m_ActiveSelf))
                    {
                        continue;
                    }
                    yield return t;
                    for (int i = t.m_Children.Count - 1; i >= 0; i--)
                    {
                        stack.Push(t.m_Children[i]);
                    }
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (!OnMainThread("Find"))
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                foreach (Transform t in Walk(true))
                {
                    if (t.m_GameObject.name == name)
                    {
                        return t.m_GameObject;
                    }
                }
                return null;
            }
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (Transform t in Walk(true))
            {
                if (t.m_GameObject.name != first || (rooted && t.m_Parent != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? t : t.Find(rest);
                if (found != null && found.m_GameObject.activeInHierarchy)
                {
                    return found.m_GameObject;
                }
            }
            return null;
        }

        internal static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            if (!OnMainThread("FindGameObjectsWithTag"))
            {
                return list.ToArray();
            }
            foreach (Transform t in Walk(true))
            {
                if (t.m_GameObject.tag == tag)
                {
                    list.Add(t.m_GameObject);
                }
            }
            return list.ToArray();
        }

        internal static Object[] FindObjects(Type type, bool firstOnly, bool activeOnly = true)
        {
            List<Object> list = new List<Object>();
            if (!OnMainThread("FindObjectOfType"))
            {
                return list.ToArray();
            }
            foreach (Transform t in Walk(activeOnly))
            {
                if (type.IsInstanceOfType(t.m_GameObject))
                {
                    list.Add(t.m_GameObject);
                }
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        list.Add(c);
                    }
                }
                if (firstOnly && list.Count > 0)
                {
                    break;
                }
            }
            return list.ToArray();
        }
    }
}
