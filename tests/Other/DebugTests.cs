/*
 * Drives the app's debug aids through a fresh OtherHost per test: the frame-rate overlay's colour
 * and its event registration, Log's in-memory line list and its file under persistentDataPath, the
 * Test component's G and F keys, the number-key branches of UIManagerController's non-public
 * Update2 called by reflection, and two components that log pointer positions or a fixed line.
 * Assertions mostly read what the app printed. OtherHost.Output returns the captured console and
 * then clears it, so a bare h.Output() call before an action drops earlier lines and the next call
 * sees only what that action wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Oblavel;
using TestCenter.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Other
{
    // H2 FPS overlay, H3 on-screen and file log, H4 test harness keys, H5 debug hotkeys and loggers.
    public class DebugTests
    {
        [Fact]
        public void FpsOverlayIsWhiteAtSpeedAndRedBelowThirty()
        {
            using (OtherHost h = new OtherHost())
            {
                Program.Execute("sceneobj FPS ShowFPS Show=true");
                ShowFPS fps = GameObject.Find("FPS").GetComponent<ShowFPS>();
                // Short sleeps keep frames quick, so the measured rate stays high and the text
                // stays white.
                RunFor(h, 0.7, 5);
                Assert.Equal(Color.white, fps.FPSStyle.normal.textColor);
                // A 60 ms sleep per frame caps the rate near 1000 / 60 ≈ 16.7 frames a second,
                // which is under thirty, so the colour turns red; the work each frame does only
                // lowers the rate further.
                RunFor(h, 1.2, 60);
                Assert.Equal(Color.red, fps.FPSStyle.normal.textColor);
                Assert.Equal(40, fps.FPSStyle.fontSize);

                // FPSTest has an id of its own: ShowFPS does not listen to the camera change that LoadingPanel listens to.
                Dictionary<int, List<UtilEventHandler>> handlers = (Dictionary<int, List<UtilEventHandler>>)typeof(UtilGlobalEvent)
                    .GetField("m_handlers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UtilGlobalEvent.Me);
                // m_handlers is private, so it is read by reflection. It maps an event id, cast to
                // int, to its handler list, and a handler's Target is the component that
                // registered it.
                Assert.Contains(handlers[(int)GlobalEvent.FPSTest], x => x.Target == fps);
                // GetValueOrDefault with an empty list lets the check pass when no handler at all
                // is registered for that id, instead of throwing on a missing key.
                Assert.DoesNotContain(handlers.GetValueOrDefault((int)GloablEvent.Camera_Change, new List<UtilEventHandler>()), x => x.Target == fps);
            }
        }

        /// <summary>
        /// Steps the host one frame at a time until the wall-clock deadline passes, sleeping after
        /// each frame. The sleep sets the frame rate that ShowFPS measures, and a non-positive
        /// duration runs no frame.
        /// </summary>
        static void RunFor(OtherHost h, double seconds, int sleepMs)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                h.Host.Frames(1);
                Thread.Sleep(sleepMs);
            }
        }

        [Fact]
        public void ErrorsGoOnScreenAndIntoTheLogFileUnderPersistentDataPath()
        {
            using (OtherHost h = new OtherHost())
            {
                string dir = Application.persistentDataPath + "/yd_res/";
                Directory.CreateDirectory(dir);
                // A stale file from an earlier run is written first, so the check after the Log
                // object starts shows that starting deletes it.
                File.WriteAllText(dir + "outLog.txt", "old run");
                // mLines is static and survives between tests, so it is emptied before this test's
                // lines are compared.
                Log.mLines.Clear();
                Program.Execute("sceneobj Log Log");
                h.Host.Frames(1);
                Assert.False(File.Exists(dir + "outLog.txt"));

                // Info and Warning calls are made too, yet neither list below holds their lines;
                // the screen list and the file receive only the error and exception lines.
                Log.Info("info {0}", 1);
                Log.Warning("warning {0}", 2);
                Log.Error("error {0}", 3);
                // One exception yields two lines: its type with its message, then the message
                // after an Exception: prefix.
                Log.Exception(new InvalidOperationException("broken"));
                h.Host.Frames(2);

                Assert.Equal(new[] { "error 3", "System.InvalidOperationException: broken", "Exception:broken" }, Log.mLines.ToArray());
                Assert.Equal(new[] { "error 3", "System.InvalidOperationException: broken", "Exception:broken" },
                    File.ReadAllLines(dir + "outLog.txt").Select(l => l.TrimStart('\uFEFF')).ToArray());

                Log.WriteText("note.txt", "first");
                // The second write replaces the first instead of appending to it, so the file
                // holds only second.
                Log.WriteText("note.txt", "second");
                Assert.Equal("second", File.ReadAllText(dir + "note.txt").TrimStart('\uFEFF').Trim());
            }
        }

        [Fact]
        public void TestHarnessKeysSendTheSmokeRequestsAndFeedTheNativeCommandFile()
        {
            using (OtherHost h = new OtherHost())
            {
                h.LogIn();
                Program.Execute("sceneobj Test Test");
                Test test = GameObject.Find("Test").GetComponent<Test>();
                h.Host.Frames(1);
                h.Output();

                // Num chooses which request G sends. With 7.2 the reply is logged after the CeShi
                // WWW return prefix, and the test waits for a reply whose error field is 0 and
                // whose result list starts with a work_id.
                test.Num = "7.2";
                h.Key(KeyCode.G);
                Assert.True(h.Host.Until(() => h.Output().Any(l => l.Contains("CeShi WWW return: {\"error\":\"0\",\"result\":[{\"work_id\""))));

                test.Num = "10.3";
                h.Key(KeyCode.G);
                // Twenty frames let the request chosen by 10.3 go out; its effect is checked
                // through the user's address list, not through the console.
                h.Host.Frames(20);
                TbUserAddressInfoLite[] list = null;
                // The lambda keeps the latest list the bridge hands back. It is attached to a
                // static event and detached in finally, so no later test receives it.
                OnGetUserAddressList got = (s, e, m, l) => list = l;
                TbServerBridge._onGetUserAddressList += got;
                try
                {
                    Assert.True(h.Host.Until(() =>
                    {
                        // Each poll asks again, so the wait ends on the first reply that holds an
                        // address with the expected name; until a reply arrives, list stays null.
                        TbServerBridge.Singleton.Tb_GetUserAddressList();
                        return list != null && list.Any(a => a.AddressName == "地址名称");
                    }));
                }
                finally
                {
                    TbServerBridge._onGetUserAddressList -= got;
                }

                // The file points server_ip at the test host and carries a session id of its own,
                // which the bridge is expected to adopt after F.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "test.json"),
                    "{\"server_ip\":\"" + h.Host.Address + "\",\"msg_id\":\"7\",\"sess_id\":\"s-from-file\",\"auth_cod\":\"a1\",\"is_login\":\"1\",\"user_type\":\"1\",\"param\":{\"cmd\":0}}");
                h.Output();
                h.Key(KeyCode.F);
                // F logs the file's content at error level after a fixed prefix, so the line
                // starts with that prefix followed by the JSON.
                Assert.Contains(h.Output(), l => l.StartsWith("[Error] 收到测试{\"server_ip\""));
                Assert.Equal("s-from-file", TbServerBridge.Singleton.Get_SessionId());
            }
        }

        [Fact]
        public void DebugHotkeysOfUpdate2WriteTheFileAndRoundTripJson()
        {
            using (OtherHost h = new OtherHost())
            {
                UIManagerController ui = UIManagerController.Me;
                // Update2 is non-public, so it is fetched by reflection and called directly while
                // the key is held. The key is then released so later frames do not see it held.
                MethodInfo update2 = typeof(UIManagerController).GetMethod("Update2", BindingFlags.NonPublic | BindingFlags.Instance);

                Input.SetKey(KeyCode.Alpha5, true);
                update2.Invoke(ui, null);
                Input.SetKey(KeyCode.Alpha5, false);
                h.Host.Frames(1);
                // The Alpha5 branch writes helloworld.txt under yd_res; the byte order mark and
                // surrounding whitespace are trimmed before comparing.
                Assert.Equal("welcome to beijing", File.ReadAllText(Application.persistentDataPath + "/yd_res/helloworld.txt").TrimStart('\uFEFF').Trim());

                Input.SetKey(KeyCode.Alpha7, true);
                update2.Invoke(ui, null);
                Input.SetKey(KeyCode.Alpha7, false);
                h.Host.Frames(1);
                Input.SetKey(KeyCode.Alpha8, true);
                update2.Invoke(ui, null);
                Input.SetKey(KeyCode.Alpha8, false);
                h.Host.Frames(1);
                // Output is read once, after both Alpha7 and Alpha8 have run, so the two expected
                // lines are checked only as a pair.
                string said = string.Join("\n", h.Output());
                // The lines print array elements by index: element 2 holds the number 3 and
                // element 1 the string afx2.
                Assert.Contains("[Error] data.arr[2]:3", said);
                Assert.Contains("[Error] data.arr[1]:afx2", said);
            }
        }

        [Fact]
        public void PointerAndDateLoggersWriteTheirLines()
        {
            using (OtherHost h = new OtherHost())
            {
                // Placing the object starts its component, which logs one fixed line at log level.
                Program.Execute("sceneobj Dater TestScripts");
                Assert.Contains(h.Output(), l => l == "[Log] 16815.09:07:16");

                Program.Execute("sceneobj List RectTransform");
                // Place makes the missing Row parent under List, so Name sits two levels below a
                // RectTransform root.
                Program.Execute("sceneobj List/Row/Name NameButtonClick");
                NameButtonClick click = GameObject.Find("List/Row/Name").GetComponent<NameButtonClick>();
                h.Host.Frames(1);
                // Drops the start-up output so that only the pointer lines are compared.
                h.Output();
                click.OnPointerDown(new PointerEventData(null) { position = new Vector2(10, 10) });
                // The first release is 30 and 40 units from its press and is followed by a line
                // with the object's name. The second release is 390 units away on x and gets no
                // name line, so only the nearby release counts as a click.
                click.OnPointerUp(new PointerEventData(null) { position = new Vector2(40, 50) });
                click.OnPointerDown(new PointerEventData(null) { position = new Vector2(10, 10) });
                click.OnPointerUp(new PointerEventData(null) { position = new Vector2(400, 10) });
                // Each event logs its position as a three-component vector with z 0, and the name
                // line comes after the release position.
                Assert.Equal(new[] { "[Error] (10.0, 10.0, 0.0)", "[Error] (40.0, 50.0, 0.0)", "[Error] Name", "[Error] (10.0, 10.0, 0.0)", "[Error] (400.0, 10.0, 0.0)" }, h.Output().ToArray());
            }
        }
    }
}
