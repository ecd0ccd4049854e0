using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;
using NetworkBase;

// Requests that only the queued commands send and that src/Proto does not define yet. Their
// replies are the BTSCS/BTSPLUS classes named in each summary (code = 0x8000 + request code).
namespace Network
{
    /// <summary>
    /// Request 85: the barcodes of a start, one row per channel; answered by
    /// BTSCS.PacketSendBarcodeResp.
    /// </summary>
    public class PacketSendBarcode : BTSCS.Packet
    {
        private List<Row> _listRow = new List<Row>();

        public PacketSendBarcode()
            : this(85)
        {
        }

        protected PacketSendBarcode(ushort code)
            : base(code)
        {
        }

        /// <summary>The rows.</summary>
        public List<Row> ListRow { get { return _listRow; } set { _listRow = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listRow, () => new Row(), (w, r) => r.Fields(w));
        }

        /// <summary>
        /// The barcode and start texts of one channel.
        /// </summary>
        public class Row
        {
            private byte _unitID;
            private ushort _chlID;
            private string _barcode = string.Empty;
            private string _remark = string.Empty;
            private string _batteryMass = string.Empty;
            private string _bdmsBarcode = string.Empty;

            public Row()
            {
            }

            public Row(Common.BarcodeDefine bc)
            {
                _unitID = bc.UnitID;
                _chlID = (ushort)bc.ChlID;
                _barcode = bc.Barcode ?? string.Empty;
                _remark = bc.Remark ?? string.Empty;
                _batteryMass = bc.BatteryMass ?? string.Empty;
                _bdmsBarcode = bc.BdmsBarcode ?? string.Empty;
            }

            /// <summary>Unit.</summary>
            public byte UnitID { get { return _unitID; } }
            /// <summary>Channel ID.</summary>
            public ushort ChlID { get { return _chlID; } }
            /// <summary>Battery barcode.</summary>
            public string Barcode { get { return _barcode; } }

            /// <summary>The row's fields, walked both ways.</summary>
            public void Fields(PacketIO io)
            {
                io.U8(ref _unitID);
                io.U16(ref _chlID);
                io.Text(ref _barcode);
                io.Text(ref _remark);
                io.Text(ref _batteryMass);
                io.Text(ref _bdmsBarcode);
            }
        }
    }

    /// <summary>
    /// Request 214: the barcodes of a start in the 760 format (several units in one packet);
    /// answered by BTSCS.PacketSendBarcode760Resp.
    /// </summary>
    public class PacketSendBarcode760 : PacketSendBarcode
    {
        public PacketSendBarcode760()
            : base(214)
        {
        }
    }

    /// <summary>
    /// The names of a test as its start carries them.
    /// </summary>
    public class StartNames
    {
        private byte[] _guid;
        private float _currRange;
        private string _stepFileName = string.Empty;
        private string _testName = string.Empty;
        private string _sn = string.Empty;

        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }
        /// <summary>Current range of the channels, A.</summary>
        public float CurrRange { get { return _currRange; } set { _currRange = value; } }
        /// <summary>Step file.</summary>
        public string StepFileName { get { return _stepFileName; } set { _stepFileName = value ?? string.Empty; } }
        /// <summary>Test name.</summary>
        public string TestName { get { return _testName; } set { _testName = value ?? string.Empty; } }
        /// <summary>Serial number of the step program.</summary>
        public string SN { get { return _sn; } set { _sn = value ?? string.Empty; } }

        /// <summary>The fields, walked both ways.</summary>
        public void Fields(PacketIO io)
        {
            io.Bytes(ref _guid, 16);
            io.F32(ref _currRange);
            io.Text(ref _stepFileName);
            io.Text(ref _testName);
            io.Text(ref _sn);
        }
    }

    /// <summary>
    /// Request 111: starts the test on the channels of one unit (76 to 79 series); answered by
    /// BTSCS.PacketSendStart70Resp.
    /// </summary>
    public class PacketSendStart70 : BTSCS.PacketChannel
    {
        private StartNames _names = new StartNames();

        public PacketSendStart70()
            : base(111)
        {
        }

        /// <summary>The test's names.</summary>
        public StartNames Names { get { return _names; } set { _names = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            _names.Fields(io);
        }
    }

    /// <summary>
    /// Request 189: starts the test on the channels of ListStartChl (80 to 82 series); answered
    /// by BTSCS.PacketSendStart80Resp.
    /// </summary>
    public class PacketSendStart80 : BTSCS.Packet
    {
        private List<BTSCS.PacketSendStep80.StartChl> _listStartChl = new List<BTSCS.PacketSendStep80.StartChl>();
        private StartNames _names = new StartNames();

        public PacketSendStart80()
            : base(189)
        {
        }

        /// <summary>The channels, one entry per unit.</summary>
        public List<BTSCS.PacketSendStep80.StartChl> ListStartChl { get { return _listStartChl; } set { _listStartChl = value; } }
        /// <summary>The test's names.</summary>
        public StartNames Names { get { return _names; } set { _names = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listStartChl, () => new BTSCS.PacketSendStep80.StartChl(), (w, c) => c.Fields(w));
            _names.Fields(io);
        }
    }

    /// <summary>
    /// Request 183: the running channels take the steps sent before (a reset of their steps);
    /// answered by BTSCS.PacketSendStepModifyResp.
    /// </summary>
    public class PacketSendStepModify : BTSCS.PacketChannel
    {
        private StartNames _names = new StartNames();

        public PacketSendStepModify()
            : base(183)
        {
        }

        /// <summary>The names of the new steps, under the test's GUID.</summary>
        public StartNames Names { get { return _names; } set { _names = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            _names.Fields(io);
        }
    }

    /// <summary>
    /// Base of the requests that move a running test from one channel to another; the header
    /// names the device whose queue waits for the reply.
    /// </summary>
    public abstract class PacketMoveChl : BTSCS.Packet
    {
        private byte[] _guid;
        private byte _fromDevType;
        private ushort _fromDevID;
        private byte _fromUnitID;
        private ushort _fromChlID;
        private byte _toDevType;
        private ushort _toDevID;
        private byte _toUnitID;
        private ushort _toChlID;
        private bool _isMoveAux;

        protected PacketMoveChl(ushort code)
            : base(code)
        {
        }

        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }
        /// <summary>The aux channels go with the test.</summary>
        public bool IsMoveAux { get { return _isMoveAux; } set { _isMoveAux = value; } }
        /// <summary>Channel ID the test leaves.</summary>
        public ushort FromChlID { get { return _fromChlID; } }
        /// <summary>Channel ID the test goes to.</summary>
        public ushort ToChlID { get { return _toChlID; } }

        /// <summary>
        /// The channels the test leaves and goes to, and the header's device: that of the
        /// channel whose queue holds the command.
        /// </summary>
        public void SetChls(Common.Channel from, Common.Channel to, Common.Channel queue)
        {
            _fromDevType = (byte)from.DevType;
            _fromDevID = from.DevID;
            _fromUnitID = from.UnitID;
            _fromChlID = (ushort)from.ChlID;
            _toDevType = (byte)to.DevType;
            _toDevID = to.DevID;
            _toUnitID = to.UnitID;
            _toChlID = (ushort)to.ChlID;
            DevType = (byte)queue.DevType;
            DevID = queue.DevID;
            UnitID = queue.UnitID;
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Bytes(ref _guid, 16);
            io.U8(ref _fromDevType);
            io.U16(ref _fromDevID);
            io.U8(ref _fromUnitID);
            io.U16(ref _fromChlID);
            io.U8(ref _toDevType);
            io.U16(ref _toDevID);
            io.U8(ref _toUnitID);
            io.U16(ref _toChlID);
            io.Bool(ref _isMoveAux);
        }
    }

    /// <summary>
    /// Request 176: copies the map of the running channel to the target; answered by
    /// BTSCS.PacketSendCopyMoveMapResp.
    /// </summary>
    public class PacketSendCopyMoveMap : PacketMoveChl
    {
        public PacketSendCopyMoveMap()
            : base(176)
        {
        }
    }

    /// <summary>
    /// Request 177: deletes the map of the channel the test left; answered by
    /// BTSCS.PacketSendDelMoveMapResp.
    /// </summary>
    public class PacketSendDelMoveMap : PacketMoveChl
    {
        public PacketSendDelMoveMap()
            : base(177)
        {
        }
    }

    /// <summary>
    /// Request 178: moves the test's data to the target channel; answered by
    /// BTSCS.PacketSendMoveMapResp.
    /// </summary>
    public class PacketSendMoveMap : PacketMoveChl
    {
        public PacketSendMoveMap()
            : base(178)
        {
        }
    }

    /// <summary>
    /// Request 235 (in a BTSCS.PacketProto): starts the test of an 83-series device on the
    /// channels of StartChlInfoList (ChlID is the unit's channel mask); answered by
    /// BTSCS.ProtocStart83Resp.
    /// </summary>
    public sealed class ProtocStart83 : GeneratedMessage<ProtocStart83, ProtocStart83.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<BTSCS.StartChlInfo> _startChlInfo = new PopsicleList<BTSCS.StartChlInfo>();
        private string _stepFileName = string.Empty;
        private string _testName = string.Empty;

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>The channels, one entry per unit.</summary>
        public IList<BTSCS.StartChlInfo> StartChlInfoList => _startChlInfo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _startChlInfo);
            w.String(3, ref _stepFileName);
            w.String(4, ref _testName);
        }

        /// <summary>Builds a <see cref="ProtocStart83"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocStart83, Builder>
        {
            /// <summary>The test's GUID.</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(1, ref Edit()._guid, value); }
            }

            /// <summary>The channels, one entry per unit.</summary>
            public IList<BTSCS.StartChlInfo> StartChlInfoList => Edit()._startChlInfo;

            /// <summary>Step file.</summary>
            public string StepFileName
            {
                get { return Peek()._stepFileName; }
                set { Set(3, ref Edit()._stepFileName, value); }
            }

            /// <summary>Test name.</summary>
            public string TestName
            {
                get { return Peek()._testName; }
                set { Set(4, ref Edit()._testName, value); }
            }
        }
    }

    /// <summary>
    /// Request 227 (in a BTSCS.PacketProto): confirms the started channels and their test IDs;
    /// answered by BTSCS.ProtocStartConfirmResp.
    /// </summary>
    public sealed class ProtocStartConfirm : GeneratedMessage<ProtocStartConfirm, ProtocStartConfirm.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<BTSCS.StartChlInfo> _chls = new PopsicleList<BTSCS.StartChlInfo>();

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>The channels and their test IDs.</summary>
        public IList<BTSCS.StartChlInfo> ChlsList => _chls;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _chls);
        }

        /// <summary>Builds a <see cref="ProtocStartConfirm"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocStartConfirm, Builder>
        {
            /// <summary>The test's GUID.</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(1, ref Edit()._guid, value); }
            }

            /// <summary>The channels and their test IDs.</summary>
            public IList<BTSCS.StartChlInfo> ChlsList => Edit()._chls;
        }
    }

    /// <summary>
    /// Request 238 (in a BTSCS.PacketProto): continues the history of HisChlID (test HisTestID)
    /// on the channel of the header; answered by BTSCS.ProtocHisContinueMapResp.
    /// </summary>
    public sealed class ProtocHisContinueMap : GeneratedMessage<ProtocHisContinueMap, ProtocHisContinueMap.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private uint _chlID;
        private uint _hisDevType;
        private uint _hisDevID;
        private uint _hisUnitID;
        private uint _hisChlID;
        private uint _hisTestID;
        private uint _continueType;
        private uint _maxSeqID;
        private uint _runIndex;
        private uint _logCount;
        private uint _freeCount;
        private ByteString _lastDf = ByteString.Empty;
        private ByteString _esBuf = ByteString.Empty;

        /// <summary>The continue's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel that goes on.</summary>
        public uint ChlID => _chlID;

        /// <summary>Test ID of the history.</summary>
        public uint HisTestID => _hisTestID;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _chlID);
            w.UInt32(3, ref _hisDevType);
            w.UInt32(4, ref _hisDevID);
            w.UInt32(5, ref _hisUnitID);
            w.UInt32(6, ref _hisChlID);
            w.UInt32(7, ref _hisTestID);
            w.UInt32(8, ref _continueType);
            w.UInt32(9, ref _maxSeqID);
            w.UInt32(10, ref _runIndex);
            w.UInt32(11, ref _logCount);
            w.UInt32(12, ref _freeCount);
            w.Bytes(13, ref _lastDf);
            w.Bytes(14, ref _esBuf);
        }

        /// <summary>Builds a <see cref="ProtocHisContinueMap"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocHisContinueMap, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint ChlID { get { return Peek()._chlID; } set { Set(2, ref Edit()._chlID, value); } }
            public uint HisDevType { get { return Peek()._hisDevType; } set { Set(3, ref Edit()._hisDevType, value); } }
            public uint HisDevID { get { return Peek()._hisDevID; } set { Set(4, ref Edit()._hisDevID, value); } }
            public uint HisUnitID { get { return Peek()._hisUnitID; } set { Set(5, ref Edit()._hisUnitID, value); } }
            public uint HisChlID { get { return Peek()._hisChlID; } set { Set(6, ref Edit()._hisChlID, value); } }
            public uint HisTestID { get { return Peek()._hisTestID; } set { Set(7, ref Edit()._hisTestID, value); } }
            /// <summary>A BTSCS.PacketSpecialContinue.Type.</summary>
            public uint ContinueType { get { return Peek()._continueType; } set { Set(8, ref Edit()._continueType, value); } }
            /// <summary>Highest record number of the history.</summary>
            public uint MaxSeqID { get { return Peek()._maxSeqID; } set { Set(9, ref Edit()._maxSeqID, value); } }
            public uint RunIndex { get { return Peek()._runIndex; } set { Set(10, ref Edit()._runIndex, value); } }
            public uint LogCount { get { return Peek()._logCount; } set { Set(11, ref Edit()._logCount, value); } }
            public uint FreeCount { get { return Peek()._freeCount; } set { Set(12, ref Edit()._freeCount, value); } }
            /// <summary>The history's last record, as it was read.</summary>
            public ByteString LastDf { get { return Peek()._lastDf; } set { Set(13, ref Edit()._lastDf, value); } }
            /// <summary>The ES file of the history.</summary>
            public ByteString EsBuf { get { return Peek()._esBuf; } set { Set(14, ref Edit()._esBuf, value); } }
        }
    }

    /// <summary>
    /// Plus request PUT_FILE: one block of a file (BlockIndex from 1 to BlockCount); answered by
    /// BTSPLUS.TRespPutFile.
    /// </summary>
    public sealed class TPacketPutFile : GeneratedMessage<TPacketPutFile, TPacketPutFile.Builder>, BTSPLUS.ProtoInterface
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

        /// <summary>Number of blocks.</summary>
        public uint BlockCount => _blockCount;

        /// <summary>This block.</summary>
        public ByteString Data => _data;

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

        /// <summary>Builds a <see cref="TPacketPutFile"/>.</summary>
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
    /// BTSPLUS.TRespStart.
    /// </summary>
    public sealed class TPacketStart : GeneratedMessage<TPacketStart, TPacketStart.Builder>, BTSPLUS.ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, _chNo);
        }

        /// <summary>Builds a <see cref="TPacketStart"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketStart, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public IList<uint> ChNoList => Edit()._chNo;
        }
    }

    /// <summary>
    /// Plus request START_CONFIRM: confirms the started test TestId; answered by
    /// BTSPLUS.TRespStartConfirm.
    /// </summary>
    public sealed class TPacketStartConfirm : GeneratedMessage<TPacketStartConfirm, TPacketStartConfirm.Builder>, BTSPLUS.ProtoInterface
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

        /// <summary>Builds a <see cref="TPacketStartConfirm"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketStartConfirm, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint TestId { get { return Peek()._testId; } set { Set(2, ref Edit()._testId, value); } }
        }
    }

    /// <summary>
    /// Plus request RESET_STEP: the running channel takes the step file sent before; answered by
    /// BTSPLUS.TRespStepReset.
    /// </summary>
    public sealed class TPacketStepReset : GeneratedMessage<TPacketStepReset, TPacketStepReset.Builder>, BTSPLUS.ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _chNo;
        private uint _startStepID;

        /// <summary>GUID of the new steps.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel ID.</summary>
        public uint ChNo => _chNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _chNo);
            w.UInt32(3, ref _startStepID);
        }

        /// <summary>Builds a <see cref="TPacketStepReset"/>.</summary>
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
    /// ToChNo of the packet's device; answered by BTSPLUS.TRespMove.
    /// </summary>
    public sealed class TPacketMove : GeneratedMessage<TPacketMove, TPacketMove.Builder>, BTSPLUS.ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _fromDevType;
        private uint _fromDevID;
        private uint _fromChNo;
        private uint _toChNo;
        private bool _isMoveAux;

        /// <summary>The move's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel the test leaves.</summary>
        public uint FromChNo => _fromChNo;

        /// <summary>Channel the test goes to.</summary>
        public uint ToChNo => _toChNo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.UInt32(2, ref _fromDevType);
            w.UInt32(3, ref _fromDevID);
            w.UInt32(4, ref _fromChNo);
            w.UInt32(5, ref _toChNo);
            w.Bool(6, ref _isMoveAux);
        }

        /// <summary>Builds a <see cref="TPacketMove"/>.</summary>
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
    /// answered by BTSPLUS.TRespESFileInfo.
    /// </summary>
    public sealed class TPacketESFileInfo : GeneratedMessage<TPacketESFileInfo, TPacketESFileInfo.Builder>, BTSPLUS.ProtoInterface
    {
        private ByteString _guid = ByteString.Empty;
        private uint _chNo;
        private uint _hisDevType;
        private uint _hisDevID;
        private uint _hisChNo;
        private uint _hisTestID;
        private uint _testID;
        private BTSPLUS.TResumType _resumType;
        private BTSPLUS.TProtoOneDf _lastDf;

        /// <summary>The continue's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>Channel that goes on.</summary>
        public uint ChNo => _chNo;

        /// <summary>Test ID of the history.</summary>
        public uint HisTestID => _hisTestID;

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

        /// <summary>Builds a <see cref="TPacketESFileInfo"/>.</summary>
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
            public BTSPLUS.TResumType ResumType { get { return Peek()._resumType; } set { Set(8, ref Edit()._resumType, value); } }
            /// <summary>The history's last record.</summary>
            public BTSPLUS.TProtoOneDf LastDf { get { return Peek()._lastDf ?? BTSPLUS.TProtoOneDf.DefaultInstance; } set { Set(9, ref Edit()._lastDf, value); } }
        }
    }

    /// <summary>
    /// Plus request DBC: the DBC and BMS frames the channels send to their batteries, or
    /// (StopType not 0) the end of that; answered by BTSPLUS.TRespSetDbc.
    /// </summary>
    public sealed class TPacketSetDbc : GeneratedMessage<TPacketSetDbc, TPacketSetDbc.Builder>, BTSPLUS.ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private ByteString _dbcBuf = ByteString.Empty;
        private bool _hasSmbus;
        private string _svrIP = string.Empty;
        private uint _stopType;

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        /// <summary>0 to send the frames, otherwise a Network.CmdSendDBC.StopType.</summary>
        public uint StopType => _stopType;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.Bytes(2, ref _dbcBuf);
            w.Bool(3, ref _hasSmbus);
            w.String(4, ref _svrIP);
            w.UInt32(5, ref _stopType);
        }

        /// <summary>Builds a <see cref="TPacketSetDbc"/>.</summary>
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
    /// by BTSPLUS.TRespGetBmsSearch.
    /// </summary>
    public sealed class TPacketBmsSearch : GeneratedMessage<TPacketBmsSearch, TPacketBmsSearch.Builder>, BTSPLUS.ProtoInterface
    {
        private readonly PopsicleList<uint> _chNo = new PopsicleList<uint>();
        private uint _itemCount;

        /// <summary>Channel IDs.</summary>
        public IList<uint> ChNoList => _chNo;

        /// <summary>Number of IDs searched.</summary>
        public uint ItemCount => _itemCount;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, _chNo);
            w.UInt32(2, ref _itemCount);
        }

        /// <summary>Builds a <see cref="TPacketBmsSearch"/>.</summary>
        public sealed class Builder : GeneratedBuilder<TPacketBmsSearch, Builder>
        {
            public IList<uint> ChNoList => Edit()._chNo;
            public uint ItemCount { get { return Peek()._itemCount; } set { Set(2, ref Edit()._itemCount, value); } }
        }
    }
}
