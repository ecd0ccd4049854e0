/*
 * Builds device-level commands for the "Plus" protocol and handles the devices' replies to them.
 * Most senders follow one pattern. They create a BTSPLUS.PacketPlus from a command code and a
 * default message, and set the header DevType/DevID from the arguments or from the first channel.
 * They then rebuild the message body through its builder, assign it back to packet.Proto, and pass
 * the packet to SendCmd. Reply handlers create a PacketPlusResp and attach the matching ParseFrom
 * to ParseProto before Decode. They stop on a negative Decode result and check
 * ResultSuccess(ResultEx). Each then logs, updates local device state or forwards a NetEvent
 * through SendMsgToParent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// Handles the reply to a get-reserve-pause request. Only a reply that decodes and passes
        /// ResultSuccess reaches the parent, as getReservePausePlus carrying ResultEx and the
        /// decoded TRespReserveGet. Either failure is only logged.
        /// </summary>
        private void OnRespGetReservePausePlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packetResp = new BTSPLUS.PacketPlusResp();
            // The parser is attached before Decode so the payload becomes the message type that
            // Proto is cast to below; a parser for another type would make that cast fail.
            packetResp.ParseProto += BTSPLUS.TRespReserveGet.ParseFrom;
            // A negative return means the frame could not be unpacked, so no header field or proto
            // is read after this point.
            if (packetResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取预约暂停指令回应解包失败"));
                return;
            }

            BTSPLUS.TRespReserveGet proto = (BTSPLUS.TRespReserveGet)packetResp.Proto;
            // This log comes before the result check, so failing replies also show up in the debug
            // log with their ResultStr.
            LogDebug(string.Format("获取预约暂停指令回应，{0}-{1}，result:{2}", (DevType.type)packetResp.DevType, packetResp.DevID, packetResp.ResultStr));
            if (!ResultSuccess(packetResp.ResultEx))
            {
                LogErr(string.Format("获取预约暂停指令回应失败，{0}-{1}，result:{2}", (DevType.type)packetResp.DevType, packetResp.DevID, packetResp.ResultStr));
                return;
            }

            SendMsgToParent(null, packetResp, NetEvent.type.getReservePausePlus, packetResp.ResultEx, null, proto);
        }

        /// <summary>
        /// Asks the device addressed by devType/sDevID to take sNewDevID as its device number. The
        /// 16-bit id is widened into the message's 32-bit NewDevID field.
        /// </summary>
        private void SendSetDevIDPlus(DevType.type devType, UInt16 sDevID, UInt16 sNewDevID)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SET_DEVICEID, BTSPLUS.TPacketSetDevID.DefaultInstance);
            // The default message is turned into a builder so its fields can be set; the built
            // result must be written back to packet.Proto before SendCmd, or the default body is
            // sent.
            BTSPLUS.TPacketSetDevID.Builder proto = ((BTSPLUS.TPacketSetDevID)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            proto.NewDevID = (UInt32)sNewDevID;

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// Reply to the device-number change: a failure is logged as an error, a success only as a
        /// hit, and nothing is forwarded to the parent.
        /// </summary>
        private void OnRespSetDevIDPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespSetDevID.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("修改中位机设备号回应解包失败"));
                return;
            }

            BTSPLUS.TRespSetDevID proto = (BTSPLUS.TRespSetDevID)packet.Proto;
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("修改中位机设备号回应失败，{0}-{1}，result:{2}", (DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                return;
            }

            LogHit(string.Format("修改中位机设备号回应，{0}-{1}", (DevType.type)packet.DevType, packet.DevID));
        }

        /// <summary>
        /// Restart command whose body is an empty TPacketRestart, so the device is chosen only by
        /// the header DevType/DevID.
        /// </summary>
        private void SendRestartZwjPlus(DevType.type devType, UInt16 sDevID)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.RESTART_ZWJ, BTSPLUS.TPacketRestart.DefaultInstance);
            BTSPLUS.TPacketRestart.Builder proto = ((BTSPLUS.TPacketRestart)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// Restart reply is only logged; no state changes and no event is raised.
        /// </summary>
        private void OnRespRestartZwjPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespRestart.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("重启中位机回应解包失败"));
                return;
            }

            BTSPLUS.TRespRestart proto = (BTSPLUS.TRespRestart)packet.Proto;
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("重启中位机回应失败，{0}-{1}，result:{2}", (DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                return;
            }

            LogHit(string.Format("重启中位机回应，{0}-{1}", (DevType.type)packet.DevType, packet.DevID));
        }
        /// <summary>
        /// Turns channel lights on or off in one packet. The header takes the device from
        /// listChl[0], so every channel in the list is expected to sit on that device, and the list
        /// must not be empty.
        /// </summary>
        private void SendLightPlus(List<Channel> listChl, bool bLight)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.LIGHT, BTSPLUS.TPacketLighten.DefaultInstance);
            BTSPLUS.TPacketLighten.Builder proto = ((BTSPLUS.TPacketLighten)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;

            foreach (var chl in listChl)
            {
                BTSPLUS.TProtoLightenOne.Builder tChl = BTSPLUS.TProtoLightenOne.CreateBuilder();
                // Each channel becomes one entry with State 1 for on and 0 for off; for example
                // three channels with bLight false give three entries, all State 0.
                tChl.ChNo = (uint)chl.ChlID;
                if (bLight)
                    tChl.State = 1;
                else
                    tChl.State = 0;
                proto.LightList.Add(tChl.Build());
            }

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// Light reply is only logged, as an error on failure or a hit on success.
        /// </summary>
        private void OnRespLightPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespLighten.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("点灯回应解包失败"));
                return;
            }

            BTSPLUS.TRespLighten proto = (BTSPLUS.TRespLighten)packet.Proto;
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("点灯回应失败，{0}-{1}，result:{2}", (DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                return;
            }

            LogHit(string.Format("点灯回应，{0}-{1}", (DevType.type)packet.DevType, packet.DevID));
        }

        /// <summary>
        /// Unlike the other senders, this wraps a move-upgrade in a CmdUpgradeMovePlus object
        /// addressed to chlMoveTo's device. The object gets a fresh 16-byte GUID as its id plus the
        /// step, XML info, channel index and config. After SetCmds it is stored through SaveCmd
        /// under the target device type and id instead of being passed to SendCmd here.
        /// </summary>
        public void SendUpgradeMovePlus(Common.Channel chlMoveFrom,
            Common.Channel chlMoveTo, Common.Step step, int nChlIndex,
            StepStartXmlInfo xmlInfo = null)
        {
            CmdUpgradeMovePlus cmd = new CmdUpgradeMovePlus(this, chlMoveFrom, chlMoveTo, (byte)chlMoveTo.DevType, chlMoveTo.DevID);
            Guid guid = Guid.NewGuid();
            cmd.Guid = guid.ToByteArray();
            cmd.Step = step;
            cmd.XmlInfo = xmlInfo;
            cmd.ChlIndex = nChlIndex;
            cmd.sysConfig = sysConfig;
            cmd.SetCmds();
            SaveCmd(chlMoveTo.DevType, (Int32)chlMoveTo.DevID, cmd);
        }

        /// <summary>
        /// Sends a channel-to-external-device mapping. SetMap gives Operation 1, and every other
        /// action gives Operation 2. The body layout depends on otherDevType: a single Thermostat
        /// map for temperature boxes, per-floor groups for water probes, and per-channel groups for
        /// every other kind.
        /// </summary>
        public void SendTempMapPlus(byte btDevType, UInt16 sDevID,
            List<TempBoxMapItem> listMap, TempBoxMap.Action action, OtherDev.type otherDevType)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SEND_TEMP_MAP, BTSPLUS.TPacketThermostat.DefaultInstance);
            BTSPLUS.TPacketThermostat.Builder proto = ((BTSPLUS.TPacketThermostat)packet.Proto).ToBuilder();
            packet.DevType = btDevType;
            packet.DevID = sDevID;
            // The message DevType carries the external device kind, while the packet header
            // DevType/DevID addresses the device that owns the channels.
            proto.DevType = (uint)otherDevType;

            if (action == TempBoxMap.Action.SetMap)
            {
                proto.Operation = 1;

                LogHit(string.Format("{0}-{1}设置温箱，温箱类型{2}", btDevType, sDevID, otherDevType));
            }
            else
            {
                proto.Operation = 2;

                LogHit(string.Format("{0}-{1}解除温箱，温箱类型{2}", btDevType, sDevID, otherDevType));
            }

            // Temperature box: an empty list returns after the log line, so no packet is sent even
            // for a release. Otherwise one map takes ThermostatID and FloorID from the first item
            // only and lists every item's channel.
            if (otherDevType == OtherDev.type.TempBox)
            {
                if (listMap.Count <= 0)
                    return;
                BTSPLUS.TThermostatMap.Builder addProto = BTSPLUS.TThermostatMap.CreateBuilder();
                addProto.ThermostatID = (uint)(listMap[0].ThermostatID);
                addProto.FloorID = (uint)(listMap[0].FloorID);
                addProto.DevType = 0;
                string strCh = string.Empty;
                foreach (var table in listMap)
                {
                    strCh += table.ToString() + "、";
                    addProto.ChsList.Add((uint)table.ChlID);
                }
                proto.Thermostat = addProto.Build();

                packet.Proto = proto.Build();
            }
            else if (otherDevType == OtherDev.type.WaterProbe)
            {
                // Water probe: items are grouped by FloorID, and each floor becomes one map with
                // that floor as its only DevID plus all its channels. For example (floor 1, ch 3),
                // (floor 1, ch 4), (floor 2, ch 3) give DevIDs [1] chs [3,4] and DevIDs [2] chs
                // [3].
                var group = from table in listMap
                            group table by table.FloorID into newTable
                            select newTable;
                foreach (var g in group)
                {
                    var listMapTemp = g.ToList();
                    BTSPLUS.TThermostatMap.Builder addProto = BTSPLUS.TThermostatMap.CreateBuilder();
                    addProto.DevType = (uint)otherDevType;
                    addProto.DevIDsList.Add((uint)listMapTemp[0].FloorID);
                    foreach (var table in listMapTemp)
                        addProto.ChsList.Add((uint)table.ChlID);
                    proto.DevsList.Add(addProto.Build());
                }
                packet.Proto = proto.Build();
            }
            else
            {
                // Every other kind is grouped by ChlID, and each channel becomes one map listing
                // all floors mapped to it. For example (floor 5, ch 2), (floor 6, ch 2) give
                // DevIDs [5,6] chs [2]. An empty list here still sends a packet with no maps.
                var group = from table in listMap
                            group table by table.ChlID into newTable
                            select newTable;
                foreach (var g in group)
                {
                    var listMapTemp = g.ToList();
                    BTSPLUS.TThermostatMap.Builder addProto = BTSPLUS.TThermostatMap.CreateBuilder();
                    addProto.DevType = (uint)otherDevType;
                    foreach (var table in listMapTemp)
                        addProto.DevIDsList.Add((uint)table.FloorID);
                    addProto.ChsList.Add((uint)listMapTemp[0].ChlID);
                    proto.DevsList.Add(addProto.Build());
                }
                packet.Proto = proto.Build();
            }

            SendCmd(packet);
        }
        /// <summary>
        /// Handles the mapping reply. On failure it picks a failure event from the device kind. On
        /// success it rebuilds the local map of the addressed device from the echoed mapping. For
        /// kinds other than 5 it finally reports SetTempBoxResult.
        /// </summary>
        private void OnRespSendTempMapPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespThermostat.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("温箱回应解包失败"));
                return;
            }

            BTSPLUS.TRespThermostat proto = (BTSPLUS.TRespThermostat)packet.Proto;

            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("温箱回应失败，{0}-{1}，result:{2}", (DevType.type)packet.DevType, packet.DevID, packet.ResultStr));

                // Top-level DevType 0 raises failedSendTempMap. Otherwise the first entry's
                // DevType picks the event: 1 water, 2 pressure, 3 height gauge, 5 adapter. Any
                // other value, or an empty DevsList, raises no failure event.
                if (proto.DevType == 0)
                {
                    SendMsgToParent(null, packet, NetEvent.type.failedSendTempMap, packet.Result, 0, 0);
                }
                else if (proto.DevsList.Count > 0)
                {
                    if(proto.DevsList[0].DevType ==1)
                        SendMsgToParent(null, packet, NetEvent.type.failedSendWaterMap, packet.Result, 0, 0);
                    else if(proto.DevsList[0].DevType ==2)
                        SendMsgToParent(null, packet, NetEvent.type.failedSendPressureMap, packet.Result, 0, 0);
                    else if (proto.DevsList[0].DevType == 3)
                        SendMsgToParent(null, packet, NetEvent.type.failedSendHeightGaugeMap, packet.Result, 0, 0);
                    else if (proto.DevsList[0].DevType == 5)
                        SendMsgToParent(null, packet, NetEvent.type.SendAdapterMapFailed, packet.Result, 0, 0);
                }
                    
                    
            }
            else
            {
                LogHit(string.Format("温箱回应，{0}-{1}，动作:{2}", (DevType.type)packet.DevType, packet.DevID, proto.Operation));
                // An unknown device returns here, which also skips the SetTempBoxResult report at
                // the end of the method.
                Device dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
                if (dev == null)
                {
                    return;
                }
                if (proto.DevType == 0)
                {
                    // Entries for this thermostat and floor are deleted first, so the reply
                    // replaces rather than appends. With Operation 1 one item is re-added per
                    // echoed channel; any other operation leaves them removed.
                    dev.TempMap.DelMap((int)proto.Thermostat.ThermostatID, (int)proto.Thermostat.FloorID);
                    if (proto.Operation == 1)
                    {
                        foreach (var ch in proto.Thermostat.ChsList)
                        {
                            TempBoxMapItem t = new TempBoxMapItem();
                            t.DevType = (DevType.type)packet.DevType;
                            t.DevID = packet.DevID;
                            t.ChlID = (Int32)ch;
                            t.ThermostatID = (int)proto.Thermostat.ThermostatID;
                            t.FloorID = (int)proto.Thermostat.FloorID;
                            t.OtherDevType = OtherDev.type.TempBox;
                            dev.TempMap.AddMap(t);
                        }
                    }
                }
                else if (proto.DevType == 5)
                {
                    // Kind 5 only reports success; no local map is touched, and both later reports
                    // are skipped because they exclude DevType 5.
                    LogHit(string.Format("外部设备转换器映射回应，{0}-{1}", (DevType.type)packet.DevType, packet.DevID));
                    SendMsgToParent(null, packet, NetEvent.type.SendAdapterMapSuccess, packet.Result, 0, 0);
                }
                else
                {
                    // The list for this kind is emptied or created, so it is rebuilt wholly from
                    // the reply whatever the Operation was.
                    OtherDev.type eOtherDevType = (OtherDev.type)proto.DevType;
                    if (dev.DicOtherDevMap.ContainsKey(eOtherDevType))
                        dev.DicOtherDevMap[eOtherDevType].Clear();//从字典清空
                    else
                        dev.DicOtherDevMap[eOtherDevType] = new List<TempBoxMapItem>();
                    foreach (var devMap in proto.DevsList)
                    {
                        // An entry with several channels is read as a per-floor group and pairs
                        // each channel with DevIDsList[0]. Otherwise each DevID is paired with the
                        // single channel. For example DevIDs [1] chs [3,4] give (1,3),(1,4), and
                        // DevIDs [5,6] chs [2] give (5,2),(6,2).
                        if (devMap.ChsList.Count > 1)
                        {
                            foreach (var ch in devMap.ChsList)
                            {
                                TempBoxMapItem t = new TempBoxMapItem();
                                t.DevType = (DevType.type)packet.DevType;
                                t.DevID = packet.DevID;
                                t.FloorID = (int)devMap.DevIDsList[0];
                                t.ChlID = (Int32)ch;
                                t.OtherDevType = eOtherDevType;
                                dev.DicOtherDevMap[eOtherDevType].Add(t);
                            }
                        }
                        else
                        {
                            foreach (var floor in devMap.DevIDsList)
                            {
                                TempBoxMapItem t = new TempBoxMapItem();
                                t.DevType = (DevType.type)packet.DevType;
                                t.DevID = packet.DevID;
                                t.FloorID = (int)floor;
                                t.ChlID = (Int32)devMap.ChsList[0];
                                t.OtherDevType = eOtherDevType;
                                dev.DicOtherDevMap[eOtherDevType].Add(t);
                            }
                        }
                    }
                }
                // The map-changed event is raised only after a successful local update, and only
                // when the reply has a DevType other than 5.
                if (proto.HasDevType && proto.DevType != 5)
                {
                    SendMsgToParent(null, packet, NetEvent.type.updateTempBoxMap, null, null, null);
                }
            }
            // Runs after both the failure and success paths, passing ResultEx and the reply to the
            // parent. It is not reached when the device lookup returned early.
            if (proto.HasDevType && proto.DevType != 5)
            {
                SendMsgToParent(null, packet, NetEvent.type.SetTempBoxResult, packet.ResultEx, proto);
            }
        }
        /// <summary>
        /// Forwards the status of an abnormal device to the parent only when the reply succeeds;
        /// failing replies are dropped without a log line.
        /// </summary>
        private void OnRespAbnormalDevStatus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespAbnormalDevStatus.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("温箱回应解包失败"));
                return;
            }

            BTSPLUS.TRespAbnormalDevStatus proto = (BTSPLUS.TRespAbnormalDevStatus)packet.Proto;

            if (ResultSuccess(packet.ResultEx))
            {
                SendMsgToParent(null, packet, NetEvent.type.AbnormalDevStatus, proto.Status);
            }
        }
        /// <summary>
        /// On success the local device record is updated with the status byte first, and then the
        /// parent is told the same status; failing replies are dropped silently.
        /// </summary>
        private void OnRespUpdateDevStatusPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespUpdateDevStatus.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("更新设备状态回应解包失败"));
                return;
            }

            BTSPLUS.TRespUpdateDevStatus proto = (BTSPLUS.TRespUpdateDevStatus)packet.Proto;
            if (ResultSuccess(packet.ResultEx))
            {
                UpdateDevice(packet.DevType, packet.DevID, 0, (Byte)proto.Status);
                SendMsgToParent(null, packet, NetEvent.type.OnUpDevStatus, (Byte)proto.Status, 0, 0);
            }
        }
        /// <summary>
        /// Asks for an offline device to be deleted; the body is empty and the header picks the
        /// device.
        /// </summary>
        private void SendDelOfflineDevPlus(DevType.type devType, UInt16 sDevID)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.DELOFFLINEDEV, BTSPLUS.TPacketDeleteOfflineDev.DefaultInstance);
            BTSPLUS.TPacketDeleteOfflineDev.Builder proto = ((BTSPLUS.TPacketDeleteOfflineDev)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// There is no ResultSuccess check here, so the device is removed locally and DelOfflineDev
        /// is raised for every reply that decodes, whatever its Result.
        /// </summary>
        private void OnRespDelOfflineDevPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespDeleteOfflineDev.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("删除脱机设备回应解包失败"));
                return;
            }

            BTSPLUS.TRespDeleteOfflineDev proto = (BTSPLUS.TRespDeleteOfflineDev)packet.Proto;
            LogDebug(string.Format("删除脱机设备{0}-{1}回应:{2}", (DevType.type)packet.DevType, packet.DevID, packet.Result));

            //---- 将兼听设备从List删除
            RemoveOfflineDev((DevType.type)packet.DevType, packet.DevID);
            SendMsgToParent(null, packet, NetEvent.type.DelOfflineDev, null, null, null);
        }
        /// <summary>
        /// Select command with an empty body; its reply is only logged.
        /// </summary>
        private void SendSelectDevPlus(DevType.type devType, UInt16 sDevID)
        {
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SELECTDEV, BTSPLUS.TPacketSelectDev.DefaultInstance);
            BTSPLUS.TPacketSelectDev.Builder proto = ((BTSPLUS.TPacketSelectDev)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// Select reply: only Result is logged, and nothing else changes.
        /// </summary>
        private void OnRespSelectDevPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespSelectDev.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("选中设备回应解包失败"));
                return;
            }

            BTSPLUS.TRespSelectDev proto = (BTSPLUS.TRespSelectDev)packet.Proto;
            LogDebug(string.Format("选中设备{0}-{1}回应:{2}", (DevType.type)packet.DevType, packet.DevID, packet.Result));
        }
        //---- 设置声光报警与复位
        public void SendSetAlarmPlus(List<Channel> listChl)
        {
            //---- 支持声光报警
            listChl = listChl.Where(table => table.VoiceLightState != 0u).ToList();
            // Only channels with a nonzero VoiceLightState are kept. When none remain, the call
            // logs and returns without sending anything.
            if (listChl.Count <= 0)
            {
                LogHit("允许声光报警复位的通道数量为0");
                return;
            }

            // The header comes from the first remaining channel. Every entry has State 0, so the
            // packet only resets; for example four channels, two of them with state 0, give a
            // two-entry packet.
            var packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SET_ALARM, BTSPLUS.TPacketVoiceWarmReset.DefaultInstance);
            BTSPLUS.TPacketVoiceWarmReset.Builder proto = ((BTSPLUS.TPacketVoiceWarmReset)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;

            foreach (var chl in listChl)
            {
                BTSPLUS.TProtoVWResetOne.Builder tChl = BTSPLUS.TProtoVWResetOne.CreateBuilder();
                tChl.ChNo = (uint)chl.ChlID;
                tChl.State = 0;
                proto.VWSetList.Add(tChl.Build());
            }

            packet.Proto = proto.Build();

            SendCmd(packet);
        }
        /// <summary>
        /// Alarm reset reply is only logged with its Result; nothing is updated or forwarded.
        /// </summary>
        private void OnRespSetAlarmPlus(List<Byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp();
            packet.ParseProto += BTSPLUS.TRespVoiceWarmReset.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("声光报警复位回应解包失败"));
                return;
            }

            BTSPLUS.TRespVoiceWarmReset proto = (BTSPLUS.TRespVoiceWarmReset)packet.Proto;
            LogDebug(string.Format("声光报警复位{0}-{1}回应:{2}", (DevType.type)packet.DevType, packet.DevID, packet.Result));
        }
    }
}
