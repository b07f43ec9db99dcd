/*
 * Checks the shared rules that server requests depend on. These are the mapping from server error
 * codes to ErrType, the MD5 auth code and the time parsing, the session and auth code in a request
 * URL once the app starts against the in-process server, and the single asset manager object.
 */
using Oblavel;
using Oblavel.AssetBundleManager;
using UnityEngine;
using Xunit;

namespace Tests.Base
{
    // The rules that every server job rests on, and the shared singletons.
    public class BaseTests
    {
        [Fact]
        public void ServerErrorCodesMapToErrTypes()
        {
            // AccessSucceed and None must both equal what code "0" gives, so the two names share
            // one value; an unlisted code such as 9999 maps to Ignored.
            Assert.Equal(TbAbsoluteData.ErrType.AccessSucceed, TbAbsoluteData.GetTbServerError("0"));
            Assert.Equal(TbAbsoluteData.ErrType.None, TbAbsoluteData.GetTbServerError("0"));
            Assert.Equal(TbAbsoluteData.ErrType.SessionIdIncorrect, TbAbsoluteData.GetTbServerError("2005"));
            Assert.Equal(TbAbsoluteData.ErrType.UserHasLoggedOut, TbAbsoluteData.GetTbServerError("2007"));
            Assert.Equal(TbAbsoluteData.ErrType.Ignored, TbAbsoluteData.GetTbServerError("9999"));
            // Succeed and Completed must be the same value.
            Assert.Equal(RequestState.Succeed, RequestState.Completed);
        }

        [Fact]
        public void AuthCodeIsLowerHexMd5AndServerTimeIsUnixSeconds()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TbUtils.MakeMd5_Mod("abc"));
            // GetTime reads the text as seconds since the Unix epoch in local time, so 86400 is
            // one day after the epoch; empty or non-numeric text gives DefaultMachine_OriginTime.
            System.DateTime epoch = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            Assert.Equal(epoch.AddSeconds(86400), "86400".GetTime());
            Assert.Equal(TbUtils.DefaultMachine_OriginTime, "".GetTime());
            Assert.Equal(TbUtils.DefaultMachine_OriginTime, "soon".GetTime());
        }

        [Fact]
        public void RequestUrlCarriesTheSessionFromAppLogin()
        {
            using (Host host = new Host())
            {
                Program.Start(host.Address, false);
                TbServerBridge bridge = TbServerBridge.Singleton;
                Assert.True(host.Until(() => bridge.P_IsServerBridgeInit));
                string url = bridge.FormRequiredBaseUrl("get_house_rand");
                Assert.StartsWith("http://" + host.Address + "/api/?act=get_house_rand&", url);
                Assert.Contains("session_id=" + bridge.Get_SessionId(), url);
                // The authCode is the MD5 of the message id followed by the authentication key
                // that app login stores in PlayerPrefs.
                Assert.Contains("authCode=" + TbUtils.MakeMd5_Mod(bridge.Get_MsgId() + PlayerPrefs.GetString("telrorix1.0_authenKey")), url);
            }
        }

        [Fact]
        public void SpawningSingletonIsOneObjectUnderBothNames()
        {
            using (new Host(false))
            {
                TbAssetsManager a = TbAssetsManager.Singleton;
                Assert.Same(a, TbAssetsManager.Instance);
                // Both accessors return one object, only one such component exists in the scene,
                // and its GameObject carries the type's name.
                Assert.Equal(1, Object.FindObjectsOfType<TbAssetsManager>().Length);
                Assert.Equal("TbAssetsManager", a.gameObject.name);
            }
        }
    }
}
