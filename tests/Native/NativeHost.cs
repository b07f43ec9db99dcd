// Test helpers of the native bridge area: the app started as the Player starts it, the native app's own sign-in, its
// envelope and messages, the 3D scene objects a native command reaches (the Player's verb), and the calls the Android
// stand-in received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Oblavel;
using UnityEngine;

namespace Tests.Native
{
    /// <summary>
    /// Swaps Console.Out for a buffer for its lifetime, so a test can read what the app logged and
    /// which native calls it made; Dispose puts the console back.
    /// </summary>
    sealed class NativeHost : IDisposable
    {
        public readonly Host Host;
        readonly StringWriter _out = new StringWriter();
        readonly TextWriter _console;
        public string Session, MsgId, AuthCode;

        // A fresh engine and server, and the Player's start objects (as the first scene holds them); with startBridge, after
        // the server bridge's start (app_login answered).
        public NativeHost(bool startBridge = true)
        {
            Host = new Host();
            AndroidJavaObject.Answers.Clear();
            _console = Console.Out;
            // Redirected before Program.Start so the lines written during start are captured too.
            Console.SetOut(_out);
            Program.Start(Host.Address, false);
            if (startBridge)
            {
                Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            }
            // Reading StartCalls drains the buffer, so a test's first Output() holds only what
            // came after start.
            StartCalls = NativeCalls();
        }

        // The calls the device received while the start objects woke.
        public readonly List<string> StartCalls;

        // What the app wrote since the last call: the log and each "[native] class.method(args)" line the device received.
        public List<string> Output()
        {
            List<string> lines = _out.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            // Emptied after each read, so every call returns only lines written since the previous
            // one.
            _out.GetStringBuilder().Clear();
            return lines;
        }

        public List<string> NativeCalls()
        {
            // 9 is the length of "[native] ".
            return Output().Where(l => l.StartsWith("[native] ")).Select(l => l.Substring(9)).ToList();
        }

        // The native app's own sign-in on the server (its session is what its envelope hands to Unity).
        public void NativeAppLogIn(string mobile, string password)
        {
            using (HttpClient http = new HttpClient())
            {
                string api = "http://" + Host.Address + "/api/?act=";
                // app_login comes first because login needs its session_id, msgId and authCode.
                JsonElement r = JsonDocument.Parse(http.GetStringAsync(api + "app_login").Result).RootElement.GetProperty("result");
                Session = r.GetProperty("session_id").GetString();
                MsgId = r.GetProperty("msgId").GetString();
                AuthCode = r.GetProperty("authCode").GetString();
                http.GetStringAsync(api + "login&session_id=" + Session + "&msgid=" + MsgId + "&authCode=" + AuthCode
                    + "&mobile=" + mobile + "&password=" + password).Wait();
            }
        }

        // The envelope as the native app sends it to TbHomeBarNativeObj.OnTbNativeObjCallBack.
        public string Envelope(string param, string isLogin = "1", string userType = "1")
        {
            // param is put in unquoted, so it must already be JSON text such as {"cmd":0}.
            return "{\"server_ip\":\"" + Host.Address + "\",\"msg_id\":\"" + MsgId + "\",\"sess_id\":\"" + Session + "\",\"auth_cod\":\""
                + AuthCode + "\",\"is_login\":\"" + isLogin + "\",\"user_type\":\"" + userType + "\",\"param\":" + param + "}";
        }

        // UnitySendMessage(objectName, method, text), as the Player sends it.
        public void Native(string objectName, string method, string text)
        {
            Program.Execute(objectName + " " + method + " " + text);
        }

        // The Player's `native_scene` and `scene3d`: the objects of the phone app's 3D scene that a native command's handler
        // looks up, and those that the 3D scene's load (UIManagerController's) looks up.
        public static void BuildScene3D()
        {
            Program.Execute("native_scene");
            Program.Execute("scene3d");
        }

        public void Dispose()
        {
            // The console is restored before the host goes, so anything written while disposing
            // reaches the real console.
            Console.SetOut(_console);
            AndroidJavaObject.Answers.Clear();
            Host.Dispose();
        }
    }
}
