using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Oblavel;
using UnityEngine;
using Xunit;

namespace Tests.Native
{
    // Jobs D6-D7: the camera and album plug-in (TbUCamObj on the object "TbUCamObject").
    public class CameraTests
    {
        /// <summary>
        /// Every call on the camera plug-in's instance is recorded under this prefix, followed by
        /// the method name and its quoted arguments.
        /// </summary>
        const string Cam = "com.oblavel.tbucamsave.TbUCamObject.GetInstance.";

        // D6: the screen is encoded, written to the data path, moved to <gallery>/Camera and the gallery is scanned;
        // a second shot asked while one is in progress is dropped.
        [Fact]
        public void D6_ScreenshotIsMovedToTheGalleryAndScanned()
        {
            using (NativeHost n = new NativeHost(false))
            {
                string gallery = Path.Combine(Application.persistentDataPath, "gallery");
                // The gallery path the plug-in reports is answered from here, so the move lands in
                // a folder under the data path that the test can list afterwards.
                AndroidJavaObject.Answers["TbGetGalleryPath"] = gallery;
                List<object> done = new List<object>();
                Action<object> onShot = who => done.Add(who);
                // The completion event is static; it is removed in finally so a failing assert
                // cannot leave a handler for later tests.
                TbUCamObj._onTbScreenShotCompleted += onShot;
                try
                {
                    TbUCamObj.Singleton.UnityScreenShotAndMoveToPhotoAlbum(TbScreenShotEncode.PNG, "Scene3D");
                    // This second shot is asked before the first completes, so it is dropped: only
                    // "Scene3D" is reported and only one .png exists.
                    TbUCamObj.Singleton.UnityScreenShotAndMoveToPhotoAlbum(TbScreenShotEncode.JPEG, "Share");
                    n.Output();
                    // The shot is encoded, written and moved over frames; the asserts below rely
                    // on it having finished within these two.
                    n.Host.Frames(2);
                }
                finally
                {
                    TbUCamObj._onTbScreenShotCompleted -= onShot;
                }

                Assert.Equal(new object[] { "Scene3D" }, done);
                string shot = Assert.Single(Directory.GetFiles(Path.Combine(gallery, "Camera")));
                // The file name is Tbs_ plus a date-time stamp, and the extension follows the
                // encoding asked for.
                Assert.Matches(@"Tbs_\d{4}-\d{2}-\d{2}-\d{6}\.png$", shot);
                // These are the first four bytes of the PNG signature, which shows the file holds
                // the PNG encoding and not the dropped JPEG one.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
                // No Tbs_ file is left in the data path, so the shot was moved out of it and not
                // copied.
                Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "Tbs_*"));
                Assert.Contains(Cam + "ForceMediaScan(\"" + gallery + "\")", n.NativeCalls());
            }
        }

        // D7: the app asks the plug-in to take or pick a photo; the native side returns the saved path by UnitySendMessage.
        [Fact]
        public void D7_PhotoIsTakenOrPickedAndItsPathReturned()
        {
            using (NativeHost n = new NativeHost(false))
            {
                TbUCamObj cam = TbUCamObj.Singleton;
                List<string> saved = new List<string>();
                Action<string> onSaved = path => saved.Add(path);
                TbUCamObj._onSavePhotoCompleted += onSaved;
                try
                {
                    n.Output();
                    cam.StartPhotoFunctionality(TbUCamOption.TakePhoto);
                    cam.StartPhotoFunctionality(TbUCamOption.Gallary, false);
                    // TakePhoto is sent as "takePhoto" and Gallary as "takeSave"; the bool goes as
                    // "1" when left at its default and as "0" when false.
                    Assert.Equal(new[] { Cam + "TakePhoto(\"takePhoto\", \"1\")", Cam + "TakePhoto(\"takeSave\", \"0\")" }, n.NativeCalls());
                    // This is the native side's UnitySendMessage to "TbUCamObject"; the saved path
                    // reaches the event unchanged.
                    n.Native("TbUCamObject", "OnPhotoSaveReturn", "/sdcard/DCIM/Camera/IMG_20170105_102030.jpg");
                }
                finally
                {
                    TbUCamObj._onSavePhotoCompleted -= onSaved;
                }

                Assert.Equal(new[] { "/sdcard/DCIM/Camera/IMG_20170105_102030.jpg" }, saved);
            }
        }
    }
}
