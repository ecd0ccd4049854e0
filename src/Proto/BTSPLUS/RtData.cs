/*
 * Defines the real-time data push. TPacketRtData holds one TProtoRtData per channel, plus optional
 * cabinet state and main-unit system state. Each channel record can hold a main reading
 * (TProtoMainRt: work state, step position, run times, voltage, current, capacity, energy,
 * protection and reserved-pause state), a list of aux readings, and lists of raw DBC and SMBus
 * frames that share the TProtoDbcRt shape. Repeated fields are readonly lists that are never null.
 * Optional nested messages are null until set and read back as their DefaultInstance, and Has
 * distinguishes them where a Has property exists. The builders offer setters for only some of the
 * fields.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Real-time reading of a main channel.</summary>
    public sealed class TProtoMainRt : GeneratedMessage<TProtoMainRt, TProtoMainRt.Builder>
    {
        private uint _chStatus;
        private uint _logInfo;
        private uint _cycleNo;
        /// <summary>
        /// Holds the step number followed by sub-step numbers. The list is empty when unsent, so
        /// check Count before reading index 0.
        /// </summary>
        private readonly PopsicleList<uint> _stepNo = new PopsicleList<uint>();
        /// <summary>
        /// Sent as enum field 5 through w.Enum, not as a plain uint32.
        /// </summary>
        private Common.StepType.type _stepType;
        /// <summary>
        /// A 64-bit count. A uint32 count of milliseconds would stop at 4,294,967,295 ms, about
        /// 49.7 days.
        /// </summary>
        private ulong _stepRunTime;
        private uint _curRange;
        private ulong _totolRunTime;
        private float _voltage;
        private float _current;
        private float _chgCap;
        private float _dchgCap;
        private float _chgEnergy;
        private float _dchgEEnergy;
        /// <summary>
        /// Repeated field 15, read together with LogInfo. It is empty when no values were sent.
        /// </summary>
        private readonly PopsicleList<uint> _logValue = new PopsicleList<uint>();
        /// <summary>
        /// TotalCap and TotalEng are the only scalars here with Has properties (fields 16 and 17),
        /// so a total of 0 can be told apart from an unsent one.
        /// </summary>
        private float _totalCap;
        private float _totalEng;
        private uint _reserveStepNo;
        private uint _reserveCycle;
        private uint _reserveType;
        private uint _reserveTime;
        private uint _reserveTimeOut;
        private uint _voiceLightState;
        private uint _forbidResume;
        private uint _isCali;

        /// <summary>Work state (Plus coding of WorkType).</summary>
        public uint ChStatus => _chStatus;

        /// <summary>Protection code.</summary>
        public uint LogInfo => _logInfo;

        public uint CycleNo => _cycleNo;

        /// <summary>Step number, then the sub-step numbers.</summary>
        public IList<uint> StepNoList => _stepNo;

        public Common.StepType.type StepType => _stepType;

        /// <summary>Time in the step, in ms.</summary>
        public ulong StepRunTime => _stepRunTime;

        /// <summary>Current range of the step.</summary>
        public uint CurRange => _curRange;

        /// <summary>Time of the whole test, in ms.</summary>
        public ulong TotolRunTime => _totolRunTime;

        /// <summary>Voltage, in V.</summary>
        public float Voltage => _voltage;

        /// <summary>Current, in mA.</summary>
        public float Current => _current;

        /// <summary>Charge capacity, in mAh.</summary>
        public float ChgCap => _chgCap;

        /// <summary>Discharge capacity, in mAh.</summary>
        public float DchgCap => _dchgCap;

        /// <summary>Charge energy, in Wh.</summary>
        public float ChgEnergy => _chgEnergy;

        /// <summary>Discharge energy, in Wh.</summary>
        public float DchgEEnergy => _dchgEEnergy;

        /// <summary>Values of the protection.</summary>
        public IList<uint> LogValueList => _logValue;

        /// <summary>Total capacity of the test, in mAh.</summary>
        public float TotalCap => _totalCap;

        /// <summary>
        /// Asks for field number 16, the number that Fields gives _totalCap.
        /// </summary>
        public bool HasTotalCap => Has(16);

        /// <summary>Total energy of the test, in Wh.</summary>
        public float TotalEng => _totalEng;

        public bool HasTotalEng => Has(17);

        /// <summary>Step of the reserved pause.</summary>
        public uint ReserveStepNo => _reserveStepNo;

        /// <summary>Cycle of the reserved pause.</summary>
        public uint ReserveCycle => _reserveCycle;

        /// <summary>Reserved action: 0 pause, 1 stop, 255 none.</summary>
        public uint ReserveType => _reserveType;

        /// <summary>Preset time of the reserved pause.</summary>
        public uint ReserveTime => _reserveTime;

        /// <summary>Time-out of the reserved pause.</summary>
        public uint ReserveTimeOut => _reserveTimeOut;

        /// <summary>Sound-and-light alarm state; 0 is none.</summary>
        public uint VoiceLightState => _voiceLightState;

        /// <summary>Non-zero if the channel must not be resumed.</summary>
        public uint ForbidResume => _forbidResume;

        /// <summary>Non-zero while the channel is being calibrated.</summary>
        public uint IsCali => _isCali;

        /// <summary>
        /// Lists all 25 fields in declaration order. Fields 4 and 15 are repeated lists passed
        /// without ref, field 5 is an enum, fields 6 and 8 are uint64, and the measured quantities
        /// 9 to 17 are floats.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chStatus);
            w.UInt32(2, ref _logInfo);
            w.UInt32(3, ref _cycleNo);
            w.UInt32(4, _stepNo);
            w.Enum(5, ref _stepType);
            w.UInt64(6, ref _stepRunTime);
            w.UInt32(7, ref _curRange);
            w.UInt64(8, ref _totolRunTime);
            w.Float(9, ref _voltage);
            w.Float(10, ref _current);
            w.Float(11, ref _chgCap);
            w.Float(12, ref _dchgCap);
            w.Float(13, ref _chgEnergy);
            w.Float(14, ref _dchgEEnergy);
            w.UInt32(15, _logValue);
            w.Float(16, ref _totalCap);
            w.Float(17, ref _totalEng);
            w.UInt32(18, ref _reserveStepNo);
            w.UInt32(19, ref _reserveCycle);
            w.UInt32(20, ref _reserveType);
            w.UInt32(21, ref _reserveTime);
            w.UInt32(22, ref _reserveTimeOut);
            w.UInt32(23, ref _voiceLightState);
            w.UInt32(24, ref _forbidResume);
            w.UInt32(25, ref _isCali);
        }

        /// <summary>
        /// Offers setters for only seven fields. AddStepNo appends one number per call, so add the
        /// step before its sub-steps: AddStepNo(3) then AddStepNo(1) gives the list [3, 1].
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TProtoMainRt, Builder>
        {
            public Builder SetChStatus(uint value)
            {
                return Set(1, ref Edit()._chStatus, value);
            }

            public Builder AddStepNo(uint value)
            {
                // Add takes no field number because the list object identifies the field.
                return Add(Edit()._stepNo, value);
            }

            public Builder SetStepRunTime(ulong value)
            {
                return Set(6, ref Edit()._stepRunTime, value);
            }

            public Builder SetTotolRunTime(ulong value)
            {
                return Set(8, ref Edit()._totolRunTime, value);
            }

            public Builder SetVoltage(float value)
            {
                return Set(9, ref Edit()._voltage, value);
            }

            public Builder SetReserveType(uint value)
            {
                return Set(20, ref Edit()._reserveType, value);
            }

            public Builder SetVoiceLightState(uint value)
            {
                return Set(23, ref Edit()._voiceLightState, value);
            }
        }
    }

    /// <summary>Real-time reading of an aux channel.</summary>
    public sealed class TProtoAuxRt : GeneratedMessage<TProtoAuxRt, TProtoAuxRt.Builder>
    {
        /// <summary>
        /// TypeID is read within the kind that DataType gives, so the two belong together.
        /// </summary>
        private TDataType _dataType;
        private uint _auxChNo;
        private uint _typeID;
        private float _value;

        public TDataType DataType => _dataType;

        public uint AuxChNo => _auxChNo;

        /// <summary>Type ID within the kind.</summary>
        public uint TypeID => _typeID;

        /// <summary>The reading.</summary>
        public float Value => _value;

        protected override void Fields(FieldWalker w)
        {
            w.Enum(1, ref _dataType);
            w.UInt32(2, ref _auxChNo);
            w.UInt32(3, ref _typeID);
            w.Float(4, ref _value);
        }

        public sealed class Builder : GeneratedBuilder<TProtoAuxRt, Builder>
        {
            public Builder SetDataType(TDataType value)
            {
                return Set(1, ref Edit()._dataType, value);
            }

            public Builder SetAuxChNo(uint value)
            {
                return Set(2, ref Edit()._auxChNo, value);
            }

            public Builder SetValue(float value)
            {
                return Set(4, ref Edit()._value, value);
            }
        }
    }

    /// <summary>Raw frames of a DBC or SMBus virtual aux channel.</summary>
    public sealed class TProtoDbcRt : GeneratedMessage<TProtoDbcRt, TProtoDbcRt.Builder>
    {
        private uint _auxChlNo;
        /// <summary>
        /// Starts as ByteString.Empty, so DbcBuf is never null even when field 2 is unsent.
        /// </summary>
        private ByteString _dbcBuf = ByteString.Empty;

        /// <summary>Virtual aux channel ID.</summary>
        public uint AuxChlNo => _auxChlNo;

        /// <summary>The frames.</summary>
        public ByteString DbcBuf => _dbcBuf;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _auxChlNo);
            // Written as a bytes field; the walker receives the ByteString by ref and can replace
            // it.
            w.Bytes(2, ref _dbcBuf);
        }

        public sealed class Builder : GeneratedBuilder<TProtoDbcRt, Builder>
        {
        }
    }

    /// <summary>Real-time data of one channel.</summary>
    public sealed class TProtoRtData : GeneratedMessage<TProtoRtData, TProtoRtData.Builder>
    {
        /// <summary>
        /// _dbcRt and _smbusRt share an element type but are fields 4 and 5. Only the list an entry
        /// sits in tells a DBC frame from an SMBus frame.
        /// </summary>
        private uint _chNo;
        private TProtoMainRt _mainRt;
        private readonly PopsicleList<TProtoAuxRt> _auxRt = new PopsicleList<TProtoAuxRt>();
        private readonly PopsicleList<TProtoDbcRt> _dbcRt = new PopsicleList<TProtoDbcRt>();
        private readonly PopsicleList<TProtoDbcRt> _smbusRt = new PopsicleList<TProtoDbcRt>();

        public uint ChNo => _chNo;

        /// <summary>Main reading; absent for an aux-only record.</summary>
        public TProtoMainRt MainRt => _mainRt ?? TProtoMainRt.DefaultInstance;

        /// <summary>
        /// Asks for field 2. Use it to skip aux-only records, because MainRt returns
        /// TProtoMainRt.DefaultInstance for them.
        /// </summary>
        public bool HasMainRt => Has(2);

        public IList<TProtoAuxRt> AuxRtList => _auxRt;

        public IList<TProtoDbcRt> DbcRtList => _dbcRt;

        public IList<TProtoDbcRt> SmbusRtList => _smbusRt;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.Message(2, ref _mainRt);
            w.Message(3, _auxRt);
            w.Message(4, _dbcRt);
            w.Message(5, _smbusRt);
        }

        public sealed class Builder : GeneratedBuilder<TProtoRtData, Builder>
        {
            public Builder SetChNo(uint value)
            {
                return Set(1, ref Edit()._chNo, value);
            }

            public Builder SetMainRt(TProtoMainRt value)
            {
                return Set(2, ref Edit()._mainRt, value);
            }

            /// <summary>
            /// Appends to the list, and entries keep the order in which they were added.
            /// </summary>
            public Builder AddAuxRt(TProtoAuxRt value)
            {
                return Add(Edit()._auxRt, value);
            }
        }
    }

    /// <summary>State of the whole cabinet.</summary>
    public sealed class TProtoWholeMachineRt
        : GeneratedMessage<TProtoWholeMachineRt, TProtoWholeMachineRt.Builder>
    {
        /// <summary>
        /// The element type is signed int32, unlike the unsigned fields elsewhere. Each entry is
        /// one fan's state.
        /// </summary>
        private readonly PopsicleList<int> _fanStatus = new PopsicleList<int>();
        private readonly PopsicleList<int> _draughtFan = new PopsicleList<int>();

        /// <summary>State of each fan; 2 is a fault.</summary>
        public IList<int> FanStatusList => _fanStatus;

        /// <summary>State of each blower.</summary>
        public IList<int> DraughtFanList => _draughtFan;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, _fanStatus);
            w.Int32(2, _draughtFan);
        }

        public sealed class Builder : GeneratedBuilder<TProtoWholeMachineRt, Builder>
        {
        }
    }

    /// <summary>One disk of the main unit.</summary>
    public sealed class TProtoDiskInfo : GeneratedMessage<TProtoDiskInfo, TProtoDiskInfo.Builder>
    {
        private double _totalDisk;
        private double _usedDisk;

        public double TotalDisk => _totalDisk;

        public double UsedDisk => _usedDisk;

        protected override void Fields(FieldWalker w)
        {
            // Two doubles at fields 1 and 2. The free disk space is TotalDisk minus UsedDisk.
            w.Double(1, ref _totalDisk);
            w.Double(2, ref _usedDisk);
        }

        public sealed class Builder : GeneratedBuilder<TProtoDiskInfo, Builder>
        {
        }
    }

    /// <summary>System state of the main unit.</summary>
    public sealed class TProtoZwjSysInfo
        : GeneratedMessage<TProtoZwjSysInfo, TProtoZwjSysInfo.Builder>
    {
        private double _cupRate;
        private double _totalMemory;
        private double _usedMemory;
        /// <summary>
        /// One TProtoDiskInfo per disk, as repeated field 4. The list is readonly and never null.
        /// </summary>
        private readonly PopsicleList<TProtoDiskInfo> _diskInfo = new PopsicleList<TProtoDiskInfo>();
        private uint _batteryStatus;

        /// <summary>CPU load, in percent.</summary>
        public double CupRate => _cupRate;

        public double TotalMemory => _totalMemory;

        public double UsedMemory => _usedMemory;

        public IList<TProtoDiskInfo> DiskInfoList => _diskInfo;

        /// <summary>Backup battery state (ZwjStatus.BatteryStatusType).</summary>
        public uint BatteryStatus => _batteryStatus;

        protected override void Fields(FieldWalker w)
        {
            w.Double(1, ref _cupRate);
            w.Double(2, ref _totalMemory);
            w.Double(3, ref _usedMemory);
            w.Message(4, _diskInfo);
            w.UInt32(5, ref _batteryStatus);
        }

        public sealed class Builder : GeneratedBuilder<TProtoZwjSysInfo, Builder>
        {
        }
    }

    /// <summary>
    /// Push Common.BTS.Cmd.CmdR.RT: real-time data of the device named in the header.
    /// </summary>
    public sealed class TPacketRtData
        : GeneratedMessage<TPacketRtData, TPacketRtData.Builder>, ProtoInterface
    {
        /// <summary>
        /// Repeated field 1 holds one TProtoRtData per channel. It can be empty when only cabinet
        /// or system state is pushed.
        /// </summary>
        private readonly PopsicleList<TProtoRtData> _rtData = new PopsicleList<TProtoRtData>();
        private TProtoWholeMachineRt _wholeMachineRt;
        private TProtoZwjSysInfo _zwjSysInfo;

        /// <summary>One entry per channel.</summary>
        public IList<TProtoRtData> RtDataList => _rtData;

        /// <summary>State of the whole cabinet.</summary>
        public TProtoWholeMachineRt WholeMachineRt => _wholeMachineRt ?? TProtoWholeMachineRt.DefaultInstance;

        /// <summary>System state of the main unit.</summary>
        public TProtoZwjSysInfo ZwjSysInfo => _zwjSysInfo ?? TProtoZwjSysInfo.DefaultInstance;

        /// <summary>
        /// Fields 2 and 3 are optional. Their getters return a DefaultInstance when these
        /// properties are false.
        /// </summary>
        public bool HasWholeMachineRt => Has(2);

        public bool HasZwjSysInfo => Has(3);

        /// <summary>
        /// The channel list is passed without ref and filled in place. The two optional messages
        /// are passed by ref so the walker can assign them.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _rtData);
            w.Message(2, ref _wholeMachineRt);
            w.Message(3, ref _zwjSysInfo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketRtData, Builder>
        {
            /// <summary>
            /// Appends one channel record. Records keep the order in which they were added.
            /// </summary>
            public Builder AddRtData(TProtoRtData value)
            {
                return Add(Edit()._rtData, value);
            }
        }
    }
}
