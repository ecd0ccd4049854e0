using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// One channel of a combined ("super map") device: the combined address, and the real
    /// channel it stands for on a device of type DevType.
    /// </summary>
    public class CombMap
    {
        private byte _devType;
        private ushort _combDevID;
        private byte _combUnitID;
        private ushort _combChlID;
        private ushort _realDevID;
        private byte _realUnitID;
        private ushort _realChlID;

        /// <summary>Type of the real device.</summary>
        public byte DevType { get { return _devType; } set { _devType = value; } }
        public ushort CombDevID { get { return _combDevID; } set { _combDevID = value; } }
        public byte CombUnitID { get { return _combUnitID; } set { _combUnitID = value; } }
        public ushort CombChlID { get { return _combChlID; } set { _combChlID = value; } }
        public ushort RealDevID { get { return _realDevID; } set { _realDevID = value; } }
        public byte RealUnitID { get { return _realUnitID; } set { _realUnitID = value; } }
        public ushort RealChlID { get { return _realChlID; } set { _realChlID = value; } }

        /// <summary>A copy of this entry.</summary>
        public CombMap Clone()
        {
            return (CombMap)MemberwiseClone();
        }

        public void Fields(PacketIO io)
        {
            io.U8(ref _devType);
            io.U16(ref _combDevID);
            io.U8(ref _combUnitID);
            io.U16(ref _combChlID);
            io.U16(ref _realDevID);
            io.U8(ref _realUnitID);
            io.U16(ref _realChlID);
        }
    }

    /// <summary>
    /// Request 103: the combined devices built on devices of type DevType.
    /// </summary>
    public class PacketGetAllCombDev : Packet
    {
        public PacketGetAllCombDev()
            : base(103)
        {
        }
    }

    /// <summary>
    /// Reply 32871 to <see cref="PacketGetAllCombDev"/>: the combined device IDs.
    /// </summary>
    public class PacketGetAllCombDevResp : PacketResult
    {
        private List<ushort> _listDevID = new List<ushort>();

        public PacketGetAllCombDevResp()
            : base(0x8000 + 103)
        {
        }

        /// <summary>The combined device IDs.</summary>
        public List<ushort> ListDevID { get { return _listDevID; } set { _listDevID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            PacketWalk.U16List(io, _listDevID);
        }
    }

    /// <summary>
    /// Request 101: the map of the combined devices in ListDevID, built on type DevType.
    /// </summary>
    public class PacketGetCombMap : Packet
    {
        private List<byte> _listDevID = new List<byte>();

        public PacketGetCombMap()
            : base(101)
        {
        }

        /// <summary>The combined device IDs.</summary>
        public List<byte> ListDevID { get { return _listDevID; } set { _listDevID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            PacketWalk.ByteList(io, _listDevID);
        }
    }

    /// <summary>
    /// Base of the packets that carry a combined device's map; DevID is the combined device.
    /// </summary>
    public abstract class PacketCombMapList : Packet
    {
        private List<CombMap> _listCombMap = new List<CombMap>();

        protected PacketCombMapList(ushort code)
            : base(code)
        {
        }

        /// <summary>The combined device's channels.</summary>
        public List<CombMap> ListCombMap { get { return _listCombMap; } set { _listCombMap = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listCombMap, () => new CombMap(), (w, m) => m.Fields(w));
        }
    }

    /// <summary>
    /// Reply 32869 to <see cref="PacketGetCombMap"/>: the map, then the result.
    /// </summary>
    public class PacketGetCombMapResp : PacketCombMapList, IPacketResult
    {
        private uint _result;

        public PacketGetCombMapResp()
            : base(0x8000 + 101)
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
    /// Request 100: sets the map of the combined device DevID.
    /// </summary>
    public class PacketSetCombMap : PacketCombMapList
    {
        public PacketSetCombMap()
            : base(100)
        {
        }
    }

    /// <summary>
    /// Reply 32868 to <see cref="PacketSetCombMap"/>.
    /// </summary>
    public class PacketSetCombMapResp : PacketResult
    {
        public PacketSetCombMapResp()
            : base(0x8000 + 100)
        {
        }
    }

    /// <summary>
    /// Request 102: deletes these channels from the combined device DevID.
    /// </summary>
    public class PacketDelCombMap : PacketCombMapList
    {
        public PacketDelCombMap()
            : base(102)
        {
        }
    }

    /// <summary>
    /// Reply 32870 to <see cref="PacketDelCombMap"/>.
    /// </summary>
    public class PacketDelCombMapResp : PacketResult
    {
        public PacketDelCombMapResp()
            : base(0x8000 + 102)
        {
        }
    }
}
