// Part of the stand-in server: the pushes that follow a reply (aux ranges, upgrade progress, device status).
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;
using NetworkBase;

namespace StandInServer
{
    internal static partial class Replies
    {
        /// <summary>
        /// How long a restarted device stays offline.
        /// </summary>
        private const int RestartMilliseconds = 2000;

        /// <summary>
        /// The ranges of the aux channels (32863) from their aux boxes: for each unit of main
        /// channels, one frame per aux channel numbered from 1, EndFlag 2 on the last.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> AuxRanges(DeviceEntry d)
        {
            foreach (IGrouping<UnitEntry, AuxEntry> unit in d.AuxChannels().GroupBy(a => a.Main.Unit))
            {
                List<AuxEntry> auxes = unit.ToList();
                for (int i = 0; i < auxes.Count; i++)
                {
                    AuxEntry a = auxes[i];
                    PacketIO row = new PacketIO();
                    new PacketGetAuxChlInfoResp.AuxChlInfo
                    {
                        DevType = d.Type,
                        DevID = d.ID,
                        SubDevID = (byte)unit.Key.No,
                        ChlID = (ushort)a.Main.ChlID,
                        AuxChlID = (ushort)a.AuxID,
                        VoltRange = (uint)a.Unit.VoltRange,
                        TempRange = (uint)a.Unit.TempRange,
                        IrRange = (uint)a.Unit.IrRange,
                    }.Fields(row);
                    yield return new PacketGetAuxChlInfoResp
                    {
                        DevType = d.Type,
                        DevID = d.ID,
                        UnitID = (byte)unit.Key.No,
                        FrameIndex = (ushort)(i + 1),
                        EndFlag = (byte)(i == auxes.Count - 1 ? 2 : 0),
                        ListBuf = row.ToArray(),
                    };
                }
            }
        }

        /// <summary>
        /// A classic sub-unit firmware part; after the last one, the progress of each unit it
        /// names (bit n of the masks = unit n).
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> UpdateXwj(Connection c, Request req, NetworkBase.Packet reply)
        {
            PacketUpdateXwj part = (PacketUpdateXwj)req.Packet;
            List<uint> units = Enumerable.Range(0, part.XwjID.Count * 8).Where(n => (part.XwjID[n / 8] & (1 << (n % 8))) != 0).Select(n => (uint)n).ToList();
            bool last = part.UpdateCmdType == PacketUpdate.type.end;
            return new[] { reply }.Concat(Progress(last ? units : new List<uint>(), part.PacketCount, (count, unit, percent) =>
                new PacketUpdateXwjProgressResp { DevType = part.DevType, DevID = part.DevID, XwjCount = (byte)count, CurrXwjIndex = (byte)unit, Progress = (byte)percent }));
        }

        /// <summary>
        /// A Plus file block; after the last block of a firmware, the progress of each unit it
        /// names.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PutFile(Connection c, Request req, NetworkBase.Packet reply)
        {
            TPacketPutFile block = (TPacketPutFile)req.Message;
            bool last = block.FileType == (uint)TPacketPutFile.Kind.Firmware && block.BlockIndex == block.BlockCount;
            return new[] { reply }.Concat(Progress(last ? block.ToBuilder().XwjNoList.ToList() : new List<uint>(), (int)block.BlockCount, (count, unit, percent) =>
                new PacketPlus((ushort)BTS.Cmd.CmdMaster.CMD_UPDATE_XWJ_PROGRESS,
                    TPacketXwjUpdateState.CreateBuilder().SetXwjCount(count).SetCurrXwjIndex(unit).SetProcessPercent(percent).Build())
                {
                    DevType = req.Packet.DevType,
                    DevID = req.Packet.DevID,
                }));
        }

        /// <summary>
        /// Each unit's progress (number of units, unit, percent), one push per part written, up to
        /// 100.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Progress(List<uint> units, int parts, Func<uint, uint, uint, NetworkBase.Packet> push)
        {
            return units.SelectMany(unit => Enumerable.Range(1, parts).Select(k => push((uint)units.Count, unit, (uint)(100 * k / parts))));
        }

        /// <summary>
        /// A restart: the device goes offline at once and comes back online a little later,
        /// pushing its status each time.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Restart(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            d.Online = false;
            c.Later(RestartMilliseconds, () =>
            {
                d.Online = true;
                return new[] { Status(req, d) };
            });
            return new[] { reply, Status(req, d) };
        }

        /// <summary>
        /// The device's status push: classic 32780, or Plus to a Plus request.
        /// </summary>
        private static NetworkBase.Packet Status(Request req, DeviceEntry d)
        {
            if (req.Kind == RequestKind.Plus)
            {
                return new PacketPlusResp((ushort)Cmd.CmdPlus.RESP_UPDATEDEVSTATUS, TRespUpdateDevStatus.CreateBuilder().SetStatus(d.Status).Build())
                {
                    DevType = d.Type,
                    DevID = d.ID,
                };
            }
            return new PacketUpdateDevStatusResp { DevType = d.Type, DevID = d.ID, Version = d.Version, Status = d.Status };
        }

        /// <summary>
        /// A push for each device the table marks abnormal.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Abnormal(Connection c)
        {
            return c.Table.Devices.Where(d => d.Abnormal).Select(d => new PacketPlusResp((ushort)Cmd.CmdPlus.RESP_ALNORMAL_DEV_INFO,
                TRespAbnormalDevStatus.CreateBuilder().SetStatus(DevParam(d)).Build())
            {
                DevType = d.Type,
                DevID = d.ID,
            });
        }
    }
}
