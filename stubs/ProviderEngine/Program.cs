// Stand-in for the provider engine (a data server that cannot be had): the program's start.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace ProviderEngine
{
    internal static class Program
    {
        /// <summary>
        /// ProviderEngine.exe DATA.csv [PORT]: serves the samples of DATA.csv on 127.0.0.1:PORT
        /// until the process is stopped.
        /// </summary>
        private static int Main(string[] args)
        {
            ushort port = ProviderEngineServer.DefaultPort;
            if (args.Length < 1 || args.Length > 2 || !File.Exists(args[0]) || (args.Length == 2 && !ushort.TryParse(args[1], out port)))
            {
                Console.Error.WriteLine("Usage: ProviderEngine.exe DATA.csv [PORT]   (port {0} if not given)", ProviderEngineServer.DefaultPort);
                Console.Error.WriteLine("DATA.csv lines: device id, device name, topic id, topic name, UTC timestamp, value, quality");
                return 1;
            }

            using (ServiceHost host = ProviderEngineServer.Open(args[0], port))
            {
                Console.WriteLine("Provider engine stand-in serving {0} at {1}", args[0], host.Description.Endpoints[0].Address);
                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
