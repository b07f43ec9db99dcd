// Test helpers for the server bridge: the app started as the Player starts it (the bridge pointed at the server, started,
// logged in) and a catch of one of the bridge's static events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Oblavel;
using UnityEngine;
using Xunit;

namespace Tests.Bridge
{
    static class Kit
    {
        // The Player's start objects (the bridge among them), pointed at the server before their first frame.
        public static TbServerBridge New(string address)
        {
            // Runs the same start as the Player; the bridge is only reachable afterwards through
            // its singleton.
            Program.Start(address, false);
            return TbServerBridge.Singleton;
        }

        public static TbServerBridge Start(Host host)
        {
            TbServerBridge bridge = New(host.Address);
            // Fails the test if the bridge never reports itself initialised within the host's
            // wait.
            Assert.True(host.Until(() => bridge.P_IsServerBridgeInit));
            return bridge;
        }

        public static TbServerBridge LogIn(Host host, string mobile = "13800000001", string password = "111111")
        {
            TbServerBridge bridge = Start(host);
            using (Catch login = new Catch("_onLogInCompleted"))
            {
                bridge.Tb_UserLogIn(mobile, password);
                Assert.True(host.Until(() => bridge.P_IsUserLogIn));
            }
            return bridge;
        }

        // Runs the call and returns the arguments of the event it raises (fails after about ten seconds).
        public static object[] Call(Host host, string eventName, Action call)
        {
            using (Catch c = new Catch(eventName))
            {
                call();
                // Only the last raising is returned, so an earlier raising of the same event
                // during the call is ignored.
                Assert.True(host.Until(() => c.Count > 0), eventName + " not raised");
                return c.Last;
            }
        }
    }

    // Records each raising of a static event of TbServerBridge until disposed.
    sealed class Catch : IDisposable
    {
        readonly EventInfo _event;
        readonly Delegate _handler;
        public readonly List<object[]> All = new List<object[]>();

        /// <summary>
        /// A wrong event name makes GetEvent return null, and the next line then throws.
        /// </summary>
        public Catch(string eventName)
        {
            _event = typeof(TbServerBridge).GetEvent(eventName, BindingFlags.Public | BindingFlags.Static);
            // The handler must have the event's exact delegate type for AddEventHandler, so it is
            // built from the type's Invoke signature. Each argument is boxed into one object[]; a
            // raising with (true, 5) adds { true, 5 } to All.
            ParameterExpression[] ps = _event.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Action<object[]> add = All.Add;
            Expression body = Expression.Invoke(Expression.Constant(add),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            _handler = Expression.Lambda(_event.EventHandlerType, body, ps).Compile();
            // Null target because the event is static.
            _event.AddEventHandler(null, _handler);
        }

        public int Count
        {
            get { return All.Count; }
        }

        public object[] Last
        {
            // Throws when nothing was caught; check Count first.
            get { return All[All.Count - 1]; }
        }

        public void Dispose()
        {
            // Static events outlive the test, so the handler must be removed or it keeps recording
            // into later tests.
            _event.RemoveEventHandler(null, _handler);
        }
    }
}
