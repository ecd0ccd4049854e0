using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 33008 to a step-global protection packet.
    /// </summary>
    public sealed class ProtocSetStepGlobalResp : GeneratedMessage<ProtocSetStepGlobalResp, ProtocSetStepGlobalResp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocSetStepGlobalResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
