using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 224: sets a device's remark.
    /// </summary>
    public sealed class ProtocSetDevInfo : GeneratedMessage<ProtocSetDevInfo, ProtocSetDevInfo.Builder>
    {
        private int _devType;
        private int _devID;
        private ByteString _remark = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>The remark, UTF-8.</summary>
        public ByteString Remark => _remark;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Bytes(3, ref _remark);
        }

        public sealed class Builder : GeneratedBuilder<ProtocSetDevInfo, Builder>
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

            /// <summary>The remark, UTF-8.</summary>
            public ByteString Remark
            {
                get { return Peek().Remark; }
                set { Set(3, ref Edit()._remark, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32992 to <see cref="ProtocSetDevInfo"/>.
    /// </summary>
    public sealed class ProtocSetDevInfoResp : GeneratedMessage<ProtocSetDevInfoResp, ProtocSetDevInfoResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocSetDevInfoResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
