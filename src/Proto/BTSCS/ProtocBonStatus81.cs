using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Push 32965: the state of a nitrogen press bed with four stations.
    /// </summary>
    public sealed class ProtocBonStatus81 : GeneratedMessage<ProtocBonStatus81, ProtocBonStatus81.Builder>
    {
        private int _bonType;
        private uint _bonStatus;
        private int _positivePressure1;
        private int _positivePressure2;
        private int _positivePressure3;
        private int _positivePressure4;
        private int _negativePressure1;
        private int _negativePressure2;
        private int _negativePressure3;
        private int _negativePressure4;
        private int _fireAlarmTemp1;
        private int _fireAlarmTemp2;
        private int _fireAlarmTemp3;
        private int _fireAlarmTemp4;

        /// <summary>PLC kind, numbered as Device.PlcType; 0 from old beds means CLY.</summary>
        public int BonType => _bonType;

        /// <summary>Status bits of the bed.</summary>
        public uint BonStatus => _bonStatus;

        /// <summary>Positive-pressure control of station 1.</summary>
        public int PositivePressure1 => _positivePressure1;

        /// <summary>Positive-pressure control of station 2.</summary>
        public int PositivePressure2 => _positivePressure2;

        /// <summary>Positive-pressure control of station 3.</summary>
        public int PositivePressure3 => _positivePressure3;

        /// <summary>Positive-pressure control of station 4.</summary>
        public int PositivePressure4 => _positivePressure4;

        /// <summary>Negative pressure of station 1.</summary>
        public int NegativePressure1 => _negativePressure1;

        /// <summary>Negative pressure of station 2.</summary>
        public int NegativePressure2 => _negativePressure2;

        /// <summary>Negative pressure of station 3.</summary>
        public int NegativePressure3 => _negativePressure3;

        /// <summary>Negative pressure of station 4.</summary>
        public int NegativePressure4 => _negativePressure4;

        /// <summary>Fire-alarm temperature of station 1.</summary>
        public int FireAlarmTemp1 => _fireAlarmTemp1;

        /// <summary>Fire-alarm temperature of station 2.</summary>
        public int FireAlarmTemp2 => _fireAlarmTemp2;

        /// <summary>Fire-alarm temperature of station 3.</summary>
        public int FireAlarmTemp3 => _fireAlarmTemp3;

        /// <summary>Fire-alarm temperature of station 4.</summary>
        public int FireAlarmTemp4 => _fireAlarmTemp4;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _bonType);
            w.UInt32(2, ref _bonStatus);
            w.Int32(3, ref _positivePressure1);
            w.Int32(4, ref _positivePressure2);
            w.Int32(5, ref _positivePressure3);
            w.Int32(6, ref _positivePressure4);
            w.Int32(7, ref _negativePressure1);
            w.Int32(8, ref _negativePressure2);
            w.Int32(9, ref _negativePressure3);
            w.Int32(10, ref _negativePressure4);
            w.Int32(11, ref _fireAlarmTemp1);
            w.Int32(12, ref _fireAlarmTemp2);
            w.Int32(13, ref _fireAlarmTemp3);
            w.Int32(14, ref _fireAlarmTemp4);
        }

        public sealed class Builder : GeneratedBuilder<ProtocBonStatus81, Builder>
        {
            public Builder SetBonType(int value)
            {
                return Set(1, ref Edit()._bonType, value);
            }

            public Builder SetBonStatus(uint value)
            {
                return Set(2, ref Edit()._bonStatus, value);
            }

            public Builder SetNegativePressure1(int value)
            {
                return Set(7, ref Edit()._negativePressure1, value);
            }
        }
    }
}
