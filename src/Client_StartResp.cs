/*
 * Handles the device's replies to the commands that set up and start a test: barcode, channel map,
 * auxiliary info, steps, start, test IDs and middle-machine files. Most handlers follow the same
 * path. They decode the raw bytes and stop after an error log if Decode returns a negative value.
 * They log the reply, then pass the device, the command type or types this reply may answer, and
 * the result code to SendNextCmd. The CmdToSvr that SendNextCmd returns is then used by
 * GetStartChl, GetStartStep and GetStartParent to fill a success or failure event sent through
 * SendMsgToParent. SendNextCmd must run before the event is built, because the event's channels,
 * step and parent all come from the command it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Network
{
    public partial class Client
    {
        /// <summary>
        /// 处理回应发送条码命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendBarcode(List<byte> data)
        {
            // A negative Decode return counts as a bad packet; the method returns before
            // SendNextCmd, so no command is matched and no event is raised for it.
            BTSCS.PacketSendBarcodeResp pkt = new BTSCS.PacketSendBarcodeResp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送条码回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送条码回应，{0}-{1}-{2}，result:{3}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.Result));

            // Only lowStartStep is offered as the matching type. The returned command may be any
            // CmdToSvr, or null; the Get helpers below then yield an empty channel list and null
            // step and parent.
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            // ResultSuccess decides on the int form of the device result. The failure event passes
            // the raw result on so listeners can see the device's error code.
            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendBarcode, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendBarcode, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送条码V760命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendBarcode760(List<byte> data)
        {
            // Handles the V760 barcode reply format; logging and events match OnRespSendBarcode,
            // but the set of matching command types differs.
            BTSCS.PacketSendBarcode760Resp pkt = new BTSCS.PacketSendBarcode760Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送条码回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送条码回应，{0}-{1}-{2}，result:{3}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.Result));

            // This reply may answer either a start-step command or a data-file rename command, so
            // both types are offered to SendNextCmd.
            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.chgDataFileName};
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendBarcode, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendBarcode, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送映射命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendMap(List<byte> data)
        {
            BTSCS.PacketSendChlMap70Resp pkt = new BTSCS.PacketSendChlMap70Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送映射回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送映射回应，{0}-{1}-{2}，result:{3}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.Result));

            // The map reply is accepted for either lowStartStep or lowSendMap.
            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.lowSendMap};
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendMap, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendMap, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送辅助命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendAux(List<byte> data)
        {
            BTSCS.PacketSendBgsAuxResp pkt = new BTSCS.PacketSendBgsAuxResp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送辅助信息回应解包失败"));
                return;
            }

            // The channel ID is logged in hex, so a ChannelID of 26 appears as 0x1A.
            LogDebug(string.Format("发送辅助信息回应，{0}-{1}-{2}-0x{3:X}，result:{4}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ChannelID, pkt.Result));

            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendAux, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendAux, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep76(List<byte> data)
        {
            // Step replies for format 76 carry one unit and channel plus a packet sequence number,
            // Index, which is logged as 包序号.
            BTSCS.PacketSendStep76Resp pkt = new BTSCS.PacketSendStep76Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送工步信息回应，{0}-{1}-{2}-0x{3:X}，包序号:{4}，result:{5}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ChannelID, pkt.Index, pkt.Result));

            // Unlike the step 80 to 82 handlers, only lowStartStep is offered here, so a pending
            // lowSendStep command is not matched by this reply.
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep78(List<byte> data)
        {
            // Same flow as OnRespSendStep76 for the 78 packet layout.
            BTSCS.PacketSendStep78Resp pkt = new BTSCS.PacketSendStep78Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送工步信息回应，{0}-{1}-{2}-0x{3:X}，包序号:{4}，result:{5}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ChannelID, pkt.Index, pkt.Result));

            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep79(List<byte> data)
        {
            // Same flow as OnRespSendStep76 for the 79 packet layout.
            BTSCS.PacketSendStep79Resp pkt = new BTSCS.PacketSendStep79Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送工步信息回应，{0}-{1}-{2}-0x{3:X}，包序号:{4}，result:{5}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ChannelID, pkt.Index, pkt.Result));

            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令（结构体模式）
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep80(List<byte> data)
        {
            // The structured 80 reply lists several started channels, each with its own unit ID,
            // under a single Index and Result.
            BTSCS.PacketSendStep80Resp pkt = new BTSCS.PacketSendStep80Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            // An empty channel list only produces a hint log. Processing continues, so the command
            // is still matched and the event is still sent.
            if (pkt.ListStartChl.Count == 0)
            {
                LogHit(string.Format("发送工步信息回应,通道个数为0"));
            }
            else
            {
                for (int i = 0; i < pkt.ListStartChl.Count; i++)
                {
                    // One debug line is written per channel, and the packet-level Index and Result
                    // are repeated on each line.
                    LogDebug(string.Format("发送工步信息回应，{0}-{1}-{2}-0x{3:X}，包序号:{4}，result:{5}",
                        (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.ListStartChl[i].btUnitID, pkt.ListStartChl[i].nChlID,
                        pkt.Index, pkt.Result));
                }
            }

            // lowSendStep is also accepted here, so the reply can close either a whole start
            // sequence or a separate step-send command.
            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.lowSendStep};
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令（Protobuf模式）
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep81(List<byte> data)
        {
            // The generic proto response starts with 0 and null. The ParseProto handler must be
            // attached before Decode so the payload is parsed into a ProtocSetStep81Resp and left
            // in pkt.Proto.
            BTSCS.PacketProtoResp pkt = new BTSCS.PacketProtoResp(0, null);
            pkt.ParseProto += BTSCS.ProtocSetStep81Resp.ParseFrom;
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            // This cast depends on the ParseFrom handler attached above being the one that filled
            // pkt.Proto.
            BTSCS.ProtocSetStep81Resp protoResp = (BTSCS.ProtocSetStep81Resp)pkt.Proto;

            if (protoResp.StartChlInfoCount == 0)
            {
                LogHit(string.Format("发送工步信息回应,通道个数为0"));
            }
            else
            {
                for (int i = 0; i < protoResp.StartChlInfoCount; i++)
                {
                    // The sequence number comes from the proto payload's PackIndex, while the
                    // result comes from the outer packet.
                    LogDebug(string.Format("发送工步信息回应，{0}-{1}-{2}-0x{3:X}，包序号:{4}，result:{5}",
                        (Common.DevType.type)pkt.DevType, pkt.DevID, protoResp.StartChlInfoList[i].UnitID, protoResp.StartChlInfoList[i].ChlID,
                        protoResp.PackIndex, pkt.Result));
                }
            }

            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.lowSendStep};
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应发送工步命令（Protobuf模式）
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespSendStep82(List<byte> data)
        {
            // Same set-up as OnRespSendStep81, using the ParseFrom of the 82 reply message.
            BTSCS.PacketProtoResp pkt = new BTSCS.PacketProtoResp(0, null);
            pkt.ParseProto += BTSCS.ProtocSetStep82Resp.ParseFrom;
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息回应解包失败"));
                return;
            }

            BTSCS.ProtocSetStep82Resp protoResp = (BTSCS.ProtocSetStep82Resp)pkt.Proto;

            if (protoResp.StartChlInfoCount == 0)
            {
                LogHit(string.Format("发送工步信息回应,通道个数为0"));
            }
            else
            {
                // All channels are joined into one log line instead of one line each. For example,
                // unit 1 channel 26 and unit 2 channel 3 give " 1-0x1A 2-0x3".
                string strAddr = string.Empty;
                for (int i = 0; i < protoResp.StartChlInfoCount; i++)
                {
                    strAddr = strAddr + string.Format(" {0}-0x{1:X}", protoResp.StartChlInfoList[i].UnitID, protoResp.StartChlInfoList[i].ChlID);
                }

                LogDebug(string.Format("发送工步信息回应，{0}-{1}，包序号:{2}，result:{3},单元号-通道号:{4}",
                    (Common.DevType.type)pkt.DevType, pkt.DevID, protoResp.PackIndex, pkt.Result, strAddr));
            }

            // Four command types can be answered by this reply, adding the ready-status query and
            // the data-file rename to the step commands.
            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {
                CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.lowSendStep,
                CmdToSvr.CmdType.chgCtrlLowGetReadyStatus, CmdToSvr.CmdType.chgDataFileName
            };
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应启动命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespStart70(List<byte> data)
        {
            BTSCS.PacketSendStart70Resp pkt = new BTSCS.PacketSendStart70Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动指令回应解包失败"));
                return;
            }

            // The start GUID is turned into a hex string by BufToStr16 with false as its second
            // argument, and is logged at hint level instead of debug.
            LogHit(string.Format("发送启动指令回应，{0}-{1}-{2}-0x{3:X}，result:{4},GUID:{5}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ChannelID, pkt.Result,
                Common.StrChg.BufToStr16(pkt.Guid, false)));

            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStart, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            // On success the event carries 0 as its result instead of pkt.Result.
            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStart, 0, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                GetStartParent(cmdToSvr));
        }

        /// <summary>
        /// 处理回应启动命令
        /// </summary>
        /// <param name="data">收到的数据</param>
        private void OnRespStart80(List<byte> data)
        {
            BTSCS.PacketSendStart80Resp pkt = new BTSCS.PacketSendStart80Resp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动指令回应解包失败"));
                return;
            }

            // The 80 start reply has no unit or channel field, so only the device and GUID are
            // logged.
            LogHit(string.Format("发送启动指令回应，{0}-{1} GUID:{2}，result:{3}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, Common.StrChg.BufToStr16(pkt.Guid, false), pkt.Result));

            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, CmdToSvr.CmdType.lowStartStep, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStart, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));

                return;
            }

            // Only 4S-normal devices whose DevType byte is at or above BTS82 get their virtual
            // auxiliary channel list set up. The channels are those of the matched start command,
            // and this happens before any success event is sent. The check depends on the numeric
            // order of the DevType enum.
            if (Common.DevType.Is4SNormal((Common.DevType.type)pkt.DevType) && pkt.DevType >= (byte)Common.DevType.type.BTS82)
            {
                InitListChlVirtualAux(GetStartChl(cmdToSvr), true);
            }

            // Success is first reported as successStartStep with the device result and the step.
            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successStartStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr), 
                GetStartParent(cmdToSvr));

            // When HasConfirm is false, a second event, successSendStart, follows with a null step
            // and result 0. Listeners then receive both events for a single reply.
            if (!HasConfirm)
            {
                SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStart, 0, GetStartChl(cmdToSvr), null, GetStartParent(cmdToSvr));
            }
        }

        /// <summary>
        /// Returns the channel list held by CmdStart76, 78, 79, 80, 81 or 82. For CmdStart85 it
        /// builds a new list from the start info. For any other command, including null, it returns
        /// a new empty list, since the is checks all fail on null.
        /// </summary>
        private List<Common.Channel> GetStartChl(CmdToSvr cmdToSvr)
        {
            // This empty list is the default result, so callers get a list object even when no
            // start command was matched.
            List<Common.Channel> listChl = new List<Common.Channel>();

            if (cmdToSvr is CmdStart76)
            {
                listChl = ((CmdStart76)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart78)
            {
                listChl = ((CmdStart78)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart79)
            {
                listChl = ((CmdStart79)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart80)
            {
                listChl = ((CmdStart80)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart81)
            {
                listChl = ((CmdStart81)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart82)
            {
                listChl = ((CmdStart82)cmdToSvr).ListChl;
            }
            else if (cmdToSvr is CmdStart85)
            {
                CmdStart85 cmdStart85 = (CmdStart85)cmdToSvr;
                // Every channel in every step group is flattened into one list; two groups holding
                // 3 and 2 channels give 5 Channel objects.
                foreach (BTSPLUS.TStartChlStep chs in cmdStart85.StartInfo.ChAndStepList)
                {
                    foreach (BTSPLUS.TStartChl ch in chs.ChsList)
                    {
                        Common.Channel chl = new Common.Channel();
                        // The server IP comes from the base class, and the device type and ID come
                        // from the CmdStart85 command, not from the reply packet.
                        chl.SvrIP = base.SvrIP;
                        chl.DevType = (Common.DevType.type)cmdStart85.DevType;
                        chl.DevID = cmdStart85.DevID;
                        // CmdStart85 channels carry no unit in this structure, so UnitID is set to
                        // 0 and only ChNo identifies the channel.
                        chl.UnitID = 0;
                        chl.ChlID = (int)ch.ChNo;
                        listChl.Add(chl);
                    }
                }
            }

            return listChl;
        }

        /// <summary>
        /// Returns the Step of the matched start command type, from CmdStart76 through CmdStart85
        /// including CmdStart83. For any other command or null it returns null.
        /// </summary>
        private Common.Step GetStartStep(CmdToSvr cmdToSvr)
        {
            Common.Step step = null;

            if (cmdToSvr is CmdStart76)
            {
                step = ((CmdStart76)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart78)
            {
                step = ((CmdStart78)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart79)
            {
                step = ((CmdStart79)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart80)
            {
                step = ((CmdStart80)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart81)
            {
                step = ((CmdStart81)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart82)
            {
                step = ((CmdStart82)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart83)
            {
                step = ((CmdStart83)cmdToSvr).Step;
            }
            else if (cmdToSvr is CmdStart85)
            {
                step = ((CmdStart85)cmdToSvr).Step;
            }

            return step;
        }

        /// <summary>
        /// Returns the Parent object of the matched start command, using the same type checks as
        /// GetStartStep, and null otherwise. It is passed through to SendMsgToParent so the
        /// listener can tell who issued the start.
        /// </summary>
        private Object GetStartParent(CmdToSvr cmdToSvr)
        {
            Object parent = null;

            if (cmdToSvr is CmdStart76)
            {
                parent = ((CmdStart76)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart78)
            {
                parent = ((CmdStart78)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart79)
            {
                parent = ((CmdStart79)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart80)
            {
                parent = ((CmdStart80)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart81)
            {
                parent = ((CmdStart81)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart82)
            {
                parent = ((CmdStart82)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart83)
            {
                parent = ((CmdStart83)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdStart85)
            {
                parent = ((CmdStart85)cmdToSvr).Parent;
            }

            return parent;
        }

        /// <summary>
        /// Returns the XmlInfo of the matched start command, using the same type checks as
        /// GetStartStep, and null for any other command.
        /// </summary>
        private Common.StepStartXmlInfo GetStepStartXmlInfo(CmdToSvr cmdToSvr)
        {
            Common.StepStartXmlInfo xmlInfo = null;

            if (cmdToSvr is CmdStart76)
            {
                xmlInfo = ((CmdStart76)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart78)
            {
                xmlInfo = ((CmdStart78)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart79)
            {
                xmlInfo = ((CmdStart79)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart80)
            {
                xmlInfo = ((CmdStart80)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart81)
            {
                xmlInfo = ((CmdStart81)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart82)
            {
                xmlInfo = ((CmdStart82)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart83)
            {
                xmlInfo = ((CmdStart83)cmdToSvr).XmlInfo;
            }
            else if (cmdToSvr is CmdStart85)
            {
                xmlInfo = ((CmdStart85)cmdToSvr).XmlInfo;
            }

            return xmlInfo;
        }

        /// <summary>
        /// The test-ID reply does not go through SendNextCmd; it only resets channel data and
        /// raises a StartTestID event.
        /// </summary>
        private void OnRespStartTestID(List<byte> data)
        {
            BTSCS.PacketSendTestIDResp pkt = new BTSCS.PacketSendTestIDResp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动测试ID回应解包失败"));
                return;
            }

            //清除之前通道的数据库号(试验号之类）
            bool clearBarcode = false;
            string chlTestID = string.Empty;
            // Channels that LookForChl cannot find are skipped for clearing but still appear in
            // the logged channel-to-test-ID list.
            foreach (BTSCS.PacketSendTestIDResp.ChlTestID ct in pkt.ListTestID)
            {
                Common.Channel chl = LookForChl((Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, ct.ChlID);
                if (chl != null)
                {
                    // The flag is set if any found channel had a non-blank barcode, remark,
                    // battery mass or BDMS barcode before clearing. Blank-only values do not
                    // trigger the file save below.
                    if (!string.IsNullOrWhiteSpace(chl.Barcode) ||
                        !string.IsNullOrWhiteSpace(chl.StartRemark) ||
                        !string.IsNullOrWhiteSpace(chl.BatteryMass) ||
                        !string.IsNullOrWhiteSpace(chl.BdmsBarcode))
                    {
                        clearBarcode = true;
                    }
                    // All four text fields and TestID are reset on every found channel, whether or
                    // not they held values.
                    chl.Barcode = string.Empty;
                    chl.StartRemark = string.Empty;
                    chl.BdmsBarcode = string.Empty;
                    chl.BatteryMass = string.Empty;

                    chl.TestID = 0;
                }
                // Each entry is "channel-testID" followed by two spaces; channel 3 with test 100
                // adds "3-100  ".
                chlTestID += string.Format("{0}-{1}  ", ct.ChlID, ct.TestID);
            }

            if (clearBarcode)
            {
                // The temporary barcode file is written for every channel of the device, not just
                // the ones in this reply. Cleared channels are saved with their now-empty barcode.
                List<Common.Channel> listChl = LookForChls((Common.DevType.type)pkt.DevType, pkt.DevID);
                List<Common.BarcodeDefine> listBarcode = new List<Common.BarcodeDefine>();
                for (int i = 0; i < listChl.Count; i++)
                {
                    Common.BarcodeDefine bd = new Common.BarcodeDefine();
                    bd.DevType = pkt.DevType;
                    bd.DevID = pkt.DevID;
                    bd.UnitID = listChl[i].UnitID;
                    // The channel ID is stored as a byte in BarcodeDefine.
                    bd.ChlID = (byte)listChl[i].ChlID;
                    bd.Barcode = listChl[i].Barcode;
                    listBarcode.Add(bd);
                }
                Common.BarcodeFile.SaveTempBarcode(SvrIP, listBarcode);
            }

            LogDebug(string.Format("发送启动测试ID回应，{0}-{1}-{2} GUID:{3}，result:{4}, Chl-TestID:{5}",
                (Common.DevType.type)pkt.DevType, pkt.DevID, pkt.UnitID, Common.StrChg.BufToStr16(pkt.Guid, false), pkt.Result, chlTestID));
            // This event uses the overload that takes the device fields and the reply's ListTestID
            // list as payload, with zeros and null for the rest.
            SendMsgToParent(NetEvent.type.StartTestID, pkt.DevType, pkt.DevID, pkt.UnitID, pkt.ListTestID, 0, 0, null);
        }

        /// <summary>
        /// Reply to a middle-machine file send. It may answer any of five command types, and the
        /// events chosen depend on both the matched command's CurrCmdType and the reply's CmdTypee.
        /// </summary>
        private void OnRespSendZwjFile(List<byte> data)
        {
            BTSCS.PacketSendZwjFileResp pkt = new BTSCS.PacketSendZwjFileResp();
            if (pkt.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送中位机文件回应解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> list = new List<CmdToSvr.CmdType>()
            {
                CmdToSvr.CmdType.lowStartStep, CmdToSvr.CmdType.lowSendStep,
                CmdToSvr.CmdType.chgCtrlLowGetReadyStatus, CmdToSvr.CmdType.chgDataFileName,
                CmdToSvr.CmdType.sendAdapterJsonConf
            };
            CmdToSvr cmdToSvr = SendNextCmd((Common.DevType.type)pkt.DevType, pkt.DevID, list, pkt.Result);

            if (!ResultSuccess((int)pkt.Result))
            {
                // Failures are always logged with the device result and the reply's file type,
                // even when no command is matched.
                LogErr(string.Format("发送GUID文件失败,失败原因：{0}, cmdType:{1}", pkt.Result, pkt.CmdTypee));

                // With no matched command, a failure produces only the log line above and no
                // event.
                if (cmdToSvr != null)
                {
                    // An adapter JSON config failure gets its own event; every other matched
                    // command type is reported as failedSendStep.
                    if (cmdToSvr.CurrCmdType == CmdToSvr.CmdType.sendAdapterJsonConf)
                    {
                        SendMsgToParent(cmdToSvr, pkt, NetEvent.type.SendAdapterJsonConfFail, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                    GetStartParent(cmdToSvr));
                    }
                    else
                    {
                        SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                            GetStartParent(cmdToSvr));
                    }

                    // A data-file rename failure also raises failedUpgradeMove, in addition to
                    // failedSendStep. It treats the command as a CmdUpgradeMove83 and passes the
                    // target channel ID, widened to ulong, and the channel index in place of the
                    // usual channel list and step.
                    if (cmdToSvr.CurrCmdType == CmdToSvr.CmdType.chgDataFileName)
                    {
                        SendMsgToParent(cmdToSvr, pkt, NetEvent.type.failedUpgradeMove, pkt.Result, 
                            (ulong)((CmdUpgradeMove83)cmdToSvr).MoveToChl.ChlID, ((CmdUpgradeMove83)cmdToSvr).ChlIndex, null, null);
                    }
                }
            }
            else
            {
                if (cmdToSvr != null)
                {
                    if (cmdToSvr.CurrCmdType == CmdToSvr.CmdType.sendAdapterJsonConf)
                    {
                        // For an adapter config command, success is only reported when the reply
                        // is for the available-port file. Replies for other file types in that
                        // sequence raise no event.
                        if (pkt.CmdTypee == BTSCS.PacketSendZwjFile.CmdType.sendAvailPortFile)
                        {
                            SendMsgToParent(cmdToSvr, pkt, NetEvent.type.SendAdapterJsonConfSuccess, pkt.Result, null, null, null, null);
                        }
                    }
                    else
                    {
                        // Every other matched command type reports the file send as a successful
                        // step send.
                        SendMsgToParent(cmdToSvr, pkt, NetEvent.type.successSendStep, pkt.Result, GetStartChl(cmdToSvr), GetStartStep(cmdToSvr),
                            GetStartParent(cmdToSvr));
                    }
                }

                // The end-of-transfer log depends only on the reply's file type, so it is written
                // even when no command was matched.
                if (pkt.CmdTypee == BTSCS.PacketSendZwjFile.CmdType.sendAvailPortFile)
                {
                    LogDebug(string.Format("发送GUID文件结束"));
                }
            }
        }
    }
}
