// Test helper for area G: the start objects and the VR scene's objects that the VR jobs look up (rig, centre cross, menus,
// products, doors), and the devices reset to rest between tests.
using System;
using System.Collections;
using System.Reflection;
using MojingSample.CrossPlatformInput;
using MojingSample.CrossPlatformInput.MojingInput;
using Oblavel;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Vr
{
    public class VrScene : IDisposable
    {
        public const string Head = "WorldRoot/MojingRoot/MojingMain/MojingVrHead";
        public readonly Host Host;

        public VrScene()
        {
            Host = new Host();
            Rest();
            Bridge();
        }

        // The devices at rest and the VR session's shared state as at start (before and after each test).
        static void Rest()
        {
            foreach (string b in new[] { "OK", "Submit", "C", "MENU", "UP", "DOWN", "LEFT", "RIGHT", "CENTER" })
            {
                CrossPlatformInputManager.SetButton(b, false);
            }
            for (int i = 0; i < 4; i++)
            {
                SteamVR_Controller.SetState(i, 0, 0, Vector2.zero);
            }
            UtilParam.Me.VrMode = false;
            UtilParam.Me.channel = 0;
            UtilParam.Me.spaceName = 0;
            MenuController.buttonCurIndex = -1;
            SecondUiController.show_flag = false;
            FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
            SaveData.Button_DataVRAB.Clear();
            Util.SpecialEntity = null;
            Util.SpecialSubObj = null;
            Util.SceneRoot = null;
        }

        public void Dispose()
        {
            Host.Dispose();
            Rest();
        }

        // The object at a path, made with its missing parents.
        public static GameObject Place(string path)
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

        // A scene's script: as Unity loads it, its public list fields are empty lists (not null) before it wakes.
        public static T Add<T>(string path) where T : Component
        {
            GameObject go = Place(path);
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

        public static GameObject Inactive(string path)
        {
            GameObject go = Place(path);
            go.SetActive(false);
            return go;
        }

        // The first scene's start objects (as the Player makes them), pointed at the server stand-in; the UI manager comes
        // with the 3D scene (StartObjects), whose panels it registers.
        void Bridge()
        {
            new GameObject("TbServerBridge").AddComponent<TbServerBridge>();
            TbServerBridge.Singleton.Set_ServerIp(Host.Address);
            new GameObject("TbAssetsManager").AddComponent<TbAssetsManager>();
            new GameObject("WWWHelp").AddComponent<WWWHelp>();
            new GameObject("TbHomeBarNativeObj").AddComponent<TbHomeBarNativeObj>();
            new GameObject("OblavelEMObject").AddComponent<OblavelEMObject>();
            WWWHelp.ResourceIP = "http://" + Host.Address;
        }

        public void StartObjects()
        {
            new GameObject("UIManagerController").AddComponent<UIManagerController>();
        }

        public void LogIn(string phone = "13800000001", string password = "111111")
        {
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            TbServerBridge.Singleton.Tb_UserLogIn(phone, password);
            Host.Until(() => TbServerBridge.Singleton.P_IsUserLogIn);
        }

        // The world: the player with its 3D camera, and the Mojing rig (off until VR mode) under MojingRoot with VrController.
        public VrController World()
        {
            Add<CharacterController>("WorldRoot/Player");
            Add<Mojing1stController>("WorldRoot/Player").enabled = false;
            Add<Camera>("WorldRoot/Player/Camera").transform.localPosition = new Vector3(0, 1.6f, 0);
            Add<IOCcam>("WorldRoot/Player/Camera");
            Place("WorldRoot/EasyTouch");
            Place("WorldRoot/EntityRoot/Product");
            Inactive("WorldRoot/MojingRoot/Mojing");
            Add<Mojing>("WorldRoot/MojingRoot/Mojing");
            Inactive("WorldRoot/MojingRoot/IntegrateInputManager");
            Add<MojingInputManager>("WorldRoot/MojingRoot/IntegrateInputManager");
            Inactive("WorldRoot/MojingRoot/MojingMain");
            Add<VRCamera>("WorldRoot/MojingRoot/MojingMain");
            Add<MojingVRHead>(Head).transform.localPosition = new Vector3(0, 1.6f, 0);
            Add<Camera>(Head + "/Main Camera");
            Add<MojingEye>(Head + "/Main Camera");
            Add<Camera>(Head + "/VR Camera Left");
            Add<MojingEye>(Head + "/VR Camera Left").eye = Mojing.Eye.Left;
            Add<Camera>(Head + "/VR Camera Right");
            Add<MojingEye>(Head + "/VR Camera Right").eye = Mojing.Eye.Right;
            Place(Head + "/GazePointer");
            Inactive(Head + "/Canvas/VRMoveAndRotation");
            Add<RotationAngle>(Head + "/Canvas/VRMoveAndRotation");
            Add<Text>(Head + "/Canvas/VRMoveAndRotation/Text");
            Place("WorldRoot/MojingRoot/Product");
            Add<Camera>("UIRoot/UICamera");
            VrController vr = Add<VrController>("WorldRoot/MojingRoot");
            vr.laser = Place(Head + "/Laser").transform;
            return vr;
        }

        // The 3D scene panel (under the UI camera) with the parts that entering VR looks up.
        public Scene3D Scene3DPanel()
        {
            GameObject panel = Inactive("UIRoot/UICamera/Scene3D");
            Place("UIRoot/UICamera/Scene3D/ShuiYin");
            Add<Image>("UIRoot/UICamera/Scene3D/OpenDoor/Image");
            Place("UIRoot/UICamera/Scene3D/MsgBox/Scroller/Grid");
            Add<RectTransform>("UIRoot/UICamera/AddEntity/Tree");
            Add<TreeAnimator>("UIRoot/UICamera/AddEntity/Tree");
            Add<EditorTool>("UIRoot/UICamera/Scene3D/EditorTool");
            Scene3D scene = Add<Scene3D>("UIRoot/UICamera/Scene3D");
            panel.SetActive(true);
            return scene;
        }

        // The Mojing VR menus: the furniture menu (first level: move/rotate, replace, detail, collect, delete; second level: the
        // goods list), the controller's menu input, and the wall/floor material menus.
        public void Menus()
        {
            string menu = "UIRoot/VRMenu/Menu";
            string main = menu + "/MainMenu";
            foreach (string b in new[] { "MoveAndRotation", "ReplacementFurniture", "FurnitureInformation", "FurnitureCollect", "DeleteFurniture" })
            {
                Add<RectTransform>(main + "/" + b);
                Add<CanvasGroup>(main + "/" + b);
                Add<Button>(main + "/" + b);
            }
            Add<Text>(main + "/FurnitureCollect/Text");
            foreach (string t in new[] { "ProductNameTe", "BrandTe", "MaterialTe", "WeightTe", "SizeTe", "StyleTe", "ShopPriceTe" })
            {
                Add<Text>(main + "/FurnitureInformation/VrProductInfoBg/" + t);
            }
            Inactive(main + "/FurnitureInformation/VrProductInfoBg");
            Place(main + "/FurnitureInformation/AddToShoppingCartBtn");
            Inactive(main + "/FurnitureInformation/NotForSale");
            Add<VrProductInfoMation>(main + "/FurnitureInformation");
            string content = main + "/ReplacementFurniture/GoodsList/Content";
            Add<RectTransform>(content);
            for (int i = 0; i < 8; i++)
            {
                string item = content + "/item" + i;
                Add<RectTransform>(item);
                Add<CanvasGroup>(item);
                Add<Image>(item);
                VRGoodsListItem li = Add<VRGoodsListItem>(item);
                li.childImage = Add<Image>(item + "/Image");
                li.childText = Add<Text>(item + "/Text");
            }
            GridAndLoopOnVR grid = Add<GridAndLoopOnVR>(content);
            grid.enabled = false;
            Add<RF_GridLogic>(main + "/ReplacementFurniture/GoodsList");
            SecondUiController second = Add<SecondUiController>(main + "/ReplacementFurniture");
            second.secondUiPlane = Place(content).transform;
            Add<RectTransform>(main);
            MenuController first = Add<MenuController>(menu);
            first.firstPlane = Place(main).transform;
            Add<VRMainMenu>(menu);

            InputManagerMenu input = Add<InputManagerMenu>("UIRoot/VrUiEvent");
            input.menu_controller = first;
            input.secondUi_controller = second;
            input.enabled = false;
            VrUiEvent ui = Add<VrUiEvent>("UIRoot/VrUiEvent");
            ui.inputManagerMenu = input;
            ui.mojingInput = Place("WorldRoot/MojingRoot/IntegrateInputManager").GetComponent<MojingInputManager>();
            ui.vrfirstPlaneUi = Place(main).transform;
            ui.RotateObjUI = Place(Head + "/Canvas/VRMoveAndRotation");
            VrController.Me.menu_controller = first;
            VrController.Me.secondUi_controller = second;

            BuildingMenus();
        }

        // The wall/floor material menus: category (second), sub-category (three) and swatch (four) menus, and the button template.
        public void BuildingMenus()
        {
            string root = "UIRoot/VRBuild";
            GameObject template = Inactive(root + "/Template");
            Add<Button>(root + "/Template");
            Add<RectTransform>(root + "/Template");
            Add<Image>(root + "/Template/Image");
            Add<Text>(root + "/Template/Name");
            Add<Text>(root + "/Template/Text");
            Add<RectTransform>(root + "/Main");
            Add<Text>(root + "/Main/First/Text");
            Inactive(root + "/Main/First");
            Inactive(root + "/Main/Second");
            Add<CanvasGroup>(root + "/Main/Second");
            Inactive(root + "/Main/Three");
            Inactive(root + "/Main/Four");
            for (int i = 0; i < 8; i++)
            {
                string swatch = root + "/Main/Four/" + i;
                Add<RectTransform>(swatch);
                Add<CanvasGroup>(swatch);
                VRGoodsListItem li = Add<VRGoodsListItem>(swatch);
                li.childImage = Add<Image>(swatch + "/Image");
                li.childText = Add<Text>(swatch + "/Text");
            }
            Add<RectTransform>(root + "/Main/Four");
            Add<GridAndLoopOnABVR>(root + "/Main/Four").enabled = false;
            BuildingMaterialUiEvent ev = Add<BuildingMaterialUiEvent>(root);
            ev.buildMainMenu = Place(root + "/Main");
            ev.buildFirstMenu = Place(root + "/Main/First");
            ev.buildSecondMenu = Place(root + "/Main/Second");
            ev.buildThreeMenu = Place(root + "/Main/Three");
            ev.buildFourMenu = Place(root + "/Main/Four");
            Add<BuildSecondMenuController>(root + "/Controllers");
            Add<BuildThreeMenuController>(root + "/Controllers");
            Add<BuildFourMenuController>(root + "/Controllers");
            VRABMenu ab = Add<VRABMenu>(root + "/Controllers");
            ab.Inst_Button = template;
            ab.NameButtonParent = Place(root + "/Main/Second");
            ab.NameChildButtonParent = Place(root + "/Main/Three");
            ab.ABContent = Place(root + "/Main/Four");
        }

        // The whole Mojing VR scene with the start objects, entered through the 3D scene's VR button.
        public void EnterVr(bool withHouse = false)
        {
            Catalogue();
            Loading();
            World();
            Scene3D scene = Scene3DPanel();
            Menus();
            Cross();
            ThreeDUI();
            StartObjects();
            Host.Frames(2);
            Assert.NotNull(Util.MainCameraObj);
            if (withHouse)
            {
                House();
            }
            scene.ConvertVirtual();
            Host.Frames(2);
        }

        // The loading panel of the 3D scene (progress and spinner; it loads a room's channel).
        public static LoadingPanel Loading()
        {
            string p = "UIRoot/UICamera/LoadingPanel/";
            Place(p + "LoadingImg/Img0");
            Place(p + "background");
            Place(p + "Bg");
            Place(p + "Download/CancelDownload");
            Add<RectTransform>(p + "Download");
            Add<CanvasGroup>(p + "Download");
            Add<Text>(p + "Download/DownloadProgress/Value");
            Add<Text>(p + "Download/DownloadProgress/Detail");
            Add<Image>(p + "Download/DownloadProgress/ProgressBar1_bg");
            return Add<LoadingPanel>("UIRoot/UICamera/LoadingPanel");
        }

        // The 2D catalogue (MainLogic with its panels, and the AddEntity panel) that the VR replacement goes through.
        public static void Catalogue()
        {
            Add<RectTransform>("UIRoot/UICamera/AddEntity/MainButton");
            Place("UIRoot/UICamera/AddEntity/Mask");
            Add<AddEntity>("UIRoot/UICamera/AddEntity");
            string tree = "UIRoot/UICamera/AddEntity/MainLogic/Tree/";
            Add<Image>(tree + "SpaceName/Image/pic");
            Add<Button>(tree + "SpaceName/Image");
            foreach (string panel in new[] { "Goods", "Collect", "AB", "Brand" })
            {
                Place(tree + "TexturePanel_" + panel + "/TextureBG");
                Place(tree + "NamePanel_" + panel + "/BG/Grid");
            }
            Place(tree + "PicPanel_Brand/Grid");
            Add<MainLogic>("UIRoot/UICamera/AddEntity/MainLogic");
        }

        public static GameObject HouseProduct(string id)
        {
            TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToGet_AllProductsLists().Find(p => p.P_ID == id);
            return null == rep ? null : rep.P_MainAssetObject;
        }

        // The data of the design "Warm oak living" (work 31): its scene and products known (their bundle details read), nothing loaded.
        public void DesignData()
        {
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            TbAssetsManager.Singleton.AskToLoad_DesignSet("31");
            Assert.True(Host.Until(() => TbAssetsManager.Singleton.AskToGet_AllProductsLists() != null
                && TbAssetsManager.Singleton.AskToGet_AllProductsLists().TrueForAll(p => p.Pb_IsDataReady)));
        }

        // The design "Warm oak living" (work 31) loaded in 3D as the app loads it (loading panel, house scene, room 0's products).
        public void House()
        {
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            LoadingPanel.Me.ShowDownloadScenePanel();
            TbAssetsManager.Singleton.AskToLoad_DesignSet("31", true);
            Assert.True(Host.Until(() => GameObject.Find("house_501") != null));
            Host.Frames(5);
            TbAssetsManager.Singleton.AskTo_DownloadAndLoad_Products_InChannel(0, false, true);
            Assert.True(Host.Until(() => null != HouseProduct("101") && null != HouseProduct("101").GetComponent<BaseTag>()));
            Host.Frames(2);
        }

        // The centre cross (gaze cursor) for both eyes: animator, dwell progress, and the left-eye effect canvas that CameraEffect
        // copies for the right eye. Off until VR mode; it moves itself under the Mojing head when it wakes.
        public FollowCemeraCenterCross Cross()
        {
            Inactive("UIRoot/VrCenterCrossRight");
            Add<Animator>("UIRoot/VrCenterCrossRight");
            Add<Image>("UIRoot/VrCenterCrossRight/waiting/progress");
            Inactive("UIRoot/VrCenterCross");
            Add<Animator>("UIRoot/VrCenterCross");
            Add<Image>("UIRoot/VrCenterCross/waiting/progress");
            Inactive("UIRoot/VrCenterCross/waiting");
            Add<Canvas>("UIRoot/VrCenterCross/LeftCameraCrossEffect");
            FollowCemeraCenterCross cross = Add<FollowCemeraCenterCross>("UIRoot/VrCenterCross");
            cross.instanceObject = Place("UIRoot/VrCenterCrossRight");
            Add<CameraEffect>("UIRoot/VrCenterCross");
            return cross;
        }

        // A gaze button of the VR 3D UI: a small box on the VrUI layer that the centre cross's ray can rest on.
        public static GameObject GazeButton(string path, Vector3 position)
        {
            GameObject go = Place(path);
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

        public static Image Picture(string path, string textureName)
        {
            Image image = Add<Image>(path);
            Texture2D texture = new Texture2D(1, 1);
            texture.name = textureName;
            image.sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero);
            return image;
        }

        // The VR 3D UI (Vr3DUI): the walk button (gogo), the door labels (QuickGoSpace), the start menu (replace / detail),
        // the entity action bar (replace, move/rotate, remove) with its close button, the replace carousel and the detail card.
        // Its buttons sit on their menus; the code places the menus when they open.
        public static void ThreeDUI()
        {
            string ui = "UIRoot/Vr3DUI/";
            Inactive("UIRoot/Vr3DUI");
            GazeButton(ui + "gogo/start-stop-walk", Vector3.zero);
            Place(ui + "gogo/go-bg");
            Picture(ui + "gogo/startgo", "走");
            Picture(ui + "gogo/stopgo", "停");
            Add<VrPlayerController>(ui + "gogo");
            Inactive(ui + "QuickGoSpace/Item");
            Add<TextMesh>(ui + "QuickGoSpace/Item/detailText");
            GazeButton(ui + "QuickGoSpace/Item/label", Vector3.zero);
            Place(ui + "QuickGoSpace/Content");
            Add<QuickGoSpaceController>(ui + "QuickGoSpace");
            Inactive(ui + "start_menu");
            GazeButton(ui + "start_menu/replace_menu", new Vector3(-0.15f, 0, 0));
            GazeButton(ui + "start_menu/detail_menu", new Vector3(0.15f, 0, 0));
            Add<StartMenu>(ui + "start_menu");
            Inactive(ui + "close_menu");
            GazeButton(ui + "close_menu", Vector3.zero).SetActive(false);
            Add<CloseMenu>(ui + "close_menu");
            Inactive(ui + "entity");
            GazeButton(ui + "entity/Replace", new Vector3(-0.25f, 0, 0));
            GazeButton(ui + "entity/Move_Rotation", Vector3.zero);
            GazeButton(ui + "entity/Remove", new Vector3(0.25f, 0, 0));
            Inactive(ui + "entity/ReplaceView");
            Place(ui + "entity/center");
            Add<VrEntityEventBtn>(ui + "entity");
            Inactive(ui + "DetailView");
            Add<TextMesh>(ui + "DetailView/detailText");
            Add<TextMesh>(ui + "DetailView/detailName");
            Add<TextMesh>(ui + "DetailView/detailPrice");
            Add<MeshRenderer>(ui + "DetailView/detailCollect").sharedMaterial = new Material(Shader.Find("Standard"));
            Picture(ui + "DetailView/detailCollect/yes", "yes");
            Picture(ui + "DetailView/detailCollect/no", "no");
            Place(ui + "DetailView/center");
            Add<VrDetailView>(ui + "DetailView");
            Place(ui + "icon");
            Inactive(ui + "ReplaceView");
            Add<Vr3DUI>("UIRoot/Vr3DUI");
        }

        // The house's doors as the loaded scene holds them (Util.SceneRoot/men): a station trigger per room ("…default-<channel>",
        // layer DoorTrigger) and a door controller per door (layer DoorController, a box, and a button whose two persistent
        // targets name the rooms it joins, "…-<channel>").
        public static GameObject Doors()
        {
            GameObject house = Place("WorldRoot/House");
            Util.SceneRoot = house;
            foreach (int room in new[] { 0, 1, 2 })
            {
                GameObject station = Place("WorldRoot/House/men/door-default-" + room);
                station.layer = LayerMask.NameToLayer("DoorTrigger");
                station.transform.position = new Vector3(room * 4, 0, 6);
                station.transform.rotation = Quaternion.Euler(0, room * 90, 0);
            }
            Door("men_01", new Vector3(2, 1, 4), 0, 1);
            Door("men_02", new Vector3(4, 1, 2), 0, 2);
            return house;
        }

        static void Door(string name, Vector3 position, int roomA, int roomB)
        {
            GameObject door = Place("WorldRoot/House/men/" + name);
            door.layer = LayerMask.NameToLayer("DoorController");
            door.transform.position = position;
            door.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.2f);
            Button button = door.AddComponent<Button>();
            button.onClick.AddPersistentListener(Place("WorldRoot/House/rooms/room-" + roomA), "SetActive", true);
            button.onClick.AddPersistentListener(Place("WorldRoot/House/rooms/room-" + roomB), "SetActive", true);
        }

        // SteamVR (HTC Vive) as the scene holds it: SteamVRController on UIRoot with its prefabs ([SteamVR], [CameraRig] with
        // the two controllers and the head, the SteamVR UI with the room-jump door buttons). The devices: head 0, left 1, right 2.
        public const int LeftHand = 1;
        public const int RightHand = 2;

        public static SteamVRController SteamVr()
        {
            string rig = "Prefabs/[CameraRig]/";
            SteamVR_TrackedObject head = Add<SteamVR_TrackedObject>(rig + "Camera (head)");
            head.index = SteamVR_TrackedObject.EIndex.Hmd;
            head.transform.localPosition = new Vector3(0, 1.7f, 0);
            Add<Camera>(rig + "Camera (head)");
            SteamVR_TrackedObject left = Add<SteamVR_TrackedObject>(rig + "Controller (left)");
            left.index = SteamVR_TrackedObject.EIndex.Device1;
            left.transform.localPosition = new Vector3(-0.2f, 1.2f, 0.2f);
            SteamVR_TrackedObject right = Add<SteamVR_TrackedObject>(rig + "Controller (right)");
            right.index = SteamVR_TrackedObject.EIndex.Device2;
            right.transform.localPosition = new Vector3(0.2f, 1.2f, 0.2f);
            Place("Prefabs/[SteamVR]");
            string ui = "Prefabs/SteamVR_UI/QuickGoSpace/";
            Inactive("Prefabs/SteamVR_UI/QuickGoSpace");
            Inactive(ui + "Item");
            Add<TextMesh>(ui + "Item/detailText");
            GazeButton(ui + "Item/go", Vector3.zero);
            Add<SteamVRUiEvent>(ui + "Item/go");
            Place(ui + "Content");
            Add<SwitchSpaceThroughDoor>("Prefabs/SteamVR_UI/QuickGoSpace");
            Place("Prefabs").transform.position = new Vector3(0, -100, 0);
            SteamVRController vive = Add<SteamVRController>("UIRoot");
            vive.m_CameraRig = Place("Prefabs/[CameraRig]");
            vive.m_SteamVR = Place("Prefabs/[SteamVR]");
            vive.m_SteamVR_UI = Place("Prefabs/SteamVR_UI");
            return vive;
        }

        // A Vive controller's state as the headset reports it (taken up in a later frame): buttons pressed and touched, pad axis.
        public void Hand(int device, ulong pressed, ulong touched, Vector2 axis, int frames = 1)
        {
            SteamVR_Controller.SetState(device, pressed, touched, axis);
            Host.Frames(frames);
        }

        // The controller pointed at a world point.
        public static void Aim(SteamVR_TrackedObject hand, Vector3 at)
        {
            hand.transform.rotation = Quaternion.LookRotation(at - hand.transform.position);
        }

        // The replace carousel of the 3D UI (ReplaceView): Next / Current / Prefix gaze buttons and the ring of five places
        // (TowerCircleList) with its item prefab.
        public static ReplaceListController Carousel()
        {
            string view = "UIRoot/Vr3DUI/ReplaceView/";
            Inactive("UIRoot/Vr3DUI/ReplaceView");
            Place(view + "center");
            GazeButton(view + "Prefix", new Vector3(-0.4f, -0.3f, 0));
            GazeButton(view + "Current", new Vector3(0, -0.3f, 0));
            GazeButton(view + "Next", new Vector3(0.4f, -0.3f, 0));
            CustomCircleList ring = Add<CustomCircleList>(view + "TowerCircleList");
            for (int i = 0; i < 5; i++)
            {
                Add<MeshRenderer>(view + "TowerCircleList/place" + i).transform.localPosition = new Vector3(0.25f * (i - 2), 0, 0);
                ring.m_posList.Add(Place(view + "TowerCircleList/place" + i).transform);
            }
            GameObject item = GameObject.CreatePrimitive(PrimitiveType.Cube);
            item.name = "CarouselItem";
            item.transform.SetParent(Place("Prefabs").transform, false);
            item.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            ring.m_itemObj = item;
            ring.m_selectedPosIndex = 3;
            return Add<ReplaceListController>("UIRoot/Vr3DUI/ReplaceView");
        }

        // A piece of furniture as the scene holds it: a root with its tag (BaseTag, product id) and a mesh child with a collider.
        public static GameObject Product(string name, Vector3 position, string tag = "OnFloor", string id = "101")
        {
            GameObject root = Place("WorldRoot/SceneRoot/" + name);
            root.transform.position = position;
            root.tag = tag;
            BaseTag bt = Add<BaseTag>("WorldRoot/SceneRoot/" + name);
            bt.ID = id;
            bt.LayoutType = id == "104" ? 12 : 11;
            GameObject mesh = GameObject.CreatePrimitive(PrimitiveType.Cube);
            mesh.name = "mesh";
            mesh.transform.SetParent(root.transform, false);
            mesh.transform.localPosition = new Vector3(0, 0.5f, 0);
            root.transform.setGameObject_layer(LayerMask.NameToLayer("Entity"));
            return root;
        }

        // A floor (and walls) for rays to land on.
        public static GameObject Floor()
        {
            GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
            floor.name = "Floor";
            floor.transform.SetParent(Place("WorldRoot/SceneRoot").transform, false);
            floor.transform.localScale = new Vector3(20, 0.1f, 20);
            floor.transform.position = new Vector3(0, -0.05f, 0);
            floor.layer = LayerMask.NameToLayer("Floor");
            return floor;
        }

        // The head (the Mojing SDK sets it from the headset's sensors): pitch down > 0, yaw to the right > 0.
        public static void Look(float pitch, float yaw)
        {
            Place(Head).transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        }

        // The head turned so that the gaze (and the controller's laser under it) points at a collider's centre.
        public static void LookAt(Collider target)
        {
            Transform head = Place(Head).transform;
            head.rotation = Quaternion.LookRotation(target.bounds.center - head.position);
        }

        // The user keeps the gaze on a collider (the head follows it while it moves) for some frames.
        public void Gaze(GameObject target, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                LookAt(target.GetComponent<Collider>());
                Host.Frames(1);
            }
        }

        // The gaze rests on a VR UI button until the cross's focus animation ends (the engine's animation event).
        public void GazeComplete(GameObject button)
        {
            Gaze(button, 3);
            AnimationEnds(FollowCemeraCenterCross.Me.gameObject, "WalkFocus");
            Host.Frames(2);
        }

        public static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Input.SetKey(key, false);
        }

        // A Mojing controller button pressed and released over a few frames (the SDK reports it in later frames).
        public void Button(string name)
        {
            CrossPlatformInputManager.SetButton(name, true);
            Host.Frames(2);
            CrossPlatformInputManager.SetButton(name, false);
            Host.Frames(2);
        }

        // The animation event at the end of an animator clip, as the engine sends it to the object's scripts.
        public static void AnimationEnds(GameObject go, string clip)
        {
            go.SendMessage("CompleteAnimation", clip);
        }
    }
}
