using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 215: a device's global protection settings, encoded.
    /// </summary>
    public sealed class ProtocSetGrobalProtect82 : GeneratedMessage<ProtocSetGrobalProtect82, ProtocSetGrobalProtect82.Builder>
    {
        private int _devType;
        private int _devID;
        private ByteString _dataBuf = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>The encoded settings.</summary>
        public ByteString DataBuf => _dataBuf;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Bytes(3, ref _dataBuf);
        }

        public sealed class Builder : GeneratedBuilder<ProtocSetGrobalProtect82, Builder>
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

            public Builder SetDataBuf(ByteString value)
            {
                return Set(3, ref Edit()._dataBuf, value);
            }
        }
    }

    /// <summary>
    /// Reply 32983 to <see cref="ProtocSetGrobalProtect82"/>.
    /// </summary>
    public sealed class ProtocSetGrobalProtect82Resp : GeneratedMessage<ProtocSetGrobalProtect82Resp, ProtocSetGrobalProtect82Resp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocSetGrobalProtect82Resp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
