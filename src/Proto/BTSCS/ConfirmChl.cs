using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// One channel confirmed by a <see cref="ProtocStartConfirmResp"/>.
    /// </summary>
    public sealed class ConfirmChl : GeneratedMessage<ConfirmChl, ConfirmChl.Builder>
    {
        private int _unitID;
        private int _chlID;

        /// <summary>Unit ID.</summary>
        public int UnitID => _unitID;

        /// <summary>Channel ID.</summary>
        public int ChlID => _chlID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _unitID);
            w.Int32(2, ref _chlID);
        }

        /// <summary>Builds a <see cref="ConfirmChl"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ConfirmChl, Builder>
        {
            /// <summary>Sets <see cref="ConfirmChl.UnitID"/>.</summary>
            public Builder SetUnitID(int value)
            {
                return Set(1, ref Edit()._unitID, value);
            }

            /// <summary>Sets <see cref="ConfirmChl.ChlID"/>.</summary>
            public Builder SetChlID(int value)
            {
                return Set(2, ref Edit()._chlID, value);
            }
        }
    }
}
