using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// One main channel of a device, with its identity, live readings and aux channels.
    /// </summary>
    public class Channel : ChlBase
    {
        #region Identity

        public DevType.type DevType { get; set; }

        public ushort DevID { get; set; }

        /// <summary>
        /// Unit (XWJ) of the channel; 0 on Plus devices.
        /// </summary>
        public byte UnitID { get; set; }

        /// <summary>
        /// Channel number, 1-based.
        /// </summary>
        public int ChlID { get; set; }

        /// <summary>
        /// 0-based index of the channel among the real channels of the device (8 per XWJ).
        /// </summary>
        public int RealChlID { get; set; }

        /// <summary>
        /// Position among the main channels of the device's map.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Key of the device in every queue and dictionary.
        /// </summary>
        public uint DevUid
        {
            get { return ValueValidate.MakeDevUid((byte)DevType, DevID); }
        }

        /// <summary>
        /// Unit shown to the user: Plus channels all have unit 0, so their XWJ number stands in.
        /// </summary>
        public int UnitIDDisplay
        {
            get { return Common.DevType.IsPlus(DevType) ? RealChlID / 8 + 1 : UnitID; }
        }

        public string SvrIP { get; set; }

        public Device Dev { get; set; }

        /// <summary>
        /// Unit and channel under which a combined (super-map) device shows this channel.
        /// </summary>
        public int CombUnitID { get; set; }

        /// <summary>
        /// Channel under which a combined device shows this channel.
        /// </summary>
        public int CombChlID { get; set; }

        #endregion

        #region Flags

        /// <summary>
        /// True while the device of the channel is online.
        /// </summary>
        public virtual bool IsOnline { get; set; }

        /// <summary>
        /// True when the XWJ of every aux channel is online (a channel without aux channels
        /// counts as online).
        /// </summary>
        public bool IsAuxOnline
        {
            get { return ListAuxChl.All(aux => aux.IsXwjOnline); }
        }

        public bool IsCaling { get; set; }

        public bool IsSelect { get; set; }

        public bool IsMouseIn { get; set; }

        /// <summary>
        /// The locating light of the channel is on.
        /// </summary>
        public bool IsLighted { get; set; }

        /// <summary>
        /// The channel works to one ten-thousandth of its range; steps sent to it say so.
        /// </summary>
        public bool Is10000Accuracy { get; set; }

        public bool ForbidResume { get; set; }

        /// <summary>
        /// The channel is locked against starts.
        /// </summary>
        public bool Locked
        {
            get { return LockInfo != null; }
        }

        /// <summary>
        /// Set when the test ID changed, so that the test data must be read again.
        /// </summary>
        public bool bRequery { get; set; }

        /// <summary>
        /// Set when the real-time data carried a new test ID.
        /// </summary>
        public bool bTestIDChange { get; set; }

        #endregion

        #region Ranges

        /// <summary>
        /// Largest charge current of the channel.
        /// </summary>
        public float ChgCurrRange { get; set; }

        /// <summary>
        /// Largest discharge current of the channel.
        /// </summary>
        public float DchgCurrRange { get; set; }

        /// <summary>
        /// Charge range of the channel with its parallel channels: each adds its own range.
        /// </summary>
        public float ChgParalRange
        {
            get { return ChgCurrRange * (ParallChls.Count + 1); }
        }

        public uint VoltRange { get; set; }

        /// <summary>
        /// Current ranges the steps may choose from.
        /// </summary>
        public List<float> ListStepRange { get; } = new List<float>();

        public float CurrStepRange { get; set; }

        #endregion

        #region Live state and readings

        public uint Cycle { get; set; }

        public uint StepID { get; set; }

        /// <summary>
        /// Step numbers of the running step and its sub steps (Plus).
        /// </summary>
        public uint[] SubStepID { get; set; }

        public StepType.type StepType { get; set; }

        /// <summary>
        /// Raw work state as the device reports it.
        /// </summary>
        public uint WorkType { get; set; }

        /// <summary>
        /// Work state decoded from <see cref="WorkType"/> by the device family's coding.
        /// </summary>
        public WorkType.type WorkTypee
        {
            get
            {
                return Common.DevType.IsPlus(DevType)
                    ? Common.WorkType.ToPlusType(WorkType)
                    : Common.WorkType.ToType(WorkType);
            }
        }

        /// <summary>
        /// Run time of the current step.
        /// </summary>
        public double TestTime { get; set; }

        /// <summary>
        /// Run time of the whole test.
        /// </summary>
        public double TotalTime { get; set; }

        public double Volt { get; set; }

        public double Curr { get; set; }

        public ushort IR { get; set; }

        public short Temp { get; set; }

        public double CCap { get; set; }

        public double DCap { get; set; }

        public double CEng { get; set; }

        public double DEng { get; set; }

        /// <summary>
        /// Charge energy as the device's integer.
        /// </summary>
        public ulong nCEng { get; set; }

        /// <summary>
        /// Discharge energy as the device's integer.
        /// </summary>
        public ulong nDEng { get; set; }

        public double TotalCap { get; set; }

        public double TotalEng { get; set; }

        /// <summary>
        /// Protection code; 0 when no protection stopped the channel.
        /// </summary>
        public uint PrtCode { get; set; }

        /// <summary>
        /// Values that tripped the protection.
        /// </summary>
        public uint[] PrtValue { get; set; }

        /// <summary>
        /// Sequence number of the latest data record.
        /// </summary>
        public uint SeqID { get; set; }

        /// <summary>
        /// Sequence number of the record the device is writing.
        /// </summary>
        public uint CurrSeqID { get; set; }

        public uint TestID { get; set; }

        /// <summary>
        /// Test ID carried by the latest real-time data.
        /// </summary>
        public uint RtTestID { get; set; }

        /// <summary>
        /// State of the channel's buzzer and light.
        /// </summary>
        public uint VoiceLightState { get; set; }

        #endregion

        #region Reserved pause

        /// <summary>
        /// Step at which a reserved pause or stop takes effect.
        /// </summary>
        public uint ReservePauseStep { get; set; }

        /// <summary>
        /// Cycle at which a reserved pause or stop takes effect.
        /// </summary>
        public uint ReservePauseCycle { get; set; }

        /// <summary>
        /// 0 pause, 1 stop.
        /// </summary>
        public uint ReservePauseType { get; set; }

        /// <summary>
        /// Time at which a reserved pause or stop takes effect.
        /// </summary>
        public uint ReservePauseTime { get; set; }

        /// <summary>
        /// Time-out of a reserved pause.
        /// </summary>
        public uint ReservePauseTimeOut { get; set; }

        #endregion

        #region Start labels

        public string Barcode { get; set; }

        public string StartRemark { get; set; }

        public string BdmsBarcode { get; set; }

        public string BatteryMass { get; set; }

        /// <summary>
        /// Lock of the channel, or null when it is not locked.
        /// </summary>
        public ChlLock LockInfo { get; set; }

        #endregion

        #region Collections

        public List<AuxChl> ListAuxChl { get; } = new List<AuxChl>();

        /// <summary>
        /// Aux channels by AuxID.
        /// </summary>
        public Dictionary<int, AuxChl> DicAuxChl { get; } = new Dictionary<int, AuxChl>();

        /// <summary>
        /// Aux channels of Plus devices by "AuxID-ChlType-TypeID".
        /// </summary>
        public Dictionary<string, AuxChl> DicAuxChlPlus { get; } = new Dictionary<string, AuxChl>();

        /// <summary>
        /// Virtual aux channels (reuse and timing-stack rows).
        /// </summary>
        public List<VirtualAuxChl> ListVirtualAuxChl { get; } = new List<VirtualAuxChl>();

        /// <summary>
        /// Virtual aux channels of coil-lab rows.
        /// </summary>
        public List<CLabVirtualAuxChl> ListCLabVirtualAuxChl { get; } = new List<CLabVirtualAuxChl>();

        /// <summary>
        /// Channels joined in parallel to this main channel.
        /// </summary>
        public List<Channel> ParallChls { get; } = new List<Channel>();

        /// <summary>
        /// Main channel of the parallel group this channel joined, or null.
        /// </summary>
        public Channel ParallMainChl { get; set; }

        /// <summary>
        /// Recent (voltage, current) points of the real-time curve, oldest first.
        /// </summary>
        public List<RtCurveItem> ListRtCurveData { get; } = new List<RtCurveItem>();

        /// <summary>
        /// DBC (CAN) definitions of the running test.
        /// </summary>
        public List<DBC> ListDbc { get; set; }

        public SMBUS Smbus { get; set; }

        public AdapterRtDf AdapterRt { get; set; }

        public Grouping CusVarGroup { get; set; }

        #endregion

        /// <summary>
        /// True for the whole-device entries that the channel lists leave out.
        /// </summary>
        public static bool IsAllAllChl(ChlType.type t)
        {
            return t == Common.ChlType.type.AllAllChl;
        }

        /// <summary>
        /// "DevType-DevID-Unit-Chl", e.g. "BTS85-1-2-9".
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// "DevType-DevID-Unit-Chl", or "DevID-Unit-Chl" without the type (lists of one
        /// device's channels). The unit is the displayed one.
        /// </summary>
        public string ToString(bool withDevType)
        {
            string ids = string.Format("{0}-{1}-{2}", DevID, UnitIDDisplay, ChlID);
            return withDevType ? DevType + "-" + ids : ids;
        }

        /// <summary>
        /// "DevUid-Unit-Chl", the form the adapter and bus-index maps use.
        /// </summary>
        public string devUidUnitChl_ID_ToString()
        {
            return string.Format("{0}-{1}-{2}", DevUid, UnitIDDisplay, ChlID);
        }
    }
}
