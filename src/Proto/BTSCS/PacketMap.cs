using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Base of the packets that carry a device's channel map: one row per main or aux channel.
    /// The map read, deleted and written is the one row type <see cref="ChlMap"/>.
    /// </summary>
    public abstract class PacketChlMapList : Packet
    {
        private List<ChlMap> _listChlMap = new List<ChlMap>();

        protected PacketChlMapList(ushort code)
            : base(code)
        {
        }

        public List<ChlMap> ListChlMap
        {
            get { return _listChlMap; }
            set { _listChlMap = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listChlMap, () => new ChlMap(), (w, m) => m.Fields(w));
        }

        /// <summary>
        /// One map row: AuxChlMap 0 is the main channel SubDevID-MainChlMap; any other value is
        /// an aux channel of it.
        /// </summary>
        public class ChlMap
        {
            private byte _subDevID;
            private ushort _mainChlMap;
            private ushort _auxChlMap;
            private ushort _realChlID;
            private byte _chlType;

            public byte SubDevID { get { return _subDevID; } set { _subDevID = value; } }
            /// <summary>Main channel ID.</summary>
            public ushort MainChlMap { get { return _mainChlMap; } set { _mainChlMap = value; } }
            /// <summary>Aux channel ID; 0 for the main channel.</summary>
            public ushort AuxChlMap { get { return _auxChlMap; } set { _auxChlMap = value; } }
            /// <summary>Index of the channel in the device.</summary>
            public ushort RealChlID { get { return _realChlID; } set { _realChlID = value; } }
            /// <summary>A ChlType.type value.</summary>
            public byte ChlType { get { return _chlType; } set { _chlType = value; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _subDevID);
                io.U16(ref _mainChlMap);
                io.U16(ref _auxChlMap);
                io.U16(ref _realChlID);
                io.U8(ref _chlType);
            }
        }
    }

    /// <summary>
    /// Request 98: a device's channel map.
    /// </summary>
    public class PacketGetMap612 : Packet
    {
        public PacketGetMap612()
            : base(98)
        {
        }
    }

    /// <summary>
    /// Reply 32866 to <see cref="PacketGetMap612"/>: the map rows, then the result.
    /// </summary>
    public class PacketGetMap612Resp : PacketChlMapList, IPacketResult
    {
        private uint _result;

        public PacketGetMap612Resp()
            : base(0x8000 + 98)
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
    /// Request 107: deletes these rows of the map in the server's database.
    /// </summary>
    public class PacketDelChlMap : PacketChlMapList
    {
        public PacketDelChlMap()
            : base(107)
        {
        }
    }

    /// <summary>
    /// Reply 32875 to <see cref="PacketDelChlMap"/>.
    /// </summary>
    public class PacketDelChlMapResp : PacketResult
    {
        public PacketDelChlMapResp()
            : base(0x8000 + 107)
        {
        }
    }

    /// <summary>
    /// Request 106: writes these rows of the map to the server's database.
    /// </summary>
    public class PacketSetChlMapDb : PacketChlMapList
    {
        public PacketSetChlMapDb()
            : base(106)
        {
        }
    }

    /// <summary>
    /// Reply 32874 to <see cref="PacketSetChlMapDb"/>.
    /// </summary>
    public class PacketSetChlMapDbResp : PacketResult
    {
        public PacketSetChlMapDbResp()
            : base(0x8000 + 106)
        {
        }
    }

    /// <summary>
    /// Request 2: a device's units. DeviceID is the low byte of DevID.
    /// </summary>
    public class PacketGetSubDevList : Packet
    {
        private byte _deviceID;

        public PacketGetSubDevList()
            : base(2)
        {
        }

        /// <summary>Low byte of DevID.</summary>
        public byte DeviceID { get { return _deviceID; } set { _deviceID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _deviceID);
        }
    }

    /// <summary>
    /// Reply 32770 to <see cref="PacketGetSubDevList"/>: the unit IDs.
    /// </summary>
    public class PacketGetSubDevListResp : PacketResult
    {
        private byte[] _listSubDevs = new byte[0];

        public PacketGetSubDevListResp()
            : base(0x8000 + 2)
        {
        }

        /// <summary>The unit IDs.</summary>
        public byte[] ListSubDevs { get { return _listSubDevs; } set { _listSubDevs = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Blob(ref _listSubDevs);
        }
    }

    /// <summary>
    /// Request 113: the ranges of one unit's channels.
    /// </summary>
    public class PacketGetChlInfo70 : Packet
    {
        private byte _deviceID;
        private byte _subDevID;

        public PacketGetChlInfo70()
            : base(113)
        {
        }

        /// <summary>Low byte of DevID.</summary>
        public byte DeviceID { get { return _deviceID; } set { _deviceID = value; } }
        public byte SubDevID { get { return _subDevID; } set { _subDevID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _deviceID);
            io.U8(ref _subDevID);
        }
    }

    /// <summary>
    /// Reply 32881 to <see cref="PacketGetChlInfo70"/>: the ranges of each channel.
    /// </summary>
    public class PacketGetChlInfo70Resp : PacketResult
    {
        private List<ChlInfo> _listChlInfo = new List<ChlInfo>();

        public PacketGetChlInfo70Resp()
            : base(0x8000 + 113)
        {
        }

        public List<ChlInfo> ListChlInfo { get { return _listChlInfo; } set { _listChlInfo = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listChlInfo, () => new ChlInfo(), (w, c) => c.Fields(w));
        }

        /// <summary>
        /// Ranges of one channel; a ChgRange of 0 means not reported.
        /// </summary>
        public class ChlInfo
        {
            private byte _subDevID;
            private ushort _chlID;
            private float _chgRange;
            private float _dChgRange;
            private uint _voltRange;
            private float[] _currStepRange = new float[0];

            public byte SubDevID { get { return _subDevID; } set { _subDevID = value; } }
            public ushort ChlID { get { return _chlID; } set { _chlID = value; } }
            /// <summary>Charge current range.</summary>
            public float ChgRange { get { return _chgRange; } set { _chgRange = value; } }
            /// <summary>Discharge current range.</summary>
            public float DChgRange { get { return _dChgRange; } set { _dChgRange = value; } }
            public uint VoltRange { get { return _voltRange; } set { _voltRange = value; } }
            /// <summary>The current ranges a step can pick.</summary>
            public float[] CurrStepRange { get { return _currStepRange; } set { _currStepRange = value; } }
            public int CurrStepRangeCount { get { return _currStepRange.Length; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _subDevID);
                io.U16(ref _chlID);
                io.F32(ref _chgRange);
                io.F32(ref _dChgRange);
                io.U32(ref _voltRange);
                byte n = (byte)_currStepRange.Length;
                io.U8(ref n);
                if (io.IsReading)
                {
                    _currStepRange = new float[n];
                }
                for (int i = 0; i < n; i++)
                {
                    io.F32(ref _currStepRange[i]);
                }
            }
        }
    }

    /// <summary>
    /// Reply 32863 (request 95): the ranges of a unit's aux channels, in frames. Frame 1 starts
    /// the data, EndFlag 2 marks the last frame; the joined ListBuf of all frames holds
    /// <see cref="AuxChlInfo"/> rows back to back (see <see cref="DecodeAuxChl"/>).
    /// </summary>
    public class PacketGetAuxChlInfoResp : PacketResult
    {
        private ushort _frameIndex;
        private byte _endFlag;
        private byte[] _listBuf = new byte[0];

        public PacketGetAuxChlInfoResp()
            : base(0x8000 + 95)
        {
        }

        /// <summary>Number of this frame, 1 for the first.</summary>
        public ushort FrameIndex { get { return _frameIndex; } set { _frameIndex = value; } }
        /// <summary>2 on the last frame.</summary>
        public byte EndFlag { get { return _endFlag; } set { _endFlag = value; } }
        /// <summary>This frame's part of the rows.</summary>
        public byte[] ListBuf { get { return _listBuf; } set { _listBuf = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _frameIndex);
            io.U8(ref _endFlag);
            io.Rest(ref _listBuf);
        }

        /// <summary>
        /// The rows of the joined ListBuf of every frame.
        /// </summary>
        public List<AuxChlInfo> DecodeAuxChl(byte[] buf)
        {
            List<AuxChlInfo> list = new List<AuxChlInfo>();
            PacketIO io = new PacketIO(buf, buf.Length);
            while (io.Remaining > 0)
            {
                AuxChlInfo info = new AuxChlInfo();
                info.Fields(io);
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// Ranges of one aux channel.
        /// </summary>
        public class AuxChlInfo
        {
            private byte _devType;
            private ushort _devID;
            private byte _subDevID;
            private ushort _chlID;
            private ushort _auxChlID;
            private uint _voltRange;
            private uint _tempRange;
            private uint _irRange;

            public byte DevType { get { return _devType; } set { _devType = value; } }
            public ushort DevID { get { return _devID; } set { _devID = value; } }
            public byte SubDevID { get { return _subDevID; } set { _subDevID = value; } }
            /// <summary>Main channel ID.</summary>
            public ushort ChlID { get { return _chlID; } set { _chlID = value; } }
            public ushort AuxChlID { get { return _auxChlID; } set { _auxChlID = value; } }
            public uint VoltRange { get { return _voltRange; } set { _voltRange = value; } }
            public uint TempRange { get { return _tempRange; } set { _tempRange = value; } }
            public uint IrRange { get { return _irRange; } set { _irRange = value; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _devType);
                io.U16(ref _devID);
                io.U8(ref _subDevID);
                io.U16(ref _chlID);
                io.U16(ref _auxChlID);
                io.U32(ref _voltRange);
                io.U32(ref _tempRange);
                io.U32(ref _irRange);
            }
        }
    }

    /// <summary>
    /// Request 89: the channel view, one ChlType.type byte per real channel index.
    /// </summary>
    public class PacketGetChlView : Packet
    {
        public PacketGetChlView()
            : base(89)
        {
        }
    }

    /// <summary>
    /// Reply 32857 to <see cref="PacketGetChlView"/>.
    /// </summary>
    public class PacketGetChlViewResp : PacketResult
    {
        private byte[] _chlView = new byte[0];

        public PacketGetChlViewResp()
            : base(0x8000 + 89)
        {
        }

        /// <summary>One ChlType.type value per real channel index.</summary>
        public byte[] ChlView { get { return _chlView; } set { _chlView = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Blob(ref _chlView);
        }
    }
}
