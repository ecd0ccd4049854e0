using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Reply 33006 to a history-continue request: the test ID the continued test goes on under.
    /// </summary>
    public sealed class ProtocHisContinueMapResp : GeneratedMessage<ProtocHisContinueMapResp, ProtocHisContinueMapResp.Builder>
    {
        private uint _testID;

        /// <summary>Test ID of the continued test.</summary>
        public uint TestID => _testID;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _testID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocHisContinueMapResp, Builder>
        {
            public Builder SetTestID(uint value)
            {
                return Set(1, ref Edit()._testID, value);
            }
        }
    }
}
