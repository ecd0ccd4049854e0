// Part of the stand-in server: the program and its options; it is no real server (see README.md).
using System;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Starts the stand-in server: <c>Server [--port N] [--log-archive FILE] [--devices FILE]</c>.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(Network.OnLine.DefaultPort);
            string logArchive = null;
            string devices = DeviceTable.DefaultPath;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--log-archive":
                        logArchive = args[i + 1];
                        break;
                    case "--devices":
                        devices = args[i + 1];
                        break;
                    default:
                        throw new ArgumentException("unknown option " + args[i]);
                }
            }
            Server server = new Server(logArchive, DeviceTable.Load(devices));
            server.Start(port);
            Console.WriteLine("listening on 127.0.0.1:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
