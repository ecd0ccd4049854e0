using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 0x804D to <see cref="ProtocGetLogInfo"/>: how large the log archive for the range is.
    /// </summary>
    public sealed class ProtocGetLogInfoResp : GeneratedMessage<ProtocGetLogInfoResp, ProtocGetLogInfoResp.Builder>
    {
        private ulong _fileLen;

        protected override void Fields(FieldWalker w)
        {
            w.UInt64(1, ref _fileLen);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetLogInfoResp, Builder>
        {
            /// <summary>Length in bytes of the archive a log-data request would send.</summary>
            public Builder SetFileLen(ulong value)
            {
                return Set(1, ref Edit()._fileLen, value);
            }
        }
    }
}
