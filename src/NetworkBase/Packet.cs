using System;
using System.Collections.Generic;

namespace NetworkBase
{
    /// <summary>
    /// One frame of the wire, little-endian: a header of frame length (ushort), kind (0 = one-byte
    /// code, answered through OnResp; 1 = two-byte code, through OnRespEx) and code (ushort), then
    /// DevType and DevID and the fields each subclass lists once in <see cref="Fields"/>.
    /// </summary>
    public abstract class Packet
    {
        /// <summary>
        /// Length, kind and code.
        /// </summary>
        public const int HeaderLen = 5;

        private ushort _code;
        private bool _isEx;
        private byte _devType;
        private ushort _devID;

        protected Packet(ushort code, bool isEx = true)
        {
            _code = code;
            _isEx = isEx;
        }

        /// <summary>
        /// Command code of the frame; a reply's code is 0x8000 + its request's code.
        /// </summary>
        public ushort Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public byte DevType
        {
            get { return _devType; }
            set { _devType = value; }
        }

        public ushort DevID
        {
            get { return _devID; }
            set { _devID = value; }
        }

        /// <summary>
        /// The one list of fields after the header: it writes them when encoding and reads them
        /// when decoding. Overrides call the base first.
        /// </summary>
        protected virtual void Fields(PacketIO io)
        {
            io.U8(ref _devType);
            io.U16(ref _devID);
        }

        /// <summary>
        /// The whole frame, header included.
        /// </summary>
        public byte[] Encode()
        {
            PacketIO io = new PacketIO();
            ushort len = 0;
            byte kind = (byte)(_isEx ? 1 : 0);
            io.U16(ref len);
            io.U8(ref kind);
            io.U16(ref _code);
            Fields(io);
            return io.ToFrame();
        }

        /// <summary>
        /// Reads the first frame of buf; returns its length, or -1 when buf holds no whole frame
        /// or its fields do not fit.
        /// </summary>
        public int Decode(byte[] buf)
        {
            if (buf == null || buf.Length < HeaderLen)
            {
                return -1;
            }
            int len = buf[0] | (buf[1] << 8);
            if (len < HeaderLen || len > buf.Length)
            {
                return -1;
            }
            PacketIO io = new PacketIO(buf, len);
            ushort ignoredLen = 0;
            byte kind = 0;
            io.U16(ref ignoredLen);
            io.U8(ref kind);
            io.U16(ref _code);
            _isEx = kind != 0;
            try
            {
                Fields(io);
            }
            catch (Exception)
            {
                // A field past the frame's end, or a body that its parser refuses.
                return -1;
            }
            return len;
        }

        /// <summary>
        /// Length of the frame at the head of the buffer, 0 while fewer than two bytes are there.
        /// </summary>
        public static ushort GetMsgLenFromData(List<byte> buf)
        {
            if (buf == null || buf.Count < 2)
            {
                return 0;
            }
            return (ushort)(buf[0] | (buf[1] << 8));
        }

        /// <summary>
        /// True when the frame at the head of the buffer carries a two-byte code (OnRespEx).
        /// </summary>
        public static bool IsExFrame(List<byte> buf)
        {
            return buf[2] != 0;
        }

        public static ushort GetCodeFromData(List<byte> buf)
        {
            return (ushort)(buf[3] | (buf[4] << 8));
        }
    }
}
