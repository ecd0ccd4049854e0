using System;
using System.Collections.Generic;
using MISC;

namespace NetworkBase
{
    /// <summary>
    /// A calibration frame for the ZWJ, carried through the server inside a calibration message.
    /// Our own layout, little-endian: a header, the fields the class lists once in
    /// <see cref="Fields"/>, then a CRC-32 of everything before it.
    /// Version 0 (classic devices): 0xA5, version 0, type (ushort), session ID (uint), frame length
    /// (ushort), then the body. Version 1 (Plus devices): 0xA6, type, session ID, frame length, then
    /// the body. Requests are always version 0. A reply carries its request's type, so one class per
    /// type both sends a request and reads its reply.
    /// </summary>
    public abstract class CaliZWJPacket
    {
        /// <summary>
        /// First byte of a version 0 frame.
        /// </summary>
        private const byte HeadV0 = 0xA5;

        /// <summary>
        /// First byte of a version 1 frame.
        /// </summary>
        private const byte HeadV1 = 0xA6;

        private const int CrcLen = 4;

        private struct FrameHeader
        {
            public byte Head;
            public byte Version;
            public ushort Type;
            public uint SessionID;
            public ushort Length;
        }

        protected CaliZWJPacket(ushort cmdIDEx2)
        {
            CmdIDEx2 = cmdIDEx2;
        }

        /// <summary>
        /// Session ID: a reply carries the one of its request.
        /// </summary>
        public uint SessionID { get; set; }

        /// <summary>
        /// Type of the frame (CailEnum.CaliPacketZWJType).
        /// </summary>
        public ushort CmdIDEx2 { get; set; }

        /// <summary>
        /// The XWJ packet the frame carries, encoded; null when it carries none.
        /// </summary>
        protected byte[] XwjMsg { get; set; }

        /// <summary>
        /// Layout version of the frame: 0 classic, 1 Plus.
        /// </summary>
        protected virtual int FrameVersion
        {
            get { return 0; }
        }

        /// <summary>
        /// Puts an XWJ packet into the frame (null: none).
        /// </summary>
        public void SetXWJMsg(CaliXWJPacket xwjPacket)
        {
            XwjMsg = xwjPacket == null ? null : xwjPacket.Encode();
        }

        /// <summary>
        /// The one list of body fields: it writes them when encoding and reads them when
        /// decoding. Overrides walk the base's fields first.
        /// </summary>
        protected virtual void Fields(PacketIO io)
        {
            // A packet with no body fields keeps this default.
        }

        private static int HeaderLength(int version)
        {
            return version == 0 ? 10 : 9;
        }

        private static FrameHeader WalkHeader(PacketIO io, int version, FrameHeader h)
        {
            h.Head = io.Walk(h.Head);
            if (version == 0)
            {
                h.Version = io.Walk(h.Version);
            }
            h.Type = io.Walk(h.Type);
            h.SessionID = io.Walk(h.SessionID);
            h.Length = io.Walk(h.Length);
            return h;
        }

        private static bool CheckHeader(byte[] buf, int version)
        {
            int headerLen = HeaderLength(version);
            if (buf == null || buf.Length < headerLen + CrcLen)
            {
                return false;
            }
            FrameHeader h = WalkHeader(new PacketIO(buf, headerLen), version, new FrameHeader());
            return h.Head == (version == 0 ? HeadV0 : HeadV1) && h.Version == 0 && h.Length == buf.Length;
        }

        private static uint Crc(byte[] buf, int len)
        {
            Crc32 crc = new Crc32();
            crc.CalcCrc32(buf, len);
            return crc.Get();
        }

        /// <summary>
        /// True when buf holds a whole version 0 frame (head, version and length).
        /// </summary>
        public static bool CheckHeader_V0(byte[] buf)
        {
            return CheckHeader(buf, 0);
        }

        /// <summary>
        /// True when buf holds a whole version 1 frame (head and length).
        /// </summary>
        public static bool CheckHeader_V1(byte[] buf)
        {
            return CheckHeader(buf, 1);
        }

        /// <summary>
        /// True when the last four bytes of buf are the CRC-32 of the bytes before them.
        /// </summary>
        public static bool CheckCRC32(byte[] buf)
        {
            if (buf == null || buf.Length <= CrcLen)
            {
                return false;
            }
            int len = buf.Length - CrcLen;
            byte[] tail = new byte[CrcLen];
            Array.Copy(buf, len, tail, 0, CrcLen);
            uint stored = new PacketIO(tail, CrcLen).Walk(0u);
            return stored == Crc(buf, len);
        }

        /// <summary>
        /// Appends the whole frame, CRC included, to buf.
        /// </summary>
        public void Encode(List<byte> buf)
        {
            int version = FrameVersion;
            PacketIO body = new PacketIO();
            Fields(body);
            byte[] bodyBytes = body.ToArray();
            int frameLen = HeaderLength(version) + bodyBytes.Length + CrcLen;
            if (frameLen > ushort.MaxValue)
            {
                throw new InvalidOperationException("calibration frame longer than 65535 bytes");
            }

            FrameHeader h = new FrameHeader
            {
                Head = version == 0 ? HeadV0 : HeadV1,
                Type = CmdIDEx2,
                SessionID = SessionID,
                Length = (ushort)frameLen,
            };
            PacketIO frame = new PacketIO();
            WalkHeader(frame, version, h);
            List<byte> bytes = new List<byte>(frameLen);
            bytes.AddRange(frame.ToArray());
            bytes.AddRange(bodyBytes);
            byte[] withoutCrc = bytes.ToArray();
            uint crc = Crc(withoutCrc, withoutCrc.Length);
            PacketIO tail = new PacketIO();
            tail.Walk(crc);
            bytes.AddRange(tail.ToArray());
            buf.AddRange(bytes);
        }

        /// <summary>
        /// Reads a whole frame of the class's version; returns its length, or -1 when the header
        /// is wrong or the body does not fit the class's fields. The CRC is checked apart
        /// (<see cref="CheckCRC32"/>).
        /// </summary>
        public int Decode(byte[] buf)
        {
            int version = FrameVersion;
            if (!CheckHeader(buf, version))
            {
                return -1;
            }
            try
            {
                int headerLen = HeaderLength(version);
                FrameHeader h = WalkHeader(new PacketIO(buf, headerLen), version, new FrameHeader());
                CmdIDEx2 = h.Type;
                SessionID = h.SessionID;
                int bodyLen = buf.Length - headerLen - CrcLen;
                byte[] body = new byte[bodyLen];
                Array.Copy(buf, headerLen, body, 0, bodyLen);
                Fields(new PacketIO(body, bodyLen));
                return buf.Length;
            }
            catch (Exception)
            {
                // A field past the body's end: the frame is not of this class's layout.
                return -1;
            }
        }

        /// <summary>
        /// A list of (key, value) pairs behind their ushort count; keys are ushort on the wire.
        /// </summary>
        protected static void WalkPairs(PacketIO io, ICollection<KeyValuePair<int, byte>> pairs)
        {
            ushort count = io.Walk((ushort)pairs.Count);
            if (io.IsReading)
            {
                pairs.Clear();
                for (int i = 0; i < count; i++)
                {
                    ushort key = io.Walk((ushort)0);
                    byte value = io.Walk((byte)0);
                    pairs.Add(new KeyValuePair<int, byte>(key, value));
                }
                return;
            }
            foreach (KeyValuePair<int, byte> pair in pairs)
            {
                if (pair.Key < 0 || pair.Key > ushort.MaxValue)
                {
                    throw new ArgumentOutOfRangeException(nameof(pairs), pair.Key, "key does not fit a ushort");
                }
                io.Walk((ushort)pair.Key);
                io.Walk(pair.Value);
            }
        }
    }

    /// <summary>
    /// Base of the ZWJ frames: a frame of either version, with the result of a reply. In a version
    /// 0 frame the result follows the header; a version 1 frame has none, and the result is the
    /// one of the Plus reply that carried it (<see cref="resultVersion_1"/>), set before decoding.
    /// </summary>
    public abstract class CaliBasePacketResp : CaliZWJPacket
    {
        protected CaliBasePacketResp(ushort cmdIDEx2)
            : base(cmdIDEx2)
        {
        }

        /// <summary>
        /// Layout version: 0 classic, 1 Plus.
        /// </summary>
        public int ProtocolVersion { get; set; }

        /// <summary>
        /// Result of the Plus reply that carried a version 1 frame.
        /// </summary>
        public uint resultVersion_1 { get; set; }

        /// <summary>
        /// Result of the reply; 0 = OK, 0 in a request.
        /// </summary>
        public uint Result { get; set; }

        protected override int FrameVersion
        {
            get { return ProtocolVersion == 0 ? 0 : 1; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            if (FrameVersion == 0)
            {
                Result = io.Walk(Result);
            }
            else if (io.IsReading)
            {
                Result = resultVersion_1;
            }
        }
    }
}
