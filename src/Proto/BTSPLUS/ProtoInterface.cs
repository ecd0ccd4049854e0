using Google.ProtocolBuffers;

namespace BTSPLUS
{
    /// <summary>
    /// A message a Plus packet carries (the type of <see cref="PacketPlus.Proto"/>): every request,
    /// reply and push message of this namespace.
    /// </summary>
    public interface ProtoInterface : IMessage
    {
    }
}
