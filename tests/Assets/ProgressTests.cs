/*
 * Checks loading feedback through LoadingPanel.Me and a ProgressBarManager assembled in the test.
 * It covers a spinner that cycles its child images frame by frame, a download panel that follows a
 * scene request, and per-product sliders that appear while a design loads and are gone once it
 * finishes.
 */
using System.Collections.Generic;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Assets
{
    // C9: the loading spinner, the scene download panel and the editor's per-product sliders with the remaining count.
    public class ProgressTests
    {
        [Fact]
        public void C9_SpinnerTurnsAndTheDownloadPanelShowsTheSceneBundle()
        {
            using (World w = new World())
            {
                LoadingPanel panel = LoadingPanel.Me;
                Transform imgs = panel.transform.Find("LoadingImg");
                // After showLoadingImgs(true), the first child image and the background are
                // visible. Twelve frames later the first is off and the third is on, so the images
                // advance with frames.
                panel.showLoadingImgs(true);
                Assert.True(imgs.GetChild(0).gameObject.activeSelf);
                Assert.True(panel.transform.Find("background").gameObject.activeSelf);
                w.Host.Frames(12);
                Assert.False(imgs.GetChild(0).gameObject.activeSelf);
                Assert.True(imgs.GetChild(2).gameObject.activeSelf);
                // Closing clears the panel's visible flag and hides the whole image group.
                panel.CloseLoadingImgs();
                Assert.False(panel.visible);
                Assert.False(imgs.gameObject.activeSelf);

                HashSet<string> details = new HashSet<string>();
                // Before any frame runs, the panel already shows its preparing text and a cancel
                // button.
                TbServerBridge.Singleton.TbCommand_To_Load_Scene("501", Start3DSceneOption.Start_EmptyScene, EditOption.CanEdit, 0, false);
                Assert.Equal("场景准备中", panel.detail.text);
                Assert.True(panel.transform.Find("Download/CancelDownload").gameObject.activeSelf);
                // Each poll stores the detail text, and only HouseLoaded ends the wait. The scene
                // bundle's name house_501 must be among the texts.
                w.Until(() => details.Add(panel.detail.text) && World.HouseLoaded || World.HouseLoaded, "the house");
                Assert.Contains("house_501", details);
                Assert.False(panel.transform.Find("Download").gameObject.activeSelf);
            }
        }

        [Fact]
        public void C9_EditorSlidersFollowEachProductAndTheRemainingCountIsShown()
        {
            using (World w = new World())
            {
                Application.platform = RuntimePlatform.WindowsEditor;
                // Each command names a scene path and a component; the GameObject.Find calls below
                // rely on those paths existing.
                Program.Execute("sceneobj UIRoot/ProgressBarManager/ProgressView/SliderItem/Text UI.Text");
                Program.Execute("sceneobj UIRoot/ProgressBarManager/ProgressView/SliderItem/Slider UI.Slider");
                Program.Execute("sceneobj UIRoot/ProgressBarManager/ProgressView/Grid RectTransform");
                Program.Execute("sceneobj UIRoot/ProgressBarManager/ShowNumberTe UI.Text");
                Program.Execute("sceneobj UIRoot/ProgressBarManager ProgressBarManager");
                Transform grid = GameObject.Find("UIRoot/ProgressBarManager/ProgressView/Grid").transform;
                Text remaining = GameObject.Find("UIRoot/ProgressBarManager/ShowNumberTe").GetComponent<Text>();

                int mostSliders = 0;
                TbServerBridge.Singleton.TbCommand_To_Load_Scene("31", Start3DSceneOption.Start_DesignSet, EditOption.CanEdit, 0, false);
                // The assignment inside the condition records the most slider rows seen so far.
                // Comparing it with 0 is always true, so it only samples and never ends the wait.
                w.Until(() => (mostSliders = Mathf.Max(mostSliders, grid.childCount)) >= 0 && World.HouseLoaded
                    && World.Product("101").Pb_IsMainGameObjectLoaded && World.Product("104").Pb_IsMainGameObjectLoaded, "the design");
                w.Host.Frames(2);
                // At least one slider must have appeared during the load. None may remain two
                // frames later, and the remaining-count text must end with zero and be disabled.
                Assert.True(mostSliders >= 1);
                Assert.Equal(0, grid.childCount);
                Assert.EndsWith("剩余数量：0", remaining.text);
                Assert.False(remaining.enabled);
            }
        }
    }
}
