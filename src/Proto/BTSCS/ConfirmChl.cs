/*
 * Holds the unit and channel numbers of one confirmed channel as an immutable message. Its builder
 * writes each field with Set under the same tag that Fields walks, so tags 1 and 2 must stay in
 * step between the two.
 */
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

        public int UnitID => _unitID;

        public int ChlID => _chlID;

        /// <summary>
        /// Tag numbers are each field's identity on the wire, so renumbering one breaks every peer
        /// that reads or writes this message.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _unitID);
            w.Int32(2, ref _chlID);
        }

        public sealed class Builder : GeneratedBuilder<ConfirmChl, Builder>
        {
            public Builder SetUnitID(int value)
            {
                return Set(1, ref Edit()._unitID, value);
            }

            public Builder SetChlID(int value)
            {
                return Set(2, ref Edit()._chlID, value);
            }
        }
    }
}
