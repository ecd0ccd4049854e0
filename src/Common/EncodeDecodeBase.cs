using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Reads fields from a byte list in order.
    /// </summary>
    public static class EncodeDecodeBase
    {
        /// <summary>
        /// The byte at index, moving index past it.
        /// </summary>
        public static byte DecodeByte(List<byte> buf, ref int index)
        {
            byte value = buf[index];
            index++;
            return value;
        }
    }
}
