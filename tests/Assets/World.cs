// Test helper: a fresh app for one test of area C. It clears the static events of the loading types and the app's
// parameters (a new process would start without them; cleared again at the end), builds the objects the app's scenes hold
// that the loading code looks up (world roots, player camera, UI camera with the loading, design and guidance panels), then
// the start components the Player creates, pointed at the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Tests.Assets
{
    internal sealed class World : IDisposable
    {
        static readonly Type[] Fresh =
        {
            typeof(Tb_Rep_Base), typeof(TbEmptyScene_Rep_Obj), typeof(TbProduct_Rep_Obj), typeof(TbMaterial_Or_Texture_Rep_Obj),
            typeof(TbDesignSet_SceneData_Obj), typeof(TbAssetsManager), typeof(TbAssetBundleRecord), typeof(TbAssetBundle_Data_Obj),
            typeof(TbServerBridge), typeof(TSingleton<UtilParam>),
        };

        public readonly Host Host;
        public readonly List<string> Errors = new List<string>();

        public World(bool login = false)
        {
            Clear();
            Host = new Host();
            Application.logMessageReceived += OnLog;

            GameObject world = new GameObject("WorldRoot");
            Object.DontDestroyOnLoad(world);
            GameObject player = Child(world, "Player");
            player.AddComponent<CharacterController>();
            GameObject camera = Child(player, "Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AmplifyColorEffect>();
            Child(world, "EasyTouch");
            Child(Child(world, "EntityRoot"), "Product");
            Child(world, "SceneEntity");

            GameObject uiRoot = new GameObject("UIRoot");
            Object.DontDestroyOnLoad(uiRoot);
            GameObject uiCamera = Child(uiRoot, "UICamera");
            uiCamera.AddComponent<Camera>();
            GameObject panel = Child(uiCamera, "LoadingPanel");
            GameObject imgs = Child(panel, "LoadingImg");
            for (int i = 0; i < 12; i++)
            {
                GameObject img = Child(imgs, "img" + i);
                img.AddComponent<Image>();
                img.SetActive(false);
            }
            GameObject download = Child(panel, "Download");
            download.AddComponent<RectTransform>();
            download.AddComponent<CanvasGroup>();
            GameObject progress = Child(download, "DownloadProgress");
            Child(progress, "Value").AddComponent<Text>();
            Child(progress, "Detail").AddComponent<Text>();
            Child(progress, "ProgressBar1_bg").AddComponent<Image>();
            Child(download, "CancelDownload");
            Child(panel, "background");
            Child(Child(panel, "TipErrorMsg"), "Detail").AddComponent<Text>();
            panel.AddComponent<LoadingPanel>();
            Child(uiCamera, "DesignUI").AddComponent<DesignUI>();
            Child(uiCamera, "GuidancePanel").AddComponent<GuidancePanel>();
            Child(uiCamera, "AddEntity").AddComponent<MainLogic>().enabled = false;

            // The start objects outlive the 3D scene's load (LoadSceneMode.Single); the managers wake before the bridge looks them up.
            Child(Child(Child(Start<UIManagerController>().gameObject, "UI"), "EffectMessageTip"), "Text").AddComponent<Text>();
            Start<TbAssetsManager>();
            Start<WWWHelp>();
            Start<TbServerBridge>().Set_ServerIp(Host.Address);
            WWWHelp.ResourceIP = "http://" + Host.Address;
            Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit, "bridge start");
            if (login)
            {
                TbServerBridge.Singleton.Tb_UserLogIn("13800000002", "222222");
                Until(() => TbServerBridge.Singleton.P_IsUserLogIn, "login");
            }
        }

        public static TbAssetsManager Manager
        {
            get { return TbAssetsManager.Singleton; }
        }

        public static TbDesignSet_SceneData_Obj DesignSet
        {
            get { return TbAssetsManager.Singleton.designSet_SceneData; }
        }

        public static TbEmptyScene_Rep_Obj House
        {
            get { return DesignSet.P_EmptySceneObj; }
        }

        public static bool HouseLoaded
        {
            get { return House != null && House.Pb_IsSceneLoaded; }
        }

        public static TbProduct_Rep_Obj Product(string id)
        {
            return DesignSet.All_Products_RepObjs().Find(p => p.P_ID == id);
        }

        public void Until(Func<bool> condition, string what)
        {
            if (!Host.Until(condition))
            {
                throw new TimeoutException("timed out waiting for " + what + "; " + State() + (Errors.Count > 0 ? "; errors: " + string.Join(" | ", Errors) : ""));
            }
        }

        // Loads the design (or the house) as the native app asks for it and waits for the house and the start room's products.
        public void Open(string id, Start3DSceneOption option, params string[] products)
        {
            TbEmptyScene_Rep_Obj before = House;
            TbServerBridge.Singleton.TbCommand_To_Load_Scene(id, option, EditOption.CanEdit, 0, false);
            Until(() => House != before && HouseLoaded && Array.TrueForAll(products, p => Product(p) != null && Product(p).Pb_IsMainGameObjectLoaded), "house and products");
        }

        static string State()
        {
            TbDesignSet_SceneData_Obj set = TbAssetsManager.Singleton == null ? null : DesignSet;
            return "design set " + (set == null ? "none" : "init=" + set.P_IsInit + " data=" + set.P_IsSceneDataReady)
                + ", house " + (set == null || House == null ? "none" : House.P_ID + " data=" + House.Pb_IsDataReady + " loaded=" + House.Pb_IsSceneLoaded)
                + ", downloading=" + (WWWHelp.Instance != null && WWWHelp.Instance.isLoadingOrDispoing);
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Start<T>() where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            Object.DontDestroyOnLoad(go);
            return go.AddComponent<T>();
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                Errors.Add(condition + " " + stackTrace);
            }
        }

        // The loading types' static events (the destroyed panels of a test stay subscribed to them) and the app's parameters.
        static void Clear()
        {
            foreach (Type type in Fresh)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name == "ms_instance")
                    {
                        f.SetValue(null, null);
                    }
                }
            }
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Host.Dispose();
            Clear();
        }
    }
}
