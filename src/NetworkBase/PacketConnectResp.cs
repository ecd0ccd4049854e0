namespace NetworkBase
{
    /// <summary>
    /// The login reply, code 128 (one-byte code); it names the device queue that holds the login.
    /// </summary>
    public class PacketConnectResp : Packet
    {
        public PacketConnectResp()
            : base(128, false)
        {
        }
    }
}
