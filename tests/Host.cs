// Test helper: the host's part for one test — a fresh engine, an in-process server stand-in on loopback, frames on demand.
using System;
using System.IO;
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
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "apptests", Guid.NewGuid().ToString("N"));
        if (withServer)
        {
            Server = ServerStandIn.Start(0);
            Address = "127.0.0.1:" + Server.Port;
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

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Server != null)
        {
            Server.Stop();
        }
    }
}
