// Test helpers of the native bridge area: the start objects as the first scene holds them, the native app's own sign-in,
// its envelope, the 3D scene objects a native command reaches, and the calls the Android stand-in received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Oblavel;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Native
{
    sealed class NativeHost : IDisposable
    {
        public readonly Host Host;
        readonly StringWriter _out = new StringWriter();
        readonly TextWriter _console;
        public string Session, MsgId, AuthCode;

        // A fresh engine and server; the server bridge started (app_login answered) as after the first scene's Start.
        public NativeHost(bool startBridge = true)
        {
            Host = new Host();
            AndroidJavaObject.Answers.Clear();
            _console = Console.Out;
            Console.SetOut(_out);
            if (startBridge)
            {
                new GameObject("TbServerBridge").AddComponent<TbServerBridge>();
                TbServerBridge.Singleton.Set_ServerIp(Host.Address);
                Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            }
        }

        // What the app wrote since the last call: the log and each "[native] class.method(args)" line the device received.
        public List<string> Output()
        {
            List<string> lines = _out.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            _out.GetStringBuilder().Clear();
            return lines;
        }

        public List<string> NativeCalls()
        {
            return Output().Where(l => l.StartsWith("[native] ")).Select(l => l.Substring(9)).ToList();
        }

        // The native app's own sign-in on the server (its session is what its envelope hands to Unity).
        public void NativeAppLogIn(string mobile, string password)
        {
            using (HttpClient http = new HttpClient())
            {
                string api = "http://" + Host.Address + "/api/?act=";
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
            return "{\"server_ip\":\"" + Host.Address + "\",\"msg_id\":\"" + MsgId + "\",\"sess_id\":\"" + Session + "\",\"auth_cod\":\""
                + AuthCode + "\",\"is_login\":\"" + isLogin + "\",\"user_type\":\"" + userType + "\",\"param\":" + param + "}";
        }

        // UnitySendMessage(objectName, method, text).
        public void Native(string objectName, string method, string text)
        {
            GameObject.Find(objectName).SendMessage(method, text);
        }

        // The objects of the phone app's 3D scene that a native command's handler looks up: MainLogic and the
        // single-product panel JhShowProInfoManager with the children its Awake finds.
        public static void BuildScene3D()
        {
            // MainLogic's own panels (its Start) are the goods panel's, not looked up here: it stays disabled.
            new GameObject("MainLogic").AddComponent<MainLogic>().enabled = false;
            Child(Child(new GameObject("WorldRoot"), "EntityRoot"), "Product");
            GameObject panel = new GameObject("JhShowProInfoManager");
            GameObject show = Child(panel, "Cancvas_SingleShow");
            Child(panel, "start");
            // The three views' scripts are fetched but not used by the panel's Awake; EquipView would stay subscribed to
            // the bridge after the test (it never unsubscribes), so they are left out.
            foreach (string view in new[] { "GroupView", "DateView", "EquipView" })
            {
                Child(show, view);
            }
            GameObject info = Child(show, "ProductInfoBg");
            foreach (string text in new[] { "ProductNameTe", "BrandTe", "MaterialTe", "WeightTe", "SizeTe", "StyleTe", "ColorTe", "UserByTe" })
            {
                Child(info, text).AddComponent<Text>();
            }
            info.AddComponent<SingleShpwProductInfo>();
            foreach (string button in new[] { "SingleViewBackBtn", "ProductDetailsBtn", "AddToShoppingCartBtn", "CollectTog" })
            {
                Child(show, button).AddComponent<Button>();
            }
            panel.AddComponent<JhShowProInfoManager>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            AndroidJavaObject.Answers.Clear();
            Host.Dispose();
        }
    }
}
