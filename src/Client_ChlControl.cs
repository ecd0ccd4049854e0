/*
 * Sends channel control commands (stop, continue, jump, clear flag, per-channel control, global
 * protection parameters, step reset) to devices and handles the matching responses. The list-based
 * senders group channels first by device and then by unit, and turn each unit's channels into a
 * 64-bit channel mask. Each group is then either sent at once with SendCmd or stored with SaveCmd
 * as a command object. Device types accepted by DevType.IsPlus go to separate SendPlus* or
 * Plus-specific methods instead. Response handlers decode, log, and for stored command kinds call
 * SendNextCmd with the matching command type; some also report success or failure to the parent
 * through SendMsgToParent.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using Common;
using Network;
using BTSCS;
namespace Network {
    using BYTE = System.Byte;
    public partial class Client : OnLineEx, IClient {
        // 重置映射回应
        void OnRespSetMapDbEx(List<byte> data) {
            // The ParseProto handler is attached before Decode, so the body is parsed as
            // ProtocSetMapToDBExResp.
            PacketProtoResp packet = new PacketProtoResp(0);
            packet.ParseProto += ProtocSetMapToDBExResp.ParseFrom;

            // A negative Decode result means the payload could not be unpacked; the handler stops
            // here and UpdateDevice is not called.
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("重置映射回应解包失败"));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}重置映射回应回应:{2}",
                CommonEx.GetDevTypeStr(packet.DevType), packet.DevID, packet.Result));

            // A failure is only forwarded to the parent and does not return, so UpdateDevice runs
            // for both success and failure results.
            if (!ResultSuccess((int)packet.Result)) {
                SendMsgToParent(null, packet, NetEvent.type.failedSetMapDb, packet.Result);
            }
            // 更新版本
            UpdateDevice(packet.DevType, packet.DevID);
        }

        /// <summary>
        /// Non-Plus groups get one PacketStop per unit, sent immediately with SendCmd and not
        /// stored with SaveCmd; Plus groups are passed whole to SendPlusStop.
        /// </summary>
        public override void SendStop(List<Channel> listChl, bool bAllowStopWhenPause) {
            var map = SplitByDev(listChl);
            foreach (var groups in map) {
                if (DevType.IsPlus(groups[0].DevType)) {
                    SendPlusStop(groups, bAllowStopWhenPause);
                    continue;
                }
                var map2 = SplitByUnit(groups);
                foreach (var groups2 in map2) {
                    // GetStopChl folds the unit's stoppable channels into a bit mask under the
                    // pause rule; a mask of 0 means nothing to stop, so no packet goes out for
                    // that unit.
                    UInt64 ullChl = GetStopChl(groups2, bAllowStopWhenPause);
                    if (ullChl == 0) continue;

                    // Device and unit come from the first channel, which relies on every channel
                    // in groups2 sharing the same device and unit.
                    PacketStop packet = new PacketStop();
                    packet.DevType = (BYTE)groups2[0].DevType;
                    packet.DevID = groups2[0].DevID;
                    packet.UnitID = groups2[0].UnitID;
                    packet.ChannelID = ullChl;
                    SendCmd(packet);
                    // The mask is logged in hex, e.g. a mask of 5 prints as 0x5.
                    LogHit(string.Format("发送停止命令，{0}-{1}-{2}-0x{3:X}",
                        groups2[0].DevType, groups2[0].DevID, groups2[0].UnitID, ullChl));
                }
            }
        }

        // 发送命令到整柜
        public void SendStopAll(DevType.type devType, ushort sDevID, bool bAllowStopWhenPause) {
            // 收集可停止的通道
            if (DevType.IsPlus(devType)) {
                // Plus devices are not sent a whole-device packet; every channel of the device is
                // looked up and filtered one by one through WorkType.AllowStop.
                List<Channel> listChlSrc = LookForChls(devType, sDevID);
                List<Channel> listChl = new List<Channel>();
                foreach (var chl in listChlSrc) {
                    if (WorkType.AllowStop(chl.WorkTypee, chl.DevType, bAllowStopWhenPause))
                        listChl.Add(chl);
                }

                // If no channel passes the filter, only a log line is written and nothing is sent.
                if (listChl.Count <= 0) {
                    LogHit(string.Format("设备{0}-{1}无可停止的通道", devType, sDevID));
                    return;
                }
                SendPlusStop(listChl, bAllowStopWhenPause);
            } else {
                // Non-Plus devices get a single packet with ChannelID 0; UnitID is 0xfd when
                // bAllowStopWhenPause is false and 0 when it is true.
                PacketStop packet = new PacketStop();
                packet.DevType = (BYTE)devType;
                packet.DevID = sDevID;
                if (bAllowStopWhenPause == false)
                    packet.UnitID = 0xfd;
                else
                    packet.UnitID = 0;

                packet.ChannelID = 0;
                SendCmd(packet);
                LogHit(string.Format("发送整柜停止命令，{0}-{1}-{2}", devType, sDevID, packet.UnitID));
            }
        }

        // 停止测试回应
        void OnRespStop(List<byte> data) {
            // Stop responses only advance the command sequence when the last stored command for
            // the device is a CmdMove.
            PacketStopResp packet = new PacketStopResp();
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("停止测试回应解包失败"));
                return;
            }
            LogDebug(string.Format("停止测试回应，{0}-{1}-{2}-0x{3:X}，result:{4}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.ChannelID, packet.Result));

            // 发送下一个命令
            CmdToSvr cmd = GetLastCmd((DevType.type)packet.DevType, packet.DevID);
            // In that case the next command of kind MaintainPosi is sent, and a failure result is
            // reported as failedMove together with the command SendNextCmd returned; any other
            // last command leaves the response as a log line only.
            if (cmd is CmdMove) {   // 如果是保养位置命令
                cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.MaintainPosi, 0);
                if (!ResultSuccess((int)packet.Result)) {
                    SendMsgToParent(cmd, packet, NetEvent.type.failedMove, packet.Result);
                }
            }
        }

        // 发送接续命令
        public void SendContinue(List<Channel> listChl) {
            // Unlike SendStop, non-Plus continue commands are stored with SaveCmd as CmdContinue
            // objects instead of being sent directly.
            var map = SplitByDev(listChl);
            foreach (var groups in map) {
                if (DevType.IsPlus(groups[0].DevType)) {
                    SendPlusContinue(groups);
                    continue;
                }
                var map2 = (SplitByUnit(groups));
                foreach (var groups2 in map2) {
                    // A zero mask means no channel in this unit can be continued, so the unit is
                    // skipped and the parent is not notified for it.
                    UInt64 ullChl = GetContinueChl(groups2);
                    if (ullChl == 0) continue;

                    CmdContinue cmd = new CmdContinue(this);
                    cmd.Cmd.DevType = (BYTE)groups2[0].DevType;
                    cmd.Cmd.DevID =groups2[0].DevID;
                    cmd.Cmd.UnitID = groups2[0].UnitID;
                    cmd.Cmd.ChannelID = ullChl;
                    SaveCmd(groups2[0].DevType, (int)groups2[0].DevID, cmd);
                    LogHit(string.Format("发送接续命令，{0}-{1}-{2}-0x{3:X}",
                        groups2[0].DevType, groups2[0].DevID, groups2[0].UnitID, ullChl));
                    // The parent gets one Continue event per unit that produced a command,
                    // carrying that unit's channel list.
                    SendMsgToParent(NetEvent.type.Continue, cmd.Cmd.DevType, cmd.Cmd.DevID, (byte)0, groups2);
                }
            }
        }

        // 接续测试回应
        void OnRespContinue(List<byte> data) {
            // The sequence advances with kind Continue and a fixed 0 argument, whatever
            // packet.Result holds.
            PacketContinueResp packet = new PacketContinueResp();
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("接续测试回应解包失败"));
                return;
            }
            LogDebug(string.Format("接续测试回应，{0}-{1}-{2}-0x{3:X}，result:{4}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.ChannelID, packet.Result));

            // 发送下一个命令
            SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.Continue, 0);
        }

        // 发送跳转命令
        public void SendJump(List<Channel> listChl, List<int> listSubStep) {
            // An empty step list rejects the whole call; the non-Plus paths below use only
            // listSubStep[0].
            if (listSubStep.Count <= 0) {
                LogErr("跳转工步为空");
                return;
            }

            // Types accepted by IsPlus go to SendPlusJump even if they also compare at or above
            // BTS83; the remaining types at or above BTS83 by enum value take the protobuf path in
            // SendJump83.
            var map = SplitByDev(listChl);
            foreach (var groups in map) {
                if (DevType.IsPlus(groups[0].DevType)) {
                    SendPlusJump(groups, listSubStep);
                    continue;
                }else if (groups[0].DevType >= DevType.type.BTS83)
                {
                    SendJump83(groups, listSubStep[0]);
                    continue;
                }
                var map2 = (SplitByUnit(groups));
                foreach (var groups2 in map2) {
                    // Types below BTS83 build one stored CmdJump per unit with a non-zero mask.
                    UInt64 ullChl = GetJumpChl(groups2);
                    if (ullChl == 0) continue;

                    CmdJump cmd = new CmdJump(this);
                    cmd.Cmd.DevType = (BYTE)groups2[0].DevType;
                    cmd.Cmd.DevID = groups2[0].DevID;
                    cmd.Cmd.UnitID =groups2[0].UnitID;
                    cmd.Cmd.ChannelID = ullChl;
                    // The step number is cast to ushort; in the default unchecked context 65536
                    // would become 0.
                    cmd.Cmd.StepID = (ushort)listSubStep[0];
                    SaveCmd(groups2[0].DevType, (int)groups2[0].DevID, cmd);
                    LogHit(string.Format("发送跳转命令，{0}-{1}-{2}-0x{3:X},跳转工步号:{4}",
                        groups2[0].DevType, groups2[0].DevID, groups2[0].UnitID, ullChl, listSubStep[0]));
                }
            }
        }

        // 发送跳转BTS83命令
        void SendJump83(List<Channel> listChl, int nStepID) {
            // Each unit with a non-zero jump mask gets its own protobuf packet, sent immediately
            // and not stored, so OnRespJump83 does not call SendNextCmd.
            var map = (SplitByUnit(listChl));
            foreach (var groups in map) {
                UInt64 ullChl = GetJumpChl(groups);
                if (ullChl == 0) continue;

                PacketProto packet = new PacketProto((ushort)236, ProtocJump83.DefaultInstance);
                // Protobuf messages are immutable, so the default instance is copied into a
                // builder, filled, and the built message put back into packet.Proto.
                ProtocJump83.Builder builder = ((ProtocJump83)packet.Proto).ToBuilder();
                builder.DevType = (int)groups[0].DevType;
                builder.DevID = (int)groups[0].DevID;
                builder.UnitID = (int)groups[0].UnitID;
                // The unsigned mask is reinterpreted as long; a mask with the top bit set becomes
                // negative but keeps the same bits.
                builder.Channel = (long)ullChl;
                builder.StepID = nStepID;
                packet.Proto = builder.Build();

                SendCmd(packet);
                LogHit(string.Format("发送跳转命令，{0}-{1}-{2}-0x{3:X},跳转工步号:{4}",
                    groups[0].DevType, groups[0].DevID, groups[0].UnitID, ullChl, nStepID));
            }
        }

        // BTS83跳转回应
        void OnRespJump83(List<byte> data) {
            // Decoded through ProtocJump83Resp, and the channel is read from the proto body rather
            // than from the packet header.
            PacketProtoResp packet = new PacketProtoResp(0);
            packet.ParseProto += ProtocJump83Resp.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("BTS83跳转回应解包失败"));
                return;
            }
            ProtocJump83Resp proto = (ProtocJump83Resp)packet.Proto;
            // X8 pads the channel mask to at least eight hex digits, e.g. 5 prints as 00000005.
            LogDebug(string.Format("BTS83跳转回应，{0}-{1}-{2}-0x{3:X8}，result:{4}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, proto.Channel, packet.Result));
        }

        // 跳转测试回应
        void OnRespJump(List<byte> data) {
            // Non-83 jump responses advance the stored sequence with kind Jump and a fixed 0
            // argument.
            PacketJumpResp packet = new PacketJumpResp();
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("跳转测试回应解包失败"));
                return;
            }
            LogDebug(string.Format("跳转测试回应，{0}-{1}-{2}-0x{3:X}，result:{4}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.ChannelID, packet.Result));

            // 发送下一个命令
            SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.Jump, 0);
        }

        //用户向仪器发送控制启停协议
        public void SendChlCtrl(Channel chl, int nCtrl) {
            // Controls one channel; nCtrl is copied unchanged into CtrlType, and the packet is
            // sent directly without SaveCmd.
            PacketProto packet = new PacketProto((ushort)220, ProtocSendChlCtrl.DefaultInstance);
            ProtocSendChlCtrl.Builder builder = ((ProtocSendChlCtrl)packet.Proto).ToBuilder();
            builder.DevType = (int)chl.DevType;
            builder.DevID = (int)chl.DevID;
            builder.UnitID = (int)chl.UnitID;
            builder.ChlID = (int)chl.ChlID;
            builder.CtrlType = nCtrl;
            LogHit(string.Format("{0}发送通道控制:{1}", chl.ToString(), nCtrl));
            packet.Proto = builder.Build();
            SendCmd(packet);
        }
        // 通道控制回应
        void OnRespChlCtrl(List<byte> data) {
            // The response is only decoded and logged; nothing is forwarded to the parent.
            PacketProtoResp packet = new PacketProtoResp(0);
            packet.ParseProto += ProtocSendChlCtrlResp.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("通道控制回应解包失败"));
                return;
            }
            LogDebug(string.Format("通道控制回应，{0}-{1}-{2}，result:{3}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.Result));
        }

        // 发送清除标记命令
        // bAllow=true:允许发送命令到多个单元，bAllow=false:不允许发送命令到多个单元
        public void SendResetChlStatus(List<Channel> listChl, bool bAllow = true) {
            // 按设备分割
            var map = SplitByDev(listChl);
            // An empty grouping is only logged; the loop below then has nothing to do.
            if (map.Count == 0)
            {
                LogHit(string.Format("按设备ID分割后数据为空"));
            }
            foreach (var groups in map) {
                Device dev = LookForDev(groups[0].DevType, groups[0].DevID);
                // Unknown or offline devices are skipped with a log line; the text falls back to
                // type-id when no Device object was found.
                if (dev == null || !dev.IsOnline) {
                    LogHit(string.Format("设备{0}离线，对应通道不能清除标记",
                        dev == null ? string.Format("{0}-{1}", groups[0].DevType, groups[0].DevID) : dev.ToString()));
                    continue;
                }
                else if (DevType.IsPlus(groups[0].DevType)) {
                    SendPlusClear(groups);
                    continue;
                }
                var map2 = (SplitByUnit(groups));
                foreach (var groups2 in map2) {
                    // 收集可清除标记的通道
                    UInt64 ullChl = GetResetChlStatusChl(groups2, bAllow);
                    // A zero mask is logged with device and unit and the unit is skipped.
                    if (ullChl == 0) {
                        LogHit(string.Format("当前单元无可发送的通道，{0}-{1}", groups2[0].DevID, groups2[0].UnitID));
                        continue;
                    }
                    CmdResetChlStatus cmd = new CmdResetChlStatus(this);
                    cmd.Cmd.DevType = (BYTE)groups2[0].DevType;
                    cmd.Cmd.DevID = groups2[0].DevID;
                    cmd.Cmd.UnitID = groups2[0].UnitID;
                    cmd.Cmd.ChannelID = ullChl;
                    // The command is stored before the parent gets the ClearFlag event for this
                    // unit.
                    SaveCmd(groups2[0].DevType, (int)groups2[0].DevID, cmd);
                    LogHit(string.Format("发送清除标记命令，{0}-{1}-{2}-0x{3:X}",
                        groups2[0].DevType, groups2[0].DevID, groups2[0].UnitID, ullChl));
                    SendMsgToParent(NetEvent.type.ClearFlag, cmd.Cmd.DevType, cmd.Cmd.DevID, (byte)0, groups2);
                }
            }
        }

        public override void SendClearFlag(List<Channel> listChl) {
            // Uses the default bAllow value of true.
            SendResetChlStatus(listChl);
        }

        // 清除标记回应
        void OnRespResetChlStatus(List<byte> data) {
            PacketResetChlStatusResp packet = new PacketResetChlStatusResp();
            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("清除标记回应解包失败"));
                return;
            }
            LogDebug(string.Format("清除标记回应，{0}-{1}-{2}-0x{3:X}，result:{4}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.ChannelID, packet.Result));

            // 判断是否发送下一个命令
            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>();
            list.Add(CmdToSvr.CmdType.ResetChlStatus);
            list.Add(CmdToSvr.CmdType.ResetChlStatusEx);
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, list, 0);
            // Success is reported as successSendStart with the channel mask; a failure result is
            // not reported to the parent here.
            if (ResultSuccess((int)packet.Result)) {
                SendMsgToParent(cmd, packet, NetEvent.type.successSendStart, packet.ChannelID);
            }
        }

        // 下发全局保护参数
        public void SendGlobalPrt(SysGlobalPrt prt, Device device, bool bSendAll) {
            // 下发给所有的设备，用于刷新配置页面
            if (bSendAll) {
                // With bSendAll the device argument is not used; every device of every type is
                // walked and offline ones are skipped.
                List<Device> devs = LookForAllDev(DevType.type.All);
                foreach (Device dev in devs) {
                    if (!dev.IsOnline)  continue;
                    SendGlobalPrtByDev(prt, dev, true);
                }
            } else {
                Common.LogFile.LogHit(string.Format("设备{0}-下发全局保护参数到指定设备", device.DevUid));
                // The single-device path does no online check here; SendGlobalPrtByDev only sends
                // to online devices.
                SendGlobalPrtByDev(prt, device, true);
            }
        }

        // 根据设定的参数支持情况下发
        public void SendGlobalPrtByDev(SysGlobalPrt prt, Device dev, bool bSend) {
            // Each unsupported parameter aborts the whole send for the device, e.g. a non-Plus
            // device with a non-blank FanOpenTime logs an error and receives nothing.
            if (prt.IsRevDataAddTime && dev.DevType < DevType.type.BTS8000_C) {
                LogErr(string.Format("设备{0}不支持发送全局保护参数\"工步切换时未收到下位机数据不开始工步时间累计\"",
                    dev.ToString()));
                return;
            }
            if (!string.IsNullOrWhiteSpace(prt.CommunicateErrTime)
                    && !DevType.IsPlus(dev.DevType)) {
                LogErr(string.Format("设备{0}不支持发送全局保护参数\"通讯异常超时时间\"", dev.ToString()));
                return;
            }

            if ((!string.IsNullOrWhiteSpace(prt.FanOpenTime)
                    || !string.IsNullOrWhiteSpace(prt.FanCloseTime))
                    && !DevType.IsPlus(dev.DevType)) {
                LogErr(string.Format("设备{0}不支持发送全局保护参数\"风扇设置\"",
                    dev.ToString()));
                return;
            }

            // Online Plus devices take the Plus sender and return, so the BTS82 branch below only
            // sees non-Plus devices.
            if (dev.IsOnline && DevType.IsPlus(dev.DevType)) {
                SendGlobalPrtPlus(dev, prt, bSend);
                return;
            }

            // An offline device, or a non-Plus type below BTS82, gets nothing and no log line.
            if (dev.IsOnline && dev.DevType >= DevType.type.BTS82) {
                // 打包	
                PacketProto packet = new PacketProto((ushort)215, ProtocSetGrobalProtect82.DefaultInstance);
                ProtocSetGrobalProtect82.Builder builder = ((ProtocSetGrobalProtect82)packet.Proto).ToBuilder();
                builder.DevType = (int)dev.DevType;
                builder.DevID = (int)dev.DevID;
                List<byte> listBuf = new List<byte>();
                // The parameters are encoded per device into a byte list and copied into the
                // protobuf byte field.
                prt.Encode(listBuf, dev);
                builder.SetDataBuf(Google.ProtocolBuffers.ByteString.CopyFrom(listBuf.ToArray()));
                packet.Proto = builder.Build();
                LogDebug(string.Format("设备{0}发送全局保护参数", dev.ToString()));
                SendCmd(packet);
            }
        }

        public void SetGlobalPrt(Step step) {
            // The step's global protection is cleared when SvrIP differs from the loopback literal
            // and RemoteServer is false; any other spelling of the local host counts as remote
            // here.
            if (SvrIP != "127.0.0.1" && step.GlobalPrt != null && !step.GlobalPrt.RemoteServer)
            {
                step.GlobalPrt = null;
            }
        }

        // 下发全局保护参数回应
        void OnRespSendGlobalPrt(List<byte> data) {
            PacketProtoResp packet = new PacketProtoResp(0);
            packet.ParseProto += ProtocSetGrobalProtect82Resp.ParseFrom;

            if (packet.Decode(data.ToArray()) < 0) {
                LogErr(string.Format("全局保护参数回应解包失败"));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}全局保护参数回应:{2}", 
                CommonEx.GetDevTypeStr(packet.DevType), packet.DevID, packet.Result));
            // The sequence advances with kind SendPrt before the result is checked, so it moves on
            // after failures too; a failure is only logged.
            SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.SendPrt, packet.Result);
            if (!ResultSuccess((int)packet.Result)) {
                LogErr(string.Format("设备{0}-{1}全局保护参数回应失败:{2}", CommonEx.GetDevTypeStr(packet.DevType), packet.DevID, packet.Result));
            }
        }

        // 发送工步
        public void SendResetStep(Channel chl, Step step, object parent = null,
            bool bIsBusIndexMap = false, bool bRestDbcMap = true) {
            // Dispatch is by exact type; BTS83 and BTS8000_C share the BTS83 path, and unsupported
            // types only log.
            LogHit(string.Format("通道{0}重置工步", chl.ToString()));
            if (chl.DevType == DevType.type.BTS5000) {
                SendResetStep80(chl, step, parent);
            } else if (chl.DevType == DevType.type.BTS7000) {

                SendResetStep81(chl, step, parent);
            } else if (chl.DevType == DevType.type.BTS82) {
                SendResetStep82(chl, step, parent, bIsBusIndexMap, bRestDbcMap);
            } else if (chl.DevType == DevType.type.BTS83 || chl.DevType == DevType.type.BTS8000_C) {
                SendResetStep83(chl, step, parent, bIsBusIndexMap, bRestDbcMap);
            } else if (DevType.IsPlus(chl.DevType)) {
                SendResetStep85(chl, step, parent, bIsBusIndexMap, bRestDbcMap);
            } else {
                LogErr(string.Format("暂不支持设备类型{0}", chl.DevType));
            }
            // This ResetStep event is sent after every branch, including unsupported types and the
            // early returns inside the senders.
            SendMsgToParent(NetEvent.type.ResetStep, (BYTE)chl.DevType, chl.DevID, (byte)0, chl);
        }

        // 发送工步BTS80
        void SendResetStep80(Channel chl, Step step, object parent = null) {
            // The device is needed by SetStep; when it is missing the method returns with no
            // EncodeStepFailed event.
            Device dev = LookForDev(chl.DevType, chl.DevID);
            if (dev == null) {
                LogErr(string.Format("SendResetStep80 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return;
            }

            // Each reset gets a new GUID, stored as its 16 raw bytes and logged in hex.
            Guid tempGuid = Guid.NewGuid();
            CmdResetStep80 cmd = new CmdResetStep80(this);
            cmd.Parent = parent;
            cmd.DevType = (BYTE)chl.DevType;
            // DevID and ChlID are cast to byte, so 300 would become 44; UnitID is assigned without
            // a cast.
            cmd.DevID = (BYTE)chl.DevID;
            cmd.UnitID = chl.UnitID;
            cmd.ChlID = (BYTE)chl.ChlID;
            cmd.Guid = tempGuid.ToByteArray();
            cmd.CurrRange = chl.ChgParalRange;
            // If SetStep fails, the command is not stored and the parent receives EncodeStepFailed
            // with cmd.ErrCode.
            if (!cmd.SetStep(step, dev)) {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", chl.DevType, chl.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (BYTE)chl.DevType, chl.DevID, (byte)0, cmd.ErrCode);
                return;
            }
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.sysConfig = this.sysConfig;
            // The command is stored only after the step, file name, test name and configuration
            // are all set.
            SaveCmd(chl.DevType, (int)chl.DevID, cmd);
            LogHit(string.Format("发送重置命令，{0}, 重置工步号:{1},GUID:{2}",
                chl.ToString(), step.StartStepID, Common.StrChg.BufToStr16(cmd.Guid, false)));
        }

        // 发送工步BTS81
        void SendResetStep81(Channel chl, Step step, object parent = null) {
            // Same steps as SendResetStep80, building a CmdResetStep81 instead.
            Device dev = LookForDev(chl.DevType, chl.DevID);
            if (dev == null) {
                LogErr(string.Format("SendResetStep81 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return;
            }

            Guid tempGuid = Guid.NewGuid();
            CmdResetStep81 cmd = new CmdResetStep81(this);
            cmd.Parent = parent;
            cmd.DevType = (BYTE)chl.DevType;
            cmd.DevID = (BYTE)chl.DevID;
            cmd.UnitID = chl.UnitID;
            cmd.ChlID = (BYTE)chl.ChlID;
            cmd.Guid = tempGuid.ToByteArray();
            cmd.CurrRange = chl.ChgParalRange;
            if (!cmd.SetStep(step, dev)) {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", chl.DevType, chl.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (BYTE)chl.DevType, chl.DevID, (byte)0, cmd.ErrCode);
                return;
            }
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.sysConfig = this.sysConfig;
            SaveCmd(chl.DevType, (int)chl.DevID, cmd);
            LogHit(string.Format("发送重置命令，{0}, 重置工步号:{1},GUID:{2}",
                chl.ToString(), step.StartStepID, Common.StrChg.BufToStr16(cmd.Guid, false)));
        }

        // 发送工步BTS82
        void SendResetStep82(Channel chl, Step step, object parent = null,
            bool bIsBusIndexMap = false, bool bRestDbcMap = true) {
            // Passes BTS82 explicitly along with both map flags to the shared PreResetStep
            // routine.
            PreResetStep(DevType.type.BTS82, chl, step, parent, bIsBusIndexMap, bRestDbcMap);
        }

        // 发送工步BTS83
        void SendResetStep83(Channel chl, Step step, object parent = null, bool bIsBusIndexMap = false, bool bRestDbcMap = true) {
            // BTS83 is passed even when the channel is a BTS8000_C, since both types are routed
            // here.
            PreResetStep(DevType.type.BTS83, chl, step, parent, bIsBusIndexMap, bRestDbcMap);
        }
    }
}
