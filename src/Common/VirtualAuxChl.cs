using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Virtual aux channel: a reuse or timing-stack row (or a DBC/SMBus cell) of a main channel,
    /// kept as the packed bytes of its latest real-time row.
    /// </summary>
    public class VirtualAuxChl
    {
        public int AuxID { get; set; }

        public DevType.type DevType { get; set; }

        public ushort DevID { get; set; }

        /// <summary>
        /// Unit (XWJ) of the channel; 0 on Plus devices.
        /// </summary>
        public byte UnitID { get; set; }

        /// <summary>
        /// Main channel, 1-based.
        /// </summary>
        public int ChlID { get; set; }

        /// <summary>
        /// The latest real-time row, packed.
        /// </summary>
        public List<byte> ListData { get; set; }
    }
}
