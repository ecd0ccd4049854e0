using System;
using System.Collections.Generic;
using System.Text;

namespace NetworkBase
{
    /// <summary>
    /// A list of fields that can be walked in both directions: when writing, each call appends the
    /// value; when reading, each call fills it from the frame. Little-endian.
    /// </summary>
    public class PacketIO
    {
        private readonly List<byte> _out;
        private readonly byte[] _in;
        private readonly int _end;
        private int _pos;

        /// <summary>
        /// A writer.
        /// </summary>
        public PacketIO()
        {
            _out = new List<byte>();
        }

        /// <summary>
        /// A reader over the first len bytes of buf.
        /// </summary>
        public PacketIO(byte[] buf, int len)
        {
            _in = buf;
            _end = len;
        }

        /// <summary>
        /// True when the fields are read from a frame.
        /// </summary>
        public bool IsReading
        {
            get { return _in != null; }
        }

        /// <summary>
        /// Bytes left to read before the frame's end.
        /// </summary>
        public int Remaining
        {
            get { return _end - _pos; }
        }

        private void Put(ulong value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                _out.Add((byte)(value >> (8 * i)));
            }
        }

        private ulong Take(int size)
        {
            if (_pos + size > _end)
            {
                throw new IndexOutOfRangeException("field past the end of the frame");
            }
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (ulong)_in[_pos + i] << (8 * i);
            }
            _pos += size;
            return value;
        }

        private ulong Walk(ulong value, int size)
        {
            if (IsReading)
            {
                return Take(size);
            }
            Put(value, size);
            return value;
        }

        public void U8(ref byte v) { v = (byte)Walk(v, 1); }
        public void Bool(ref bool v) { v = Walk(v ? 1UL : 0UL, 1) != 0; }
        public void U16(ref ushort v) { v = (ushort)Walk(v, 2); }
        public void I16(ref short v) { v = (short)Walk((ushort)v, 2); }
        public void U32(ref uint v) { v = (uint)Walk(v, 4); }
        public void I32(ref int v) { v = (int)Walk((uint)v, 4); }
        public void U64(ref ulong v) { v = Walk(v, 8); }
        public void I64(ref long v) { v = (long)Walk((ulong)v, 8); }

        public void F32(ref float v)
        {
            v = BitConverter.Int32BitsToSingle((int)Walk((uint)BitConverter.SingleToInt32Bits(v), 4));
        }

        public void F64(ref double v)
        {
            v = BitConverter.Int64BitsToDouble((long)Walk((ulong)BitConverter.DoubleToInt64Bits(v), 8));
        }

        /// <summary>
        /// Exactly n bytes; a shorter array is padded with zeros when writing.
        /// </summary>
        public void Bytes(ref byte[] v, int n)
        {
            if (IsReading)
            {
                v = new byte[n];
                for (int i = 0; i < n; i++)
                {
                    v[i] = (byte)Take(1);
                }
                return;
            }
            for (int i = 0; i < n; i++)
            {
                _out.Add(v != null && i < v.Length ? v[i] : (byte)0);
            }
        }

        /// <summary>
        /// A byte array behind its ushort length.
        /// </summary>
        public void Blob(ref byte[] v)
        {
            ushort n = (ushort)(v == null ? 0 : v.Length);
            U16(ref n);
            Bytes(ref v, n);
        }

        /// <summary>
        /// Every byte up to the frame's end; written last.
        /// </summary>
        public void Rest(ref byte[] v)
        {
            Bytes(ref v, IsReading ? Remaining : (v == null ? 0 : v.Length));
        }

        /// <summary>
        /// UTF-8 text behind its ushort byte length.
        /// </summary>
        public void Text(ref string v)
        {
            byte[] buf = IsReading ? null : Encoding.UTF8.GetBytes(v ?? string.Empty);
            Blob(ref buf);
            v = Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// A list behind its ushort count, each item walked by the given field list.
        /// </summary>
        public void Items<T>(List<T> list, Func<T> create, Action<PacketIO, T> fields)
        {
            ushort n = (ushort)list.Count;
            U16(ref n);
            if (IsReading)
            {
                list.Clear();
                for (int i = 0; i < n; i++)
                {
                    T item = create();
                    fields(this, item);
                    list.Add(item);
                }
                return;
            }
            foreach (T item in list)
            {
                fields(this, item);
            }
        }

        /// <summary>
        /// The bytes written so far.
        /// </summary>
        public byte[] ToArray()
        {
            return _out.ToArray();
        }

        /// <summary>
        /// The written frame with its length in the first two bytes.
        /// </summary>
        public byte[] ToFrame()
        {
            _out[0] = (byte)_out.Count;
            _out[1] = (byte)(_out.Count >> 8);
            return _out.ToArray();
        }
    }
}
