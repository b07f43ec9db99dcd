// Stand-in for the app's HTTP server (not rebuilt): command line start, `dotnet run --project stubs/Server -- <port>`
// (port 0 or none picks a free port); prints the address and each act it answers; Ctrl+C stops it.
using System;
using System.Threading;

namespace StandInServer
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            var server = ServerStandIn.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            server.Log = Console.WriteLine;
            Console.WriteLine("Server stand-in listening on " + server.BaseUrl + " (port " + server.Port + "), Ctrl+C stops it");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
        }
    }
}
