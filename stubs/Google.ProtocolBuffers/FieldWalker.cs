// Stand-in for the protobuf 2.x runtime (protobuf-csharp-port), which no registry serves; the wire
// format is handed on to the served Google.Protobuf package.
using System;
using System.Collections.Generic;
using System.Text;
using Google.ProtocolBuffers.Collections;
using PB = Google.Protobuf;
using WireType = Google.Protobuf.WireFormat.WireType;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Walks the one field list of a message (its <c>Fields</c> override) in one of three ways:
    /// writing the present fields with Google.Protobuf's CodedOutputStream, filling the fields
    /// from the values read off the wire, or freezing the repeated fields. Each call names the
    /// field number and the field; a list overload is the repeated form of the same kind.
    /// Repeated numbers are written packed and read packed or not; unknown fields are skipped,
    /// and of a singular field sent twice the last one counts.
    /// </summary>
    public sealed class FieldWalker
    {
        private enum Mode
        {
            Write,
            Read,
            Freeze
        }

        private readonly Mode _mode;
        private readonly AbstractMessage _message;
        private readonly PB.CodedOutputStream _output;
        private readonly Dictionary<int, List<RawValue>> _input;

        internal FieldWalker(AbstractMessage message, PB.CodedOutputStream output)
        {
            _mode = Mode.Write;
            _message = message;
            _output = output;
        }

        internal FieldWalker(AbstractMessage message, byte[] data)
        {
            _mode = Mode.Read;
            _message = message;
            _input = ReadRaw(data);
        }

        internal FieldWalker(AbstractMessage message)
        {
            _mode = Mode.Freeze;
            _message = message;
        }

        /// <summary>int32 (varint).</summary>
        public void Int32(int field, ref int value) => One(field, ref value, Codecs.Int32);

        /// <summary>repeated int32.</summary>
        public void Int32(int field, PopsicleList<int> list) => Many(field, list, Codecs.Int32);

        /// <summary>uint32 (varint).</summary>
        public void UInt32(int field, ref uint value) => One(field, ref value, Codecs.UInt32);

        /// <summary>repeated uint32.</summary>
        public void UInt32(int field, PopsicleList<uint> list) => Many(field, list, Codecs.UInt32);

        /// <summary>int64 (varint).</summary>
        public void Int64(int field, ref long value) => One(field, ref value, Codecs.Int64);

        /// <summary>uint64 (varint).</summary>
        public void UInt64(int field, ref ulong value) => One(field, ref value, Codecs.UInt64);

        /// <summary>bool (varint).</summary>
        public void Bool(int field, ref bool value) => One(field, ref value, Codecs.Bool);

        /// <summary>float (fixed32).</summary>
        public void Float(int field, ref float value) => One(field, ref value, Codecs.Float);

        /// <summary>repeated float.</summary>
        public void Float(int field, PopsicleList<float> list) => Many(field, list, Codecs.Float);

        /// <summary>double (fixed64).</summary>
        public void Double(int field, ref double value) => One(field, ref value, Codecs.Double);

        /// <summary>string (UTF-8).</summary>
        public void String(int field, ref string value) => One(field, ref value, Codecs.String);

        /// <summary>repeated string.</summary>
        public void String(int field, PopsicleList<string> list) => Many(field, list, Codecs.String);

        /// <summary>bytes.</summary>
        public void Bytes(int field, ref ByteString value) => One(field, ref value, Codecs.Bytes);

        /// <summary>repeated bytes.</summary>
        public void Bytes(int field, PopsicleList<ByteString> list) => Many(field, list, Codecs.Bytes);

        /// <summary>enum (varint of its number).</summary>
        public void Enum<T>(int field, ref T value) where T : struct, System.Enum
        {
            One(field, ref value, EnumCodec<T>.Codec);
        }

        /// <summary>nested message.</summary>
        public void Message<T>(int field, ref T value) where T : AbstractMessage, new()
        {
            One(field, ref value, MessageCodec<T>.Codec);
        }

        /// <summary>repeated nested message.</summary>
        public void Message<T>(int field, PopsicleList<T> list) where T : AbstractMessage, new()
        {
            Many(field, list, MessageCodec<T>.Codec);
        }

        private void One<T>(int field, ref T value, Codec<T> codec)
        {
            if (_mode == Mode.Write && _message.Has(field))
            {
                _output.WriteTag(field, codec.Wire);
                codec.Write(_output, value);
            }
            else if (_mode == Mode.Read && _input.TryGetValue(field, out List<RawValue> raws))
            {
                bool found = false;
                foreach (RawValue raw in raws)
                {
                    if (raw.Wire == codec.Wire)
                    {
                        // In this stub, a singular field sent twice keeps only its last copy,
                        // nested messages included. Protobuf instead merges repeated copies of an
                        // embedded message field by field rather than replacing them.
                        value = codec.Read(raw);
                        found = true;
                    }
                }
                if (found)
                {
                    _message.SetPresent(field);
                }
            }
        }

        private void Many<T>(int field, PopsicleList<T> list, Codec<T> codec)
        {
            if (_mode == Mode.Freeze)
            {
                list.MakeReadOnly();
            }
            else if (_mode == Mode.Write && list.Count > 0)
            {
                // This stub writes every numeric repeated field packed, as one length-delimited
                // entry. Protobuf-csharp-port packs a repeated field only when its .proto declares
                // it packed; otherwise it writes one tagged entry per element.
                if (codec.Packable)
                {
                    int size = 0;
                    foreach (T item in list)
                    {
                        size += codec.Size(item);
                    }
                    _output.WriteTag(field, WireType.LengthDelimited);
                    _output.WriteLength(size);
                    foreach (T item in list)
                    {
                        codec.Write(_output, item);
                    }
                    return;
                }
                foreach (T item in list)
                {
                    _output.WriteTag(field, codec.Wire);
                    codec.Write(_output, item);
                }
            }
            else if (_mode == Mode.Read && _input.TryGetValue(field, out List<RawValue> raws))
            {
                foreach (RawValue raw in raws)
                {
                    if (raw.Wire == codec.Wire)
                    {
                        list.Add(codec.Read(raw));
                    }
                    else if (codec.Packable && raw.Wire == WireType.LengthDelimited)
                    {
                        PB.CodedInputStream packed = new PB.CodedInputStream(raw.Data);
                        while (!packed.IsAtEnd)
                        {
                            list.Add(codec.FromBits(ReadBits(packed, codec.Wire)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole input into raw values by field number, in wire order; groups are
        /// skipped.
        /// </summary>
        private static Dictionary<int, List<RawValue>> ReadRaw(byte[] data)
        {
            Dictionary<int, List<RawValue>> fields = new Dictionary<int, List<RawValue>>();
            PB.CodedInputStream input = new PB.CodedInputStream(data);
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                WireType wire = PB.WireFormat.GetTagWireType(tag);
                RawValue raw;
                if (wire == WireType.LengthDelimited)
                {
                    raw = new RawValue(wire, 0, input.ReadBytes().ToByteArray());
                }
                else if (wire == WireType.Varint || wire == WireType.Fixed32 || wire == WireType.Fixed64)
                {
                    raw = new RawValue(wire, ReadBits(input, wire), null);
                }
                else
                {
                    // This stub drops groups, and also any field number that no Fields call names.
                    // Protobuf-csharp-port keeps such unknown fields with the message and writes
                    // them out again when the message is serialized.
                    input.SkipLastField();
                    continue;
                }
                int field = PB.WireFormat.GetTagFieldNumber(tag);
                if (!fields.TryGetValue(field, out List<RawValue> list))
                {
                    list = new List<RawValue>();
                    fields.Add(field, list);
                }
                list.Add(raw);
            }
            return fields;
        }

        private static ulong ReadBits(PB.CodedInputStream input, WireType wire)
        {
            switch (wire)
            {
                case WireType.Fixed32:
                    return input.ReadFixed32();
                case WireType.Fixed64:
                    return input.ReadFixed64();
                default:
                    return input.ReadUInt64();
            }
        }

        /// <summary>
        /// One field as read off the wire: the bits of a number, or the bytes of a
        /// length-delimited value.
        /// </summary>
        private readonly struct RawValue
        {
            public readonly WireType Wire;
            public readonly ulong Bits;
            public readonly byte[] Data;

            public RawValue(WireType wire, ulong bits, byte[] data)
            {
                Wire = wire;
                Bits = bits;
                Data = data;
            }
        }

        /// <summary>
        /// How one kind of value goes on the wire: a number as varint, fixed32 or fixed64 bits
        /// (packable), anything else as length-delimited bytes.
        /// </summary>
        private sealed class Codec<T>
        {
            public readonly WireType Wire;
            public readonly Func<T, ulong> ToBits;
            public readonly Func<ulong, T> FromBits;
            public readonly Func<T, byte[]> ToData;
            public readonly Func<byte[], T> FromData;

            public Codec(WireType wire, Func<T, ulong> toBits, Func<ulong, T> fromBits)
            {
                Wire = wire;
                ToBits = toBits;
                FromBits = fromBits;
            }

            public Codec(Func<T, byte[]> toData, Func<byte[], T> fromData)
            {
                Wire = WireType.LengthDelimited;
                ToData = toData;
                FromData = fromData;
            }

            public bool Packable
            {
                get { return Wire != WireType.LengthDelimited; }
            }

            public T Read(RawValue raw)
            {
                return Packable ? FromBits(raw.Bits) : FromData(raw.Data);
            }

            public int Size(T value)
            {
                switch (Wire)
                {
                    case WireType.Fixed32:
                        return 4;
                    case WireType.Fixed64:
                        return 8;
                    default:
                        return PB.CodedOutputStream.ComputeUInt64Size(ToBits(value));
                }
            }

            public void Write(PB.CodedOutputStream output, T value)
            {
                switch (Wire)
                {
                    case WireType.Fixed32:
                        output.WriteFixed32((uint)ToBits(value));
                        break;
                    case WireType.Fixed64:
                        output.WriteFixed64(ToBits(value));
                        break;
                    case WireType.Varint:
                        output.WriteUInt64(ToBits(value));
                        break;
                    default:
                        output.WriteBytes(PB.UnsafeByteOperations.UnsafeWrap(ToData(value)));
                        break;
                }
            }
        }

        private static class Codecs
        {
            // A negative int32 goes out sign-extended to ten bytes, as protobuf requires.
            public static readonly Codec<int> Int32 = new Codec<int>(WireType.Varint, v => (ulong)(long)v, b => (int)b);
            public static readonly Codec<uint> UInt32 = new Codec<uint>(WireType.Varint, v => v, b => (uint)b);
            public static readonly Codec<long> Int64 = new Codec<long>(WireType.Varint, v => (ulong)v, b => (long)b);
            public static readonly Codec<ulong> UInt64 = new Codec<ulong>(WireType.Varint, v => v, b => b);
            public static readonly Codec<bool> Bool = new Codec<bool>(WireType.Varint, v => v ? 1UL : 0UL, b => b != 0);
            public static readonly Codec<float> Float = new Codec<float>(WireType.Fixed32,
                v => (uint)BitConverter.SingleToInt32Bits(v), b => BitConverter.Int32BitsToSingle((int)(uint)b));
            public static readonly Codec<double> Double = new Codec<double>(WireType.Fixed64,
                v => (ulong)BitConverter.DoubleToInt64Bits(v), b => BitConverter.Int64BitsToDouble((long)b));
            public static readonly Codec<string> String = new Codec<string>(v => Encoding.UTF8.GetBytes(v), d => Encoding.UTF8.GetString(d));
            public static readonly Codec<ByteString> Bytes = new Codec<ByteString>(ByteString.Unsafe.GetBuffer, ByteString.Unsafe.FromBytes);
        }

        private static class EnumCodec<T> where T : struct, System.Enum
        {
            /// <summary>
            /// Here any number parses into T, whether or not the enum defines it.
            /// Protobuf-csharp-port stores a number that its proto2 enum does not define among the
            /// unknown fields and leaves the enum field unset.
            /// </summary>
            public static readonly Codec<T> Codec = new Codec<T>(WireType.Varint,
                v => (ulong)Convert.ToInt64(v), b => (T)System.Enum.ToObject(typeof(T), (int)b));
        }

        private static class MessageCodec<T> where T : AbstractMessage, new()
        {
            public static readonly Codec<T> Codec = new Codec<T>(v => v.Encoded(), AbstractMessage.Parse<T>);
        }
    }
}
