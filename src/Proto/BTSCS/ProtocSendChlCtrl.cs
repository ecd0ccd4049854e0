/*
 * Defines the request that sends a start or stop control for one channel, addressed by device
 * type, device ID, unit and channel, and its reply. The reply has no fields, so its arrival alone
 * is the answer. The request builder exposes each field as a property that reads through Peek and
 * writes through Edit under the same tag Fields walks. The reply number is the request number plus
 * 32768 (220 + 32768 = 32988).
 */
using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 220: a user's start/stop control for one channel.
    /// </summary>
    public sealed class ProtocSendChlCtrl : GeneratedMessage<ProtocSendChlCtrl, ProtocSendChlCtrl.Builder>
    {
        private int _devType;
        private int _devID;
        private int _unitID;
        private int _chlID;
        private int _ctrlType;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        public int UnitID => _unitID;

        public int ChlID => _chlID;

        public int CtrlType => _ctrlType;

        /// <summary>
        /// CtrlType at tag 5 is a plain int, and this class gives no meaning to its values. All
        /// five tags must stay as they are for the receiver to read the request.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Int32(3, ref _unitID);
            w.Int32(4, ref _chlID);
            w.Int32(5, ref _ctrlType);
        }

        public sealed class Builder : GeneratedBuilder<ProtocSendChlCtrl, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(2, ref Edit()._devID, value); }
            }

            public int UnitID
            {
                get { return Peek().UnitID; }
                set { Set(3, ref Edit()._unitID, value); }
            }

            public int ChlID
            {
                get { return Peek().ChlID; }
                set { Set(4, ref Edit()._chlID, value); }
            }

            public int CtrlType
            {
                get { return Peek().CtrlType; }
                set { Set(5, ref Edit()._ctrlType, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32988 to <see cref="ProtocSendChlCtrl"/>.
    /// </summary>
    public sealed class ProtocSendChlCtrlResp : GeneratedMessage<ProtocSendChlCtrlResp, ProtocSendChlCtrlResp.Builder>
    {
        /// <summary>
        /// The reply declares no fields, so every instance carries no data and only its arrival
        /// matters.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<ProtocSendChlCtrlResp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
