/*
 * Holds one BTS82 real-time record as a message with read-only properties over private fields,
 * plus a nested Builder that can write nine of those fields. Fields hands every field, by
 * reference and under its number from 1 to 25, to a FieldWalker. The Builder's setters reach the
 * same private fields through Edit() and pass the same numbers to Set. Any field renumbered in
 * Fields must be renumbered in its setter too, so that both name the same field.
 */
using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// One real-time row of a BTS82 channel or aux channel, in <see
    /// cref="ProtocSendRTData82Resp"/>.
    /// </summary>
    public sealed class RTData82 : GeneratedMessage<RTData82, RTData82.Builder>
    {
        private uint _auxChlID;
        private uint _chlID;
        private uint _dataFlag;
        private uint _cycle;
        private uint _stepID;
        private uint _stepType;
        private uint _workType;
        private double _testTime;
        private float _volt;
        private float _curr;
        private uint _ir;
        private int _temp;
        private float _cCap;
        private float _dcCap;
        /// <summary>
        /// The two energies are whole numbers (ulong) in this row type, while RTData83 carries them
        /// as double, so code that reads both kinds of row has to convert one of them.
        /// </summary>
        private ulong _cEng;
        private ulong _dcEng;
        /// <summary>
        /// The current range is an integer here but a float in RTData83.
        /// </summary>
        private uint _curStepRange;
        private uint _prtCode;
        private double _totalTime;
        private uint _seqID;
        private uint _dfSeqIDCurr;
        private uint _testID;
        private uint _reserveStopStep;
        private uint _reserveStopCycle;
        private uint _reserveStopType;

        /// <summary>Aux channel ID; 0 for a main-channel row.</summary>
        public uint AuxChlID => _auxChlID;

        public uint ChlID => _chlID;

        /// <summary>Kind of aux row (DATAFLAG).</summary>
        public uint DataFlag => _dataFlag;

        public uint Cycle => _cycle;

        /// <summary>Step number (8 bits).</summary>
        public uint StepID => _stepID;

        /// <summary>Step type (StepType.type).</summary>
        public uint StepType => _stepType;

        public uint WorkType => _workType;

        /// <summary>Time in the step.</summary>
        public double TestTime => _testTime;

        public float Volt => _volt;

        public float Curr => _curr;

        /// <summary>Internal resistance.</summary>
        public uint IR => _ir;

        public int Temp => _temp;

        public float CCap => _cCap;

        public float DCCap => _dcCap;

        /// <summary>Charge energy, in the device's integer units.</summary>
        public ulong CEng => _cEng;

        /// <summary>Discharge energy, in the device's integer units.</summary>
        public ulong DCEng => _dcEng;

        public uint CurStepRange => _curStepRange;

        public uint PrtCode => _prtCode;

        /// <summary>Time since the test started.</summary>
        public double TotalTime => _totalTime;

        /// <summary>Sequence number of the record.</summary>
        public uint SeqID => _seqID;

        /// <summary>Sequence number of the data file's current record.</summary>
        public uint DfSeqIDCurr => _dfSeqIDCurr;

        public uint TestID => _testID;

        /// <summary>Step of the reserved pause.</summary>
        public uint ReserveStopStep => _reserveStopStep;

        /// <summary>Cycle of the reserved pause.</summary>
        public uint ReserveStopCycle => _reserveStopCycle;

        /// <summary>Kind of reserved pause; 255 means none.</summary>
        public uint ReserveStopType => _reserveStopType;

        /// <summary>
        /// Each walker call passes its field by ref, so the call kind (UInt32, Int32, Float,
        /// Double, UInt64) must match the field's declared type exactly, or the code does not
        /// compile. For example, _temp is the only int and so uses Int32, and _cEng is a ulong and
        /// so uses UInt64.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _auxChlID);
            w.UInt32(2, ref _chlID);
            w.UInt32(3, ref _dataFlag);
            w.UInt32(4, ref _cycle);
            w.UInt32(5, ref _stepID);
            w.UInt32(6, ref _stepType);
            w.UInt32(7, ref _workType);
            w.Double(8, ref _testTime);
            w.Float(9, ref _volt);
            w.Float(10, ref _curr);
            w.UInt32(11, ref _ir);
            // Temp is the only signed integer in the row, so it is the one field here that can
            // hold a value below zero.
            w.Int32(12, ref _temp);
            w.Float(13, ref _cCap);
            w.Float(14, ref _dcCap);
            w.UInt64(15, ref _cEng);
            w.UInt64(16, ref _dcEng);
            w.UInt32(17, ref _curStepRange);
            w.UInt32(18, ref _prtCode);
            w.Double(19, ref _totalTime);
            w.UInt32(20, ref _seqID);
            w.UInt32(21, ref _dfSeqIDCurr);
            w.UInt32(22, ref _testID);
            w.UInt32(23, ref _reserveStopStep);
            w.UInt32(24, ref _reserveStopCycle);
            w.UInt32(25, ref _reserveStopType);
        }

        /// <summary>
        /// Has setters for only nine of the 25 fields: channel IDs, step, work type, both times,
        /// voltage, temperature and reserved-pause type. The other fields get values only through
        /// the walker in Fields. Each setter writes through Edit() and returns the Builder that Set
        /// gives back, so calls chain, as in b.SetChlID(3).SetStepID(2).
        /// </summary>
        public sealed class Builder : GeneratedBuilder<RTData82, Builder>
        {
            public Builder SetAuxChlID(uint value)
            {
                return Set(1, ref Edit()._auxChlID, value);
            }

            public Builder SetChlID(uint value)
            {
                return Set(2, ref Edit()._chlID, value);
            }

            public Builder SetStepID(uint value)
            {
                return Set(5, ref Edit()._stepID, value);
            }

            public Builder SetWorkType(uint value)
            {
                return Set(7, ref Edit()._workType, value);
            }

            /// <summary>
            /// This sets field 8, the time within the step. SetTotalTime sets field 19, the time
            /// since the test started, and the two are easy to swap.
            /// </summary>
            public Builder SetTestTime(double value)
            {
                return Set(8, ref Edit()._testTime, value);
            }

            public Builder SetVolt(float value)
            {
                return Set(9, ref Edit()._volt, value);
            }

            public Builder SetTemp(int value)
            {
                return Set(12, ref Edit()._temp, value);
            }

            public Builder SetTotalTime(double value)
            {
                return Set(19, ref Edit()._totalTime, value);
            }

            /// <summary>
            /// Pass 255 here to mark that no reserved pause is set. Any other value is read as a
            /// pause kind.
            /// </summary>
            public Builder SetReserveStopType(uint value)
            {
                return Set(25, ref Edit()._reserveStopType, value);
            }
        }
    }
}
