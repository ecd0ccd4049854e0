/*
 * Holds one XWJ's ID and version text as a message; Fields pairs each field with its tag, 1 and 2,
 * and the Builder setters write through Edit() under those same tags, so both places must change
 * together.
 */
using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Version of one XWJ, an entry of <see cref="ProtocXwjVerExResp"/>.
    /// </summary>
    public sealed class ProXwjInfo : GeneratedMessage<ProXwjInfo, ProXwjInfo.Builder>
    {
        private int _xwjID;
        /// <summary>
        /// Starts as ByteString.Empty rather than null.
        /// </summary>
        private ByteString _version = ByteString.Empty;

        public int XwjID => _xwjID;

        /// <summary>Version text as the XWJ reports it.</summary>
        public ByteString Version => _version;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _xwjID);
            w.Bytes(2, ref _version);
        }

        public sealed class Builder : GeneratedBuilder<ProXwjInfo, Builder>
        {
            public Builder SetXwjID(int value)
            {
                return Set(1, ref Edit()._xwjID, value);
            }

            public Builder SetVersion(ByteString value)
            {
                return Set(2, ref Edit()._version, value);
            }
        }
    }
}
