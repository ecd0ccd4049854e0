using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The CAN sampling points and buses through which one channel's aux channels read DBC
    /// signals.
    /// </summary>
    public class AuxCanIndexMap
    {
        /// <summary>
        /// Device key (see ValueValidate.MakeDevUid).
        /// </summary>
        public uint DevUid { get; set; }

        /// <summary>
        /// Unit as the user sees it.
        /// </summary>
        public int UnitIDDisplay { get; set; }

        public int ChlID { get; set; }

        /// <summary>
        /// One sampling point for each aux DBC that reads signals, in step order.
        /// </summary>
        public List<int> ListCanSamplingIndex { get; set; } = new List<int>();

        /// <summary>
        /// The buses of the aux DBCs: the n-th bus index the aux DBCs name becomes the n-th entry.
        /// </summary>
        public List<int> ListCanBusIndex { get; set; } = new List<int>();

        /// <summary>
        /// "devUid-unit-chl".
        /// </summary>
        public string devUidUnitChl_ID_ToString()
        {
            return string.Format("{0}-{1}-{2}", DevUid, UnitIDDisplay, ChlID);
        }
    }
}
