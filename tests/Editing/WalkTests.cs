/*
 * Drives the walking scenes one frame at a time and checks the player, the main camera and the HUD
 * after each step. Positions and angles are set directly on Util.PlayerRoot, and input arrives as
 * faked touches or as script commands. s.Frames advances the engine so the components under test
 * react, and s.Until keeps stepping until a value that depends on the server, such as
 * UtilParam.Me.channel, changes. Each test builds its own Scene inside using, so it is disposed
 * even when an assertion fails.
 */
using UnityEngine;
using Xunit;

namespace Tests.Editing
{
    // E19-E23: going through doors, jumping between rooms, looking around, auto-walk, the safety plane.
    public class WalkTests
    {
        [Fact]
        public void E19_StandingAtADoorAndLookingAtItOffersTheDoorWhichTakesThePlayerThrough()
        {
            using (Scene s = new Scene())
            {
                Scene3D hud = s.Hud();
                GameObject player = Util.PlayerRoot;
                GameObject open = hud.transform.Find("OpenDoor").gameObject;
                // At x = 1 the player faces the door (yaw 90, along +x) but is too far from it, so
                // the OpenDoor button stays hidden; at x = 2.4 below it is offered.
                player.transform.position = new Vector3(1f, 0f, -2f);
                player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                s.Frames(1);
                Assert.False(open.activeSelf);

                player.transform.position = new Vector3(2.4f, 0f, -2f);
                s.Frames(2);
                Assert.True(open.activeSelf);
                // The offered button holds the door it will use, the house's men/zhandian-2
                // object, compared by reference.
                Assert.Same(s.House.transform.Find("men/zhandian-2").gameObject, open.GetComponent<DoorLogic>().channelObject);
                // Turning to yaw 0 on the same spot hides the button and turning back shows it
                // again, so the offer depends on facing as well as on distance.
                player.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                s.Frames(1);
                Assert.False(open.activeSelf);
                player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                s.Frames(1);
                Assert.True(open.activeSelf);

                Scene.AfterStartUp();
                // The click itself, before any frame runs, moves the player 1.2 units on along x
                // (from 2.4 to 3.6), keeps yaw 90 and sets the camera's local position to (0, 1.6,
                // 0).
                open.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Scene.Near(new Vector3(3.6f, 0f, -2f), player.transform.position);
                Scene.Near(90f, player.transform.eulerAngles.y);
                Scene.Near(new Vector3(0f, 1.6f, 0f), Util.MainCameraObj.transform.localPosition);
                s.Frames(2);
                Assert.False(open.activeSelf);
                // The room change reaches UtilParam.Me.channel only after the network answers, so
                // the test steps frames until it reads 2.
                Assert.True(s.Until(() => UtilParam.Me.channel == 2));
            }
        }
    
        [Fact]
        public void E20_StationListOffersOtherRoomsAndJumpsThere()
        {
            using (Scene s = new Scene())
            {
                Scene3D hud = s.Hud();
                GameObject panel = hud.transform.Find("QuickGoUI").gameObject;
                GameObject content = panel.transform.Find("Scroll View/Viewport/Content").gameObject;
                QuickGoUI quickGo = panel.GetComponent<QuickGoUI>();

                // Entries are named by room number and the current room is left out. Before the
                // jump the single entry is "2"; after moving into room 2, the list shows "0"
                // instead.
                panel.SetActive(true);
                Assert.Equal(1, content.transform.childCount);
                GameObject bedroom = content.transform.GetChild(0).gameObject;
                Assert.Equal("2", bedroom.name);
                Assert.Equal("主卧", bedroom.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);

                Scene.AfterStartUp();
                // The jump lands at (6, 0, -2) facing yaw 0 and closes the panel at once with its
                // entries removed. The channel change again waits on the network.
                quickGo.QuickGoUIBtnClick(bedroom);
                Scene.Near(new Vector3(6f, 0f, -2f), Util.PlayerRoot.transform.position);
                Scene.Near(0f, Util.PlayerRoot.transform.eulerAngles.y);
                Assert.False(panel.activeSelf);
                Assert.Equal(0, content.transform.childCount);
                Assert.True(s.Until(() => UtilParam.Me.channel == 2));

                // The HUD is set active again before the panel is reopened; the rebuilt list's
                // first entry is now room 0.
                hud.gameObject.SetActive(true);
                panel.SetActive(true);
                Assert.Equal("0", content.transform.GetChild(0).name);
                Assert.Equal("客厅", content.transform.GetChild(0).Find("Text").GetComponent<UnityEngine.UI.Text>().text);
            }
        }
    
        /// <summary>
        /// Builds a touch with only its position and phase set.
        /// </summary>
        static Touch Finger(float x, float y, TouchPhase phase)
        {
            Touch t = new Touch();
            t.position = new Vector2(x, y);
            t.phase = phase;
            return t;
        }

        [Fact]
        public void E21_DraggingTurnsThePlayerAndTiltsTheCameraAndPinchingZooms()
        {
            using (Scene s = new Scene())
            {
                AutoControlPlayer look = Scene.Child("UIRoot/UICamera/TouchPad").GetComponent<AutoControlPlayer>();
                GameObject player = Util.PlayerRoot;

                // Each touch is handed both to Input.SetTouches and, at its start and end, to the
                // pad's pointer handlers.
                Input.SetTouches(Finger(960f, 540f, TouchPhase.Began));
                look.OnPointerDown(Scene.Pointer(new Vector2(960f, 540f)));
                // Four moves of (25, 13.5) pixels, two frames each, end at (1060, 594): 100 pixels
                // across and 54 up from the start.
                for (int i = 1; i <= 4; i++)
                {
                    Input.SetTouches(Finger(960f + 25f * i, 540f + 13.5f * i, TouchPhase.Moved));
                    s.Frames(2);
                }
                // 100 pixels across turn the player by 13.333 degrees. 54 pixels up tilt the
                // camera to -3.375 degrees, which reads as 356.625 because Euler angles come back
                // in the range 0 to 360.
                Scene.Near(13.333f, player.transform.eulerAngles.y, 0.01f);
                Scene.Near(356.625f, Util.MainCameraObj.transform.localEulerAngles.x, 0.01f);
                Input.SetTouches(Finger(1060f, 594f, TouchPhase.Ended));
                look.OnPointerUp(Scene.Pointer(new Vector2(1060f, 594f)));
                s.Frames(1);
                // A new touch that the pad never got OnPointerDown for must not turn the player,
                // even 340 pixels to the right.
                Input.SetTouches(Finger(1400f, 594f, TouchPhase.Began));
                s.Frames(3);
                Scene.Near(13.333f, player.transform.eulerAngles.y, 0.01f);

                // Two fingers 100 pixels apart spread to 200 apart within one frame. The field of
                // view must end at 30 while the yaw stays where the drag left it.
                Input.SetTouches(Finger(900f, 540f, TouchPhase.Began), Finger(1000f, 540f, TouchPhase.Began));
                look.OnPointerDown(Scene.Pointer(new Vector2(1000f, 540f)));
                Input.SetTouches(Finger(850f, 540f, TouchPhase.Moved), Finger(1050f, 540f, TouchPhase.Moved));
                s.Frames(1);
                Scene.Near(30f, Scene.Camera.fieldOfView);
                Scene.Near(13.333f, player.transform.eulerAngles.y, 0.01f);
            }
        }
    
        [Fact]
        public void E23_SafetyPlaneReturnsAFallenPlayerAndTurnsSolidAfterRepeatedFalls()
        {
            using (Scene s = new Scene())
            {
                // The safety plane sits just under the floor at y = -0.01. Its tips arrive as
                // event 200 with a string payload.
                GameObject plane = Scene.Child("NewPlaneForPlayer");
                BoxCollider box = plane.GetComponent<BoxCollider>();
                NewPlaneForResetPlayer safety = plane.GetComponent<NewPlaneForResetPlayer>();
                Scene.Near(new Vector3(0f, -0.01f, 0f), plane.transform.position);
                System.Collections.Generic.List<string> tips = new System.Collections.Generic.List<string>();
                UtilGlobalEvent.Me.RegisterEvent(200, o => tips.Add((string)o));
                GameObject player = Util.PlayerRoot;
                // Standing above the plane raises no tip.
                player.transform.position = new Vector3(1f, 1f, 1f);
                s.Frames(2);
                Assert.Empty(tips);

                // Each drop to y = -0.8 crosses the plane, adds exactly one tip and puts the
                // player back at (0, 0, -2.5) within two frames.
                for (int fall = 1; fall <= 4; fall++)
                {
                    player.transform.position = new Vector3(1f, -0.8f, 1f);
                    s.Frames(2);
                    Assert.Equal(fall, tips.Count);
                    Scene.Near(new Vector3(0f, 0f, -2.5f), player.transform.position);
                }
                // The first and fourth tips carry different texts. After the fourth fall the
                // collider is no longer a trigger, so it has turned solid.
                Assert.Equal("检测角色穿过地板碰撞器", tips[0]);
                Assert.Equal("检测到木有设置地板碰撞器", tips[3]);
                Assert.False(box.isTrigger);

                // ResetNewPlaneStates makes the collider a trigger again.
                safety.ResetNewPlaneStates();
                Assert.True(box.isTrigger);
                for (int fall = 1; fall <= 3; fall++)
                {
                    player.transform.position = new Vector3(1f, -0.8f, 1f);
                    s.Frames(2);
                }
                // 21 steps of 0.5 seconds advance the engine by 10.5 seconds. The next fall is the
                // fourth since the reset, yet it gives the first tip text and leaves a trigger, so
                // the count was forgotten during the wait.
                for (int i = 0; i < 21; i++)
                {
                    EngineLoop.Step(0.5f);
                }
                player.transform.position = new Vector3(1f, -0.8f, 1f);
                s.Frames(2);
                Assert.Equal("检测角色穿过地板碰撞器", tips[tips.Count - 1]);
                Assert.True(box.isTrigger);
            }
        }
    
        [Fact]
        public void E22_ALongTapWalksThePlayerToTheFloorBelowItWhileATouchRestsOnThePad()
        {
            using (Scene s = new Scene())
            {
                ETCJoystick rightStick = Scene.Child("UIRoot/UICamera/EasyTouchControls/JoystickRight").GetComponent<ETCJoystick>();
                System.Collections.Generic.List<object> tips = new System.Collections.Generic.List<object>();
                UtilGlobalEvent.Me.RegisterEvent(200, o => tips.Add(o));
                GameObject player = Util.PlayerRoot;
                Vector3 start = player.transform.position;

                // The pad is pressed and a long tap is played with the same three numbers; the
                // walk target checked below is the floor point (1, 0, 2.95).
                Program.Execute("pointer UIRoot/UICamera/TouchPad down 1 1.4 2.95");
                Program.Execute("longtap 1 1.4 2.95");
                // Five frames are too soon: the player has not moved and no NewQuad object exists
                // yet.
                s.Frames(5);
                Scene.Near(start, player.transform.position);
                Assert.Null(GameObject.Find("NewQuad"));

                // After 100 more frames NewQuad exists, the right joystick is disabled during the
                // walk, and the player has moved along the straight line towards the target.
                s.Frames(100);
                Assert.NotNull(GameObject.Find("NewQuad"));
                Assert.False(rightStick.enabled);
                Scene.Near((new Vector3(1f, 0f, 2.95f) - start).normalized, (player.transform.position - start).normalized, 0.01f);
                // 1400 further frames bring the player within 0.1 of the target. Arrival removes
                // NewQuad, enables the joystick again and raises exactly one tip, the arrival
                // text.
                s.Frames(1400);
                Scene.Near(new Vector3(1f, 0f, 2.95f), player.transform.position, 0.1f);
                Assert.Null(GameObject.Find("NewQuad"));
                Assert.True(rightStick.enabled);
                Assert.Equal(new object[] { "已经到达了终点" }, tips.ToArray());
            }
        }
    }
}
