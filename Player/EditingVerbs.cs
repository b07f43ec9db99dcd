// Host verbs for the editing jobs (area E): the 3D scene's HUD as its prefab holds it (built by `scene3d`), the NGUI size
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

    // The 3D scene's HUD under UIRoot/UICamera: the add-furniture panel (AddEntity with the catalogue MainLogic, its tree of
    // category lists and thumbnail grids with their cells, the side bar's Furniture/Brand/Collect tabs, the category button
    // templates its Inst_RButton and Inst_CNButton name), Scene3D with the edit toolbar (EditorTool and its buttons, the
    // copy button, the comment box), the HUD's button row (HUDButton/HudBtn, shown per the 3D permissions), the message box, the rotation dial with its angle slider, the open-door button, the
    // wall and curtain cancel buttons with their tiling sliders, the room list (QuickGo), the look-around touch pad and the
    // joysticks (EasyTouchControls).
    static void Hud3D()
    {
        const string add = "UIRoot/UICamera/AddEntity";
        SceneAdd<Canvas>(ScenePlace(add));
        SceneAdd<RectTransform>(ScenePlace(add + "/Tree"));
        SceneAdd<TreeAnimator>(ScenePlace(add + "/Tree"));
        SceneAdd<Text>(ScenePlace(add + "/Tree/SpaceName/Text"));
        SceneAdd<Image>(ScenePlace(add + "/Tree/SpaceName/Image/pic"));
        SceneAdd<Button>(ScenePlace(add + "/Tree/SpaceName/Image"));
        foreach (string list in new[] { "Goods", "AB", "Collect", "Brand" })
        {
            SceneAdd<RectTransform>(ScenePlace(add + "/Tree/NamePanel_" + list + "/BG"));
            ScenePlace(add + "/Tree/NamePanel_" + list + "/BG/Grid");
            SceneAdd<ScrollRect>(ScenePlace(add + "/Tree/TexturePanel_" + list));
            SceneAdd<RectTransform>(ScenePlace(add + "/Tree/TexturePanel_" + list + "/TextureBG"));
        }
        SceneAdd<RectTransform>(ScenePlace(add + "/Tree/NamePanel_AB/Finish"));
        ScenePlace(add + "/Tree/PicPanel_Brand/Grid");
        for (int i = 0; i < 6; i++)
        {
            GameObject cell = ScenePlace(add + "/Tree/TexturePanel_Goods/TextureBG/" + i);
            SceneAdd<RectTransform>(cell);
            SceneAdd<Button>(cell);
            DragInstanceButton drag = SceneAdd<DragInstanceButton>(cell);
            drag.childImage = SceneAdd<Image>(ScenePlace(add + "/Tree/TexturePanel_Goods/TextureBG/" + i + "/Image"));
            drag.childText = SceneAdd<Text>(ScenePlace(add + "/Tree/TexturePanel_Goods/TextureBG/" + i + "/Text"));
            GameObject swatch = ScenePlace(add + "/Tree/TexturePanel_AB/TextureBG/mat" + i);
            SceneAdd<RectTransform>(swatch);
            SceneAdd<Image>(swatch);
            ShowColorMatButton mat = SceneAdd<ShowColorMatButton>(swatch);
            mat.childImage = SceneAdd<Image>(ScenePlace(add + "/Tree/TexturePanel_AB/TextureBG/mat" + i + "/Image"));
            mat.childText = SceneAdd<Text>(ScenePlace(add + "/Tree/TexturePanel_AB/TextureBG/mat" + i + "/Text"));
        }
        SceneAdd<GridAndLoopOnGoods>(ScenePlace(add + "/Tree/TexturePanel_Goods/TextureBG"));
        SceneAdd<GridAndLoopOnAB>(ScenePlace(add + "/Tree/TexturePanel_AB/TextureBG"));
        SceneAdd<ScrollViewDrag>(ScenePlace(add + "/Tree/TexturePanel_Goods"));
        SceneAdd<RectTransform>(ScenePlace(add + "/MainButton"));
        ScenePlace(add + "/Mask");
        SceneAdd<RectTransform>(ScenePlace(add + "/InstanceGameObject"));
        SceneAdd<RectTransform>(ScenePlace(add + "/SideBar"));
        foreach (string tab in new[] { "Furniture", "Brand", "Collect" })
        {
            SceneAdd<RectTransform>(ScenePlace(add + "/SideBar/" + tab));
            SceneAdd<Image>(ScenePlace(add + "/SideBar/" + tab));
            SceneAdd<Button>(ScenePlace(add + "/SideBar/" + tab));
            SceneAdd<Image>(ScenePlace(add + "/SideBar/" + tab + "/icon"));
            SceneAdd<Text>(ScenePlace(add + "/SideBar/" + tab + "/Text"));
        }
        SceneAdd<SideBarMenuButtonController>(ScenePlace(add + "/SideBar"));
        GameObject rButton = ScenePlace(add + "/Templates/RButton");
        SceneAdd<Button2>(rButton);
        SceneAdd<Text>(ScenePlace(add + "/Templates/RButton/Name"));
        ScenePlace(add + "/Templates/RButton/Line");
        ScenePlace(add + "/Templates/RButton/Color");
        GameObject cnButton = ScenePlace(add + "/Templates/CNButton");
        SceneAdd<Button2>(cnButton);
        SceneAdd<Text>(ScenePlace(add + "/Templates/CNButton/Text"));
        rButton.SetActive(false);
        cnButton.SetActive(false);
        SceneAdd<AddEntity>(ScenePlace(add));
        MainLogic logic = SceneAdd<MainLogic>(ScenePlace(add));
        logic.Inst_RButton = rButton;
        logic.Inst_CNButton = cnButton;

        const string hud = "UIRoot/UICamera/Scene3D";
        SceneAdd<Canvas>(ScenePlace(hud));
        SceneAdd<GraphicRaycaster>(ScenePlace(hud));
        SceneAdd<RectTransform>(ScenePlace(hud + "/EditorTool"));
        foreach (string button in new[] { "Remove", "Replace", "Add", "Detail", "combine", "un-combine", "size", "OneKeyLayout" })
        {
            SceneAdd<Button>(ScenePlace(hud + "/EditorTool/" + button)).gameObject.SetActive(false);
        }
        SceneAdd<Text>(ScenePlace(hud + "/EditorTool/Comment/Text"));
        ScenePlace(hud + "/EditorTool/Comment").SetActive(false);
        GameObject copy = ScenePlace(hud + "/EditorTool/Copy");
        SceneAdd<RectTransform>(copy);
        SceneAdd<Image>(copy);
        SceneAdd<DragCopyButton>(copy);
        SceneAdd<RectTransform>(ScenePlace(hud + "/MsgBox/Scroller/Grid"));
        SceneAdd<Text>(ScenePlace(hud + "/MsgBox/UpText"));
        ScenePlace(hud + "/ShuiYin");
        GameObject dial = ScenePlace(hud + "/RotationUICircle");
        SceneAdd<Text>(ScenePlace(hud + "/RotationUICircle/rotation_angle"));
        ScenePlace(hud + "/RotationUICircle/rotation_image");
        SceneAdd<RotationUICircle>(dial);
        Slider slider = SceneAdd<Slider>(ScenePlace(hud + "/RotationUICircle/slider"));
        slider.maxValue = 24f;
        RotationSlider angle = SceneAdd<RotationSlider>(slider.gameObject);
        slider.onValueChanged.AddListener(v => angle.SliderValueChange());
        dial.SetActive(false);
        GameObject open = ScenePlace(hud + "/OpenDoor");
        DoorLogic door = SceneAdd<DoorLogic>(open);
        SceneAdd<Button>(open).onClick.AddListener(door.OpenDoor);
        open.SetActive(false);
        foreach (string name in new[] { "WallCancelSelectBtn", "CurtainSelectBtn" })
        {
            SceneAdd<Button>(ScenePlace(hud + "/" + name));
            SceneAdd<Slider>(ScenePlace(hud + "/" + name + "/Slider")).value = 1f;
        }
        SceneAdd<CanvasGroup>(ScenePlace(hud + "/HUDButton/HudBtn"));
        SceneAdd<HorizontalLayoutGroup>(ScenePlace(hud + "/HUDButton/HudBtn"));
        foreach (string button in new[] { "Init", "QuickGo", "Save", "Share360", "Inscene", "jiesuan", "Help", "jietu", "Exit" })
        {
            SceneAdd<RectTransform>(ScenePlace(hud + "/HUDButton/HudBtn/" + button));
            SceneAdd<Button>(ScenePlace(hud + "/HUDButton/HudBtn/" + button));
        }
        SceneAdd<HUDAnimator>(ScenePlace(hud + "/HUDButton"));
        SceneAdd<Scene3D>(ScenePlace(hud));
        EditorTool tool = SceneAdd<EditorTool>(ScenePlace(hud + "/EditorTool"));
        ScenePlace(hud + "/EditorTool/Add").GetComponent<Button>().onClick.AddListener(tool.AddBtn);
        ScenePlace(hud + "/EditorTool/Remove").GetComponent<Button>().onClick.AddListener(tool.RemoveBtn);
        ScenePlace(hud + "/EditorTool/size").GetComponent<Button>().onClick.AddListener(tool.SizeBtnClick);
        ScenePlace(hud + "/EditorTool/combine").GetComponent<Button>().onClick.AddListener(tool.JoinCombine);
        ScenePlace(hud + "/EditorTool/un-combine").GetComponent<Button>().onClick.AddListener(tool.UnCombine);
        GameObject quickGo = ScenePlace(hud + "/QuickGo");
        quickGo.SetActive(false);
        SceneAdd<Text>(ScenePlace(hud + "/QuickGo/Scroll View/Viewport/Item/Text"));
        SceneAdd<Image>(ScenePlace(hud + "/QuickGo/Scroll View/Viewport/Item/Image"));
        ScenePlace(hud + "/QuickGo/Scroll View/Viewport/Item").SetActive(false);
        ScenePlace(hud + "/QuickGo/Scroll View/Viewport/Content");
        SceneAdd<QuickGoUI>(quickGo);
        SceneAdd<AutoControlPlayer>(ScenePlace("UIRoot/UICamera/TouchPad"));
        const string controls = "UIRoot/UICamera/EasyTouchControls";
        SceneAdd<ETCJoystick>(ScenePlace(controls + "/JoystickRight"));
        SceneAdd<JoystickrightControl>(ScenePlace(controls + "/JoystickRight"));
        SceneAdd<PlayerAutoControl>(ScenePlace(controls + "/JoystickRight"));
        SceneAdd<ETCJoystick>(ScenePlace(controls + "/JoystickLeftControl"));
        SceneAdd<JoystickLeftControl>(ScenePlace(controls + "/JoystickLeftControl"));
        SceneAdd<EasyTouchControls>(ScenePlace(controls));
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
    // PlayerAutoControl.TriggerLongTapEvent has no caller in the app); the walk steps while the pad is held (`touch`).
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
