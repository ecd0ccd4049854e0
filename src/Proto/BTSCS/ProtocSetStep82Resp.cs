using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Reply 32977 to a step-82 packet: the channels it reached and its index within the step file.
    /// </summary>
    public sealed class ProtocSetStep82Resp : GeneratedMessage<ProtocSetStep82Resp, ProtocSetStep82Resp.Builder>
    {
        private readonly PopsicleList<StartChlInfo> _startChlInfo = new PopsicleList<StartChlInfo>();
        private int _packIndex;

        public IList<StartChlInfo> StartChlInfoList => _startChlInfo;

        public int StartChlInfoCount => _startChlInfo.Count;

        /// <summary>Index of the step packet.</summary>
        public int PackIndex => _packIndex;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _startChlInfo);
            w.Int32(2, ref _packIndex);
        }

        public sealed class Builder : GeneratedBuilder<ProtocSetStep82Resp, Builder>
        {
        }
    }
}
