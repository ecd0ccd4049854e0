using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 32998 to a DBC or SMBUS settings packet.
    /// </summary>
    public sealed class ProtocSetDBCResp : GeneratedMessage<ProtocSetDBCResp, ProtocSetDBCResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocSetDBCResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
