using System;
using System.Linq;
using System.Threading;
using Common;
using Network;

namespace Example
{
    /// <summary>
    /// Connects a Client to the server named on the command line, prints every NetEvent, and once
    /// the devices are known prints them with their channels: <c>Example ADDRESS [SECONDS]</c>.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            int seconds = args.Length > 1 ? int.Parse(args[1]) : 10;
            ManualResetEventSlim devicesKnown = new ManualResetEventSlim();
            Client client = new Client(address, null);
            client.OnLineMsg += e =>
            {
                Console.WriteLine("{0} dev {1}/{2} unit {3} {4}", e.MsgType, (DevType.type)e.DevType, e.DevID, e.UnitID, e.Msg1);
                if (e.MsgType == NetEvent.type.OnGetDevList)
                {
                    devicesKnown.Set();
                }
            };
            if (devicesKnown.Wait(TimeSpan.FromSeconds(seconds)))
            {
                // The maps of the devices arrive just after their list.
                Thread.Sleep(2000);
                foreach (Device dev in client.LookForAllDev(DevType.type.All))
                {
                    Console.WriteLine("device {0} {1} online {2}", dev.DevType, dev.DevID, dev.IsOnline);
                    foreach (Channel chl in client.LookForAllChls(dev.DevType).Where(c => c.DevID == dev.DevID))
                    {
                        Console.WriteLine("  channel {0} aux {1}", chl.ToString(), chl.ListAuxChl.Count);
                    }
                }
            }
            else
            {
                Console.WriteLine("no device list within {0} s", seconds);
            }
            client.Dispose();
        }
    }
}
