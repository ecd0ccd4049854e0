using System.Collections.Generic;
using Common.Nda;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Base of the version and serial-number requests that name a channel and a test: the
    /// reply comes back with the same ChlID and TestID, so that the caller can match it (TestID 0
    /// asks for the device itself).
    /// </summary>
    public abstract class PacketChlTest : Packet
    {
        private byte _chlID;
        private uint _testID;

        protected PacketChlTest(ushort code)
            : base(code)
        {
        }

        public byte ChlID { get { return _chlID; } set { _chlID = value; } }
        /// <summary>Test ID; 0 for the device itself.</summary>
        public uint TestID { get { return _testID; } set { _testID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _chlID);
            io.U32(ref _testID);
        }
    }

    /// <summary>
    /// Base of the replies to a <see cref="PacketChlTest"/>.
    /// </summary>
    public abstract class PacketChlTestResp : PacketResult
    {
        private byte _chlID;
        private uint _testID;

        protected PacketChlTestResp(ushort code)
            : base(code)
        {
        }

        public byte ChlID { get { return _chlID; } set { _chlID = value; } }
        public uint TestID { get { return _testID; } set { _testID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _chlID);
            io.U32(ref _testID);
        }
    }

    /// <summary>
    /// Request 180: versions of the server, the main unit and the sub units.
    /// </summary>
    public class PacketGetVersionInfo : PacketChlTest
    {
        public PacketGetVersionInfo()
            : base(180)
        {
        }
    }

    /// <summary>
    /// Reply 32948 to <see cref="PacketGetVersionInfo"/>. The version texts are zero-padded.
    /// </summary>
    public class PacketGetVersionInfoResp : PacketChlTestResp
    {
        private List<byte> _listZwjFunc = new List<byte>();
        private byte[] _serverVer;
        private byte[] _curServerVer;
        private byte[] _zwjVer;
        private byte[] _zwjSn;
        private byte[] _mainXwjVer;
        private List<AuxXwjVersion> _listAuxXwjVersion = new List<AuxXwjVersion>();

        public PacketGetVersionInfoResp()
            : base(0x8000 + 180)
        {
        }

        /// <summary>Function bits of the main unit.</summary>
        public List<byte> ListZwjFunc { get { return _listZwjFunc; } set { _listZwjFunc = value; } }
        /// <summary>Server version, 50 bytes.</summary>
        public byte[] ServerVer { get { return _serverVer; } set { _serverVer = value; } }
        /// <summary>Running server version, 50 bytes.</summary>
        public byte[] CurServerVer { get { return _curServerVer; } set { _curServerVer = value; } }
        /// <summary>Main unit version, 30 bytes.</summary>
        public byte[] ZwjVer { get { return _zwjVer; } set { _zwjVer = value; } }
        /// <summary>Main unit serial number, 32 bytes.</summary>
        public byte[] ZwjSn { get { return _zwjSn; } set { _zwjSn = value; } }
        /// <summary>Main sub unit version, 30 bytes.</summary>
        public byte[] MainXwjVer { get { return _mainXwjVer; } set { _mainXwjVer = value; } }
        /// <summary>Versions of the aux sub units.</summary>
        public List<AuxXwjVersion> ListAuxXwjVersion
        {
            get { return _listAuxXwjVersion; }
            set { _listAuxXwjVersion = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            PacketWalk.ByteList(io, _listZwjFunc);
            io.Bytes(ref _serverVer, 50);
            io.Bytes(ref _curServerVer, 50);
            io.Bytes(ref _zwjVer, 30);
            io.Bytes(ref _zwjSn, 32);
            io.Bytes(ref _mainXwjVer, 30);
            io.Items(_listAuxXwjVersion, () => new AuxXwjVersion(), (w, v) => v.Fields(w));
        }

        /// <summary>
        /// Version of one aux sub unit.
        /// </summary>
        public class AuxXwjVersion
        {
            private byte _xwjID;
            private byte[] _version;

            /// <summary>Sub unit ID.</summary>
            public byte XwjID { get { return _xwjID; } set { _xwjID = value; } }
            /// <summary>Version, 30 bytes.</summary>
            public byte[] Version { get { return _version; } set { _version = value; } }

            public void Fields(PacketIO io)
            {
                io.U8(ref _xwjID);
                io.Bytes(ref _version, 30);
            }
        }
    }

    /// <summary>
    /// Request 194: the main unit's serial-number record.
    /// </summary>
    public class PacketGetZwjSnEx : PacketChlTest
    {
        public PacketGetZwjSnEx()
            : base(194)
        {
        }
    }

    /// <summary>
    /// Reply 32962 to <see cref="PacketGetZwjSnEx"/>.
    /// </summary>
    public class PacketGetZwjSnExResp : PacketChlTestResp
    {
        private ZwjSnInfo _zwjSn = new ZwjSnInfo();

        public PacketGetZwjSnExResp()
            : base(0x8000 + 194)
        {
        }

        /// <summary>The record.</summary>
        public ZwjSnInfo ZwjSn { get { return _zwjSn; } set { _zwjSn = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            _zwjSn.Fields(io);
        }

        /// <summary>
        /// Serial-number record of a main unit.
        /// </summary>
        public class ZwjSnInfo
        {
            private byte[] _guid;
            private NdaDefine.SYSTEMTIME _guidTime;
            private byte[] _sn;
            private NdaDefine.SYSTEMTIME _productionTime;
            private uint _cnp;
            private NdaDefine.SYSTEMTIME _cnpTime;
            private byte _cnpLanguate;
            private byte _compatibility;

            /// <summary>Unit GUID, 16 bytes.</summary>
            public byte[] Guid { get { return _guid; } set { _guid = value; } }
            /// <summary>When the GUID was given.</summary>
            public NdaDefine.SYSTEMTIME GuidTime { get { return _guidTime; } set { _guidTime = value; } }
            /// <summary>Serial number, 32 bytes.</summary>
            public byte[] SN { get { return _sn; } set { _sn = value; } }
            /// <summary>When the unit was made.</summary>
            public NdaDefine.SYSTEMTIME ProductionTime { get { return _productionTime; } set { _productionTime = value; } }
            /// <summary>Customer code.</summary>
            public uint Cnp { get { return _cnp; } set { _cnp = value; } }
            /// <summary>When the customer code was set.</summary>
            public NdaDefine.SYSTEMTIME CnpTime { get { return _cnpTime; } set { _cnpTime = value; } }
            /// <summary>Customer language.</summary>
            public byte CnpLanguate { get { return _cnpLanguate; } set { _cnpLanguate = value; } }
            public byte Compatibility { get { return _compatibility; } set { _compatibility = value; } }

            public void Fields(PacketIO io)
            {
                io.Bytes(ref _guid, 16);
                PacketWalk.Time(io, ref _guidTime);
                io.Bytes(ref _sn, 32);
                PacketWalk.Time(io, ref _productionTime);
                io.U32(ref _cnp);
                PacketWalk.Time(io, ref _cnpTime);
                io.U8(ref _cnpLanguate);
                io.U8(ref _compatibility);
            }
        }
    }

    /// <summary>
    /// Request 195: the serial-number records of the sub units.
    /// </summary>
    public class PacketGetXwjSn : PacketChlTest
    {
        public PacketGetXwjSn()
            : base(195)
        {
        }
    }

    /// <summary>
    /// Reply 32963 to <see cref="PacketGetXwjSn"/>.
    /// </summary>
    public class PacketGetXwjSnResp : PacketChlTestResp
    {
        private List<XwjSn> _listXwjSn = new List<XwjSn>();

        public PacketGetXwjSnResp()
            : base(0x8000 + 195)
        {
        }

        /// <summary>One record per sub unit.</summary>
        public List<XwjSn> ListXwjSn { get { return _listXwjSn; } set { _listXwjSn = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listXwjSn, () => new XwjSn(), (w, x) => x.Fields(w));
        }

        /// <summary>
        /// Serial-number record of a sub unit.
        /// </summary>
        public class XwjSn
        {
            private int _xwjID;
            private byte[] _guid;
            private NdaDefine.SYSTEMTIME _guidTime;
            private byte[] _sn;
            private NdaDefine.SYSTEMTIME _productionTime;
            private NdaDefine.SYSTEMTIME _effectiveUserOf;
            private uint _xwjFuncTion;
            private uint _kbChangeCount;
            private NdaDefine.SYSTEMTIME _firstCaliTime;
            private NdaDefine.SYSTEMTIME _latestCaliTime;
            private uint _latestCaliSoftWareVer;
            private uint _latestCaliToolingVer;
            private byte _latestCaliWorker;
            private uint _cnp;
            private NdaDefine.SYSTEMTIME _cnpTime;

            /// <summary>Sub unit ID, from 0.</summary>
            public int XwjID { get { return _xwjID; } set { _xwjID = value; } }
            /// <summary>Unit GUID, 16 bytes.</summary>
            public byte[] Guid { get { return _guid; } set { _guid = value; } }
            /// <summary>When the GUID was given.</summary>
            public NdaDefine.SYSTEMTIME GuidTime { get { return _guidTime; } set { _guidTime = value; } }
            /// <summary>Serial number, 13 bytes.</summary>
            public byte[] SN { get { return _sn; } set { _sn = value; } }
            /// <summary>When the unit was made.</summary>
            public NdaDefine.SYSTEMTIME ProductionTime { get { return _productionTime; } set { _productionTime = value; } }
            /// <summary>End of the term of use.</summary>
            public NdaDefine.SYSTEMTIME EffectiveUserOf { get { return _effectiveUserOf; } set { _effectiveUserOf = value; } }
            /// <summary>Function bits; bit 31 set: the unit speaks English.</summary>
            public uint XwjFuncTion { get { return _xwjFuncTion; } set { _xwjFuncTion = value; } }
            /// <summary>How often the K/B table was changed.</summary>
            public uint KbChangeCount { get { return _kbChangeCount; } set { _kbChangeCount = value; } }
            public NdaDefine.SYSTEMTIME FirstCaliTime { get { return _firstCaliTime; } set { _firstCaliTime = value; } }
            public NdaDefine.SYSTEMTIME LatestCaliTime { get { return _latestCaliTime; } set { _latestCaliTime = value; } }
            /// <summary>Software version of the latest calibration.</summary>
            public uint LatestCaliSoftWareVer { get { return _latestCaliSoftWareVer; } set { _latestCaliSoftWareVer = value; } }
            /// <summary>Fixture version of the latest calibration.</summary>
            public uint LatestCaliToolingVer { get { return _latestCaliToolingVer; } set { _latestCaliToolingVer = value; } }
            /// <summary>Operator of the latest calibration.</summary>
            public byte LatestCaliWorker { get { return _latestCaliWorker; } set { _latestCaliWorker = value; } }
            /// <summary>Customer code.</summary>
            public uint Cnp { get { return _cnp; } set { _cnp = value; } }
            /// <summary>When the customer code was set.</summary>
            public NdaDefine.SYSTEMTIME CnpTime { get { return _cnpTime; } set { _cnpTime = value; } }

            public void Fields(PacketIO io)
            {
                io.I32(ref _xwjID);
                io.Bytes(ref _guid, 16);
                PacketWalk.Time(io, ref _guidTime);
                io.Bytes(ref _sn, 13);
                PacketWalk.Time(io, ref _productionTime);
                PacketWalk.Time(io, ref _effectiveUserOf);
                io.U32(ref _xwjFuncTion);
                io.U32(ref _kbChangeCount);
                PacketWalk.Time(io, ref _firstCaliTime);
                PacketWalk.Time(io, ref _latestCaliTime);
                io.U32(ref _latestCaliSoftWareVer);
                io.U32(ref _latestCaliToolingVer);
                io.U8(ref _latestCaliWorker);
                io.U32(ref _cnp);
                PacketWalk.Time(io, ref _cnpTime);
            }
        }
    }

    /// <summary>
    /// Request 83: the main unit's IP addresses.
    /// </summary>
    public class PacketGetIP : Packet
    {
        public PacketGetIP()
            : base(83)
        {
        }
    }

    /// <summary>
    /// Reply 32851 to <see cref="PacketGetIP"/>.
    /// </summary>
    public class PacketGetIPResp : PacketResult
    {
        private List<IPInfo> _listIP = new List<IPInfo>();

        public PacketGetIPResp()
            : base(0x8000 + 83)
        {
        }

        /// <summary>The addresses, the main one first.</summary>
        public List<IPInfo> ListIP { get { return _listIP; } set { _listIP = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listIP, () => new IPInfo(), (w, i) => i.Fields(w));
        }

        /// <summary>
        /// One IPv4 address, its first part in the lowest byte.
        /// </summary>
        public class IPInfo
        {
            private uint _ip1;

            /// <summary>The address.</summary>
            public uint Ip1 { get { return _ip1; } set { _ip1 = value; } }

            public void Fields(PacketIO io)
            {
                io.U32(ref _ip1);
            }
        }
    }

    /// <summary>
    /// Request 16: the main unit's serial number.
    /// </summary>
    public class PacketGetZwjSn : Packet
    {
        public PacketGetZwjSn()
            : base(16)
        {
        }
    }

    /// <summary>
    /// Reply 32784 to <see cref="PacketGetZwjSn"/>.
    /// </summary>
    public class PacketGetZwjSnResp : PacketResult
    {
        private byte[] _sn;

        public PacketGetZwjSnResp()
            : base(0x8000 + 16)
        {
        }

        /// <summary>Serial number, 32 bytes, zero-padded.</summary>
        public byte[] SN { get { return _sn; } set { _sn = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Bytes(ref _sn, 32);
        }
    }

    /// <summary>
    /// Base of the version replies.
    /// </summary>
    public abstract class PacketVerResp : PacketResult
    {
        private byte[] _ver;

        protected PacketVerResp(ushort code)
            : base(code)
        {
        }

        /// <summary>Version, 30 bytes, zero-padded.</summary>
        public byte[] Ver { get { return _ver; } set { _ver = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Bytes(ref _ver, 30);
        }
    }

    /// <summary>
    /// Request 84: the main unit's version.
    /// </summary>
    public class PacketGetZwjVer : Packet
    {
        public PacketGetZwjVer()
            : base(84)
        {
        }
    }

    /// <summary>
    /// Reply 32852 to <see cref="PacketGetZwjVer"/>.
    /// </summary>
    public class PacketGetZwjVerResp : PacketVerResp
    {
        public PacketGetZwjVerResp()
            : base(0x8000 + 84)
        {
        }
    }

    /// <summary>
    /// Request 133: the version of the sub unit UnitID.
    /// </summary>
    public class PacketGetXwjVer : Packet
    {
        public PacketGetXwjVer()
            : base(133)
        {
        }
    }

    /// <summary>
    /// Reply 32901 to <see cref="PacketGetXwjVer"/>; UnitID is the sub unit.
    /// </summary>
    public class PacketGetXwjVerResp : PacketVerResp
    {
        public PacketGetXwjVerResp()
            : base(0x8000 + 133)
        {
        }
    }
}
