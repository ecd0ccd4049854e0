using System;
using System.Collections.Generic;
using NetworkBase;

namespace Common.Ndc
{
    /// <summary>
    /// The last data record of a test's data file, from which a test continues. Its values are
    /// kept in the base units (V, A, Ah, Wh) and given in the unit asked for.
    /// </summary>
    public class NdcFile
    {
        private double _volt;
        private double _curr;
        private double _cCap;
        private double _dCap;
        private double _cEng;
        private double _dEng;
        private double _totalCap;
        private double _totalEng;
        private uint _stepChgCount;
        private ulong _totalTime;
        private long _aTime;
        private uint _cycleID;
        private uint _stepIndex;
        private List<uint> _listSubStepID = new List<uint>();
        private byte _stepType;
        private ulong _testTime;
        private uint _seqID;

        /// <summary>
        /// Reads one record: a ushort length of the record, then the voltage, current and the six
        /// capacity and energy totals as doubles in base units, the step change count (uint), the
        /// total time (ulong, ms), the record time (long, DateTime ticks), the cycle and step
        /// counts (uint), the sub-step IDs (ushort count, uints), the step type (byte), the step
        /// time (ulong, ms) and the sequence ID (uint).
        /// </summary>
        public NdcFile(byte[] record)
        {
            EncodedBlock.Read(record, 0, Fields);
        }

        private void Fields(PacketIO io)
        {
            io.F64(ref _volt);
            io.F64(ref _curr);
            io.F64(ref _cCap);
            io.F64(ref _dCap);
            io.F64(ref _cEng);
            io.F64(ref _dEng);
            io.F64(ref _totalCap);
            io.F64(ref _totalEng);
            io.U32(ref _stepChgCount);
            io.U64(ref _totalTime);
            io.I64(ref _aTime);
            io.U32(ref _cycleID);
            io.U32(ref _stepIndex);
            ushort subStepCount = (ushort)_listSubStepID.Count;
            io.U16(ref subStepCount);
            for (int i = 0; i < subStepCount; i++)
            {
                uint id = io.IsReading ? 0 : _listSubStepID[i];
                io.U32(ref id);
                if (io.IsReading)
                {
                    _listSubStepID.Add(id);
                }
            }
            io.U8(ref _stepType);
            io.U64(ref _testTime);
            io.U32(ref _seqID);
        }

        public double Volt(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_volt, unit);
        }

        public double Curr(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_curr, unit);
        }

        public double CCap(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_cCap, unit);
        }

        public double DCap(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_dCap, unit);
        }

        public double CEng(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_cEng, unit);
        }

        public double DEng(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_dEng, unit);
        }

        public double TotalCap(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_totalCap, unit);
        }

        public double TotalEng(Unit.UnitIndex unit)
        {
            return SystemUnit.ToDisplayValue(_totalEng, unit);
        }

        /// <summary>
        /// How often the step state changed.
        /// </summary>
        public uint StepChgCount()
        {
            return _stepChgCount;
        }

        /// <summary>
        /// Test time in ms.
        /// </summary>
        public ulong TotalTime()
        {
            return _totalTime;
        }

        public DateTime ATime()
        {
            return new DateTime(_aTime);
        }

        public uint CycleID()
        {
            return _cycleID;
        }

        /// <summary>
        /// How many steps had run.
        /// </summary>
        public uint StepIndex()
        {
            return _stepIndex;
        }

        public int SubStepCount()
        {
            return _listSubStepID.Count;
        }

        public uint SubStepID(int index)
        {
            return _listSubStepID[index];
        }

        public StepType.type StepType()
        {
            return (StepType.type)_stepType;
        }

        /// <summary>
        /// Time in the step in ms.
        /// </summary>
        public ulong TestTime()
        {
            return _testTime;
        }

        /// <summary>
        /// The record's sequence ID, or with next the one the continued test writes next.
        /// </summary>
        public uint SeqID(bool next)
        {
            return next ? _seqID + 1 : _seqID;
        }
    }
}
