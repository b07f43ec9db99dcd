// Test helper for the screen tests: the app started as the Player starts it (its start objects, the UI type, the screens
// its verbs place), the lines the app writes (log and native calls), and the user's taps and typing on a screen.
using System;
using System.IO;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Screens
{
    public sealed class Stage : IDisposable
    {
        public readonly Host Host;
        public readonly TbServerBridge Bridge;
        readonly StringWriter m_Out = new StringWriter();
        /// <summary>
        /// Captured by the field initializer, before the constructor swaps the writer, so Dispose
        /// puts back the real console.
        /// </summary>
        readonly TextWriter m_Console = Console.Out;

        // Starts the engine, the server and the Player's start (ugui: `--ui unity`), then runs the Player's verb lines.
        public Stage(bool ugui = true, bool wait = true, params string[] verbs)
        {
            Host = new Host();
            // Redirected before Program.Start so the start's own lines land in Output too.
            Console.SetOut(m_Out);
            Application.logMessageReceived += Trace;
            Program.Start(Host.Address, false);
            Bridge = TbServerBridge.Singleton;
            if (ugui)
            {
                Program.Execute("ui unity");
            }
            foreach (string verb in verbs)
            {
                Program.Execute(verb);
            }
            if (wait)
            {
                // With wait false the test sees the app before the bridge reports init.
                Until(() => Bridge.P_IsServerBridgeInit);
            }
        }

        // Opens a design (or a house) as the native app asks for it (the Player's line) and waits until the house and the named
        // products are loaded.
        public void Open(string id, Start3DSceneOption option, params string[] products)
        {
            Run("TbServerBridge.TbCommand_To_Load_Scene(\"" + id + "\", " + option + ", CanEdit, 0, false)");
            // The scene object can be null until the load starts, hence the null check before
            // reading Pb_IsSceneLoaded.
            Until(() => TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj() != null
                && TbAssetsManager.Singleton.AskToTry_GetCurrent_EmptyScene_Rep_Obj().Pb_IsSceneLoaded);
            // Inside the lambda id is each product's ID. With no products TrueForAll is true, and
            // only the house is waited for.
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

        // A Player line (a verb, a call, a native message).
        public void Run(string line)
        {
            Program.Execute(line);
        }

        // Logs the user in through the bridge (as the login screen does) and waits for the reply.
        public void LogIn(string phone = "13800000001", string password = "111111")
        {
            Bridge.Tb_UserLogIn(phone, password);
            Until(() => Bridge.P_IsUserLogIn);
        }

        public static void Click(Transform root, string path)
        {
            // onClick.Invoke runs the listeners even when the button is not interactable. A wrong
            // path throws NullReferenceException.
            root.Find(path).GetComponent<Button>().onClick.Invoke();
        }

        public static void Enter(Transform root, string path, string text)
        {
            // Setting text raises onValueChanged, so the panels' input rules run as if the text
            // were typed.
            root.Find(path).GetComponent<InputField>().text = text;
        }

        public static string TextOf(Transform root, string path)
        {
            return root.Find(path).GetComponent<Text>().text;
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
                // Children of a root destroyed earlier in this loop are still in the array and
                // compare equal to null, hence t != null. The bridge's root is left for
                // Host.Dispose.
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
                // In finally so a failing teardown still restores the console and unhooks the log
                // handler.
                Application.logMessageReceived -= Trace;
                Console.SetOut(m_Console);
            }
        }
    }
}
