using System;
using NetworkBase;

namespace Common
{
    /// <summary>
    /// A byte block of our own layout: a ushort length of the whole block, then the fields that
    /// one field list walks (see <see cref="PacketIO"/>).
    /// </summary>
    internal static class EncodedBlock
    {
        public static byte[] Write(Action<PacketIO> fields)
        {
            PacketIO io = new PacketIO();
            ushort len = 0;
            io.U16(ref len);
            fields(io);
            return io.ToFrame();
        }

        /// <summary>
        /// Fills the fields from the block at offset of buf; returns the block's length.
        /// </summary>
        public static int Read(byte[] buf, int offset, Action<PacketIO> fields)
        {
            int len = Length(buf, offset);
            byte[] block = new byte[len];
            Array.Copy(buf, offset, block, 0, len);
            PacketIO io = new PacketIO(block, len);
            ushort ignored = 0;
            io.U16(ref ignored);
            fields(io);
            return len;
        }

        public static int Length(byte[] buf, int offset)
        {
            if (offset + 2 > buf.Length)
            {
                throw new IndexOutOfRangeException("no block at this offset");
            }
            int len = buf[offset] | (buf[offset + 1] << 8);
            if (len < 2 || offset + len > buf.Length)
            {
                throw new IndexOutOfRangeException("block past the end of the buffer");
            }
            return len;
        }
    }
}
