using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Request 118: the channel map of a start, one row per main, parallel and aux channel.
    /// </summary>
    public class PacketSendChlMap70 : Packet
    {
        private List<ChlMap> _listChlMap = new List<ChlMap>();

        public PacketSendChlMap70()
            : base(118)
        {
        }

        public List<ChlMap> ListChlMap { get { return _listChlMap; } set { _listChlMap = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listChlMap, () => new ChlMap(), (w, m) => m.Fields(w));
        }

        /// <summary>
        /// One row: AuxChlIDMap 0 is the main channel UnitIDMap-ChlIDMap, any other value an aux
        /// channel of it.
        /// </summary>
        public class ChlMap
        {
            private byte _unitIDMap;
            private byte _chlIDMap;
            private byte _auxChlIDMap;
            private byte _realChlID;

            public byte UnitIDMap { get { return _unitIDMap; } set { _unitIDMap = value; } }
            /// <summary>Main channel ID.</summary>
            public byte ChlIDMap { get { return _chlIDMap; } set { _chlIDMap = value; } }
            /// <summary>Aux channel ID; 0 for the main channel.</summary>
            public byte AuxChlIDMap { get { return _auxChlIDMap; } set { _auxChlIDMap = value; } }
            /// <summary>Index of the channel in the device.</summary>
            public byte RealChlID { get { return _realChlID; } set { _realChlID = value; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _unitIDMap);
                io.U8(ref _chlIDMap);
                io.U8(ref _auxChlIDMap);
                io.U8(ref _realChlID);
            }
        }
    }

    /// <summary>
    /// Reply 32886 to <see cref="PacketSendChlMap70"/>.
    /// </summary>
    public class PacketSendChlMap70Resp : PacketResult
    {
        public PacketSendChlMap70Resp()
            : base(0x8000 + 118)
        {
        }
    }

    /// <summary>
    /// Reply 32853 to the barcodes of a start (request 85).
    /// </summary>
    public class PacketSendBarcodeResp : PacketResult
    {
        public PacketSendBarcodeResp()
            : base(0x8000 + 85)
        {
        }
    }

    /// <summary>
    /// Reply 32982 to the barcodes of a start in the 760 format (request 214).
    /// </summary>
    public class PacketSendBarcode760Resp : PacketResult
    {
        public PacketSendBarcode760Resp()
            : base(0x8000 + 214)
        {
        }
    }

    /// <summary>
    /// Reply 32773 to the aux settings of a start (request 5).
    /// </summary>
    public class PacketSendBgsAuxResp : PacketChannelResp
    {
        public PacketSendBgsAuxResp()
            : base(0x8000 + 5)
        {
        }
    }

    /// <summary>
    /// Base of the replies to one part of a start's steps: Index is the part's number.
    /// </summary>
    public abstract class PacketSendStepResp : PacketChannelResp
    {
        private ushort _index;

        protected PacketSendStepResp(ushort code)
            : base(code)
        {
        }

        /// <summary>Number of the step part.</summary>
        public ushort Index { get { return _index; } set { _index = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _index);
        }
    }

    /// <summary>
    /// Reply 32900 to the steps of a 76 start (request 132).
    /// </summary>
    public class PacketSendStep76Resp : PacketSendStepResp
    {
        public PacketSendStep76Resp()
            : base(0x8000 + 132)
        {
        }
    }

    /// <summary>
    /// Reply 32928 to the steps of a 78 start (request 160).
    /// </summary>
    public class PacketSendStep78Resp : PacketSendStepResp
    {
        public PacketSendStep78Resp()
            : base(0x8000 + 160)
        {
        }
    }

    /// <summary>
    /// Reply 32932 to the steps of a 79 start (request 164).
    /// </summary>
    public class PacketSendStep79Resp : PacketSendStepResp
    {
        public PacketSendStep79Resp()
            : base(0x8000 + 164)
        {
        }
    }

    /// <summary>
    /// Base of the 80 step packets: the part's number and the channels it starts.
    /// </summary>
    public abstract class PacketStep80 : Packet
    {
        private ushort _index;
        private List<PacketSendStep80.StartChl> _listStartChl = new List<PacketSendStep80.StartChl>();

        protected PacketStep80(ushort code)
            : base(code)
        {
        }

        /// <summary>Number of the step part.</summary>
        public ushort Index { get { return _index; } set { _index = value; } }
        /// <summary>The channels, one entry per unit.</summary>
        public List<PacketSendStep80.StartChl> ListStartChl
        {
            get { return _listStartChl; }
            set { _listStartChl = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _index);
            io.Items(_listStartChl, () => new PacketSendStep80.StartChl(), (w, c) => c.Fields(w));
        }
    }

    /// <summary>
    /// Request 171: one part of the steps of an 80-series start, for the channels of
    /// ListStartChl; StepBuf is the encoded steps.
    /// </summary>
    public class PacketSendStep80 : PacketStep80
    {
        private byte[] _stepBuf = new byte[0];

        public PacketSendStep80()
            : base(171)
        {
        }

        /// <summary>This part of the encoded steps.</summary>
        public byte[] StepBuf { get { return _stepBuf; } set { _stepBuf = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Rest(ref _stepBuf);
        }

        /// <summary>
        /// The channels of one unit that a start, reset, move or continue addresses: nChlID holds
        /// one bit per channel.
        /// </summary>
        public class StartChl
        {
            private byte _unitID;
            private uint _chlID;

            public byte btUnitID { get { return _unitID; } set { _unitID = value; } }
            /// <summary>Channel mask.</summary>
            public uint nChlID { get { return _chlID; } set { _chlID = value; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _unitID);
                io.U32(ref _chlID);
            }
        }
    }

    /// <summary>
    /// Reply 32939 to <see cref="PacketSendStep80"/>.
    /// </summary>
    public class PacketSendStep80Resp : PacketStep80, IPacketResult
    {
        private uint _result;

        public PacketSendStep80Resp()
            : base(0x8000 + 171)
        {
        }

        /// <summary>Result; 0 = success.</summary>
        public uint Result { get { return _result; } set { _result = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _result);
        }
    }

    /// <summary>
    /// Reply 32879 to the start of a 70-series test (request 111): the channels started and
    /// the test's GUID.
    /// </summary>
    public class PacketSendStart70Resp : PacketChannelResp
    {
        private byte[] _guid;

        public PacketSendStart70Resp()
            : base(0x8000 + 111)
        {
        }

        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Bytes(ref _guid, 16);
        }
    }

    /// <summary>
    /// Base of the replies that name the test by its GUID.
    /// </summary>
    public abstract class PacketGuidResp : PacketResult
    {
        private byte[] _guid;

        protected PacketGuidResp(ushort code)
            : base(code)
        {
        }

        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Bytes(ref _guid, 16);
        }
    }

    /// <summary>
    /// Reply 32957 to the start of an 80-series test (request 189).
    /// </summary>
    public class PacketSendStart80Resp : PacketGuidResp
    {
        public PacketSendStart80Resp()
            : base(0x8000 + 189)
        {
        }
    }

    /// <summary>
    /// Reply 32889 (request 121): the test ID the server gave each started channel of the unit.
    /// </summary>
    public class PacketSendTestIDResp : PacketGuidResp
    {
        private List<ChlTestID> _listTestID = new List<ChlTestID>();

        public PacketSendTestIDResp()
            : base(0x8000 + 121)
        {
        }

        /// <summary>One entry per channel.</summary>
        public List<ChlTestID> ListTestID { get { return _listTestID; } set { _listTestID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listTestID, () => new ChlTestID(), (w, t) => t.Fields(w));
        }

        public class ChlTestID
        {
            private int _chlID;
            private uint _testID;

            public int ChlID { get { return _chlID; } set { _chlID = value; } }
            public uint TestID { get { return _testID; } set { _testID = value; } }

            public void Fields(PacketIO io)
            {
                io.I32(ref _chlID);
                io.U32(ref _testID);
            }
        }
    }

    /// <summary>
    /// Reply 32951 to a reset of a running channel's steps (request 183).
    /// </summary>
    public class PacketSendStepModifyResp : PacketGuidResp
    {
        private ushort _chlID;

        public PacketSendStepModifyResp()
            : base(0x8000 + 183)
        {
        }

        public ushort ChlID { get { return _chlID; } set { _chlID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _chlID);
        }
    }

    /// <summary>
    /// Reply 32944 to copying a running channel's map to the move target (request 176).
    /// </summary>
    public class PacketSendCopyMoveMapResp : PacketGuidResp
    {
        public PacketSendCopyMoveMapResp()
            : base(0x8000 + 176)
        {
        }
    }

    /// <summary>
    /// Reply 32945 to deleting the moved channel's map (request 177).
    /// </summary>
    public class PacketSendDelMoveMapResp : PacketGuidResp
    {
        public PacketSendDelMoveMapResp()
            : base(0x8000 + 177)
        {
        }
    }

    /// <summary>
    /// Reply 32946 to moving a test (request 178).
    /// </summary>
    public class PacketSendMoveMapResp : PacketGuidResp
    {
        public PacketSendMoveMapResp()
            : base(0x8000 + 178)
        {
        }
    }

    /// <summary>
    /// Request 193: a file for the main unit; CmdTypee says which.
    /// </summary>
    public class PacketSendZwjFile : Packet
    {
        private byte _cmdType;
        private byte[] _fileBuf = new byte[0];

        public PacketSendZwjFile()
            : base(193)
        {
        }

        /// <summary>Kind of file.</summary>
        public CmdType CmdTypee { get { return (CmdType)_cmdType; } set { _cmdType = (byte)value; } }
        /// <summary>The file's content.</summary>
        public byte[] FileBuf { get { return _fileBuf; } set { _fileBuf = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _cmdType);
            io.Rest(ref _fileBuf);
        }

        /// <summary>
        /// Kinds of file.
        /// </summary>
        public enum CmdType : byte
        {
            /// <summary>The file of a test, named by its GUID.</summary>
            sendGuidFile = 0,
            /// <summary>The adapter's port configuration.</summary>
            sendAvailPortFile = 1
        }
    }

    /// <summary>
    /// Reply 32961 to <see cref="PacketSendZwjFile"/>.
    /// </summary>
    public class PacketSendZwjFileResp : PacketResult
    {
        private byte _cmdType;

        public PacketSendZwjFileResp()
            : base(0x8000 + 193)
        {
        }

        /// <summary>Kind of file.</summary>
        public PacketSendZwjFile.CmdType CmdTypee
        {
            get { return (PacketSendZwjFile.CmdType)_cmdType; }
            set { _cmdType = (byte)value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _cmdType);
        }
    }

    /// <summary>
    /// Reply 32941 to a simulation file (DBC, SMBus or simulation data; request 173).
    /// </summary>
    public class PacketSendSimFileResp : PacketResult
    {
        private byte _cmdType;

        public PacketSendSimFileResp()
            : base(0x8000 + 173)
        {
        }

        /// <summary>Kind of file, as the request gave it.</summary>
        public byte CmdTypee { get { return _cmdType; } set { _cmdType = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _cmdType);
        }
    }
}
