/*
 * Defines the SET_PARALDB exchange, which sets or removes a parallel group of channels.
 * TParallelMap names the group's main channel and lists its member channels. TPacketParallel pairs
 * a group with an operation code, and TRespParallel returns the same two fields under the same
 * numbers. As in the other messages, Fields gives the walker each field's number, and the builders
 * write through Edit() with the same numbers.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>A parallel group: the main channel and its members.</summary>
    public sealed class TParallelMap : GeneratedMessage<TParallelMap, TParallelMap.Builder>
    {
        private uint _mainCh;
        /// <summary>
        /// The list is created once and is readonly, so the repeated field is never null. An empty
        /// list means the group has no member channels. The getter hands out this same list.
        /// </summary>
        private readonly PopsicleList<uint> _parallelCh = new PopsicleList<uint>();

        public uint MainCh => _mainCh;

        /// <summary>Member channel IDs.</summary>
        public IList<uint> ParallelChList => _parallelCh;

        public int ParallelChCount => _parallelCh.Count;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _mainCh);
            // The repeated field is passed without ref because the walker fills the existing list
            // object. Scalars such as MainCh are passed by ref so they can be assigned.
            w.UInt32(2, _parallelCh);
        }

        /// <summary>
        /// MainCh goes through Set with field 1. Members are added to ParallelChList, which returns
        /// the list of the message obtained from Edit(), so they are added to that list in place
        /// and not through Set.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TParallelMap, Builder>
        {
            public uint MainCh
            {
                get { return Peek().MainCh; }
                set { Set(1, ref Edit()._mainCh, value); }
            }

            /// <summary>Member channel IDs.</summary>
            public IList<uint> ParallelChList => Edit()._parallelCh;
        }
    }

    /// <summary>Request SET_PARALDB: sets or removes a parallel group.</summary>
    public sealed class TPacketParallel
        : GeneratedMessage<TPacketParallel, TPacketParallel.Builder>, ProtoInterface
    {
        /// <summary>
        /// Stays 0 until set. Zero is neither the set code (1) nor the remove code (2).
        /// </summary>
        private uint _operation;
        private TParallelMap _parallel;

        /// <summary>1 sets the group, 2 removes it.</summary>
        public uint Operation => _operation;

        /// <summary>The group.</summary>
        public TParallelMap Parallel => _parallel ?? TParallelMap.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _operation);
            w.Message(2, ref _parallel);
        }

        public sealed class Builder : GeneratedBuilder<TPacketParallel, Builder>
        {
            /// <summary>1 sets the group, 2 removes it.</summary>
            public uint Operation
            {
                get { return Peek().Operation; }
                set { Set(1, ref Edit()._operation, value); }
            }

            /// <summary>The group.</summary>
            public TParallelMap Parallel
            {
                get { return Peek().Parallel; }
                set { Set(2, ref Edit()._parallel, value); }
            }
        }
    }

    /// <summary>Reply RESP_SET_PARALDB: the request's operation and group.</summary>
    public sealed class TRespParallel
        : GeneratedMessage<TRespParallel, TRespParallel.Builder>, ProtoInterface
    {
        private uint _operation;
        private TParallelMap _parallel;

        /// <summary>1 set, 2 removed.</summary>
        public uint Operation => _operation;

        /// <summary>The group.</summary>
        public TParallelMap Parallel => _parallel ?? TParallelMap.DefaultInstance;

        /// <summary>
        /// Uses the same numbers and types as TPacketParallel's Fields: operation is 1 and group is
        /// 2.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _operation);
            w.Message(2, ref _parallel);
        }

        public sealed class Builder : GeneratedBuilder<TRespParallel, Builder>
        {
            /// <summary>
            /// Returns the builder so it can be chained with SetParallel.
            /// </summary>
            public Builder SetOperation(uint value)
            {
                return Set(1, ref Edit()._operation, value);
            }

            public Builder SetParallel(TParallelMap value)
            {
                return Set(2, ref Edit()._parallel, value);
            }
        }
    }
}
