// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System.Collections.Generic;
using System.IO;
using PB = Google.Protobuf;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// What every message shares whatever its type: which fields are present, and the encoding and
    /// decoding that walk the message's one field list. Messages derive from
    /// <see cref="GeneratedMessage{TMessage, TBuilder}"/>, which says how to write one.
    /// </summary>
    public abstract class AbstractMessage : IMessage
    {
        private readonly HashSet<int> _present = new HashSet<int>();
        private bool _frozen;
        private byte[] _encoded;

        /// <summary>
        /// The message's one field list: one call on the walker per field, in field-number
        /// order. It both encodes and decodes the message. A message with no fields (a reply
        /// whose result travels in its packet's header) keeps this default.
        /// </summary>
        protected virtual void Fields(FieldWalker w)
        {
            // No fields to walk.
        }

        /// <summary>
        /// True if the field was set by a builder or came in on the wire.
        /// </summary>
        protected internal bool Has(int field)
        {
            return _present.Contains(field);
        }

        internal void SetPresent(int field)
        {
            _present.Add(field);
        }

        /// <summary>
        /// Length of the encoding in bytes.
        /// </summary>
        public int SerializedSize
        {
            get { return Encoded().Length; }
        }

        /// <summary>
        /// The protobuf encoding of the present fields.
        /// </summary>
        public byte[] ToByteArray()
        {
            return (byte[])Encoded().Clone();
        }

        public void WriteTo(Stream output)
        {
            byte[] data = Encoded();
            output.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The encoding itself (not a copy); kept once the message is frozen, as it cannot change.
        /// </summary>
        internal byte[] Encoded()
        {
            if (_encoded != null)
            {
                return _encoded;
            }
            MemoryStream stream = new MemoryStream();
            using (PB.CodedOutputStream output = new PB.CodedOutputStream(stream, true))
            {
                Fields(new FieldWalker(this, output));
            }
            byte[] data = stream.ToArray();
            if (_frozen)
            {
                _encoded = data;
            }
            return data;
        }

        /// <summary>
        /// Freezes the message: its repeated fields turn read-only. Built and parsed messages are
        /// frozen; only the message inside a builder is not.
        /// </summary>
        internal void Freeze()
        {
            if (!_frozen)
            {
                Fields(new FieldWalker(this));
                _frozen = true;
            }
        }

        /// <summary>
        /// A new frozen message of type T decoded from data.
        /// </summary>
        internal static T Parse<T>(byte[] data) where T : AbstractMessage, new()
        {
            T message = new T();
            message.Decode(data);
            message.Freeze();
            return message;
        }

        /// <summary>
        /// Fills the fields from data.
        /// </summary>
        internal void Decode(byte[] data)
        {
            Fields(new FieldWalker(this, data));
        }
    }
}
