using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// One channel in a step or start reply, with the test ID the start gave it.
    /// </summary>
    public sealed class StartChlInfo : GeneratedMessage<StartChlInfo, StartChlInfo.Builder>
    {
        private int _unitID;
        private int _chlID;
        private uint _testID;

        public int UnitID => _unitID;

        public int ChlID => _chlID;

        /// <summary>Test ID the start gave the channel.</summary>
        public uint TestID => _testID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _unitID);
            w.Int32(2, ref _chlID);
            w.UInt32(3, ref _testID);
        }

        public sealed class Builder : GeneratedBuilder<StartChlInfo, Builder>
        {
            public Builder SetUnitID(int value)
            {
                return Set(1, ref Edit()._unitID, value);
            }

            public Builder SetChlID(int value)
            {
                return Set(2, ref Edit()._chlID, value);
            }

            public Builder SetTestID(uint value)
            {
                return Set(3, ref Edit()._testID, value);
            }
        }
    }
}
