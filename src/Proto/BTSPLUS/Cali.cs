using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>
    /// Request CALI: a calibration packet passed through the main unit to an XWJ.
    /// </summary>
    public sealed class TPacketCali
        : GeneratedMessage<TPacketCali, TPacketCali.Builder>, ProtoInterface
    {
        private ByteString _buf = ByteString.Empty;

        /// <summary>The calibration packet.</summary>
        public ByteString Buf => _buf;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _buf);
        }

        public sealed class Builder : GeneratedBuilder<TPacketCali, Builder>
        {
            /// <summary>The calibration packet.</summary>
            public ByteString Buf
            {
                get { return Peek().Buf; }
                set { Set(1, ref Edit()._buf, value); }
            }
        }
    }

    /// <summary>Reply 0x8000 + CALI: the XWJ's answer.</summary>
    public sealed class TRespCali : GeneratedMessage<TRespCali, TRespCali.Builder>, ProtoInterface
    {
        private ByteString _buf = ByteString.Empty;

        /// <summary>The calibration packet; its type is at byte 1.</summary>
        public ByteString Buf => _buf;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _buf);
        }

        public sealed class Builder : GeneratedBuilder<TRespCali, Builder>
        {
            public Builder SetBuf(ByteString value)
            {
                return Set(1, ref Edit()._buf, value);
            }
        }
    }
}
