// Host verbs of area G (VR mode): the objects a VR scene holds (Mojing rig, centre cross, VR menus and 3D UI, SteamVR
// prefabs), the headsets and controllers (head pose, Mojing keys/buttons/axis, Vive buttons/touchpad/pose), the engine's
// animation events and occlusion culling, and the host platform. The tests build their VR scenes with these methods.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MojingSample.CrossPlatformInput;
using MojingSample.CrossPlatformInput.MojingInput;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    public const string VrHead = "WorldRoot/MojingRoot/MojingMain/MojingVrHead";
    public const string VrDwellMenuPath = "UIRoot/UICamera/VRNewMenu";

    // `vrscene mojing`: the 3D scene with its Mojing VR parts (rig under WorldRoot/MojingRoot, VR menus, centre cross, 3D UI,
    // catalogue); `vrscene steam`: SteamVRController on UIRoot with its prefabs (rig, [SteamVR], SteamVR UI).
    static void Verb_vrscene(string args)
    {
        if (args == "steam")
        {
            VrSteamScene();
        }
        else
        {
            VrMojingScene();
        }
        Console.WriteLine("[player] vr scene " + args + " placed");
    }

    // `vrplatform WindowsPlayer`: the host the player runs on.
    static void Verb_vrplatform(string args)
    {
        Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args);
    }

    // `vrlook pitch yaw`: the Mojing head's pose as its sensors report it (pitch down > 0).
    static void Verb_vrlook(string args)
    {
        string[] p = args.Split(' ');
        VrLook(VrF(p[0]), VrF(p[1]));
    }

    // `vrlookat Path/To/Object` or `vrlookat x y z`: the user turns the head to look at that object's collider or a point.
    static void Verb_vrlookat(string args)
    {
        VrLookAt(VrPoint(args));
    }

    // `vrwalk dx dz`: the Mojing SDK's first-person controller moves the player by that much.
    static void Verb_vrwalk(string args)
    {
        string[] p = args.Split(' ');
        ScenePlace("WorldRoot/Player").transform.position += new Vector3(VrF(p[0]), 0, VrF(p[1]));
    }

    // `vrgaze Path/To/Object N`: the user keeps looking at that object for N frames (the head follows it while it moves).
    static void Verb_vrgaze(string args)
    {
        string[] p = args.Split(' ');
        GameObject target = VrFind(p[0]);
        for (int i = 0; i < int.Parse(p[1]); i++)
        {
            VrLookAt(VrTarget(target));
            Frame();
        }
    }

    // `vrbar Path/To/Object`: the scene's UI event opens the entity action bar for that object (Vr3DUI.OpenVrSelectEntityStatesBtn).
    static void Verb_vrbar(string args)
    {
        Vr3DUI.Me.OpenVrSelectEntityStatesBtn(VrFind(args));
    }

    // `vrkey K`: the keyboard (or gamepad) key pressed and released.
    static void Verb_vrkey(string args)
    {
        VrKey((KeyCode)Enum.Parse(typeof(KeyCode), args, true));
    }

    // `vrbutton OK down|up`: a Mojing controller button (OK, C, MENU, UP, DOWN, LEFT, RIGHT, CENTER).
    static void Verb_vrbutton(string args)
    {
        string[] p = args.Split(' ');
        CrossPlatformInputManager.SetButton(p[0], p[1] == "down");
    }

    // `vraxis x`: the Mojing controller's touch axis.
    static void Verb_vraxis(string args)
    {
        MojingInputManager.Instance.x = VrF(args);
    }

    // `vranim WalkFocus`: the centre cross's focus animation reaches its end (the engine's animation event).
    static void Verb_vranim(string args)
    {
        VrAnimationEnds(FollowCemeraCenterCross.Me.gameObject, args);
    }

    // `vrsee Path/To/Door [hide]`: the occlusion culler sees (or loses) that door.
    static void Verb_vrsee(string args)
    {
        string[] p = args.Split(' ');
        IOClodDoorInVR door = VrFind(p[0]).GetComponent<IOClodDoorInVR>();
        if (p.Length > 1)
        {
            door.Hide();
        }
        else
        {
            door.UnHide(new RaycastHit());
        }
    }

    // `vrhand right trigger,grip touchpad ax ay`: a Vive controller's pressed and touched buttons (trigger, touchpad, grip or
    // none) and touchpad axis, as the headset reports them.
    static void Verb_vrhand(string args)
    {
        string[] p = args.Split(' ');
        SteamVR_Controller.SetState(p[0] == "left" ? 1 : 2, VrMask(p[1]), VrMask(p[2]), new Vector2(VrF(p[3]), VrF(p[4])));
    }

    // `vraim right Path/To/Object` or `vraim right x y z`: the Vive controller pointed at an object's collider or a point.
    static void Verb_vraim(string args)
    {
        string[] p = args.Split(new[] { ' ' }, 2);
        VrAim(p[0] == "left", VrPoint(p[1]));
    }

    // `vrputdown right`: the furniture that the controller's grip took up is put down where it is (SteamVRSpaceController.
    // PutDownEntityInRay, which nothing in the app calls, on that hand's space controller in SteamVRController's interface).
    static void Verb_vrputdown(string args)
    {
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        object intera = typeof(SteamVRController).GetField("intera", flags).GetValue(SteamVRController.Me);
        ((SteamVRSpaceController)intera.GetType().GetField("m_space_" + args + "_raycast", flags).GetValue(intera)).PutDownEntityInRay();
    }

    // `vrshow Path/To/Object [| Component.member]`: the object's active state, position, rotation and layer, or a member.
    static void Verb_vrshow(string args)
    {
        string[] p = args.Split('|').Select(x => x.Trim()).ToArray();
        GameObject go = VrFind(p[0]);
        if (p.Length == 1)
        {
            Console.WriteLine("[player] " + p[0] + " active=" + go.activeSelf + " position=" + go.transform.position + " rotation=" + go.transform.eulerAngles + " layer=" + LayerMask.LayerToName(go.layer));
            return;
        }
        string[] cm = p[1].Split('.');
        Component c = go.GetComponents<Component>().First(x => x.GetType().Name == cm[0]);
        object value = c;
        foreach (string member in cm.Skip(1))
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            FieldInfo f = value.GetType().GetField(member, flags);
            value = f != null ? f.GetValue(value) : value.GetType().GetProperty(member, flags).GetValue(value);
        }
        Console.WriteLine("[player] " + args + " = " + Format(value, 0));
    }

    // `vrdwellmenu`: the dwell-button variant of the furniture menu (VRNewMainMenu, under the UI camera) with a frame-animated
    // button (LoadingImage) for replace, rotate, delete and collect.
    static void Verb_vrdwellmenu(string args)
    {
        VrDwellMenu();
        Console.WriteLine("[player] dwell menu placed");
    }

    // `vrdwell Collection [off]`: the gaze enters (or leaves) that dwell button: its loading animation shows (or hides), as the
    // scene's pointer-enter (pointer-exit) does.
    static void Verb_vrdwell(string args)
    {
        string[] p = args.Split(' ');
        VrFind(VrDwellMenuPath + "/Panel/" + p[0] + "/Loading").SetActive(p.Length == 1);
    }

    // `vrstate`: the VR session's shared state (mode, room channel, selection, gaze state, menu highlights).
    static void Verb_vrstate(string args)
    {
        Console.WriteLine("[player] VrMode=" + UtilParam.Me.VrMode + " channel=" + UtilParam.Me.channel + " selected=" + (Util.SpecialEntity == null ? "none" : Util.SpecialEntity.name)
            + " gaze=" + FollowCemeraCenterCross.current_state + " menu=" + MenuController.buttonCurIndex + " menuOpen=" + (VrUiEvent.instance != null && VrUiEvent.instance.firstMenuOpen)
            + " list=" + SecondUiController.show_flag + (SecondUiController.instance != null ? ":" + SecondUiController.instance.ButtonCurIndex : ""));
    }

    // The head's pose (the Mojing SDK sets it from the headset's sensors): pitch down > 0, yaw to the right > 0.
    public static void VrLook(float pitch, float yaw)
    {
        ScenePlace(VrHead).transform.rotation = Quaternion.Euler(pitch, yaw, 0);
    }

    // The head turned so that the gaze (and the controller's laser under it) points at the object's collider.
    public static void VrLookAt(Vector3 point)
    {
        Transform head = ScenePlace(VrHead).transform;
        head.rotation = Quaternion.LookRotation(point - head.position);
    }

    public static void VrKey(KeyCode key)
    {
        Input.SetKey(key, true);
        Input.SetKey(key, false);
    }

    // The animation event at the end of an animator clip, as the engine sends it to the object's scripts.
    public static void VrAnimationEnds(GameObject go, string clip)
    {
        go.SendMessage("CompleteAnimation", clip);
    }

    // A Vive controller (SteamVR must be running: entered from VR mode on a Windows host) pointed at a world point.
    public static void VrAim(bool left, Vector3 at)
    {
        SteamVRController vive = SteamVRController.Me;
        SteamVR_TrackedObject hand = vive == null ? null : left ? vive.LeftTrackObject : vive.RightTrackObject;
        if (hand == null)
        {
            throw new InvalidOperationException("no Vive controller: SteamVR starts with VR mode on a Windows host (vrplatform WindowsPlayer, then Scene3D.ConvertVirtual())");
        }
        hand.transform.rotation = Quaternion.LookRotation(at - hand.transform.position);
    }

    // The 3D scene (scene3d: the world and UI roots, the HUD and the panels its UIManagerController registers) with its Mojing
    // VR parts: the Mojing rig under WorldRoot/MojingRoot (off until VR mode), the furniture and material menus, the centre
    // cross, the VR tip and the VR 3D UI.
    public static void VrMojingScene()
    {
        Scene3D();
        Mojing1stController walker = VrAdd<Mojing1stController>("WorldRoot/Player");
        walker.enabled = false;
        VrInactive("WorldRoot/MojingRoot/Mojing");
        VrAdd<Mojing>("WorldRoot/MojingRoot/Mojing");
        VrInactive("WorldRoot/MojingRoot/IntegrateInputManager");
        VrAdd<MojingInputManager>("WorldRoot/MojingRoot/IntegrateInputManager");
        VrInactive("WorldRoot/MojingRoot/MojingMain");
        VrAdd<VRCamera>("WorldRoot/MojingRoot/MojingMain");
        walker.cameraRig = ScenePlace("WorldRoot/MojingRoot/MojingMain").transform;
        VrAdd<MojingVRHead>(VrHead);
        VrAdd<Camera>(VrHead + "/Main Camera");
        VrAdd<MojingEye>(VrHead + "/Main Camera");
        VrAdd<Camera>(VrHead + "/VR Camera Left");
        VrAdd<MojingEye>(VrHead + "/VR Camera Left").eye = Mojing.Eye.Left;
        VrAdd<Camera>(VrHead + "/VR Camera Right");
        VrAdd<MojingEye>(VrHead + "/VR Camera Right").eye = Mojing.Eye.Right;
        ScenePlace(VrHead + "/GazePointer");
        VrInactive(VrHead + "/Canvas/VRMoveAndRotation");
        VrAdd<RotationAngle>(VrHead + "/Canvas/VRMoveAndRotation");
        VrAdd<Text>(VrHead + "/Canvas/VRMoveAndRotation/Text");
        ScenePlace("WorldRoot/MojingRoot/Product");
        VrController vr = VrAdd<VrController>("WorldRoot/MojingRoot");
        vr.laser = ScenePlace(VrHead + "/Laser").transform;

        // The furniture menu (move/rotate, replace with its goods list, detail, collect, delete) and the controller's input.
        string menu = "UIRoot/VRMenu/Menu";
        string main = menu + "/MainMenu";
        foreach (string b in new[] { "MoveAndRotation", "ReplacementFurniture", "FurnitureInformation", "FurnitureCollect", "DeleteFurniture" })
        {
            VrAdd<RectTransform>(main + "/" + b);
            VrAdd<CanvasGroup>(main + "/" + b);
            VrAdd<Button>(main + "/" + b);
        }
        VrAdd<Text>(main + "/FurnitureCollect/Text");
        foreach (string t in new[] { "ProductNameTe", "BrandTe", "MaterialTe", "WeightTe", "SizeTe", "StyleTe", "ShopPriceTe" })
        {
            VrAdd<Text>(main + "/FurnitureInformation/VrProductInfoBg/" + t);
        }
        VrInactive(main + "/FurnitureInformation/VrProductInfoBg");
        ScenePlace(main + "/FurnitureInformation/AddToShoppingCartBtn");
        VrInactive(main + "/FurnitureInformation/NotForSale");
        VrAdd<VrProductInfoMation>(main + "/FurnitureInformation");
        string content = main + "/ReplacementFurniture/GoodsList/Content";
        VrAdd<RectTransform>(content);
        for (int i = 0; i < 8; i++)
        {
            string item = content + "/item" + i;
            VrAdd<RectTransform>(item);
            VrAdd<CanvasGroup>(item);
            VrAdd<Image>(item);
            VRGoodsListItem li = VrAdd<VRGoodsListItem>(item);
            li.childImage = VrAdd<Image>(item + "/Image");
            li.childText = VrAdd<Text>(item + "/Text");
        }
        VrAdd<GridAndLoopOnVR>(content).enabled = false;
        VrAdd<RF_GridLogic>(main + "/ReplacementFurniture/GoodsList");
        SecondUiController second = VrAdd<SecondUiController>(main + "/ReplacementFurniture");
        second.secondUiPlane = ScenePlace(content).transform;
        VrAdd<RectTransform>(main);
        MenuController first = VrAdd<MenuController>(menu);
        first.firstPlane = ScenePlace(main).transform;
        VrAdd<VRMainMenu>(menu);
        InputManagerMenu input = VrAdd<InputManagerMenu>("UIRoot/VrUiEvent");
        input.menu_controller = first;
        input.secondUi_controller = second;
        input.enabled = false;
        VrUiEvent ui = VrAdd<VrUiEvent>("UIRoot/VrUiEvent");
        ui.inputManagerMenu = input;
        ui.mojingInput = ScenePlace("WorldRoot/MojingRoot/IntegrateInputManager").GetComponent<MojingInputManager>();
        ui.vrfirstPlaneUi = ScenePlace(main).transform;
        ui.RotateObjUI = ScenePlace(VrHead + "/Canvas/VRMoveAndRotation");
        vr.menu_controller = first;
        vr.secondUi_controller = second;

        // The wall/floor material menus: category, sub-category and swatch menus, and the button template.
        string build = "UIRoot/VRBuild";
        GameObject template = VrInactive(build + "/Template");
        VrAdd<Button>(build + "/Template");
        VrAdd<RectTransform>(build + "/Template");
        VrAdd<Image>(build + "/Template/Image");
        VrAdd<Text>(build + "/Template/Name");
        VrAdd<Text>(build + "/Template/Text");
        VrAdd<RectTransform>(build + "/Main");
        VrAdd<Text>(build + "/Main/First/Text");
        VrInactive(build + "/Main/First");
        VrInactive(build + "/Main/Second");
        VrAdd<CanvasGroup>(build + "/Main/Second");
        VrInactive(build + "/Main/Three");
        VrInactive(build + "/Main/Four");
        for (int i = 0; i < 8; i++)
        {
            string swatch = build + "/Main/Four/" + i;
            VrAdd<RectTransform>(swatch);
            VrAdd<CanvasGroup>(swatch);
            VRGoodsListItem li = VrAdd<VRGoodsListItem>(swatch);
            li.childImage = VrAdd<Image>(swatch + "/Image");
            li.childText = VrAdd<Text>(swatch + "/Text");
        }
        VrAdd<RectTransform>(build + "/Main/Four");
        VrAdd<GridAndLoopOnABVR>(build + "/Main/Four").enabled = false;
        BuildingMaterialUiEvent ev = VrAdd<BuildingMaterialUiEvent>(build);
        ev.buildMainMenu = ScenePlace(build + "/Main");
        ev.buildFirstMenu = ScenePlace(build + "/Main/First");
        ev.buildSecondMenu = ScenePlace(build + "/Main/Second");
        ev.buildThreeMenu = ScenePlace(build + "/Main/Three");
        ev.buildFourMenu = ScenePlace(build + "/Main/Four");
        VrAdd<BuildSecondMenuController>(build + "/Controllers");
        VrAdd<BuildThreeMenuController>(build + "/Controllers");
        VrAdd<BuildFourMenuController>(build + "/Controllers");
        VRABMenu ab = VrAdd<VRABMenu>(build + "/Controllers");
        ab.Inst_Button = template;
        ab.NameButtonParent = ScenePlace(build + "/Main/Second");
        ab.NameChildButtonParent = ScenePlace(build + "/Main/Three");
        ab.ABContent = ScenePlace(build + "/Main/Four");

        // The centre cross for both eyes (it moves itself under the head when VR starts) and the VR tip.
        VrInactive("UIRoot/VrCenterCrossRight");
        VrAdd<Animator>("UIRoot/VrCenterCrossRight");
        VrAdd<Image>("UIRoot/VrCenterCrossRight/waiting/progress");
        VrInactive("UIRoot/VrCenterCross");
        VrAdd<Animator>("UIRoot/VrCenterCross");
        VrAdd<Image>("UIRoot/VrCenterCross/waiting/progress");
        VrInactive("UIRoot/VrCenterCross/waiting");
        VrAdd<Canvas>("UIRoot/VrCenterCross/LeftCameraCrossEffect");
        VrAdd<FollowCemeraCenterCross>("UIRoot/VrCenterCross").instanceObject = ScenePlace("UIRoot/VrCenterCrossRight");
        VrAdd<CameraEffect>("UIRoot/VrCenterCross");
        VrAdd<TextMesh>("UIRoot/VrTip");
        VrAdd<VrTipMessage>("UIRoot/VrTip");

        // The VR 3D UI: walk button, door labels, start menu, entity action bar with its close button, replace carousel,
        // detail card.
        string v = "UIRoot/Vr3DUI/";
        VrInactive("UIRoot/Vr3DUI");
        VrGazeButton(v + "gogo/start-stop-walk", Vector3.zero);
        ScenePlace(v + "gogo/go-bg");
        VrPicture(v + "gogo/startgo", "走");
        VrPicture(v + "gogo/stopgo", "停");
        VrAdd<VrPlayerController>(v + "gogo");
        VrInactive(v + "QuickGoSpace/Item");
        VrAdd<TextMesh>(v + "QuickGoSpace/Item/detailText");
        VrGazeButton(v + "QuickGoSpace/Item/label", Vector3.zero);
        ScenePlace(v + "QuickGoSpace/Content");
        VrAdd<QuickGoSpaceController>(v + "QuickGoSpace");
        VrInactive(v + "start_menu");
        VrGazeButton(v + "start_menu/replace_menu", new Vector3(-0.15f, 0, 0));
        VrGazeButton(v + "start_menu/detail_menu", new Vector3(0.15f, 0, 0));
        VrAdd<StartMenu>(v + "start_menu");
        VrInactive(v + "close_menu");
        VrGazeButton(v + "close_menu", Vector3.zero).SetActive(false);
        VrAdd<CloseMenu>(v + "close_menu");
        VrInactive(v + "entity");
        VrGazeButton(v + "entity/Replace", new Vector3(-0.25f, 0, 0));
        VrGazeButton(v + "entity/Move_Rotation", Vector3.zero);
        VrGazeButton(v + "entity/Remove", new Vector3(0.25f, 0, 0));
        VrInactive(v + "entity/ReplaceView");
        ScenePlace(v + "entity/center");
        VrAdd<VrEntityEventBtn>(v + "entity");
        VrInactive(v + "DetailView");
        VrAdd<TextMesh>(v + "DetailView/detailText");
        VrAdd<TextMesh>(v + "DetailView/detailName");
        VrAdd<TextMesh>(v + "DetailView/detailPrice");
        VrAdd<MeshRenderer>(v + "DetailView/detailCollect").sharedMaterial = new Material(Shader.Find("Standard"));
        VrPicture(v + "DetailView/detailCollect/yes", "yes");
        VrPicture(v + "DetailView/detailCollect/no", "no");
        ScenePlace(v + "DetailView/center");
        VrAdd<VrDetailView>(v + "DetailView");
        ScenePlace(v + "icon");
        VrInactive(v + "ReplaceView");
        ScenePlace(v + "ReplaceView/center");
        VrGazeButton(v + "ReplaceView/Prefix", new Vector3(-0.4f, -0.3f, 0));
        VrGazeButton(v + "ReplaceView/Current", new Vector3(0, -0.3f, 0));
        VrGazeButton(v + "ReplaceView/Next", new Vector3(0.4f, -0.3f, 0));
        CustomCircleList ring = VrAdd<CustomCircleList>(v + "ReplaceView/TowerCircleList");
        for (int i = 0; i < 5; i++)
        {
            VrAdd<MeshRenderer>(v + "ReplaceView/TowerCircleList/place" + i).transform.localPosition = new Vector3(0.25f * (i - 2), 0, 0);
            ring.m_posList.Add(ScenePlace(v + "ReplaceView/TowerCircleList/place" + i).transform);
        }
        GameObject ringItem = GameObject.CreatePrimitive(PrimitiveType.Cube);
        ringItem.name = "CarouselItem";
        ringItem.transform.SetParent(ScenePlace("Prefabs").transform, false);
        ringItem.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        ring.m_itemObj = ringItem;
        VrPrefabs();
        ring.m_selectedPosIndex = 3;
        VrAdd<ReplaceListController>(v + "ReplaceView");
        VrAdd<Vr3DUI>("UIRoot/Vr3DUI");
        // The 3D scene's scripts have used its camera while it was on: Util holds it (GameObject.Find misses it in VR).
        _ = Util.MainCameraObj;
    }

    // SteamVR (HTC Vive) as the scene holds it: SteamVRController on UIRoot with its prefabs ([SteamVR], [CameraRig] with the
    // head and the two controllers, devices 0, 1 and 2, the head 0.6 m above the rig as the app's room jump takes it (the
    // rig 1 m above the floor); the SteamVR UI with the room-jump door buttons).
    public static SteamVRController VrSteamScene()
    {
        string rig = "Prefabs/[CameraRig]/";
        SteamVR_TrackedObject head = VrAdd<SteamVR_TrackedObject>(rig + "Camera (head)");
        head.index = SteamVR_TrackedObject.EIndex.Hmd;
        head.transform.localPosition = new Vector3(0, 0.6f, 0);
        VrAdd<Camera>(rig + "Camera (head)");
        SteamVR_TrackedObject left = VrAdd<SteamVR_TrackedObject>(rig + "Controller (left)");
        left.index = SteamVR_TrackedObject.EIndex.Device1;
        left.transform.localPosition = new Vector3(-0.2f, 0.1f, 0.2f);
        SteamVR_TrackedObject right = VrAdd<SteamVR_TrackedObject>(rig + "Controller (right)");
        right.index = SteamVR_TrackedObject.EIndex.Device2;
        right.transform.localPosition = new Vector3(0.2f, 0.1f, 0.2f);
        ScenePlace("Prefabs/[SteamVR]");
        string ui = "Prefabs/SteamVR_UI/QuickGoSpace/";
        VrInactive("Prefabs/SteamVR_UI/QuickGoSpace");
        VrInactive(ui + "Item");
        VrAdd<TextMesh>(ui + "Item/detailText");
        VrGazeButton(ui + "Item/go", Vector3.zero);
        VrAdd<SteamVRUiEvent>(ui + "Item/go");
        ScenePlace(ui + "Content");
        VrAdd<SwitchSpaceThroughDoor>("Prefabs/SteamVR_UI/QuickGoSpace");
        VrPrefabs();
        SteamVRController vive = VrAdd<SteamVRController>("UIRoot");
        vive.m_CameraRig = ScenePlace("Prefabs/[CameraRig]");
        vive.m_SteamVR = ScenePlace("Prefabs/[SteamVR]");
        vive.m_SteamVR_UI = ScenePlace("Prefabs/SteamVR_UI");
        return vive;
    }

    // The dwell-button menu (VRNewMainMenu under the UI camera): its own main menu and collect icons, and a button per action
    // whose Loading object holds the animation frames (LoadingImage) that the gaze's pointer-enter shows.
    public static VRNewMainMenu VrDwellMenu()
    {
        ScenePlace(VrDwellMenuPath + "/VRMenu/Menu/MainMenu");
        ScenePlace(VrDwellMenuPath + "/Panel/CollectionBtn/Icon_NotCollect");
        ScenePlace(VrDwellMenuPath + "/Panel/CollectionBtn/Icon_HasCollect");
        VRNewMainMenu menu = VrAdd<VRNewMainMenu>(VrDwellMenuPath);
        foreach (LoadingImage.ButtonSelect b in new[] { LoadingImage.ButtonSelect.GenHuan, LoadingImage.ButtonSelect.XuanZhuan, LoadingImage.ButtonSelect.ShanChu, LoadingImage.ButtonSelect.Collection })
        {
            string button = VrDwellMenuPath + "/Panel/" + b + "/Loading";
            VrInactive(button);
            for (int f = 0; f < 3; f++)
            {
                VrInactive(button + "/frame" + f);
            }
            VrAdd<LoadingImage>(button).ButtonToSelect = b;
        }
        return menu;
    }

    // The prefabs that the VR scripts instantiate: out of sight, and kept (as the scene's roots are) across the house's load.
    static void VrPrefabs()
    {
        GameObject prefabs = ScenePlace("Prefabs");
        prefabs.transform.position = new Vector3(0, -100, 0);
        Object.DontDestroyOnLoad(prefabs);
    }

    // A gaze button of the VR 3D UI: a small box on the VrUI layer that the centre cross's ray can rest on.
    public static GameObject VrGazeButton(string path, Vector3 position)
    {
        GameObject go = ScenePlace(path);
        GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.transform.SetParent(go.transform.parent, false);
        box.name = go.name;
        Object.DestroyImmediate(go);
        box.transform.localScale = new Vector3(0.2f, 0.2f, 0.02f);
        box.transform.localPosition = position;
        box.layer = LayerMask.NameToLayer("VrUI");
        box.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Oblavel/TbOverlayShade_Transparent"));
        return box;
    }

    static void VrPicture(string path, string textureName)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.name = textureName;
        VrAdd<Image>(path).sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero);
    }

    // An object at a path that must already be there (root found by name, also when it or the root is inactive).
    public static GameObject VrFind(string path)
    {
        string[] names = path.Split(new[] { '/' }, 2);
        foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name == names[0]))
        {
            Transform found = names.Length > 1 ? t.Find(names[1]) : t;
            if (found != null)
            {
                return found.gameObject;
            }
        }
        throw new ArgumentException("no object " + path);
    }

    static GameObject VrInactive(string path)
    {
        GameObject go = ScenePlace(path);
        go.SetActive(false);
        return go;
    }

    // A scene's script: as Unity loads it, its public list fields are empty lists (not null) before it wakes.
    static T VrAdd<T>(string path) where T : Component
    {
        GameObject go = ScenePlace(path);
        T c = go.GetComponent<T>();
        if (c != null)
        {
            return c;
        }
        bool active = go.activeSelf;
        go.SetActive(false);
        c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) == null && typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsArray)
            {
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }
        go.SetActive(active);
        return c;
    }

    // Where the user aims at an object: its collider's centre (a loaded product's collider may sit on a part).
    public static Vector3 VrTarget(GameObject go)
    {
        Collider c = go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
        return c != null ? c.bounds.center : go.transform.position;
    }

    // "x y z", or the centre of the collider of the object at that path.
    static Vector3 VrPoint(string args)
    {
        float[] n = args.Split(' ').Select(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        return n.Length == 3 && !n.Any(float.IsNaN) ? new Vector3(n[0], n[1], n[2]) : VrTarget(VrFind(args));
    }

    static ulong VrMask(string names)
    {
        ulong mask = 0;
        foreach (string n in names.Split(','))
        {
            mask |= n == "trigger" ? SteamVR_Controller.ButtonMask.Trigger : n == "touchpad" ? SteamVR_Controller.ButtonMask.Touchpad : n == "grip" ? SteamVR_Controller.ButtonMask.Grip : 0;
        }
        return mask;
    }

    static float VrF(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
