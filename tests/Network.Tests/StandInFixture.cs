using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using Google.ProtocolBuffers;
using Network;
using StandInServer;
using Xunit;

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
        private int _heardMark;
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
        /// Forgets the events and requests so far; WaitEvent, Since and Heard look only at later ones.
        /// </summary>
        public void Mark()
        {
            lock (_events)
            {
                _mark = _events.Count;
            }
            _heardMark = Server.Heard().Count;
        }

        /// <summary>
        /// The events since the last Mark that match, without waiting.
        /// </summary>
        public List<NetEvent> Since(Func<NetEvent, bool> match)
        {
            lock (_events)
            {
                return _events.Skip(_mark).Where(match).ToList();
            }
        }

        public List<NetEvent> Since(NetEvent.type t)
        {
            return Since(e => e.MsgType == t);
        }

        /// <summary>
        /// The requests the server heard since the last Mark, as it printed them.
        /// </summary>
        public List<string> Heard()
        {
            return Server.Heard().Skip(_heardMark).ToList();
        }

        /// <summary>
        /// The requests of the code to the device that the server heard since the last Mark.
        /// </summary>
        public List<string> Heard(ushort code, DevType.type devType, ushort devID)
        {
            string dev = " dev " + (byte)devType + "/" + devID + " ";
            return Heard().Where(l => l.StartsWith("req " + code + " ") && l.Contains(dev)).ToList();
        }

        /// <summary>
        /// Runs act and returns the requests of the code that the server hears from then on, in
        /// order, once it has heard count of them: each its packet and message (or null).
        /// </summary>
        public List<Tuple<NetworkBase.Packet, IMessage>> Heard(ushort code, int count, Action act)
        {
            List<Tuple<NetworkBase.Packet, IMessage>> heard = new List<Tuple<NetworkBase.Packet, IMessage>>();
            Action<NetworkBase.Packet, IMessage> hear = (packet, message) =>
            {
                if (packet.Code == code)
                {
                    lock (heard)
                    {
                        heard.Add(Tuple.Create(packet, message));
                    }
                }
            };
            Server.Requested += hear;
            try
            {
                act();
                Assert.True(Wait(() =>
                {
                    lock (heard)
                    {
                        return heard.Count >= count;
                    }
                }), "request " + code + " not heard");
            }
            finally
            {
                Server.Requested -= hear;
            }
            lock (heard)
            {
                return heard.ToList();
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
