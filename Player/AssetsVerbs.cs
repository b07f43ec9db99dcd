// Host verbs for the 3D scene loading (area C): the scene's part (the objects a scene file would hold) and a look at
// the objects that a load put into the scene.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    // `scene3d`: the app's scene objects that the 3D-scene load looks up: the world root (player, its main camera with the
    // colour effect, touch root, entity roots) and the UI root (the loading panel with the children its Awake finds, the
    // design and guidance panels, the catalogue's MainLogic). The first scene keeps them and the start objects across the
    // 3D scene's load (LoadSceneMode.Single), and its UIManagerController (with its message tip), made after them,
    // registers the panels (in its Awake).
    static void Verb_scene3d(string args)
    {
        GameObject camera = ScenePlace("WorldRoot/Player/Camera");
        camera.tag = "MainCamera";
        SceneAdd<Camera>(camera);
        SceneAdd<AmplifyColorEffect>(camera);
        SceneAdd<CharacterController>(camera.transform.parent.gameObject);
        ScenePlace("WorldRoot/EasyTouch");
        ScenePlace("WorldRoot/EntityRoot/Product");
        ScenePlace("WorldRoot/SceneEntity");
        SceneAdd<Camera>(ScenePlace("UIRoot/UICamera"));
        GameObject panel = ScenePlace("UIRoot/UICamera/LoadingPanel");
        for (int i = 0; i < 12; i++)
        {
            SceneAdd<Image>(ScenePlace("UIRoot/UICamera/LoadingPanel/LoadingImg/img" + i)).gameObject.SetActive(false);
        }
        GameObject download = ScenePlace("UIRoot/UICamera/LoadingPanel/Download");
        SceneAdd<RectTransform>(download);
        SceneAdd<CanvasGroup>(download);
        SceneAdd<Text>(ScenePlace("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Value"));
        SceneAdd<Text>(ScenePlace("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/Detail"));
        SceneAdd<Image>(ScenePlace("UIRoot/UICamera/LoadingPanel/Download/DownloadProgress/ProgressBar1_bg"));
        ScenePlace("UIRoot/UICamera/LoadingPanel/Download/CancelDownload");
        ScenePlace("UIRoot/UICamera/LoadingPanel/background");
        SceneAdd<Text>(ScenePlace("UIRoot/UICamera/LoadingPanel/TipErrorMsg/Detail"));
        SceneAdd<LoadingPanel>(panel);
        SceneAdd<DesignUI>(ScenePlace("UIRoot/UICamera/DesignUI"));
        SceneAdd<GuidancePanel>(ScenePlace("UIRoot/UICamera/GuidancePanel"));
        if (MainLogic.Instance == null)
        {
            ScenePlace("UIRoot/UICamera/AddEntity").AddComponent<MainLogic>().enabled = false;
        }
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Object.DontDestroyOnLoad(t.gameObject);
            }
        }
        GameObject old = GameObject.Find("/UIManagerController");
        if (old != null)
        {
            Object.DestroyImmediate(old);
        }
        Object.DontDestroyOnLoad(new GameObject("UIManagerController"));
        SceneAdd<Text>(ScenePlace("UIManagerController/UI/EffectMessageTip/Text"));
        GameObject.Find("/UIManagerController").AddComponent<UIManagerController>();
        Console.WriteLine("[player] scene3d: WorldRoot, UIRoot/UICamera/{LoadingPanel, DesignUI, GuidancePanel}, UIManagerController");
    }

    // `objects [Root/Path]`: the scene's root objects (or the one at that path, hidden children included) with their
    // children: position, rotation, scale, layer, material, scripts and text.
    static void Verb_objects(string args)
    {
        string[] path = args.Split(new[] { '/' }, 2);
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            Transform at = t.parent != null || (args.Length > 0 && t.name != path[0]) ? null : path.Length > 1 ? t.Find(path[1]) : t;
            if (at != null)
            {
                PrintObject(at, 0);
            }
        }
    }

    static void PrintObject(Transform t, int depth)
    {
        MeshRenderer r = t.GetComponent<MeshRenderer>();
        Text text = t.GetComponent<Text>();
        string material = r == null || r.sharedMaterial == null ? "" : " material=" + r.sharedMaterial.name;
        string scripts = string.Join(",", Array.ConvertAll(t.GetComponents<MonoBehaviour>(), m => m.GetType().Name));
        Console.WriteLine("[player] " + new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " pos=" + t.position
            + " rot=" + t.eulerAngles + " scale=" + t.localScale + " layer=" + LayerMask.LayerToName(t.gameObject.layer) + material
            + (scripts.Length > 0 ? " scripts=" + scripts : "") + (text != null ? " text=\"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            PrintObject(child, depth + 1);
        }
    }

    static GameObject ScenePlace(string path)
    {
        string[] names = path.Split('/');
        GameObject go = GameObject.Find("/" + names[0]) ?? new GameObject(names[0]);
        for (int i = 1; i < names.Length; i++)
        {
            Transform child = go.transform.Find(names[i]);
            if (child == null)
            {
                child = new GameObject(names[i]).transform;
                child.SetParent(go.transform, false);
            }
            go = child.gameObject;
        }
        return go;
    }

    static T SceneAdd<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
