/*
 * Drives the Unity side of the phone app's home-bar bridge end to end and checks what reaches the
 * device and which handlers fire. Each test opens a NativeHost, which starts the engine and a
 * local server, optionally signs the native app in over HTTP, and sends Player messages to the
 * scene objects by name. Commands arrive as an envelope whose param object carries a cmd number.
 * The tests observe results through static events (subscribed before sending and always removed in
 * finally, because static subscriptions outlive the test), singleton state, and the "[native]"
 * lines drained by NativeCalls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblavel;
using Oblavel.HomeBarNative;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    // Jobs D1-D5: the home-bar bridge between the native phone app and Unity.
    public class HomeBarTests
    {
        /// <summary>
        /// Prefix of every call made on the home-bar Java bridge instance; an expected call is this
        /// prefix followed by the method name and its quoted arguments.
        /// </summary>
        const string Bridge = "com.oblavel.tbhomebarnative.TbHomeBarNativeBridge.GetInstance.";

        // D1: at the start, the server bridge's Awake reaches TbHomeBarNativeObj.Singleton, the object the native side
        // addresses, which tells the Java bridge the activity, bundle id and data path.
        [Fact]
        public void D1_HomeBarBridgeStartsWithItsContext()
        {
            // Passing false skips waiting for the server bridge's start, so only the objects' own
            // wake-up calls are recorded.
            using (NativeHost n = new NativeHost(false))
            {
                GameObject obj = GameObject.Find("TbHomeBarNativeObj");
                // Both references must be the same component, so the server bridge and the native
                // side address one object.
                Assert.Same(obj.GetComponent<TbHomeBarNativeObj>(), TbServerBridge.Singleton.P_TbNativeObj);
                List<string> calls = n.StartCalls;
                // StartCalls holds what the device received during the constructor; NativeCalls
                // has already drained it, so later reads see only newer calls.
                Assert.Contains("com.oblavel.tbhomebarnative.TbHomeBarNativeBridge.GetInstance()", calls);
                // The data path in the expected call is built from the running Application, so the
                // check holds wherever persistentDataPath points.
                Assert.Contains(Bridge + "SetContext(com.unity3d.player.UnityPlayer.currentActivity, \"com.oblavel.app\", \""
                    + Application.persistentDataPath + "\")", calls);
                // A toast after start proves the bridge instance is usable; the expected list
                // holds only this call because the start calls were drained earlier.
                TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("ready");
                Assert.Equal(new[] { Bridge + "TbHomeBarNative_Toast_Short(\"ready\")" }, n.NativeCalls());
            }
        }

        // The first scene holds the three plug-in objects: each singleton finds its object, makes its device wrapper
        // once, and makes no second object.
        [Fact]
        public void SingletonsUseTheSceneObjectsAndMakeTheirDeviceOnce()
        {
            using (NativeHost n = new NativeHost(false))
            {
                // Reading Singleton twice must give the same instance, not a new object each time.
                Assert.Same(TbHomeBarNativeObj.Singleton, TbHomeBarNativeObj.Singleton);
                Assert.Same(TbUCamObj.Singleton, TbUCamObj.Singleton);
                // The chat plug-in object creates its device instance only when Initialize is
                // called, so the single-instance check below needs this call.
                OblavelEMObject.Singleton.Initialize(false);
                // FindObjectsOfType counts every live instance, so a singleton that made its own
                // object beside the scene's one would fail here.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<TbHomeBarNativeObj>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<TbUCamObj>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<OblavelEMObject>());
                // Start and later calls are merged so a second GetInstance at any point, not only
                // at start, would be counted.
                List<string> calls = n.StartCalls.Concat(n.NativeCalls()).ToList();
                Assert.Single(calls, c => c.EndsWith("TbHomeBarNativeBridge.GetInstance()"));
                Assert.Single(calls, c => c.EndsWith("TbUCamObject.GetInstance()"));
                Assert.Single(calls, c => c.EndsWith("OblavelEMObject.GetTEMObjectInstance.Initialize()"));
                // IsInit reports the state set by the Initialize call above.
                Assert.True(OblavelEMObject.Singleton.IsInit());
            }
        }

        // D2: the native app's envelope hands its session to the bridge and its command opens a design set.
        [Fact]
        public void D2_EnvelopeHandsOverTheSessionAndOpensADesignSet()
        {
            using (NativeHost n = new NativeHost())
            {
                NativeHost.BuildScene3D();
                // Signs in over HTTP as the native app, filling Session, MsgId and AuthCode, which
                // Envelope then writes into every message.
                n.NativeAppLogIn("13800000002", "222222");
                List<object[]> loads = new List<object[]>();
                // The handler copies all five arguments so the assertion below can compare them in
                // one array.
                On_Load3DScene_Requested onLoad = (id, option, edit, channel, isHall) => loads.Add(new object[] { id, option, edit, channel, isHall });
                TbServerBridge._on_Load3DScene_Requested += onLoad;
                try
                {
                    // The last two arguments set is_login "1" and user_type "2"; cmd 0 is the
                    // design-set command, and isHall 1 is expected to arrive as true.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope(
                        "{\"cmd\":0,\"id\":\"31\",\"c_edit\":1,\"sceneOption\":0,\"work_name\":\"Warm oak living\",\"isHall\":1}", "1", "2"));
                    // The assertions come after two frames, so a request raised on a later frame
                    // is still caught.
                    n.Host.Frames(2);
                }
                finally
                {
                    TbServerBridge._on_Load3DScene_Requested -= onLoad;
                }

                TbServerBridge bridge = TbServerBridge.Singleton;
                // The envelope's server_ip, msg_id, sess_id and auth_cod replace the bridge's own
                // session values in that order.
                Assert.Equal(new[] { n.Host.Address, n.MsgId, n.Session, n.AuthCode },
                    new[] { bridge.Get_ServerIp(), bridge.Get_MsgId(), bridge.Get_SessionId(), bridge.Get_AuthCode() });
                Assert.True(bridge.P_IsUserLogIn);
                // user_type "2" from the envelope maps to DesignerOrMerchant.
                Assert.Equal(UserType.DesignerOrMerchant, bridge.P_UserType);
                // The channel argument is 0 here, although the envelope sends no channel field.
                Assert.Equal(new object[] { "31", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, true }, Assert.Single(loads));
                // work_name is kept on UtilParam.Me, and is_other_works stays false for
                // sceneOption 0.
                Assert.Equal("Warm oak living", UtilParam.Me.work_name);
                Assert.False(UtilParam.Me.is_other_works);
            }
        }

        // sceneOption 0-4 and c_edit pick the start option, the edit option and "someone else's work".
        [Fact]
        public void DesignSetOptionsMapToStartAndEditOptions()
        {
            using (NativeHost n = new NativeHost())
            {
                NativeHost.BuildScene3D();
                n.NativeAppLogIn("13800000001", "111111");
                List<object[]> loads = new List<object[]>();
                List<bool> otherWorks = new List<bool>();
                On_Load3DScene_Requested onLoad = (id, option, edit, channel, isHall) =>
                {
                    loads.Add(new object[] { option, edit, isHall });
                    otherWorks.Add(UtilParam.Me.is_other_works);
                };
                TbServerBridge._on_Load3DScene_Requested += onLoad;
                try
                {
                    // Each pass sends one envelope, so loads and otherWorks gain one entry per
                    // option, in order.
                    for (int option = 0; option <= 4; option++)
                    {
                        // c_edit alternates with option % 2: options 0, 2 and 4 send 0 (View) and
                        // options 1 and 3 send 1 (CanEdit); isHall is absent, so every entry
                        // expects false.
                        n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope(
                            "{\"cmd\":0,\"id\":\"31\",\"c_edit\":" + (option % 2) + ",\"sceneOption\":" + option + "}"));
                        n.Host.Frames(2);
                    }
                }
                finally
                {
                    TbServerBridge._on_Load3DScene_Requested -= onLoad;
                }

                // Options 2 and 4 both open Start_MyWorks; only the other-works flag recorded
                // below tells them apart.
                Assert.Equal(new[]
                {
                    new object[] { Start3DSceneOption.Start_DesignSet, EditOption.View, false },
                    new object[] { Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, false },
                    new object[] { Start3DSceneOption.Start_MyWorks, EditOption.View, false },
                    new object[] { Start3DSceneOption.Start_LoadToMyHome, EditOption.CanEdit, false },
                    new object[] { Start3DSceneOption.Start_MyWorks, EditOption.View, false },
                }, loads);
                // is_other_works is read inside the handler, that is, at load time, and is true
                // only for sceneOption 4.
                Assert.Equal(new[] { false, false, false, false, true }, otherWorks);
            }
        }

        // The other commands: empty house, theme into my home, single product, house picker, login view, quit.
        [Fact]
        public void CommandsReachTheirHandlers()
        {
            using (NativeHost n = new NativeHost())
            {
                NativeHost.BuildScene3D();
                n.NativeAppLogIn("13800000001", "111111");
                List<string> seen = new List<string>();
                On_Load3DScene_Requested onLoad = (id, option, edit, channel, isHall) => seen.Add("load " + id + " " + option + " " + edit);
                OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence onPicked = (obj, from, result, id) => seen.Add("picked " + from + " " + result + " " + id);
                OnNativeCallBack_ComeBackFrom_LoginView onLogin = (obj, isLogin) => seen.Add("login " + isLogin);
                TbServerBridge._on_Load3DScene_Requested += onLoad;
                TbHomeBarNativeObj._OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence += onPicked;
                TbHomeBarNativeObj._onNativeCallBack_ComeBackFrom_LoginView += onLogin;
                try
                {
                    // cmd 1 loads the id as an empty scene with editing allowed, giving the first
                    // expected entry.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":1,\"id\":\"502\"}"));
                    n.Host.Frames(2);
                    // cmd 8 loads id 501 into my home, and the theme field is stored on
                    // UtilParam.Me.themeId as the string "2".
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":8,\"id\":\"501\",\"theme\":\"2\"}"));
                    Assert.Equal("2", UtilParam.Me.themeId);
                    // The picker's answer counts only after Unity asked for the picker.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":4,\"id\":\"501\",\"result\":1}"));
                    // The answer for 501 above came before any request and adds nothing to seen;
                    // this request from "Scene3D" lets the next answer through.
                    TbHomeBarNativeObj.Singleton.Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence("Scene3D");
                    // Result 1 is reported as Succeed, with the asking scene name and the id 502.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":4,\"id\":\"502\",\"result\":1}"));
                    // cmd 7 passes is_login 0 to the login-view handler and also clears the
                    // bridge's logged-in flag.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":7,\"is_login\":0}"));
                    Assert.False(TbServerBridge.Singleton.P_IsUserLogIn);
                    Assert.False(EngineLoop.QuitRequested);
                    // cmd 6 asks the engine to quit; QuitRequested is checked after two frames,
                    // and was checked false just before.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":6}"));
                    n.Host.Frames(2);
                    Assert.True(EngineLoop.QuitRequested);
                }
                finally
                {
                    TbServerBridge._on_Load3DScene_Requested -= onLoad;
                    TbHomeBarNativeObj._OnNativeCallBack_ComeBackFrom_SelectEmptyHouseIdPageSequence -= onPicked;
                    TbHomeBarNativeObj._onNativeCallBack_ComeBackFrom_LoginView -= onLogin;
                }

                // The order shows that the early picker answer was dropped: the only picked entry
                // is for 502, after both loads.
                Assert.Equal(new[]
                {
                    "load 502 Start_EmptyScene CanEdit",
                    "load 501 Start_LoadToMyHome CanEdit",
                    "picked Scene3D Succeed 502",
                    "login False",
                }, seen);
            }
        }

        // Single-product show: the indie-show command reaches the bridge's product-show request (job F24 shows it).
        [Fact]
        public void IndieShowCommandRequestsTheProductShow()
        {
            using (NativeHost n = new NativeHost())
            {
                List<string> shows = new List<string>();
                On_ProductIndieShow_Requested onShow = (option, go, id) => shows.Add(option + " " + id);
                OnNativeCallBack_Request3D_IndieShow onIndie = (obj, id) => shows.Add("native " + id);
                TbServerBridge._on_ProductIndieShow_Requested += onShow;
                TbHomeBarNativeObj._OnNativeCallBack_Request3D_IndieShow += onIndie;
                // Handlers are subscribed before the scene is built, so they are already in place
                // when the scene objects exist.
                NativeHost.BuildScene3D();
                // The single-product panel's own show (job F24) is not part of this test: its script is taken away (it
                // unsubscribes); the envelope handler still sets the panel's VIP flag through its static Me.
                UnityEngine.Object.DestroyImmediate(JhShowProInfoManager.Me);
                n.NativeAppLogIn("13800000001", "111111");
                try
                {
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":2,\"id\":\"101\"}"));
                    n.Host.Frames(2);
                }
                finally
                {
                    TbServerBridge._on_ProductIndieShow_Requested -= onShow;
                    TbHomeBarNativeObj._OnNativeCallBack_Request3D_IndieShow -= onIndie;
                }

                // The native-side event fires before the bridge's product-show request, which
                // carries the FromProductId option and the product id.
                Assert.Equal(new[] { "native 101", "FromProductId 101" }, shows);
            }
        }

        // Quick start: a random house from the server, asked on the native app's session, then loaded as an empty scene.
        // With an auth code the server refuses, nothing is loaded.
        [Fact]
        public void RandomHouseIsAskedOnTheNativeSessionAndLoaded()
        {
            using (NativeHost n = new NativeHost())
            {
                NativeHost.BuildScene3D();
                n.NativeAppLogIn("13800000001", "111111");
                List<string> loads = new List<string>();
                List<TbAbsoluteData.ErrType> replies = new List<TbAbsoluteData.ErrType>();
                On_Load3DScene_Requested onLoad = (id, option, edit, channel, isHall) => loads.Add(id + " " + option);
                OnGetHouseRand onRand = (state, err, msg, id) => replies.Add(err);
                TbServerBridge._on_Load3DScene_Requested += onLoad;
                TbServerBridge._onGetHouseRand += onRand;
                try
                {
                    // cmd 5 sends no id; the house to load comes from the server's reply.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":5}"));
                    // Until waits on the host's frames for the server reply; the assertion fails
                    // if it never comes.
                    Assert.True(n.Host.Until(() => replies.Count == 1));
                    string goodAuth = n.AuthCode;
                    // Changing AuthCode makes the next envelope carry a code the server has not
                    // issued, so the bridge's next request is sent with it.
                    n.AuthCode = "0123456789abcdef0123456789abcdef";
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":5}"));
                    Assert.True(n.Host.Until(() => replies.Count == 2));
                    // Extra frames give a load time to happen after the refused reply, so its
                    // absence in loads is meaningful.
                    n.Host.Frames(2);
                    // The bridge took the new code from the envelope; the good code is no longer
                    // in use.
                    Assert.NotEqual(goodAuth, TbServerBridge.Singleton.Get_AuthCode());
                }
                finally
                {
                    TbServerBridge._on_Load3DScene_Requested -= onLoad;
                    TbServerBridge._onGetHouseRand -= onRand;
                }

                Assert.Equal(TbAbsoluteData.ErrType.AccessSucceed, replies[0]);
                Assert.NotEqual(TbAbsoluteData.ErrType.AccessSucceed, replies[1]);
                // Only the first, accepted reply led to a load: one empty-scene load of the house
                // id the server returned.
                Assert.Equal(new[] { "501 Start_EmptyScene" }, loads);
            }
        }

        // A VIP envelope whose args are of type 1 opens the single-product panel for its item and runs no command;
        // args of another type only keep the item, and the command runs.
        [Fact]
        public void VipArgsOpenTheSingleProductInsteadOfTheCommand()
        {
            using (NativeHost n = new NativeHost())
            {
                List<string> seen = new List<string>();
                On_Load3DScene_Requested onLoad = (id, option, edit, channel, isHall) => seen.Add(id);
                OnNativeCallBack_ComeBackFrom_DetailPage_Product onBack = (obj, id) => seen.Add("back " + id);
                TbServerBridge._on_Load3DScene_Requested += onLoad;
                TbHomeBarNativeObj._OnNativeCallBack_ComeBackFrom_DetailPage_Product += onBack;
                NativeHost.BuildScene3D();
                n.NativeAppLogIn("13800000001", "111111");
                try
                {
                    // args is a JSON object written as an escaped string inside the envelope; type
                    // "1" sends the item to the single-product panel.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope(
                        "{\"cmd\":0,\"id\":\"31\",\"vipId\":\"9\",\"args\":\"{\\\"type\\\":\\\"1\\\",\\\"item\\\":\\\"101\\\"}\"}"));
                    // Neither the load handler nor the detail come-back handler ran, so cmd 0
                    // itself was not carried out.
                    Assert.Empty(seen);
                    // vipId and the args item are kept on MainLogic.Instance, and the panel's VIP
                    // flag is set.
                    Assert.Equal("9", MainLogic.Instance.vipId);
                    Assert.Equal("101", MainLogic.Instance.argsItem);
                    Assert.True(JhShowProInfoManager.Me.IsVIP);
                    // With args of type 2, cmd 3 still runs and reaches the detail-page come-back
                    // handler with id 104.
                    n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope(
                        "{\"cmd\":3,\"id\":\"104\",\"args\":\"{\\\"type\\\":\\\"2\\\",\\\"item\\\":\\\"104\\\"}\"}"));
                }
                finally
                {
                    TbServerBridge._on_Load3DScene_Requested -= onLoad;
                    TbHomeBarNativeObj._OnNativeCallBack_ComeBackFrom_DetailPage_Product -= onBack;
                }

                // Only "back 104" appears, confirming the earlier cmd 0 never loaded id 31.
                Assert.Equal(new[] { "back 104" }, seen);
                Assert.Equal("104", MainLogic.Instance.argsItem);
                Assert.False(JhShowProInfoManager.Me.IsVIP);
                // This envelope has no vipId, and the stored value ends as an empty string; the
                // VIP flag was cleared too.
                Assert.Equal("", MainLogic.Instance.vipId);
            }
        }

        // A malformed envelope is reported and changes no session value; one without a server ip keeps the address.
        [Fact]
        public void MalformedEnvelopeLeavesTheSession()
        {
            using (NativeHost n = new NativeHost())
            {
                NativeHost.BuildScene3D();
                string session = TbServerBridge.Singleton.Get_SessionId();
                // Drains the log so the checks below see only lines written by these messages.
                n.Output();
                // The text stops after "msg_id": so parsing fails; the error is logged by name
                // rather than thrown into the test.
                n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", "{\"server_ip\":\"" + n.Host.Address + "\",\"msg_id\":");
                Assert.Contains(n.Output(), l => l.Contains("JsonReaderException"));
                // The session captured before the bad message is still the bridge's session.
                Assert.Equal(session, TbServerBridge.Singleton.Get_SessionId());

                n.NativeAppLogIn("13800000001", "111111");
                // The host address occurs only as server_ip in the envelope, so removing it leaves
                // server_ip empty while the other fields stay.
                n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":7,\"is_login\":1}").Replace(n.Host.Address, ""));
                // The log line checked here is written when the envelope arrives with an empty
                // server_ip.
                Assert.Contains(n.Output(), l => l.Contains("服务器ip=null"));
                // The address kept from start is not overwritten by the empty value, while the
                // session below is still taken from the envelope.
                Assert.Equal(n.Host.Address, TbServerBridge.Singleton.Get_ServerIp());
                Assert.Equal(n.Session, TbServerBridge.Singleton.Get_SessionId());
            }
        }

        // D3: the native side's other messages: leave 3D, change or recolour the shown model, detail panel, quality.
        [Fact]
        public void D3_OtherNativeMessagesDriveTheProductViewer()
        {
            using (NativeHost n = new NativeHost(false))
            {
                TbHomeBarNativeObj obj = TbHomeBarNativeObj.Singleton;
                List<string> seen = new List<string>();
                // ChangeModel and ShowOrHideDetail are settable delegates, so the test records
                // what the messages pass to them.
                obj.ChangeModel = id => seen.Add("model " + id);
                obj.ShowOrHideDetail = show => seen.Add("detail " + show);
                // A known level, 3, is set first so the SwitchIOSplatform checks below can see
                // whether it changed.
                QualitySettings.SetQualityLevel(3);
                n.Output();

                // The exit message sends a main-UI request to the native bridge, checked at once
                // before the other messages.
                n.Native("TbHomeBarNativeObj", "OnReadyKill3d", "exit3d");
                Assert.Equal(new[] { Bridge + "U2A_AskToShow_MainUI()" }, n.NativeCalls());
                // Both OnChangeMode and OnChangeSelectSubGoods pass their id to ChangeModel.
                n.Native("TbHomeBarNativeObj", "OnChangeMode", "102");
                n.Native("TbHomeBarNativeObj", "OnChangeSelectSubGoods", "103");
                // The colour message calls neither recorded delegate, so it adds nothing to seen.
                n.Native("TbHomeBarNativeObj", "OnChangeModeColor", "2");
                // The text "true" or "false" reaches ShowOrHideDetail as a bool, which prints as
                // True or False.
                n.Native("TbHomeBarNativeObj", "OnShowOrHideDetail", "true");
                n.Native("TbHomeBarNativeObj", "OnShowOrHideDetail", "false");
                // Argument "1" leaves the quality level at 3.
                n.Native("TbHomeBarNativeObj", "SwitchIOSplatform", "1");
                Assert.Equal(3, QualitySettings.GetQualityLevel());
                // Argument "0" sets the quality level to 0, checked below.
                n.Native("TbHomeBarNativeObj", "SwitchIOSplatform", "0");

                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.Equal(new[] { "model 102", "model 103", "detail True", "detail False" }, seen);
            }
        }

        // D4: asking the native app for its screens; pages that need the user's context get the envelope.
        [Fact]
        public void D4_AskingNativeScreensSendsTheEnvelope()
        {
            using (NativeHost n = new NativeHost())
            {
                // The user type and login flag are set directly, so the envelope below should
                // carry user_type "2" and is_login "1".
                TbServerBridge.Singleton.Set_UserType(UserType.DesignerOrMerchant);
                TbServerBridge.Singleton.Set_IsUserLogIn(true);
                TbHomeBarNativeObj obj = TbHomeBarNativeObj.Singleton;
                n.Output();

                // Portrait is expected to arrive as layout "1" inside the envelope's param, beside
                // the product id.
                obj.Tb_U2A_AskToShow_DetailPage_Product("101", TbPageOrientationOption.Portrait);
                string call = Assert.Single(n.NativeCalls());
                Assert.StartsWith(Bridge + "U2A_AskToShow_DetailPage_Product(\"", call);
                // Takes the text from the first '{' to the last '}' of the call, which is the
                // envelope passed as its only argument.
                JSONNode sent = JSONNode.Parse(call.Substring(call.IndexOf('{'), call.LastIndexOf('}') - call.IndexOf('{') + 1));
                TbServerBridge bridge = TbServerBridge.Singleton;
                // The session fields sent are the bridge's current values, read back after the
                // call.
                Assert.Equal(new[] { bridge.Get_ServerIp(), bridge.Get_MsgId(), bridge.Get_SessionId(), bridge.Get_AuthCode(), "1", "2", "101", "1" },
                    new[] { sent["server_ip"].Value, sent["msg_id"].Value, sent["sess_id"].Value, sent["auth_cod"].Value,
                        sent["is_login"].Value, sent["user_type"].Value, sent["param"]["id"].Value, sent["param"]["layout"].Value });

                // These requests send only their plain arguments (strings, the bool false, the int
                // 2), without the envelope.
                obj.U2A_OpenGoodsDetail("104", false);
                obj.Tb_U2A_UnityToShoppingCart("101,104");
                obj.Tb_U2A_Share360("work_show.php?work_id=31", 2);
                obj.Tb_U2A_OnUnityLoaded();
                obj.Tb_U2A_AskToPut_UnityScreenShotTo_PhotoAlbum("{}");
                obj.Tb_U2A_UnityNeedLogInView();
                List<string> calls = n.NativeCalls();
                Assert.Equal(new[]
                {
                    Bridge + "U2A_OpenGoodsDetail(\"104\", false)",
                    Bridge + "U2A_UnityToShoppingCart(\"101,104\")",
                    Bridge + "U2A_Share360(\"work_show.php?work_id=31\", 2)",
                    Bridge + "U2A_OnUnityLoaded()",
                    Bridge + "U2A_AskToPut_UnityScreenShotTo_PhotoAlbum(\"{}\")",
                }, calls.Take(5));
                // Only the login-view request of this group carries the envelope, with the host
                // address first.
                Assert.StartsWith(Bridge + "U2A_UnityNeedLogInView(\"{\"server_ip\":\"" + n.Host.Address + "\"", calls[5]);
                // Its param is an empty object, after is_login "1" and user_type "2".
                Assert.EndsWith("\"is_login\":\"1\",\"user_type\":\"2\",\"param\":{}}\")", calls[5]);
            }
        }

        // Leaving 3D goes to the native side once: while the native side has control, Unity does not ask again
        // until a native command hands control back. The house picker is asked once until it answers.
        [Fact]
        public void MainUiAndHousePickerAreAskedOnceWhileNativeHasControl()
        {
            using (NativeHost n = new NativeHost())
            {
                // The native session is signed in first so the cmd 3 envelope below is accepted.
                n.NativeAppLogIn("13800000001", "111111");
                NativeHost.BuildScene3D();
                TbHomeBarNativeObj obj = TbHomeBarNativeObj.Singleton;
                n.Output();
                // The second ask adds no call: the first handed control to the native side.
                obj.TbU2A_AskToShow_MainUI();
                obj.TbU2A_AskToShow_MainUI();
                Assert.Single(n.NativeCalls(), Bridge + "U2A_AskToShow_MainUI()");
                // An incoming command hands control back to Unity, so the ask after it is sent
                // again.
                n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":3,\"id\":\"101\"}"));
                obj.TbU2A_AskToShow_MainUI();
                Assert.Single(n.NativeCalls(), Bridge + "U2A_AskToShow_MainUI()");

                // The second request, from "b", is held back while the first is unanswered.
                obj.Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence("a");
                obj.Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence("b");
                Assert.Single(n.NativeCalls(), Bridge + "U2A_AskToShow_SelectEmptyHouseIdPageSequence()");
                // A picker answer with result 2 ends the wait, so the request from "c" is sent.
                n.Native("TbHomeBarNativeObj", "OnTbNativeObjCallBack", n.Envelope("{\"cmd\":4,\"result\":2}"));
                obj.Tb_U2A_AskToShow_SelectEmptyHouseIdPageSequence("c");
                Assert.Single(n.NativeCalls(), Bridge + "U2A_AskToShow_SelectEmptyHouseIdPageSequence()");
            }
        }

        // D5: the chat plug-in's toast (ShowAlertView, ApplicationUiTool.ShowTip) needs the plug-in initialised and runs
        // on the UI thread, short or long.
        [Fact]
        public void D5_ChatToastsNeedTheInitialisedPluginAndRunOnTheUiThread()
        {
            using (NativeHost n = new NativeHost(false))
            {
                // Before Initialize, the alert reaches no device call.
                OblavelEMObject.Singleton.ShowAlertView("too early", AlertViewDuration.Long);
                // Nothing is recorded before Initialize, so the alert was dropped, not queued.
                Assert.Empty(n.NativeCalls());
                OblavelEMObject.Singleton.Initialize(false);
                // Drains the calls Initialize made so the list below holds only the two toasts.
                n.Output();
                OblavelEMObject.Singleton.ShowAlertView("登录成功", AlertViewDuration.Long);
                ApplicationUiTool.Singleton.ShowTip("发送成功");

                // Each toast is posted through runOnUiThread, and then the plug-in method runs;
                // the long duration picks ShowAlertView_L and ShowTip picks ShowAlertView_S.
                Assert.Equal(new[]
                {
                    "com.unity3d.player.UnityPlayer.currentActivity.runOnUiThread(Runnable)",
                    "com.oblavel.oblavelemchatplugin.OblavelEMObject.GetTEMObjectInstance.ShowAlertView_L(\"登录成功\")",
                    "com.unity3d.player.UnityPlayer.currentActivity.runOnUiThread(Runnable)",
                    "com.oblavel.oblavelemchatplugin.OblavelEMObject.GetTEMObjectInstance.ShowAlertView_S(\"发送成功\")",
                }, n.NativeCalls());
            }
        }

        // D5: the home-bar and camera plug-ins' short toasts; ShowMessage drops a repeat inside its throttle time.
        [Fact]
        public void D5_HomeBarAndCameraToastsAndTheThrottle()
        {
            using (NativeHost n = new NativeHost(false))
            {
                TbUCamObj cam = TbUCamObj.Singleton;
                TbHomeBarNativeObj bar = TbHomeBarNativeObj.Singleton;
                // Drains the start calls of both plug-ins.
                n.Output();
                bar.TbHomeBarNative_Toast_Short("加入购物车成功");
                // The first message, with a window of 0, is shown as a home-bar short toast.
                bar.ShowMessage("模型不存在！", 0f);
                // The same text comes right after with a window of 60 and is dropped, so the list
                // below holds it once.
                bar.ShowMessage("模型不存在！", 60f);
                cam.TbUCamShowToast_Short("saved");

                // The camera toast goes to its own plug-in's instance, not to the home-bar bridge.
                Assert.Equal(new[]
                {
                    Bridge + "TbHomeBarNative_Toast_Short(\"加入购物车成功\")",
                    Bridge + "TbHomeBarNative_Toast_Short(\"模型不存在！\")",
                    "com.oblavel.tbucamsave.TbUCamObject.GetInstance.TbUCamShowToast_Short(\"saved\")",
                }, n.NativeCalls());
            }
        }
    }
}
