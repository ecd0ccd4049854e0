using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// A bus message description (DBC) that a step reads, on the channel itself or on its aux
    /// channels.
    /// </summary>
    public class DBC
    {
        public enum Type : byte
        {
            CAN = 0,
            RS485 = 1,
        }

        public Type BusType { get; set; }

        /// <summary>
        /// Read through the aux channels' CAN rather than the channel's own buses.
        /// </summary>
        public bool IsAuxChl { get; set; }

        /// <summary>
        /// Bus index as the step names it, from 1.
        /// </summary>
        public uint BusIndex { get; set; }

        /// <summary>
        /// Bus the channel's map puts it on; 0 while unmapped.
        /// </summary>
        public uint MapBusIndex { get; set; }

        /// <summary>
        /// Message channel of the mapped CAN bus.
        /// </summary>
        public byte MsgChl { get; set; }

        public int SamplingIndex { get; set; }

        public List<DbcSignal> ListSignal { get; set; } = new List<DbcSignal>();

        /// <summary>
        /// The bus the channel uses: the mapped one, or the step's own while unmapped.
        /// </summary>
        public uint RealBusIndex
        {
            get { return MapBusIndex != 0 ? MapBusIndex : BusIndex; }
        }

        /// <summary>
        /// Number of signals the step reads.
        /// </summary>
        public int GetReadCount()
        {
            return ListSignal.Count(p => p.IsRead);
        }

        /// <summary>
        /// A deep copy.
        /// </summary>
        public DBC Clone()
        {
            DBC copy = (DBC)MemberwiseClone();
            copy.ListSignal = ListSignal.Select(p => p.Clone()).ToList();
            return copy;
        }
    }
}
