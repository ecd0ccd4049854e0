using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 200: drives one control of a press bed. Each control value holds the floor in its
    /// high bits (floor &lt;&lt; 4) and open (1) or close (0) in bit 0; the controls not driven are
    /// 0.
    /// </summary>
    public sealed class ProtocBonCtrl81 : GeneratedMessage<ProtocBonCtrl81, ProtocBonCtrl81.Builder>
    {
        private int _devType;
        private int _devID;
        private int _highVacuumCtrl;
        private int _lowVacuumCtrl;
        private int _mocorPositivePressureCtrl;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>High-vacuum control of a floor.</summary>
        public int HighVacuumCtrl => _highVacuumCtrl;

        /// <summary>Low-vacuum control of a floor.</summary>
        public int LowVacuumCtrl => _lowVacuumCtrl;

        /// <summary>Positive-pressure control of a floor.</summary>
        public int MocorPositivePressureCtrl => _mocorPositivePressureCtrl;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Int32(3, ref _highVacuumCtrl);
            w.Int32(4, ref _lowVacuumCtrl);
            w.Int32(5, ref _mocorPositivePressureCtrl);
        }

        public sealed class Builder : GeneratedBuilder<ProtocBonCtrl81, Builder>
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

            /// <summary>High-vacuum control of a floor.</summary>
            public int HighVacuumCtrl
            {
                get { return Peek().HighVacuumCtrl; }
                set { Set(3, ref Edit()._highVacuumCtrl, value); }
            }

            /// <summary>Low-vacuum control of a floor.</summary>
            public int LowVacuumCtrl
            {
                get { return Peek().LowVacuumCtrl; }
                set { Set(4, ref Edit()._lowVacuumCtrl, value); }
            }

            /// <summary>Positive-pressure control of a floor.</summary>
            public int MocorPositivePressureCtrl
            {
                get { return Peek().MocorPositivePressureCtrl; }
                set { Set(5, ref Edit()._mocorPositivePressureCtrl, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32968 to <see cref="ProtocBonCtrl81"/>.
    /// </summary>
    public sealed class ProtocBonCtrl81Resp : GeneratedMessage<ProtocBonCtrl81Resp, ProtocBonCtrl81Resp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocBonCtrl81Resp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
