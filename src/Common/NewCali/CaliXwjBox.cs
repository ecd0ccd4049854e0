using System;
using System.Collections.Generic;
using Common.Cail.Calculate;

namespace Common.NewCali
{
    /// <summary>
    /// One calibration box (XWJ) of the new stack and everything its replies reported: identity,
    /// channels and ranges, calibration record, shunts and offsets, special functions, multimeter,
    /// fixed information and the K/B tables, kept per channel (1-based), range and segment for
    /// each of charge voltage (CV), charge current (CC), discharge voltage (DV) and discharge
    /// current (DC).
    /// </summary>
    public class CaliXwjBox
    {
        private const int TempOffsetCount = 8;

        private readonly SegmentTable<CaliXwjKB> _cvTable = new SegmentTable<CaliXwjKB>();
        private readonly SegmentTable<CaliXwjKB> _ccTable = new SegmentTable<CaliXwjKB>();
        private readonly SegmentTable<CaliXwjKB> _dvTable = new SegmentTable<CaliXwjKB>();
        private readonly SegmentTable<CaliXwjKB> _dcTable = new SegmentTable<CaliXwjKB>();

        /// <param name="dev">the device the box sits in</param>
        /// <param name="xwjIndex">0-based index of the box on the device</param>
        public CaliXwjBox(Device dev, int xwjIndex)
        {
            DevType = dev.DevType;
            DevID = dev.DevID;
            XwjIndex = xwjIndex;
            XwjID = xwjIndex + 1;
        }

        /// <summary>
        /// 1-based ID of the box, the key the client files it under.
        /// </summary>
        public int XwjID { get; }

        /// <summary>
        /// 0-based index of the box, as the base-info reply last reported it.
        /// </summary>
        public int XwjIndex { get; set; }

        public DevType.type DevType { get; }

        public ushort DevID { get; }

        #region Identity and version

        public CaliEnum.XwjTypes XwjType { get; set; }

        public byte protocolVer { get; set; }

        /// <summary>
        /// Date of the box's calibration software (year, month, day).
        /// </summary>
        public byte[] SoftwareDateTime { get; set; } = Array.Empty<byte>();

        public CaliEnum.ADTypes AD { get; set; }

        public CaliEnum.DATypes DA { get; set; }

        public CaliEnum.ToolOrRangeTypes ToolOrRangType { get; set; }

        public CaliEnum.SampleTypes SampleType { get; set; }

        public CaliEnum.SampRateTypes SampleRate { get; set; }

        /// <summary>
        /// True when the box can discharge below zero volt.
        /// </summary>
        public bool IsSupportDischargeVolt { get; set; }

        public byte DvSupport { get; set; }

        /// <summary>
        /// Version text built from the connect and base-info replies.
        /// </summary>
        public string VerStr { get; set; } = string.Empty;

        public uint SoftwareVer { get; set; }

        public uint MaxSampleFrequency { get; set; }

        #endregion

        #region Channels and ranges

        public int ChlCount { get; set; }

        public int LogicStart { get; set; }

        public int DesignChlNum { get; set; }

        public int ToolLogicChlNum { get; set; }

        public int ToolDesignChlNum { get; set; }

        public List<byte> ListSupportStepType { get; set; } = new List<byte>();

        public int VoltRangeNum { get; set; }

        public int CurrRangeNum { get; set; }

        public CaliVoltRange VoltRange { get; set; }

        public CaliCurrRange CurrRange { get; set; }

        public CaliTempRange TempRange { get; set; }

        #endregion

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
        public int ChangeCountKB { get; set; }

        /// <summary>
        /// True while the ZWJ reports work running on the box.
        /// </summary>
        public bool IsWorking { get; set; }

        #endregion

        #region Shunts, offsets and status

        /// <summary>
        /// Shunt of a one-shunt fixture, in ohm; the multimeter's shunt of a multimeter box.
        /// </summary>
        public double SplitFlow { get; set; }

        /// <summary>
        /// Shunt of a check fixture per range, in ohm.
        /// </summary>
        public Dictionary<int, double> DicSplitFlow { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Shunt of a multi-range fixture per channel address (0-based) and range, in ohm.
        /// </summary>
        public Dictionary<int, Dictionary<int, double>> DicChlSplitFlowList { get; } = new Dictionary<int, Dictionary<int, double>>();

        /// <summary>
        /// Temperature offsets of the aux channels.
        /// </summary>
        public short[] TempOffset { get; } = new short[TempOffsetCount];

        /// <summary>
        /// Error flags of the last status reply, one per bit.
        /// </summary>
        public bool[] DevStatusErrCode { get; set; } = new bool[32];

        #endregion

        #region Sub-objects

        /// <summary>
        /// Special functions, null until the box reported them.
        /// </summary>
        public XwjSpecialFun SpecialFun { get; set; }

        public XwjMultimeterInfo XwjMultimeter { get; set; } = new XwjMultimeterInfo();

        public XwjFixedInfo FixedInfo { get; set; } = new XwjFixedInfo();

        #endregion

        #region Segments and K/B

        /// <summary>
        /// Sets how many voltage segments a channel has in a range: the charge- and
        /// discharge-voltage tables get that many segments.
        /// </summary>
        public void SetChlVoltSeg(int chl, int range, int segCount)
        {
            _cvTable.SetCount(chl, range, segCount);
            _dvTable.SetCount(chl, range, segCount);
        }

        /// <summary>
        /// Sets how many current segments a channel has in a range: the charge- and
        /// discharge-current tables get that many segments.
        /// </summary>
        public void SetChlCurrSeg(int chl, int range, int segCount)
        {
            _ccTable.SetCount(chl, range, segCount);
            _dcTable.SetCount(chl, range, segCount);
        }

        /// <summary>
        /// Charge-voltage coefficients of a segment; an empty set that stays in the table when
        /// there are none yet.
        /// </summary>
        public CaliXwjKB GetChlCVKBVal(int chl, int range, int seg)
        {
            return _cvTable.Get(chl, range, seg);
        }

        public CaliXwjKB GetChlCCKBVal(int chl, int range, int seg)
        {
            return _ccTable.Get(chl, range, seg);
        }

        public CaliXwjKB GetChlDVKBVal(int chl, int range, int seg)
        {
            return _dvTable.Get(chl, range, seg);
        }

        public CaliXwjKB GetChlDCKBVal(int chl, int range, int seg)
        {
            return _dcTable.Get(chl, range, seg);
        }

        public void SetChlCVKBVal(int chl, int range, int seg, CaliXwjKB kb)
        {
            _cvTable.Set(chl, range, seg, kb);
        }

        public void SetChlCCKBVal(int chl, int range, int seg, CaliXwjKB kb)
        {
            _ccTable.Set(chl, range, seg, kb);
        }

        public void SetChlDVKBVal(int chl, int range, int seg, CaliXwjKB kb)
        {
            _dvTable.Set(chl, range, seg, kb);
        }

        public void SetChlDCKBVal(int chl, int range, int seg, CaliXwjKB kb)
        {
            _dcTable.Set(chl, range, seg, kb);
        }

        #endregion
    }
}
