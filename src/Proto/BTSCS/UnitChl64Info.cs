using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// The channels of one unit as a 64-bit mask (bit n = channel n + 1).
    /// </summary>
    public sealed class UnitChl64Info : GeneratedMessage<UnitChl64Info, UnitChl64Info.Builder>
    {
        private int _unitID;
        private ulong _chlID;

        public int UnitID => _unitID;

        /// <summary>Channel bit mask.</summary>
        public ulong ChlID => _chlID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _unitID);
            w.UInt64(2, ref _chlID);
        }

        public sealed class Builder : GeneratedBuilder<UnitChl64Info, Builder>
        {
            public int UnitID
            {
                get { return Peek().UnitID; }
                set { Set(1, ref Edit()._unitID, value); }
            }

            /// <summary>Channel bit mask.</summary>
            public ulong ChlID
            {
                get { return Peek().ChlID; }
                set { Set(2, ref Edit()._chlID, value); }
            }
        }
    }
}
