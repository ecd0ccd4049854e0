// Part of the stand-in server: the Plus replies with content from the table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;
using Google.ProtocolBuffers;

namespace StandInServer
{
    internal static partial class Replies
    {
        private static ByteString Utf8(string text)
        {
            return ByteString.CopyFromUtf8(text ?? string.Empty);
        }

        /// <summary>
        /// The table's build date as the serial numbers' time text.
        /// </summary>
        private static ByteString MadeText(Connection c)
        {
            return Utf8(c.Table.BuildDate.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// The devices; a push for each one the table marks abnormal follows.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PlusDeviceList(Connection c, Request req, NetworkBase.Packet reply)
        {
            TRespGetDeviceList.Builder b = TRespGetDeviceList.CreateBuilder();
            foreach (DeviceEntry d in c.Table.Devices)
            {
                b.AddDevs(DevParam(d));
            }
            return Proto(reply, b.Build()).Concat(Abnormal(c));
        }

        private static TDevParam DevParam(DeviceEntry d)
        {
            return TDevParam.CreateBuilder().SetDevType(d.Type).SetDevID(d.ID).SetVersion(d.Version).SetOnLineStatus(d.Status).Build();
        }

        /// <summary>
        /// Device info of a Plus device, or of an 83-series one (its own layout), flagged as the
        /// device-info reply.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PlusDeviceInfo(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            TRespGetDeviceInfo.Builder b = TRespGetDeviceInfo.CreateBuilder().SetVersion(d.Version).SetIP(Utf8(d.IP)).SetRemark(Utf8(d.Remark));
            if (DevType.Is4SNormal((DevType.type)d.Type))
            {
                b.SetDeviceInfo83(DeviceInfo83(c, d));
            }
            else
            {
                b.SetDeviceInfo(DeviceInfoPlus(c, d));
            }
            ((PacketPlus)reply).SubFlagg = PacketPlus.SubFlag.GetDeviceInfo;
            return Proto(reply, b.Build());
        }

        /// <summary>
        /// Plus layout: unit n holds channels (n - 1) * 8 + 1 ...; an aux box's first data type is
        /// its aux data type; aux channel IDs are real IDs + 1.
        /// </summary>
        private static TProtoDeviceInfo DeviceInfoPlus(Connection c, DeviceEntry d)
        {
            TProtoDeviceInfo.Builder info = TProtoDeviceInfo.CreateBuilder()
                .SetGuidNo(ByteString.CopyFrom(d.Guid(0))).SetSoftVersion(Utf8(d.SoftVersion));
            d.Functions.ForEach(f => info.AddZwjFunc(f));
            foreach (UnitEntry u in d.Units)
            {
                TProtoXwjInfo.Builder x = TProtoXwjInfo.CreateBuilder().SetXwjNo((uint)u.No).SetGuidNo(ByteString.CopyFrom(d.Guid(u.No)))
                    .SetGuidTime(MadeText(c)).SetSoftVersion(Utf8(u.SoftVersion))
                    .SetXwjChannel((uint)Math.Min(u.Channels, 8)).SetVolRange(u.VoltRange);
                if (u.Kind == UnitEntry.Main)
                {
                    x.AddDataType(TAuxData.CreateBuilder().SetDataType(TDataType.ChlData).Build());
                    (u.StepRanges.Count > 0 ? u.StepRanges : new List<float> { u.ChgRange }).ForEach(r => x.AddChgCurRange(r));
                    x.AddDchgCurRange(u.DchgRange);
                }
                else if (u.Kind == UnitEntry.Aux)
                {
                    x.AddDataType(TAuxData.CreateBuilder().SetDataType((TDataType)(u.AuxType - 100)).Build());
                }
                else
                {
                    x.SetXwjType(TProtoXWJType.XwjCl);
                }
                info.AddXwjInfo(x.Build());
            }
            AuxMapOf(d).ForEach(map => info.AddAuxChlMap(map));
            GroupsPlus(d).ForEach(group => info.AddParallel(group));
            SensorMapsOf(d).ForEach(map => info.AddThermostat(map));
            foreach (KeyValuePair<uint, List<uint>> kind in d.ExternalDevices)
            {
                TProtoExternalDev.Builder ext = TProtoExternalDev.CreateBuilder().SetDevType(kind.Key);
                kind.Value.ForEach(id => ext.AddDevIDs(id));
                info.AddExternalDev(ext.Build());
            }
            return info.Build();
        }

        /// <summary>
        /// The Plus aux map of the table: each main channel with its aux channels.
        /// </summary>
        private static List<TProtoAuxChlMap> TableAuxMap(DeviceEntry d)
        {
            List<TProtoAuxChlMap> maps = new List<TProtoAuxChlMap>();
            foreach (IGrouping<ChannelEntry, AuxEntry> group in d.AuxChannels().GroupBy(a => a.Main))
            {
                TProtoAuxChlMap.Builder map = TProtoAuxChlMap.CreateBuilder();
                map.MainChlID = (uint)group.Key.PlusChlID;
                foreach (AuxEntry aux in group)
                {
                    TProtoAuxChl.Builder one = TProtoAuxChl.CreateBuilder();
                    one.AuxChlID = (uint)aux.RealChlID + 1;
                    one.DataType = (TDataType)aux.DataType;
                    map.AuxChlList.Add(one.Build());
                }
                maps.Add(map.Build());
            }
            return maps;
        }

        /// <summary>
        /// 83 layout: each XWJ's channel type and channel mask, then the map of main channels
        /// (AuxID 0) each followed by its aux channels.
        /// </summary>
        private static DevInfo83 DeviceInfo83(Connection c, DeviceEntry d)
        {
            DevInfo83.Builder info = DevInfo83.CreateBuilder().SetGuidNo(ByteString.CopyFrom(d.Guid(0))).SetSoftVersion(Utf8(d.SoftVersion));
            d.Functions.ForEach(f => info.AddZwjFunc(f));
            foreach (UnitEntry u in d.Units)
            {
                ChlType.type kind = u.Kind == UnitEntry.Main ? ChlType.type.FENGE
                    : u.Kind == UnitEntry.Aux ? (ChlType.type)u.AuxType
                    : ChlType.type.CAILIDIANYLI;
                TProtoXwjInfo83.Builder x = TProtoXwjInfo83.CreateBuilder().SetXwjNo((uint)u.No).SetGuidNo(ByteString.CopyFrom(d.Guid(u.No)))
                    .SetGuidTime(MadeText(c)).SetSoftVersion(Utf8(u.SoftVersion)).SetChlType((uint)kind).SetXwjChannel(u.ChannelMask)
                    .SetChgRange(u.ChgRange).SetDChgRange(u.DchgRange).SetVolRange(u.VoltRange).SetTempRange(u.TempRange).SetInnerResRange(u.IrRange);
                u.StepRanges.ForEach(r => x.AddCurrRange(r));
                info.AddXwjInfo(x.Build());
            }
            foreach (PacketChlMapList.ChlMap row in MapRows(d))
            {
                info.AddChlMap(TProtoChlMap83.CreateBuilder().SetAuxID(row.AuxChlMap).SetUnitID(row.SubDevID).SetChlID(row.MainChlMap)
                    .SetRealChlID(row.RealChlID).SetChlType(row.ChlType).Build());
            }
            Groups83(d).ForEach(chl => info.AddParalInfo(chl));
            return info.Build();
        }

        private static TProtoXwjVerInfo XwjVersion(Connection c, DeviceEntry d, UnitEntry u)
        {
            return TProtoXwjVerInfo.CreateBuilder().SetXwjNo((uint)u.No).SetSoftVersion(Utf8(u.SoftVersion))
                .SetGuidNo(ByteString.CopyFrom(d.Guid(u.No)))
                .SetGuidTime(MadeText(c)).SetFactorySN(Utf8(u.SN)).SetFactoryTime(MadeText(c)).Build();
        }

        /// <summary>
        /// Versions and serial numbers; channel and test ID come back from the request.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PlusVersionInfo(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            TRespGetVersionInfo.Builder b = ((TRespGetVersionInfo)((PacketPlus)reply).Proto ?? TRespGetVersionInfo.DefaultInstance).ToBuilder()
                .SetServerVer(Utf8(c.Table.ServerVersionText)).SetCurServerVer(Utf8(c.Table.ServerVersionText)).SetZwjVer(Utf8(d.SoftVersion))
                .SetZwjSn(Utf8(d.SN)).SetGuidNo(ByteString.CopyFrom(d.Guid(0)))
                .SetGuidTime(MadeText(c)).SetFactoryTime(MadeText(c)).SetCNPTime(MadeText(c));
            if (d.Units.Count > 0)
            {
                b.SetMainXwjInfo(XwjVersion(c, d, d.Units[0]));
            }
            d.Units.Skip(1).ToList().ForEach(u => b.AddAuxXwjInfo(XwjVersion(c, d, u)));
            return Proto(reply, b.Build());
        }

        /// <summary>
        /// Server health: all well, with the disk figures (MB) of the disk the server runs from.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> PlusHeartBeat(Connection c, Request req, NetworkBase.Packet reply)
        {
            DriveInfo disk = new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory));
            int total = (int)Math.Min(disk.TotalSize >> 20, int.MaxValue);
            int free = (int)Math.Min(disk.AvailableFreeSpace >> 20, int.MaxValue);
            return Proto(reply, TRespClientHeart.CreateBuilder().SetDbRoot(disk.Name).SetNdcRoot(disk.Name)
                .SetDbRootTotalDisk(total).SetDbRootFreeDisk(free).SetNdcRootTotalDisk(total).SetNdcRootFreeDisk(free).Build());
        }
    }
}
