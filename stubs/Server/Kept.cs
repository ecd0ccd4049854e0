// Part of the stand-in server: what the client's writes leave on the devices and the server, and the reads that answer from it.
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;
using Google.ProtocolBuffers;

namespace StandInServer
{
    internal static partial class Replies
    {
        /// <summary>
        /// The writes the stand-in keeps (remark, parallel groups, reserved pauses, combined maps,
        /// channel and aux maps, chamber and sensor maps, permissions) and the reads that answer
        /// with what they kept or with what the table holds (the link-adapter configuration).
        /// </summary>
        private static readonly Dictionary<ushort, Filler> Kept = new Dictionary<ushort, Filler>
        {
            { (ushort)ProtoType.ProtocSetDevInfo, SetRemark },
            { 134, (c, req, r) => Group(c, req, r, ParalList(req), true) },
            { 136, (c, req, r) => Group(c, req, r, ParalList(req), false) },
            { 137, Groups },
            { (ushort)Cmd.CmdPlus.SET_PARALDB, GroupPlus },
            { (ushort)ProtoType.ProtocReserveStop82, Pause },
            { (ushort)Cmd.CmdPlus.RESERVE_PAUSE, Pause },
            { (ushort)ProtoType.ProtocGetReserveStop82, PauseOf },
            { (ushort)Cmd.CmdPlus.GET_RESERVE_PAUSE, PauseOf },
            { 100, SetComb },
            { 101, (c, req, r) => Fill(r, "ListCombMap", CombOf(c, req.DevID)) },
            { 102, DelComb },
            { 103, CombDevs },
            { 106, (c, req, r) => WriteMap(c, req, r, ((PacketChlMapList)req.Packet).ListChlMap, true) },
            { 107, (c, req, r) => WriteMap(c, req, r, ((PacketChlMapList)req.Packet).ListChlMap, false) },
            { 221, (c, req, r) => WriteMap(c, req, r, ((ProtocSetMapToDBEx)req.Message).ChlMapInfoList.Select(Row).ToList(), true) },
            { (ushort)Cmd.CmdPlus.SET_MAP, SetAuxMap },
            { (ushort)Cmd.CmdPlus.SEND_TEMP_MAP, SensorMap },
            { 115, SetPopedom },
            { 116, Popedom },
            { (ushort)Cmd.CmdPlus.GET_ADAPTER_CONFIG, AdapterConfig },
        };

        private static IEnumerable<NetworkBase.Packet> SetRemark(Connection c, Request req, NetworkBase.Packet reply)
        {
            Dev(c, req).Remark = ((ProtocSetDevInfo)req.Message).Remark.ToStringUtf8();
            yield return reply;
        }

        /// <summary>
        /// The channels of a classic parallel request, the main one first.
        /// </summary>
        private static List<(int Unit, int Chl)> ParalList(Request req)
        {
            return ((PacketParalList)req.Packet).ListParalChl.Select(u => ((int)u.UnitID, (int)u.ChlID)).ToList();
        }

        /// <summary>
        /// The channels leave the groups they are in; a set then stores them as a group.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Group(Connection c, Request req, NetworkBase.Packet reply, List<(int Unit, int Chl)> chls, bool set)
        {
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                d.Groups.RemoveAll(group => group.Intersect(chls).Any());
                if (set)
                {
                    d.Groups.Add(chls);
                }
            }
            yield return reply;
        }

        /// <summary>
        /// A Plus group: operation 1 sets it, 2 deletes the group of its main channel.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> GroupPlus(Connection c, Request req, NetworkBase.Packet reply)
        {
            TPacketParallel p = (TPacketParallel)req.Message;
            List<(int Unit, int Chl)> chls = new[] { p.Parallel.MainCh }.Concat(p.Parallel.ParallelChList).Select(no => (0, (int)no)).ToList();
            return Group(c, req, reply, chls, p.Operation == 1);
        }

        /// <summary>
        /// The kept groups; the channels of a group share InsetTime, the group's place among them.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Groups(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                ((PacketGetParalResp)reply).ListParalChl.AddRange(d.Groups.SelectMany((group, i) => group.Select(chl =>
                    new PacketGetParalResp.ParalUnitChl { InsetTime = (uint)i + 1, UnitID = (byte)chl.Unit, ChlID = (byte)chl.Chl })));
            }
            yield return reply;
        }

        private static List<TParallelMap> GroupsPlus(DeviceEntry d)
        {
            lock (d)
            {
                return d.Groups.Select(group =>
                {
                    TParallelMap.Builder map = TParallelMap.CreateBuilder();
                    map.MainCh = (uint)group[0].Chl;
                    group.Skip(1).ToList().ForEach(chl => map.ParallelChList.Add((uint)chl.Chl));
                    return map.Build();
                }).ToList();
            }
        }

        /// <summary>
        /// The 83 layout: the group's place among the kept ones is its ParalID.
        /// </summary>
        private static List<TProtoParalInfo83> Groups83(DeviceEntry d)
        {
            lock (d)
            {
                return d.Groups.SelectMany((group, i) => group.Select(chl =>
                    TProtoParalInfo83.CreateBuilder().SetParalID((uint)i + 1).SetUnitID((uint)chl.Unit).SetChlID((uint)chl.Chl).Build())).ToList();
            }
        }

        /// <summary>
        /// A set keeps its message for each channel it names (a Plus channel on unit 0); a cancel
        /// removes it.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Pause(Connection c, Request req, NetworkBase.Packet reply)
        {
            IEnumerable<(int Unit, int Chl)> chls;
            bool set;
            if (req.Message is ProtocReserveStop82 classic)
            {
                chls = classic.UnitChlList.SelectMany(u => Bits(u.ChlID).Select(chl => (u.UnitID, chl)));
                set = classic.ReserveStopOpType == (int)ReservePause.Action.eSet;
            }
            else
            {
                TPacketReserveSet plus = (TPacketReserveSet)req.Message;
                chls = plus.ChNoList.Select(no => (0, (int)no));
                set = plus.Operation == 1;
            }
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                foreach ((int Unit, int Chl) chl in chls)
                {
                    if (set)
                    {
                        d.Pauses[chl] = req.Message;
                    }
                    else
                    {
                        d.Pauses.Remove(chl);
                    }
                }
            }
            yield return reply;
        }

        /// <summary>
        /// The channel's reserved pause: the query's fields and those of the set that is kept.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PauseOf(Connection c, Request req, NetworkBase.Packet reply)
        {
            (int Unit, int Chl) chl = req.Message is ProtocGetReserveStop82 classic
                ? (classic.UnitID, classic.ChannelID)
                : (0, (int)((TPacketReserveGet)req.Message).ChNo);
            DeviceEntry d = Dev(c, req);
            IMessage set;
            lock (d)
            {
                d.Pauses.TryGetValue(chl, out set);
            }
            if (set == null)
            {
                return new[] { reply };
            }
            Dictionary<string, object> values = new Dictionary<string, object>();
            Members.Read(req.Message, values, false);
            Members.Read(set, values, false);
            return Proto(reply, Members.Build(Catalog.MessagesOf(req.Code)[1], values));
        }

        /// <summary>
        /// The combined device's map (its ID is the request's DevID), replacing the one before.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> SetComb(Connection c, Request req, NetworkBase.Packet reply)
        {
            lock (c.Table.CombMaps)
            {
                c.Table.CombMaps[req.DevID] = ((PacketSetCombMap)req.Packet).ListCombMap;
            }
            yield return reply;
        }

        /// <summary>
        /// Removes the listed combined channels; a combined device left with none is gone.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> DelComb(Connection c, Request req, NetworkBase.Packet reply)
        {
            List<(byte, ushort)> gone = ((PacketDelCombMap)req.Packet).ListCombMap.Select(m => (m.CombUnitID, m.CombChlID)).ToList();
            lock (c.Table.CombMaps)
            {
                List<CombMap> left = CombOf(c, req.DevID).Where(m => !gone.Contains((m.CombUnitID, m.CombChlID))).ToList();
                if (left.Count > 0)
                {
                    c.Table.CombMaps[req.DevID] = left;
                }
                else
                {
                    c.Table.CombMaps.Remove(req.DevID);
                }
            }
            yield return reply;
        }

        private static List<CombMap> CombOf(Connection c, int combID)
        {
            lock (c.Table.CombMaps)
            {
                List<CombMap> map;
                return c.Table.CombMaps.TryGetValue(combID, out map) ? map.ToList() : new List<CombMap>();
            }
        }

        /// <summary>
        /// The combined devices built on devices of the request's type.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> CombDevs(Connection c, Request req, NetworkBase.Packet reply)
        {
            lock (c.Table.CombMaps)
            {
                ((PacketGetAllCombDevResp)reply).ListDevID.AddRange(c.Table.CombMaps
                    .Where(comb => comb.Value.Any(m => m.DevType == req.DevType)).Select(comb => (ushort)comb.Key));
            }
            yield return reply;
        }

        /// <summary>
        /// The device's classic map rows: the table's until a map write changed them.
        /// </summary>
        private static List<PacketChlMapList.ChlMap> MapRows(DeviceEntry d)
        {
            lock (d)
            {
                return d.Map ?? TableMap(d);
            }
        }

        /// <summary>
        /// Writes (or deletes) rows of the device's map. A row is known by its unit, main and aux
        /// channel, and the map lists the rows in that order.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> WriteMap(Connection c, Request req, NetworkBase.Packet reply, List<PacketChlMapList.ChlMap> rows, bool set)
        {
            Func<PacketChlMapList.ChlMap, (byte, ushort, ushort)> key = row => (row.SubDevID, row.MainChlMap, row.AuxChlMap);
            List<(byte, ushort, ushort)> keys = rows.Select(key).ToList();
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                List<PacketChlMapList.ChlMap> map = MapRows(d).Where(row => !keys.Contains(key(row))).ToList();
                if (set)
                {
                    map.AddRange(rows);
                }
                d.Map = map.OrderBy(key).ToList();
            }
            yield return reply;
        }

        /// <summary>
        /// A row of ProtocSetMapToDBEx as a classic map row.
        /// </summary>
        private static PacketChlMapList.ChlMap Row(ProtocSetMapToDBEx.Types.ChlMap message)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            Members.Read(message, values, false);
            PacketChlMapList.ChlMap row = new PacketChlMapList.ChlMap();
            Members.Write(row, values);
            return row;
        }

        /// <summary>
        /// The Plus aux map the request sends is the device's aux map from now on.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> SetAuxMap(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                d.AuxMap = ((TPacketSetAuxMap)req.Message).AuxChlMapList.ToList();
            }
            yield return reply;
        }

        private static List<TProtoAuxChlMap> AuxMapOf(DeviceEntry d)
        {
            lock (d)
            {
                return d.AuxMap ?? TableAuxMap(d);
            }
        }

        /// <summary>
        /// A chamber map (kind 0) replaces, or unmaps, the channels of its chamber and floor; a
        /// sensor map sets or unmaps each of its sensors on each of its channels. The reply
        /// carries the chamber map sent, or all the maps of the sensor kind as they are now.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> SensorMap(Connection c, Request req, NetworkBase.Packet reply)
        {
            TPacketThermostat p = (TPacketThermostat)req.Message;
            bool set = p.Operation == 1;
            TRespThermostat.Builder b = TRespThermostat.CreateBuilder().SetDevType(p.DevType).SetOperation(p.Operation);
            DeviceEntry d = Dev(c, req);
            lock (d)
            {
                if (p.DevType == 0)
                {
                    TThermostatMap chamber = p.Thermostat;
                    d.SensorMaps.RemoveAll(row => row.Kind == 0 && row.Thermostat == chamber.ThermostatID && row.Floor == chamber.FloorID);
                    if (set)
                    {
                        d.SensorMaps.AddRange(chamber.ChsList.Select(chl => (0u, chamber.ThermostatID, chamber.FloorID, chl)));
                    }
                    b.SetThermostat(chamber);
                }
                else
                {
                    List<(uint, uint, uint, uint)> rows = p.DevsList
                        .SelectMany(map => map.DevIDsList.SelectMany(id => map.ChsList.Select(chl => (p.DevType, 0u, id, chl)))).ToList();
                    d.SensorMaps.RemoveAll(row => rows.Contains(row));
                    if (set)
                    {
                        d.SensorMaps.AddRange(rows);
                    }
                    SensorMapsOf(d).Where(map => map.DevType == p.DevType).ToList().ForEach(map => b.AddDevs(map));
                }
            }
            return Proto(reply, b.Build());
        }

        /// <summary>
        /// The kept maps as the client reads them: a chamber map per chamber and floor, a water
        /// probe's per probe, any other sensor's per channel.
        /// </summary>
        private static List<TThermostatMap> SensorMapsOf(DeviceEntry d)
        {
            Func<uint, bool> byChannel = kind => kind != 0 && kind != (uint)OtherDev.type.WaterProbe;
            List<TThermostatMap> maps = new List<TThermostatMap>();
            lock (d)
            {
                foreach (IGrouping<(uint Kind, uint Thermostat, uint Floor), uint> group in d.SensorMaps.Where(row => !byChannel(row.Kind))
                    .GroupBy(row => (row.Kind, row.Thermostat, row.Floor), row => row.Chl))
                {
                    TThermostatMap.Builder map = TThermostatMap.CreateBuilder();
                    map.DevType = group.Key.Kind;
                    if (group.Key.Kind == 0)
                    {
                        map.ThermostatID = group.Key.Thermostat;
                        map.FloorID = group.Key.Floor;
                    }
                    else
                    {
                        map.DevIDsList.Add(group.Key.Floor);
                    }
                    group.ToList().ForEach(map.ChsList.Add);
                    maps.Add(map.Build());
                }
                foreach (IGrouping<(uint Kind, uint Chl), uint> group in d.SensorMaps.Where(row => byChannel(row.Kind))
                    .GroupBy(row => (row.Kind, row.Chl), row => row.Floor))
                {
                    TThermostatMap.Builder map = TThermostatMap.CreateBuilder();
                    map.DevType = group.Key.Kind;
                    group.ToList().ForEach(map.DevIDsList.Add);
                    map.ChsList.Add(group.Key.Chl);
                    maps.Add(map.Build());
                }
            }
            return maps;
        }

        private static IEnumerable<NetworkBase.Packet> SetPopedom(Connection c, Request req, NetworkBase.Packet reply)
        {
            c.Table.Popedom = ((PacketSetPopedom)req.Packet).DataBuf;
            yield return reply;
        }

        /// <summary>
        /// The users and groups the last write sent (none before one), in one last fragment.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Popedom(Connection c, Request req, NetworkBase.Packet reply)
        {
            byte[] kept = c.Table.Popedom ?? PacketGetPopedomResp.EncodeBuf(new List<PacketGetPopedomResp.UGroupInfo>(), new List<PacketGetPopedomResp.UserInfo>());
            return Fill(reply, "EndFlag", PacketGetPopedomResp.endFlag.MaxOnePacket, "DataBuf", kept);
        }

        /// <summary>
        /// The device's link-adapter configuration GUID from the table; none where it has none.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> AdapterConfig(Connection c, Request req, NetworkBase.Packet reply)
        {
            string guid = Dev(c, req).AdapterGuid;
            if (string.IsNullOrEmpty(guid))
            {
                return new[] { reply };
            }
            return Proto(reply, TRespGetAdapterConfig.CreateBuilder().SetGuid(ByteString.CopyFrom(Guid.Parse(guid).ToByteArray())).Build());
        }
    }
}
