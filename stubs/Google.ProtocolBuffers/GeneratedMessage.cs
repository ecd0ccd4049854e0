// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Base of every message; it gives the message its 2.x statics and encoding. A message is
    /// written by hand like this (<c>ProtocGetLogDataResp</c> and <c>ProtocGetLogData</c> in
    /// src/Proto/BTSCS are full examples):
    /// <code>
    /// public sealed class M : GeneratedMessage&lt;M, M.Builder&gt;
    /// {
    ///     private int _year;                                    // one private field per proto field
    ///     private ProtocTime _start;                            // message: null while unset
    ///     private ByteString _data = ByteString.Empty;          // string: = string.Empty
    ///     private readonly PopsicleList&lt;uint&gt; _ids = new PopsicleList&lt;uint&gt;();   // repeated
    ///
    ///     public int Year =&gt; _year;                             // getters; Has only where called
    ///     public bool HasYear =&gt; Has(1);
    ///     public ProtocTime Start =&gt; _start ?? ProtocTime.DefaultInstance;
    ///     public ByteString Data =&gt; _data;
    ///     public IList&lt;uint&gt; IdsList =&gt; _ids;                  // read-only once built
    ///     public int IdsCount =&gt; _ids.Count;
    ///
    ///     protected override void Fields(FieldWalker w)        // the ONE list: encodes and decodes
    ///     {
    ///         w.Int32(1, ref _year); w.Message(2, ref _start); w.Bytes(3, ref _data); w.UInt32(4, _ids);
    ///     }
    ///
    ///     public static class Types { public enum Kind { A = 0, B = 1 } }   // nested enums
    ///
    ///     public sealed class Builder : GeneratedBuilder&lt;M, Builder&gt;
    ///     {
    ///         public Builder SetYear(int value) { return Set(1, ref Edit()._year, value); }
    ///         public ProtocTime Start { get { return Peek().Start; } set { Set(2, ref Edit()._start, value); } }
    ///         public IList&lt;uint&gt; IdsList =&gt; Edit()._ids;
    ///         public int IdsCount =&gt; Peek()._ids.Count;
    ///         public Builder AddIds(uint value) { return Add(Edit()._ids, value); }
    ///         public Builder AddRangeIds(IEnumerable&lt;uint&gt; values) { return AddRange(Edit()._ids, values); }
    ///     }
    /// }
    /// </code>
    /// The field number in <c>Has</c> and <c>Set</c> is the one in <c>Fields</c>. Kinds: Int32,
    /// UInt32, Int64, UInt64, Bool, Float, Double, String, Bytes, Enum, Message; passing a
    /// PopsicleList instead of a ref makes the field repeated (Int32, UInt32, Float, String, Bytes
    /// and Message so far). Give a message only the members its callers use.
    /// </summary>
    public abstract class GeneratedMessage<TMessage, TBuilder> : AbstractMessage
        where TMessage : GeneratedMessage<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        private static readonly TMessage _defaultInstance = Parse<TMessage>(new byte[0]);

        /// <summary>
        /// The message with no field set; also what an unset message field reads as.
        /// </summary>
        public static TMessage DefaultInstance
        {
            get { return _defaultInstance; }
        }

        /// <summary>
        /// A builder for a new message.
        /// </summary>
        public static TBuilder CreateBuilder()
        {
            return new TBuilder();
        }

        /// <summary>
        /// Decodes a message; fields it does not list are skipped.
        /// </summary>
        public static TMessage ParseFrom(byte[] data)
        {
            return Parse<TMessage>(data);
        }

        /// <summary>
        /// A builder that starts from this message's fields; this message itself never changes.
        /// </summary>
        public TBuilder ToBuilder()
        {
            TBuilder builder = new TBuilder();
            builder.StartFrom((TMessage)this);
            return builder;
        }

        /// <summary>
        /// An unfrozen copy, for a builder to change.
        /// </summary>
        internal TMessage Copy()
        {
            TMessage copy = new TMessage();
            copy.Decode(Encoded());
            return copy;
        }
    }
}
