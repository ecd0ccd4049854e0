using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Which channels of a device each temperature-chamber floor controls. A channel is on at
    /// most one floor.
    /// </summary>
    public class TempBoxMap
    {
        private readonly object _sync = new object();
        private readonly List<TempBoxMapItem> _listMap = new List<TempBoxMapItem>();

        public enum Action
        {
            /// <summary>Put the channels on the floor.</summary>
            SetMap,
            /// <summary>Take the channels off the floor.</summary>
            DelMap,
        }

        /// <summary>
        /// Puts a channel on a floor; an entry for the same unit and channel is replaced.
        /// </summary>
        public void AddMap(TempBoxMapItem item)
        {
            lock (_sync)
            {
                _listMap.RemoveAll(p => p.UnitID == item.UnitID && p.ChlID == item.ChlID);
                _listMap.Add(item);
            }
        }

        /// <summary>
        /// Removes every channel of one chamber floor.
        /// </summary>
        public void DelMap(int thermostatID, int floorID)
        {
            lock (_sync)
            {
                _listMap.RemoveAll(p => p.ThermostatID == thermostatID && p.FloorID == floorID);
            }
        }

        /// <summary>
        /// The floor entry of a channel, or null when the channel is on no floor.
        /// </summary>
        public TempBoxMapItem LookForChl(byte unitID, int chlID)
        {
            lock (_sync)
            {
                return _listMap.Find(p => p.UnitID == unitID && p.ChlID == chlID);
            }
        }
    }
}
