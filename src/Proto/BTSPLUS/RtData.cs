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
        private readonly PopsicleList<uint> _stepNo = new PopsicleList<uint>();
        private Common.StepType.type _stepType;
        private ulong _stepRunTime;
        private uint _curRange;
        private ulong _totolRunTime;
        private float _voltage;
        private float _current;
        private float _chgCap;
        private float _dchgCap;
        private float _chgEnergy;
        private float _dchgEEnergy;
        private readonly PopsicleList<uint> _logValue = new PopsicleList<uint>();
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

        /// <summary>Cycle number.</summary>
        public uint CycleNo => _cycleNo;

        /// <summary>Step number, then the sub-step numbers.</summary>
        public IList<uint> StepNoList => _stepNo;

        /// <summary>Step type.</summary>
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

        /// <summary>True if <see cref="TotalCap"/> is present.</summary>
        public bool HasTotalCap => Has(16);

        /// <summary>Total energy of the test, in Wh.</summary>
        public float TotalEng => _totalEng;

        /// <summary>True if <see cref="TotalEng"/> is present.</summary>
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

        /// <summary>Builds a <see cref="TProtoMainRt"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TProtoMainRt, Builder>
        {
            /// <summary>Sets <see cref="TProtoMainRt.ChStatus"/>.</summary>
            public Builder SetChStatus(uint value)
            {
                return Set(1, ref Edit()._chStatus, value);
            }

            /// <summary>Appends to <see cref="TProtoMainRt.StepNoList"/>.</summary>
            public Builder AddStepNo(uint value)
            {
                return Add(Edit()._stepNo, value);
            }

            /// <summary>Sets <see cref="TProtoMainRt.StepRunTime"/>.</summary>
            public Builder SetStepRunTime(ulong value)
            {
                return Set(6, ref Edit()._stepRunTime, value);
            }

            /// <summary>Sets <see cref="TProtoMainRt.TotolRunTime"/>.</summary>
            public Builder SetTotolRunTime(ulong value)
            {
                return Set(8, ref Edit()._totolRunTime, value);
            }

            /// <summary>Sets <see cref="TProtoMainRt.Voltage"/>.</summary>
            public Builder SetVoltage(float value)
            {
                return Set(9, ref Edit()._voltage, value);
            }

            /// <summary>Sets <see cref="TProtoMainRt.ReserveType"/>.</summary>
            public Builder SetReserveType(uint value)
            {
                return Set(20, ref Edit()._reserveType, value);
            }

            /// <summary>Sets <see cref="TProtoMainRt.VoiceLightState"/>.</summary>
            public Builder SetVoiceLightState(uint value)
            {
                return Set(23, ref Edit()._voiceLightState, value);
            }
        }
    }

    /// <summary>Real-time reading of an aux channel.</summary>
    public sealed class TProtoAuxRt : GeneratedMessage<TProtoAuxRt, TProtoAuxRt.Builder>
    {
        private TDataType _dataType;
        private uint _auxChNo;
        private uint _typeID;
        private float _value;

        /// <summary>Kind of data.</summary>
        public TDataType DataType => _dataType;

        /// <summary>Aux channel ID.</summary>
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

        /// <summary>Builds a <see cref="TProtoAuxRt"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TProtoAuxRt, Builder>
        {
            /// <summary>Sets <see cref="TProtoAuxRt.DataType"/>.</summary>
            public Builder SetDataType(TDataType value)
            {
                return Set(1, ref Edit()._dataType, value);
            }

            /// <summary>Sets <see cref="TProtoAuxRt.AuxChNo"/>.</summary>
            public Builder SetAuxChNo(uint value)
            {
                return Set(2, ref Edit()._auxChNo, value);
            }

            /// <summary>Sets <see cref="TProtoAuxRt.Value"/>.</summary>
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
        private ByteString _dbcBuf = ByteString.Empty;

        /// <summary>Virtual aux channel ID.</summary>
        public uint AuxChlNo => _auxChlNo;

        /// <summary>The frames.</summary>
        public ByteString DbcBuf => _dbcBuf;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _auxChlNo);
            w.Bytes(2, ref _dbcBuf);
        }

        /// <summary>Builds a <see cref="TProtoDbcRt"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TProtoDbcRt, Builder>
        {
        }
    }

    /// <summary>Real-time data of one channel.</summary>
    public sealed class TProtoRtData : GeneratedMessage<TProtoRtData, TProtoRtData.Builder>
    {
        private uint _chNo;
        private TProtoMainRt _mainRt;
        private readonly PopsicleList<TProtoAuxRt> _auxRt = new PopsicleList<TProtoAuxRt>();
        private readonly PopsicleList<TProtoDbcRt> _dbcRt = new PopsicleList<TProtoDbcRt>();
        private readonly PopsicleList<TProtoDbcRt> _smbusRt = new PopsicleList<TProtoDbcRt>();

        /// <summary>Channel ID.</summary>
        public uint ChNo => _chNo;

        /// <summary>Main reading; absent for an aux-only record.</summary>
        public TProtoMainRt MainRt => _mainRt ?? TProtoMainRt.DefaultInstance;

        /// <summary>True if <see cref="MainRt"/> is present.</summary>
        public bool HasMainRt => Has(2);

        /// <summary>Aux readings.</summary>
        public IList<TProtoAuxRt> AuxRtList => _auxRt;

        /// <summary>DBC frames.</summary>
        public IList<TProtoDbcRt> DbcRtList => _dbcRt;

        /// <summary>SMBus frames.</summary>
        public IList<TProtoDbcRt> SmbusRtList => _smbusRt;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.Message(2, ref _mainRt);
            w.Message(3, _auxRt);
            w.Message(4, _dbcRt);
            w.Message(5, _smbusRt);
        }

        /// <summary>Builds a <see cref="TProtoRtData"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TProtoRtData, Builder>
        {
            /// <summary>Sets <see cref="TProtoRtData.ChNo"/>.</summary>
            public Builder SetChNo(uint value)
            {
                return Set(1, ref Edit()._chNo, value);
            }

            /// <summary>Sets <see cref="TProtoRtData.MainRt"/>.</summary>
            public Builder SetMainRt(TProtoMainRt value)
            {
                return Set(2, ref Edit()._mainRt, value);
            }

            /// <summary>Appends to <see cref="TProtoRtData.AuxRtList"/>.</summary>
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

        /// <summary>Builds a <see cref="TProtoWholeMachineRt"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TProtoWholeMachineRt, Builder>
        {
        }
    }

    /// <summary>One disk of the main unit.</summary>
    public sealed class TProtoDiskInfo : GeneratedMessage<TProtoDiskInfo, TProtoDiskInfo.Builder>
    {
        private double _totalDisk;
        private double _usedDisk;

        /// <summary>Size.</summary>
        public double TotalDisk => _totalDisk;

        /// <summary>Used part.</summary>
        public double UsedDisk => _usedDisk;

        protected override void Fields(FieldWalker w)
        {
            w.Double(1, ref _totalDisk);
            w.Double(2, ref _usedDisk);
        }

        /// <summary>Builds a <see cref="TProtoDiskInfo"/>.</summary>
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
        private readonly PopsicleList<TProtoDiskInfo> _diskInfo = new PopsicleList<TProtoDiskInfo>();
        private uint _batteryStatus;

        /// <summary>CPU load, in percent.</summary>
        public double CupRate => _cupRate;

        /// <summary>Memory size.</summary>
        public double TotalMemory => _totalMemory;

        /// <summary>Memory used.</summary>
        public double UsedMemory => _usedMemory;

        /// <summary>Its disks.</summary>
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

        /// <summary>Builds a <see cref="TProtoZwjSysInfo"/>.</summary>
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
        private readonly PopsicleList<TProtoRtData> _rtData = new PopsicleList<TProtoRtData>();
        private TProtoWholeMachineRt _wholeMachineRt;
        private TProtoZwjSysInfo _zwjSysInfo;

        /// <summary>One entry per channel.</summary>
        public IList<TProtoRtData> RtDataList => _rtData;

        /// <summary>State of the whole cabinet.</summary>
        public TProtoWholeMachineRt WholeMachineRt => _wholeMachineRt ?? TProtoWholeMachineRt.DefaultInstance;

        /// <summary>System state of the main unit.</summary>
        public TProtoZwjSysInfo ZwjSysInfo => _zwjSysInfo ?? TProtoZwjSysInfo.DefaultInstance;

        /// <summary>True if <see cref="WholeMachineRt"/> is present.</summary>
        public bool HasWholeMachineRt => Has(2);

        /// <summary>True if <see cref="ZwjSysInfo"/> is present.</summary>
        public bool HasZwjSysInfo => Has(3);

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, _rtData);
            w.Message(2, ref _wholeMachineRt);
            w.Message(3, ref _zwjSysInfo);
        }

        /// <summary>Builds a <see cref="TPacketRtData"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketRtData, Builder>
        {
            /// <summary>Appends to <see cref="TPacketRtData.RtDataList"/>.</summary>
            public Builder AddRtData(TProtoRtData value)
            {
                return Add(Edit()._rtData, value);
            }
        }
    }
}
