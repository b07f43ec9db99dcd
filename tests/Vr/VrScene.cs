// Test helper for area G: the app started and its VR scenes built by the Player's own code (Program.Start, Program.Vr*),
// the design "Warm oak living" (work 31: house 501, sofa 101 and coffee table 104 in room 0) loaded as a user loads it, the
// devices driven as the Player drives them, and reset to rest between tests.
using System;
using MojingSample.CrossPlatformInput;
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Vr
{
    public class VrScene : IDisposable
    {
        public const string Head = Program.VrHead;
        public const int LeftHand = 1;
        public const int RightHand = 2;
        public readonly Host Host;

        public VrScene()
        {
            Host = new Host();
            // Rest runs before Program.Start so the app starts against devices at rest and cleared
            // shared state, not what an earlier test left behind.
            Rest();
            Program.Start(Host.Address, false);
        }

        // The devices at rest and the VR session's shared state as at start (before and after each test).
        static void Rest()
        {
            foreach (string b in new[] { "OK", "Submit", "C", "MENU", "UP", "DOWN", "LEFT", "RIGHT", "CENTER" })
            {
                CrossPlatformInputManager.SetButton(b, false);
            }
            // Devices 0 to 3 are cleared, which covers LeftHand (1) and RightHand (2).
            for (int i = 0; i < 4; i++)
            {
                SteamVR_Controller.SetState(i, 0, 0, Vector2.zero);
            }
            Application.platform = RuntimePlatform.Android;
            UtilParam.Me.VrMode = false;
            UtilParam.Me.channel = 0;
            UtilParam.Me.spaceName = 0;
            MenuController.buttonCurIndex = -1;
            SecondUiController.show_flag = false;
            FollowCemeraCenterCross.current_state = FollowCemeraCenterCross.InWhichVROperatePattern.FreeSelecting;
            SaveData.Button_DataVRAB.Clear();
            Util.SpecialEntity = null;
            Util.SpecialSubObj = null;
            Util.SceneRoot = null;
        }

        public void Dispose()
        {
            Host.Dispose();
            Rest();
        }

        // An object of the scene at that path (it must be there, active or not).
        public static GameObject Place(string path)
        {
            return Program.VrFind(path);
        }

        public void LogIn(string phone = "13800000001", string password = "111111")
        {
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            TbServerBridge.Singleton.Tb_UserLogIn(phone, password);
            Host.Until(() => TbServerBridge.Singleton.P_IsUserLogIn);
        }

        // The 3D scene with its Mojing VR parts (`vrscene mojing`), the design loaded (the world root is hidden until a scene
        // loads), the player walked to where the test stands (else the design's check-in point), then VR entered by the 3D
        // scene's VR button.
        public void EnterVr(Vector3? stand = null)
        {
            Program.VrMojingScene();
            // The two frames let the Mojing scene finish building before the design is loaded into
            // it.
            Host.Frames(2);
            Design();
            if (stand != null)
            {
                // The player is moved before ConvertVirtual, so VR starts from the test's stand
                // point and not the check-in point.
                Place("WorldRoot/Player").transform.position = stand.Value;
            }
            Scene3D.Me.ConvertVirtual();
            Host.Frames(2);
        }

        // The design "Warm oak living" (work 31) loaded as the native app asks for it (TbCommand_To_Load_Scene): house, room 0's products.
        public void Design()
        {
            Host.Until(() => TbServerBridge.Singleton.P_IsServerBridgeInit);
            Program.Execute("TbServerBridge.TbCommand_To_Load_Scene(\"31\", Start_DesignSet, CanEdit, 0, false)");
            // Both products are waited for, because the tests need the sofa and the coffee table.
            // If either never appears, Until's result fails the assert here and the test does not
            // go on.
            Assert.True(Host.Until(() => null != HouseProduct("101") && null != HouseProduct("104")));
            Host.Frames(5);
        }

        // In the loaded design, the user stands beside sofa 101 (at 2.5, 0, 2), points the laser at it and presses K: the sofa
        // is selected and its furniture menu opens.
        public GameObject SelectSofa()
        {
            EnterVr(new Vector3(2.5f, 0, 2f));
            GameObject sofa = HouseProduct("101");
            LookAt(sofa);
            Host.Frames(2);
            Key(KeyCode.K);
            Host.Frames(20);
            return sofa;
        }

        // A product of the loaded design, as the asset manager holds it.
        public static GameObject HouseProduct(string id)
        {
            // The `?.` and the null return let Until poll while the product list does not exist
            // yet or the product has not loaded.
            TbProduct_Rep_Obj rep = TbAssetsManager.Singleton.AskToGet_AllProductsLists()?.Find(p => p.P_ID == id);
            return null == rep ? null : rep.P_MainAssetObject;
        }

        // A part of a product (a child holding a collider), as the gaze or the laser meets it.
        public static GameObject Part(GameObject product)
        {
            // Only direct children are searched, and the first one with a collider in transform
            // order is returned.
            foreach (Transform child in product.transform)
            {
                if (child.GetComponent<Collider>() != null)
                {
                    return child.gameObject;
                }
            }
            // Throws when no direct child has a collider.
            throw new System.ArgumentException(product.name + " has no part with a collider");
        }

        // SteamVR's part of the scene (`vrscene steam`), on a Windows host.
        public static SteamVRController SteamVr()
        {
            // The platform is set before the SteamVR scene is built. Rest sets it back to Android
            // afterwards.
            Application.platform = RuntimePlatform.WindowsPlayer;
            return Program.VrSteamScene();
        }

        // The head's pose: pitch down > 0, yaw to the right > 0.
        public static void Look(float pitch, float yaw)
        {
            Program.VrLook(pitch, yaw);
        }

        // The head turned so that the gaze (and the laser under it) points at the object's collider.
        public static void LookAt(GameObject target)
        {
            Program.VrLookAt(Program.VrTarget(target));
        }

        public static void LookAt(Vector3 point)
        {
            Program.VrLookAt(point);
        }

        // The user keeps the gaze on an object (the head follows it while it moves) for some frames.
        public void Gaze(GameObject target, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // The head is re-aimed on every frame, so the gaze stays on a target that moves.
                LookAt(target);
                Host.Frames(1);
            }
        }

        // The gaze rests on a VR UI button until the cross's focus animation ends (the engine's animation event).
        public void GazeComplete(GameObject button)
        {
            // Three frames of gaze come before the animation event is fired, so the cross is on
            // the button when the focus ends.
            Gaze(button, 3);
            AnimationEnds(FollowCemeraCenterCross.Me.gameObject, "WalkFocus");
            Host.Frames(2);
        }

        public static void Key(KeyCode key)
        {
            Program.VrKey(key);
        }

        // A Mojing controller button pressed and released over a few frames (the SDK reports it in later frames).
        public void Button(string name)
        {
            Program.Execute("vrbutton " + name + " down");
            // Two frames after each edge let the SDK report the press before the release arrives.
            Host.Frames(2);
            Program.Execute("vrbutton " + name + " up");
            Host.Frames(2);
        }

        public static void AnimationEnds(GameObject go, string clip)
        {
            Program.VrAnimationEnds(go, clip);
        }

        // A Vive controller's state as the headset reports it (taken up in a later frame): buttons pressed and touched, pad axis.
        public void Hand(int device, ulong pressed, ulong touched, Vector2 axis, int frames = 1)
        {
            SteamVR_Controller.SetState(device, pressed, touched, axis);
            // With the default of one frame, the new state is taken up before the method returns.
            Host.Frames(frames);
        }

        // The right Vive controller pointed at a world point.
        public static void Aim(Vector3 at)
        {
            Program.VrAim(false, at);
        }
    }
}
