using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>State a channel takes after a history continue.</summary>
    public enum TResumType
    {
        /// <summary>Stopped.</summary>
        eStop = 0,

        /// <summary>Recover the test (test recovery).</summary>
        eResum = 1,

        /// <summary>Back to the work state it had.</summary>
        eContinue = 2,
    }

    /// <summary>
    /// Step type code, with the numbers of Common.StepType.type; only cast from numbers.
    /// </summary>
    public enum TStepType
    {
    }

    /// <summary>Main data of the last complete record.</summary>
    public sealed class TProtoMainData : GeneratedMessage<TProtoMainData, TProtoMainData.Builder>
    {
        private float _voltage;
        private float _current;
        private double _chgCap;
        private double _dchgCap;
        private double _chgEnergy;
        private double _dchgEnergy;
        private double _totalCap;
        private double _totalEng;
        private uint _statusSwitchNum;

        public float Voltage => _voltage;

        public float Current => _current;

        public double ChgCap => _chgCap;

        public double DchgCap => _dchgCap;

        public double ChgEnergy => _chgEnergy;

        public double DchgEnergy => _dchgEnergy;

        public double TotalCap => _totalCap;

        public double TotalEng => _totalEng;

        /// <summary>Sequence number from which the state data is valid.</summary>
        public uint StatusSwitchNum => _statusSwitchNum;

        protected override void Fields(FieldWalker w)
        {
            w.Float(1, ref _voltage);
            w.Float(2, ref _current);
            w.Double(3, ref _chgCap);
            w.Double(4, ref _dchgCap);
            w.Double(5, ref _chgEnergy);
            w.Double(6, ref _dchgEnergy);
            w.Double(7, ref _totalCap);
            w.Double(8, ref _totalEng);
            w.UInt32(9, ref _statusSwitchNum);
        }

        public sealed class Builder : GeneratedBuilder<TProtoMainData, Builder>
        {
            public float Voltage
            {
                get { return Peek().Voltage; }
                set { Set(1, ref Edit()._voltage, value); }
            }

            public float Current
            {
                get { return Peek().Current; }
                set { Set(2, ref Edit()._current, value); }
            }

            public double ChgCap
            {
                get { return Peek().ChgCap; }
                set { Set(3, ref Edit()._chgCap, value); }
            }

            public double DchgCap
            {
                get { return Peek().DchgCap; }
                set { Set(4, ref Edit()._dchgCap, value); }
            }

            public double ChgEnergy
            {
                get { return Peek().ChgEnergy; }
                set { Set(5, ref Edit()._chgEnergy, value); }
            }

            public double DchgEnergy
            {
                get { return Peek().DchgEnergy; }
                set { Set(6, ref Edit()._dchgEnergy, value); }
            }

            public double TotalCap
            {
                get { return Peek().TotalCap; }
                set { Set(7, ref Edit()._totalCap, value); }
            }

            public double TotalEng
            {
                get { return Peek().TotalEng; }
                set { Set(8, ref Edit()._totalEng, value); }
            }

            /// <summary>Sequence number from which the state data is valid.</summary>
            public uint StatusSwitchNum
            {
                get { return Peek().StatusSwitchNum; }
                set { Set(9, ref Edit()._statusSwitchNum, value); }
            }
        }
    }

    /// <summary>Step state of the last complete record.</summary>
    public sealed class TProtoRunInfo : GeneratedMessage<TProtoRunInfo, TProtoRunInfo.Builder>
    {
        private uint _stepSwitchNum;
        private ulong _allRunTime;
        private uint _realTime;
        private uint _cycleNo;
        private uint _runStepCnt;
        private readonly PopsicleList<uint> _stepNo = new PopsicleList<uint>();
        private TStepType _stepType;
        private ulong _stepRunTime;

        public uint StepSwitchNum => _stepSwitchNum;

        /// <summary>Time of the whole test, in ms.</summary>
        public ulong AllRunTime => _allRunTime;

        /// <summary>Time of the record, in seconds since 1970.</summary>
        public uint RealTime => _realTime;

        public uint CycleNo => _cycleNo;

        public uint RunStepCnt => _runStepCnt;

        public TStepType StepType => _stepType;

        /// <summary>Time in the step, in ms.</summary>
        public ulong StepRunTime => _stepRunTime;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _stepSwitchNum);
            w.UInt64(2, ref _allRunTime);
            w.UInt32(3, ref _realTime);
            w.UInt32(4, ref _cycleNo);
            w.UInt32(5, ref _runStepCnt);
            w.UInt32(6, _stepNo);
            w.Enum(7, ref _stepType);
            w.UInt64(8, ref _stepRunTime);
        }

        public sealed class Builder : GeneratedBuilder<TProtoRunInfo, Builder>
        {
            public uint StepSwitchNum
            {
                get { return Peek().StepSwitchNum; }
                set { Set(1, ref Edit()._stepSwitchNum, value); }
            }

            /// <summary>Time of the whole test, in ms.</summary>
            public ulong AllRunTime
            {
                get { return Peek().AllRunTime; }
                set { Set(2, ref Edit()._allRunTime, value); }
            }

            /// <summary>Time of the record, in seconds since 1970.</summary>
            public uint RealTime
            {
                get { return Peek().RealTime; }
                set { Set(3, ref Edit()._realTime, value); }
            }

            public uint CycleNo
            {
                get { return Peek().CycleNo; }
                set { Set(4, ref Edit()._cycleNo, value); }
            }

            public uint RunStepCnt
            {
                get { return Peek().RunStepCnt; }
                set { Set(5, ref Edit()._runStepCnt, value); }
            }

            /// <summary>Step number, then the sub-step numbers.</summary>
            public IList<uint> StepNoList => Edit()._stepNo;

            public TStepType StepType
            {
                get { return Peek().StepType; }
                set { Set(7, ref Edit()._stepType, value); }
            }

            /// <summary>Time in the step, in ms.</summary>
            public ulong StepRunTime
            {
                get { return Peek().StepRunTime; }
                set { Set(8, ref Edit()._stepRunTime, value); }
            }
        }
    }

    /// <summary>Progress of the test.</summary>
    public sealed class TProtoTestInfo : GeneratedMessage<TProtoTestInfo, TProtoTestInfo.Builder>
    {
        private uint _dataSerial;

        /// <summary>Largest record sequence number of the channel.</summary>
        public uint DataSerial => _dataSerial;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _dataSerial);
        }

        public sealed class Builder : GeneratedBuilder<TProtoTestInfo, Builder>
        {
            /// <summary>Largest record sequence number of the channel.</summary>
            public uint DataSerial
            {
                get { return Peek().DataSerial; }
                set { Set(1, ref Edit()._dataSerial, value); }
            }
        }
    }

    /// <summary>Protection log state.</summary>
    public sealed class TProtoLogData : GeneratedMessage<TProtoLogData, TProtoLogData.Builder>
    {
        private uint _logSerial;

        /// <summary>Sequence number of the last saved protection log.</summary>
        public uint LogSerial => _logSerial;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _logSerial);
        }

        public sealed class Builder : GeneratedBuilder<TProtoLogData, Builder>
        {
            /// <summary>Sequence number of the last saved protection log.</summary>
            public uint LogSerial
            {
                get { return Peek().LogSerial; }
                set { Set(1, ref Edit()._logSerial, value); }
            }
        }
    }

    /// <summary>Idle-data state.</summary>
    public sealed class TProtoFreeData : GeneratedMessage<TProtoFreeData, TProtoFreeData.Builder>
    {
        private uint _dataSerial;

        /// <summary>Sequence number of the idle-data area.</summary>
        public uint DataSerial => _dataSerial;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _dataSerial);
        }

        public sealed class Builder : GeneratedBuilder<TProtoFreeData, Builder>
        {
            /// <summary>Sequence number of the idle-data area.</summary>
            public uint DataSerial
            {
                get { return Peek().DataSerial; }
                set { Set(1, ref Edit()._dataSerial, value); }
            }
        }
    }

    /// <summary>
    /// The last complete record of a channel, from which a history continue goes on.
    /// </summary>
    public sealed class TProtoOneDf : GeneratedMessage<TProtoOneDf, TProtoOneDf.Builder>
    {
        private TProtoMainData _mainData;
        private TProtoRunInfo _runInfo;
        private TProtoTestInfo _testInfo;
        private readonly PopsicleList<TProtoLogData> _logData = new PopsicleList<TProtoLogData>();
        private readonly PopsicleList<TProtoFreeData> _freeData = new PopsicleList<TProtoFreeData>();

        /// <summary>Main data; absent without a record.</summary>
        public TProtoMainData MainData => _mainData ?? TProtoMainData.DefaultInstance;

        /// <summary>Step state.</summary>
        public TProtoRunInfo RunInfo => _runInfo ?? TProtoRunInfo.DefaultInstance;

        /// <summary>Progress of the test.</summary>
        public TProtoTestInfo TestInfo => _testInfo ?? TProtoTestInfo.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _mainData);
            w.Message(2, ref _runInfo);
            w.Message(3, ref _testInfo);
            w.Message(4, _logData);
            w.Message(5, _freeData);
        }

        public sealed class Builder : GeneratedBuilder<TProtoOneDf, Builder>
        {
            /// <summary>Main data; absent without a record.</summary>
            public TProtoMainData MainData
            {
                get { return Peek().MainData; }
                set { Set(1, ref Edit()._mainData, value); }
            }

            /// <summary>Step state.</summary>
            public TProtoRunInfo RunInfo
            {
                get { return Peek().RunInfo; }
                set { Set(2, ref Edit()._runInfo, value); }
            }

            /// <summary>Progress of the test.</summary>
            public TProtoTestInfo TestInfo
            {
                get { return Peek().TestInfo; }
                set { Set(3, ref Edit()._testInfo, value); }
            }

            /// <summary>Protection log state (test recovery only).</summary>
            public IList<TProtoLogData> LogDataList => Edit()._logData;

            /// <summary>Idle-data state (test recovery only).</summary>
            public IList<TProtoFreeData> FreeDataList => Edit()._freeData;
        }
    }

    /// <summary>Reply RESP_TF_CTNUE (history continue).</summary>
    public sealed class TRespESFileInfo
        : GeneratedMessage<TRespESFileInfo, TRespESFileInfo.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespESFileInfo, Builder>
        {
        }
    }
}
