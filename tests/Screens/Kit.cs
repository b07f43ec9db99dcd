// Test helper for the screen tests: the start objects as the first scene holds them, the UGUI screen mode, the UI objects a
// screen looks up (built by path), and the lines the app writes (log and native calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Oblavel;
using Oblavel.AssetBundleManager;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Screens
{
    public sealed class Stage : IDisposable
    {
        static readonly Type[] Fresh =
        {
            typeof(TbServerBridge), typeof(OblavelEMObject), typeof(TbUCamObj), typeof(PlayerInfo), typeof(MideNex.Choose_City),
            typeof(TbProduct_Rep_Obj), typeof(TbEmptyScene_Rep_Obj), typeof(TbDesignSet_SceneData_Obj), typeof(TbMaterial_Or_Texture_Rep_Obj),
            typeof(TSingleton<UtilParam>),
        };

        public readonly Host Host;
        public readonly TbServerBridge Bridge;
        readonly StringWriter m_Out = new StringWriter();
        readonly TextWriter m_Console = Console.Out;

        // Starts the engine, the server and the start objects; ugui = the app's UGUI screens (any UI type other than NativeUI).
        public Stage(bool ugui = true, bool uiManager = true, bool wait = true, Action<Transform> uiCamera = null)
        {
            // A new process starts without the handlers and parameters that earlier tests left in static fields.
            foreach (Type type in Fresh)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.Name == "ms_instance" && type.IsGenericType))
                    {
                        f.SetValue(null, null);
                    }
                }
            }
            foreach (List<ButtonData> list in new[] { SaveData.Button_DataGoods, SaveData.Button_DataCollect, SaveData.Button_DataAB, SaveData.Button_DataBrand })
            {
                list.Clear();
            }
            Host = new Host();
            Console.SetOut(m_Out);
            Application.logMessageReceived += Trace;
            Bridge = new GameObject("TbServerBridge").AddComponent<TbServerBridge>();
            new GameObject("TbAssetsManager").AddComponent<TbAssetsManager>();
            new GameObject("WWWHelp").AddComponent<WWWHelp>();
            new GameObject("TbHomeBarNativeObj").AddComponent<TbHomeBarNativeObj>();
            new GameObject("TbUCamObj").AddComponent<TbUCamObj>();
            OblavelEMObject.Singleton.Initialize(false);
            Bridge.Set_ServerIp(Host.Address);
            WWWHelp.ResourceIP = "http://" + Host.Address;
            if (ugui)
            {
                typeof(TbServerBridge).GetField("_usingUIType", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(Bridge, Enum.ToObject(typeof(AppUIType), 1));
            }
            if (uiManager)
            {
                // The UI camera's panels that UIManagerController registers at Awake: the loading panel and the design panel.
                LoadingPanel(Go(null, "UIRoot/UICamera").transform);
                Add<DesignUI>(null, "UIRoot/UICamera/DesignUI");
                if (uiCamera != null)
                {
                    uiCamera(Go(null, "UIRoot/UICamera").transform);
                }
                new GameObject("UIManagerController").AddComponent<UIManagerController>();
            }
            if (wait)
            {
                Until(() => Bridge.P_IsServerBridgeInit);
            }
        }

        // The world roots that the 3D scene's code looks up (player and camera, entity root, easy-touch root) and the message tip
        // objects; every object made so far outlives the 3D scene's load (LoadSceneMode.Single), as the first scene's objects do.
        public void World()
        {
            Build(Go(null, "WorldRoot").transform, "Player\nPlayer/Camera\nEasyTouch\nEntityRoot/Product\nEntityRoot/EntityCamera\nSceneEntity");
            GameObject camera = GameObject.Find("WorldRoot/Player/Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AmplifyColorEffect>();
            GameObject.Find("WorldRoot/Player").AddComponent<CharacterController>();
            if (GameObject.Find("WorldRoot/EntityRoot/EntityCamera").GetComponent<Camera>() == null)
            {
                GameObject.Find("WorldRoot/EntityRoot/EntityCamera").AddComponent<Camera>();
            }
            Add<Text>(GameObject.Find("UIManagerController").transform, "UI/EffectMessageTip/Text");
            Add<Text>(global::LoadingPanel.Me.transform, "TipErrorMsg/Detail");
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null)
                {
                    UnityEngine.Object.DontDestroyOnLoad(t.gameObject);
                }
            }
        }

        // Opens a design (or a house) as the native app asks for it and waits until the house and the named products are loaded.
        public void Open(string id, Start3DSceneOption option, params string[] products)
        {
            Bridge.TbCommand_To_Load_Scene(id, option, EditOption.CanEdit, 0, false);
            Until(() => TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj() != null
                && TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj().Pb_IsSceneLoaded);
            Until(() => Array.TrueForAll(products, id => TbAssetsManager.Singleton.designSet_SceneData.All_Products_RepObjs()
                .Exists(p => p.P_ID == id && p.Pb_IsMainGameObjectLoaded)));
        }

        // An exception's stack goes to the output after its log line.
        void Trace(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                m_Out.WriteLine(stackTrace);
            }
        }

        public string Output
        {
            get { return m_Out.ToString(); }
        }

        public bool Saw(string text)
        {
            return Output.Contains(text);
        }

        public bool Until(Func<bool> condition)
        {
            return Host.Until(condition);
        }

        public void Frames(int n)
        {
            Host.Frames(n);
        }

        // Logs the user in through the bridge (as the login screen does) and waits for the reply.
        public void LogIn(string phone = "13800000001", string password = "111111")
        {
            Bridge.Tb_UserLogIn(phone, password);
            Until(() => Bridge.P_IsUserLogIn);
        }

        // A GameObject at path under parent (null: a scene root), made where missing.
        public static GameObject Go(Transform parent, string path)
        {
            Transform t = parent;
            foreach (string name in path.Split('/'))
            {
                Transform next = t == null ? null : t.Find(name);
                if (next == null)
                {
                    GameObject go = t == null && GameObject.Find(name) != null ? GameObject.Find(name) : null;
                    if (go == null)
                    {
                        go = new GameObject(name);
                        if (t != null)
                        {
                            go.transform.SetParent(t);
                        }
                    }
                    next = go.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        public static T Add<T>(Transform parent, string path) where T : Component
        {
            GameObject go = Go(parent, path);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        // Builds "path:Comp,Comp" lines under root (Button, Text, Image, InputField, Toggle, Dropdown, ScrollRect, LayoutElement,
        // ContentSizeFitter, CanvasGroup, RectTransform); a path alone is a plain object.
        public static void Build(Transform root, string spec)
        {
            foreach (string raw in spec.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split(':');
                GameObject go = Go(root, parts[0].Trim());
                if (parts.Length < 2)
                {
                    continue;
                }
                foreach (string comp in parts[1].Split(','))
                {
                    Type type = UiType(comp.Trim());
                    if (System.Array.Find(go.GetComponents<Component>(), c => type.IsInstanceOfType(c)) == null)
                    {
                        go.AddComponent(type);
                    }
                }
            }
        }

        static Type UiType(string name)
        {
            switch (name)
            {
                case "Button": return typeof(Button);
                case "Text": return typeof(Text);
                case "Image": return typeof(Image);
                case "InputField": return typeof(InputField);
                case "Toggle": return typeof(Toggle);
                case "Dropdown": return typeof(Dropdown);
                case "ScrollRect": return typeof(ScrollRect);
                case "LayoutElement": return typeof(LayoutElement);
                case "ContentSizeFitter": return typeof(ContentSizeFitter);
                case "CanvasGroup": return typeof(CanvasGroup);
                case "RectTransform": return typeof(RectTransform);
                case "HorizontalLayoutGroup": return typeof(HorizontalLayoutGroup);
                case "Button2": return typeof(Button2);
                case "ToggleGroup": return typeof(ToggleGroup);
                case "Scrollbar": return typeof(Scrollbar);
                case "WhetherVisible": return typeof(WhetherVisible);
                default: throw new ArgumentException("no UI type " + name);
            }
        }

        // The placeholder prefab that Resources.Load gives for path: a test builds on it what the code expects of the prefab.
        public static GameObject Prefab(string path)
        {
            return (GameObject)Resources.Load(path);
        }

        public static T Find<T>(string path) where T : Component
        {
            GameObject go = GameObject.Find(path);
            return go == null ? null : go.GetComponent<T>();
        }

        public static void Click(Transform root, string path)
        {
            root.Find(path).GetComponent<Button>().onClick.Invoke();
        }

        public static void Enter(Transform root, string path, string text)
        {
            root.Find(path).GetComponent<InputField>().text = text;
        }

        public static string TextOf(Transform root, string path)
        {
            return root.Find(path).GetComponent<Text>().text;
        }

        // The loading overlay that ApplicationUiTool.ShowLoadingStatu shows (LoadingPanel and the children its Awake finds).
        public static LoadingPanel LoadingPanel(Transform parent)
        {
            GameObject go = Go(parent, "LoadingPanel");
            for (int i = 0; i < 12; i++)
            {
                Go(go.transform, "LoadingImg/" + i);
            }
            Build(go.transform, @"
                background
                Download:RectTransform,CanvasGroup
                Download/CancelDownload
                Download/DownloadProgress/Value:Text
                Download/DownloadProgress/Detail:Text
                Download/DownloadProgress/ProgressBar1_bg:Image");
            return go.AddComponent<LoadingPanel>();
        }

        public void Dispose()
        {
            try
            {
                // The screens go first, while the bridge they unsubscribe from in OnDestroy is still there.
                if (Scene3D.Me != null)
                {
                    Scene3D.Me.Destroy();
                }
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    if (t != null && t.parent == null && t.GetComponent<TbServerBridge>() == null)
                    {
                        UnityEngine.Object.DestroyImmediate(t.gameObject);
                    }
                }
                Host.Dispose();
            }
            finally
            {
                Application.logMessageReceived -= Trace;
                Console.SetOut(m_Console);
            }
        }
    }
}
