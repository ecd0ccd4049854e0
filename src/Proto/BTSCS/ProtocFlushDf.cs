using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 226: makes the server split up and save a device's buffered data-file records (reply
    /// 32994).
    /// </summary>
    public sealed class ProtocFlushDf : GeneratedMessage<ProtocFlushDf, ProtocFlushDf.Builder>
    {
        private int _devType;
        private int _devID;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocFlushDf, Builder>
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
        }
    }
}
