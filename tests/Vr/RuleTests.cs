// Area G (VR mode): the rules the VR jobs rest on (login before favourites, the controller axis's 15° steps, one menu
// step per button press, the wall/floor menu title).
using System;
using System.IO;
using MojingSample.CrossPlatformInput;
using MojingSample.CrossPlatformInput.MojingInput;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Vr
{
    public class RuleTests
    {
        // Without a login the favourite item asks the native app for its login view (and a toast); nothing is sent.
        [Fact]
        public void FavouriteNeedsLogin()
        {
            using (VrScene s = new VrScene())
            {
                s.SelectSofa();
                Text collect = VrScene.Place("UIRoot/VRMenu/Menu/MainMenu/FurnitureCollect/Text").GetComponent<Text>();
                string before = collect.text;
                // Native calls show up as console lines, so the console is captured and put back
                // in finally even if a frame throws.
                TextWriter console = Console.Out;
                StringWriter seen = new StringWriter();
                Console.SetOut(seen);
                try
                {
                    VRMainMenu.Instance.ClickFurnitureCollect();
                    s.Host.Frames(30);
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Both the toast and the login-view request are expected, and no favourite request
                // at all.
                Assert.Contains("TbHomeBarNative_Toast_Short(\"请登录后在保存\")", seen.ToString());
                Assert.Contains("U2A_UnityNeedLogInView(", seen.ToString());
                Assert.DoesNotContain("add_collected_goods", seen.ToString());
                // Without a login the favourite text stays as it was.
                Assert.Equal(before, collect.text);
            }
        }

        // The controller's x axis turns the selected item only in whole 15° steps: 0.2 a frame turns it once in five frames.
        [Fact]
        public void AxisTurnsInWholeSteps()
        {
            using (VrScene s = new VrScene())
            {
                GameObject sofa = s.SelectSofa();
                // One frame after I, move mode is on before the axis is set.
                VrScene.Key(KeyCode.I);
                s.Host.Frames(1);
                MojingInputManager.Instance.x = 1f;
                // Four frames leave the sofa at 180; the fifth takes it to 165, a whole step with
                // no part step in between.
                s.Host.Frames(4);
                Assert.Equal(180f, sofa.transform.eulerAngles.y, 2);
                s.Host.Frames(1);
                MojingInputManager.Instance.x = 0f;
                Assert.Equal(165f, sofa.transform.eulerAngles.y, 2);
            }
        }

        // A Mojing button held down for several frames moves the menu highlight once, when it is let go.
        [Fact]
        public void HeldButtonStepsOnce()
        {
            using (VrScene s = new VrScene())
            {
                s.SelectSofa();
                CrossPlatformInputManager.SetButton("UP", true);
                // Six held frames leave the index at 0; the step happens only on release.
                s.Host.Frames(6);
                Assert.Equal(0, MenuController.buttonCurIndex);
                CrossPlatformInputManager.SetButton("UP", false);
                s.Host.Frames(3);
                // After release, UP from 0 wraps to 4.
                Assert.Equal(4, MenuController.buttonCurIndex);
            }
        }

        // K on the floor opens the material menu titled for floors.
        [Fact]
        public void FloorMenuIsTitledForFloors()
        {
            using (VrScene s = new VrScene())
            {
                s.EnterVr(new Vector3(-1f, 0, -1f));
                GameObject floor = GameObject.Find("house_501/Rooms/Living/Floor");
                VrScene.Look(60, 0);
                s.Host.Frames(1);
                Assert.True(VrController.Me.RayDown);
                VrScene.Key(KeyCode.K);
                Assert.True(s.Host.Until(() => BuildingMaterialUiEvent.instance.BuildFirstMenuShow));
                // The laser's hit must be the floor itself for the menu to take the floor title.
                Assert.Same(floor, VrController.Me.VrHitObject);
                Assert.Equal("更换地板", VrScene.Place("UIRoot/VRBuild/Main/First/Text").GetComponent<Text>().text);
            }
        }
    }
}
