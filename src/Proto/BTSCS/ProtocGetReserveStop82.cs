/*
 * Defines a request and its reply. The request names a device, unit and channel and carries a
 * command GUID. The reply returns that channel's reserved pause as an operation code, an encoded
 * buffer and the buffer's length. The request is filled through read/write builder properties that
 * read through Peek and write through Edit under the tag Fields uses, while the reply is filled
 * through chained Set methods. The reply number is the request number plus 32768 (211 + 32768 =
 * 32979).
 */
using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 211: asks for the reserved pause of one channel.
    /// </summary>
    public sealed class ProtocGetReserveStop82 : GeneratedMessage<ProtocGetReserveStop82, ProtocGetReserveStop82.Builder>
    {
        private int _devType;
        private int _devID;
        private int _unitID;
        private int _channelID;
        /// <summary>
        /// The GUID starts as ByteString.Empty, so a request built without setting it carries no
        /// GUID bytes at all.
        /// </summary>
        private ByteString _guid = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        public int UnitID => _unitID;

        public int ChannelID => _channelID;

        /// <summary>GUID of the command (16 bytes).</summary>
        public ByteString Guid => _guid;

        /// <summary>
        /// Tags follow declaration order within each message. ChannelID is tag 4 in this request
        /// but tag 2 in the reply, so the two messages' tags cannot be mixed.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Int32(3, ref _unitID);
            w.Int32(4, ref _channelID);
            w.Bytes(5, ref _guid);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetReserveStop82, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(2, ref Edit()._devID, value); }
            }

            /// <summary>
            /// DevType, DevID, UnitID and ChannelID together address one channel. All four should
            /// be set, because an unset one reads 0.
            /// </summary>
            public int UnitID
            {
                get { return Peek().UnitID; }
                set { Set(3, ref Edit()._unitID, value); }
            }

            public int ChannelID
            {
                get { return Peek().ChannelID; }
                set { Set(4, ref Edit()._channelID, value); }
            }

            /// <summary>GUID of the command (16 bytes).</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(5, ref Edit()._guid, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32979 to <see cref="ProtocGetReserveStop82"/>: the channel's reserved pause, in the
    /// form <see cref="ProtocReserveStop82"/> sets it. It is handed to the caller as it is.
    /// </summary>
    public sealed class ProtocGetReserveStop82Resp : GeneratedMessage<ProtocGetReserveStop82Resp, ProtocGetReserveStop82Resp.Builder>
    {
        private int _unitID;
        private int _channelID;
        /// <summary>
        /// The op type, the length and the buffer travel as three separate tags. The length is its
        /// own int and is never derived from ReserveStopBuf, so whoever builds a reply sets both:
        /// for a 24-byte buffer, SetReserveStopBufLen(24).
        /// </summary>
        private int _reserveStopOpType;
        private int _reserveStopBufLen;
        private ByteString _reserveStopBuf = ByteString.Empty;

        public int UnitID => _unitID;

        public int ChannelID => _channelID;

        /// <summary>The last operation on the reserved pause (ReservePause.Action).</summary>
        public int ReserveStopOpType => _reserveStopOpType;

        /// <summary>Length of ReserveStopBuf in bytes.</summary>
        public int ReserveStopBufLen => _reserveStopBufLen;

        /// <summary>The encoded ReservePause.</summary>
        public ByteString ReserveStopBuf => _reserveStopBuf;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _unitID);
            w.Int32(2, ref _channelID);
            w.Int32(3, ref _reserveStopOpType);
            w.Int32(4, ref _reserveStopBufLen);
            w.Bytes(5, ref _reserveStopBuf);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetReserveStop82Resp, Builder>
        {
            public Builder SetUnitID(int value)
            {
                return Set(1, ref Edit()._unitID, value);
            }

            public Builder SetChannelID(int value)
            {
                return Set(2, ref Edit()._channelID, value);
            }

            public Builder SetReserveStopOpType(int value)
            {
                return Set(3, ref Edit()._reserveStopOpType, value);
            }

            public Builder SetReserveStopBufLen(int value)
            {
                return Set(4, ref Edit()._reserveStopBufLen, value);
            }

            /// <summary>
            /// SetReserveStopBuf and SetReserveStopBufLen are independent calls. Their order does
            /// not matter, but both are needed for the length field to describe the buffer.
            /// </summary>
            public Builder SetReserveStopBuf(ByteString value)
            {
                return Set(5, ref Edit()._reserveStopBuf, value);
            }
        }
    }
}
