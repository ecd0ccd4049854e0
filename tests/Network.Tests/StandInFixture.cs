using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using Network;
using StandInServer;

namespace Network.Tests
{
    /// <summary>
    /// The stand-in server with its device table on the client's port, and a Client that has
    /// logged in and learnt the devices and their channels. Every NetEvent is recorded.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        /// <summary>
        /// Events the server's timer brings every second, whatever the client asked.
        /// </summary>
        private static readonly NetEvent.type[] Periodic =
        {
            NetEvent.type.RecRtData, NetEvent.type.ServiceStatus, NetEvent.type.ClientHeartBeatResp, NetEvent.type.PrtChanged,
        };

        private readonly List<NetEvent> _events = new List<NetEvent>();
        private int _mark;
        private DateTime _lastDiscovery = DateTime.Now;

        public StandInFixture()
        {
            Server = new Server(null);
            Server.Start(int.Parse(OnLine.DefaultPort));
            Client = new Client("127.0.0.1", null);
            Client.OnLineMsg += e =>
            {
                lock (_events)
                {
                    _events.Add(e);
                    if (!Periodic.Contains(e.MsgType))
                    {
                        _lastDiscovery = DateTime.Now;
                    }
                    Monitor.PulseAll(_events);
                }
            };
            // Each device's maps, channel info and device info follow the device list in several
            // replies: the client is ready when they have stopped for a second.
            Wait(() => Client.LookForAllDev(DevType.type.All).Count > 0 && DateTime.Now - _lastDiscovery > TimeSpan.FromSeconds(1), 20);
        }

        public Server Server { get; }

        public Client Client { get; }

        /// <summary>
        /// Waits until done holds, at most 10 s; false on time-out.
        /// </summary>
        public static bool Wait(Func<bool> done, int seconds = 10)
        {
            return SpinWait.SpinUntil(done, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Forgets the events so far; the next WaitEvent looks only at later ones.
        /// </summary>
        public void Mark()
        {
            lock (_events)
            {
                _mark = _events.Count;
            }
        }

        /// <summary>
        /// The first event since the last Mark that matches, waiting at most 10 s; null on time-out.
        /// </summary>
        public NetEvent WaitEvent(Func<NetEvent, bool> match, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (_events)
            {
                while (true)
                {
                    NetEvent found = _events.Skip(_mark).FirstOrDefault(match);
                    TimeSpan left = end - DateTime.Now;
                    if (found != null || left <= TimeSpan.Zero)
                    {
                        return found;
                    }
                    Monitor.Wait(_events, left);
                }
            }
        }

        /// <summary>
        /// The first event of type t since the last Mark, waiting at most 10 s; null on time-out.
        /// </summary>
        public NetEvent WaitEvent(NetEvent.type t, int seconds = 10)
        {
            return WaitEvent(e => e.MsgType == t, seconds);
        }

        public void Dispose()
        {
            Client.Dispose();
            Server.Stop();
        }
    }
}
