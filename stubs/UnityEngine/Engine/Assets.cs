// Stand-in for Unity's asset loading (AssetBundle, Resources, TextAsset, Caching): a bundle's bytes are a text list of
// asset names, one a line; loading an asset gives a placeholder of the asked type with that name. A line
// "<prefab or scene name>/<path>[|<layer>]" is an object inside that prefab or scene: a placeholder cube on that layer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<string> m_Names = new List<string>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        AssetBundle()
        {
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0)
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            foreach (string line in Encoding.UTF8.GetString(binary).Split('\n'))
            {
                string entry = line.Trim().TrimStart('\uFEFF');
                if (entry.Length > 0)
                {
                    bundle.m_Names.Add(entry);
                }
            }
            SceneManagement.SceneManager.BundleLoaded(bundle);
            return bundle;
        }

        public string[] GetAllScenePaths()
        {
            return m_Names.FindAll(IsScene).ToArray();
        }

        public Object[] LoadAllAssets()
        {
            List<Object> assets = new List<Object>();
            foreach (string entry in m_Names)
            {
                if (!IsScene(entry) && !IsPart(entry))
                {
                    assets.Add(Load(entry, Placeholders.TypeOf(entry)));
                }
            }
            return assets.ToArray();
        }

        // Unload(true) also destroys what was loaded from the bundle, as in Unity.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Loaded.Values)
                {
                    if (asset != null)
                    {
                        DestroyImmediate(asset);
                    }
                }
            }
            m_Loaded.Clear();
            SceneManagement.SceneManager.BundleUnloaded(this);
            DestroyImmediate(this);
        }

        internal bool HasScene(string sceneName)
        {
            foreach (string path in GetAllScenePaths())
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(path), sceneName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(path, sceneName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        Object Load(string entry, Type type)
        {
            string key = entry + "|" + type.FullName;
            Object asset;
            if (!m_Loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Placeholders.Make(Path.GetFileNameWithoutExtension(entry), type);
                if (asset is GameObject)
                {
                    AddParts((GameObject)asset, false);
                }
                m_Loaded[key] = asset;
            }
            return asset;
        }

        // Builds the objects the bundle lists under the root's name (a prefab template's parts are unlisted, like it).
        internal void AddParts(GameObject root, bool register)
        {
            foreach (string entry in m_Names)
            {
                string[] line = entry.Split('|');
                if (!line[0].StartsWith(root.name + "/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Transform node = root.transform;
                foreach (string name in line[0].Substring(root.name.Length + 1).Split('/'))
                {
                    Transform child = node.Find(name);
                    if (child == null)
                    {
                        child = new GameObject(name, null, register).transform;
                        child.SetParent(node, false);
                    }
                    node = child;
                }
                Placeholders.Dress(node.gameObject, node.name);
                node.gameObject.layer = line.Length > 1 ? LayerMask.NameToLayer(line[1].Trim()) : 0;
            }
        }

        bool IsPart(string entry)
        {
            int slash = entry.IndexOf('/');
            return slash > 0 && m_Names.Exists(e => e != entry && string.Equals(Path.GetFileNameWithoutExtension(e), entry.Substring(0, slash), StringComparison.OrdinalIgnoreCase));
        }

        static bool IsScene(string entry)
        {
            return entry.EndsWith(".unity", StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        // Without a type the asset is taken to be a prefab.
        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
            {
                int slash = path.LastIndexOf('/');
                asset = Placeholders.Make(slash >= 0 ? path.Substring(slash + 1) : path, systemTypeInstance);
                s_Loaded[key] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return AsyncOperation.Done();
        }
    }

    public static class Caching
    {
        public static bool CleanCache()
        {
            return true;
        }
    }

    // Makes the placeholder asset of a type: a prefab is an unlisted template GameObject with a unit-cube mesh,
    // renderer and box collider, so that bounds and raycasts work on its instances.
    static class Placeholders
    {
        internal static Type TypeOf(string entry)
        {
            switch (Path.GetExtension(entry).ToLowerInvariant())
            {
                case ".mat":
                    return typeof(Material);
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".tga":
                case ".psd":
                case ".bmp":
                case ".exr":
                    return typeof(Texture2D);
                case ".txt":
                case ".json":
                case ".bytes":
                case ".xml":
                case ".csv":
                    return typeof(TextAsset);
                default:
                    return typeof(GameObject);
            }
        }

        internal static Object Make(string name, Type type)
        {
            Object asset;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                asset = Prefab(name);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(2, 2);
            }
            else if (type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.name = name;
                asset = Sprite.Create(texture, new Rect(0f, 0f, 2f, 2f), Vector2.zero);
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset("");
            }
            else if (type == typeof(Mesh))
            {
                asset = Mesh.UnitCube(name);
            }
            else
            {
                return null;
            }
            asset.name = name;
            return asset;
        }

        static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name, null, false);
            Dress(go, name);
            return go;
        }

        internal static void Dress(GameObject go, string name)
        {
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.UnitCube(name);
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            renderer.sharedMaterial.name = name;
            go.AddComponent<BoxCollider>();
        }
    }
}
