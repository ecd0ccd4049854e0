using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Version of one XWJ, an entry of <see cref="ProtocXwjVerExResp"/>.
    /// </summary>
    public sealed class ProXwjInfo : GeneratedMessage<ProXwjInfo, ProXwjInfo.Builder>
    {
        private int _xwjID;
        private ByteString _version = ByteString.Empty;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _xwjID);
            w.Bytes(2, ref _version);
        }

        /// <summary>Builds a <see cref="ProXwjInfo"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProXwjInfo, Builder>
        {
            /// <summary>Sets <see cref="ProXwjInfo.XwjID"/>.</summary>
            public Builder SetXwjID(int value)
            {
                return Set(1, ref Edit()._xwjID, value);
            }

            /// <summary>Sets <see cref="ProXwjInfo.Version"/>.</summary>
            public Builder SetVersion(ByteString value)
            {
                return Set(2, ref Edit()._version, value);
            }
        }
    }
}
