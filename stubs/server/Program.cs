// Stand-in for the ad platform's servers: runs StandInServer on 127.0.0.1 until Ctrl+C.
using System;
using System.Threading;

namespace EvroVo.StandIn.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: EvroVo.StandIn.Server.exe PORT");
                return 2;
            }

            var server = new StandInServer();
            server.Start(port);
            Console.WriteLine("stand-in server listening on {0}", server.BaseAddress);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
