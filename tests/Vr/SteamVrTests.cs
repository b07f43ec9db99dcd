// Area G (VR mode), HTC Vive (SteamVR, on a Windows host): entering and leaving, walking and turning, the laser with the
// furniture, and the room jump.
using UnityEngine;
using Xunit;
using Mask = SteamVR_Controller.ButtonMask;

namespace Tests.Vr
{
    public class SteamVrTests
    {
        // G17: on Windows, entering VR (Scene3D's VR button) also starts SteamVR: the 3D and UI cameras go, the camera rig,
        // [SteamVR] and the SteamVR UI come (head set where the 3D camera stood, room-jump buttons open); the controllers'
        // trigger turns a laser on; leaving VR (Escape) stops SteamVR and gives the cameras back at the head's place.
        [Fact]
        public void G17_EnterAndLeaveSteamVr()
        {
            using (VrScene s = new VrScene())
            {
                // SteamVR is set up before entering, so entering VR also starts it.
                SteamVRController vive = VrScene.SteamVr();
                s.EnterVr(new Vector3(1, 0, -2));
                Assert.NotNull(GameObject.Find("[CameraRig](Clone)"));
                Assert.NotNull(GameObject.Find("[SteamVR](Clone)"));
                Assert.False(VrScene.Place("UIRoot/UICamera").activeSelf);
                Assert.False(VrScene.Place("WorldRoot/Player/Camera").activeSelf);
                Assert.True(GameObject.Find("SteamVR_UI(Clone)").transform.Find("QuickGoSpace").gameObject.activeSelf);
                // The head starts 1.6 above the start point (1, 0, -2).
                Assert.True(Vector3.Distance(new Vector3(1, 1.6f, -2), vive.HeadsetTransform.position) < 0.001f);

                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                Transform pointer = vive.RightTrackObject.transform.GetChild(0).GetChild(0);
                Assert.True(pointer.gameObject.activeSelf);

                // The rig is shifted 0.5 in x before leaving, so the player comes back at 1 + 0.5
                // = 1.5, at a y of 0.02.
                vive.HeadsetTransform.parent.position += new Vector3(0.5f, 0, 0);
                VrScene.Key(KeyCode.Escape);
                s.Host.Frames(1);
                Assert.Null(GameObject.Find("[CameraRig](Clone)"));
                Assert.Null(GameObject.Find("SteamVR_UI(Clone)/QuickGoSpace"));
                Assert.True(VrScene.Place("UIRoot/UICamera").activeSelf);
                Assert.True(VrScene.Place("WorldRoot/Player/Camera").activeSelf);
                Assert.Equal(1.5f, VrScene.Place("WorldRoot/Player").transform.position.x, 3);
                Assert.Equal(0.02f, VrScene.Place("WorldRoot/Player").transform.position.y, 3);
            }
        }

        // Rule: on the phone (Android) entering VR leaves SteamVR alone.
        [Fact]
        public void G17_NoSteamVrOnAndroid()
        {
            using (VrScene s = new VrScene())
            {
                VrScene.SteamVr();
                // The platform is set after SteamVr(), and it still keeps SteamVR from starting.
                Program.Execute("vrplatform Android");
                s.EnterVr();
                Assert.Null(GameObject.Find("[CameraRig](Clone)"));
                Assert.True(VrScene.Place("UIRoot/UICamera").activeSelf);
            }
        }

        // G18: a touchpad touched on one controller walks the rig along the head's flat forward/right (0.5 m/s at full
        // axis); with both controllers on, the left touchpad turns the rig about the head instead (0.2° a frame at full x).
        [Fact]
        public void G18_WalkAndTurn()
        {
            using (VrScene s = new VrScene())
            {
                SteamVRController vive = VrScene.SteamVr();
                s.EnterVr();
                Transform rig = vive.CameraRigTransform;
                Transform head = vive.HeadsetTransform;
                // With the head turned 90°, its flat forward is +x, so touchpad (0, 1) walks along
                // x only.
                head.localRotation = Quaternion.Euler(0, 90, 0);
                s.Host.Frames(2);
                Vector3 from = rig.position;
                // 60 frames giving 0.5 m match 0.5 m/s only if 60 frames make one second.
                s.Hand(VrScene.RightHand, 0, Mask.Touchpad, new Vector2(0, 1), 60);
                Vector3 walked = rig.position - from;
                Assert.Equal(0.5f, walked.x, 2);
                Assert.Equal(0f, walked.y, 3);
                Assert.Equal(0f, walked.z, 2);
                // The right touchpad is let go first, so the left touchpad turns the rig instead
                // of walking it.
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);

                Vector3 headAt = head.position;
                float yaw = rig.eulerAngles.y;
                // 30 frames × 0.2° = 6°, and the head stays put because the rig turns about it.
                s.Hand(VrScene.LeftHand, 0, Mask.Touchpad, new Vector2(1, 0), 30);
                Assert.Equal(yaw + 6f, rig.eulerAngles.y, 1);
                Assert.True(Vector3.Distance(headAt, head.position) < 0.001f);
                BoxCollider body = rig.GetComponent<BoxCollider>();
                Assert.NotNull(body);
                // The rig has a body collider but sits on Ignore Raycast, so the laser passes
                // through it.
                Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), rig.gameObject.layer);
            }
        }
    
        // G19: the right trigger turns the laser on (green on furniture); a second pull on the sofa selects it (extent), a third
        // takes it: held, it slides over the floor with the laser's floor point; released, its place is checked; a touchpad
        // swipe turns it 15°; the grip picks it up and it follows the controller.
        [Fact]
        public void G19_LaserPointerAndFurniture()
        {
            using (VrScene s = new VrScene())
            {
                SteamVRController vive = VrScene.SteamVr();
                s.EnterVr(new Vector3(2.5f, 0, 2f));
                GameObject sofa = VrScene.HouseProduct("101");
                SteamVR_TrackedObject hand = vive.RightTrackObject;
                GameObject mesh = VrScene.Part(sofa);
                VrScene.Aim(mesh.GetComponent<Collider>().bounds.center);
                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                // The tint is read from the shared material, so this one object shows each later
                // change.
                Material beam = hand.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
                Assert.Equal(new Color(0f, 0f, 0.6f, 1f), beam.GetColor("_ColorTint"));
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);
                Assert.Equal(new Color(0f, 0.5f, 0f, 1f), beam.GetColor("_ColorTint"));
                // Aimed into empty air the beam turns red, against green on furniture.
                VrScene.Aim(new Vector3(0.2f, 5, 0.2f));
                s.Host.Frames(1);
                Assert.Equal(new Color(0.8f, 0f, 0f, 1f), beam.GetColor("_ColorTint"));
                VrScene.Aim(mesh.GetComponent<Collider>().bounds.center);
                s.Host.Frames(1);
                // The second pull on the sofa selects it.
                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                Assert.Equal(LayerMask.NameToLayer("SelectedEntity"), sofa.layer);
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);

                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                // i runs 0 to 10, so the aim's x goes from 1 down to 0.5; the sofa's x follows it,
                // while its z stays at 2.
                for (int i = 0; i <= 10; i++)
                {
                    VrScene.Aim(new Vector3(1 - 0.05f * i, 0, 1));
                    s.Host.Frames(1);
                }
                Assert.Equal(0.5f, sofa.transform.position.x, 2);
                Assert.Equal(2f, sofa.transform.position.z, 2);
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);
                // After release and the place check, the sofa stays at x 0.5.
                Assert.Equal(0.5f, sofa.transform.position.x, 2);

                VrScene.Aim(mesh.GetComponent<Collider>().bounds.center);
                s.Host.Frames(2);
                s.Hand(VrScene.RightHand, 0, Mask.Touchpad, new Vector2(1, 0), 2);
                s.Hand(VrScene.RightHand, 0, Mask.Touchpad, new Vector2(0, 1), 2);
                // 165 is one 15° step from the sofa's 180 (see RuleTests.AxisTurnsInWholeSteps).
                Assert.Equal(165f, sofa.transform.eulerAngles.y, 1);
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);

                s.Hand(VrScene.RightHand, Mask.Grip, 0, Vector2.zero, 2);
                hand.transform.position += new Vector3(0, 0.3f, 0);
                s.Host.Frames(1);
                // While the grip holds it, the sofa follows the controller to the exact position.
                Assert.Equal(hand.transform.position, sofa.transform.position);
            }
        }

        // G20: in the loaded house the SteamVR UI puts a button per other room (2, the bedroom) at its door, facing the headset;
        // the laser's trigger on a room's button moves the player and the rig to that room's station (the head at 1.6 m, as on
        // entering VR) and loads its channel; the buttons close and come back (for the new room) 4 s later.
        [Fact]
        public void G20_RoomJump()
        {
            using (VrScene s = new VrScene())
            {
                s.Host.Until(() => Time.realtimeSinceStartup > 2.5f);
                SteamVRController vive = VrScene.SteamVr();
                s.EnterVr();
                Transform doors = GameObject.Find("SteamVR_UI(Clone)/QuickGoSpace/Content").transform;
                // Only the other room gets a button; the current room is left out.
                Assert.Equal(1, doors.childCount);
                Transform room2 = doors.Find("2");
                Assert.Equal(3f, room2.position.x);
                Assert.Equal(-2f, room2.position.z);
                s.Host.Frames(1);
                // One frame lets the button turn to face the headset, to within 1°.
                Assert.True(Vector3.Angle(vive.HeadsetTransform.forward, room2.forward) < 1f);
                Assert.InRange(room2.localScale.x, 3f, 5f);

                SteamVR_TrackedObject hand = vive.RightTrackObject;
                GameObject go = room2.Find("go").gameObject;
                VrScene.Aim(go.GetComponent<Collider>().bounds.center);
                // As in G19, the first pull turns the laser on; the pull after re-aiming fires the
                // button.
                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                s.Hand(VrScene.RightHand, 0, 0, Vector2.zero, 2);
                VrScene.Aim(go.GetComponent<Collider>().bounds.center);
                s.Hand(VrScene.RightHand, 0, Mask.Trigger, Vector2.zero, 2);
                Transform player = VrScene.Place("WorldRoot/Player").transform;
                Assert.Equal(new Vector3(6, 0, -2), player.position);
                Assert.Equal(new Vector3(6, 1, -2), vive.CameraRigTransform.position);
                // The head ends up at 1.6 m, as when entering VR.
                Assert.Equal(1.6f, vive.HeadsetTransform.position.y, 3);
                Assert.False(doors.parent.gameObject.activeSelf);
                Assert.True(s.Host.Until(() => UtilParam.Me.channel == 2));
                // 250 frames at 1/60 s are about 4.17 s, just past the 4 s before the buttons
                // return.
                s.Host.Frames(250);
                Assert.True(doors.parent.gameObject.activeSelf);
                // The new list is for room 2: room 0 gets a button and room 2 does not.
                Assert.NotNull(doors.Find("0"));
                Assert.Null(doors.Find("2"));
            }
        }
}
}
