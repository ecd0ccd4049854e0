// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// An immutable run of bytes: the value of a protobuf bytes field.
    /// </summary>
    public sealed class ByteString : IEnumerable<byte>
    {
        private static readonly ByteString _empty = new ByteString(new byte[0]);

        private readonly byte[] _bytes;

        private ByteString(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// No bytes: what an unset bytes field reads as.
        /// </summary>
        public static ByteString Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// A copy of the given bytes.
        /// </summary>
        public static ByteString CopyFrom(byte[] bytes)
        {
            return new ByteString((byte[])bytes.Clone());
        }

        /// <summary>
        /// The UTF-8 bytes of the text.
        /// </summary>
        public static ByteString CopyFromUtf8(string text)
        {
            return new ByteString(Encoding.UTF8.GetBytes(text));
        }

        public byte[] ToByteArray()
        {
            return (byte[])_bytes.Clone();
        }

        /// <summary>
        /// The bytes read as UTF-8 text.
        /// </summary>
        public string ToStringUtf8()
        {
            return Encoding.UTF8.GetString(_bytes);
        }

        /// <summary>
        /// Walks the bytes in order.
        /// </summary>
        public IEnumerator<byte> GetEnumerator()
        {
            return ((IEnumerable<byte>)_bytes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Access without copying: the array is shared, so it must not change afterwards.
        /// </summary>
        public static class Unsafe
        {
            /// <summary>
            /// Wraps the array itself.
            /// </summary>
            public static ByteString FromBytes(byte[] bytes)
            {
                return new ByteString(bytes);
            }

            /// <summary>
            /// The array inside the ByteString itself.
            /// </summary>
            public static byte[] GetBuffer(ByteString bytes)
            {
                return bytes._bytes;
            }
        }
    }
}
