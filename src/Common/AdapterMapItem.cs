using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// The adapter signals mapped to one channel.
    /// </summary>
    public class AdapterMapItem
    {
        /// <summary>
        /// Device key (see ValueValidate.MakeDevUid).
        /// </summary>
        public uint DevUid { get; set; }

        public byte UnitID { get; set; }

        public int ChlID { get; set; }

        /// <summary>
        /// GUID of the adapter configuration the map was made for.
        /// </summary>
        public string GUID { get; set; } = string.Empty;

        /// <summary>
        /// The signals mapped to the channel, by GloIndex.
        /// </summary>
        public List<AdapterReadElement> ListSignalItem { get; set; } = new List<AdapterReadElement>();

        /// <summary>
        /// True when the channel has signals mapped.
        /// </summary>
        public bool HasValue()
        {
            return ListSignalItem.Count > 0;
        }

        /// <summary>
        /// "devUid-unit-chl", followed by the mapped signals' indices when withSignals is set.
        /// </summary>
        public string ToString(bool withSignals)
        {
            string text = string.Format("{0}-{1}-{2}", DevUid, UnitID, ChlID);
            if (withSignals)
            {
                text += ":[" + string.Join(",", ListSignalItem.Select(p => p.GloIndex)) + "]";
            }
            return text;
        }
    }
}
