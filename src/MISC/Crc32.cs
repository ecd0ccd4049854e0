namespace MISC
{
    /// <summary>
    /// Running CRC-32 (IEEE 802.3, reflected, polynomial 0xEDB88320) over the blocks given to
    /// <see cref="CalcCrc32"/>, in order.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] _table = MakeTable();
        private uint _crc = 0xFFFFFFFF;

        private static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        /// <summary>
        /// Adds the first len bytes of buf.
        /// </summary>
        public void CalcCrc32(byte[] buf, int len)
        {
            for (int i = 0; i < len; i++)
            {
                _crc = _table[(_crc ^ buf[i]) & 0xFF] ^ (_crc >> 8);
            }
        }

        /// <summary>
        /// The CRC of every byte added so far.
        /// </summary>
        public uint Get()
        {
            return _crc ^ 0xFFFFFFFF;
        }
    }
}
