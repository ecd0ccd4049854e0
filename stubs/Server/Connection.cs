// Part of the stand-in server: one client's link, its requests and the real-time data it watches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BTSCS;
using BTSPLUS;
using Google.ProtocolBuffers;
using MISC;
using NetworkBase;

namespace StandInServer
{
    /// <summary>
    /// One client: reads its frames, prints a line for each request and writes the replies; sends
    /// the real-time data of the devices it selected every second.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Bytes of log data per DOING reply.
        /// </summary>
        private const int LogChunk = 32768;

        /// <summary>
        /// Longest message a Plus packet carries; longer ones go in parts, as the client sends them.
        /// </summary>
        private const int PlusPart = 3996;

        /// <summary>
        /// The client type the log-download client logs in with; its 77 and 78 are log requests.
        /// </summary>
        private const byte LogClientType = 26;

        private readonly TcpClient _tcp;
        private readonly NetworkStream _stream;
        private readonly string _logArchive;
        private readonly DeviceTable _table;
        private readonly Server _server;
        private readonly object _sendLock = new object();
        private readonly HashSet<Tuple<int, int>> _selected = new HashSet<Tuple<int, int>>();
        private readonly Dictionary<string, List<byte>> _plusParts = new Dictionary<string, List<byte>>();
        private readonly DateTime _start = DateTime.Now;
        private byte _clientType;

        /// <summary>
        /// A client on the link; logArchive: the file sent to the log-download client, or null;
        /// server: what it heard and which requests it leaves unanswered or fails.
        /// </summary>
        public Connection(TcpClient tcp, string logArchive, DeviceTable table, Server server)
        {
            _tcp = tcp;
            _stream = tcp.GetStream();
            _logArchive = logArchive;
            _table = table;
            _server = server;
        }

        internal DeviceTable Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Seconds since the client came, the time of its real-time data.
        /// </summary>
        internal double Seconds
        {
            get { return (DateTime.Now - _start).TotalSeconds; }
        }

        /// <summary>
        /// Reads frames until the client goes.
        /// </summary>
        public void Run()
        {
            List<byte> buf = new List<byte>();
            byte[] chunk = new byte[65536];
            Timer realTime = new Timer(SendRealTime, null, 1000, 1000);
            try
            {
                while (true)
                {
                    int n = _stream.Read(chunk, 0, chunk.Length);
                    if (n <= 0)
                    {
                        break;
                    }
                    buf.AddRange(new ArraySegment<byte>(chunk, 0, n));
                    while (buf.Count >= NetworkBase.Packet.HeaderLen && NetworkBase.Packet.GetMsgLenFromData(buf) <= buf.Count)
                    {
                        int len = NetworkBase.Packet.GetMsgLenFromData(buf);
                        bool isEx = NetworkBase.Packet.IsExFrame(buf);
                        ushort code = NetworkBase.Packet.GetCodeFromData(buf);
                        byte[] frame = buf.GetRange(0, len).ToArray();
                        buf.RemoveRange(0, len);
                        Handle(isEx, code, frame);
                    }
                }
            }
            catch (IOException)
            {
                // The client closed the link.
            }
            catch (ObjectDisposedException)
            {
                // The server stopped.
            }
            realTime.Dispose();
            _tcp.Dispose();
        }

        /// <summary>
        /// Ends the link; Run then ends.
        /// </summary>
        internal void Close()
        {
            _tcp.Dispose();
        }

        private void Handle(bool isEx, ushort code, byte[] frame)
        {
            if (!isEx && code == 0)
            {
                OnLogin(frame);
                return;
            }
            Request req = Decode(code, frame);
            if (req == null)
            {
                return;
            }
            Console.WriteLine(req);
            _server.Hear(req.ToString());
            _server.OnRequested(req.Packet, req.Message);
            if (_clientType == LogClientType && code == 77)
            {
                OnGetLogInfo();
            }
            else if (_clientType == LogClientType && code == 78)
            {
                OnGetLogData();
            }
            else if (_server.IsUnanswered(code))
            {
                return;
            }
            else if (_server.IsFailing(code) || Replies.Refused(this, req))
            {
                Send(Replies.Failure(req));
            }
            else
            {
                DeviceEntry d = _table.Find(req.DevType, req.DevID);
                if (d != null)
                {
                    WorkState.Apply(_table, d, req);
                }
                foreach (NetworkBase.Packet reply in Replies.Answer(this, req))
                {
                    Send(reply);
                }
            }
        }

        /// <summary>
        /// The request in the frame; null while a Plus request's parts are still coming.
        /// </summary>
        private Request Decode(ushort code, byte[] frame)
        {
            RequestKind kind = Catalog.KindOf(code);
            // 77 and 78 are protobuf log requests only from the log client; from the desktop
            // client 78 is a binary part of a ZWJ firmware upgrade.
            if (kind == RequestKind.Proto && (code == 77 || code == 78) && _clientType != LogClientType)
            {
                kind = RequestKind.Classic;
            }
            switch (kind)
            {
                case RequestKind.Plus:
                    return JoinPlus(frame);
                case RequestKind.Proto:
                    return Catalog.DecodeProto(code, frame);
                default:
                    return Catalog.DecodeClassic(code, frame);
            }
        }

        /// <summary>
        /// Collects the parts of a Plus request (by device and command, in order) until the last.
        /// </summary>
        private Request JoinPlus(byte[] frame)
        {
            PacketPlus packet = new PacketPlus();
            packet.Decode(frame);
            string key = string.Format("{0}-{1}-{2}", packet.DevType, packet.DevID, packet.Code);
            List<byte> body;
            if (packet.SubIndex == 0 || !_plusParts.TryGetValue(key, out body))
            {
                body = new List<byte>();
                _plusParts[key] = body;
            }
            body.AddRange(packet.ProtoBuf ?? new byte[0]);
            if (packet.SubFlagg == PacketPlus.SubFlag.NEXT)
            {
                return null;
            }
            _plusParts.Remove(key);
            return Catalog.PlusRequest(packet, body.ToArray());
        }

        /// <summary>
        /// The login reply, then the server's version.
        /// </summary>
        private void OnLogin(byte[] frame)
        {
            PacketConnect req = new PacketConnect();
            req.Decode(frame);
            _clientType = req.ClientType;
            Console.WriteLine("req 0 PacketConnect dev {0}/{1} client type {2} version {3}", req.DevType, req.DevID, req.ClientType, req.Version);
            Send(new PacketConnectResp());
            Send(new PacketGetSvrVer { Version = _table.ServerVersion, SvrVer = Encoding.UTF8.GetBytes(_table.ServerVersionText) });
        }

        /// <summary>
        /// Watches a device: its real-time data goes out from now on.
        /// </summary>
        internal void Select(int devType, int devID)
        {
            lock (_selected)
            {
                _selected.Add(Tuple.Create(devType, devID));
            }
        }

        /// <summary>
        /// Watches no device any more: real-time data stops until a device is selected again.
        /// </summary>
        internal void DeselectAll()
        {
            lock (_selected)
            {
                _selected.Clear();
            }
        }

        /// <summary>
        /// Sends what push makes after the delay, unless the client has gone by then.
        /// </summary>
        internal void Later(int milliseconds, Func<IEnumerable<NetworkBase.Packet>> push)
        {
            Task.Delay(milliseconds).ContinueWith(t => SendAll(push()));
        }

        private void SendRealTime(object state)
        {
            List<Tuple<int, int>> selected;
            lock (_selected)
            {
                selected = _selected.ToList();
            }
            double seconds = Seconds;
            SendAll(selected.Select(s => _table.Find(s.Item1, s.Item2)).Where(d => d != null && d.Online).SelectMany(d => RealTime.Packets(d, seconds)));
        }

        /// <summary>
        /// Writes packets the client did not ask for just now; a client that has gone gets none.
        /// </summary>
        internal void SendAll(IEnumerable<NetworkBase.Packet> packets)
        {
            try
            {
                foreach (NetworkBase.Packet packet in packets)
                {
                    Send(packet);
                }
            }
            catch (IOException)
            {
                // The client is gone; Run ends the link.
            }
            catch (ObjectDisposedException)
            {
                // The link has ended.
            }
        }

        private byte[] ReadLogArchive()
        {
            return _logArchive != null && File.Exists(_logArchive) ? File.ReadAllBytes(_logArchive) : new byte[0];
        }

        private void OnGetLogInfo()
        {
            ProtocGetLogInfoResp info = ProtocGetLogInfoResp.CreateBuilder().SetFileLen((ulong)ReadLogArchive().Length).Build();
            Send(new PacketProtoResp(0x804D, info));
        }

        /// <summary>
        /// The archive in START (its length), DOING (the data in chunks) and END (its CRC32) replies.
        /// </summary>
        private void OnGetLogData()
        {
            byte[] archive = ReadLogArchive();
            SendLogData(ProtocGetLogDataResp.Types.Progress.START, BitConverter.GetBytes((ulong)archive.Length));
            for (int pos = 0; pos < archive.Length; pos += LogChunk)
            {
                SendLogData(ProtocGetLogDataResp.Types.Progress.DOING, new ArraySegment<byte>(archive, pos, Math.Min(LogChunk, archive.Length - pos)).ToArray());
            }
            Crc32 crc = new Crc32();
            crc.CalcCrc32(archive, archive.Length);
            SendLogData(ProtocGetLogDataResp.Types.Progress.END, BitConverter.GetBytes(crc.Get()));
        }

        private void SendLogData(ProtocGetLogDataResp.Types.Progress progress, byte[] data)
        {
            ProtocGetLogDataResp body = ProtocGetLogDataResp.CreateBuilder().SetDataBuf(ByteString.CopyFrom(data)).Build();
            Send(new PacketProtoResp(0x804E, body) { Result = (uint)progress });
        }

        /// <summary>
        /// Writes a packet; a Plus reply whose message is too long for one packet goes in parts,
        /// each but the last flagged NEXT, the last with the reply's own flag.
        /// </summary>
        private void Send(NetworkBase.Packet reply)
        {
            PacketPlusResp plus = reply as PacketPlusResp;
            byte[] body = plus == null ? null : plus.ProtoBuf;
            if (body == null || body.Length <= PlusPart)
            {
                Write(reply.Encode());
                return;
            }
            for (int pos = 0, index = 0; pos < body.Length; pos += PlusPart, index++)
            {
                bool last = pos + PlusPart >= body.Length;
                PacketPlusResp part = new PacketPlusResp(plus.Code)
                {
                    DevType = plus.DevType,
                    DevID = plus.DevID,
                    UnitID = plus.UnitID,
                    Result = plus.Result,
                    ResultEx = plus.ResultEx,
                    ResultStr = plus.ResultStr,
                    SubIndex = (ushort)index,
                    SubFlagg = last ? plus.SubFlagg : PacketPlus.SubFlag.NEXT,
                    ProtoBuf = new ArraySegment<byte>(body, pos, Math.Min(PlusPart, body.Length - pos)).ToArray(),
                };
                Write(part.Encode());
            }
        }

        private void Write(byte[] frame)
        {
            lock (_sendLock)
            {
                _stream.Write(frame, 0, frame.Length);
            }
        }
    }
}
