/*
 * Login request that adds the client type (one byte) and version (a ushort) to the base packet's
 * fields.
 */
namespace BTSCS
{
    /// <summary>
    /// Login: the client's type and version. A one-byte code, answered by code 128.
    /// </summary>
    public class PacketConnect : Packet
    {
        private byte _clientType;
        private ushort _version;

        public PacketConnect()
            : base(0, false)
        {
        }

        public byte ClientType
        {
            get { return _clientType; }
            set { _clientType = value; }
        }

        public ushort Version
        {
            get { return _version; }
            set { _version = value; }
        }

        protected override void Fields(NetworkBase.PacketIO io)
        {
            base.Fields(io);
            // One walk both reads and writes, so this order is the wire order: base fields, type,
            // then version.
            io.U8(ref _clientType);
            io.U16(ref _version);
        }
    }
}
