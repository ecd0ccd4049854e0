using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSPLUS
{
    /// <summary>Request STOP: stops the test on the channels.</summary>
    public sealed class TPacketStop
        : GeneratedMessage<TPacketStop, TPacketStop.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        /// <summary>Builds a <see cref="TPacketStop"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketStop, Builder>
        {
            /// <summary>Channel IDs.</summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>Reply RESP_STOP.</summary>
    public sealed class TRespStop : GeneratedMessage<TRespStop, TRespStop.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespStop"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespStop, Builder>
        {
        }
    }

    /// <summary>Request CTNUE: resumes the test on the channels.</summary>
    public sealed class TPacketResume
        : GeneratedMessage<TPacketResume, TPacketResume.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        /// <summary>Builds a <see cref="TPacketResume"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketResume, Builder>
        {
            /// <summary>Channel IDs.</summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>Reply RESP_CTNUE.</summary>
    public sealed class TRespResume
        : GeneratedMessage<TRespResume, TRespResume.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespResume"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespResume, Builder>
        {
        }
    }

    /// <summary>Request JUMP: the channels jump to a step.</summary>
    public sealed class TPacketJump
        : GeneratedMessage<TPacketJump, TPacketJump.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _stepNo = new PopsicleList<uint>();

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        /// <summary>Target step number, then its sub-step numbers.</summary>
        public IList<uint> StepNoList => _stepNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.UInt32(2, _stepNo);
        }

        /// <summary>Builds a <see cref="TPacketJump"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketJump, Builder>
        {
            /// <summary>Channel IDs.</summary>
            public IList<uint> ChNoList => Edit()._chNo;

            /// <summary>Target step number, then its sub-step numbers.</summary>
            public IList<uint> StepNoList => Edit()._stepNo;
        }
    }

    /// <summary>Reply RESP_JUMP.</summary>
    public sealed class TRespJump : GeneratedMessage<TRespJump, TRespJump.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespJump"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespJump, Builder>
        {
        }
    }

    /// <summary>Request CLEAR: clears the step flags of the channels.</summary>
    public sealed class TPacketClear
        : GeneratedMessage<TPacketClear, TPacketClear.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
        }

        /// <summary>Builds a <see cref="TPacketClear"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketClear, Builder>
        {
            /// <summary>Channel IDs.</summary>
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>Reply RESP_CLEAR.</summary>
    public sealed class TRespClear
        : GeneratedMessage<TRespClear, TRespClear.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespClear"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespClear, Builder>
        {
        }
    }

    /// <summary>Reply RESP_RESET_STEP.</summary>
    public sealed class TRespStepReset
        : GeneratedMessage<TRespStepReset, TRespStepReset.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespStepReset"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespStepReset, Builder>
        {
        }
    }

    /// <summary>Reply RESP_MOVE.</summary>
    public sealed class TRespMove : GeneratedMessage<TRespMove, TRespMove.Builder>, ProtoInterface
    {
        /// <summary>Builds a <see cref="TRespMove"/>.</summary>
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
        private uint _blockIndex;

        /// <summary>Kind of file; 4 is the adapter configuration.</summary>
        public uint FileType => _fileType;

        /// <summary>Number of blocks of the file.</summary>
        public uint BlockCount => _blockCount;

        /// <summary>Block taken, from 1; equal to BlockCount for the last.</summary>
        public uint BlockIndex => _blockIndex;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fileType);
            w.UInt32(2, ref _blockCount);
            w.UInt32(3, ref _blockIndex);
        }

        /// <summary>Builds a <see cref="TRespPutFile"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TRespPutFile, Builder>
        {
            /// <summary>Sets <see cref="TRespPutFile.FileType"/>.</summary>
            public Builder SetFileType(uint value)
            {
                return Set(1, ref Edit()._fileType, value);
            }

            /// <summary>Sets <see cref="TRespPutFile.BlockCount"/>.</summary>
            public Builder SetBlockCount(uint value)
            {
                return Set(2, ref Edit()._blockCount, value);
            }

            /// <summary>Sets <see cref="TRespPutFile.BlockIndex"/>.</summary>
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

        /// <summary>Builds a <see cref="TPacketXwjUpdateState"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketXwjUpdateState, Builder>
        {
            /// <summary>Sets <see cref="TPacketXwjUpdateState.XwjCount"/>.</summary>
            public Builder SetXwjCount(uint value)
            {
                return Set(1, ref Edit()._xwjCount, value);
            }

            /// <summary>Sets <see cref="TPacketXwjUpdateState.CurrXwjIndex"/>.</summary>
            public Builder SetCurrXwjIndex(uint value)
            {
                return Set(2, ref Edit()._currXwjIndex, value);
            }

            /// <summary>Sets <see cref="TPacketXwjUpdateState.ProcessPercent"/>.</summary>
            public Builder SetProcessPercent(uint value)
            {
                return Set(3, ref Edit()._processPercent, value);
            }
        }
    }
}
