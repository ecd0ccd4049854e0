using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 208: clears the server's selection of the devices whose real-time data this client
    /// receives. The client sends DevCount, DevType and DevID all 0, which clears the whole
    /// selection.
    /// </summary>
    public sealed class ProtocDeleteSelectVirtualDevID : GeneratedMessage<ProtocDeleteSelectVirtualDevID, ProtocDeleteSelectVirtualDevID.Builder>
    {
        private int _devCount;
        private int _devType;
        private int _devID;

        /// <summary>Number of devices named; 0 with no device named clears the whole selection.</summary>
        public int DevCount => _devCount;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devCount);
            w.Int32(2, ref _devType);
            w.Int32(3, ref _devID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocDeleteSelectVirtualDevID, Builder>
        {
            /// <summary>Number of devices named; 0 with no device named clears the whole selection.</summary>
            public int DevCount
            {
                get { return Peek().DevCount; }
                set { Set(1, ref Edit()._devCount, value); }
            }

            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                get { return Peek().DevType; }
                set { Set(2, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(3, ref Edit()._devID, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32976 to <see cref="ProtocDeleteSelectVirtualDevID"/>.
    /// </summary>
    public sealed class ProtocDeleteSelectVirtualDevIDResp : GeneratedMessage<ProtocDeleteSelectVirtualDevIDResp, ProtocDeleteSelectVirtualDevIDResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocDeleteSelectVirtualDevIDResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
