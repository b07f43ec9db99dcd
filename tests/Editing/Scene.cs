// Test helper for the editing jobs: the app started as the Player starts it, the 3D scene as the Player's `scene3d` places
// it, and house 501 loaded the way a user loads it (TbServerBridge.TbCommand_To_Load_Scene, the house and its products from
// the server stand-in's bundles). Touch, mouse and the UI pointer are played through the Player's device code.
using System;
using System.IO;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tests.Editing
{
    /// <summary>
    /// One fresh app with house 501 loaded for each test. Dispose gives back the console and the
    /// host.
    /// </summary>
    public sealed class Scene : IDisposable
    {
        public readonly Host Host;
        readonly StringWriter m_Out = new StringWriter();
        /// <summary>
        /// Taken when the object is built, before the constructor sends Console to m_Out, so
        /// Dispose can restore it.
        /// </summary>
        readonly TextWriter m_Console = Console.Out;

        public Scene(bool house = true)
        {
            Host = new Host();
            Console.SetOut(m_Out);
            EasyTouch.SetEnabled(true);
            Program.Start(Host.Address, false);
            // The bridge must be initialised before `scene3d` runs and before any load.
            Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            Program.Execute("scene3d");
            Frames(1);
            if (house)
            {
                Load("501", Start3DSceneOption.Start_EmptyScene);
            }
        }

        // A house or a design loaded as the user (or the native app) asks for it (in the brand hall, or not), with the start
        // room's products.
        public void Load(string id, Start3DSceneOption option, bool isHall = false)
        {
            // The old root is kept so the wait needs a new house, not the one already there, and
            // also needs its channel products loaded.
            GameObject before = Util.SceneRoot;
            Program.Execute("TbServerBridge.TbCommand_To_Load_Scene(\"" + id + "\", " + option + ", CanEdit, 0, " + (isHall ? "true" : "false") + ")");
            if (!Until(() => Util.SceneRoot != null && Util.SceneRoot != before && !LoadingPanel.Me.DownloadAndLoad_Products_InChannel))
            {
                throw new TimeoutException("the house of " + id + " did not load");
            }
            Frames(2);
        }

        // The native app asks for a theme in a house (TbNativeCommand.Request3D_ThemeToMyHome) with the bridge's own session;
        // its 3D scene objects (`native_scene`) are placed first.
        public void NativeTheme(string themeId, string houseId)
        {
            TbServerBridge bridge = TbServerBridge.Singleton;
            Program.Execute("native_scene");
            // Command 8 asks for the theme in the house. The message carries the bridge's message
            // id, session and auth code.
            Program.Execute("TbHomeBarNativeObj OnTbNativeObjCallBack {\"server_ip\":\"" + Host.Address + "\",\"msg_id\":\"" + bridge.Get_MsgId()
                + "\",\"sess_id\":\"" + bridge.Get_SessionId() + "\",\"auth_cod\":\"" + bridge.Get_AuthCode()
                + "\",\"param\":{\"cmd\":8,\"theme\":\"" + themeId + "\",\"id\":\"" + houseId + "\"}}");
        }

        // The loaded house's root (the scene bundle's root object).
        public GameObject House
        {
            get { return Util.SceneRoot; }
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

        // A product added to the scene through the asset manager (as the catalogue does), once its model is in and the
        // loading panel has made it an entity.
        public TbProduct_Rep_Obj Product(string id, Vector3 position, float rotY, int channel = 0, int spaceName = 9, int layoutType = 0)
        {
            TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToAdd_NewProduct(id, spaceName, channel, position, new Vector3(0f, rotY, 0f), true);
            // Waits for BaseTag as well as the model, since the tag's LayoutType is set below.
            if (!Until(() => rep.P_MainAssetObject != null && rep.P_MainAssetObject.GetComponent<BaseTag>() != null))
            {
                throw new TimeoutException("product " + id + " did not load");
            }
            // The rep and its tag each hold a layout type, and both are set.
            rep.P_LayoutType = layoutType;
            rep.P_MainAssetObject.GetComponent<BaseTag>().LayoutType = layoutType;
            return rep;
        }

        // The user taps the toolbar's Add: the add-furniture catalogue opens on the room's goods categories; its drag handler.
        public ScrollViewDrag Catalogue()
        {
            Program.Execute("click UIRoot/UICamera/Scene3D/EditorTool/Add");
            return Child("UIRoot/UICamera/AddEntity/Tree/TexturePanel_Goods").GetComponent<ScrollViewDrag>();
        }

        // The user opens a category of the catalogue tree that the app built from its templates (panel "Goods" or "AB"): the
        // root category's button (unless it is open), then the child's; the app's list request fills the thumbnail grid, whose cells it returns.
        public GameObject[] Category(string panel, string rootId, string childId)
        {
            Transform grid = Child("UIRoot/UICamera/AddEntity/Tree/NamePanel_" + panel + "/BG/Grid").transform;
            System.Collections.Generic.List<ButtonData> tree = panel == "AB" ? SaveData.Button_DataAB : SaveData.Button_DataGoods;
            Transform root = null, child = null;
            // root and child are assigned inside the wait. Because && short-circuits, the grid is
            // searched only once the tree has the category, and both are set when the wait
            // succeeds.
            if (!Until(() => tree.Exists(b => b.ID == rootId && b.ChildID.Contains(childId)) && (root = Named(grid, rootId + "-")) != null
                && (child = Named(grid, childId + "-")) != null))
            {
                throw new TimeoutException("no category " + rootId + "/" + childId + " in the " + panel + " tree");
            }
            // A hidden child means its root is closed, and only then is the root clicked.
            if (!child.gameObject.activeSelf)
            {
                Program.Execute("click " + Path(root));
            }
            Program.Execute("click " + Path(child));
            // "AB" reads Mat_Data and any other panel reads FBX_DataGoods. The cast gives both
            // arms one type.
            System.Collections.IList data = panel == "AB" ? (System.Collections.IList)MainLogic.Instance.Mat_Data : MainLogic.Instance.FBX_DataGoods;
            Transform cells = Child("UIRoot/UICamera/AddEntity/Tree/TexturePanel_" + panel + "/TextureBG").transform;
            if (!Until(() => data.Count > 0 && cells.gameObject.activeInHierarchy))
            {
                throw new TimeoutException("the " + panel + " list of category " + childId + " did not come");
            }
            Frames(1);
            // Returns the first data.Count cells of the grid, in child order.
            GameObject[] shown = new GameObject[data.Count];
            for (int i = 0; i < shown.Length; i++)
            {
                shown[i] = cells.GetChild(i).gameObject;
            }
            return shown;
        }

        /// <summary>
        /// The "-" in the prefix keeps "1-" from matching an "11-" button. Returns null when no
        /// child matches.
        /// </summary>
        static Transform Named(Transform parent, string prefix)
        {
            foreach (Transform t in parent)
            {
                if (t.name.StartsWith(prefix))
                {
                    return t;
                }
            }
            return null;
        }

        static string Path(Transform t)
        {
            // A slash path from the top root, the form the click command takes.
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        // The 3D HUD that `scene3d` placed.
        public Scene3D Hud()
        {
            return Scene3D.Me;
        }

        public static LoadingPanel Loading()
        {
            return LoadingPanel.Me;
        }

        // LoadingPanel refuses a room load within 2 s of the last one (the first counts from start): a user is never that quick.
        public static void AfterStartUp()
        {
            // 2.1 leaves 0.1 s over LoadingPanel's 2 s limit.
            while (Time.realtimeSinceStartup < 2.1f)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Vectors are compared by the length of their difference, 1 mm by default.
        /// </summary>
        public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
        {
            if ((expected - actual).magnitude > tolerance)
            {
                throw new Xunit.Sdk.XunitException("expected " + F(expected) + " but was " + F(actual));
            }
        }

        static string F(Vector3 v)
        {
            // The invariant culture keeps the decimal point a dot in failure messages.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F4}, {1:F4}, {2:F4})", v.x, v.y, v.z);
        }

        public static void Near(float expected, float actual, float tolerance = 0.001f)
        {
            if (Mathf.Abs(expected - actual) > tolerance)
            {
                throw new Xunit.Sdk.XunitException("expected " + expected + " but was " + actual);
            }
        }

        // The object at a path from a scene root, hidden ones included.
        public static GameObject Child(string path)
        {
            return Program.Path(path);
        }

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
            // Press and current position are the same, as for a press without movement.
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = position;
            data.pressPosition = position;
            return data;
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
            Host.Dispose();
        }
    }
}
