/*
 * Defines the channel-control messages. The stop, resume, jump and clear requests each carry a
 * repeated list of channel numbers. The replies for those, and for step reset and move, carry no
 * fields. There is also a reply that acknowledges one block of a file upload, and a pushed
 * progress report for an XWJ update. Each list lives in a readonly PopsicleList field created with
 * the message, and the message exposes it as IList. Each Builder reaches that same list through
 * Edit(), so a request is filled by adding to the builder's list rather than by calling a setter.
 * Fields passes each list to the walker without ref, under its field number.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request STOP: stops the test on the channels.</summary>
    public sealed class TPacketStop
        : GeneratedMessage<TPacketStop, TPacketStop.Builder>, ProtoInterface
    {
        /// <summary>
        /// The field is readonly, so the list is never replaced. It is filled in place, and the
        /// walker receives the list object itself.
        /// </summary>
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketStop, Builder>
        {
            /// <summary>
            /// This property calls Edit() on every read, so adding to the list it returns changes
            /// the message under construction. For example, ChNoList.Add(1) followed by
            /// ChNoList.Add(2) asks to stop channels 1 and 2.
            /// </summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>
    /// Carries no fields, and its builder has nothing to set.
    /// </summary>
    public sealed class TRespStop : GeneratedMessage<TRespStop, TRespStop.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespStop, Builder>
        {
        }
    }

    /// <summary>Request CTNUE: resumes the test on the channels.</summary>
    public sealed class TPacketResume
        : GeneratedMessage<TPacketResume, TPacketResume.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketResume, Builder>
        {
            /// <summary>
            /// Works as in TPacketStop: adding to this list names the channels to resume.
            /// </summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>Reply RESP_CTNUE.</summary>
    public sealed class TRespResume
        : GeneratedMessage<TRespResume, TRespResume.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespResume, Builder>
        {
        }
    }

    /// <summary>Request JUMP: the channels jump to a step.</summary>
    public sealed class TPacketJump
        : GeneratedMessage<TPacketJump, TPacketJump.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        /// <summary>
        /// StepNoList is separate from ChNoList and is not paired with it by index. The one step
        /// target applies to every listed channel.
        /// </summary>
        private readonly PopsicleList<uint> _stepNo = new PopsicleList<uint>();

        public IList<uint> ChNoList => _chNo;

        /// <summary>Target step number, then its sub-step numbers.</summary>
        public IList<uint> StepNoList => _stepNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            // For example, StepNoList {5} asks for a jump to step 5, and {5, 2} asks for step 5
            // and then its sub-step 2. The step comes first in the list.
            w.UInt32(2, _stepNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketJump, Builder>
        {
            public IList<uint> ChNoList => Edit()._chNo;

            /// <summary>Target step number, then its sub-step numbers.</summary>
            public IList<uint> StepNoList => Edit()._stepNo;
        }
    }

    public sealed class TRespJump : GeneratedMessage<TRespJump, TRespJump.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespJump, Builder>
        {
        }
    }

    /// <summary>Request CLEAR: clears the step flags of the channels.</summary>
    public sealed class TPacketClear
        : GeneratedMessage<TPacketClear, TPacketClear.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketClear, Builder>
        {
            /// <summary>
            /// Works as in TPacketStop: the channels added here have their step flags cleared.
            /// </summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>
    /// Carries no fields.
    /// </summary>
    public sealed class TRespClear
        : GeneratedMessage<TRespClear, TRespClear.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespClear, Builder>
        {
        }
    }

    /// <summary>
    /// Carries no fields, and its builder has nothing to set.
    /// </summary>
    public sealed class TRespStepReset
        : GeneratedMessage<TRespStepReset, TRespStepReset.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespStepReset, Builder>
        {
        }
    }

    /// <summary>
    /// Carries no fields, and its builder has nothing to set.
    /// </summary>
    public sealed class TRespMove : GeneratedMessage<TRespMove, TRespMove.Builder>, ProtoInterface
    {
        public sealed class Builder : GeneratedBuilder<TRespMove, Builder>
        {
        }
    }

    /// <summary>Reply RESP_PUT_FILE: one block of a file was taken.</summary>
    public sealed class TRespPutFile
        : GeneratedMessage<TRespPutFile, TRespPutFile.Builder>, ProtoInterface
    {
        private uint _fileType;
        private uint _blockCount;
        /// <summary>
        /// Blocks count from 1. For example, with BlockCount 3 the replies carry BlockIndex 1, 2
        /// and 3, and the reply with 3 marks the last block taken.
        /// </summary>
        private uint _blockIndex;

        /// <summary>Kind of file; 4 is the adapter configuration.</summary>
        public uint FileType => _fileType;

        /// <summary>Number of blocks of the file.</summary>
        public uint BlockCount => _blockCount;

        /// <summary>Block taken, from 1; equal to BlockCount for the last.</summary>
        public uint BlockIndex => _blockIndex;

        /// <summary>
        /// The numbers 1 to 3 here must match the ones the Builder's setters pass to Set.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fileType);
            w.UInt32(2, ref _blockCount);
            w.UInt32(3, ref _blockIndex);
        }

        public sealed class Builder : GeneratedBuilder<TRespPutFile, Builder>
        {
            public Builder SetFileType(uint value)
            {
                return Set(1, ref Edit()._fileType, value);
            }

            public Builder SetBlockCount(uint value)
            {
                return Set(2, ref Edit()._blockCount, value);
            }

            public Builder SetBlockIndex(uint value)
            {
                return Set(3, ref Edit()._blockIndex, value);
            }
        }
    }

    /// <summary>
    /// Push Common.BTS.Cmd.CmdMaster.CMD_UPDATE_XWJ_PROGRESS: progress of an XWJ firmware update.
    /// </summary>
    public sealed class TPacketXwjUpdateState
        : GeneratedMessage<TPacketXwjUpdateState, TPacketXwjUpdateState.Builder>, ProtoInterface
    {
        private uint _xwjCount;
        private uint _currXwjIndex;
        /// <summary>
        /// The percentage is for the current XWJ only, not for the whole update. With XwjCount 4, a
        /// ProcessPercent of 100 means that one XWJ is done, not all four.
        /// </summary>
        private uint _processPercent;

        /// <summary>Number of XWJs to update.</summary>
        public uint XwjCount => _xwjCount;

        /// <summary>XWJ being updated.</summary>
        public uint CurrXwjIndex => _currXwjIndex;

        /// <summary>Progress of that XWJ, in percent.</summary>
        public uint ProcessPercent => _processPercent;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _xwjCount);
            w.UInt32(2, ref _currXwjIndex);
            w.UInt32(3, ref _processPercent);
        }

        /// <summary>
        /// Unlike most builders in this file, this one can set all three fields.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<TPacketXwjUpdateState, Builder>
        {
            public Builder SetXwjCount(uint value)
            {
                return Set(1, ref Edit()._xwjCount, value);
            }

            public Builder SetCurrXwjIndex(uint value)
            {
                return Set(2, ref Edit()._currXwjIndex, value);
            }

            public Builder SetProcessPercent(uint value)
            {
                return Set(3, ref Edit()._processPercent, value);
            }
        }
    }
}
