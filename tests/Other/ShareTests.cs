/*
 * Exercises the panorama share from the 3D scene. One test checks Share360's refusals for low
 * quality, no login, an unsaved scene and a missing main camera. Another shares a single room,
 * whose six uploaded faces appear on the page at Share360Url and whose URL goes to the native
 * share call. The others cover the reset after a failed upload and an all-rooms share of a loaded
 * design. Successful runs log in and mark the scene as a design set, which passes the saved-scene
 * check that an empty scene with no work id fails.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Oblavel;
using UnityEngine;
using Xunit;

namespace Tests.Other
{
    // H1: the 360° panorama share (Scene3D → CubemapMaker2 → upload_360img → native share).
    public class ShareTests
    {
        [Fact]
        public void Share360UploadsTheSixFacesAndHandsTheUrlToTheNativeShare()
        {
            using (OtherHost h = new OtherHost())
            {
                h.LogIn();
                // Start_DesignSet is set here because, as the second test shows, an empty scene
                // with no saved work id is refused.
                TSingleton<UtilParam>.Me.startOption = Start3DSceneOption.Start_DesignSet;
                TSingleton<UtilParam>.Me.channel = 0;
                Scene3D scene = h.ShareScene();
                h.Output();

                scene.Share360();
                Assert.True(scene.transform.Find("ShareChoose").gameObject.activeSelf);
                // Space_0 shares the current room only. The chooser hides and capture starts, and
                // the wait ends once uploading has produced a URL.
                OtherHost.Tap(scene.gameObject, "ShareChoose/Space_0");
                Assert.True(h.Host.Until(() => scene.Share360Url != ""));

                // Each face upload logs one line, so one room gives six.
                Assert.Equal(6, h.Output().Count(l => l.StartsWith("[Error] url upload=")));
                Assert.True(scene.transform.Find("SharePlatForm").gameObject.activeSelf);
                Assert.False(scene.transform.Find("ShareChoose").gameObject.activeSelf);
                Assert.False(IOCcam.Instance.isCapturing);
                // Once the URL is set, the progress text is back at 0 and the capture flag is
                // cleared.
                Assert.Equal("0", LoadingPanel.Me.percent.text);
                using (HttpClient http = new HttpClient())
                {
                    // the six faces, posted one a request, all on the share's one page
                    string[] faces = Regex.Matches(http.GetStringAsync(scene.Share360Url).Result, "<img src=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
                    // Each image name ends in _<face>.jpg; the face parts, in page order, must
                    // equal the EnumDir names in declaration order.
                    Assert.Equal(System.Enum.GetNames(typeof(EnumDir)), faces.Select(f => f.Split('_').Last().Replace(".jpg", "")));
                    Assert.All(faces, f => Assert.True(http.GetAsync(f).Result.IsSuccessStatusCode));
                }

                OtherHost.Tap(scene.gameObject, "SharePlatForm/Platform_2");
                // Platform_2 passes the URL and the index 2 to the native share method, which is
                // recorded as a [native] line.
                Assert.Contains("[native] com.oblavel.tbhomebarnative.TbHomeBarNativeBridge.GetInstance.U2A_Share360(\"" + scene.Share360Url + "\", 2)", h.Output());
            }
        }

        [Fact]
        public void Share360ChecksQualityLogInSavedSceneAndCamera()
        {
            using (OtherHost h = new OtherHost())
            {
                Scene3D scene = h.ShareScene();
                h.Output();
                // Quality level 0 is refused. The level is then put back to 2, the value OtherHost
                // starts with, so the next checks reach their own branches.
                QualitySettings.SetQualityLevel(0);
                scene.Share360();
                Assert.Contains("改设备配置过低", string.Join("\n", h.Output()));
                QualitySettings.SetQualityLevel(2);

                // With no login, the user is told to log in, the native login view is requested
                // and the chooser stays hidden.
                scene.Share360();
                string said = string.Join("\n", h.Output());
                Assert.Contains("请先登录后再分享", said);
                Assert.Contains("U2A_UnityNeedLogInView(", said);
                Assert.False(scene.transform.Find("ShareChoose").gameObject.activeSelf);

                h.LogIn();
                TSingleton<UtilParam>.Me.startOption = Start3DSceneOption.Start_EmptyScene;
                TSingleton<UtilParam>.Me.newOrOverWrittenDesignWorkId = "";
                // The user is logged in, but an empty scene with no design work id counts as
                // unsaved.
                scene.Share360();
                Assert.Contains("请先保存后再分享", string.Join("\n", h.Output()));
                Assert.False(scene.transform.Find("ShareChoose").gameObject.activeSelf);

                // Camera.main returns null once the only main camera is inactive, and
                // CreateCubemap reports that instead of capturing.
                Camera.main.gameObject.SetActive(false);
                CubemapMaker2.Instance.CreateCubemap();
                Assert.Contains("没有正确设置相机main!", string.Join("\n", h.Output()));
            }
        }

        [Fact]
        public void Share360UploadFailureClosesTheProgressAndSaysSo()
        {
            using (OtherHost h = new OtherHost())
            {
                h.LogIn();
                TSingleton<UtilParam>.Me.startOption = Start3DSceneOption.Start_DesignSet;
                TSingleton<UtilParam>.Me.channel = 0;
                Scene3D scene = h.ShareScene();
                scene.Share360();
                // The server stops after the chooser is open but before a room is picked, so the
                // uploads fail.
                h.Host.Server.Stop();
                h.Output();

                OtherHost.Tap(scene.gameObject, "ShareChoose/Space_0");
                Assert.True(h.Host.Until(() => h.Output().Any(l => l.Contains("Toast_Short(\"上传失败！\")"))));
                // A failed upload clears the share flag and the URL, leaves the platform list
                // hidden and closes the download progress.
                Assert.False(scene.IsShare);
                Assert.Equal("", scene.Share360Url);
                Assert.False(scene.transform.Find("SharePlatForm").gameObject.activeSelf);
                Assert.False(LoadingPanel.Me.transform.Find("Download").gameObject.activeSelf);
            }
        }
        // All rooms of a loaded design (house 501: living room, bedroom): this room, then the player goes to the next room's
        // station, its products load, that room is captured, and the share platforms are offered.
        [Fact]
        public void Share360OfAllRoomsCapturesEachRoomOfTheLoadedDesign()
        {
            using (OtherHost h = new OtherHost())
            {
                h.LogIn();
                foreach (string verb in new[] { "scene3d", "sharescene" })
                {
                    Program.Execute(verb);
                }
                int loads = 0;
                // Counts finished product loads. The handler is attached to a static event and
                // detached in finally, so later tests are not counted.
                On_DesignSet_Load_AllProducts_InChannel_Finished onLoaded = (set, channel, failed) => loads++;
                TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished += onLoaded;
                try
                {
                    TbServerBridge.Singleton.TbCommand_To_Load_Scene("31", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, false);
                    Assert.True(h.Host.Until(() => loads == 1));
                    // 120 frames let the loaded scene settle after its products finish, before
                    // sharing starts.
                    h.Host.Frames(120);
                    Scene3D scene = Scene3D.Me;
                    scene.Share360();
                    h.Output();

                    OtherHost.Tap(scene.gameObject, "ShareChoose/Space_1");
                    // Space_1 selects every room, which sets is_All before capture begins.
                    Assert.True(CubemapMaker2.Instance.is_All);
                    Assert.True(h.Host.Until(() => scene.transform.Find("SharePlatForm").gameObject.activeSelf));
                }
                finally
                {
                    TbDesignSet_SceneData_Obj._on_DesignSet_Load_AllProducts_InChannel_Finished -= onLoaded;
                }
                // Two rooms of six faces each give twelve upload lines.
                Assert.Equal(12, h.Output().Count(l => l.StartsWith("[Error] url upload=")));
                // After the last room the space id list is emptied and the share flag is cleared.
                Assert.Empty(Scene3D.Me.SpaceId);
                Assert.False(Scene3D.Me.IsShare);
                // The player was moved to the second room's station at x 6 to capture it, and
                // stays there.
                Assert.Equal(6f, Util.PlayerRoot.transform.position.x); // the bedroom's station
                using (HttpClient http = new HttpClient())
                {
                    // each room's six faces, all on the work's one page
                    string page = http.GetStringAsync(Scene3D.Me.Share360Url).Result;
                    // The number before the face name identifies the room, so grouping by it must
                    // give two groups of six images.
                    Assert.Equal(new[] { 6, 6 }, Regex.Matches(page, "<img src=\"[^\"]+_(\\d+)_\\w+\\.jpg\"").GroupBy(m => m.Groups[1].Value).Select(g => g.Count()));
                }
            }
        }
    }
}
