using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using BTSCS;
using Google.ProtocolBuffers;
using MISC;
using NetworkBase;

namespace StandInServer
{
    /// <summary>
    /// One client: reads its frames, prints a line for each request and writes the replies.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Bytes of log data per DOING reply.
        /// </summary>
        private const int LogChunk = 32768;

        private readonly TcpClient _tcp;
        private readonly NetworkStream _stream;
        private readonly string _logArchive;

        public Connection(TcpClient tcp, string logArchive)
        {
            _tcp = tcp;
            _stream = tcp.GetStream();
            _logArchive = logArchive;
        }

        /// <summary>
        /// Reads frames until the client goes.
        /// </summary>
        public void Run()
        {
            List<byte> buf = new List<byte>();
            byte[] chunk = new byte[65536];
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
            _tcp.Dispose();
        }

        private void Handle(bool isEx, ushort code, byte[] frame)
        {
            if (!isEx && code == 0)
            {
                OnLogin(frame);
                return;
            }
            switch (code)
            {
                case 77:
                    OnGetLogInfo(frame);
                    break;
                case 78:
                    OnGetLogData(frame);
                    break;
                default:
                    Console.WriteLine("req {0} not served", code);
                    break;
            }
        }

        private void OnLogin(byte[] frame)
        {
            PacketConnect req = new PacketConnect();
            req.Decode(frame);
            Print("PacketConnect", req, string.Format(" client type {0} version {1}", req.ClientType, req.Version));
            Send(new PacketConnectResp());
        }

        private byte[] ReadLogArchive()
        {
            return _logArchive != null && File.Exists(_logArchive) ? File.ReadAllBytes(_logArchive) : new byte[0];
        }

        private void OnGetLogInfo(byte[] frame)
        {
            PacketProto req = new PacketProto(77, null);
            req.ParseProto += ProtocGetLogInfo.ParseFrom;
            req.Decode(frame);
            Print("ProtocGetLogInfo", req);
            ProtocGetLogInfoResp info = ProtocGetLogInfoResp.CreateBuilder().SetFileLen((ulong)ReadLogArchive().Length).Build();
            Send(new PacketProtoResp(0x804D, info));
        }

        /// <summary>
        /// The archive in START (its length), DOING (the data in chunks) and END (its CRC32) replies.
        /// </summary>
        private void OnGetLogData(byte[] frame)
        {
            PacketProto req = new PacketProto(78, null);
            req.ParseProto += ProtocGetLogData.ParseFrom;
            req.Decode(frame);
            Print("ProtocGetLogData", req);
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

        private void Send(NetworkBase.Packet reply)
        {
            byte[] frame = reply.Encode();
            _stream.Write(frame, 0, frame.Length);
        }

        private static void Print(string name, NetworkBase.Packet request, string more = "")
        {
            Console.WriteLine("req {0} {1} dev {2}/{3}{4}", request.Code, name, request.DevType, request.DevID, more);
        }
    }
}
