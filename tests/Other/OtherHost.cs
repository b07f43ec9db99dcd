// Test helpers of area H: the app started as the Player starts it, the console the app writes to, the keyboard, and the
// scene objects placed with the Player's verbs (one copy of the scene-building).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Other
{
    /// <summary>
    /// Owns the console redirect. Dispose puts Console.Out back, so use it only in a using block,
    /// or later tests write into this host's buffer.
    /// </summary>
    sealed class OtherHost : IDisposable
    {
        public readonly Host Host;
        readonly StringWriter _out = new StringWriter();
        readonly TextWriter _console;

        // A fresh engine and server, and the Player's start objects (UIManagerController first: timer, event bus, workers),
        // after the bridge's app_login and the start's read of the feature-table package have answered.
        public OtherHost()
        {
            Host = new Host();
            // The console is kept before redirecting so that Dispose can restore it.
            _console = Console.Out;
            Console.SetOut(_out);
            Application.platform = RuntimePlatform.Android;
            QualitySettings.SetQualityLevel(2);
            Program.Start(Host.Address, false);
            // The wait also ends on the package-load failure line, so a missing feature table
            // cannot stall the start. The condition reads the buffer directly, so the start's
            // lines are still in it here.
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit
                && (RCD.m_authority.Count > 0 || _out.ToString().Contains("Load Binary Record Data Package failed!")));
            // Drops the start's lines, so a test's first Output call returns only its own.
            Output();
        }

        public void LogIn()
        {
            TbServerBridge.Singleton.Tb_UserLogIn("13800000001", "111111");
            Host.Until(() => TbServerBridge.Singleton.P_IsUserLogIn);
        }

        // What the app wrote since the last call (log lines and "[native] ..." device calls).
        public List<string> Output()
        {
            // Splitting on '\n' and trimming '\r' gives the same lines for either line ending.
            // Empty lines are dropped.
            List<string> lines = _out.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            // Clearing is what makes each call return only what came since the previous call.
            _out.GetStringBuilder().Clear();
            return lines;
        }

        // The keyboard (the Player's `key`): the key is down for the next frame.
        public void Key(KeyCode key)
        {
            Program.Execute("key " + key);
            // Two frames, so the frame that sees the key down has already run when the test
            // checks.
            Host.Frames(2);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Host.Dispose();
        }

        // The object at a path under a scene root, made with its missing parents (the Player's placing).
        public static GameObject Place(GameObject root, string path)
        {
            return Program.Place(root.name + "/" + path);
        }

        // The Player's `sharescene`: the 3D scene's share parts.
        public Scene3D ShareScene()
        {
            Program.Execute("sharescene");
            Host.Frames(2);
            return Scene3D.Me;
        }

        public static void Tap(GameObject panel, string path)
        {
            // A wrong path makes Find return null, so the test fails here with a
            // NullReferenceException.
            panel.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }
    }
}
