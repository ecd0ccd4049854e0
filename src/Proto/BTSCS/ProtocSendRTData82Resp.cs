/*
 * Carries a push of real-time rows for one unit, split into a BTS82 list at tag 1 and a BTS83 list
 * at tag 2. The two lists are independent, and the builder appends one row to the matching list
 * per AddRTData or AddRTData83 call.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Push 32980: real-time data of one unit of a BTS82 or BTS83 device.
    /// </summary>
    public sealed class ProtocSendRTData82Resp : GeneratedMessage<ProtocSendRTData82Resp, ProtocSendRTData82Resp.Builder>
    {
        /// <summary>
        /// Both lists are created empty with the message and never replaced, so a reader checks
        /// Count on each rather than testing for null.
        /// </summary>
        private readonly PopsicleList<RTData82> _rtData = new PopsicleList<RTData82>();
        private readonly PopsicleList<RTData83> _rtData83 = new PopsicleList<RTData83>();

        /// <summary>BTS82 rows.</summary>
        public IList<RTData82> RTDataList => _rtData;

        /// <summary>BTS83 rows.</summary>
        public IList<RTData83> RTData83List => _rtData83;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _rtData);
            w.Message(2, _rtData83);
        }

        public sealed class Builder : GeneratedBuilder<ProtocSendRTData82Resp, Builder>
        {
            public Builder AddRTData(RTData82 value)
            {
                return Add(Edit()._rtData, value);
            }

            public Builder AddRTData83(RTData83 value)
            {
                return Add(Edit()._rtData83, value);
            }
        }
    }
}
