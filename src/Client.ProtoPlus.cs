/*
 * Builds protobuf command packets for "Plus" devices and handles their replies, covering three
 * tasks: global protection settings, stopping channels and resuming channels. Each sender starts a
 * PacketPlus from the message's DefaultInstance, edits it through ToBuilder, puts the built
 * message back into packet.Proto and hands it to SendPlusCmd. Each handler sets a ParseFrom
 * delegate on a PacketPlusResp and gives up if Decode returns a negative value. Otherwise it calls
 * SendNextCmd to get the pending command queued for that device, then reports the outcome through
 * SendMsgToParent or a dedicated event. The device's GlobPrt is shared state: the sender clears it
 * and the reply handler fills it again.
 */
using BTSPLUS;
using Common;
using google.protobuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// 发送全局保护,目前只有SVR端应用
        /// </summary>
        /// <param name="dev">设备</param>
        /// <param name="prt">全局保护</param>
        /// <param name="bSend">true-发送执行 false-模拟</param>
        private void SendGlobalPrtPlus(Common.Device dev, SysGlobalPrt prt, bool bSend = false)
        {
            // When AllowGlobalPrtPlus is false the method returns before any change, so
            // dev.GlobPrt keeps its old value and no packet is sent.
            if (!AllowGlobalPrtPlus)
            {
                return;
            }
            // The cached settings are cleared before sending. OnPlusRespSendGlobalPrt assigns them
            // again only on a successful reply whose ProcessType is 1, so until then readers see
            // null.
            dev.GlobPrt = null;
            // The default instance is immutable, so fields are set on a builder copy; the result
            // replaces packet.Proto further down.
            PacketPlus packet = new PacketPlus(PacketPlus.Packet.RequestPrtSett, TPacketGlobalPrt.DefaultInstance);
            TPacketGlobalPrt.Builder builder = ((TPacketGlobalPrt)packet.Proto).ToBuilder();
            // The header addresses the target by device type and device id; the body carries only
            // protection fields.
            packet.DevType = (byte)dev.DevType;
            packet.DevID = dev.DevID;

            // Each optional threshold is set only when its string is non-blank. A blank string
            // leaves the field unset, so the matching Has flag is false in the message. Strings go
            // through ToDisplayValue with the field's unit index and are then narrowed to float.
            if (!string.IsNullOrWhiteSpace(prt.FireTempH))
            {
                builder.FireTempUpper = FloatValue.CreateBuilder().SetValue((float)prt.FireTempH.ToDisplayValue(Unit.UnitIndex.温度)).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.FireTempL))
            {
                builder.FireTempLower = FloatValue.CreateBuilder().SetValue((float)prt.FireTempL.ToDisplayValue(Unit.UnitIndex.温度)).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.FixErrVoltH))
            {
                builder.FixErrVoltUpper = FloatValue.CreateBuilder().SetValue((float)prt.FixErrVoltH.ToDisplayValue(Unit.UnitIndex.电压)).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.FixErrVoltL))
            {
                builder.FixErrVoltLower = FloatValue.CreateBuilder().SetValue((float)prt.FixErrVoltL.ToDisplayValue(Unit.UnitIndex.电压)).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.FixErrAuxVoltH))
            {
                builder.FixErrAuxVoltUpper = FloatValue.CreateBuilder().SetValue((float)prt.FixErrAuxVoltH.ToDisplayValue(Unit.UnitIndex.电压)).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.FixErrAuxVoltL))
            {
                builder.FixErrAuxVoltLower = FloatValue.CreateBuilder().SetValue((float)prt.FixErrAuxVoltL.ToDisplayValue(Unit.UnitIndex.电压)).Build();
            }

            // The release-air-pressure group is sent only when all four strings are filled. If any
            // one is blank, the whole sub-message is omitted.
            if (!string.IsNullOrWhiteSpace(prt.ReleaseP1) && !string.IsNullOrWhiteSpace(prt.ReleaseP2) && !string.IsNullOrWhiteSpace(prt.ReleaseT1) && !string.IsNullOrWhiteSpace(prt.ReleaseT2))
            {
                TReleaseAirPressureTimeOut.Builder sub = TReleaseAirPressureTimeOut.CreateBuilder();
                sub.P1 = (float)prt.ReleaseP1.ToDisplayValue(Unit.UnitIndex.气压);
                sub.P2 = (float)prt.ReleaseP2.ToDisplayValue(Unit.UnitIndex.气压);
                // The two times use the time unit and ToUInt32, while the two pressures above stay
                // float.
                sub.T1 = prt.ReleaseT1.ToDisplayValue(Unit.UnitIndex.时间).ToUInt32();
                sub.T2 = prt.ReleaseT2.ToDisplayValue(Unit.UnitIndex.时间).ToUInt32();
                builder.ReleaseAirPressureTimeOut = sub.Build();
            }

            // The idle volt/press pair is all-or-nothing, like the release group: both strings
            // must be non-blank.
            if (!string.IsNullOrWhiteSpace(prt.PressCheckCnd) && !string.IsNullOrWhiteSpace(prt.PressCheckVoltL))
            {
                TIdleVoltPress.Builder sub = TIdleVoltPress.CreateBuilder();
                sub.Press = (float)prt.PressCheckCnd.ToDisplayValue(Unit.UnitIndex.压力);
                sub.Volt = (float)prt.PressCheckVoltL.ToDisplayValue(Unit.UnitIndex.电压);
                builder.IdleVoltPress = sub.Build();
            }

            // ZeroRecord is numeric, so 0 means "not set". Nonzero values are sent as-is, with no
            // unit conversion.
            if (prt.ZeroRecord != 0)
            {
                builder.RecordZeroTime = UInt32Value.CreateBuilder().SetValue((uint)prt.ZeroRecord).Build();
            }

            if (!string.IsNullOrWhiteSpace(prt.CommunicateErrTime))
            {
                builder.CommAbnormalTimeout = UInt32Value.CreateBuilder().SetValue((uint)prt.CommunicateErrTime.ToDisplayValue(Unit.UnitIndex.时间)).Build();
            }

            // Unlike the groups above, the fan control is sent when either time is present, and
            // then both strings are converted.
            if (!string.IsNullOrWhiteSpace(prt.FanOpenTime) || !string.IsNullOrWhiteSpace(prt.FanCloseTime))
            {
                TProtoFanCtrl.Builder sub = TProtoFanCtrl.CreateBuilder();
                // The fan times use the duration unit index (时长), which is separate from the time
                // unit (时间) used for timeouts.
                sub.OpenTime = (uint)prt.FanOpenTime.ToDisplayValue(Unit.UnitIndex.时长);
                sub.CloseTime = (uint)prt.FanCloseTime.ToDisplayValue(Unit.UnitIndex.时长);
                builder.FanCtrl = sub.Build();
            }

            // These four fields are set on every call, whatever the input. The booleans are
            // encoded as 1 for true and 0 for false.
            builder.StepSwitchProtWhenFanAbor = UInt32Value.CreateBuilder().SetValue(prt.PrtWhenPanErr).Build();
            builder.StepSwitchCountTimeWhenRecvXwjData = UInt32Value.CreateBuilder().SetValue((uint)(prt.IsRevDataAddTime ? 1 : 0)).Build();
            builder.CCDelaySampling = UInt32Value.CreateBuilder().SetValue((uint)(prt.IsCCDelaySampling ? 1 : 0)).Build();
            // ProcessType carries the bSend flag: 2 when bSend is true (execute) and 1 when it is
            // false (simulate, as the summary says). The reply handler only stores settings when
            // the echoed value is 1.
            builder.ProcessType = UInt32Value.CreateBuilder().SetValue((uint)(bSend ? 2 : 1)).Build();
            packet.Proto = builder.Build();
            LogDebug(string.Format("设备{0}发送全局保护", dev.ToString()));
            // The device's reply is handled by OnPlusRespSendGlobalPrt.
            SendPlusCmd(packet);
        }

        /// <summary>
        /// 完美响应发送全局保护设置
        /// </summary>
        private void OnPlusRespSendGlobalPrt(List<byte> data)
        {
            // Decode relies on the ParseProto delegate to turn the payload into a TRespGlobalPrt.
            // A negative return means the bytes could not be unpacked, and nothing further
            // happens.
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespGlobalPrt.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送全局保护解包失败"));
                return;
            }
            // The subflag check only controls this log line; processing below runs for any
            // subflag.
            if (packet.SubFlagg == PacketPlus.SubFlag.Resp)
            {
                LogDebug(string.Format("发送全局保护回应:{0}", packet.ResultStr));
            }
            // SendNextCmd gets the device, these accepted command types and the result code. The
            // command it returns supplies the channel, step and parent for the events below.
            List<CmdToSvr.CmdType> listCmdType = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.开始测试, CmdToSvr.CmdType.模块隔离, CmdToSvr.CmdType.历史接续, CmdToSvr.CmdType.模块升级 };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, listCmdType, packet.ResultEx);
            // A failed result is reported as failedSendStep and stops here, so GlobPrt stays null
            // as set by the sender.
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送全局保护回应:{2}", (DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendStep, packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                return;
            }

            // If the device cannot be found the reply is dropped silently and no success event is
            // raised.
            var dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
            if (dev == null)
            {
                return;
            }

            // A fresh settings object is filled only from fields present in the reply; absent
            // fields keep the SysGlobalPrt defaults.
            Common.SysGlobalPrt prt = new SysGlobalPrt();
            TRespGlobalPrt resp = (TRespGlobalPrt)packet.Proto;
            // Only replies echoing ProcessType 1 update the device and raise SendGlobalPrtSuccess.
            // Other values end the handler without an event.
            if (resp.RespGlobalPrt.ProcessType.Value == 1)
            {
                if (resp.RespGlobalPrt.HasFireTempUpper)
                {
                    // ToBaseValue reverses the ToDisplayValue conversion applied when sending, and
                    // the result is stored back as a string.
                    prt.FireTempH = resp.RespGlobalPrt.FireTempUpper.Value.ToBaseValue(Unit.UnitIndex.温度).ToString();
                }

                if (resp.RespGlobalPrt.HasFireTempLower)
                {
                    prt.FireTempL = resp.RespGlobalPrt.FireTempLower.Value.ToBaseValue(Unit.UnitIndex.温度).ToString();
                }

                if (resp.RespGlobalPrt.HasFixErrVoltUpper)
                {
                    prt.FixErrVoltH = resp.RespGlobalPrt.FixErrVoltUpper.Value.ToBaseValue(Unit.UnitIndex.电压).ToString();
                }

                if (resp.RespGlobalPrt.HasFixErrVoltLower)
                {
                    prt.FixErrVoltL = resp.RespGlobalPrt.FixErrVoltLower.Value.ToBaseValue(Unit.UnitIndex.电压).ToString();
                }

                if (resp.RespGlobalPrt.HasReleaseAirPressureTimeOut)
                {
                    prt.ReleaseP1 = resp.RespGlobalPrt.ReleaseAirPressureTimeOut.P1.ToBaseValue(Unit.UnitIndex.气压).ToString();
                    prt.ReleaseP2 = resp.RespGlobalPrt.ReleaseAirPressureTimeOut.P2.ToBaseValue(Unit.UnitIndex.气压).ToString();
                    // The uint times are widened to float so they can go through the same
                    // ToBaseValue conversion.
                    prt.ReleaseT1 = ((float)resp.RespGlobalPrt.ReleaseAirPressureTimeOut.T1).ToBaseValue(Unit.UnitIndex.时间).ToString();
                    prt.ReleaseT2 = ((float)resp.RespGlobalPrt.ReleaseAirPressureTimeOut.T2).ToBaseValue(Unit.UnitIndex.时间).ToString();
                }

                if (resp.RespGlobalPrt.HasFixErrAuxVoltUpper)
                {
                    prt.FixErrAuxVoltH = resp.RespGlobalPrt.FixErrAuxVoltUpper.Value.ToBaseValue(Unit.UnitIndex.电压).ToString();
                }

                if (resp.RespGlobalPrt.HasFixErrAuxVoltLower)
                {
                    prt.FixErrAuxVoltL = resp.RespGlobalPrt.FixErrAuxVoltLower.Value.ToBaseValue(Unit.UnitIndex.电压).ToString();
                }

                if (resp.RespGlobalPrt.HasIdleVoltPress)
                {
                    prt.PressCheckCnd = resp.RespGlobalPrt.IdleVoltPress.Press.ToBaseValue(Unit.UnitIndex.压力).ToString();
                    prt.PressCheckVoltL = resp.RespGlobalPrt.IdleVoltPress.Volt.ToBaseValue(Unit.UnitIndex.电压).ToString();
                }

                if (resp.RespGlobalPrt.HasFanCtrl)
                {
                    // The fan times are converted back with the duration unit index, matching how
                    // they were sent.
                    prt.FanOpenTime = ((float)resp.RespGlobalPrt.FanCtrl.OpenTime).ToBaseValue(Unit.UnitIndex.时长).ToString();
                    prt.FanCloseTime = ((float)resp.RespGlobalPrt.FanCtrl.CloseTime).ToBaseValue(Unit.UnitIndex.时长).ToString();
                }

                if (resp.RespGlobalPrt.HasCommAbnormalTimeout)
                {
                    prt.CommunicateErrTime = ((float)resp.RespGlobalPrt.CommAbnormalTimeout.Value).ToBaseValue(Unit.UnitIndex.时间).ToString();
                }

                if (resp.RespGlobalPrt.HasStepSwitchProtWhenFanAbor)
                {
                    // The uint value goes through its string form into byte.Parse, so values above
                    // 255 throw OverflowException.
                    prt.PrtWhenPanErr = byte.Parse(resp.RespGlobalPrt.StepSwitchProtWhenFanAbor.Value.ToString());
                }

                if (resp.RespGlobalPrt.HasRecordZeroTime)
                {
                    prt.ZeroRecord = byte.Parse(resp.RespGlobalPrt.RecordZeroTime.Value.ToString());
                }

                if (resp.RespGlobalPrt.HasStepSwitchCountTimeWhenRecvXwjData)
                {
                    // Only the value 1 maps to true; 0 and any other number give false.
                    prt.IsRevDataAddTime = byte.Parse(resp.RespGlobalPrt.StepSwitchCountTimeWhenRecvXwjData.Value.ToString()) == 1;
                }

                if (resp.RespGlobalPrt.HasCCDelaySampling)
                {
                    prt.IsCCDelaySampling = resp.RespGlobalPrt.CCDelaySampling.Value == 1;
                }

                // The cached settings are replaced as a whole, so settings missing from the reply
                // are not carried over from the earlier object.
                dev.GlobPrt = prt;
                SendMsgToParent(cmd, packet, NetEvent.type.SendGlobalPrtSuccess, packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
            }
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="listChl">要停止测试的通道</param>
        /// <param name="bAllowStopWhenPause">暂停时是否允许停止</param>
        private void SendPlusStop(List<Common.Channel> listChl, bool bAllowStopWhenPause)
        {
            // An empty list sends nothing. The header below takes the device from the first
            // channel, so every channel in the list is expected to belong to that device.
            if (listChl.Count <= 0)
            {
                return;
            }
            PacketPlus packet = new PacketPlus(PacketPlus.Packet.StopWork, TPacketStop.DefaultInstance);
            TPacketStop.Builder builder = ((TPacketStop)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;
            string str = string.Empty;
            foreach (var item in listChl)
            {
                // A channel is included only when WorkType.AllowStop accepts its work type and
                // device type under the pause flag, and IsCaling is false. Unlike
                // SendPlusContinue, the packet is sent even if no channel passes this filter.
                if (Common.WorkType.AllowStop(item.WorkTypee, item.DevType, bAllowStopWhenPause) && !item.IsCaling)
                {
                    builder.ChNoList.Add((uint)item.ChlID);
                    // This builds a text list for the log only; for example, channels 3 and 5 give
                    // "3、5、".
                    str += (item.ChlID).ToString() + "、";
                }
            }
            packet.Proto = builder.Build();
            LogHit(string.Format("设备{0}-{1}发送停止测试，通道:{2}", listChl[0].DevType, listChl[0].DevID, str));
            SendPlusCmd(packet);
        }

        /// <summary>
        /// 停止响应
        /// </summary>
        private void OnPlusRespStop(List<byte> data)
        {
            // Decoding follows the same pattern as the other handlers, with TRespStop as the
            // parser.
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespStop.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送停止测试解包失败"));
                return;
            }
            // Only replies marked Resp are acted on.
            if (packet.SubFlagg == PacketPlus.SubFlag.Resp)
            {
                Common.LogFile.LogHit(string.Format("停止测试回应:{0}", (packet.ResultStr)));
                // A stop reply matters to the command queue only when the device's last command is
                // a CmdMovePlus. In that case the queue is advanced with the 模块接续 type, and a
                // failure is reported as failedMove with no command attached.
                CmdBase cmdBase = GetLastCmd((DevType.type)packet.DevType, packet.DevID);
                if (cmdBase is CmdMovePlus)
                {
                    SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.模块接续, packet.ResultEx);
                    if (!ResultSuccess(packet.ResultEx))
                    {
                        SendMsgToParent(null, packet, NetEvent.type.failedMove);
                    }
                }
            }
        }

        /// <summary>
        /// 接续
        /// </summary>
        /// <param name="listChl">要接续的通道</param>
        private void SendPlusContinue(List<Common.Channel> listChl)
        {
            // An empty list returns at once; the first channel supplies the device header.
            if (listChl.Count <= 0)
            {
                return;
            }
            PacketPlus packet = new PacketPlus(PacketPlus.Packet.ContineWork, TPacketResume.DefaultInstance);
            TPacketResume.Builder builder = ((TPacketResume)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;
            string str = string.Empty;
            foreach (var item in listChl)
            {
                // A channel is resumed only if ForbidResume is false, WorkType.AllowContinue
                // accepts its work type and IsCaling is false.
                if (!item.ForbidResume && Common.WorkType.AllowContinue(item.WorkTypee) && !item.IsCaling) 
                {
                  builder.ChNoList.Add((uint)item.ChlID);
                  str += (item.ChlID).ToString() + "、";
                }
            }
            // This log line is written before the empty check, so an empty channel string is
            // logged just before the zero-count message.
            LogHit(string.Format("设备{0}-{1}发送接续测试，通道:{2}", listChl[0].DevType, listChl[0].DevID, str));
            // If every channel was filtered out, nothing is sent and no Continue event is raised.
            if (builder.ChNoList.Count <= 0)
            {
                LogHit("要接续的通道数量为0");
                return;
            }
            packet.Proto = builder.Build();
            SendPlusCmd(packet);
            // The Continue event carries the whole listChl argument, including channels that were
            // filtered out of the packet.
            SendMsgToParent(null, packet, NetEvent.type.Continue, listChl);
        }

        /// <summary>
        /// 完美接续响应
        /// </summary>
        private void OnPlusRespContinue(List<byte> data)
        {
            // Decoding follows the same pattern as the other handlers, with TRespResume as the
            // parser.
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespResume.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送接续测试解包失败"));
                return;
            }

            // This accepted-type list has 模块接续 where the global protection handler has 开始测试.
            // SendNextCmd runs before the subflag check, so the queue advances for every decoded
            // reply.
            List<CmdToSvr.CmdType> listCmdType = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.模块隔离, CmdToSvr.CmdType.模块接续, CmdToSvr.CmdType.历史接续, CmdToSvr.CmdType.模块升级 };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, listCmdType, packet.ResultEx);
            if (packet.SubFlagg == PacketPlus.SubFlag.Resp)
            {
                Common.LogFile.LogHit(string.Format("接续测试回应:{0}", (packet.ResultStr)));
                // The success path needs a queued command. It branches on CurrCmdType and casts
                // cmd to the class that goes with each type.
                if (ResultSuccess(packet.ResultEx) && cmd != null)
                {
                    // chlID stays 0 unless a branch sets it, and 0 skips the InitVirtualAuxChl
                    // step at the end.
                    int chlID = 0;
                    if (cmd.CurrCmdType == CmdToSvr.CmdType.模块隔离)
                    {
                        // For isolation, the reset-step event uses the channel stored in
                        // CmdResetStep85.
                        StepStartXmlInfo stepXmlInfo = GetStepStartXmlInfo(cmd);
                        SendEventResetStep(GetResetParent(cmd), packet.DevType, packet.DevID, packet.UnitID, (int)((CmdResetStep85)cmd).ChlID, packet.ResultEx, GetStartStep(cmd), stepXmlInfo);
                        chlID = (int)((CmdResetStep85)cmd).ChlID;
                        if (stepXmlInfo != null)
                        {
                            // In this branch the adapter config XML is read from the database for
                            // the packet's device, while the map XML comes from the step info.
                            // Both are written for the same channel.
                            string adapterConfigXmlInfo = Common.MySql.GetZwjExternalAdapterConfigXmlStr(SvrIP, packet.DevType, (int)packet.DevID);
                            string adapterMapInfo = stepXmlInfo.AdapterMapXmlInfo;
                            Common.MySql.UpdateXmlInfo(stepXmlInfo, adapterConfigXmlInfo, adapterMapInfo, SvrIP, packet.DevType, packet.DevID, packet.UnitID, chlID);
                        }
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.模块接续)
                    {
                        // The specialContinue event reports the destination channel id, with 0 as
                        // the channel index.
                        SendMsgToParent(cmd, packet, NetEvent.type.specialContinue, packet.ResultEx, (ulong)((CmdMovePlus)cmd).MoveToChl.ChlID, 0);

                        chlID = ((CmdMovePlus)cmd).MoveToChl.ChlID;
                        CmdMovePlus cmdMoveNew = (CmdMovePlus)cmd;
                        StepStartXmlInfo stepXmlInfo = cmdMoveNew.XmlInfo;
                        if (stepXmlInfo != null)
                        {
                            // The test id is read for the destination channel, and ListChlTestID
                            // is replaced by one tuple (DevUid, UnitID, ChlID, testID) for that
                            // channel.
                            uint testID = Common.MySql.GetCurrTestID(SvrIP, (byte)cmdMoveNew.MoveToChl.DevType, (int)cmdMoveNew.MoveToChl.DevID, (int)cmdMoveNew.MoveToChl.UnitID, cmdMoveNew.MoveToChl.ChlID);
                            string adapterConfigXmlInfo = stepXmlInfo.AdapterXmlInfo;
                            string adapterMapInfo = stepXmlInfo.AdapterMapXmlInfo;
                            stepXmlInfo.ListChlTestID = new List<Tuple<uint, uint, int, uint>>();
                            stepXmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(cmdMoveNew.MoveToChl.DevUid, (uint)cmdMoveNew.MoveToChl.UnitID, cmdMoveNew.MoveToChl.ChlID, testID));
                            // The table name is looked up from the source channel, while
                            // UpdateXmlInfo writes under the destination device and unit. The XML
                            // info therefore follows the channel from source to destination.
                            string tbName = Common.MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)cmdMoveNew.MoveFromChl.DevType, cmdMoveNew.MoveFromChl.DevID, cmdMoveNew.MoveFromChl.UnitID, cmdMoveNew.MoveFromChl.ChlID,0,0);
                            Common.MySql.UpdateXmlInfo(stepXmlInfo, adapterConfigXmlInfo, adapterMapInfo, SvrIP, (byte)cmdMoveNew.MoveToChl.DevType, cmdMoveNew.MoveToChl.DevID, cmdMoveNew.MoveToChl.UnitID, tbName,0);
                        }
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.历史接续)
                    {
                        // For a history resume, the channel id comes from CmdHisContinue, but the
                        // device type, device id and unit come from the packet.
                        SendMsgToParent(cmd, packet, NetEvent.type.specialContinue, packet.ResultEx, (ulong)((CmdHisContinue)cmd).ChlID, 0);

                        chlID = (int)((CmdHisContinue)cmd).ChlID;
                        CmdHisContinue hisContinue = (CmdHisContinue)cmd;
                        StepStartXmlInfo stepXmlInfo = hisContinue.XmlInfo;
                        if (stepXmlInfo != null)
                        {
                            uint testID = Common.MySql.GetCurrTestID(SvrIP, (byte)packet.DevType, (int)packet.DevID, (int)packet.UnitID, (int)hisContinue.ChlID);
                            string adapterConfigXmlInfo = stepXmlInfo.AdapterXmlInfo;
                            string adapterMapInfo = stepXmlInfo.AdapterMapXmlInfo;
                            stepXmlInfo.ListChlTestID = new List<Tuple<uint, uint, int, uint>>();
                            // The device uid is built with MakeDevUid from the command's device
                            // type and id, because this command holds no channel object.
                            stepXmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(Common.ValueValidate.MakeDevUid(hisContinue.DevType, (int)hisContinue.DevID), (uint)packet.UnitID, (int)hisContinue.ChlID, testID));
                            string tbName = Common.MySql.GetXmlInfoTableNameFromSql(SvrIP, packet.DevType, packet.DevID, packet.UnitID, (int)hisContinue.ChlID, 0, 0);
                            Common.MySql.UpdateXmlInfo(stepXmlInfo, adapterConfigXmlInfo, adapterMapInfo, SvrIP, packet.DevType, packet.DevID, packet.UnitID, tbName, 0);
                        }
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.模块升级)
                    {
                        // The upgrade event also passes ChlIndex, the start step and the step XML
                        // info, which the move branch does not.
                        SendMsgToParent(cmd, packet, NetEvent.type.specialContinue, packet.ResultEx, (ulong)((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmd).ChlIndex, GetStartStep(cmd), GetStepStartXmlInfo(cmd));
                        chlID = ((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID;
                        CmdUpgradeMovePlus upgradeMove = (CmdUpgradeMovePlus)cmd;
                        StepStartXmlInfo stepXmlInfo = upgradeMove.XmlInfo;
                        if (stepXmlInfo != null)
                        {
                            uint testID = Common.MySql.GetCurrTestID(SvrIP, (byte)upgradeMove.MoveToChl.DevType, (int)upgradeMove.MoveToChl.DevID, (int)upgradeMove.MoveToChl.UnitID, upgradeMove.MoveToChl.ChlID);
                            string adapterConfigXmlInfo = stepXmlInfo.AdapterXmlInfo;
                            string adapterMapInfo = stepXmlInfo.AdapterMapXmlInfo;
                            stepXmlInfo.ListChlTestID = new List<Tuple<uint, uint, int, uint>>();
                            stepXmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(upgradeMove.MoveToChl.DevUid, (uint)upgradeMove.MoveToChl.UnitID, upgradeMove.MoveToChl.ChlID, testID));
                            // As in the move branch, the table is found from the source channel
                            // and written under the destination device.
                            string tbName = Common.MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)upgradeMove.MoveFromChl.DevType, upgradeMove.MoveFromChl.DevID, upgradeMove.MoveFromChl.UnitID, upgradeMove.MoveFromChl.ChlID, 0, 0);
                            Common.MySql.UpdateXmlInfo(stepXmlInfo, adapterConfigXmlInfo, adapterMapInfo, SvrIP, (byte)upgradeMove.MoveToChl.DevType, upgradeMove.MoveToChl.DevID, upgradeMove.MoveToChl.UnitID,tbName, 0);
                        }
                    }

                    // Move, upgrade and history resumes each raise their own event after the
                    // database update; isolation has already raised its reset event above.
                    if (cmd.CurrCmdType == CmdToSvr.CmdType.模块接续)
                    {
                        SendEventMove((CmdMovePlus)cmd);
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.模块升级)
                    {
                        SendEventMove((CmdUpgradeMovePlus)cmd);
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.历史接续)
                    {
                        SendEventHisConginue((CmdHisContinue)cmd);
                    }

                    // The virtual auxiliary channel is initialised only for Plus device types when
                    // a branch set chlID. The lookup combines the packet's device type, device id
                    // and unit with chlID.
                    if (DevType.IsPlus((DevType.type)packet.DevType) && chlID > 0)
                    {
                        Common.Channel chl = LookForChl((DevType.type)packet.DevType, packet.DevID, packet.UnitID, chlID);
                        if (chl != null)
                        {
                            InitVirtualAuxChl(chl);
                        }
                    }
                }
            }

            // Failure handling is separate from the subflag check. Each queued command type maps
            // to its own failure event, and with no queued command nothing is reported.
            if (!ResultSuccess(packet.ResultEx))
            {
                if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.模块隔离)
                {
                    SendEventResetStep(GetResetParent(cmd), packet.DevType, packet.DevID, packet.UnitID, (int)((CmdResetStep85)cmd).ChlID, packet.ResultEx);
                }
                else if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.模块接续)
                {
                    SendMsgToParent(cmd, packet, NetEvent.type.failedMove);
                }
                else if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.历史接续)
                {
                    SendMsgToParent(cmd, packet, NetEvent.type.failedHisContinue);
                }
                else if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.模块升级)
                {
                    // An upgrade failure also passes the destination channel id and ChlIndex, so
                    // the parent can tell which move failed.
                    SendMsgToParent(cmd, packet, NetEvent.type.failedUpgradeMove, packet.ResultEx, (ulong)((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmd).ChlIndex);
                }
            }
        }

    }
}
