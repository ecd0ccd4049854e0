// Part of the stand-in server: the replies, generic ones and those with content from the table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using BTSCS;
using BTSPLUS;
using Common;
using Common.Nda;
using Google.ProtocolBuffers;

namespace StandInServer
{
    /// <summary>
    /// Fills the generic reply of a request with its content, and gives the packets to send: the
    /// reply, and the pushes that follow it.
    /// </summary>
    internal delegate IEnumerable<NetworkBase.Packet> Filler(Connection c, Request req, NetworkBase.Packet reply);

    /// <summary>
    /// The answer to every request: the generic reply of its code (<see cref="Catalog.NewReply"/>),
    /// passed through the filler of its code where the client reads content back.
    /// </summary>
    internal static partial class Replies
    {
        /// <summary>
        /// Test IDs handed out by starts, counted across all clients.
        /// </summary>
        private static int s_testID = 1000;

        private static readonly Dictionary<ushort, Filler> Special = new Dictionary<ushort, Filler>
        {
            // Classic binary requests.
            { 2, SubDevList },
            { 4, Select },
            { 16, (c, req, r) => Fill(r, "SN", Text(Dev(c, req).SN)) },
            { 83, (c, req, r) => Fill(r, "ListIP", new List<PacketGetIPResp.IPInfo> { new PacketGetIPResp.IPInfo { Ip1 = Dev(c, req).IPNumber } }) },
            { 84, (c, req, r) => Fill(r, "Ver", Text(Dev(c, req).SoftVersion)) },
            { 89, ChlView },
            { 94, DeviceList },
            { 98, ChlMap },
            { 111, Start70 },
            { 113, ChlInfo },
            { 119, Alarms },
            { 145, Restart },
            { 150, UpdateXwj },
            { 133, (c, req, r) => Fill(r, "Ver", Text(Unit(c, req, req.UnitID).SoftVersion)) },
            { 180, VersionInfo },
            { 189, Start80 },
            { 194, ZwjSnEx },
            { 195, XwjSn },
            // The special continue (of a step reset, move or history) answers with the channels.
            { 179, (c, req, r) => Fill(r, "Channel", req.Mask("ChannelID")) },
            // Classic protobuf requests.
            { (ushort)ProtoType.ProtocGetDevInfo, DevInfo },
            { (ushort)ProtoType.ProtocCali, Calibration.Answer },
            { 208, Deselect },
            { (ushort)PacketProtoSend.type.XwjVerEx, XwjVerEx },
            { (ushort)ProtoType.ProtocStart83, Start83 },
            { (ushort)ProtoType.ProtocStartConfirm, StartConfirm },
            { (ushort)ProtoType.ProtocHisContinueMap,
                (c, req, r) => Proto(r, ProtocHisContinueMapResp.CreateBuilder().SetTestID(NextTestID()).Build()) },
            // Plus requests.
            { (ushort)Cmd.CmdPlus.GET_DEV_LIST, PlusDeviceList },
            { (ushort)Cmd.CmdPlus.GET_DEVICE_INFO, PlusDeviceInfo },
            { (ushort)Cmd.CmdPlus.GET_VERSION_INFO, PlusVersionInfo },
            { (ushort)Cmd.CmdPlus.HEART_BEAT, PlusHeartBeat },
            { (ushort)Cmd.CmdPlus.SELECTDEV, Select },
            { (ushort)Cmd.CmdPlus.START, (c, req, r) => Proto(r, TRespStart.CreateBuilder().SetTestId(NextTestID()).Build()) },
            { (ushort)Cmd.CmdPlus.SEND_GLOBAL_PRT, GlobalPrt },
            { (ushort)Cmd.CmdPlus.CALI, Calibration.Answer },
            { (ushort)Cmd.CmdPlus.RESTART_ZWJ, Restart },
            { (ushort)Cmd.CmdPlus.PUT_FILE, PutFile },
        };

        public static IEnumerable<NetworkBase.Packet> Answer(Connection c, Request req)
        {
            NetworkBase.Packet reply = Catalog.NewReply(req);
            Filler filler;
            bool filled = Special.TryGetValue(req.Code, out filler) || Kept.TryGetValue(req.Code, out filler);
            return filled ? filler(c, req, reply).ToList() : new List<NetworkBase.Packet> { reply };
        }

        /// <summary>
        /// The generic reply of the request with a failure result: 1 in its Result (and a Plus
        /// reply's ResultEx); its message keeps no bytes of the request's (no calibration frame).
        /// </summary>
        public static NetworkBase.Packet Failure(Request req)
        {
            NetworkBase.Packet reply = Catalog.NewReply(req);
            IMessage message = reply is PacketPlus plus ? (IMessage)plus.Proto : reply is PacketProto proto ? proto.Proto : null;
            if (message != null)
            {
                Dictionary<string, object> fields = new Dictionary<string, object>();
                Members.Read(message, fields, false);
                reply = Proto(reply, Members.Build(message.GetType(), fields.Where(f => !(f.Value is ByteString)).ToDictionary(f => f.Key, f => f.Value))).Single();
            }
            foreach (string name in new[] { "Result", "ResultEx" })
            {
                PropertyInfo p = reply.GetType().GetProperty(name);
                if (p != null && p.CanWrite && p.PropertyType == typeof(uint))
                {
                    p.SetValue(reply, 1u);
                }
            }
            return reply;
        }

        /// <summary>
        /// The channels (from 1) of a channel mask.
        /// </summary>
        private static IEnumerable<int> Bits(ulong mask)
        {
            return Enumerable.Range(0, 64).Where(bit => (mask & (1UL << bit)) != 0).Select(bit => bit + 1);
        }

        private static uint NextTestID()
        {
            return (uint)Interlocked.Increment(ref s_testID);
        }

        /// <summary>
        /// The requests that name no device of the table: the server's own (heartbeat, device
        /// lists, combined devices by their combined ID, permissions, deselect) and calibration,
        /// which answers a device it lacks in its own frame.
        /// </summary>
        private static readonly HashSet<ushort> NotOfTable = new HashSet<ushort>
        {
            18, 94, 100, 101, 102, 103, 115, 116, 208, (ushort)ProtoType.ProtocCali,
            (ushort)Cmd.CmdPlus.HEART_BEAT, (ushort)Cmd.CmdPlus.GET_DEV_LIST, (ushort)Cmd.CmdPlus.CALI,
        };

        /// <summary>
        /// True when the request's device cannot answer it: the table lacks the device, or the
        /// device is offline and the request changes its channels.
        /// </summary>
        public static bool Refused(Connection c, Request req)
        {
            DeviceEntry d = c.Table.Find(req.DevType, req.DevID);
            return d == null ? !NotOfTable.Contains(req.Code) : !d.Online && WorkState.Changing.Contains(req.Code);
        }

        /// <summary>
        /// The request's device; one the table lacks was refused before (<see cref="Refused"/>).
        /// </summary>
        private static DeviceEntry Dev(Connection c, Request req)
        {
            return c.Table.Find(req.DevType, req.DevID);
        }

        /// <summary>
        /// A unit of the request's device; an unknown one answers as an empty unit of that number.
        /// </summary>
        private static UnitEntry Unit(Connection c, Request req, int no)
        {
            return Dev(c, req).Units.FirstOrDefault(u => u.No == no) ?? new UnitEntry { No = no };
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// The reply with its members of the names (name, value, name, value, ...) set.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Fill(NetworkBase.Packet reply, params object[] pairs)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                values[(string)pairs[i]] = pairs[i + 1];
            }
            Members.Write(reply, values);
            yield return reply;
        }

        private static IEnumerable<NetworkBase.Packet> Proto(NetworkBase.Packet reply, IMessage message)
        {
            if (reply is PacketPlus plus)
            {
                plus.Proto = (ProtoInterface)message;
            }
            else
            {
                ((PacketProto)reply).Proto = message;
            }
            yield return reply;
        }

        private static NdaDefine.SYSTEMTIME Time(DateTime t)
        {
            return new NdaDefine.SYSTEMTIME
            {
                wYear = (ushort)t.Year,
                wMonth = (ushort)t.Month,
                wDayOfWeek = (ushort)t.DayOfWeek,
                wDay = (ushort)t.Day,
                wHour = (ushort)t.Hour,
                wMinute = (ushort)t.Minute,
                wSecond = (ushort)t.Second,
            };
        }

        /// <summary>
        /// The global protection as the device now holds it: the one just sent.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> GlobalPrt(Connection c, Request req, NetworkBase.Packet reply)
        {
            TPacketGlobalPrt prt = (TPacketGlobalPrt)req.Message ?? TPacketGlobalPrt.DefaultInstance;
            return Proto(reply, TRespGlobalPrt.CreateBuilder().SetRespGlobalPrt(prt).Build());
        }

        private static IEnumerable<NetworkBase.Packet> Select(Connection c, Request req, NetworkBase.Packet reply)
        {
            c.Select(req.DevType, req.DevID);
            yield return reply;
        }

        /// <summary>
        /// The client clears its selection (it names no device): no device is watched any more.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Deselect(Connection c, Request req, NetworkBase.Packet reply)
        {
            c.DeselectAll();
            yield return reply;
        }

        /// <summary>
        /// Every main channel of the device with its alarm flags (<see cref="WorkState"/>).
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Alarms(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            ((PacketGetAlarmResp)reply).ListChl.AddRange(d.Channels()
                .Select(chl => new AlarmChl { UnitID = (byte)chl.Unit.No, ChlID = (byte)chl.ChlID, Alarm = (byte)WorkState.Of(d, chl).Alarm }));
            yield return reply;
        }

        /// <summary>
        /// CabPC asks for the test devices: one reply for each device type of the table. The other
        /// cabinet classes have no devices here.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> DeviceList(Connection c, Request req, NetworkBase.Packet reply)
        {
            if (req.DevType != (int)DevType.type.CabPC || c.Table.Devices.Count == 0)
            {
                yield return reply;
                yield break;
            }
            foreach (IGrouping<byte, DeviceEntry> group in c.Table.Devices.GroupBy(d => d.Type))
            {
                PacketGetDevList612Resp list = new PacketGetDevList612Resp { DevType = group.Key };
                list.ListDevInfo.AddRange(group.Select(d => new PacketGetDevList612Resp.DevInfo
                {
                    DevID = d.ID,
                    Version = d.Version,
                    Status = d.Status,
                }));
                yield return list;
            }
        }

        /// <summary>
        /// The classic map as the device now holds it; the aux ranges follow it.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> ChlMap(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            ((PacketGetMap612Resp)reply).ListChlMap.AddRange(MapRows(d));
            yield return reply;
            foreach (NetworkBase.Packet frame in AuxRanges(d))
            {
                yield return frame;
            }
        }

        /// <summary>
        /// The classic map of the table: each main channel, then its aux channels.
        /// </summary>
        private static List<PacketChlMapList.ChlMap> TableMap(DeviceEntry d)
        {
            List<PacketChlMapList.ChlMap> rows = new List<PacketChlMapList.ChlMap>();
            foreach (ChannelEntry chl in d.Channels())
            {
                rows.Add(new PacketChlMapList.ChlMap
                {
                    SubDevID = (byte)chl.Unit.No,
                    MainChlMap = (ushort)chl.ChlID,
                    RealChlID = (ushort)chl.RealChlID,
                });
                rows.AddRange(d.AuxOf(chl).Select(a => new PacketChlMapList.ChlMap
                {
                    SubDevID = (byte)chl.Unit.No,
                    MainChlMap = (ushort)chl.ChlID,
                    AuxChlMap = (ushort)a.AuxID,
                    RealChlID = (ushort)a.RealChlID,
                    ChlType = (byte)a.Unit.AuxType,
                }));
            }
            return rows;
        }

        /// <summary>
        /// The device's remark and the IDs of its external devices of each kind.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> DevInfo(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            ProtocGetDevInfoResp.Builder b = ProtocGetDevInfoResp.CreateBuilder().SetRemark(Utf8(d.Remark));
            Func<int, ProtocGetDevInfoResp.Builder>[] byKind = { b.AddWaterDevID, b.AddPressureDevID, b.AddHeightGuageDevID, b.AddTempDevID };
            foreach (KeyValuePair<uint, List<uint>> kind in d.ExternalDevices)
            {
                kind.Value.ForEach(id => byKind[kind.Key - 1]((int)id));
            }
            return Proto(reply, b.Build());
        }

        private static IEnumerable<NetworkBase.Packet> SubDevList(Connection c, Request req, NetworkBase.Packet reply)
        {
            return Fill(reply, "ListSubDevs", Dev(c, req).Units.Where(u => u.Kind == UnitEntry.Main).Select(u => (byte)u.No).ToArray());
        }

        /// <summary>
        /// Ranges of the channels of the unit the request names (SubDevID).
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> ChlInfo(Connection c, Request req, NetworkBase.Packet reply)
        {
            int unitNo = req.Number("SubDevID");
            IEnumerable<ChannelEntry> chls = Dev(c, req).Channels().Where(chl => chl.Unit.No == unitNo);
            ((PacketGetChlInfo70Resp)reply).ListChlInfo.AddRange(chls.Select(chl => new PacketGetChlInfo70Resp.ChlInfo
            {
                SubDevID = (byte)unitNo,
                ChlID = (ushort)chl.ChlID,
                ChgRange = chl.Unit.ChgRange,
                DChgRange = chl.Unit.DchgRange,
                VoltRange = BTS.ToUInt32(chl.Unit.VoltRange),
                CurrStepRange = chl.Unit.StepRanges.ToArray(),
            }));
            yield return reply;
        }

        /// <summary>
        /// What sits at each real channel: a main channel (FENGE), an aux input (its type) or a
        /// calibration tool (ESampleCorrect at the box's first slot).
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> ChlView(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            byte[] view = new byte[d.Units.Count == 0 ? 0 : d.Units.Max(u => u.No) * 8];
            foreach (ChannelEntry chl in d.Channels())
            {
                view[chl.RealChlID] = (byte)ChlType.type.FENGE;
            }
            foreach (AuxEntry aux in d.AuxChannels())
            {
                view[aux.RealChlID] = (byte)aux.Unit.AuxType;
            }
            foreach (UnitEntry cali in d.Units.Where(u => u.Kind == UnitEntry.Cali))
            {
                view[(cali.No - 1) * 8] = (byte)ChlType.type.ESampleCorrect;
            }
            return Fill(reply, "ChlView", view);
        }

        private static IEnumerable<NetworkBase.Packet> VersionInfo(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            PacketGetVersionInfoResp info = (PacketGetVersionInfoResp)reply;
            info.ListZwjFunc = d.Functions.SelectMany(BitConverter.GetBytes).ToList();
            info.ServerVer = Text(c.Table.ServerVersionText);
            info.CurServerVer = Text(c.Table.ServerVersionText);
            info.ZwjVer = Text(d.SoftVersion);
            info.ZwjSn = Text(d.SN);
            info.MainXwjVer = Text(d.Units.Select(u => u.SoftVersion).FirstOrDefault());
            info.ListAuxXwjVersion = d.Units.Skip(1)
                .Select(u => new PacketGetVersionInfoResp.AuxXwjVersion { XwjID = (byte)u.No, Version = Text(u.SoftVersion) })
                .ToList();
            yield return reply;
        }

        private static IEnumerable<NetworkBase.Packet> ZwjSnEx(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            NdaDefine.SYSTEMTIME made = Time(c.Table.BuildDate);
            ((PacketGetZwjSnExResp)reply).ZwjSn = new PacketGetZwjSnExResp.ZwjSnInfo
            {
                Guid = d.Guid(0),
                GuidTime = made,
                SN = Text(d.SN),
                ProductionTime = made,
                CnpTime = made,
            };
            yield return reply;
        }

        /// <summary>
        /// Serial numbers of the units; the wire counts them from 0.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> XwjSn(Connection c, Request req, NetworkBase.Packet reply)
        {
            DeviceEntry d = Dev(c, req);
            NdaDefine.SYSTEMTIME made = Time(c.Table.BuildDate);
            ((PacketGetXwjSnResp)reply).ListXwjSn = d.Units.Select(u => new PacketGetXwjSnResp.XwjSn
            {
                XwjID = u.No - 1,
                Guid = d.Guid(u.No),
                GuidTime = made,
                SN = Text(u.SN),
                ProductionTime = made,
                EffectiveUserOf = made,
                FirstCaliTime = made,
                LatestCaliTime = made,
                CnpTime = made,
            }).ToList();
            yield return reply;
        }

        private static IEnumerable<NetworkBase.Packet> XwjVerEx(Connection c, Request req, NetworkBase.Packet reply)
        {
            ProtocXwjVerExResp.Builder b = ProtocXwjVerExResp.CreateBuilder();
            foreach (UnitEntry u in Dev(c, req).Units)
            {
                b.AddXwjVer(ProXwjInfo.CreateBuilder().SetXwjID(u.No).SetVersion(ByteString.CopyFromUtf8(u.SoftVersion)).Build());
            }
            return Proto(reply, b.Build());
        }

        /// <summary>
        /// The test IDs of a unit's started channels (push 32889), one new ID per channel of the
        /// mask.
        /// </summary>
        private static PacketSendTestIDResp TestIDs(Request req, int unitID, ulong mask)
        {
            PacketSendTestIDResp ids = new PacketSendTestIDResp { DevType = (byte)req.DevType, DevID = (ushort)req.DevID, UnitID = (byte)unitID };
            Members.Write(ids, req.Fields);
            ids.UnitID = (byte)unitID;
            ids.ListTestID.AddRange(Bits(mask).Select(chl => new PacketSendTestIDResp.ChlTestID { ChlID = chl, TestID = NextTestID() }));
            return ids;
        }

        private static IEnumerable<NetworkBase.Packet> Start70(Connection c, Request req, NetworkBase.Packet reply)
        {
            yield return reply;
            yield return TestIDs(req, req.UnitID, req.Mask("ChannelID"));
        }

        private static IEnumerable<NetworkBase.Packet> Start80(Connection c, Request req, NetworkBase.Packet reply)
        {
            yield return reply;
            object chls;
            if (req.Fields.TryGetValue("ListStartChl", out chls))
            {
                foreach (PacketSendStep80.StartChl chl in (IEnumerable<PacketSendStep80.StartChl>)chls)
                {
                    yield return TestIDs(req, chl.btUnitID, chl.nChlID);
                }
            }
        }

        /// <summary>
        /// The 83 start: each requested unit's channel mask (in ChlID) comes back as one entry per
        /// channel with a new test ID.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> Start83(Connection c, Request req, NetworkBase.Packet reply)
        {
            ProtocStart83Resp.Builder b = ProtocStart83Resp.CreateBuilder();
            object value;
            if (req.Fields.TryGetValue("Guid", out value) && value is ByteString guid)
            {
                b.SetGuid(guid);
            }
            if (req.Fields.TryGetValue("StartChlInfoList", out value))
            {
                foreach (StartChlInfo unit in (IEnumerable<StartChlInfo>)value)
                {
                    foreach (int chl in Bits((uint)unit.ChlID))
                    {
                        b.AddStartChlInfo(StartChlInfo.CreateBuilder().SetUnitID(unit.UnitID).SetChlID(chl).SetTestID(NextTestID()).Build());
                    }
                }
            }
            return Proto(reply, b.Build());
        }

        /// <summary>
        /// The confirmed channels, one entry each: an 82 start names each unit's channels by mask
        /// (in ChlID), the 83 confirmation one channel per entry.
        /// </summary>
        private static IEnumerable<NetworkBase.Packet> StartConfirm(Connection c, Request req, NetworkBase.Packet reply)
        {
            bool masks = !DevType.Is4SNormal((DevType.type)req.DevType);
            ProtocStartConfirmResp.Builder b = ProtocStartConfirmResp.CreateBuilder();
            object value;
            if (req.Fields.TryGetValue("Guid", out value) && value is ByteString guid)
            {
                b.SetGuid(guid);
            }
            if (req.Fields.TryGetValue("ChlsList", out value))
            {
                foreach (StartChlInfo unit in (IEnumerable<StartChlInfo>)value)
                {
                    foreach (int chl in masks ? Bits((uint)unit.ChlID) : new[] { unit.ChlID })
                    {
                        b.AddChls(ConfirmChl.CreateBuilder().SetUnitID(unit.UnitID).SetChlID(chl).Build());
                    }
                }
            }
            return Proto(reply, b.Build());
        }
    }
}
