using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;
using NetworkBase;

// Requests that the queued start, move and continue commands send; each reply is named in its
// summary (code = 0x8000 + request code).
namespace BTSCS
{
    /// <summary>
    /// Request 85: the barcodes of a start, one row per channel; answered by
    /// PacketSendBarcodeResp.
    /// </summary>
    public class PacketSendBarcode : Packet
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
    /// answered by PacketSendBarcode760Resp.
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
        public string StepFileName { get { return _stepFileName; } set { _stepFileName = value ?? string.Empty; } }
        public string TestName { get { return _testName; } set { _testName = value ?? string.Empty; } }
        /// <summary>Serial number of the step program.</summary>
        public string SN { get { return _sn; } set { _sn = value ?? string.Empty; } }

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
    /// PacketSendStart70Resp.
    /// </summary>
    public class PacketSendStart70 : PacketChannel
    {
        private StartNames _names = new StartNames();

        public PacketSendStart70()
            : base(111)
        {
        }

        public StartNames Names { get { return _names; } set { _names = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            _names.Fields(io);
        }
    }

    /// <summary>
    /// Request 189: starts the test on the channels of ListStartChl (80 to 82 series); answered
    /// by PacketSendStart80Resp.
    /// </summary>
    public class PacketSendStart80 : Packet
    {
        private List<PacketSendStep80.StartChl> _listStartChl = new List<PacketSendStep80.StartChl>();
        private StartNames _names = new StartNames();

        public PacketSendStart80()
            : base(189)
        {
        }

        /// <summary>The channels, one entry per unit.</summary>
        public List<PacketSendStep80.StartChl> ListStartChl { get { return _listStartChl; } set { _listStartChl = value; } }
        public StartNames Names { get { return _names; } set { _names = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listStartChl, () => new PacketSendStep80.StartChl(), (w, c) => c.Fields(w));
            _names.Fields(io);
        }
    }

    /// <summary>
    /// Request 183: the running channels take the steps sent before (a reset of their steps);
    /// answered by PacketSendStepModifyResp.
    /// </summary>
    public class PacketSendStepModify : PacketChannel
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
    public abstract class PacketMoveChl : Packet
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
        /// <summary>Device type the test leaves.</summary>
        public byte FromDevType { get { return _fromDevType; } }
        /// <summary>Device ID the test leaves.</summary>
        public ushort FromDevID { get { return _fromDevID; } }
        /// <summary>Unit the test leaves.</summary>
        public byte FromUnitID { get { return _fromUnitID; } }
        /// <summary>Channel ID the test leaves.</summary>
        public ushort FromChlID { get { return _fromChlID; } }
        /// <summary>Device type the test goes to.</summary>
        public byte ToDevType { get { return _toDevType; } }
        /// <summary>Device ID the test goes to.</summary>
        public ushort ToDevID { get { return _toDevID; } }
        /// <summary>Unit the test goes to.</summary>
        public byte ToUnitID { get { return _toUnitID; } }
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
    /// PacketSendCopyMoveMapResp.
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
    /// PacketSendDelMoveMapResp.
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
    /// PacketSendMoveMapResp.
    /// </summary>
    public class PacketSendMoveMap : PacketMoveChl
    {
        public PacketSendMoveMap()
            : base(178)
        {
        }
    }

    /// <summary>
    /// Request 235 (in a PacketProto): starts the test of an 83-series device on the
    /// channels of StartChlInfoList (ChlID is the unit's channel mask); answered by
    /// ProtocStart83Resp.
    /// </summary>
    public sealed class ProtocStart83 : GeneratedMessage<ProtocStart83, ProtocStart83.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<StartChlInfo> _startChlInfo = new PopsicleList<StartChlInfo>();
        private string _stepFileName = string.Empty;
        private string _testName = string.Empty;

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>The channels, one entry per unit.</summary>
        public IList<StartChlInfo> StartChlInfoList => _startChlInfo;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _startChlInfo);
            w.String(3, ref _stepFileName);
            w.String(4, ref _testName);
        }

        public sealed class Builder : GeneratedBuilder<ProtocStart83, Builder>
        {
            /// <summary>The test's GUID.</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(1, ref Edit()._guid, value); }
            }

            /// <summary>The channels, one entry per unit.</summary>
            public IList<StartChlInfo> StartChlInfoList => Edit()._startChlInfo;

            public string StepFileName
            {
                get { return Peek()._stepFileName; }
                set { Set(3, ref Edit()._stepFileName, value); }
            }

            public string TestName
            {
                get { return Peek()._testName; }
                set { Set(4, ref Edit()._testName, value); }
            }
        }
    }

    /// <summary>
    /// Request 227 (in a PacketProto): confirms the started channels and their test IDs;
    /// answered by ProtocStartConfirmResp.
    /// </summary>
    public sealed class ProtocStartConfirm : GeneratedMessage<ProtocStartConfirm, ProtocStartConfirm.Builder>
    {
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<StartChlInfo> _chls = new PopsicleList<StartChlInfo>();

        /// <summary>The test's GUID.</summary>
        public ByteString Guid => _guid;

        /// <summary>The channels and their test IDs.</summary>
        public IList<StartChlInfo> ChlsList => _chls;

        protected override void Fields(FieldWalker w)
        {
            w.Bytes(1, ref _guid);
            w.Message(2, _chls);
        }

        public sealed class Builder : GeneratedBuilder<ProtocStartConfirm, Builder>
        {
            /// <summary>The test's GUID.</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(1, ref Edit()._guid, value); }
            }

            /// <summary>The channels and their test IDs.</summary>
            public IList<StartChlInfo> ChlsList => Edit()._chls;
        }
    }

    /// <summary>
    /// Request 238 (in a PacketProto): continues the history of HisChlID (test HisTestID)
    /// on the channel of the header; answered by ProtocHisContinueMapResp.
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

        public sealed class Builder : GeneratedBuilder<ProtocHisContinueMap, Builder>
        {
            public ByteString Guid { get { return Peek()._guid; } set { Set(1, ref Edit()._guid, value); } }
            public uint ChlID { get { return Peek()._chlID; } set { Set(2, ref Edit()._chlID, value); } }
            public uint HisDevType { get { return Peek()._hisDevType; } set { Set(3, ref Edit()._hisDevType, value); } }
            public uint HisDevID { get { return Peek()._hisDevID; } set { Set(4, ref Edit()._hisDevID, value); } }
            public uint HisUnitID { get { return Peek()._hisUnitID; } set { Set(5, ref Edit()._hisUnitID, value); } }
            public uint HisChlID { get { return Peek()._hisChlID; } set { Set(6, ref Edit()._hisChlID, value); } }
            public uint HisTestID { get { return Peek()._hisTestID; } set { Set(7, ref Edit()._hisTestID, value); } }
            /// <summary>A PacketSpecialContinue.Type.</summary>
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
}
