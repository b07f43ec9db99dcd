// Stand-in for Unity's asset loading (AssetBundle, Resources, TextAsset, Caching): a bundle's bytes are a text list of
// asset names, one a line; loading an asset gives a placeholder of the asked type with that name. A line
// "<prefab or scene name>/<path>" is an object inside that prefab or scene. After the name, "|"-separated fields say what
// the object holds, as a prefab or scene file would: first its layer, then any of tag=T, pos=x,y,z, rot=x,y,z (Euler
// degrees), scale=x,y,z (local), mesh=cx,cy,cz,sx,sy,sz (its placeholder box: centre and size), empty (no mesh, renderer
// or collider), nocollider, trigger, and Script:field=value;field=value (a component with its serialized fields; a list is
// "a+b", an event's persistent calls name target objects "path+path" below the root, each called with SetActive(true)).
// An object is otherwise a placeholder cube with a box collider; a prefab's own line ("name.prefab|...") dresses its root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<string> m_Names = new List<string>();
        readonly Dictionary<string, List<string>> m_Fields = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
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
                string[] entry = line.Trim().TrimStart('\uFEFF').Split('|');
                string name = entry[0].Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                List<string> fields;
                if (!bundle.m_Fields.TryGetValue(name, out fields))
                {
                    bundle.m_Names.Add(name);
                    bundle.m_Fields[name] = fields = new List<string>();
                }
                for (int i = 1; i < entry.Length; i++)
                {
                    fields.Add(i == 1 && entry[i].Trim().Length > 0 ? "layer=" + entry[i].Trim() : entry[i].Trim());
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
                    Dress((GameObject)asset, (GameObject)asset, m_Fields[entry]);
                    AddParts((GameObject)asset, false);
                }
                m_Loaded[key] = asset;
            }
            return asset;
        }

        // Builds the objects the bundle lists under the root's name (a prefab template's parts are unlisted, like it), then
        // their components, whose fields may name any of them.
        internal void AddParts(GameObject root, bool register)
        {
            List<KeyValuePair<GameObject, string>> scripts = new List<KeyValuePair<GameObject, string>>();
            foreach (string entry in m_Names)
            {
                if (!entry.StartsWith(root.name + "/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Transform node = root.transform;
                foreach (string name in entry.Substring(root.name.Length + 1).Split('/'))
                {
                    Transform child = node.Find(name);
                    if (child == null)
                    {
                        child = new GameObject(name, null, register).transform;
                        child.SetParent(node, false);
                    }
                    node = child;
                }
                List<string> fields = m_Fields[entry];
                if (node.GetComponent<MeshFilter>() == null && !fields.Contains("empty"))
                {
                    Placeholders.Dress(node.gameObject, node.name);
                }
                Dress(root, node.gameObject, fields);
                foreach (string field in fields)
                {
                    int colon = field.IndexOf(':');
                    if (colon > 0 && (field.IndexOf('=') < 0 || colon < field.IndexOf('=')))
                    {
                        scripts.Add(new KeyValuePair<GameObject, string>(node.gameObject, field));
                    }
                }
            }
            foreach (KeyValuePair<GameObject, string> script in scripts)
            {
                AddScript(root, script.Key, script.Value);
            }
        }

        // What a line's fields say of its object (its layer, tag, pose, placeholder box and collider).
        static void Dress(GameObject root, GameObject go, List<string> fields)
        {
            foreach (string field in fields)
            {
                int eq = field.IndexOf('=');
                string key = eq < 0 ? field : field.Substring(0, eq);
                string value = eq < 0 ? "" : field.Substring(eq + 1);
                switch (key)
                {
                    case "layer":
                        go.layer = LayerMask.NameToLayer(value);
                        break;
                    case "tag":
                        go.tag = value;
                        break;
                    case "pos":
                        go.transform.localPosition = Vector(value, 0);
                        break;
                    case "rot":
                        go.transform.localRotation = Quaternion.Euler(Vector(value, 0));
                        break;
                    case "scale":
                        go.transform.localScale = Vector(value, 0);
                        break;
                    case "mesh":
                        Mesh mesh = Mesh.UnitCube(go.name);
                        Vector3 centre = Vector(value, 0);
                        Vector3 size = Vector(value, 3);
                        mesh.vertices = Array.ConvertAll(mesh.vertices, v => centre + Vector3.Scale(v, size));
                        go.GetComponent<MeshFilter>().sharedMesh = mesh;
                        break;
                    case "empty":
                        DestroyImmediate(go.GetComponent<BoxCollider>());
                        DestroyImmediate(go.GetComponent<MeshRenderer>());
                        DestroyImmediate(go.GetComponent<MeshFilter>());
                        break;
                    case "nocollider":
                        DestroyImmediate(go.GetComponent<BoxCollider>());
                        break;
                    case "trigger":
                        go.GetComponent<Collider>().isTrigger = true;
                        break;
                }
            }
        }

        static Vector3 Vector(string value, int at)
        {
            string[] n = value.Split(',');
            return new Vector3(Number(n[at]), Number(n[at + 1]), Number(n[at + 2]));
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // "Script:field=value;field=value": the component (found by its class name, as a scene's script reference finds it)
        // with its serialized fields.
        static void AddScript(GameObject root, GameObject go, string field)
        {
            int colon = field.IndexOf(':');
            string name = field.Substring(0, colon);
            Type type = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in assembly.GetTypes())
                {
                    // Of component classes sharing this name, the first met across the loaded
                    // assemblies wins, whatever its namespace, whereas a Unity scene picks its
                    // script by the script asset's GUID, not by name.
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                    {
                        type = type ?? t;
                    }
                }
            }
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            foreach (string pair in field.Substring(colon + 1).Split(';'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                FieldInfo f = type.GetField(kv[0], BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo p = f == null ? type.GetProperty(kv[0], BindingFlags.Public | BindingFlags.Instance) : null;
                Type valueType = f != null ? f.FieldType : p.PropertyType;
                object value = f != null ? f.GetValue(c) : p.GetValue(c);
                if (value is UnityEventBase)
                {
                    foreach (string target in kv[1].Split('+'))
                    {
                        ((UnityEventBase)value).AddPersistentListener(root.transform.Find(target).gameObject, "SetActive", true);
                    }
                    continue;
                }
                if (typeof(IList).IsAssignableFrom(valueType))
                {
                    IList list = (IList)Activator.CreateInstance(valueType);
                    foreach (string item in kv[1].Split('+'))
                    {
                        list.Add(Convert.ChangeType(item, valueType.GetGenericArguments()[0], CultureInfo.InvariantCulture));
                    }
                    value = list;
                }
                else
                {
                    value = valueType.IsEnum ? Enum.Parse(valueType, kv[1]) : Convert.ChangeType(kv[1], valueType, CultureInfo.InvariantCulture);
                }
                if (f != null)
                {
                    f.SetValue(c, value);
                }
                else
                {
                    p.SetValue(c, value);
                }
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
            // Every path yields an asset, made on first request and kept per path and type until
            // destroyed, while Unity returns null when nothing under Resources matches.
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

        // The scene's objects of that type, inactive ones too (loaded assets are not listed).
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            Object[] found = EngineLoop.FindObjects(typeof(T), false, false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and is done at once, while Unity frees assets that are no longer
            // referenced.
            return AsyncOperation.Done();
        }
    }

    public static class Caching
    {
        public static bool CleanCache()
        {
            // Deletes nothing, while Unity clears its cache of downloaded bundles.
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
                // Every material uses the Standard shader with default settings, unlike the
                // asset's own material in Unity.
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                // A blank 2 by 2 texture whatever the file, where Unity loads the image at its own
                // size.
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
                // Always empty text, where Unity gives the file's contents.
                asset = new TextAsset("");
            }
            else if (type == typeof(Mesh))
            {
                // A placeholder from Mesh.UnitCube instead of the stored geometry Unity would
                // load.
                asset = Mesh.UnitCube(name);
            }
            else
            {
                // Other types give null, where Unity would load an asset of that type.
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
