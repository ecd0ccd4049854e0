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

        /// <summary>
        /// Type of the device the channel belongs to.
        /// </summary>
        public DevType.type DevType { get; set; }

        /// <summary>
        /// Number of the device.
        /// </summary>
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

        /// <summary>
        /// Address of the server that runs the device.
        /// </summary>
        public string SvrIP { get; set; }

        /// <summary>
        /// The device the channel belongs to.
        /// </summary>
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

        /// <summary>
        /// The channel is being calibrated.
        /// </summary>
        public bool IsCaling { get; set; }

        /// <summary>
        /// The channel is selected in the program.
        /// </summary>
        public bool IsSelect { get; set; }

        /// <summary>
        /// The pointer is over the channel in the program.
        /// </summary>
        public bool IsMouseIn { get; set; }

        /// <summary>
        /// The locating light of the channel is on.
        /// </summary>
        public bool IsLighted { get; set; }

        /// <summary>
        /// The channel works to one ten-thousandth of its range; steps sent to it say so.
        /// </summary>
        public bool Is10000Accuracy { get; set; }

        /// <summary>
        /// The device forbids continuing the test.
        /// </summary>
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

        /// <summary>
        /// Voltage range of the channel.
        /// </summary>
        public uint VoltRange { get; set; }

        /// <summary>
        /// Current ranges the steps may choose from.
        /// </summary>
        public List<float> ListStepRange { get; } = new List<float>();

        /// <summary>
        /// Current range of the running step.
        /// </summary>
        public float CurrStepRange { get; set; }

        #endregion

        #region Live state and readings

        /// <summary>
        /// Cycle of the running step.
        /// </summary>
        public uint Cycle { get; set; }

        /// <summary>
        /// Number of the running step.
        /// </summary>
        public uint StepID { get; set; }

        /// <summary>
        /// Step numbers of the running step and its sub steps (Plus).
        /// </summary>
        public uint[] SubStepID { get; set; }

        /// <summary>
        /// Type of the running step.
        /// </summary>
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

        /// <summary>
        /// Voltage.
        /// </summary>
        public double Volt { get; set; }

        /// <summary>
        /// Current.
        /// </summary>
        public double Curr { get; set; }

        /// <summary>
        /// Internal resistance.
        /// </summary>
        public ushort IR { get; set; }

        /// <summary>
        /// Temperature.
        /// </summary>
        public short Temp { get; set; }

        /// <summary>
        /// Charge capacity.
        /// </summary>
        public double CCap { get; set; }

        /// <summary>
        /// Discharge capacity.
        /// </summary>
        public double DCap { get; set; }

        /// <summary>
        /// Charge energy.
        /// </summary>
        public double CEng { get; set; }

        /// <summary>
        /// Discharge energy.
        /// </summary>
        public double DEng { get; set; }

        /// <summary>
        /// Charge energy as the device's integer.
        /// </summary>
        public ulong nCEng { get; set; }

        /// <summary>
        /// Discharge energy as the device's integer.
        /// </summary>
        public ulong nDEng { get; set; }

        /// <summary>
        /// Capacity of the whole test.
        /// </summary>
        public double TotalCap { get; set; }

        /// <summary>
        /// Energy of the whole test.
        /// </summary>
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

        /// <summary>
        /// ID of the test on the channel.
        /// </summary>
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

        /// <summary>
        /// Barcode of the battery on the channel.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Remark given at the start.
        /// </summary>
        public string StartRemark { get; set; }

        /// <summary>
        /// BDMS code of the battery.
        /// </summary>
        public string BdmsBarcode { get; set; }

        /// <summary>
        /// Mass of the battery.
        /// </summary>
        public string BatteryMass { get; set; }

        /// <summary>
        /// Lock of the channel, or null when it is not locked.
        /// </summary>
        public ChlLock LockInfo { get; set; }

        #endregion

        #region Collections

        /// <summary>
        /// Aux channels of the channel.
        /// </summary>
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

        /// <summary>
        /// SMBus data of the running test.
        /// </summary>
        public SMBUS Smbus { get; set; }

        /// <summary>
        /// Adapter real-time data of the running test.
        /// </summary>
        public AdapterRtDf AdapterRt { get; set; }

        /// <summary>
        /// Custom variables of the running test.
        /// </summary>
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
