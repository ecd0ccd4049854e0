using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 0x804E to <see cref="ProtocGetLogData"/>, one per step of the download; the reply's
    /// Result is the step (<see cref="Types.Progress"/>). DataBuf holds, for START, the archive
    /// length (8 bytes, little-endian); for DOING, the next chunk; for END, the archive's CRC32
    /// (4 bytes, little-endian).
    /// </summary>
    public sealed class ProtocGetLogDataResp : GeneratedMessage<ProtocGetLogDataResp, ProtocGetLogDataResp.Builder>
    {
        private ByteString _dataBuf = ByteString.Empty;

        /// <summary>The step's data.</summary>
        public ByteString DataBuf => _dataBuf;

        /// <summary>True if the reply carries data.</summary>
        public bool HasDataBuf => Has(1);

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _dataBuf);
        }

        public static class Types
        {
            /// <summary>Step of the download, carried in the reply's Result.</summary>
            public enum Progress
            {
                START = 0,
                DOING = 1,
                END = 2
            }
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetLogDataResp, Builder>
        {
            /// <summary>Sets the step's data.</summary>
            public Builder SetDataBuf(ByteString value)
            {
                return Set(1, ref Edit()._dataBuf, value);
            }
        }
    }
}
