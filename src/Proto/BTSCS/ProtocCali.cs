using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 231: carries an encoded calibration packet to a calibration box through the server;
    /// the box's answer comes back in a ProtocCaliResp (reply 32999).
    /// </summary>
    public sealed class ProtocCali : GeneratedMessage<ProtocCali, ProtocCali.Builder>
    {
        private int _devType;
        private int _devID;
        private ByteString _caliValue = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>The encoded calibration packet.</summary>
        public ByteString CaliValue => _caliValue;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Bytes(3, ref _caliValue);
        }

        public sealed class Builder : GeneratedBuilder<ProtocCali, Builder>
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

            /// <summary>The encoded calibration packet.</summary>
            public ByteString CaliValue
            {
                get { return Peek().CaliValue; }
                set { Set(3, ref Edit()._caliValue, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32999: the calibration box's encoded answer to a ProtocCali. The packet type is
    /// CaliValue[2].
    /// </summary>
    public sealed class ProtocCaliResp : GeneratedMessage<ProtocCaliResp, ProtocCaliResp.Builder>
    {
        private ByteString _caliValue = ByteString.Empty;

        /// <summary>The encoded calibration packet.</summary>
        public ByteString CaliValue => _caliValue;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _caliValue);
        }

        public sealed class Builder : GeneratedBuilder<ProtocCaliResp, Builder>
        {
            public Builder SetCaliValue(ByteString value)
            {
                return Set(1, ref Edit()._caliValue, value);
            }
        }
    }
}
