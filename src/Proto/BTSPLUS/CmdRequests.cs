using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

// Plus requests that the queued commands send; each reply is named in its summary.
namespace BTSPLUS
{
    /// <summary>
    /// Plus request PUT_FILE: one block of a file (BlockIndex from 1 to BlockCount); answered by
    /// TRespPutFile.
    /// </summary>
    public sealed class TPacketPutFile : GeneratedMessage<TPacketPutFile, TPacketPutFile.Builder>, ProtoInterface
    {
        /// <summary>
        /// Kinds of file; the reply handler knows the adapter configuration as 4.
        /// </summary>
        public enum Kind : uint
        {
            Step = 1,
            Firmware = 2,
            EsFile = 3,
            AdapterConfig = 4,
            Dbc = 5,
        }

        private uint _fileType;
        private uint _blockIndex;
        private uint _blockCount;
        private ByteString _guid = ByteString.Empty;
        private ByteString _data = ByteString.Empty;
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private readonly PopsicleList<uint> _xwjNo = new PopsicleList<uint>();
        private uint _chlType;

        /// <summary>A <see cref="Kind"/>.</summary>
        public uint FileType => _fileType;

        /// <summary>Number of the block, from 1.</summary>
        public uint BlockIndex => _blockIndex;

        public uint BlockCount => _blockCount;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _fileType);
            w.UInt32(2, ref _blockIndex);
            w.UInt32(3, ref _blockCount);
            w.Bytes(4, ref _guid);
            w.Bytes(5, ref _data);
            w.UInt32(6, _chNo);
            w.UInt32(7, _xwjNo);
            w.UInt32(8, ref _chlType);
        }

        public sealed class Builder : GeneratedBuilder<TPacketPutFile, Builder>
        {
            public uint FileType { get { return Peek()._fileType; } set { Set(1, ref Edit()._fileType, value); } }
            public uint BlockIndex { get { return Peek()._blockIndex; } set { Set(2, ref Edit()._blockIndex, value); } }
            public uint BlockCount { get { return Peek()._blockCount; } set { Set(3, ref Edit()._blockCount, value); } }
            /// <summary>The test (or step file) the file belongs to.</summary>
            public ByteString Guid { get { return Peek()._guid; } set { Set(4, ref Edit()._guid, value); } }
            public ByteString Data { get { return Peek()._data; } set { Set(5, ref Edit()._data, value); } }
            /// <summary>Channels the file is for.</summary>
            public IList<uint> ChNoList => Edit()._chNo;
            /// <summary>Sub units a firmware is for.</summary>
            public IList<uint> XwjNoList => Edit()._xwjNo;
            /// <summary>Channel kind of a firmware (Common.ChlType.type).</summary>
            public uint ChlType { get { return Peek()._chlType; } set { Set(8, ref Edit()._chlType, value); } }
        }
    }

    /// <summary>
    /// Plus request START: starts the test of Guid on the channels; answered by
    /// TRespStart.
    /// </summary>
    public sealed class TPacketStart : GeneratedMessage<TPacketStart, TPacketStart.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, _chNo);
        }

        public sealed class Builder : GeneratedBuilder<TPacketStart, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>
    /// Plus request START_CONFIRM: confirms the started test TestId; answered by
    /// TRespStartConfirm.
    /// </summary>
    public sealed class TPacketStartConfirm : GeneratedMessage<TPacketStartConfirm, TPacketStartConfirm.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _testId;

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>The test ID the start reply gave.</summary>
        public uint TestId => _testId;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _testId);
        }

        public sealed class Builder : GeneratedBuilder<TPacketStartConfirm, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint TestId { get { return Peek()._testId; } set { Set(2, ref Edit()._testId, value); } }
        }
    }

    /// <summary>
    /// Plus request RESET_STEP: the running channel takes the step file sent before; answered by
    /// TRespStepReset.
    /// </summary>
    public sealed class TPacketStepReset : GeneratedMessage<TPacketStepReset, TPacketStepReset.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _chNo;
        private uint _startStepID;

        /// <summary>GUID of the new steps.</summary>
        public ByteString Guid => _guid;

        public uint ChNo => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _chNo);
            w.UInt32(3, ref _startStepID);
        }

        public sealed class Builder : GeneratedBuilder<TPacketStepReset, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint ChNo { get { return Peek()._chNo; } set { Set(2, ref Edit()._chNo, value); } }
            /// <summary>Step the channel goes on with.</summary>
            public uint StartStepID { get { return Peek()._startStepID; } set { Set(3, ref Edit()._startStepID, value); } }
        }
    }

    /// <summary>
    /// Plus request MOVE: moves the test of channel FromChNo (of device FromDevType-FromDevID) to
    /// ToChNo of the packet's device; answered by TRespMove.
    /// </summary>
    public sealed class TPacketMove : GeneratedMessage<TPacketMove, TPacketMove.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _fromDevType;
        private uint _fromDevID;
        private uint _fromChNo;
        private uint _toChNo;
        private bool _isMoveAux;

        /// <summary>The move's GUID.</summary>
        public ByteString Guid => _guid;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _fromDevType);
            w.UInt32(3, ref _fromDevID);
            w.UInt32(4, ref _fromChNo);
            w.UInt32(5, ref _toChNo);
            w.Bool(6, ref _isMoveAux);
        }

        public sealed class Builder : GeneratedBuilder<TPacketMove, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint FromDevType { get { return Peek()._fromDevType; } set { Set(2, ref Edit()._fromDevType, value); } }
            public uint FromDevID { get { return Peek()._fromDevID; } set { Set(3, ref Edit()._fromDevID, value); } }
            public uint FromChNo { get { return Peek()._fromChNo; } set { Set(4, ref Edit()._fromChNo, value); } }
            public uint ToChNo { get { return Peek()._toChNo; } set { Set(5, ref Edit()._toChNo, value); } }
            /// <summary>The aux channels go with the test.</summary>
            public bool IsMoveAux { get { return Peek()._isMoveAux; } set { Set(6, ref Edit()._isMoveAux, value); } }
        }
    }

    /// <summary>
    /// Plus request TF_CTNUE: continues the history of HisChNo (test HisTestID) on channel ChNo;
    /// answered by TRespESFileInfo.
    /// </summary>
    public sealed class TPacketESFileInfo : GeneratedMessage<TPacketESFileInfo, TPacketESFileInfo.Builder>, ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _chNo;
        private uint _hisDevType;
        private uint _hisDevID;
        private uint _hisChNo;
        private uint _hisTestID;
        private uint _testID;
        private TResumType _resumType;
        private TProtoOneDf _lastDf;

        /// <summary>The continue's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel that goes on.</summary>
        public uint ChNo => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _chNo);
            w.UInt32(3, ref _hisDevType);
            w.UInt32(4, ref _hisDevID);
            w.UInt32(5, ref _hisChNo);
            w.UInt32(6, ref _hisTestID);
            w.UInt32(7, ref _testID);
            w.Enum(8, ref _resumType);
            w.Message(9, ref _lastDf);
        }

        public sealed class Builder : GeneratedBuilder<TPacketESFileInfo, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint ChNo { get { return Peek()._chNo; } set { Set(2, ref Edit()._chNo, value); } }
            public uint HisDevType { get { return Peek()._hisDevType; } set { Set(3, ref Edit()._hisDevType, value); } }
            public uint HisDevID { get { return Peek()._hisDevID; } set { Set(4, ref Edit()._hisDevID, value); } }
            public uint HisChNo { get { return Peek()._hisChNo; } set { Set(5, ref Edit()._hisChNo, value); } }
            public uint HisTestID { get { return Peek()._hisTestID; } set { Set(6, ref Edit()._hisTestID, value); } }
            /// <summary>Test ID of the channel that goes on.</summary>
            public uint TestID { get { return Peek()._testID; } set { Set(7, ref Edit()._testID, value); } }
            public TResumType ResumType { get { return Peek()._resumType; } set { Set(8, ref Edit()._resumType, value); } }
            /// <summary>The history's last record.</summary>
            public TProtoOneDf LastDf { get { return Peek()._lastDf ?? TProtoOneDf.DefaultInstance; } set { Set(9, ref Edit()._lastDf, value); } }
        }
    }

    /// <summary>
    /// Plus request DBC: the DBC and BMS frames the channels send to their batteries, or
    /// (StopType not 0) the end of that; answered by TRespSetDbc.
    /// </summary>
    public sealed class TPacketSetDbc : GeneratedMessage<TPacketSetDbc, TPacketSetDbc.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private ByteString _dbcBuf = ByteString.Empty;
        private bool _hasSmbus;
        private string _svrIP = string.Empty;
        private uint _stopType;

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.Bytes(2, ref _dbcBuf);
            w.Bool(3, ref _hasSmbus);
            w.String(4, ref _svrIP);
            w.UInt32(5, ref _stopType);
        }

        public sealed class Builder : GeneratedBuilder<TPacketSetDbc, Builder>
        {
            public IList<uint> ChNoList => Edit()._chNo;
            /// <summary>The DBCs, encoded.</summary>
            public ByteString DbcBuf { get { return Peek()._dbcBuf; } set { Set(2, ref Edit()._dbcBuf, value); } }
            /// <summary>SMBus frames go too.</summary>
            public bool HasSmbus { get { return Peek()._hasSmbus; } set { Set(3, ref Edit()._hasSmbus, value); } }
            /// <summary>The server the client works with.</summary>
            public string SvrIP { get { return Peek()._svrIP; } set { Set(4, ref Edit()._svrIP, value); } }
            public uint StopType { get { return Peek()._stopType; } set { Set(5, ref Edit()._stopType, value); } }
        }
    }

    /// <summary>
    /// Plus request SEARCH_BMS: the channels look for the IDs of their batteries' BMS; answered
    /// by TRespGetBmsSearch.
    /// </summary>
    public sealed class TPacketBmsSearch : GeneratedMessage<TPacketBmsSearch, TPacketBmsSearch.Builder>, ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private uint _itemCount;

        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.UInt32(2, ref _itemCount);
        }

        public sealed class Builder : GeneratedBuilder<TPacketBmsSearch, Builder>
        {
            public IList<uint> ChNoList => Edit()._chNo;
            public uint ItemCount { get { return Peek()._itemCount; } set { Set(2, ref Edit()._itemCount, value); } }
        }
    }
}
