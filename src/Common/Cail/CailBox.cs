using System;
using System.Collections.Generic;
using Common.Cail.Calculate;

namespace Common.Cail
{
    /// <summary>
    /// One calibration box (XWJ) of the old stack and everything its replies reported: identity,
    /// ranges and limits, calibration record, fixture information, special functions, config and
    /// the K/B tables that <see cref="BoxKBCalc"/> reads and writes.
    /// </summary>
    public class CailBox
    {
        /// <summary>
        /// Ranges a box can report per kind.
        /// </summary>
        private const int MaxRangeCount = 16;

        /// <summary>
        /// Shunt ranges of check and multi-range fixtures.
        /// </summary>
        private const int SplitFlowRangeCount = 6;

        private const int TempOffsetCount = 8;

        private byte _clientType;
        private byte _boardType;

        /// <param name="devType">type of the device the box sits in</param>
        /// <param name="devID">ID of that device</param>
        /// <param name="xwjIndex">0-based index of the box on the device</param>
        /// <param name="dev">the device, or null when it is not known; type and ID identify it</param>
        public CailBox(DevType.type devType, ushort devID, int xwjIndex, Device dev)
        {
            DevType = devType;
            DevID = devID;
            XwjIndex = xwjIndex;
        }

        public DevType.type DevType { get; }

        public ushort DevID { get; }

        /// <summary>
        /// 0-based index of the box on the device.
        /// </summary>
        public int XwjIndex { get; }

        /// <summary>
        /// Kind of box, as the connect or base-info reply last reported it.
        /// </summary>
        public CailEnum.BoxType boxType { get; private set; }

        #region Calibration record

        /// <summary>
        /// Time of the last calibration, as the box stores it.
        /// </summary>
        public byte[] CaliTime { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Version of the calibration software that calibrated the box.
        /// </summary>
        public uint CaliSoftVer { get; set; }

        /// <summary>
        /// Version of the fixture software that calibrated the box.
        /// </summary>
        public uint ToolSoftVer { get; set; }

        /// <summary>
        /// Operator of the last calibration ("UNKNOWN" when the box holds none).
        /// </summary>
        public string CaliPerson { get; set; } = string.Empty;

        /// <summary>
        /// How often the K/B coefficients were changed.
        /// </summary>
        public int KBChangeTime { get; set; }

        #endregion

        #region Board

        public byte LogicChannelNum { get; set; }

        /// <summary>
        /// Logical channels, as the base info or the device config last reported them.
        /// </summary>
        public byte btLogicChlNum { get; set; }

        /// <summary>
        /// Board type byte of the base-info reply; it also sets <see cref="boxType"/>.
        /// </summary>
        public byte BoardType
        {
            get { return _boardType; }
            set
            {
                _boardType = value;
                boxType = (CailEnum.BoxType)value;
            }
        }

        public byte BoardNo { get; set; }

        public uint SoftVer { get; set; }

        /// <summary>
        /// Highest sample rate, four bytes as the board sent them.
        /// </summary>
        public byte[] MaxSampleRate { get; set; } = Array.Empty<byte>();

        public byte[] SupportStepType { get; set; } = Array.Empty<byte>();

        public byte[] BoardGUID { get; set; } = Array.Empty<byte>();

        public byte VoltRangeNum { get; set; }

        public byte CurrRangeNum { get; set; }

        #endregion

        #region Ranges, indexed by range

        /// <summary>
        /// Upper voltage limit per range, in V.
        /// </summary>
        public double[] CVRangeHigh { get; } = new double[MaxRangeCount];

        /// <summary>
        /// Lower voltage limit per range, in V.
        /// </summary>
        public double[] CVRangeLow { get; } = new double[MaxRangeCount];

        public int[] CVPrecision { get; } = new int[MaxRangeCount];

        /// <summary>
        /// Upper charge-current limit per range, in A.
        /// </summary>
        public double[] CCRangeHigh { get; } = new double[MaxRangeCount];

        /// <summary>
        /// Lower charge-current limit per range, in A.
        /// </summary>
        public double[] CCRangeLow { get; } = new double[MaxRangeCount];

        public int[] CCPrecision { get; } = new int[MaxRangeCount];

        /// <summary>
        /// Upper discharge-current limit per range, in A.
        /// </summary>
        public double[] DCRangeHigh { get; } = new double[MaxRangeCount];

        /// <summary>
        /// Lower discharge-current limit per range, in A.
        /// </summary>
        public double[] DCRangeLow { get; } = new double[MaxRangeCount];

        public int[] DCPrecision { get; } = new int[MaxRangeCount];

        /// <summary>
        /// Upper temperature limit per range, in degrees Celsius.
        /// </summary>
        public double[] TempRangeHigh { get; } = new double[MaxRangeCount];

        /// <summary>
        /// Lower temperature limit per range, in degrees Celsius.
        /// </summary>
        public double[] TempRangeLow { get; } = new double[MaxRangeCount];

        public int[] TempPrecision { get; } = new int[MaxRangeCount];

        public CailEnum.AuxTempType TempType { get; set; }

        #endregion

        #region Connect reply

        /// <summary>
        /// Version text built from the connect and base-info replies.
        /// </summary>
        public string strVerStr { get; set; } = string.Empty;

        public byte protocolVer { get; set; }

        /// <summary>
        /// Client type byte of the connect reply; it also sets <see cref="boxType"/>.
        /// </summary>
        public byte clientType
        {
            get { return _clientType; }
            set
            {
                _clientType = value;
                boxType = (CailEnum.BoxType)value;
            }
        }

        /// <summary>
        /// Date of the box's calibration software (year, month, day).
        /// </summary>
        public byte[] caliDateTime { get; set; } = Array.Empty<byte>();

        public CailEnum.eADtype ADtype { get; set; }

        public CailEnum.eDAtype DAtype { get; set; }

        /// <summary>
        /// Shunt arrangement of the fixture.
        /// </summary>
        public CailEnum.eToolRangeType RangeType { get; set; }

        public CailEnum.eSampleType SampleType { get; set; }

        /// <summary>
        /// Discharge-voltage support ('S' = supported).
        /// </summary>
        public CailEnum.eIsAupportVolDischarge VolDischarge { get; set; }

        #endregion

        #region Fixture information

        public string UniqueGUID { get; set; } = string.Empty;

        /// <summary>
        /// Date the ID was written (yyyyMMdd).
        /// </summary>
        public uint GUIDDate { get; set; }

        /// <summary>
        /// Product serial number.
        /// </summary>
        public string PSN { get; set; } = string.Empty;

        /// <summary>
        /// Date the serial number was written (yyyyMMdd).
        /// </summary>
        public uint PSNDate { get; set; }

        /// <summary>
        /// Date until which the function rights hold (yyyyMMdd).
        /// </summary>
        public uint EfectiveDate { get; set; }

        /// <summary>
        /// Nonzero when the function rights never expire.
        /// </summary>
        public byte Never { get; set; }

        /// <summary>
        /// Function rights (language and options).
        /// </summary>
        public byte[] FuncSet { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Customer part number.
        /// </summary>
        public string CPN { get; set; } = string.Empty;

        /// <summary>
        /// Date the part number was written (yyyyMMdd).
        /// </summary>
        public uint CPNDate { get; set; }

        /// <summary>
        /// Date of the first calibration (yyyyMMdd).
        /// </summary>
        public uint FirstCaliTime { get; set; }

        /// <summary>
        /// Serial number of the bound multimeter (up to 24 bytes).
        /// </summary>
        public byte[] BindMutiMeterSn { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Date the multimeter was bound (yyyyMMdd).
        /// </summary>
        public uint BindTime { get; set; }

        public string BorrowPerson { get; set; } = string.Empty;

        /// <summary>
        /// Date of the borrowing (yyyyMMdd).
        /// </summary>
        public uint BorrowTime { get; set; }

        #endregion

        #region Special functions

        public bool HighPrecVer { get; set; }

        public bool HighPrecision_24 { get; set; }

        public bool HighPrecision_24_Compatibility { get; set; }

        public bool MutiChlTool { get; set; }

        public bool ToolSupportSpecPower { get; set; }

        public bool DVCopyCV { get; set; }

        public bool DCCopyCC { get; set; }

        public bool ReducedXwjDateContent { get; set; }

        public bool SupportReverseCalibration { get; set; }

        public bool ReverseCalibrationStatus { get; set; }

        public bool EEStatus { get; set; }

        public bool SupportEECheck { get; set; }

        public bool SupportZeroPointCali { get; set; }

        #endregion

        #region Meter and config

        public uint MeterVoltRange { get; set; }

        public byte MeterVoltPrecision { get; set; }

        public uint MeterCurrRange { get; set; }

        public byte MeterCurrPrecision { get; set; }

        public byte MeterSampleType { get; set; }

        public CailEnum.eSampRType SampleRate { get; set; }

        public byte ByteDVSupport { get; set; }

        public byte LogicStart { get; set; }

        public byte DesignChlNum { get; set; }

        public ushort ToolLogicChlNum { get; set; }

        public ushort ToolDesignChlNum { get; set; }

        #endregion

        #region Status and shunts

        /// <summary>
        /// Error flags of the last status reply, one entry (0 or 1) per bit.
        /// </summary>
        public byte[] DevStatusErrCode { get; set; } = new byte[32];

        /// <summary>
        /// Temperature offsets of the aux channels.
        /// </summary>
        public short[] ArrayTempOffet { get; } = new short[TempOffsetCount];

        /// <summary>
        /// Shunt of a check fixture per range, in ohm.
        /// </summary>
        public double[] SplitFlowList { get; } = new double[SplitFlowRangeCount];

        /// <summary>
        /// Shunt of a multi-range fixture per channel address (0-based) and range, in ohm.
        /// </summary>
        public Dictionary<int, Dictionary<int, double>> DicChlSplitFlowList { get; } = new Dictionary<int, Dictionary<int, double>>();

        /// <summary>
        /// Shunt of a one-shunt fixture, in ohm.
        /// </summary>
        public double SplitFlow { get; set; }

        /// <summary>
        /// True while the ZWJ reports work running on the box.
        /// </summary>
        public bool haveDevWork { get; set; }

        #endregion

        #region K/B tables

        internal SegmentTable<KBValue> CVTable { get; } = new SegmentTable<KBValue>();

        internal SegmentTable<KBValue> CCTable { get; } = new SegmentTable<KBValue>();

        internal SegmentTable<KBValue> DVTable { get; } = new SegmentTable<KBValue>();

        internal SegmentTable<KBValue> DCTable { get; } = new SegmentTable<KBValue>();

        #endregion
    }
}
