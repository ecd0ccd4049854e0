/*
 * Takes in the Plus-protocol real-time data packets, builds the start-test command for the
 * channels being started, and handles the device's replies to each stage of that start. The
 * real-time handler decodes one packet and writes its values into the cached Channel, aux-channel,
 * virtual-aux and Device objects. It then raises NetEvents in a fixed order. The start flow begins
 * with SendStart85, which goes through PretreatmentStartChl. SendStart85Child builds a CmdStart85
 * and queues it with SaveCmd. Each reply handler below decodes its response, advances the device's
 * command queue through SendNextCmd, and reports failures with the start channels, step and parent
 * taken from the command that SendNextCmd returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Common;
using BTSPLUS;
using Google.ProtocolBuffers;

namespace Network
{
    partial class Client
    {
        /// <summary>
        /// Handles one real-time packet. For each channel record it copies the main values into the
        /// Channel, updates or creates aux channels, and fills virtual-aux buffers. It then updates
        /// device-level fan and host status. Events go out last: RefreshZwjStatus, then RecRtData,
        /// then PrtChanged and PanException only when they apply.
        /// </summary>
        private void OnPlusCmdRt(List<byte> data)
        {
            PacketPlus packet = new PacketPlus();
            // The parser must be attached before Decode, because Decode is what fills
            // packet.Proto, which is cast below.
            packet.ParseProto += TPacketRtData.ParseFrom;
            // A negative result from Decode means the packet could not be unpacked; nothing is
            // updated and no event is raised.
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("RT数据解包失败"));
                return;
            }

            TPacketRtData rtData = (TPacketRtData)packet.Proto;

            // All channels in one packet share this timestamp, so the curve points added by
            // AddCurveData for one packet carry the same time.
            DateTime dateRec = DateTime.Now;
            List<Channel> listErrPrt = new List<Channel>();
            List<Channel> listRec = new List<Channel>();
            List<AuxChl> listAux = new List<AuxChl>();

            DevType.type devType = (DevType.type)packet.DevType;
            foreach (var r in rtData.RtDataList)
            {
                // Plus lookups always use unit 0; the record's channel number selects the channel.
                Channel chl = LookForChl(devType, packet.DevID, 0, (int)r.ChNo);
                if (null == chl)
                {
                    LogFile.LogDebug(string.Format("找不到通道:{0}", r.ChNo));
                    // An unknown channel also skips its aux, DBC and SMBus entries, because
                    // continue leaves the whole record.
                    continue;
                }

                if (r.HasMainRt)
                {
                    TProtoMainRt rt = r.MainRt;
                    // A channel for which CheckChlProtected returns true is collected for one
                    // PrtChanged event after the loop, and its values are still updated below.
                    if (CheckChlProtected(chl, (uint)rt.ChStatus, rt.LogInfo))
                    {
                        listErrPrt.Add(chl);
                    }
                    chl.Cycle = rt.CycleNo;
                    // StepID is the first entry of the step-number list and SubStepID the whole
                    // list; for example [5, 2] gives StepID 5 and SubStepID {5, 2}, while an empty
                    // list gives 0 and an empty array.
                    if (rt.StepNoList.Count > 0)
                    {
                        chl.StepID = rt.StepNoList[0];
                    }
                    else
                    {
                        chl.StepID = 0;
                    }
                    chl.SubStepID = rt.StepNoList.ToArray();
                    chl.StepType = rt.StepType;
                    chl.WorkType = (uint)rt.ChStatus;
                    chl.TestTime = rt.StepRunTime;
                    // Electrical values go through SystemUnit.ToBaseValue tagged with V, mA, mAh
                    // or WH; the cycle, step, time and log fields are stored as received.
                    chl.Volt = SystemUnit.ToBaseValue(rt.Voltage, Unit.UnitIndex.V);
                    chl.Curr = SystemUnit.ToBaseValue(rt.Current, Unit.UnitIndex.mA);
                    chl.CCap = SystemUnit.ToBaseValue(rt.ChgCap, Unit.UnitIndex.mAh);
                    chl.DCap = SystemUnit.ToBaseValue(rt.DchgCap, Unit.UnitIndex.mAh);
                    chl.CEng = SystemUnit.ToBaseValue(rt.ChgEnergy, Unit.UnitIndex.WH);
                    chl.DEng = SystemUnit.ToBaseValue(rt.DchgEEnergy, Unit.UnitIndex.WH);
                    // The current-range code is stored as a float by way of an int cast.
                    chl.CurrStepRange = (float)(int)rt.CurRange;
                    chl.PrtCode = rt.LogInfo;
                    chl.PrtValue = rt.LogValueList.ToArray();
                    chl.TotalTime = rt.TotolRunTime;

                    chl.ReservePauseStep = rt.ReserveStepNo;
                    chl.ReservePauseCycle = rt.ReserveCycle;
                    //0暂停 1停止 255：不设置
                    if (rt.ReserveType == 255)
                    {
                        // With 255 mapped to 0, a stored ReservePauseType of 0 covers both "pause"
                        // and "not set".
                        chl.ReservePauseType = 0;
                    }
                    else
                    {
                        chl.ReservePauseType = rt.ReserveType;
                    }
                    chl.ReservePauseTime = rt.ReserveTime;
                    chl.ReservePauseTimeOut = rt.ReserveTimeOut;

                    chl.VoiceLightState = rt.VoiceLightState;
                    chl.ForbidResume = (rt.ForbidResume != 0);
                    chl.IsCaling = (rt.IsCali != 0);

                    // Total capacity and energy are optional fields; when absent, the channel
                    // keeps whatever value it held before.
                    if (rt.HasTotalCap)
                    {
                        chl.TotalCap = SystemUnit.ToBaseValue(rt.TotalCap, Unit.UnitIndex.mAh);
                    }

                    if (rt.HasTotalEng)
                    {
                        chl.TotalEng = SystemUnit.ToBaseValue(rt.TotalEng, Unit.UnitIndex.WH);
                    }

                    // Only channels with a main record go into listRec, so RecRtData lists just
                    // those.
                    listRec.Add(chl);

                    AddCurveData(chl, dateRec);
                }

                foreach (var aux in r.AuxRtList)
                {
                    // The aux data type is offset by 100 to form the channel type, e.g. DataType 5
                    // becomes ChlType 105.
                    ChlType.type chlType = (ChlType.type)((int)aux.DataType + 100);
                    AuxChl auxChl = LookForAuxChl(devType, packet.DevID, 0, (int)r.ChNo, (int)aux.AuxChNo,
                        chlType, aux.TypeID);
                    // A known aux channel only has its value refreshed. An unknown one is created
                    // only when the type exceeds 1100, that is, DataType above 1000; any other
                    // unknown aux entry is dropped.
                    if (null != auxChl)
                    {
                        auxChl.Value = aux.Value;
                    }
                    else if ((int)chlType > 1100)
                    {
                        auxChl = new AuxChl();
                        auxChl.DevType = devType;
                        auxChl.DevID = packet.DevID;
                        auxChl.UnitID = 0;
                        auxChl.ChlID = (int)r.ChNo;
                        auxChl.AuxID = (int)aux.AuxChNo;
                        auxChl.RealChlID = (int)aux.AuxChNo;
                        auxChl.ChlType = chlType;
                        auxChl.TypeID = aux.TypeID;
                        auxChl.Value = aux.Value;

                        var where = chl.ListAuxChl.Where(table => table.ChlType == chlType);
                        // PlusAuxMap numbers new aux channels of one type per channel: the first
                        // of a type on the channel gets 1, the next gets 2, and so on.
                        auxChl.PlusAuxMap = where.Count() + 1;

                        // Both levels of _dicChls are indexed directly, so the entry for this
                        // device and channel number must already exist, or the indexer throws.
                        uint devUid = ValueValidate.MakeDevUid(packet.DevType, (int)packet.DevID);
                        uint unitChl = ValueValidate.MakeUnitChl(0, r.ChNo);

                        _dicChls[devUid][unitChl].ListAuxChl.Add(auxChl);
                        // The key joins AuxID, ChlType and TypeID; an existing entry with the same
                        // key is overwritten.
                        string key = string.Format("{0}-{1}-{2}", auxChl.AuxID, auxChl.ChlType, auxChl.TypeID);
                        _dicChls[devUid][unitChl].DicAuxChlPlus[key] = auxChl;
                    }
                }

                foreach (var cell in r.DbcRtList)
                {
                    VirtualAuxChl virtualAux = LookForVirtualAuxChl(devType, packet.DevID, 0, (int)r.ChNo, (int)cell.AuxChlNo);
                    if (null != virtualAux)
                    {
                        // ListData is replaced, not appended to, so it holds only the latest
                        // buffer.
                        virtualAux.ListData = cell.DbcBuf.ToList();
                    }
                }

                foreach (var cell in r.SmbusRtList)
                {
                    VirtualAuxChl virtualAux = LookForVirtualAuxChl(devType, packet.DevID, 0, (int)r.ChNo, (int)cell.AuxChlNo);
                    if (null != virtualAux)
                    {
                        // SMBus entries write into the same ListData as DBC entries; if both name
                        // the same aux number, the SMBus buffer, written later, is the one kept.
                        virtualAux.ListData = cell.DbcBuf.ToList();
                    }
                }
            }

            // Set when a fan newly reports status 2; it leads to one PanException event at the
            // end.
            bool bPanStatusException = false;
            //PLC整机状态
            Device dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
            if (null != dev)
            {
                if (rtData.HasWholeMachineRt)
                {
                    // A fan at status 2 counts as an exception only when the stored status
                    // differs: the old array is null, too short, or holds another value at that
                    // index. For example, old [1, 2] and new [2, 2] flag fan 0 but not fan 1.
                    for (int i = 0; i < rtData.WholeMachineRt.FanStatusList.Count; i++)
                    {
                        if (rtData.WholeMachineRt.FanStatusList[i] == 2)
                        {
                            if (null == dev.PlcWholeStatus.PanStatuss || dev.PlcWholeStatus.PanStatuss.Count() <= i
                                || dev.PlcWholeStatus.PanStatuss[i] != rtData.WholeMachineRt.FanStatusList[i])
                            {
                                bPanStatusException = true;
                            }
                        }
                    }

                    // The new arrays are stored only after the comparison, so each packet is
                    // compared with the previous packet's fan states.
                    dev.PlcWholeStatus.PanStatuss = rtData.WholeMachineRt.FanStatusList.ToArray();
                    dev.PlcWholeStatus.PlcBlowerStatus = rtData.WholeMachineRt.DraughtFanList.ToArray();
                }
            }

            // Host system info is applied only when the device is found, and each packet replaces
            // the whole disk list.
            if (null != dev && rtData.HasZwjSysInfo)
            {
                dev.ZwjStatuss.CpuInfoo.Rate = rtData.ZwjSysInfo.CupRate;
                dev.ZwjStatuss.MemoryInfoo.Total = rtData.ZwjSysInfo.TotalMemory;
                dev.ZwjStatuss.MemoryInfoo.Used = rtData.ZwjSysInfo.UsedMemory;

                List<ZwjStatus.DiskInfo> diskInfoList = new List<ZwjStatus.DiskInfo>();
                for (int i = 0; i < rtData.ZwjSysInfo.DiskInfoList.Count; i++)
                {
                    ZwjStatus.DiskInfo tempDiskInfo = new ZwjStatus.DiskInfo();
                    tempDiskInfo.Total = rtData.ZwjSysInfo.DiskInfoList[i].TotalDisk;
                    tempDiskInfo.Used = rtData.ZwjSysInfo.DiskInfoList[i].UsedDisk;

                    diskInfoList.Add(tempDiskInfo);
                }

                dev.ZwjStatuss.ListDiskInfo = diskInfoList;
                dev.ZwjStatuss.BatteryStatus = (ZwjStatus.BatteryStatusType)rtData.ZwjSysInfo.BatteryStatus;

                // Raised before RecRtData, so listeners see the refreshed host status first.
                SendMsgToParent(null, packet, NetEvent.type.RefreshZwjStatus);
            }

            // RecRtData is raised for every decoded packet, even when listRec is empty. With cmd
            // null, the event carries no Parent; device, unit and result come from the packet.
            SendMsgToParent(null, packet, NetEvent.type.RecRtData, listRec, listAux);
            if (listErrPrt.Count > 0)
            {
                SendMsgToParent(null, packet, NetEvent.type.PrtChanged, listErrPrt);
            }

            if (bPanStatusException)
            {
                // The pan exception event carries 0 as its first message argument.
                SendMsgToParent(null, packet, NetEvent.type.PanException, 0);
            }
        }

        /// <summary>
        /// Starts a test by forwarding every argument to PretreatmentStartChl, with the ZWJ device
        /// type taken from IE.ZWJ.Type.
        /// </summary>
        private void SendStart85(List<Common.Channel> listChl, Common.Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList = null, 
            object parent = null, bool bIsBusIndexMap = false)
        {
            PretreatmentStartChl((DevType.type)IE.ZWJ.Type, listChl, step, listBarcode, stepList, parent, bIsBusIndexMap);
        }

        /// <summary>
        /// Builds and queues one start command for the device of the first channel. listChl must be
        /// non-empty, and the device type and ID are read only from its first element.
        /// </summary>
        private void SendStart85Child(List<Common.Channel> listChl, Common.Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList = null,
            object parent = null, StepStartXmlInfo xmlInfo = null)
        {
            CmdStart85 cmdStart85 = new CmdStart85(this, (byte)listChl[0].DevType, listChl[0].DevID);
            if (!AllowGlobalPrtPlus)
            {
                // Servers older than PlusHeartBeat cannot take global protection through Plus, so
                // it is cleared on the caller's own Step object.
                step.GlobalPrt = null;
            }
            cmdStart85.Step = step;
            cmdStart85.XmlInfo = xmlInfo;
            cmdStart85.Parent = parent;
            cmdStart85.ListBarcode = listBarcode;
            cmdStart85.sysConfig = sysConfig;

            Dictionary<int, string> dicBarcode = new Dictionary<int, string>();
            foreach (var table in listBarcode)
            {
                // If two barcodes name the same channel, the later one wins.
                dicBarcode[table.ChlID] = table.Barcode;
            }

            var startChlBuilder = TStartChlStep.CreateBuilder();
            startChlBuilder.StepGuid = ByteString.CopyFrom(step.GUID.ToByteArray());
            
            foreach (var chl in listChl)
            {
                // Channels whose work type forbids a start, or that are calibrating, get no entry.
                // If every channel is skipped, the command is still sent with an empty channel
                // list.
                if (!WorkType.AllowStart(chl.WorkTypee) || chl.IsCaling)
                {
                    continue;
                }

                TStartChl.Builder startChl = TStartChl.CreateBuilder();
                startChl.ChNo = (uint)chl.ChlID;

                if (dicBarcode.ContainsKey(chl.ChlID))
                {
                    // The barcode is sent as UTF-8 bytes; a channel with no barcode entry is sent
                    // without one.
                    startChl.Barcode = ByteString.CopyFrom(dicBarcode[chl.ChlID].UnicodeToUtf8());
                }
                startChlBuilder.ChsList.Add(startChl.Build());
            }

            // StartInfo is an immutable protobuf message, so it is rebuilt through its builder to
            // append this channel-and-step entry.
            var builder = cmdStart85.StartInfo.ToBuilder();
            builder.ChAndStepList.Add(startChlBuilder.Build());
            cmdStart85.StartInfo = builder.Build();

            cmdStart85.SetCmds();
            LogHit(string.Format("发送启动测试命令，{0}-{1}, 起始工步号:{2},GUID:{3}",
                listChl[0].DevType, listChl[0].DevID, step.StartStepID, StrChg.BufToStr16(cmdStart85.Guid, false)));
            // The command is stored under the device of the first channel; reply handlers find it
            // again by device type and ID through GetLastCmd and SendNextCmd.
            SaveCmd(listChl[0].DevType, (int)listChl[0].DevID, cmdStart85);
        }

        /// <summary>
        /// Reply to the channel-info stage of a start. On a query reply to a CmdStart85, it records
        /// whether the device already holds the step.
        /// </summary>
        private void OnPlusRespStartInfo(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespStartInfo.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动通道信息解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2 };
            CmdToSvr lastCmd = GetLastCmd((DevType.type)packet.DevType, packet.DevID);
            // Only a query-flagged reply to a pending CmdStart85 sets IsStepExistInZwj.
            if (lastCmd is CmdStart85 && packet.SubFlagg == PacketPlus.SubFlag.Query)
            {
                TRespStartInfo startInfoResp = TRespStartInfo.ParseFrom(packet.ProtoBuf);
                CmdStart85 cmdStart = (CmdStart85)lastCmd;
                // Only the first channel-and-step entry of the reply is checked.
                if (ResultSuccess(packet.ResultEx) && startInfoResp.ChAndStepList.Count > 0
                    && startInfoResp.ChAndStepList[0].IsExist != 0)
                {
                    cmdStart.IsStepExistInZwj = true;
                }
            }
            
            // The queue advances before the result is checked, so it moves on after both success
            // and failure. The returned command supplies the channels, step and parent for the
            // failure event.
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送启动通道信息回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendChlInfo,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                return;
            }
        }

        /// <summary>
        /// Reply to the start-remark stage; on failure it raises failedSendChlInfo, the same event
        /// as the channel-info stage.
        /// </summary>
        private void OnPlusRespSendStartRemarkInfo(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespRemarkInfo.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动备注信息解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2, CmdToSvr.CmdType.SendSteps, CmdToSvr.CmdType.UpdgradeDevPlus };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送启动备注信息回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendChlInfo,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                return;
            }
        }

        /// <summary>
        /// Reply to the step-sending stage. On failure it raises failedSendStep, and also
        /// failedUpgradeMove when the command is an upgrade move.
        /// </summary>
        private void OnPlusRespSendStep(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespStepData.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步信息解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2, CmdToSvr.CmdType.SendSteps, CmdToSvr.CmdType.UpdgradeDevPlus };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送工步信息回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendStep,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                if (null != cmd && cmd.CurrCmdType == CmdToSvr.CmdType.UpdgradeDevPlus)
                {
                    // Relies on UpdgradeDevPlus commands being CmdUpgradeMovePlus; the event
                    // carries the target channel ID and the channel index.
                    SendMsgToParent(cmd, packet, NetEvent.type.failedUpgradeMove, packet.ResultEx,
                        (ulong)((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmd).ChlIndex);
                }
                return;
            }
        }

        /// <summary>
        /// Reply to the step-DBC stage; failures are handled as for step sending, with the same
        /// events.
        /// </summary>
        private void OnPlusRespSetStepDBC(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespSetStepDBC.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送工步DBC解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2, CmdToSvr.CmdType.SendSteps, CmdToSvr.CmdType.UpdgradeDevPlus };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送工步DBC回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendStep,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                if (null != cmd && cmd.CurrCmdType == CmdToSvr.CmdType.UpdgradeDevPlus)
                {
                    SendMsgToParent(cmd, packet, NetEvent.type.failedUpgradeMove, packet.ResultEx,
                        (ulong)((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmd).ChlIndex);
                }
                return;
            }
        }

        /// <summary>
        /// Reply to the start stage. On success it records the test ID on the command and clears
        /// barcode, remark, BDMS barcode and test ID on each started channel.
        /// </summary>
        private void OnPlusRespSendStart(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespStart.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动信息解包失败"));
                return;
            }
            CmdToSvr lastCmd = GetLastCmd((DevType.type)packet.DevType, packet.DevID);
            if (null != lastCmd && lastCmd is CmdStart85)
            {
                TRespStart resp = (TRespStart)packet.Proto;
                CmdStart85 cmdStart = (CmdStart85)lastCmd;
                if (ResultSuccess(packet.ResultEx))
                {
                    // Becomes true only if some started channel actually had a barcode or remark
                    // to clear.
                    bool bSavedBarcode = false;
                    // 启动测试成功
                    cmdStart.ConfirmTestID = resp.TestId;
                    var listChl = GetStartChl(cmdStart);
                    foreach (var chl in listChl)
                    {
                        Channel temp = LookForChl(chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                        if (null != temp)
                        {
                            if (!string.IsNullOrWhiteSpace(temp.Barcode)
                                || !string.IsNullOrWhiteSpace(temp.StartRemark)
                                || !string.IsNullOrWhiteSpace(temp.BdmsBarcode))
                            {
                                bSavedBarcode = true;
                            }
                            temp.Barcode = string.Empty;
                            temp.StartRemark = string.Empty;
                            temp.BdmsBarcode = string.Empty;
                            temp.TestID = 0;
                        }
                    }

                    // 启动测试成功，清空条码及备注
                    if (bSavedBarcode)
                    {
                        // Saves every channel of the device, not just the started ones, so the
                        // temporary barcode file matches the cleared in-memory state.
                        var allChannel = LookForChls((DevType.type)packet.DevType, packet.DevID);
                        List<BarcodeDefine> allBarcode = new List<BarcodeDefine>();
                        for (int i = 0; i < allChannel.Count; i++)
                        {
                            BarcodeDefine barcodeDefine = new BarcodeDefine();
                            barcodeDefine.DevType = packet.DevType;
                            barcodeDefine.DevID = packet.DevID;
                            barcodeDefine.UnitID = allChannel[i].UnitID;
                            barcodeDefine.ChlID = (int)allChannel[i].ChlID;
                            barcodeDefine.Barcode = allChannel[i].Barcode;

                            allBarcode.Add(barcodeDefine);
                        }
                        BarcodeFile.SaveTempBarcode(SvrIP, allBarcode);
                    }
                }
            }

            // The queue advances only after the success handling above, whether the start
            // succeeded or failed.
            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2 };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送启动信息回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedSendStart,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                return;
            }
        }

        /// <summary>
        /// Final stage of a start. It advances the queue, raises failedStartConfirm on failure, and
        /// otherwise records the test ID, saves the start XML info and raises successSendStart.
        /// </summary>
        private void OnPlusRespStartConfirm(List<byte> data)
        {
            PacketPlusResp packet = new PacketPlusResp();
            packet.ParseProto += TRespStartConfirm.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送启动确认解包失败"));
                return;
            }

            List<CmdToSvr.CmdType> lastCmds = new List<CmdToSvr.CmdType>() { CmdToSvr.CmdType.Recover, CmdToSvr.CmdType.RecoverV2 };
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, lastCmds,
                packet.ResultEx);
            TRespStartConfirm cnfResp = (TRespStartConfirm)packet.Proto;
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送启动确认回应:{2}", (DevType.type)packet.DevType,
                    packet.DevID, packet.ResultStr));
                SendMsgToParent(cmd, packet, NetEvent.type.failedStartConfirm,
                    packet.ResultEx, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                return;
            }
            var xmlInfo = GetStepStartXmlInfo(cmd);
            var chls = GetStartChl(cmd);

            if (null != xmlInfo)
            {
                // Any earlier test-ID list is replaced. Each tuple is device UID, unit, channel
                // and test ID, and all channels share the same test ID.
                xmlInfo.ListChlTestID = new List<Tuple<uint,uint, int, uint>>();
                if (null != chls)
                {
                    foreach (var chl in chls)
                    {
                        xmlInfo.ListChlTestID.Add(
                            new Tuple<uint,uint, int, uint>(ValueValidate.MakeDevUid(packet.DevType, (int)packet.DevID), 
                                packet.UnitID, chl.ChlID, cnfResp.TestId));
                    }
                }

                // The stored external-adapter config for this device is passed to UpdateXmlInfo
                // together with the adapter map held in xmlInfo.
                string dbZwjAdpterMapXmlData = MySql.GetZwjExternalAdapterConfigXmlStr(SvrIP, (byte)packet.DevType, (int)packet.DevID);
                string dbAdpterMapXmlData = xmlInfo.AdapterMapXmlInfo;

                MySql.UpdateXmlInfo(xmlInfo, dbZwjAdpterMapXmlData, dbAdpterMapXmlData, SvrIP, (byte)packet.DevType, packet.DevID, packet.UnitID);
            }

            // Runs even when no XML info was attached; the started channels' virtual aux lists are
            // set up before success is reported.
            InitListChlVirtualAux(chls);
            SendMsgToParent(cmd, packet, NetEvent.type.successSendStart, cnfResp.TestId,
                chls, GetStartStep(cmd), GetStartParent(cmd), xmlInfo);
        }
    }
}
