// Host verbs for the editing jobs (area E) (the 3D scene's HUD is placed by `scene3d`, see ScreensVerbs.cs): the NGUI size
// panel and the scene-attached move gizmo, and the devices: touch, mouse, the UI pointer, sliders and popups, the player's
// walk. Houses and products come from the server's bundles through the app's load path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Program
{
    static float[] EdNumbers(string args)
    {
        return args.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
    }

    // A screen point from "sx sy" or from a world point "x y z" (where the main camera sees it).
    public static Vector2 ScreenPoint(float[] n)
    {
        return n.Length >= 3 ? (Vector2)Util.MainCamera.WorldToScreenPoint(new Vector3(n[0], n[1], n[2])) : new Vector2(n[0], n[1]);
    }

    // An object by its path from a scene root (hidden ones included).
    public static GameObject Path(string path)
    {
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find("/" + (slash < 0 ? path : path.Substring(0, slash)));
        Transform found = root == null ? null : slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
        return found != null ? found.gameObject : Find(path);
    }

    // sizepanel: the NGUI size/material panel (SizeAndMaterialChoose) with the widgets its fields name.
    static void Verb_sizepanel(string args)
    {
        SizePanel();
        Console.WriteLine("[player] size panel built");
    }

    public static SizeAndMaterialChoose SizePanel()
    {
        GameObject panel = ScenePlace("SizeAndMaterialChoose");
        panel.SetActive(false);
        SizeAndMaterialChoose choose = SceneAdd<SizeAndMaterialChoose>(panel);
        choose.ItemName = SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/Name"));
        choose.ItemPrice = SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/Price"));
        choose.ItemSizes = SceneAdd<UIPopupList>(ScenePlace("SizeAndMaterialChoose/Sizes"));
        choose.ItemMaterialType_1 = SceneAdd<UIButton>(ScenePlace("SizeAndMaterialChoose/Type_0"));
        SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/Type_0/Label"));
        choose.ItemMaterialType_2 = SceneAdd<UIButton>(ScenePlace("SizeAndMaterialChoose/Type_1"));
        SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/Type_1/Label"));
        choose.ItemBackGround = SceneAdd<UISprite>(ScenePlace("SizeAndMaterialChoose/Bg"));
        choose.ItemHeightBackGround = SceneAdd<UISprite>(ScenePlace("SizeAndMaterialChoose/HeightBg"));
        choose.MaterialName = SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/MaterialName"));
        choose.MaterialTypeTable = SceneAdd<UITable>(ScenePlace("SizeAndMaterialChoose/Types"));
        choose.MaterialListTable = SceneAdd<UITable>(ScenePlace("SizeAndMaterialChoose/Swatches"));
        for (int i = 0; i < 3; i++)
        {
            SceneAdd<UILabel>(ScenePlace("SizeAndMaterialChoose/Types/ItemType_" + i + "/Label"));
            SceneAdd<UITexture>(ScenePlace("SizeAndMaterialChoose/Swatches/Texture_" + i));
        }
        choose.LoadingSprite = SceneAdd<UISprite>(ScenePlace("SizeAndMaterialChoose/Loading"));
        choose.LoadingSprite2 = SceneAdd<UISprite>(ScenePlace("SizeAndMaterialChoose/Loading2"));
        SceneAdd<LoadingCircle>(choose.LoadingSprite2.gameObject);
        panel.SetActive(true);
        return choose;
    }

    // gizmo: the move gizmo (ObjectTranController, scene-attached on WorldRoot/TranController; no code adds it) put on the
    // selected furniture.
    static void Verb_gizmo(string args)
    {
        Util.TranController.transform.position = Util.SpecialEntity.transform.position;
        SceneAdd<ObjectTranController>(Util.TranController);
        Console.WriteLine("[player] gizmo at " + Util.TranController.transform.position);
    }

    // player <x> <y> <z> [rotY]: the player walks (is moved) there, facing rotY.
    static void Verb_player(string args)
    {
        float[] n = EdNumbers(args);
        Util.PlayerRoot.transform.position = new Vector3(n[0], n[1], n[2]);
        if (n.Length > 3)
        {
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, n[3], 0f);
        }
    }

    // longtap <x y z | sx sy>: a long tap on the screen handed to the right joystick's auto-walk (job E22:
    // PlayerAutoControl.TriggerLongTapEvent has no caller in the app); the walk goes on while a touch rests on the pad
    // (`pointer UIRoot/UICamera/TouchPad down`).
    static void Verb_longtap(string args)
    {
        Path("UIRoot/UICamera/EasyTouchControls/JoystickRight").GetComponent<PlayerAutoControl>().TriggerLongTapEvent(ScreenPoint(EdNumbers(args)));
    }

    // screenrotate <object path> <start|move|exit> [<x y z | sx sy>]: a finger turns the object about its up axis by its angle
    // around the object on the screen (job E5: TbScreenSpaceRotateController has no caller in the app).
    static TbScreenSpaceRotateController s_ScreenRotate;

    static void Verb_screenrotate(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 3);
        s_ScreenRotate = a[1] == "start" ? new TbScreenSpaceRotateController() : s_ScreenRotate;
        if (a[1] == "start")
        {
            s_ScreenRotate.Tb_ScreenSpaceRotate_OnStart(Path(a[0]).transform, Vector3.up, ScreenPoint(EdNumbers(a[2])), Util.MainCamera);
        }
        else if (a[1] == "move")
        {
            s_ScreenRotate.Tb_ScreenSpaceRotate(ScreenPoint(EdNumbers(a[2])));
        }
        else
        {
            s_ScreenRotate.Tb_ScreenSpaceRotate_OnExit();
        }
        Console.WriteLine("[player] " + a[0] + " rot " + Path(a[0]).transform.eulerAngles);
    }

    // tap <x y z | sx sy>: a finger taps the screen (EasyTouch picks through the main camera).
    static void Verb_tap(string args)
    {
        Gesture g = EasyTouch.RaiseSimpleTap(ScreenPoint(EdNumbers(args)));
        Console.WriteLine("[player] tap picked " + (g.pickedObject == null ? "nothing" : g.pickedObject.name));
    }

    // mouse <down|held|up> <x y z | sx sy>: the mouse at a point with its left button pressed, held or released.
    static void Verb_mouse(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        Input.SetMouse(ScreenPoint(EdNumbers(a[1])), a[0] != "up");
    }

    // touch <sx sy> [<sx sy>] [began|moved|ended]: fingers on the screen (none: lifted).
    static void Verb_touch(string args)
    {
        TouchPhase phase = args.Contains("began") ? TouchPhase.Began : args.Contains("ended") ? TouchPhase.Ended : TouchPhase.Moved;
        float[] n = EdNumbers(string.Join(" ", args.Split(' ').Where(a => a.Length > 0 && !char.IsLetter(a[0]))));
        List<Touch> touches = new List<Touch>();
        for (int i = 0; i + 1 < n.Length; i += 2)
        {
            Touch t = new Touch();
            t.position = new Vector2(n[i], n[i + 1]);
            t.phase = phase;
            touches.Add(t);
        }
        Input.SetTouches(touches.ToArray());
    }

    // pointer <object path> <down|drag|up|begin|end|click> <x y z | sx sy>: the event system sends a pointer event at that
    // point to the object's handlers; the mouse is there too (pressed until up/end/click).
    static void Verb_pointer(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 3);
        Pointer(Path(a[0]), a[1], ScreenPoint(EdNumbers(a[2])));
    }

    public static void Pointer(GameObject go, string what, Vector2 position)
    {
        Input.SetMouse(position, what != "up" && what != "end" && what != "click");
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = position;
        data.pressPosition = position;
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (what)
            {
                case "down": (c as IPointerDownHandler)?.OnPointerDown(data); break;
                case "up": (c as IPointerUpHandler)?.OnPointerUp(data); break;
                case "drag": (c as IDragHandler)?.OnDrag(data); break;
                case "begin": (c as IBeginDragHandler)?.OnBeginDrag(data); break;
                case "end": (c as IEndDragHandler)?.OnEndDrag(data); break;
                case "click": (c as IPointerClickHandler)?.OnPointerClick(data); break;
            }
        }
    }

    // slide <object path> <value>: the user moves a UI slider to that value.
    static void Verb_slide(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        Path(a[0]).GetComponent<Slider>().value = float.Parse(a[1], CultureInfo.InvariantCulture);
    }

    // popup <object path> <item>: the user picks an item of an NGUI popup list.
    static void Verb_popup(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        Path(a[0]).GetComponent<UIPopupList>().value = a[1].Trim();
    }

    // show <object path>: prints where an object is (position, rotation, layer, tag, active, material, text, slider value).
    static void Verb_show(string args)
    {
        GameObject go = Path(args.Trim());
        Renderer r = go.GetComponent<Renderer>();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[player] {0} at ({1:F3}, {2:F3}, {3:F3}) rot ({4:F1}, {5:F1}, {6:F1}) layer {7} tag {8} active {9}{10}",
            go.name, go.transform.position.x, go.transform.position.y, go.transform.position.z, go.transform.eulerAngles.x,
            go.transform.eulerAngles.y, go.transform.eulerAngles.z, LayerMask.LayerToName(go.layer), go.tag, go.activeInHierarchy,
            r != null && r.sharedMaterial != null ? " material " + r.sharedMaterial.name : string.Empty)
            + (go.GetComponent<Text>() != null ? " text \"" + go.GetComponent<Text>().text + "\"" : string.Empty)
            + (go.GetComponent<TextMesh>() != null ? " text \"" + go.GetComponent<TextMesh>().text + "\"" : string.Empty)
            + (go.GetComponent<UILabel>() != null ? " text \"" + go.GetComponent<UILabel>().text + "\"" : string.Empty)
            + (go.GetComponent<Slider>() != null ? " value " + go.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture) : string.Empty));
    }
}
