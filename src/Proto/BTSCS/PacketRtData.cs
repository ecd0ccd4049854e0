using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// The fields every real-time row carries. AuxChlID 0 marks a main channel's row, any other
    /// value a row of that aux channel of ChlID.
    /// </summary>
    public abstract class RtDataRow
    {
        private byte _auxChlID;
        private byte _chlID;
        private byte _dataFlag;
        private uint _cycle;
        private ushort _stepID;
        private byte _stepType;
        private byte _workType;
        private double _testTime;
        private float _volt;
        private float _curr;
        private ushort _ir;
        private short _temp;
        private float _currStepRange;
        private uint _prtCode;

        /// <summary>Aux channel ID; 0 for the main channel.</summary>
        public byte AuxChlID { get { return _auxChlID; } set { _auxChlID = value; } }
        public byte ChlID { get { return _chlID; } set { _chlID = value; } }
        /// <summary>Kind of aux reading.</summary>
        public byte DataFlag { get { return _dataFlag; } set { _dataFlag = value; } }
        public uint Cycle { get { return _cycle; } set { _cycle = value; } }
        public ushort StepID { get { return _stepID; } set { _stepID = value; } }
        /// <summary>A StepType.type value.</summary>
        public byte StepType { get { return _stepType; } set { _stepType = value; } }
        /// <summary>Work state of the channel.</summary>
        public byte WorkType { get { return _workType; } set { _workType = value; } }
        /// <summary>Time in the step, seconds.</summary>
        public double TestTime { get { return _testTime; } set { _testTime = value; } }
        public float Volt { get { return _volt; } set { _volt = value; } }
        public float Curr { get { return _curr; } set { _curr = value; } }
        /// <summary>Internal resistance.</summary>
        public ushort IR { get { return _ir; } set { _ir = value; } }
        public short Temp { get { return _temp; } set { _temp = value; } }
        public float CurrStepRange { get { return _currStepRange; } set { _currStepRange = value; } }
        /// <summary>Protection code; 0 = none.</summary>
        public uint PrtCode { get { return _prtCode; } set { _prtCode = value; } }

        public virtual void Fields(PacketIO io)
        {
            io.U8(ref _auxChlID);
            io.U8(ref _chlID);
            io.U8(ref _dataFlag);
            io.U32(ref _cycle);
            io.U16(ref _stepID);
            io.U8(ref _stepType);
            io.U8(ref _workType);
            io.F64(ref _testTime);
            io.F32(ref _volt);
            io.F32(ref _curr);
            io.U16(ref _ir);
            io.I16(ref _temp);
            io.F32(ref _currStepRange);
            io.U32(ref _prtCode);
        }
    }

    /// <summary>
    /// Base of the real-time pushes: one unit's rows, for the selected devices.
    /// </summary>
    public abstract class PacketRtData<T> : Packet where T : RtDataRow, new()
    {
        private List<T> _listRtData = new List<T>();

        protected PacketRtData(ushort code)
            : base(code)
        {
        }

        public List<T> ListRtData { get { return _listRtData; } set { _listRtData = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listRtData, () => new T(), (w, r) => r.Fields(w));
        }
    }

    /// <summary>
    /// Push 32878: real-time rows of the 70 series, one capacity.
    /// </summary>
    public class PacketRtData70 : PacketRtData<PacketRtData70.RtData>
    {
        public PacketRtData70()
            : this(32878)
        {
        }

        protected PacketRtData70(ushort code)
            : base(code)
        {
        }

        /// <summary>
        /// A row with one capacity for charge and discharge.
        /// </summary>
        public class RtData : RtDataRow
        {
            private float _cap;

            public float Cap { get { return _cap; } set { _cap = value; } }

            public override void Fields(PacketIO io)
            {
                base.Fields(io);
                io.F32(ref _cap);
            }
        }
    }

    /// <summary>
    /// Push 32929: the 70 rows of the extended devices.
    /// </summary>
    public class PacketRtData70Ex : PacketRtData70
    {
        public PacketRtData70Ex()
            : base(32929)
        {
        }
    }

    /// <summary>
    /// Push 32899: real-time rows of the 76 series, charge and discharge apart.
    /// </summary>
    public class PacketRtData76 : PacketRtData<PacketRtData76.RtData>
    {
        public PacketRtData76()
            : this(32899)
        {
        }

        protected PacketRtData76(ushort code)
            : base(code)
        {
        }

        /// <summary>
        /// A row with charge and discharge capacity and energy.
        /// </summary>
        public class RtData : RtDataRow
        {
            private float _cCap;
            private float _dCap;
            private float _cEng;
            private float _dEng;

            public float CCap { get { return _cCap; } set { _cCap = value; } }
            public float DCap { get { return _dCap; } set { _dCap = value; } }
            public float CEng { get { return _cEng; } set { _cEng = value; } }
            public float DEng { get { return _dEng; } set { _dEng = value; } }

            public override void Fields(PacketIO io)
            {
                base.Fields(io);
                io.F32(ref _cCap);
                io.F32(ref _dCap);
                io.F32(ref _cEng);
                io.F32(ref _dEng);
            }
        }
    }

    /// <summary>
    /// Push 32930: the 76 rows of the extended devices.
    /// </summary>
    public class PacketRtData76Ex : PacketRtData76
    {
        public PacketRtData76Ex()
            : base(32930)
        {
        }
    }

    /// <summary>
    /// Push 32933: real-time rows of the 79 series, with the test ID, total time and record
    /// number.
    /// </summary>
    public class PacketRtData79 : PacketRtData<PacketRtData79.RtData>
    {
        public PacketRtData79()
            : base(32933)
        {
        }

        /// <summary>
        /// A row with integral energies and the test's counters.
        /// </summary>
        public class RtData : RtDataRow
        {
            private float _cCap;
            private float _dCap;
            private ulong _cEng;
            private ulong _dEng;
            private uint _testID;
            private double _totalTime;
            private uint _seqID;

            public float CCap { get { return _cCap; } set { _cCap = value; } }
            public float DCap { get { return _dCap; } set { _dCap = value; } }
            /// <summary>Charge energy, the unit's integer value.</summary>
            public ulong CEng { get { return _cEng; } set { _cEng = value; } }
            /// <summary>Discharge energy, the unit's integer value.</summary>
            public ulong DEng { get { return _dEng; } set { _dEng = value; } }
            public uint TestID { get { return _testID; } set { _testID = value; } }
            /// <summary>Time since the test started, seconds.</summary>
            public double TotalTime { get { return _totalTime; } set { _totalTime = value; } }
            /// <summary>Record number.</summary>
            public uint SeqID { get { return _seqID; } set { _seqID = value; } }

            public override void Fields(PacketIO io)
            {
                base.Fields(io);
                io.F32(ref _cCap);
                io.F32(ref _dCap);
                io.U64(ref _cEng);
                io.U64(ref _dEng);
                io.U32(ref _testID);
                io.F64(ref _totalTime);
                io.U32(ref _seqID);
            }
        }
    }

    /// <summary>
    /// Push 32958: real-time rows of the 80 series: the 79 row plus the record number of the
    /// data file.
    /// </summary>
    public class PacketRtData80 : PacketRtData<PacketRtData80.RtData>
    {
        public PacketRtData80()
            : base(32958)
        {
        }

        /// <summary>
        /// A 79 row plus the data file's current record number.
        /// </summary>
        public class RtData : PacketRtData79.RtData
        {
            private uint _dfCurrSeqID;

            /// <summary>Current record number of the data file.</summary>
            public uint DfCurrSeqID { get { return _dfCurrSeqID; } set { _dfCurrSeqID = value; } }

            public override void Fields(PacketIO io)
            {
                base.Fields(io);
                io.U32(ref _dfCurrSeqID);
            }
        }
    }
}
