/*
 * Checks how TbServerBridge behaves when things go wrong: a server error code, a server not yet
 * listening, a next-page request with nothing left, calls made before start-up, and a session or
 * auth code the server rejects. Catch counts one named event and keeps its last arguments.
 * Kit.Call returns an event's arguments in the order request state, error type, message, payload.
 */
using Oblavel;
using StandInServer;
using UnityEngine;
using Xunit;
using Err = Oblavel.TbAbsoluteData.ErrType;

namespace Tests.Bridge
{
    // The error paths that every bridge job rests on.
    public class ErrorPathTests
    {
        [Fact]
        public void ServerErrorCodeReachesTheEventWithoutPayload()
        {
            using (Host host = new Host())
            {
                TbServerBridge bridge = Kit.Start(host);
                // A server error still counts as a finished request: state Succeed, the ErrType, a
                // message naming the command, and a null payload. The network and init flags stay
                // true.
                object[] detail = Kit.Call(host, "_onGetGoodDetaill", () => bridge.Tb_GetGoodsDetail("999"));
                Assert.Equal(new object[] { RequestState.Succeed, Err.ParamsIncorrect, "goods_detail : Server Return Error Code: ParamsIncorrect", null }, detail);
                Assert.True(bridge.P_IsNetworkOk);
                Assert.True(bridge.P_IsServerBridgeInit);
            }
        }

        [Fact]
        public void UnreachableServerIsAskedAgainUntilItAnswers()
        {
            using (Host host = new Host(false))
            {
                ServerStandIn probe = ServerStandIn.Start(0);
                int port = probe.Port;
                probe.Stop();
                using (Catch started = new Catch("_onStartServerBridgeCompleted"))
                {
                    TbServerBridge bridge = Kit.New("127.0.0.1:" + port);
                    // Thirty frames with short sleeps give the bridge time to fail and try again;
                    // it must stay uninitialised and raise no completion event.
                    for (int i = 0; i < 30; i++)
                    {
                        host.Frames(1);
                        System.Threading.Thread.Sleep(5);
                    }
                    Assert.False(bridge.P_IsServerBridgeInit);
                    Assert.Equal(0, started.Count);
                    bridge.Tb_GetHouseRand();

                    ServerStandIn server = ServerStandIn.Start(port);
                    try
                    {
                        Assert.True(host.Until(() => bridge.P_IsServerBridgeInit));
                        // Many failed attempts still end in exactly one completion event once the
                        // server answers.
                        Assert.Equal(1, started.Count);
                    }
                    finally
                    {
                        server.Stop();
                    }
                }
            }
        }

        [Fact]
        public void NoMorePagesIsToldWithoutARequest()
        {
            using (Host host = new Host())
            using (Catch noMore = new Catch("_on_ThereIsNoMorePage"))
            using (Catch goods = new Catch("_onGetGoodListFromSupplier"))
            {
                TbServerBridge bridge = Kit.Start(host);
                // Before any list request, asking for the next page reports no more pages at once;
                // the event's first argument echoes the flag passed in.
                bridge.Tb_GetGoodsListFromSupplier_WantNext(true);
                Assert.Equal(new object[] { true, TbServerBridge.ConstVal_GetGoodsListFromSupplier }, noMore.Last);
                Kit.Call(host, "_onGetGoodListFromSupplier", () => bridge.Tb_GetGoodsListFromSupplier("1"));
                bridge.Tb_GetGoodsListFromSupplier_WantNext(false);
                Assert.Equal(new object[] { false, TbServerBridge.ConstVal_GetGoodsListFromSupplier }, noMore.Last);
                // Ten frames with still only one list reply show that the WantNext(false) call
                // sent no request.
                host.Frames(10);
                Assert.Equal(1, goods.Count);
            }
        }

        [Fact]
        public void CallsBeforeTheStartAreDropped()
        {
            using (Host host = new Host())
            using (Catch rand = new Catch("_onGetHouseRand"))
            {
                TbServerBridge bridge = Kit.New(host.Address);
                // The call is not queued: after start-up and ten more frames the rand event has
                // not fired.
                bridge.Tb_GetHouseRand();
                Assert.True(host.Until(() => bridge.P_IsServerBridgeInit));
                host.Frames(10);
                Assert.Equal(0, rand.Count);
                Assert.Equal("501", Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[3]);
            }
        }

        [Fact]
        public void SessionErrorsRestartTheBridgeWithANewAppLogin()
        {
            using (Host host = new Host())
            using (Catch started = new Catch("_onStartServerBridgeCompleted"))
            {
                TbServerBridge bridge = Kit.LogIn(host);
                // A session the server rejects yields SessionIdIncorrect, logs the user out and
                // restarts the bridge. started reaches 2 because LogIn's own start counted once,
                // and the new session differs from the old one.
                string session = bridge.Get_SessionId();
                bridge.Set_SessionId("0000");
                Assert.Equal(Err.SessionIdIncorrect, Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[1]);
                Assert.False(bridge.P_IsUserLogIn);
                Assert.True(host.Until(() => started.Count >= 2 && bridge.P_IsServerBridgeInit));
                Assert.True(bridge.P_IsServerBridgeInit);
                string renewed = bridge.Get_SessionId();
                Assert.NotEqual(session, renewed);

                // A rejected auth code yields UnauthorizedAccess and a third restart, after which
                // a plain call succeeds again.
                bridge.Set_AuthCode("0000");
                Assert.Equal(Err.UnauthorizedAccess, Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[1]);
                Assert.True(host.Until(() => started.Count >= 3 && bridge.P_IsServerBridgeInit));
                Assert.NotEqual(renewed, bridge.Get_SessionId());
                Assert.Equal(RequestState.Succeed, Kit.Call(host, "_onGetHouseRand", bridge.Tb_GetHouseRand)[0]);
            }
        }
    }
}
