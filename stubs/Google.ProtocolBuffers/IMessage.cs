// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System.IO;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Any built message, as packets carry it: its protobuf encoding.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Length of the encoding in bytes.
        /// </summary>
        int SerializedSize { get; }

        byte[] ToByteArray();

        void WriteTo(Stream output);
    }
}
