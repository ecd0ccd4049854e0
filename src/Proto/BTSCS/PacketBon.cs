using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Request 126: opens or closes one layer of a press bed. LayerNumCtrl holds the layer in the
    /// high nibble and open (1) or close (0) in bit 0.
    /// </summary>
    public class PacketBonCtrl74 : Packet
    {
        private byte _layerNumCtrl;

        public PacketBonCtrl74()
            : base(126)
        {
        }

        /// <summary>Layer (high nibble) and open flag (bit 0).</summary>
        public byte LayerNumCtrl { get { return _layerNumCtrl; } set { _layerNumCtrl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _layerNumCtrl);
        }
    }

    /// <summary>
    /// Reply 32894 to <see cref="PacketBonCtrl74"/>.
    /// </summary>
    public class PacketBonCtrl74Resp : PacketResult
    {
        public PacketBonCtrl74Resp()
            : base(0x8000 + 126)
        {
        }
    }

    /// <summary>
    /// Push 158: state of a 200 Ah needle bed (BTS78).
    /// </summary>
    public class PacketBonStatus78 : Packet
    {
        private uint _bonStatus;
        private int _pressure1;
        private int _pressure2;
        private int _pressure3;
        private int _pressure4;
        private int _pressure5;
        private int _pressure6;
        private uint _param;

        public PacketBonStatus78()
            : base(158)
        {
        }

        /// <summary>State bits of the bed.</summary>
        public uint BonStatus { get { return _bonStatus; } set { _bonStatus = value; } }
        public int Pressure1 { get { return _pressure1; } set { _pressure1 = value; } }
        public int Pressure2 { get { return _pressure2; } set { _pressure2 = value; } }
        public int Pressure3 { get { return _pressure3; } set { _pressure3 = value; } }
        public int Pressure4 { get { return _pressure4; } set { _pressure4 = value; } }
        public int Pressure5 { get { return _pressure5; } set { _pressure5 = value; } }
        public int Pressure6 { get { return _pressure6; } set { _pressure6 = value; } }
        /// <summary>Further state value.</summary>
        public uint Param { get { return _param; } set { _param = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _bonStatus);
            io.I32(ref _pressure1);
            io.I32(ref _pressure2);
            io.I32(ref _pressure3);
            io.I32(ref _pressure4);
            io.I32(ref _pressure5);
            io.I32(ref _pressure6);
            io.U32(ref _param);
        }
    }
}
