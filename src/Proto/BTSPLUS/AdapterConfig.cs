/*
 * Pairs a request for the device's adapter configuration, which has no fields, with the reply that
 * returns that configuration's GUID as field 1. Guid starts as ByteString.Empty rather than null,
 * and HasGuid, through Has(1), tells an absent GUID apart from one that was sent.
 */
using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>Request GET_ADAPTER_CONFIG: the adapter configuration the device holds.</summary>
    public sealed class TPacketGetAdapterConfig
        : GeneratedMessage<TPacketGetAdapterConfig, TPacketGetAdapterConfig.Builder>, ProtoInterface
    {
        /// <summary>
        /// Has nothing to set, because the request carries no fields.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TPacketGetAdapterConfig, Builder>
        {
        }
    }

    /// <summary>Reply to GET_ADAPTER_CONFIG (code Common.BTS.Cmd.CmdR.ZWJ_ADAPTER).</summary>
    public sealed class TRespGetAdapterConfig
        : GeneratedMessage<TRespGetAdapterConfig, TRespGetAdapterConfig.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;

        /// <summary>GUID of the configuration (16 bytes); absent if none.</summary>
        public ByteString Guid => _guid;

        public bool HasGuid => Has(1);

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
        }

        public sealed class Builder : GeneratedBuilder<TRespGetAdapterConfig, Builder>
        {
            /// <summary>
            /// A full GUID is 16 bytes. The setter passes the value to Set without checking its
            /// length.
            /// </summary>
            public Builder SetGuid(ByteString value)
            {
                return Set(1, ref Edit()._guid, value);
            }
        }
    }
}
