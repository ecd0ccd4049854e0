namespace BTSCS
{
    /// <summary>
    /// Base of the classic protocol's packets: the frame of <see cref="NetworkBase.Packet"/>, with
    /// the unit after the device.
    /// </summary>
    public abstract class Packet : NetworkBase.Packet
    {
        private byte _unitID;

        protected Packet(ushort code, bool isEx = true)
            : base(code, isEx)
        {
        }

        public byte UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        protected override void Fields(NetworkBase.PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _unitID);
        }
    }
}
