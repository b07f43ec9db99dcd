// Test helper: the host's part for one test — a fresh engine, an in-process server stand-in on loopback, frames on demand.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using StandInServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Host : IDisposable
{
    public readonly ServerStandIn Server;
    public readonly string Address;

    public Host(bool withServer = true)
    {
        EngineLoop.Reset();
        DropDeadHandlers();
        // Each test gets a fresh, empty save folder, so saved files never carry over between
        // tests.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "apptests", Guid.NewGuid().ToString("N"));
        if (withServer)
        {
            // Port 0 lets the system pick a free port. The address is built from the port actually
            // bound.
            Server = ServerStandIn.Start(0);
            Address = "127.0.0.1:" + Server.Port;
            WWWHelp.ResourceIP = "http://" + Address;
        }
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineLoop.Step();
        }
    }

    // Runs frames (giving the network time) until the condition holds; false after about ten seconds.
    public bool Until(Func<bool> condition)
    {
        // About 1000 steps with a 10 ms sleep each, roughly ten seconds. The condition is checked
        // once more after the last step.
        for (int i = 0; i < 1000; i++)
        {
            if (condition())
            {
                return true;
            }
            EngineLoop.Step();
            Thread.Sleep(10);
        }
        return condition();
    }

    // The app's static state outlives the engine's reset (in Unity the app lives as long as its world): handlers of
    // objects that earlier tests left destroyed, or of their plain objects (a house whose load never ended), are dropped,
    // so that one that throws can't keep an event from the rest, and static lists and plain singletons start empty, as at
    // the app's start.
    public static void DropDeadHandlers()
    {
        foreach (Type t in typeof(Oblavel.TbServerBridge).Assembly.GetTypes())
        {
            // Static fields of open generic types can't be read, so those types are skipped.
            if (t.ContainsGenericParameters)
            {
                continue;
            }
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(TSingleton<>))
            {
                t.BaseType.GetField("ms_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                // Arrays implement IList too, but Clear would zero their elements instead of
                // emptying them, so they are left alone.
                bool isList = typeof(System.Collections.IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsArray;
                System.Collections.IList list = isList ? f.GetValue(null) as System.Collections.IList : null;
                if (list != null)
                {
                    list.Clear();
                }
                Delegate handlers = typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral ? f.GetValue(null) as Delegate : null;
                if (handlers == null)
                {
                    continue;
                }
                foreach (Delegate h in handlers.GetInvocationList())
                {
                    // A UnityEngine.Object target uses Unity's equality, which counts a destroyed
                    // object as null. Any other non-null target is a plain instance, and its
                    // handler is dropped. Static handlers, whose target is null, are kept.
                    if (h.Target is UnityEngine.Object ? (UnityEngine.Object)h.Target == null : h.Target != null)
                    {
                        handlers = Delegate.Remove(handlers, h);
                    }
                }
                // Readonly fields are not written back.
                if (!f.IsInitOnly)
                {
                    f.SetValue(null, handlers);
                }
            }
        }
    }

    public void Dispose()
    {
        // Dispose repeats the reset so the next test starts from the same state.
        EngineLoop.Reset();
        DropDeadHandlers();
        if (Server != null)
        {
            Server.Stop();
        }
    }
}
