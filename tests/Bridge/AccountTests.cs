using Oblavel;
using UnityEngine;
using Xunit;
using Err = Oblavel.TbAbsoluteData.ErrType;

namespace Tests.Bridge
{
    // B1, B2, B4-B10: the bridge's start and session, the user's account, addresses and the house lookup.
    public class AccountTests
    {
        [Fact]
        public void B1_StartKeepsTheSessionAndRestartGetsANewOne()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.New(host.Address);
                // The action is empty: nothing new is sent, and Kit.Call only waits for the
                // start's completion, whose payload at index 3 is true.
                object[] started = Kit.Call(host, "_onStartServerBridgeCompleted", () => { });
                Assert.Equal(new object[] { RequestState.Succeed, Err.AccessSucceed, "app_login : Return Json Success", true }, started);
                // The session id is kept in PlayerPrefs under the telrorix1.0_ prefix, and the
                // bridge must report the same value.
                string session = PlayerPrefs.GetString("telrorix1.0_sessionId");
                Assert.Equal(bridge.Get_SessionId(), session);
                // The auth code is MakeMd5_Mod over the stored msgId followed by the stored
                // authenKey, so it can be recomputed from PlayerPrefs alone.
                Assert.Equal(TbUtils.MakeMd5_Mod(PlayerPrefs.GetString("telrorix1.0_msgId") + PlayerPrefs.GetString("telrorix1.0_authenKey")), bridge.Get_AuthCode());

                // the heartbeat (connect_session every 900 frames) tells of a session the server no longer knows
                string expired = null;
                // Keeps the last log text that starts with "session" and leaves the value as it
                // was for any other message.
                Application.LogCallback onLog = (text, stack, type) => expired = text.StartsWith("session") ? text : expired;
                Application.logMessageReceived += onLog;
                try
                {
                    // An id the server never issued stands in for an expired session.
                    bridge.Set_SessionId("0000");
                    host.Frames(900);
                    // The reply to the heartbeat comes after the frames have run, hence the
                    // separate host.Until.
                    Assert.True(host.Until(() => expired != null));
                    Assert.Equal("session 过期！", expired);
                }
                finally
                {
                    // Unsubscribed in finally so the handler on the static event never outlives
                    // the test, even when an assertion fails.
                    Application.logMessageReceived -= onLog;
                }

                bridge.Tb_StopServerBridge();
                Assert.False(bridge.P_IsServerBridgeInit);
                // The restart completes through the same event as the first start; its session
                // must differ from both the first one and the fake 0000.
                Kit.Call(host, "_onStartServerBridgeCompleted", bridge.Tb_RestartServerBridge);
                Assert.True(bridge.P_IsServerBridgeInit);
                Assert.NotEqual(session, bridge.Get_SessionId());
                Assert.NotEqual("0000", bridge.Get_SessionId());
            }
        }

        [Fact]
        public void B2_NetworkStateFollowsTheRequests()
        {
            using (Host host = new Host())
            using (Catch notOk = new Catch("_onServerBridge_NetworkNotOk"))
            using (Catch ok = new Catch("_onServerBridge_NetworkBecameOk"))
            {
                // Both catchers are subscribed before the bridge starts, so each Count covers the
                // whole test.
                TbServerBridge bridge = Kit.Start(host);
                // With the server stopped the request ends with WebRequestError, the bridge marks
                // the network down and NotOk is raised once.
                host.Server.Stop();
                object[] failed = Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand);
                Assert.Equal(RequestState.WebRequestError, failed[0]);
                Assert.False(bridge.P_IsNetworkOk);
                Assert.Equal(1, notOk.Count);

                StandInServer.ServerStandIn again = StandInServer.ServerStandIn.Start(host.Server.Port);
                try
                {
                    Assert.Equal(RequestState.Succeed, Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[0]);
                    Assert.True(bridge.P_IsNetworkOk);
                    // Exactly one NetworkBecameOk for the return to a working network.
                    Assert.Equal(1, ok.Count);
                    // the new server knows no session (2005): the bridge restarts itself with a new app_login
                    Assert.True(host.Until(() => bridge.P_IsServerBridgeInit));
                }
                finally
                {
                    again.Stop();
                }
            }
        }

        [Fact]
        public void B4_RegisterAndVerifyAUser()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // [3..] takes the payload from index 3: the registered flag and the user type.
                // 13800000001 is a registered consumer; 13900000009 is not, and the steps below
                // register it.
                Assert.Equal(new object[] { true, UserType.Consumer }, Kit.Call(host, "_onIsUserRegisterReturn", () => bridge.Tb_IsUserRegister("13800000001"))[3..]);
                Assert.Equal(false, Kit.Call(host, "_onIsUserRegisterReturn", () => bridge.Tb_IsUserRegister("13900000009"))[3]);
                Assert.Equal(true, Kit.Call(host, "_onVerifyUserMobileReturn", () => bridge.Tb_VerifyUserMobile("13900000009"))[3]);
                // Order matters: code 000000 is refused, 123456 registers the number, and the same
                // registration a second time reports PhoneNumberHasRegistered.
                Assert.Equal(RegisterState.VeriCodeError, Kit.Call(host, "_onRegisterUserReturn", () => bridge.Tb_RegisterUser("13900000009", "000000", "999999"))[3]);
                Assert.Equal(RegisterState.Succeed, Kit.Call(host, "_onRegisterUserReturn", () => bridge.Tb_RegisterUser("13900000009", "123456", "999999"))[3]);
                Assert.Equal(RegisterState.PhoneNumberHasRegistered, Kit.Call(host, "_onRegisterUserReturn", () => bridge.Tb_RegisterUser("13900000009", "123456", "999999"))[3]);
                // A login's payload is user type, success flag and a number, so index 4 is the
                // success flag.
                Assert.Equal(true, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogIn("13900000009", "999999"))[4]);
                // A five-digit id is refused and an eighteen-digit one accepted for the same name.
                Assert.Equal(IdCardAuthResult.Error, Kit.Call(host, "_onVerifyUserIDReturn", () => bridge.Tb_VerifyUserPersonalId("12345", "Wang Wu"))[3]);
                Assert.Equal(IdCardAuthResult.Succeed, Kit.Call(host, "_onVerifyUserIDReturn", () => bridge.Tb_VerifyUserPersonalId("110101199003077777", "Wang Wu"))[3]);
                Texture2D captcha = (Texture2D)Kit.Call(host, "_onGetCaptCha", bridge.Tb_GetCaptCha)[2];
                Assert.Equal(1, captcha.width);
            }
        }

        [Fact]
        public void B5_LogInLogOutAndRecoverThePassword()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // A wrong password gives Unknown, false and 1 and leaves P_IsUserLogIn false; the
                // right one gives Consumer, true and 0.
                Assert.Equal(new object[] { UserType.Unknown, false, 1 }, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogIn("13800000001", "wrong"))[3..]);
                Assert.False(bridge.P_IsUserLogIn);
                object[] info = null;
                // The user info event follows the login's completion without a call of its own, so
                // it is caught and awaited.
                using (Catch userInfo = new Catch("_onGetUserInfoReturn"))
                {
                    Assert.Equal(new object[] { UserType.Consumer, true, 0 }, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogIn("13800000001", "111111"))[3..]);
                    Assert.True(host.Until(() => userInfo.Count > 0));
                    info = userInfo.Last;
                }
                Assert.Equal("Li Ming", ((TbUserInfo)info[3]).Name);
                Assert.Equal("1", bridge.Get_UserId());
                string loginCode = bridge.Get_LoginCode();
                // The login code is 16 characters, and relogin below keeps it unchanged.
                Assert.Equal(16, loginCode.Length);

                bool reloggedIn = false;
                // relogin reports through its callback rather than through an event.
                bridge.relogin(() => reloggedIn = true);
                Assert.True(host.Until(() => reloggedIn));
                Assert.Equal(loginCode, bridge.Get_LoginCode());

                Assert.Equal(true, Kit.Call(host, "_onLogOutCompleted", bridge.Tb_UserLogOut)[3]);
                Assert.False(bridge.P_IsUserLogIn);
                // Logging out clears the user id to an empty string.
                Assert.Equal("", bridge.Get_UserId());

                Assert.Equal(true, Kit.Call(host, "_onFindPassword", () => bridge.Tb_FindPassWord("13800000002"))[3]);
                Assert.Equal(false, Kit.Call(host, "_onFindPassword", () => bridge.Tb_FindPassWord("13999999999"))[3]);
                // The error type at index 1 shows the wrong code. With 123456 the mobile login
                // succeeds as DesignerOrMerchant and sets newpass, which the password login at the
                // end proves.
                Assert.Equal(Err.VerificationCodeIncorrect, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogin_UsingMobile("13800000002", "000000", ""))[1]);
                Assert.Equal(UserType.DesignerOrMerchant, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogin_UsingMobile("13800000002", "123456", "newpass"))[3]);
                Assert.True(bridge.P_IsUserLogIn);
                Kit.Call(host, "_onLogOutCompleted", bridge.Tb_UserLogOut);
                Assert.Equal(true, Kit.Call(host, "_onLogInCompleted", () => bridge.Tb_UserLogIn("13800000002", "newpass"))[4]);
            }
        }

        [Fact]
        public void B6_ProfileAndFriends()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                Texture2D avatar = new Texture2D(2, 2);
                // The region goes in as id 4 and is read back below as the name Xuhui; the avatar
                // upload shows up as a .jpg thumb url.
                Assert.Equal(true, Kit.Call(host, "_onEditUserCompleted", () => bridge.Tb_EditUser("Li Ming II", "4", "77 Xuhui Road", avatar))[3]);
                TbUserInfo info = (TbUserInfo)Kit.Call(host, "_onGetUserInfoReturn", bridge.Tb_GetUserInfo)[3];
                Assert.Equal("Li Ming II", info.Name);
                Assert.Equal("Xuhui", info.Region);
                Assert.Equal("77 Xuhui Road", info.Address);
                Assert.EndsWith(".jpg", info.ThumbUrl);
                // Tb_GetUserInfo stores the object it reports as P_userInfo.
                Assert.Same(info, bridge.P_userInfo);
                // The friend list's payload sits at index 4.
                Assert.Equal(new[] { "h0_13800000002", "h0_13800000003" }, Kit.Call(host, "_OnShowFriendsReturn", bridge.Tb_ShowFriends)[4]);
            }
        }

        [Fact]
        public void B7_AccountAndPayments()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                TbBasicAccountInfo account = (TbBasicAccountInfo)Kit.Call(host, "_onAccountInfoReturn", bridge.Tb_AccountInfo)[3];
                Assert.Equal("1200.00", account.Balance);
                Assert.Equal(2, ((TbBankInfoLite[])Kit.Call(host, "_onGetBank", bridge.Tb_GetBank)[3]).Length);
                Assert.Equal("liming@pay", ((TbPayTypeInfo)Kit.Call(host, "_OnGetPayType", bridge.Tb_GetPayType)[3]).P_Account_Name);
                // Paying by WXPay to li@wx changes the stored pay type: afterwards it reads type 2
                // with that account.
                Assert.Equal(true, Kit.Call(host, "_OnPayMoney", () => bridge.Tb_PayMoney(PayType.WXPay, "li@wx", "300", "Li Ming"))[3]);
                Assert.Equal(Err.AccessSucceed, Kit.Call(host, "_onPayLogReturn", bridge.Tb_PayLog)[1]);
                TbPayTypeInfo now = (TbPayTypeInfo)Kit.Call(host, "_OnGetPayType", bridge.Tb_GetPayType)[3];
                Assert.Equal(new[] { "2", "li@wx" }, new[] { now.P_Type, now.P_Account_Name });
                Assert.Equal(new object[] { true, "LM2024" }, Kit.Call(host, "_onGetPromoCode", bridge.Tb_GetPromoCode)[3..]);
            }
        }

        [Fact]
        public void B8_AddressBook()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // There are two addresses to start. The new one gets id 3, and the edit changes
                // its fourth argument from 6 to 4 and makes it default, read back as city Xuhui.
                Assert.Equal(2, ((TbUserAddressInfoLite[])Kit.Call(host, "_onGetUserAddressList", bridge.Tb_GetUserAddressList)[3]).Length);
                Assert.Equal(new object[] { true, "3" }, Kit.Call(host, "_onAddNewAddressComplete", () => bridge.Tb_AddNewAddress("Parents", "1", "6", "3 Lake Road", "13800000009"))[3..]);
                Assert.Equal(new object[] { true, "3" }, Kit.Call(host, "_onEditAddressComplete", () => bridge.Tb_EditUserAddress("3", "Parents", "1", "4", "5 Hill Road", "13800000009", true))[3..]);
                TbUserAddressInfoDetail detail = (TbUserAddressInfoDetail)Kit.Call(host, "_onGetUserAddressDetail", () => bridge.Tb_GetUserAddressDetail("3"))[3];
                Assert.Equal(new object[] { "Xuhui", "5 Hill Road", true }, new object[] { detail.City, detail.Address, detail.IsDefaultAddress });
                // Deleting id 2 succeeds once; the repeat finds nothing and returns false.
                Assert.Equal(true, Kit.Call(host, "_onDeleteUserAddress", () => bridge.Tb_DeleteUserAddress("2"))[3]);
                Assert.Equal(false, Kit.Call(host, "_onDeleteUserAddress", () => bridge.Tb_DeleteUserAddress("2"))[3]);
                TbUserAddressInfoLite[] left = (TbUserAddressInfoLite[])Kit.Call(host, "_onGetUserAddressList", bridge.Tb_GetUserAddressList)[3];
                Assert.Equal(new[] { "1", "3" }, System.Array.ConvertAll(left, a => a.AddressID));
                // Address 1 is no longer default, since the edit made 3 the default.
                Assert.False(left[0].IsDefaultAddress);
            }
        }

        [Fact]
        public void B9_FindAHouseThroughTheAddressTree()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // Walks the tree from the top: parent 0 gives China first, region 2 has two
                // children, region 3 holds Green Garden, community 1 has three blocks of which the
                // second has no children, block 1 has two buildings and building 1 has the houses
                // 501 and 502.
                Assert.Equal("China", ((TbRegionNode[])Kit.Call(host, "_onGetRegion", () => bridge.Tb_GetRegion("0"))[3])[0].P_RegionName);
                Assert.Equal(2, ((TbRegionNode[])Kit.Call(host, "_onGetRegion", () => bridge.Tb_GetRegion("2"))[3]).Length);
                Assert.Equal("Green Garden", ((TbCommunityNode[])Kit.Call(host, "_onGetCommunity", () => bridge.Tb_GetCommunity("3"))[3])[0].P_CommunityName);
                TbBlockNode[] blocks = (TbBlockNode[])Kit.Call(host, "_onGetBlocks", () => bridge.Tb_GetBlocks("1"))[3];
                Assert.Equal(new[] { true, false, true }, System.Array.ConvertAll(blocks, b => b.P_HasChildren));
                Assert.Equal(2, ((TbBuildingNode[])Kit.Call(host, "_onGetAptBuildingInBlock", () => bridge.Tb_GetAptBuildingInBlock("1"))[3]).Length);
                // With the first argument null the lookup uses the second, and block 2 gives
                // building 3.
                Assert.Equal("3", ((TbBuildingNode[])Kit.Call(host, "_onGetAptBuildingInBlock", () => bridge.Tb_GetAptBuildingInBlock(null, "2"))[3])[0].P_BuildingId);
                TbHouseNode[] houses = (TbHouseNode[])Kit.Call(host, "_onGetHouseNumber", () => bridge.Tb_GetHouseNumber("1"))[3];
                Assert.Equal(new[] { "501", "502" }, System.Array.ConvertAll(houses, h => h.P_EmptySceneID));
                Assert.Equal(2, ((TbRegionNode[])Kit.Call(host, "_onGetCommunityList", bridge.Tb_GetCommunityList)[3]).Length);
                // The list by its third argument alone yields houses in two communities.
                TbHouseNode_Full[] full = (TbHouseNode_Full[])Kit.Call(host, "_onGetHouseNumberList", () => bridge.Tb_GetHouseNumberList(null, null, "1"))[3];
                Assert.Equal(new[] { "Green Garden", "Lake View" }, System.Array.ConvertAll(full, h => h.P_CommunityName));
            }
        }

        [Fact]
        public void B10_RandomEmptyHouse()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // Two calls in a row give 501 then 502, so the test relies on a fresh host.
                Assert.Equal("501", Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[3]);
                Assert.Equal("502", Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[3]);
            }
        }
    }
}
