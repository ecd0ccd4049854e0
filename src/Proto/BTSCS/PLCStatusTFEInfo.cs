using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// TFE press-bed block of <see cref="ProtocPLCStatus"/>: three levels (upper, middle, lower) of
    /// four trays each.
    /// </summary>
    public sealed class PLCStatusTFEInfo : GeneratedMessage<PLCStatusTFEInfo, PLCStatusTFEInfo.Builder>
    {
        private int _connectStatus;
        private int _statusUpper;
        private int _statusMiddle;
        private int _statusLower;
        private int _auto;
        private int _door;
        private int _smoke;
        private int _smokeUpper;
        private int _smokeMiddle;
        private int _smokeLower;
        private int _tempAlarm;
        private int _tray1Upper;
        private int _tray2Upper;
        private int _tray3Upper;
        private int _tray4Upper;
        private int _tray1Middle;
        private int _tray2Middle;
        private int _tray3Middle;
        private int _tray4Middle;
        private int _tray1Lower;
        private int _tray2Lower;
        private int _tray3Lower;
        private int _tray4Lower;
        private int _pressure1Upper;
        private int _pressure2Upper;
        private int _pressure3Upper;
        private int _pressure4Upper;
        private int _pressure1Middle;
        private int _pressure2Middle;
        private int _pressure3Middle;
        private int _pressure4Middle;
        private int _pressure1Lower;
        private int _pressure2Lower;
        private int _pressure3Lower;
        private int _pressure4Lower;
        private int _highVaccummUpper;
        private int _highVaccummMiddle;
        private int _highVaccummLower;
        private int _lowVacuumUpper;
        private int _lowVacuumMiddle;
        private int _lowVacuumLower;

        /// <summary>Link between the ZWJ and the PLC (Device.PlcTFE.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>Bed state of the upper level.</summary>
        public int StatusUpper => _statusUpper;

        /// <summary>Bed state of the middle level.</summary>
        public int StatusMiddle => _statusMiddle;

        /// <summary>Bed state of the lower level.</summary>
        public int StatusLower => _statusLower;

        /// <summary>Manual (0) or automatic (1).</summary>
        public int Auto => _auto;

        /// <summary>Safety door closed (0) or open (1).</summary>
        public int Door => _door;

        /// <summary>Smoke alarm on any level.</summary>
        public int Smoke => _smoke;

        /// <summary>Smoke alarm of the upper level.</summary>
        public int SmokeUpper => _smokeUpper;

        /// <summary>Smoke alarm of the middle level.</summary>
        public int SmokeMiddle => _smokeMiddle;

        /// <summary>Smoke alarm of the lower level.</summary>
        public int SmokeLower => _smokeLower;

        public int TempAlarm => _tempAlarm;

        /// <summary>State of tray 1, upper level.</summary>
        public int Tray1Upper => _tray1Upper;

        /// <summary>State of tray 2, upper level.</summary>
        public int Tray2Upper => _tray2Upper;

        /// <summary>State of tray 3, upper level.</summary>
        public int Tray3Upper => _tray3Upper;

        /// <summary>State of tray 4, upper level.</summary>
        public int Tray4Upper => _tray4Upper;

        /// <summary>State of tray 1, middle level.</summary>
        public int Tray1Middle => _tray1Middle;

        /// <summary>State of tray 2, middle level.</summary>
        public int Tray2Middle => _tray2Middle;

        /// <summary>State of tray 3, middle level.</summary>
        public int Tray3Middle => _tray3Middle;

        /// <summary>State of tray 4, middle level.</summary>
        public int Tray4Middle => _tray4Middle;

        /// <summary>State of tray 1, lower level.</summary>
        public int Tray1Lower => _tray1Lower;

        /// <summary>State of tray 2, lower level.</summary>
        public int Tray2Lower => _tray2Lower;

        /// <summary>State of tray 3, lower level.</summary>
        public int Tray3Lower => _tray3Lower;

        /// <summary>State of tray 4, lower level.</summary>
        public int Tray4Lower => _tray4Lower;

        /// <summary>Pressure of tray 1, upper level.</summary>
        public int Pressure1Upper => _pressure1Upper;

        /// <summary>Pressure of tray 2, upper level.</summary>
        public int Pressure2Upper => _pressure2Upper;

        /// <summary>Pressure of tray 3, upper level.</summary>
        public int Pressure3Upper => _pressure3Upper;

        /// <summary>Pressure of tray 4, upper level.</summary>
        public int Pressure4Upper => _pressure4Upper;

        /// <summary>Pressure of tray 1, middle level.</summary>
        public int Pressure1Middle => _pressure1Middle;

        /// <summary>Pressure of tray 2, middle level.</summary>
        public int Pressure2Middle => _pressure2Middle;

        /// <summary>Pressure of tray 3, middle level.</summary>
        public int Pressure3Middle => _pressure3Middle;

        /// <summary>Pressure of tray 4, middle level.</summary>
        public int Pressure4Middle => _pressure4Middle;

        /// <summary>Pressure of tray 1, lower level.</summary>
        public int Pressure1Lower => _pressure1Lower;

        /// <summary>Pressure of tray 2, lower level.</summary>
        public int Pressure2Lower => _pressure2Lower;

        /// <summary>Pressure of tray 3, lower level.</summary>
        public int Pressure3Lower => _pressure3Lower;

        /// <summary>Pressure of tray 4, lower level.</summary>
        public int Pressure4Lower => _pressure4Lower;

        /// <summary>High vacuum of the upper level.</summary>
        public int HighVaccummUpper => _highVaccummUpper;

        /// <summary>High vacuum of the middle level.</summary>
        public int HighVaccummMiddle => _highVaccummMiddle;

        /// <summary>High vacuum of the lower level.</summary>
        public int HighVaccummLower => _highVaccummLower;

        /// <summary>Low vacuum of the upper level.</summary>
        public int LowVacuumUpper => _lowVacuumUpper;

        /// <summary>Low vacuum of the middle level.</summary>
        public int LowVacuumMiddle => _lowVacuumMiddle;

        /// <summary>Low vacuum of the lower level.</summary>
        public int LowVacuumLower => _lowVacuumLower;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, ref _statusUpper);
            w.Int32(3, ref _statusMiddle);
            w.Int32(4, ref _statusLower);
            w.Int32(5, ref _auto);
            w.Int32(6, ref _door);
            w.Int32(7, ref _smoke);
            w.Int32(8, ref _smokeUpper);
            w.Int32(9, ref _smokeMiddle);
            w.Int32(10, ref _smokeLower);
            w.Int32(11, ref _tempAlarm);
            w.Int32(12, ref _tray1Upper);
            w.Int32(13, ref _tray2Upper);
            w.Int32(14, ref _tray3Upper);
            w.Int32(15, ref _tray4Upper);
            w.Int32(16, ref _tray1Middle);
            w.Int32(17, ref _tray2Middle);
            w.Int32(18, ref _tray3Middle);
            w.Int32(19, ref _tray4Middle);
            w.Int32(20, ref _tray1Lower);
            w.Int32(21, ref _tray2Lower);
            w.Int32(22, ref _tray3Lower);
            w.Int32(23, ref _tray4Lower);
            w.Int32(24, ref _pressure1Upper);
            w.Int32(25, ref _pressure2Upper);
            w.Int32(26, ref _pressure3Upper);
            w.Int32(27, ref _pressure4Upper);
            w.Int32(28, ref _pressure1Middle);
            w.Int32(29, ref _pressure2Middle);
            w.Int32(30, ref _pressure3Middle);
            w.Int32(31, ref _pressure4Middle);
            w.Int32(32, ref _pressure1Lower);
            w.Int32(33, ref _pressure2Lower);
            w.Int32(34, ref _pressure3Lower);
            w.Int32(35, ref _pressure4Lower);
            w.Int32(36, ref _highVaccummUpper);
            w.Int32(37, ref _highVaccummMiddle);
            w.Int32(38, ref _highVaccummLower);
            w.Int32(39, ref _lowVacuumUpper);
            w.Int32(40, ref _lowVacuumMiddle);
            w.Int32(41, ref _lowVacuumLower);
        }

        public sealed class Builder : GeneratedBuilder<PLCStatusTFEInfo, Builder>
        {
        }
    }
}
