// Test helpers of area H: the start objects as the first scene holds them, the console the app writes to, the keyboard,
// and the objects of the 3D scene that the 360° share looks up (as the scene holds and wires them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Oblavel;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Other
{
    sealed class OtherHost : IDisposable
    {
        public readonly Host Host;
        readonly StringWriter _out = new StringWriter();
        readonly TextWriter _console;

        // A fresh engine: UIManagerController first (timer, event bus, workers), then the bridge and the native object,
        // the bridge pointed at the server and started.
        public OtherHost(bool withServer = true)
        {
            Host = new Host(withServer);
            _console = Console.Out;
            Console.SetOut(_out);
            Application.platform = RuntimePlatform.Android;
            QualitySettings.SetQualityLevel(2);
            new GameObject("UIManagerController").AddComponent<UIManagerController>();
            if (withServer)
            {
                new GameObject("TbServerBridge").AddComponent<TbServerBridge>();
                new GameObject("TbHomeBarNativeObj").AddComponent<TbHomeBarNativeObj>();
                TbServerBridge.Singleton.Set_ServerIp(Host.Address);
                Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            }
        }

        public void LogIn()
        {
            TbServerBridge.Singleton.Tb_UserLogIn("13800000001", "111111");
            Host.Until(() => TbServerBridge.Singleton.P_IsUserLogIn);
        }

        // What the app wrote since the last call (log lines and "[native] ..." device calls).
        public List<string> Output()
        {
            List<string> lines = _out.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            _out.GetStringBuilder().Clear();
            return lines;
        }

        // The keyboard: the key is down for the next frame.
        public void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Host.Frames(1);
            Input.SetKey(key, false);
            Host.Frames(1);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Host.Dispose();
        }

        // The object at a path under a root, made with its missing parents.
        public static GameObject Place(GameObject root, string path)
        {
            GameObject go = root;
            foreach (string name in path.Split('/'))
            {
                Transform child = go.transform.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(go.transform, false);
                }
                go = child.gameObject;
            }
            return go;
        }

        // The 3D scene's share parts: main camera with the occlusion camera under WorldRoot/Player, the Scene3D panel with its
        // HUD, share-choice and share-platform buttons, the loading panel, and the cubemap maker.
        public Scene3D ShareScene()
        {
            GameObject world = new GameObject("WorldRoot");
            GameObject camera = Place(world, "Player/Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<IOCcam>();

            GameObject panel = new GameObject("Scene3D");
            panel.SetActive(false);
            Place(panel, "ShuiYin");
            Place(panel, "HUDButton/Hud");
            GameObject hudBtn = Place(panel, "HUDButton/HudBtn");
            hudBtn.AddComponent<CanvasGroup>();
            hudBtn.AddComponent<HorizontalLayoutGroup>();
            Place(panel, "HUDButton/HudBtn/QuickGo").AddComponent<RectTransform>();
            Scene3D scene = panel.AddComponent<Scene3D>();
            foreach (string name in new[] { "ShareChoose/Space_0", "ShareChoose/Space_1" })
            {
                GameObject button = Place(panel, name);
                button.AddComponent<Button>().onClick.AddListener(() => scene.Share360Choose(button));
            }
            foreach (string name in new[] { "SharePlatForm/Platform_0", "SharePlatForm/Platform_1", "SharePlatForm/Platform_2" })
            {
                GameObject button = Place(panel, name);
                button.AddComponent<Button>().onClick.AddListener(() => scene.SelectionPlatform(button));
            }
            Place(panel, "ShareChoose").SetActive(false);
            Place(panel, "SharePlatForm").SetActive(false);
            Place(panel, "HUDButton").AddComponent<HUDAnimator>();
            panel.SetActive(true);

            GameObject loading = new GameObject("LoadingPanel");
            loading.SetActive(false);
            Place(loading, "LoadingImg/Img0");
            Place(loading, "background");
            Place(loading, "Bg");
            Place(loading, "Download/CancelDownload");
            Place(loading, "Download/DownloadProgress/Value").AddComponent<Text>();
            Place(loading, "Download/DownloadProgress/Detail").AddComponent<Text>();
            Place(loading, "Download/DownloadProgress/ProgressBar1_bg").AddComponent<Image>();
            loading.AddComponent<LoadingPanel>();
            loading.SetActive(true);

            new GameObject("CubemapMaker2").AddComponent<CubemapMaker2>();
            Host.Frames(2);
            return scene;
        }

        public static void Tap(GameObject panel, string path)
        {
            panel.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }
    }
}
