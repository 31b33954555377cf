// Stand-in for the sync engine, an outside program the UI can't work without. Started as
// "SyncEngine.exe <folder> [--named-pipe-suffix S]" (under mono here), it serves UIToSync on the
// engine pipe with answers computed from <folder>, and calls the UI through UIClient.
using System;
using System.IO;
using System.Threading;
using BelleLin;
using Shared;
using SyncUIIPC;

namespace SyncEngine
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: SyncEngine.exe <folder> [--named-pipe-suffix S]");
                return 1;
            }
            Logger.Override = Console.WriteLine;
            var quit = new ManualResetEvent(false);
            using (var ui = new UIClient(true))
            {
                var engine = new Engine(Path.GetFullPath(args[0]), ui, () => quit.Set());
                using (var server = new IPCServer(Utilities.Utilities.GetUniquePipeName("EngineServer", true), new UIToSync.Processor(engine)))
                {
                    server.Start();
                    new Thread(engine.TellUIReady) { IsBackground = true }.Start();
                    quit.WaitOne();
                }
            }
            return 0;
        }
    }
}
