using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// A step program as the client starts it on channels: the steps, the DBCs they read, the
    /// adapter and protection settings, and the XML texts filed with the start.
    /// </summary>
    public class Step
    {
        public string StepFileName { get; set; } = string.Empty;

        public string TestName { get; set; } = string.Empty;

        public string SN { get; set; } = string.Empty;

        public string Remark { get; set; } = string.Empty;

        public ushort StartStepID { get; set; }

        public Guid GUID { get; set; }

        public List<StepItem> ListStep { get; set; } = new List<StepItem>();

        public List<DBC> ListDbc { get; set; } = new List<DBC>();

        /// <summary>
        /// Global protection sent before the start; dropped for a remote server unless it allows
        /// remote use.
        /// </summary>
        public SysGlobalPrt GlobalPrt { get; set; }

        public StepGlobalPrt StepGlobalPrt { get; set; }

        /// <summary>
        /// XML texts filed with the start; null once dropped.
        /// </summary>
        public StepStartXmlInfo XmlInfo { get; set; }

        /// <summary>
        /// The external adapter configuration the program was written for; null for none.
        /// </summary>
        public AdapterInfo Adapter { get; set; }

        /// <summary>
        /// True when the program was written for an external adapter.
        /// </summary>
        public bool HaveAdapterConfig()
        {
            return Adapter != null && !string.IsNullOrWhiteSpace(Adapter.GUID);
        }

        /// <summary>
        /// True when a DBC is read through the aux channels.
        /// </summary>
        public bool HasAuxChlDBC()
        {
            return ListDbc.Exists(p => p.IsAuxChl);
        }

        /// <summary>
        /// True when the step or advanced-protection XML is there.
        /// </summary>
        public bool HasXmlInfo()
        {
            return XmlInfo != null
                && (!string.IsNullOrWhiteSpace(XmlInfo.StepXmlInfo) || !string.IsNullOrWhiteSpace(XmlInfo.AdvancedPrtXmlInfo));
        }

        public void ClearXmlInfo()
        {
            XmlInfo = null;
        }

        /// <summary>
        /// A copy whose steps, DBCs, step protection and XML texts are its own; the global
        /// protection and adapter configuration, which no step method changes, are shared.
        /// </summary>
        public Step Clone()
        {
            Step copy = (Step)MemberwiseClone();
            copy.ListStep = ListStep.Select(p => p.Clone()).ToList();
            copy.ListDbc = ListDbc.Select(p => p.Clone()).ToList();
            if (StepGlobalPrt != null)
            {
                copy.StepGlobalPrt = new StepGlobalPrt { AdapterRtDf = StepGlobalPrt.AdapterRtDf };
            }
            if (XmlInfo != null)
            {
                copy.XmlInfo = XmlInfo.Clone();
            }
            return copy;
        }

        /// <summary>
        /// The highest aux channel a condition watches; 0 for none.
        /// </summary>
        public uint GetUseEndAuxID()
        {
            uint end = 0;
            foreach (StepItem item in ListStep)
            {
                foreach (StepCnd cnd in item.ListCnd)
                {
                    end = Math.Max(end, cnd.AuxID);
                }
            }
            return end;
        }

        /// <summary>
        /// The bus indices the channel's own DBCs name, per kind of bus, each once in the order
        /// of first use.
        /// </summary>
        public Dictionary<DBC.Type, List<uint>> GetStepBusIndex()
        {
            Dictionary<DBC.Type, List<uint>> dic = new Dictionary<DBC.Type, List<uint>>();
            foreach (DBC dbc in ListDbc.Where(p => !p.IsAuxChl))
            {
                if (!dic.ContainsKey(dbc.BusType))
                {
                    dic[dbc.BusType] = new List<uint>();
                }
                if (!dic[dbc.BusType].Contains(dbc.BusIndex))
                {
                    dic[dbc.BusType].Add(dbc.BusIndex);
                }
            }
            return dic;
        }

        /// <summary>
        /// Number of CAN bus indices in a result of <see cref="GetStepBusIndex"/>.
        /// </summary>
        public int GetCanBusIndexCount(Dictionary<DBC.Type, List<uint>> busIndex)
        {
            return busIndex.ContainsKey(DBC.Type.CAN) ? busIndex[DBC.Type.CAN].Count : 0;
        }

        /// <summary>
        /// Number of RS485 bus indices in a result of <see cref="GetStepBusIndex"/>.
        /// </summary>
        public int GetRs485BusIndexCount(Dictionary<DBC.Type, List<uint>> busIndex)
        {
            return busIndex.ContainsKey(DBC.Type.RS485) ? busIndex[DBC.Type.RS485].Count : 0;
        }

        /// <summary>
        /// Puts the channel's own DBCs on the channel's buses: the n-th bus index of busIndex
        /// becomes can[n] (with msgChl[n]) or rs485[n]. The step's own indices stay, so mapping
        /// again for another channel starts from them.
        /// </summary>
        public void SetBusIndexMap(Dictionary<DBC.Type, List<uint>> busIndex, List<byte> can, List<byte> rs485, List<byte> msgChl)
        {
            foreach (DBC dbc in ListDbc.Where(p => !p.IsAuxChl))
            {
                if (!busIndex.ContainsKey(dbc.BusType))
                {
                    continue;
                }
                int n = busIndex[dbc.BusType].IndexOf(dbc.BusIndex);
                List<byte> buses = dbc.BusType == DBC.Type.CAN ? can : rs485;
                if (n < 0 || buses == null || n >= buses.Count)
                {
                    continue;
                }
                dbc.MapBusIndex = buses[n];
                if (dbc.BusType == DBC.Type.CAN && msgChl != null && n < msgChl.Count)
                {
                    dbc.MsgChl = msgChl[n];
                }
            }
        }

        /// <summary>
        /// Gives each aux DBC that reads signals, in step order, the channel's next CAN sampling
        /// point.
        /// </summary>
        public void SetSamplingSignal(AuxCanIndexMap map)
        {
            int n = 0;
            foreach (DBC dbc in ListDbc.Where(p => p.IsAuxChl && p.GetReadCount() > 0))
            {
                if (n >= map.ListCanSamplingIndex.Count)
                {
                    break;
                }
                dbc.SamplingIndex = map.ListCanSamplingIndex[n++];
            }
        }

        /// <summary>
        /// Puts the aux DBCs on the channel's aux CAN buses: the n-th bus index they name becomes
        /// the map's n-th bus.
        /// </summary>
        public void SetAuxChlBusIndexMap(AuxCanIndexMap map)
        {
            List<uint> named = ListDbc.Where(p => p.IsAuxChl).Select(p => p.BusIndex).Distinct().ToList();
            foreach (DBC dbc in ListDbc.Where(p => p.IsAuxChl))
            {
                int n = named.IndexOf(dbc.BusIndex);
                if (n < map.ListCanBusIndex.Count)
                {
                    dbc.MapBusIndex = (uint)map.ListCanBusIndex[n];
                }
            }
        }

        /// <summary>
        /// Numbers the custom variables of the read DBC signals in the order the channel reads
        /// them (own DBCs by bus, then aux DBCs by sampling point), from 1, leaving out the
        /// numbers in used. With keep, signals that have a number keep it. Signals not read get 0.
        /// </summary>
        public void CalcDbcSmbusCustomVar(List<int> used, bool keep)
        {
            IEnumerable<DBC> readOrder = ListDbc.Where(p => !p.IsAuxChl).OrderBy(p => p.BusType).ThenBy(p => p.RealBusIndex)
                .Concat(ListDbc.Where(p => p.IsAuxChl).OrderBy(p => p.SamplingIndex));
            List<DbcSignal> signals = readOrder.SelectMany(p => p.ListSignal).ToList();
            HashSet<int> taken = new HashSet<int>(used);
            foreach (DbcSignal signal in signals)
            {
                if (!signal.IsRead)
                {
                    signal.CustomVarID = 0;
                }
                else if (keep && signal.CustomVarID != 0)
                {
                    taken.Add(signal.CustomVarID);
                }
            }
            int next = 1;
            foreach (DbcSignal signal in signals.Where(p => p.IsRead && !(keep && p.CustomVarID != 0)).ToList())
            {
                while (taken.Contains(next))
                {
                    next++;
                }
                signal.CustomVarID = next;
                taken.Add(next);
            }
        }
    }
}
