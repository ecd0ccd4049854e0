using System;

namespace Common
{
    /// <summary>
    /// Packs IDs into the keys the client files devices, channels and barcodes under.
    /// </summary>
    public static class ValueValidate
    {
        /// <summary>
        /// The key of a device: its type above its 16-bit ID.
        /// </summary>
        public static uint MakeDevUid(byte devType, int devID)
        {
            return ((uint)devType << 16) | (ushort)devID;
        }

        /// <summary>
        /// The device type of a key from <see cref="MakeDevUid"/>.
        /// </summary>
        public static byte GetDevTypeFromDevUid(uint devUid)
        {
            return (byte)(devUid >> 16);
        }

        /// <summary>
        /// The device ID of a key from <see cref="MakeDevUid"/>.
        /// </summary>
        public static ushort GetDevIDFromDevUid(uint devUid)
        {
            return (ushort)devUid;
        }

        /// <summary>
        /// hi in the upper and lo in the lower 16 bits.
        /// </summary>
        public static uint MakeUint32(ushort hi, ushort lo)
        {
            return ((uint)hi << 16) | lo;
        }

        /// <summary>
        /// hi in the upper and lo in the lower byte.
        /// </summary>
        public static ushort MakeUint16(byte hi, byte lo)
        {
            return (ushort)((hi << 8) | lo);
        }

        /// <summary>
        /// The key of a channel within its device: the unit above the 16-bit channel, so that
        /// unit 0 gives the channel number itself.
        /// </summary>
        public static uint MakeUnitChl(long unit, long chl)
        {
            return MakeUint32((ushort)unit, (ushort)chl);
        }

        /// <summary>
        /// Offset of the local time from UTC now, in hours.
        /// </summary>
        public static double GetCurrTimeZone()
        {
            return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        }
    }
}
