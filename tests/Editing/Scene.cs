// Test helper for the editing jobs: the start objects, the world roots Util finds by path (player, camera, touch, gizmos),
// house 501 loaded through the asset manager with the rooms its scene holds built under the loaded root, and products
// loaded through the asset manager and shaped as their prefab would be. Touch and mouse are played through EasyTouch/Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Oblavel;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tests.Editing
{
    public sealed class Scene : IDisposable
    {
        public readonly Host Host;
        public readonly TbServerBridge Bridge;
        public GameObject House;
        readonly StringWriter m_Out = new StringWriter();
        readonly TextWriter m_Console = Console.Out;

        public Scene(bool house = true)
        {
            Host = new Host();
            Console.SetOut(m_Out);
            Fresh(typeof(TSingleton<UtilParam>));
            Fresh(typeof(TSingleton<CombineUtil>));
            Fresh(typeof(TSingleton<FingerManager>));
            Fresh(typeof(TSingletonX<UtilGlobalEvent>));
            Fresh(typeof(TSingletonX<UtilGlobalTimer>));
            EasyTouch.SetEnabled(true);
            EntityTapMe.lastSelect = null;
            Util.SpecialEntity = null;
            Util.SpecialSubObj = null;
            new GameObject("UIManagerController").AddComponent<UIManagerController>();
            Bridge = new GameObject("TbServerBridge").AddComponent<TbServerBridge>();
            new GameObject("TbAssetsManager").AddComponent<TbAssetsManager>();
            new GameObject("WWWHelp").AddComponent<WWWHelp>();
            new GameObject("TbHomeBarNativeObj").AddComponent<TbHomeBarNativeObj>();
            Bridge.Set_ServerIp(Host.Address);
            WWWHelp.ResourceIP = "http://" + Host.Address;
            Until(() => Bridge.P_IsServerBridgeInit);
            HearFirst(typeof(TbProduct_Rep_Obj), "_on_TbProduct_Rep_Obj_LoadAsset_Completed", new TbProduct_Rep_Obj.On_TbProduct_Rep_Obj_LoadAsset_Completed(OnProductLoaded));
            Screen.SetResolution(1920, 1080, true);
            World();
            if (house)
            {
                HearFirst(typeof(TbEmptyScene_Rep_Obj), "_on_TbEmptyScene_Rep_Obj_LoadScene_Completed", new On_TbEmptyScene_Rep_Obj_LoadScene_Completed(OnHouseLoaded));
                TbAssetsManager.Singleton.AskToLoad_EmptyScene("501", true);
                Until(() => House != null && TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj() != null);
                Frames(2);
            }
        }

        // The scene's own content comes with the load: its handler goes before any the app (or an earlier test) added.
        static void HearFirst(Type type, string staticEvent, Delegate handler)
        {
            FieldInfo f = type.GetField(staticEvent, BindingFlags.Static | BindingFlags.NonPublic);
            f.SetValue(null, Delegate.Combine(handler, (Delegate)f.GetValue(null)));
        }

        static void Fresh(Type singleton)
        {
            FieldInfo f = singleton.GetField("ms_instance", BindingFlags.NonPublic | BindingFlags.Static);
            f.SetValue(null, null);
            MethodInfo create = singleton.GetMethod("CreateSingleton");
            if (create != null)
            {
                create.Invoke(null, null);
            }
        }

        public bool Until(Func<bool> condition)
        {
            return Host.Until(condition);
        }

        public void Frames(int n)
        {
            Host.Frames(n);
        }

        public static Camera Camera
        {
            get { return Util.MainCamera; }
        }

        // The world roots as the 3D scene holds them: WorldRoot/Player (CharacterController, tag Player) with its Camera
        // (MainCamera, occlusion and colour effect) 1.6 m up, WorldRoot/EasyTouch, the move gizmo WorldRoot/TranController
        // and the rotate gizmo WorldRoot/RotationController (handles on layer MoveController), WorldRoot/EntityRoot/Product
        // and UIRoot.
        static void World()
        {
            GameObject world = new GameObject("WorldRoot");
            GameObject player = Child(world, "Player");
            player.tag = "Player";
            player.AddComponent<CharacterController>();
            player.transform.position = new Vector3(0f, 0f, -2f);
            GameObject camera = Child(player, "Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<IOCcam>();
            camera.AddComponent<AmplifyColorEffect>();
            camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            Child(world, "EasyTouch").AddComponent<EasyTouch>();
            GameObject tran = Child(world, "TranController");
            foreach (string handle in new[] { "Move", "X", "Y", "Z", "Rotation" })
            {
                GameObject h = Cube(tran, handle, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
                h.layer = LayerMask.NameToLayer("MoveController");
                Child(h, "render").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            GameObject rotation = Child(world, "RotationController");
            foreach (string handle in new[] { "Forward", "Left", "Right" })
            {
                Cube(rotation, handle, Vector3.zero, new Vector3(0.2f, 0.05f, 0.2f)).layer = LayerMask.NameToLayer("MoveController");
            }
            Child(Child(world, "EntityRoot"), "Product");
            Child(new GameObject("UIRoot"), "UICamera").AddComponent<Camera>();
        }

        // The rooms of house 501's scene, shaped under its loaded root when the load completes (before the asset manager maps
        // the scene's re-skinnable targets Rooms/Living/Wall, Floor, Curtain): the bundle's placeholders take their places and
        // sizes and the rest of the rooms is added. Living room 6 x 6 m around the origin, tag 客厅; dining room 3 x 6 m west
        // of it, tag 餐厅 (one north wall runs along both); bedroom 6 x 6 m east of it, tag 主卧; walls 0.1 m thick and 2.8 m high with their up axis facing into the room; as the
        // house's export holds them, every surface's local forward is world up (floors and ceiling face -z with their up axis).
        void OnHouseLoaded(TbEmptyScene_Rep_Obj scene, bool downloadOnly, bool loaded)
        {
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= OnHouseLoaded;
            House = scene.P_MainAssetObject;
            Rooms(House);
            Util.SceneRoot = House;
            TapComponents(House);
        }

        public static void Rooms(GameObject house)
        {
            Floor(house, "Rooms/Living/Floor", "客厅", new Vector3(0f, 0f, 0f), 6f);
            Floor(house, "Rooms/Dining/Floor", "餐厅", new Vector3(-4.5f, 0f, 0f), 3f);
            Floor(house, "Rooms/Bedroom/Floor", "主卧", new Vector3(6f, 0f, 0f), 6f);
            Wall(house, "Rooms/Living/Wall", new Vector3(-1.5f, 1.4f, 3f), Vector3.back, 9f, "客厅");
            Wall(house, "Rooms/Living/WallSouth", new Vector3(0f, 1.4f, -3f), Vector3.forward, 6f, "客厅");
            Wall(house, "Rooms/Living/WallEast", new Vector3(3f, 1.4f, 0f), Vector3.left, 6f, "客厅");
            Wall(house, "Rooms/Dining/WallSouth", new Vector3(-4.5f, 1.4f, -3f), Vector3.forward, 3f, "餐厅");
            Wall(house, "Rooms/Dining/WallWest", new Vector3(-6f, 1.4f, 0f), Vector3.right, 6f, "餐厅");
            Wall(house, "Rooms/Bedroom/WallNorth", new Vector3(6f, 1.4f, 3f), Vector3.back, 6f, "主卧");
            Wall(house, "Rooms/Bedroom/WallSouth", new Vector3(6f, 1.4f, -3f), Vector3.forward, 6f, "主卧");
            Wall(house, "Rooms/Bedroom/WallEast", new Vector3(9f, 1.4f, 0f), Vector3.left, 6f, "主卧");
            GameObject ceiling = Cube(house, "Rooms/Living/Ceiling", new Vector3(1.5f, 2.85f, 0f), Vector3.one);
            ceiling.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.back);
            ceiling.transform.localScale = new Vector3(15f, 6f, 0.1f);
            ceiling.layer = LayerMask.NameToLayer("Ceiling");
            Door(house);
            Marker(house, "sofa", new Vector3(0f, 0f, 2.2f), 180f, 9, 11);
            Marker(house, "table", new Vector3(0f, 0f, 0.8f), 180f, 9, 12);
            Marker(house, "tv", new Vector3(0f, 0f, -2.6f), 0f, 9, 13);
            Marker(house, "lamp", new Vector3(0f, 2.8f, 0.5f), 0f, 9, 15);
            Marker(house, "bed", new Vector3(6f, 0f, 2f), 180f, 15, 21);
            GameObject curtain = Cube(house, "Rooms/Living/Curtain", new Vector3(0f, 1.4f, -2.9f), Vector3.one);
            curtain.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
            curtain.transform.localScale = new Vector3(2f, 0.05f, 2.6f);
            curtain.layer = LayerMask.NameToLayer("Curtain");
        }

        // The door between living room and bedroom (east wall, z = -2): the door itself (layer DoorController) and a stand
        // zone on each side (layer DoorTrigger, named after its room's channel), linked through their buttons' scene-set
        // persistent targets: each zone names the door, the door names both zones.
        static void Door(GameObject house)
        {
            GameObject door = Cube(house, "men/door-0", new Vector3(3f, 1f, -2f), new Vector3(0.1f, 2f, 1f));
            door.layer = LayerMask.NameToLayer("DoorController");
            GameObject living = Zone(house, "men/zhandian-0", new Vector3(2.4f, 0f, -2f), 270f);
            GameObject bedroom = Zone(house, "men/zhandian-2", new Vector3(3.6f, 0f, -2f), 90f);
            Button link = door.AddComponent<Button>();
            link.onClick.AddPersistentListener(living, "SetActive", true);
            link.onClick.AddPersistentListener(bedroom, "SetActive", true);
            living.AddComponent<Button>().onClick.AddPersistentListener(door, "SetActive", true);
            bedroom.AddComponent<Button>().onClick.AddPersistentListener(door, "SetActive", true);
        }

        static GameObject Zone(GameObject house, string path, Vector3 position, float rotY)
        {
            GameObject zone = Cube(house, path, position, Vector3.one);
            zone.transform.rotation = Quaternion.Euler(0f, rotY, 0f);
            zone.transform.localScale = new Vector3(1.2f, 2f, 1f);
            BoxCollider box = zone.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.isTrigger = true;
            zone.layer = LayerMask.NameToLayer("DoorTrigger");
            return zone;
        }

        // A layout marker of the scene (TbSceneMarkers): a spot for products of the given categories in a room (space id).
        static void Marker(GameObject house, string name, Vector3 position, float rotY, int spaceName, params int[] categories)
        {
            GameObject marker = Child(house, "TbSceneMarkers/" + name);
            marker.transform.position = position;
            marker.transform.rotation = Quaternion.Euler(0f, rotY, 0f);
            marker.AddComponent<ProductMarkerInfo>().SetUpSelf(1, spaceName, UtilToolFunction.tag_to_channel(((BaseTag.spaceNameTag)spaceName).ToString()), 0, new List<int>(categories));
        }

        static GameObject Floor(GameObject house, string path, string room, Vector3 center, float width)
        {
            GameObject floor = Cube(house, path, center + new Vector3(0f, -0.05f, 0f), Vector3.one);
            floor.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.back);
            floor.transform.localScale = new Vector3(width, 6f, 0.1f);
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.tag = room;
            return floor;
        }

        static GameObject Wall(GameObject house, string path, Vector3 center, Vector3 inward, float length, string room)
        {
            GameObject wall = Cube(house, path, center, Vector3.one);
            wall.transform.rotation = Quaternion.LookRotation(Vector3.up, inward);
            wall.transform.localScale = new Vector3(length, 0.1f, 2.8f);
            wall.layer = LayerMask.NameToLayer("Wall");
            wall.tag = room;
            return wall;
        }

        // What LoadingPanel adds to the house when the scene is in (job C4): tap components by layer, the layout on the markers.
        static void TapComponents(GameObject house)
        {
            house.transform.Find("TbSceneMarkers").gameObject.AddComponent<IntelligenceLayout>();
            foreach (BoxCollider c in house.GetComponentsInChildren<BoxCollider>())
            {
                int layer = c.gameObject.layer;
                if (layer == LayerMask.NameToLayer("Wall"))
                {
                    c.gameObject.AddComponent<WallTapMe>();
                }
                else if (layer == LayerMask.NameToLayer("Floor"))
                {
                    c.gameObject.AddComponent<FloorTapMe>();
                }
                else if (layer == LayerMask.NameToLayer("Ceiling"))
                {
                    c.gameObject.AddComponent<CeilingTapMe>();
                }
                else if (layer == LayerMask.NameToLayer("DoorTrigger"))
                {
                    c.gameObject.AddComponent<DoorTrigger>();
                }
                else if (layer == LayerMask.NameToLayer("Curtain"))
                {
                    c.gameObject.AddComponent<CurtainTapMe>();
                }
            }
        }

        public static GameObject Child(GameObject parent, string path)
        {
            Transform t = parent == null ? null : parent.transform;
            GameObject go = null;
            foreach (string name in path.Split('/'))
            {
                Transform next = t == null ? null : t.Find(name);
                go = next != null ? next.gameObject : new GameObject(name);
                if (next == null && t != null)
                {
                    go.transform.SetParent(t, false);
                }
                t = go.transform;
            }
            return go;
        }

        public static GameObject Cube(GameObject parent, string path, Vector3 position, Vector3 size)
        {
            GameObject holder = Child(parent, path);
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            foreach (Component c in cube.GetComponents<Component>())
            {
                if (!(c is Transform) && !Array.Exists(holder.GetComponents<Component>(), x => x.GetType() == c.GetType()))
                {
                    holder.AddComponent(c.GetType());
                }
            }
            holder.GetComponent<MeshFilter>().sharedMesh = cube.GetComponent<MeshFilter>().sharedMesh;
            holder.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            UnityEngine.Object.DestroyImmediate(cube);
            holder.transform.position = position;
            holder.transform.localScale = size;
            return holder;
        }

        // What a product's bundle holds, by product id: the placement tag, the box size (pivot at the bottom), type and the
        // parts whose material can change (named "<part>_<index>").
        public struct ModelInfo
        {
            public string Tag;
            public Vector3 Size;
            public BaseTag.typeNameTag Type;
            public string[] Parts;
        }

        public readonly Dictionary<string, ModelInfo> Models = new Dictionary<string, ModelInfo>();

        // Heard first (before any app handler): a loaded placeholder takes its prefab's shape and tag, and what LoadingPanel's
        // load handler gives a product (BaseTag, layer Entity, tap components).
        void OnProductLoaded(TbProduct_Rep_Obj rep, bool downloadOnly, bool loaded)
        {
            ModelInfo model;
            if (rep.P_MainAssetObject == null || !Models.TryGetValue(rep.P_ID, out model))
            {
                return;
            }
            Shape(rep.P_MainAssetObject, model.Tag, model.Size);
            foreach (string part in model.Parts ?? new string[0])
            {
                Cube(rep.P_MainAssetObject, part, rep.P_MainAssetObject.transform.position, Vector3.one).transform.localScale = Vector3.one;
            }
            BaseTag bt = rep.P_MainAssetObject.GetComponent<BaseTag>() ?? rep.P_MainAssetObject.AddComponent<BaseTag>();
            bt.ID = rep.P_ID;
            bt.typeName = model.Type;
            bt.channel = (byte)rep.P_Channel;
            bt.spaceName = (BaseTag.spaceNameTag)rep.P_SpaceName;
            CoreUtility.setGameObject_layer(rep.P_MainAssetObject.transform, LayerMask.NameToLayer("Entity"));
            UtilToolFunction.AddFingerEvent(rep.P_MainAssetObject);
        }

        public void Model(string id, string tag, Vector3 size, BaseTag.typeNameTag type = BaseTag.typeNameTag.Untagged, params string[] parts)
        {
            Models[id] = new ModelInfo { Tag = tag, Size = size, Type = type, Parts = parts };
        }

        // A product added to the scene through the asset manager (as the catalogue does), once loaded.
        public TbProduct_Rep_Obj Product(string id, string tag, Vector3 position, float rotY, Vector3 size,
            BaseTag.typeNameTag type = BaseTag.typeNameTag.Untagged, int channel = 0, int spaceName = 9, int layoutType = 0)
        {
            ModelInfo known;
            Model(id, tag, size, type, Models.TryGetValue(id, out known) ? known.Parts : null);
            TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToAdd_NewProduct(id, spaceName, channel, position, new Vector3(0f, rotY, 0f), true);
            Until(() => rep.P_MainAssetObject != null);
            rep.P_LayoutType = layoutType;
            rep.P_MainAssetObject.GetComponent<BaseTag>().LayoutType = layoutType;
            return rep;
        }

        // The product prefab's shape and placement tag on a loaded placeholder.
        public static void Shape(GameObject model, string tag, Vector3 size)
        {
            model.tag = tag;
            Mesh mesh = new Mesh();
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? 0f : 1f, (i & 4) == 0 ? -0.5f : 0.5f);
            }
            mesh.vertices = corners;
            mesh.name = model.name;
            model.GetComponent<MeshFilter>().sharedMesh = mesh;
            BoxCollider box = model.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.size = Vector3.one;
            model.transform.localScale = size;
        }

        // The 3D scene's HUD that the edit jobs look up: Scene3D with its edit toolbar (EditorTool and its buttons), the
        // comment box, the rotation dial, and the add-furniture panel's tree.
        public Scene3D Hud()
        {
            GameObject ui = Child(Util.UIRootObject, "UICamera");
            GameObject add = Child(ui, "AddEntity");
            Child(add, "Tree").AddComponent<RectTransform>();
            add.transform.Find("Tree").gameObject.AddComponent<TreeAnimator>();
            Child(add, "Tree/SpaceName/Text").AddComponent<Text>();
            add.AddComponent<AddEntity>();
            GameObject hud = Child(ui, "Scene3D");
            foreach (string button in new[] { "Remove", "Replace", "Add", "Detail", "combine", "un-combine", "size", "OneKeyLayout" })
            {
                Child(hud, "EditorTool/" + button).SetActive(false);
            }
            Child(hud, "EditorTool/Comment/Text").AddComponent<Text>();
            Child(hud, "EditorTool/Comment").SetActive(false);
            Child(hud, "MsgBox/Scroller/Grid").AddComponent<RectTransform>();
            Child(hud, "MsgBox/UpText").AddComponent<Text>();
            Child(hud, "RotationUICircle").SetActive(false);
            Child(hud, "ShuiYin");
            GameObject open = Child(hud, "OpenDoor");
            DoorLogic door = open.AddComponent<DoorLogic>();
            open.AddComponent<Button>().onClick.AddListener(door.OpenDoor);
            open.SetActive(false);
            Scene3D scene3D = hud.AddComponent<Scene3D>();
            hud.transform.Find("EditorTool").gameObject.AddComponent<EditorTool>();
            Frames(1);
            return scene3D;
        }

        // LoadingPanel refuses a room load within 2 s of the last one (the first counts from start): a user is never that quick.
        public static void AfterStartUp()
        {
            while (Time.realtimeSinceStartup < 2.1f)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
        {
            if ((expected - actual).magnitude > tolerance)
            {
                throw new Xunit.Sdk.XunitException("expected " + F(expected) + " but was " + F(actual));
            }
        }

        static string F(Vector3 v)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F4}, {1:F4}, {2:F4})", v.x, v.y, v.z);
        }

        public static void Near(float expected, float actual, float tolerance = 0.001f)
        {
            if (Mathf.Abs(expected - actual) > tolerance)
            {
                throw new Xunit.Sdk.XunitException("expected " + expected + " but was " + actual);
            }
        }

        // The loading overlay (LoadingPanel and the children its Awake finds) and the tip it shows messages in.
        public static LoadingPanel Loading()
        {
            Child(UIManagerController.Me.gameObject, "UI/EffectMessageTip/Text").AddComponent<Text>();
            GameObject go = Child(Util.UIRootObject, "UICamera/LoadingPanel");
            for (int i = 0; i < 3; i++)
            {
                Child(go, "LoadingImg/" + i);
            }
            Child(go, "background");
            Child(go, "Download/DownloadProgress/Value").AddComponent<Text>();
            Child(go, "Download/DownloadProgress/Detail").AddComponent<Text>();
            Child(go, "Download/DownloadProgress/ProgressBar1_bg").AddComponent<Image>();
            Child(go, "Download").AddComponent<RectTransform>();
            Child(go, "Download").AddComponent<CanvasGroup>();
            return go.AddComponent<LoadingPanel>();
        }

        // The catalogue (MainLogic) on the add-furniture panel, with the panel's tree of lists it looks up at start.
        public MainLogic Logic()
        {
            GameObject add = AddEntity.Me.gameObject;
            foreach (string path in new[] { "Tree/TexturePanel_Goods/TextureBG", "Tree/NamePanel_Goods/BG/Grid", "Tree/TexturePanel_Collect/TextureBG",
                "Tree/NamePanel_Collect/BG/Grid", "Tree/TexturePanel_AB/TextureBG", "Tree/NamePanel_AB/BG/Grid", "Tree/NamePanel_Brand/BG/Grid",
                "Tree/TexturePanel_Brand/TextureBG", "Tree/PicPanel_Brand/Grid" })
            {
                Child(add, path);
            }
            Child(add, "Tree/SpaceName/Image/pic").AddComponent<Image>();
            Child(add, "Tree/SpaceName/Image").AddComponent<Button>();
            Child(add, "MainButton").AddComponent<RectTransform>();
            MainLogic main = add.AddComponent<MainLogic>();
            Frames(1);
            return main;
        }

        // The add-furniture catalogue's goods grid (Furniture tab) under AddEntity/Tree, one draggable cell per "id[:category]"
        // with the catalogue's data for it (MainLogic.FBX_DataGoods, as the goods list request fills it).
        public ScrollViewDrag Catalogue(params string[] goodsIds)
        {
            MainLogic main = Logic();
            GameObject add = AddEntity.Me.gameObject;
            add.AddComponent<Canvas>();
            Child(add, "InstanceGameObject").AddComponent<RectTransform>();
            Child(add, "SideBar").AddComponent<SideBarMenuButtonController>().ClickStateButton = SideBarMenuButtonController.StateButton.Furniture;
            GameObject panel = Child(add, "Tree/TexturePanel_Goods");
            panel.SetActive(true);
            panel.AddComponent<RectTransform>();
            panel.AddComponent<ScrollRect>();
            GameObject grid = Child(panel, "TextureBG");
            grid.SetActive(true);
            grid.AddComponent<RectTransform>();
            grid.AddComponent<GridAndLoopOnGoods>();
            for (int i = 0; i < goodsIds.Length; i++)
            {
                string[] idAndCategory = goodsIds[i].Split(':');
                FBXData data = new FBXData();
                data.info = new TbProductInfoBase(idAndCategory[0], "goods " + idAndCategory[0], string.Empty, "0", i);
                data.ChildID = idAndCategory.Length > 1 ? idAndCategory[1] : "12";
                main.FBX_DataGoods.Add(data);
                GameObject cell = Child(grid, i.ToString());
                cell.AddComponent<RectTransform>();
                cell.transform.localPosition = new Vector3(50f + 100f * i, -50f, 0f);
                cell.AddComponent<Button>();
                Child(cell, "Image").AddComponent<Image>();
                cell.AddComponent<DragInstanceButton>();
            }
            ScrollViewDrag drag = panel.AddComponent<ScrollViewDrag>();
            Frames(1);
            return drag;
        }

        // The wall/curtain material panel: the guidance (finished), the dimmed background, the cancel buttons with their tiling
        // sliders, and the material grid with one swatch cell per material bundle id (MainLogic.Mat_Data, as the list request
        // fills it); answers the swatch cells.
        public ShowColorMatButton[] MaterialPanel(params string[] abIds)
        {
            new GameObject("GuidancePanel").AddComponent<GuidancePanel>();
            Child(UIManagerController.Me.gameObject, "UICamera/WallBg").SetActive(false);
            Scene3D hud = Scene3D.Me;
            foreach (string name in new[] { "WallCancelSelectBtn", "CurtainSelectBtn" })
            {
                GameObject cancel = Child(hud.gameObject, name);
                cancel.AddComponent<Button>();
                Child(cancel, "Slider").AddComponent<Slider>().value = 1f;
            }
            MainLogic main = MainLogic.Instance != null ? MainLogic.Instance : Logic();
            GameObject grid = Child(AddEntity.Me.gameObject, "Tree/TexturePanel_AB/TextureBG");
            grid.SetActive(true);
            grid.transform.parent.gameObject.SetActive(true);
            grid.AddComponent<GridAndLoopOnAB>().enabled = false;
            ShowColorMatButton[] cells = new ShowColorMatButton[abIds.Length];
            for (int i = 0; i < abIds.Length; i++)
            {
                MatData data = new MatData();
                data.info = new TbMattOrTexABBasicInfo(abIds[i], "material " + abIds[i], string.Empty);
                main.Mat_Data.Add(data);
                GameObject cell = Child(grid, "mat" + i);
                cell.transform.localPosition = new Vector3(50f + 100f * i, -50f, 0f);
                cell.AddComponent<Image>();
                cells[i] = cell.AddComponent<ShowColorMatButton>();
            }
            Frames(1);
            return cells;
        }

        // The screen point where the main camera sees a world point.
        public static Vector2 ScreenOf(Vector3 world)
        {
            return Camera.WorldToScreenPoint(world);
        }

        // The mouse at the screen point of a world point, button held or not, for one frame.
        public void Mouse(Vector3 world, bool held)
        {
            Input.SetMouse(ScreenOf(world), held);
            Frames(1);
        }

        public static Gesture Tap(Vector3 world)
        {
            return EasyTouch.RaiseSimpleTap(ScreenOf(world));
        }

        public static PointerEventData Pointer(Vector2 position)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = position;
            data.pressPosition = position;
            return data;
        }

        public void Dispose()
        {
            TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= OnHouseLoaded;
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnProductLoaded;
            Console.SetOut(m_Console);
            Host.Dispose();
        }
    }
}
