using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Reply 33003 to an 83 start: the start's GUID and the test ID of each started channel.
    /// </summary>
    public sealed class ProtocStart83Resp : GeneratedMessage<ProtocStart83Resp, ProtocStart83Resp.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<StartChlInfo> _startChlInfo = new PopsicleList<StartChlInfo>();

        /// <summary>GUID of the start command (16 bytes).</summary>
        public ByteString Guid => _guid;

        /// <summary>The started channels.</summary>
        public IList<StartChlInfo> StartChlInfoList => _startChlInfo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _startChlInfo);
        }

        public sealed class Builder : GeneratedBuilder<ProtocStart83Resp, Builder>
        {
            public Builder SetGuid(ByteString value)
            {
                return Set(1, ref Edit()._guid, value);
            }

            public Builder AddStartChlInfo(StartChlInfo value)
            {
                return Add(Edit()._startChlInfo, value);
            }
        }
    }
}
