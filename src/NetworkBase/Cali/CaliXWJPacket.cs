using System;

namespace NetworkBase
{
    /// <summary>
    /// A packet for a calibration box (XWJ), passed through the ZWJ inside a ZWJ frame. Our own
    /// layout: a five-byte header (box index, channel, type, result, body length), the body the
    /// class lists once in <see cref="Fields"/>, then zeros up to <see cref="MaxMsgSize"/>.
    /// A reply carries its request's type and, for a reply class, the request's fields followed by
    /// the reply's own, so one class per type both sends a request and reads its reply.
    /// </summary>
    public class CaliXWJPacket
    {
        /// <summary>
        /// Bytes before the body.
        /// </summary>
        private const int HeaderLen = 5;

        /// <summary>
        /// Shortest packet: shorter ones are padded with zeros, so that a reader of fixed offsets
        /// (the connect reply is read up to byte 17) stays inside the packet.
        /// </summary>
        public const int MaxMsgSize = 24;

        /// <param name="xwjCmdID">type of the packet</param>
        protected internal CaliXWJPacket(byte xwjCmdID)
        {
            XwjCmdID = xwjCmdID;
        }

        /// <summary>
        /// 0-based index of the box (byte 0).
        /// </summary>
        public byte BoardAddr { get; set; }

        /// <summary>
        /// 0-based channel on the box (byte 1).
        /// </summary>
        public byte ChannelAddr { get; set; }

        /// <summary>
        /// Type of the packet (byte 2).
        /// </summary>
        public byte XwjCmdID { get; set; }

        /// <summary>
        /// Result code of a reply (byte 3); 0 = OK, 0 in a request.
        /// </summary>
        public byte Result { get; set; }

        /// <summary>
        /// True when the reply reports success: result 0.
        /// </summary>
        public virtual bool IsSuccess()
        {
            return Result == 0;
        }

        /// <summary>
        /// Result 0 or the given code; set replies also count 3 as done, as the old stack's
        /// handlers do.
        /// </summary>
        protected bool IsResultOkOr(byte otherOk)
        {
            return Result == 0 || Result == otherOk;
        }

        /// <summary>
        /// The one list of body fields: it writes them when encoding and reads them when
        /// decoding. Overrides walk the base's fields first.
        /// </summary>
        protected virtual void Fields(PacketIO io)
        {
            // A packet with no body fields keeps this default.
        }

        private void Header(PacketIO io, ref byte bodyLen)
        {
            BoardAddr = io.Walk(BoardAddr);
            ChannelAddr = io.Walk(ChannelAddr);
            XwjCmdID = io.Walk(XwjCmdID);
            Result = io.Walk(Result);
            bodyLen = io.Walk(bodyLen);
        }

        /// <summary>
        /// The whole packet, padded to <see cref="MaxMsgSize"/>.
        /// </summary>
        public byte[] Encode()
        {
            PacketIO body = new PacketIO();
            Fields(body);
            byte[] bodyBytes = body.ToArray();
            if (bodyBytes.Length > byte.MaxValue)
            {
                throw new InvalidOperationException("calibration packet body longer than 255 bytes");
            }
            byte bodyLen = (byte)bodyBytes.Length;
            PacketIO head = new PacketIO();
            Header(head, ref bodyLen);

            byte[] packet = new byte[Math.Max(HeaderLen + bodyBytes.Length, MaxMsgSize)];
            head.ToArray().CopyTo(packet, 0);
            bodyBytes.CopyTo(packet, HeaderLen);
            return packet;
        }

        /// <summary>
        /// Reads a packet; returns its length without the padding, or -1 when the buffer holds no
        /// whole packet or the body does not fit the class's fields. The header is read even then.
        /// </summary>
        public int Decode(byte[] buf)
        {
            if (buf == null || buf.Length < HeaderLen)
            {
                return -1;
            }
            try
            {
                byte bodyLen = 0;
                Header(new PacketIO(buf, HeaderLen), ref bodyLen);
                if (HeaderLen + bodyLen > buf.Length)
                {
                    return -1;
                }
                byte[] body = new byte[bodyLen];
                Array.Copy(buf, HeaderLen, body, 0, bodyLen);
                Fields(new PacketIO(body, bodyLen));
                return HeaderLen + bodyLen;
            }
            catch (Exception)
            {
                // A field past the body's end: the packet is not of this class's layout.
                return -1;
            }
        }
    }
}
