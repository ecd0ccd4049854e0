// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using Google.ProtocolBuffers;

namespace google.protobuf
{
    /// <summary>
    /// A float that may be absent: the field is unset, or holds this message (field 1 = value).
    /// </summary>
    public sealed class FloatValue : GeneratedMessage<FloatValue, FloatValue.Builder>
    {
        private float _value;

        public float Value => _value;

        protected override void Fields(FieldWalker w)
        {
            w.Float(1, ref _value);
        }

        public sealed class Builder : GeneratedBuilder<FloatValue, Builder>
        {
            public Builder SetValue(float value)
            {
                return Set(1, ref Edit()._value, value);
            }
        }
    }

    /// <summary>
    /// A uint32 that may be absent: the field is unset, or holds this message (field 1 = value).
    /// </summary>
    public sealed class UInt32Value : GeneratedMessage<UInt32Value, UInt32Value.Builder>
    {
        private uint _value;

        public uint Value => _value;

        protected override void Fields(FieldWalker w)
        {
            w.UInt32(1, ref _value);
        }

        public sealed class Builder : GeneratedBuilder<UInt32Value, Builder>
        {
            public Builder SetValue(uint value)
            {
                return Set(1, ref Edit()._value, value);
            }
        }
    }
}
