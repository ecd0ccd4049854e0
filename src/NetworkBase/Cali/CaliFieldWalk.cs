namespace NetworkBase
{
    /// <summary>
    /// Walks one field of a calibration packet and gives back its value: the value as it is when
    /// writing, the value read when reading. A packet's field list then reads
    /// <c>Field = io.Walk(Field);</c> for both directions.
    /// </summary>
    internal static class CaliFieldWalk
    {
        internal static byte Walk(this PacketIO io, byte v)
        {
            io.U8(ref v);
            return v;
        }

        internal static bool Walk(this PacketIO io, bool v)
        {
            io.Bool(ref v);
            return v;
        }

        internal static short Walk(this PacketIO io, short v)
        {
            io.I16(ref v);
            return v;
        }

        internal static ushort Walk(this PacketIO io, ushort v)
        {
            io.U16(ref v);
            return v;
        }

        internal static int Walk(this PacketIO io, int v)
        {
            io.I32(ref v);
            return v;
        }

        internal static uint Walk(this PacketIO io, uint v)
        {
            io.U32(ref v);
            return v;
        }

        internal static float Walk(this PacketIO io, float v)
        {
            io.F32(ref v);
            return v;
        }

        /// <summary>
        /// Exactly n bytes; a shorter array is padded with zeros when writing.
        /// </summary>
        internal static byte[] Walk(this PacketIO io, byte[] v, int n)
        {
            io.Bytes(ref v, n);
            return v;
        }

        /// <summary>
        /// Bytes behind their ushort length.
        /// </summary>
        internal static byte[] WalkBlob(this PacketIO io, byte[] v)
        {
            io.Blob(ref v);
            return v;
        }

        /// <summary>
        /// UTF-8 text behind its ushort length.
        /// </summary>
        internal static string WalkText(this PacketIO io, string v)
        {
            io.Text(ref v);
            return v;
        }
    }
}
