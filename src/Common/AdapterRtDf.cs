using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// The adapter data a channel records: the signals of its map, filed under the virtual aux
    /// channel AdapterID.
    /// </summary>
    public class AdapterRtDf
    {
        public AdapterRtDf()
        {
            ListSignal = new List<AdapterReadElement>();
        }

        /// <summary>
        /// The signals of map, under the virtual aux channel adapterID.
        /// </summary>
        public AdapterRtDf(uint adapterID, AdapterMapItem map)
        {
            AdapterID = adapterID;
            ListSignal = map.ListSignalItem.Select(p => p.Clone()).ToList();
        }

        /// <summary>
        /// Virtual aux channel of the adapter data.
        /// </summary>
        public uint AdapterID { get; private set; }

        public List<AdapterReadElement> ListSignal { get; private set; }

        /// <summary>
        /// The PLCs the signals sit on, in ascending order.
        /// </summary>
        public List<int> GetAllPlcIndex()
        {
            return ListSignal.Select(p => p.PlcIndex).Distinct().OrderBy(p => p).ToList();
        }

        /// <summary>
        /// The levels (from 1) used on one PLC, in ascending order.
        /// </summary>
        public IEnumerable<int> GetAllLevelIndex(int plc)
        {
            return ListSignal.Where(p => p.PlcIndex == plc).Select(p => p.Level).Distinct().OrderBy(p => p);
        }

        /// <summary>
        /// The signals' indices on one PLC, in ascending order.
        /// </summary>
        public IEnumerable<int> GetAllSignalGloIndex(int plc)
        {
            return ListSignal.Where(p => p.PlcIndex == plc).Select(p => p.GloIndex).OrderBy(p => p);
        }
    }
}
