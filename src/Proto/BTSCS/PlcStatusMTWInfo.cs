using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// One level of the MTW PLC in <see cref="ProtocPLCStatus"/>.
    /// </summary>
    public sealed class PlcStatusMTWInfo : GeneratedMessage<PlcStatusMTWInfo, PlcStatusMTWInfo.Builder>
    {
        private readonly PopsicleList<int> _status = new PopsicleList<int>();

        /// <summary>Status values of the level.</summary>
        public IList<int> StatusList => _status;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, _status);
        }

        public sealed class Builder : GeneratedBuilder<PlcStatusMTWInfo, Builder>
        {
        }
    }
}
