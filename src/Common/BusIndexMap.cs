using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The CAN and RS485 buses one channel uses in place of the bus indices a step names: the
    /// step's n-th CAN index becomes ListCanBusIndex[n] (with ListMsgChl[n]), its n-th RS485
    /// index ListRs485BusIndex[n].
    /// </summary>
    public class BusIndexMap
    {
        /// <summary>
        /// Device key (see ValueValidate.MakeDevUid).
        /// </summary>
        public uint DevUid { get; set; }

        public byte UnitID { get; set; }

        public int ChlID { get; set; }

        /// <summary>
        /// Unit as the user sees it.
        /// </summary>
        public int UnitIDDisplay { get; set; }

        /// <summary>
        /// Channel as the user sees it.
        /// </summary>
        public int ChlIDDisplay { get; set; }

        /// <summary>
        /// CAN buses of the channel, in the order of the step's CAN indices.
        /// </summary>
        public List<byte> ListCanBusIndex { get; set; } = new List<byte>();

        /// <summary>
        /// RS485 buses of the channel, in the order of the step's RS485 indices.
        /// </summary>
        public List<byte> ListRs485BusIndex { get; set; } = new List<byte>();

        /// <summary>
        /// Message channel of each CAN bus.
        /// </summary>
        public List<byte> ListMsgChl { get; set; } = new List<byte>();
    }
}
