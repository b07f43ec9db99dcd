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
    // (set again on the same object when it holds the script already).
    static void Verb_sceneobj(string args)
    {
        string[] parts = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Type type = App.GetType(parts[1]) ?? typeof(ETCJoystick).Assembly.GetType(parts[1]) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + parts[1]);
        GameObject go = Place(parts[0]);
        Component c = go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? go.AddComponent(type);
        for (int i = 2; i < parts.Length; i++)
        {
            string[] kv = parts[i].Split(new[] { '=' }, 2);
            FieldInfo f = type.GetField(kv[0]);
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
        Console.WriteLine("[player] " + parts[0] + " holds " + type.Name);
    }

    // roots: the scene roots that Util looks up by path, with their scripts (EntityManager on its own root, WorldRootController on WorldRoot).
    static void Verb_roots(string args)
    {
        GameObject camera = Place("WorldRoot/Player/Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Place("WorldRoot/EasyTouch");
        Place("WorldRoot/SceneEntity");
        Place("WorldRoot/EntityRoot/Product");
        Place("WorldRoot/EntityRoot/EntityCamera").AddComponent<Camera>();
        Place("WorldRoot/SpecialCamera");
        Place("WorldRoot/TranController");
        Place("UIRoot/UICamera").AddComponent<Camera>();
        Place("EntityManager").AddComponent<EntityManager>();
        Place("WorldRoot").AddComponent<WorldRootController>();
        Console.WriteLine("[player] scene roots placed");
    }

    // sharescene: the 3D scene's parts that the 360° share looks up: the main camera (with the occlusion camera) under the player
    // root, the Scene3D panel with its HUD and its share-choice and share-platform buttons (wired as the scene wires them),
    // the loading panel, and the cubemap maker.
    static void Verb_sharescene(string args)
    {
        if (Util.PlayerRoot == null)
        {
            GameObject camera = Place("WorldRoot/Player/Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<IOCcam>();
        }
        GameObject panel = Place("UIRoot/UICamera/Scene3D");
        panel.SetActive(false);
        Place("UIRoot/UICamera/Scene3D/ShuiYin");
        Place("UIRoot/UICamera/Scene3D/HUDButton/Hud");
        GameObject hudBtn = Place("UIRoot/UICamera/Scene3D/HUDButton/HudBtn");
        hudBtn.AddComponent<CanvasGroup>();
        hudBtn.AddComponent<HorizontalLayoutGroup>();
        Place("UIRoot/UICamera/Scene3D/HUDButton/HudBtn/QuickGo").AddComponent<RectTransform>();
        Scene3D scene = panel.AddComponent<Scene3D>();
        foreach (string space in new[] { "Space_0", "Space_1" })
        {
            GameObject button = Place("UIRoot/UICamera/Scene3D/ShareChoose/" + space);
            button.AddComponent<Button>().onClick.AddListener(() => scene.Share360Choose(button));
        }
        foreach (string platform in new[] { "Platform_0", "Platform_1", "Platform_2", "Platform_3" })
        {
            GameObject button = Place("UIRoot/UICamera/Scene3D/SharePlatForm/" + platform);
            button.AddComponent<Button>().onClick.AddListener(() => scene.SelectionPlatform(button));
        }
        Place("UIRoot/UICamera/Scene3D/ShareChoose").SetActive(false);
        Place("UIRoot/UICamera/Scene3D/SharePlatForm").SetActive(false);
        Place("UIRoot/UICamera/Scene3D/HUDButton").AddComponent<HUDAnimator>();
        panel.SetActive(true);

        GameObject loading = Place("UIRoot/UICamera/LoadingPanel");
        loading.SetActive(false);
        Place("UIRoot/UICamera/LoadingPanel/LoadingImg/Img0");
        Place("UIRoot/UICamera/LoadingPanel/background");
        Place("UIRoot/UICamera/LoadingPanel/Bg");
        Place("UIRoot/UICamera/LoadingPanel/Download/CancelDownload");
        Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Value").AddComponent<Text>();
        Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Detail").AddComponent<Text>();
        Place("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/ProgressBar1_bg").AddComponent<Image>();
        loading.AddComponent<LoadingPanel>();
        loading.SetActive(true);

        Place("CubemapMaker2").AddComponent<CubemapMaker2>();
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
    static GameObject Place(string path)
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
