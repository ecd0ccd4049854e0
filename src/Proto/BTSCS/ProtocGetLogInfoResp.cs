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

        /// <summary>Builds a <see cref="ProtocGetLogInfoResp"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocGetLogInfoResp, Builder>
        {
            /// <summary>Sets the archive length.</summary>
            public Builder SetFileLen(ulong value)
            {
                return Set(1, ref Edit()._fileLen, value);
            }
        }
    }
}
