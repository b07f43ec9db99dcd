// Stand-in for Unity's scene loading (SceneManager, Scene, LoadSceneMode) and AsyncOperation: scenes are not written;
// loading one records it, and a scene listed in a loaded AssetBundle gets a root GameObject named after it, holding the
// objects that the bundle lists under the scene's name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, IEngineWaitable
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// Only 0 or 1 here, since the load happens all at once, whereas Unity reports partial
        /// progress while a load runs.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        bool IEngineWaitable.IsDone
        {
            get { return isDone; }
        }

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            List<GameObject> held;
            if (name != null && SceneManager.s_Roots.TryGetValue(name, out held))
            {
                foreach (GameObject go in held)
                {
                    if (go != null && go.transform.parent == null)
                    {
                        roots.Add(go);
                    }
                }
            }
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, List<GameObject>> s_Roots = new Dictionary<string, List<GameObject>>();
        static readonly List<AssetBundle> s_Bundles = new List<AssetBundle>();

        // The load happens at the start of the next frame, as in Unity.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.Post(() =>
            {
                Load(sceneName, mode);
                op.isDone = true;
            });
            // An operation is returned even for a name that no loaded bundle holds, and the load
            // then records that scene with no objects, whereas Unity logs an error for a scene it
            // can't find.
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            List<GameObject> held;
            if (!s_Roots.TryGetValue(sceneName, out held))
            {
                return false;
            }
            s_Roots.Remove(sceneName);
            foreach (GameObject go in held)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            Scene scene = new Scene();
            if (s_Roots.ContainsKey(name))
            {
                scene.name = name;
            }
            return scene;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Transform t in Object.FindObjectsOfType<Transform>())
                {
                    if (t.parent == null && !t.gameObject.m_DontDestroyOnLoad)
                    {
                        Object.DestroyImmediate(t.gameObject);
                    }
                }
                s_Roots.Clear();
            }
            List<GameObject> roots = new List<GameObject>();
            foreach (AssetBundle bundle in s_Bundles)
            {
                if (bundle != null && bundle.HasScene(sceneName))
                {
                    GameObject root = new GameObject(sceneName);
                    bundle.AddParts(root, true);
                    roots.Add(root);
                    break;
                }
            }
            s_Roots[sceneName] = roots;
        }

        internal static void Reset()
        {
            s_Roots.Clear();
            s_Bundles.Clear();
        }

        internal static void BundleLoaded(AssetBundle bundle)
        {
            s_Bundles.Add(bundle);
        }

        internal static void BundleUnloaded(AssetBundle bundle)
        {
            s_Bundles.Remove(bundle);
        }
    }
}
