/*
 * Defines the reserved-pause messages. RESERVE_PAUSE sets or cancels a pause for a list of
 * channels at a given step and cycle, optionally with a time-out or at a preset time, and its
 * reply returns only the operation. GET_RESERVE_PAUSE asks for one channel, and TRespReserveGet
 * carries that channel's pause. TRespReserveGet keeps numbers 2 to 5 and their types from
 * TPacketReserveSet, but field 1 holds a single channel instead of a list. These messages have no
 * Has properties, so an unsent scalar reads the same as a 0.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Where a reserved pause happens.</summary>
    public sealed class TProtoStepReserve
        : GeneratedMessage<TProtoStepReserve, TProtoStepReserve.Builder>
    {
        /// <summary>
        /// Both numbers are plain uint32 fields 1 and 2, so an unsent step or cycle reads as 0.
        /// </summary>
        private uint _stepNo;
        private uint _cycleNo;

        public uint StepNo => _stepNo;

        public uint CycleNo => _cycleNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _stepNo);
            w.UInt32(2, ref _cycleNo);
        }

        public sealed class Builder : GeneratedBuilder<TProtoStepReserve, Builder>
        {
            public uint StepNo
            {
                get { return Peek().StepNo; }
                set { Set(1, ref Edit()._stepNo, value); }
            }

            public uint CycleNo
            {
                get { return Peek().CycleNo; }
                set { Set(2, ref Edit()._cycleNo, value); }
            }
        }
    }

    /// <summary>Request RESERVE_PAUSE: sets or cancels a reserved pause.</summary>
    public sealed class TPacketReserveSet
        : GeneratedMessage<TPacketReserveSet, TPacketReserveSet.Builder>, ProtoInterface
    {
        /// <summary>
        /// Repeated field 1 lets one request cover several channels. The list is readonly and never
        /// null, and an empty list names no channel.
        /// </summary>
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        /// <summary>
        /// Null until set. The StepReserve getter returns TProtoStepReserve.DefaultInstance
        /// instead.
        /// </summary>
        private TProtoStepReserve _stepReserve;
        /// <summary>
        /// "Absent" shows up as 0: the field starts at 0 and changes only when the walker or the
        /// setter writes it.
        /// </summary>
        private uint _timeOut;
        private uint _isPresetTimeReserve;
        private uint _operation;

        public IList<uint> ChNoList => _chNo;

        /// <summary>Step and cycle of the pause.</summary>
        public TProtoStepReserve StepReserve => _stepReserve ?? TProtoStepReserve.DefaultInstance;

        /// <summary>Time-out; absent if none.</summary>
        public uint TimeOut => _timeOut;

        /// <summary>1 if the pause comes at the preset time.</summary>
        public uint IsPresetTimeReserve => _isPresetTimeReserve;

        /// <summary>1 sets, 2 cancels.</summary>
        public uint Operation => _operation;

        /// <summary>
        /// Field 1 is the repeated channel list, passed without ref because the list object itself
        /// is filled. Field 2 is the nested step and cycle, and fields 3 to 5 are uint32 scalars
        /// passed by ref.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.Message(2, ref _stepReserve);
            w.UInt32(3, ref _timeOut);
            w.UInt32(4, ref _isPresetTimeReserve);
            w.UInt32(5, ref _operation);
        }

        /// <summary>
        /// Channels are added to the list returned through Edit(), in place, and not through Set.
        /// The other properties use Set with numbers 2 to 5.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TPacketReserveSet, Builder>
        {
            public IList<uint> ChNoList => Edit()._chNo;

            /// <summary>Step and cycle of the pause.</summary>
            public TProtoStepReserve StepReserve
            {
                get { return Peek().StepReserve; }
                set { Set(2, ref Edit()._stepReserve, value); }
            }

            /// <summary>Time-out; absent if none.</summary>
            public uint TimeOut
            {
                get { return Peek().TimeOut; }
                set { Set(3, ref Edit()._timeOut, value); }
            }

            /// <summary>1 if the pause comes at the preset time.</summary>
            public uint IsPresetTimeReserve
            {
                get { return Peek().IsPresetTimeReserve; }
                set { Set(4, ref Edit()._isPresetTimeReserve, value); }
            }

            /// <summary>1 sets, 2 cancels.</summary>
            public uint Operation
            {
                get { return Peek().Operation; }
                set { Set(5, ref Edit()._operation, value); }
            }
        }
    }

    /// <summary>Reply RESP_RESERVE_PAUSE.</summary>
    public sealed class TRespReserveSet
        : GeneratedMessage<TRespReserveSet, TRespReserveSet.Builder>, ProtoInterface
    {
        private uint _operation;

        public uint Operation => _operation;

        protected override void Fields(FieldWalker w)
        {
            // The reply's only field is number 1. Per the summaries, it carries 1 for set or 2 for
            // cancelled.
            w.UInt32(1, ref _operation);
        }

        public sealed class Builder : GeneratedBuilder<TRespReserveSet, Builder>
        {
            public Builder SetOperation(uint value)
            {
                return Set(1, ref Edit()._operation, value);
            }
        }
    }

    /// <summary>Request GET_RESERVE_PAUSE: the reserved pause of one channel.</summary>
    public sealed class TPacketReserveGet
        : GeneratedMessage<TPacketReserveGet, TPacketReserveGet.Builder>, ProtoInterface
    {
        /// <summary>
        /// A single channel number, where TPacketReserveSet takes a list.
        /// </summary>
        private uint _chNo;

        public uint ChNo => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketReserveGet, Builder>
        {
            public uint ChNo
            {
                get { return Peek().ChNo; }
                set { Set(1, ref Edit()._chNo, value); }
            }
        }
    }

    /// <summary>
    /// Reply RESP_GET_RESERVE_PAUSE: the channel's reserved pause, in the form TPacketReserveSet
    /// sets it. It is handed to the caller as it is.
    /// </summary>
    public sealed class TRespReserveGet
        : GeneratedMessage<TRespReserveGet, TRespReserveGet.Builder>, ProtoInterface
    {
        /// <summary>
        /// Field 1 holds the one channel asked for. Fields 2 to 5 follow below under
        /// TPacketReserveSet's numbers.
        /// </summary>
        private uint _chNo;
        private TProtoStepReserve _stepReserve;
        private uint _timeOut;
        private uint _isPresetTimeReserve;
        private uint _operation;

        public uint ChNo => _chNo;

        /// <summary>Step and cycle of the pause.</summary>
        public TProtoStepReserve StepReserve => _stepReserve ?? TProtoStepReserve.DefaultInstance;

        /// <summary>Time-out; absent if none.</summary>
        public uint TimeOut => _timeOut;

        /// <summary>1 if the pause comes at the preset time.</summary>
        public uint IsPresetTimeReserve => _isPresetTimeReserve;

        /// <summary>Last operation: 1 set, 2 cancelled.</summary>
        public uint Operation => _operation;

        /// <summary>
        /// Apart from field 1, the numbers and wire types match TPacketReserveSet.Fields, so both
        /// messages encode the pause in the same form.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _chNo);
            w.Message(2, ref _stepReserve);
            w.UInt32(3, ref _timeOut);
            w.UInt32(4, ref _isPresetTimeReserve);
            w.UInt32(5, ref _operation);
        }

        /// <summary>
        /// Each setter returns the builder, so all five fields can be set in one chained
        /// expression.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TRespReserveGet, Builder>
        {
            public Builder SetChNo(uint value)
            {
                return Set(1, ref Edit()._chNo, value);
            }

            public Builder SetStepReserve(TProtoStepReserve value)
            {
                return Set(2, ref Edit()._stepReserve, value);
            }

            public Builder SetTimeOut(uint value)
            {
                return Set(3, ref Edit()._timeOut, value);
            }

            public Builder SetIsPresetTimeReserve(uint value)
            {
                return Set(4, ref Edit()._isPresetTimeReserve, value);
            }

            public Builder SetOperation(uint value)
            {
                return Set(5, ref Edit()._operation, value);
            }
        }
    }
}
