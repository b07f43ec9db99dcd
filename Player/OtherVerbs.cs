// Host verbs of area H (other): the keyboard, a UI button tap, and the scene objects that the first scene and the 3D scene would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    // key F [G ...]: the keyboard presses and releases each key within the next frame (GetKeyDown holds for that frame).
    static void Verb_key(string args)
    {
        foreach (string name in args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
            Input.SetKey(key, true);
            EngineLoop.Post(() => Input.SetKey(key, false));
        }
    }

    // click Scene3D/ShareChoose/Space_0: the user taps the button at that path (its onClick as the scene wired it).
    static void Verb_click(string args)
    {
        Find(args).GetComponent<Button>().onClick.Invoke();
    }

    // sceneobj Path/To/Object Type [field=value ...]: an object that the scene holds, with that script and its inspector values
    // (set again on the same object when it holds the script already). A path or value with spaces is quoted
    // ("Scroll View/Viewport/Content"); a value is a literal as a call takes it (a field of an object type takes a path);
    // the type is named as the code names it (Text, UI.Text, Oblavel.TbServerBridge).
    static void Verb_sceneobj(string args)
    {
        List<string> parts = SplitWords(args);
        Type type = SceneType(parts[1]);
        GameObject go = Place(parts[0].Trim('"'));
        Component c = go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? go.AddComponent(type);
        for (int i = 2; i < parts.Count; i++)
        {
            string[] kv = parts[i].Split(new[] { '=' }, 2);
            FieldInfo f = SerializedField(type, kv[0]);
            if (f != null)
            {
                f.SetValue(c, Convert(kv[1], f.FieldType));
            }
            else
            {
                PropertyInfo p = type.GetProperty(kv[0]);
                p.SetValue(c, Convert(kv[1], p.PropertyType));
            }
        }
        Console.WriteLine("[player] " + parts[0].Trim('"') + " holds " + type.Name);
    }

    // A field that the inspector sets: public, or marked [SerializeField] (in the type or a base type).
    static FieldInfo SerializedField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                return f;
            }
        }
        return null;
    }

    // A script type by its full name or the name the code uses (Text, UI.Text): the app's first, then the engine's and the plug-ins'.
    static Type SceneType(string name)
    {
        foreach (Assembly a in new[] { App, typeof(GameObject).Assembly, typeof(SimpleJSON.JSONNode).Assembly })
        {
            Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.FullName.EndsWith("." + name) && typeof(Component).IsAssignableFrom(x));
            if (t != null)
            {
                return t;
            }
        }
        throw new ArgumentException("no type " + name);
    }

    // Splits at the spaces outside quotes, brackets, braces and parentheses.
    static List<string> SplitWords(string text)
    {
        List<string> words = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        for (int i = 0; i <= text.Length; i++)
        {
            char ch = i < text.Length ? text[i] : ' ';
            quoted ^= ch == '"';
            depth += quoted ? 0 : "{[(".IndexOf(ch) >= 0 ? 1 : "}])".IndexOf(ch) >= 0 ? -1 : 0;
            if (ch == ' ' && !quoted && depth == 0)
            {
                if (i > start)
                {
                    words.Add(text.Substring(start, i - start));
                }
                start = i + 1;
            }
        }
        return words;
    }

    // roots: the scene roots that Util looks up by path, with their scripts (EntityManager on EntityRoot, WorldRootController on WorldRoot).
    static void Verb_roots(string args)
    {
        GameObject camera = Place("WorldRoot/Player/Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Place("WorldRoot/EasyTouch");
        Place("WorldRoot/SceneEntity");
        Place("EntityRoot/Product");
        Place("EntityRoot/EntityCamera").AddComponent<Camera>();
        Place("WorldRoot/SpecialCamera");
        Place("WorldRoot/TranController");
        Place("UIRoot/UICamera").AddComponent<Camera>();
        Place("EntityRoot").AddComponent<EntityManager>();
        Place("WorldRoot").AddComponent<WorldRootController>();
        Console.WriteLine("[player] scene roots placed");
    }

    // sharescene: the 3D scene's parts that the 360° share looks up: the main camera (with the occlusion camera) under the player
    // root, the Scene3D panel with its HUD, its door button (OpenDoor) and its share-choice and share-platform buttons (wired
    // as the scene wires them), the loading panel with its download view, and the cubemap maker. Parts that another verb
    // (scene3d) placed already are kept; after scene3d it adds the cubemap maker and the further platform buttons.
    static void Verb_sharescene(string args)
    {
        GameObject camera = Place("WorldRoot/Player/Camera");
        if (camera.GetComponent<Camera>() == null)
        {
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
        }
        SceneAdd<IOCcam>(camera);
        GameObject panel = Place("UIRoot/UICamera/Scene3D");
        // a script that is new to the scene wakes once its children are there
        bool newPanel = panel.GetComponent<Scene3D>() == null;
        panel.SetActive(!newPanel && panel.activeSelf);
        Place("UIRoot/UICamera/Scene3D/ShuiYin");
        Place("UIRoot/UICamera/Scene3D/HUDButton/Hud");
        GameObject hudBtn = Place("UIRoot/UICamera/Scene3D/HUDButton/HudBtn");
        SceneAdd<CanvasGroup>(hudBtn);
        SceneAdd<HorizontalLayoutGroup>(hudBtn);
        SceneAdd<RectTransform>(Place("UIRoot/UICamera/Scene3D/HUDButton/HudBtn/QuickGo"));
        GameObject open = Place("UIRoot/UICamera/Scene3D/OpenDoor");
        if (open.GetComponent<DoorLogic>() == null)
        {
            DoorLogic door = open.AddComponent<DoorLogic>();
            SceneAdd<Button>(open).onClick.AddListener(door.OpenDoor);
            open.SetActive(false);
        }
        Scene3D scene = SceneAdd<Scene3D>(panel);
        foreach (string space in new[] { "Space_0", "Space_1" })
        {
            GameObject button = Place("UIRoot/UICamera/Scene3D/ShareChoose/" + space);
            if (button.GetComponent<Button>() == null)
            {
                button.AddComponent<Button>().onClick.AddListener(() => scene.Share360Choose(button));
            }
        }
        foreach (string platform in new[] { "Platform_0", "Platform_1", "Platform_2", "Platform_3" })
        {
            GameObject button = Place("UIRoot/UICamera/Scene3D/SharePlatForm/" + platform);
            if (button.GetComponent<Button>() == null)
            {
                button.AddComponent<Button>().onClick.AddListener(() => scene.SelectionPlatform(button));
            }
        }
        Place("UIRoot/UICamera/Scene3D/ShareChoose").SetActive(false);
        Place("UIRoot/UICamera/Scene3D/SharePlatForm").SetActive(false);
        SceneAdd<HUDAnimator>(Place("UIRoot/UICamera/Scene3D/HUDButton"));
        panel.SetActive(newPanel || panel.activeSelf);

        GameObject loading = Place("UIRoot/UICamera/LoadingPanel");
        bool newLoading = loading.GetComponent<LoadingPanel>() == null;
        loading.SetActive(!newLoading && loading.activeSelf);
        Place("UIRoot/UICamera/LoadingPanel/LoadingImg/Img0");
        Place("UIRoot/UICamera/LoadingPanel/background");
        Place("UIRoot/UICamera/LoadingPanel/Bg");
        GameObject download = Place("UIRoot/UICamera/LoadingPanel/Download");
        SceneAdd<RectTransform>(download);
        SceneAdd<CanvasGroup>(download);
        Place("UIRoot/UICamera/LoadingPanel/Download/CancelDownload");
        SceneAdd<Text>(Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Value"));
        SceneAdd<Text>(Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Detail"));
        SceneAdd<Image>(Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/ProgressBar1_bg"));
        SceneAdd<LoadingPanel>(loading);
        loading.SetActive(newLoading || loading.activeSelf);

        // the first scene's objects outlive the house's load (after scene3d too)
        UnityEngine.Object.DontDestroyOnLoad(SceneAdd<CubemapMaker2>(Place("CubemapMaker2")).gameObject);
        Console.WriteLine("[player] share scene placed");
    }

    // shown WorldRoot/EntityRoot: prints whether the object at that path is shown (it is found even when hidden).
    static void Verb_shown(string args)
    {
        GameObject go = Lookup(args, false);
        Console.WriteLine("[player] " + args + (go == null ? " is not in the scene" : " activeSelf=" + go.activeSelf + " activeInHierarchy=" + go.activeInHierarchy));
    }

    static readonly Dictionary<string, GameObject> s_Roots = new Dictionary<string, GameObject>();

    // The object at a path, made with its missing parents (a child is found even when hidden).
    public static GameObject Place(string path)
    {
        return Lookup(path, true);
    }

    static GameObject Lookup(string path, bool make)
    {
        string[] names = path.Split('/');
        GameObject go;
        if (!s_Roots.TryGetValue(names[0], out go) || go == null)
        {
            go = GameObject.Find("/" + names[0]);
            if (go == null && !make)
            {
                return null;
            }
            go = go ?? new GameObject(names[0]);
            s_Roots[names[0]] = go;
        }
        for (int i = 1; i < names.Length; i++)
        {
            Transform child = go.transform.Find(names[i]);
            if (child == null && !make)
            {
                return null;
            }
            if (child == null)
            {
                child = new GameObject(names[i]).transform;
                child.SetParent(go.transform, false);
            }
            go = child.gameObject;
        }
        return go;
    }
}
