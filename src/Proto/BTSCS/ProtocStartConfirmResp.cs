using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Reply 32995 to a start confirmation: the start's GUID and the confirmed channels.
    /// </summary>
    public sealed class ProtocStartConfirmResp : GeneratedMessage<ProtocStartConfirmResp, ProtocStartConfirmResp.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<ConfirmChl> _chls = new PopsicleList<ConfirmChl>();

        /// <summary>GUID of the start command (16 bytes).</summary>
        public ByteString Guid => _guid;

        /// <summary>The confirmed channels.</summary>
        public IList<ConfirmChl> ChlsList => _chls;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _chls);
        }

        public sealed class Builder : GeneratedBuilder<ProtocStartConfirmResp, Builder>
        {
            public Builder SetGuid(ByteString value)
            {
                return Set(1, ref Edit()._guid, value);
            }

            public Builder AddChls(ConfirmChl value)
            {
                return Add(Edit()._chls, value);
            }
        }
    }
}
