// Host verbs for the 3D scene loading (area C): the 3D scene's part (the objects its scene file would hold) and a look at
// the objects that a load put into the scene. Houses and products themselves come from the server's bundles through the
// app's load path (TbServerBridge.TbCommand_To_Load_Scene).
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    // `scene3d`: what the 3D scene holds: the world root (the player with the CharacterController and its main camera 1.6 m
    // up with the occlusion and colour effects, the touch root, the move and rotate gizmos with their handles on layer
    // MoveController, the scene entity root, the special layer's follow camera, off), the entity root (a root of its own: the
    // panorama hides WorldRoot and shows it), the safety plane that LoadingPanel puts under the house (NewPlaneForPlayer, a
    // trigger box with NewPlaneForResetPlayer) and the UI root (the loading panel with the children its Awake finds, the
    // guidance panel, and the 3D HUD of ScHud). The first scene keeps them and the start objects across the house's load
    // (LoadSceneMode.Single). Its UIManagerController takes the place of the start one (whose OnDestroy clears the global
    // events, so it goes before the panels register theirs) and registers the panels in its Awake; the showroom on its UI
    // camera and the product viewer on the entity root come last (ScHudWake).
    static void Verb_scene3d(string args)
    {
        Scene3D();
        Console.WriteLine("[player] scene3d: WorldRoot (Player/Camera, EasyTouch, TranController, RotationController, SpecialCamera), EntityRoot with the viewer, "
            + "UIRoot/UICamera (LoadingPanel, DesignUI, GuidancePanel, AddEntity, Scene3D, ProductDetails, Special3D, EasyTouchControls, TouchPad), "
            + "UIManagerController (showroom)");
    }

    public static void Scene3D()
    {
        GameObject old = GameObject.Find("/UIManagerController");
        if (old != null)
        {
            Object.DestroyImmediate(old);
        }
        GameObject player = ScenePlace("WorldRoot/Player");
        player.tag = "Player";
        SceneAdd<CharacterController>(player).center = new Vector3(0f, 1f, 0f);
        GameObject camera = ScenePlace("WorldRoot/Player/Camera");
        camera.tag = "MainCamera";
        SceneAdd<Camera>(camera);
        SceneAdd<IOCcam>(camera);
        SceneAdd<AmplifyColorEffect>(camera);
        camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        SceneAdd<EasyTouch>(ScenePlace("WorldRoot/EasyTouch"));
        foreach (string handle in new[] { "Move", "X", "Y", "Z", "Rotation" })
        {
            GameObject h = SceneBox("WorldRoot/TranController/" + handle, Vector3.one * 0.1f, "MoveController");
            SceneAdd<MeshRenderer>(ScenePlace("WorldRoot/TranController/" + handle + "/render")).sharedMaterial = new Material(Shader.Find("Standard"));
        }
        foreach (string handle in new[] { "Forward", "Left", "Right" })
        {
            SceneBox("WorldRoot/RotationController/" + handle, new Vector3(0.2f, 0.05f, 0.2f), "MoveController");
        }
        ScenePlace("EntityRoot/Product");
        ScenePlace("WorldRoot/SceneEntity");
        SceneAdd<Camera>(ScenePlace("WorldRoot/SpecialCamera")).gameObject.SetActive(false);
        GameObject plane = ScenePlace("NewPlaneForPlayer");
        BoxCollider box = SceneAdd<BoxCollider>(plane);
        box.size = new Vector3(200f, 1f, 200f);
        box.center = new Vector3(0f, -0.5f, 0f);
        box.isTrigger = true;
        SceneAdd<Rigidbody>(plane).isKinematic = true;
        SceneAdd<NewPlaneForResetPlayer>(plane);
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
        SceneAdd<GuidancePanel>(ScenePlace("UIRoot/UICamera/GuidancePanel"));
        ScHud();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Object.DontDestroyOnLoad(t.gameObject);
            }
        }
        GameObject manager = new GameObject("UIManagerController");
        Object.DontDestroyOnLoad(manager);
        SceneAdd<Text>(ScenePlace("UIManagerController/UI/EffectMessageTip/Text"));
        ScenePlace("UIManagerController/UICamera/WallBg").SetActive(false);
        manager.AddComponent<UIManagerController>();
        ScHudWake();
    }

    // A placeholder box (mesh, renderer, box collider) at that path, on a layer.
    static GameObject SceneBox(string path, Vector3 size, string layer)
    {
        GameObject go = ScenePlace(path);
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        SceneAdd<MeshFilter>(go).sharedMesh = cube.GetComponent<MeshFilter>().sharedMesh;
        SceneAdd<MeshRenderer>(go).sharedMaterial = new Material(Shader.Find("Standard"));
        SceneAdd<BoxCollider>(go);
        Object.DestroyImmediate(cube);
        go.transform.localScale = size;
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    // `partmaterial <product id> <bundle id>`: the chosen material or texture bundle put on the first changeable part group of a
    // product in the scene (job C13: TbAssetsManager's part-material entry points have no caller in the app).
    static void Verb_partmaterial(string args)
    {
        string[] a = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Oblavel.AssetBundleManager.TbAssetsManager manager = Oblavel.AssetBundleManager.TbAssetsManager.Singleton;
        TbProduct_Rep_Obj rep = manager.AskToGet_AllProductsLists().Find(p => p.P_ID == a[0]);
        TbAssetBundle_Depend_Targets_Group part = manager.AskToTry_GetDependTargetGroup_For_Product(rep.P_MainAssetObject)[0];
        TbAssetBundle_Data_Obj data = new TbAssetBundle_Data_Obj(a[1]);
        data._on_TTbAssetBundle_Data_Obj_Set += ready => manager.AskToAssign_MaterialOrTexture_ToDependTargetsGroup(rep, part, ready);
        Console.WriteLine("[player] bundle " + a[1] + " asked for part " + part.P_TargetGrp[0].P_Target_Name + " of " + a[0]);
    }

    // `streammodel <bundle name>`: a model streamed from the asset server as JSON meshes and materials (job C18: nothing in the
    // app constructs WWW3).
    static void Verb_streammodel(string args)
    {
        string name = args.Trim();
        new WWW3(WWWHelp.ResourceIP + "/GameObject/" + name + ".unity3d.json", "1", w => Console.WriteLine("[player] streamed " + w.CurrentGameObject.name), name);
    }

    // `objects [Root/Path]`: the scene's root objects (or the one at that path, hidden children included) with their
    // children: position, rotation, scale, layer, tag, material, scripts and text.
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
            + " rot=" + t.eulerAngles + " scale=" + t.localScale + " layer=" + LayerMask.LayerToName(t.gameObject.layer)
            + (t.tag != "Untagged" ? " tag=" + t.tag : "") + material
            + (scripts.Length > 0 ? " scripts=" + scripts : "") + (text != null ? " text=\"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            PrintObject(child, depth + 1);
        }
    }

    // (as Place: a root placed before is found while hidden, as WorldRoot hides itself until a scene loads)
    static GameObject ScenePlace(string path)
    {
        return Place(path);
    }

    static T SceneAdd<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
