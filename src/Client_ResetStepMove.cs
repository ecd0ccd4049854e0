/*
 * Builds and queues reset-step commands for one channel, and handles device responses for reset,
 * special continue and channel move operations. A reset starts in PreResetStep, which may clone
 * the step and apply an auxiliary CAN sampling map. SendRestStepBusIndexMap may then remap CAN and
 * RS485 bus indexes from database rows. SendRestStepAdapterMap attaches adapter data and
 * dispatches by device type to a builder that fills a command and queues it with SaveCmd. Each
 * response handler decodes its packet, asks SendNextCmd for the pending command of the expected
 * type or types, and reports the outcome to that command's parent through events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;

using BTSCS;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// 重置工步预处理
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="Chl"></param>
        /// <param name="step"></param>
        public void PreResetStep(DevType.type devType, Channel Chl, Step step,object parent =null,  bool bIsBusIndexMap = false, bool bRestDbcMap=true)
        {
            try
            {
                // When the step has no auxiliary-channel DBC data, or the caller turns DBC
                // remapping off, the step goes on to bus index mapping unchanged; bRestDbcMap is
                // forwarded so the next stage also skips its remap.
                if (!step.HasAuxChlDBC() || !bRestDbcMap)
                {
                    SendRestStepBusIndexMap(devType, Chl, step, parent, bIsBusIndexMap, bRestDbcMap);
                }
                else
                {
                    // Only this channel is passed to the query. An empty result aborts the reset
                    // with an EncodeStepFailed message to the parent, carrying the error text, so
                    // nothing is queued.
                    List<AuxCanIndexMap> lstAuxBusindexmap = MySql.GetAllListAuxCANBusIndexMap(SvrIP, new List<Channel>{Chl});
                    if (lstAuxBusindexmap.Count <= 0)
                    {
                        string strErr = "重置工步, 未进行辅助通道CAN通讯采样点映射!";
                        LogFile.LogErr(strErr);
                        SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)Chl.DevType, Chl.DevID, 0, strErr);
                        return;
                    }
                    // The device-unit-channel label is used only in the log message below.
                    string str = string.Format("{0}-{1}-{2}",Chl.DevUid, Chl.UnitID, Chl.ChlID);
                    // Rows are matched on DevUid, UnitIDDisplay and ChlID, so a row for another
                    // channel is never applied here.
                    AuxCanIndexMap map = lstAuxBusindexmap.Find(p => (p.DevUid == Chl.DevUid)&&(p.UnitIDDisplay==Chl.UnitIDDisplay) && p.ChlID == Chl.ChlID);
                    // With no matching row, the unmodified step is still passed on for bus index
                    // mapping, and the missing interface is only logged. bRestDbcMap is not passed
                    // on this call, so it takes its default of true.
                    if (map == null)
                    {
                        //用旧的DBC,但是映射用最新
                        SendRestStepBusIndexMap(devType, Chl, step, parent, bIsBusIndexMap);
                        LogFile.LogErr(string.Format("重置工步, 未找到通道{0}辅助通道CAN接口", str));
                        return;
                    }
                    // The sampling signal and aux bus map are set on the object returned by Clone,
                    // and it is that object that is sent on.
                    Step clstep = step.Clone();
                    clstep.SetSamplingSignal(map);
                    clstep.SetAuxChlBusIndexMap(map);

                    // Custom variables are recalculated only after both map setters have run, so
                    // the recalculation sees the mapped values.
                    clstep.CalcDbcSmbusCustomVar(new List<int>(), false);
                    SendRestStepBusIndexMap(devType, Chl, clstep, parent, bIsBusIndexMap);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the caller gets no sign that no reset
                // was queued.
                LogFile.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 重置工步发送CAN\rs485总线序号映射
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="chl"></param>
        /// <param name="step"></param>
        /// <param name="parent"></param>
        public void SendRestStepBusIndexMap(DevType.type devType, Channel chl, Step step, object parent = null, bool bIsBusIndexMap=false, bool bRestDbcMap = true)
        {
            try
            {
                // Remapping needs both flags true; if either is false the step goes straight to
                // adapter mapping as it is.
                if (!bIsBusIndexMap || !bRestDbcMap)
                {
                    SendRestStepAdapterMap(devType, chl, step, parent);
                    return;
                }
                //通道总线序号映射对应的数据库
                //1.获取step中总线序号集合
                Dictionary<DBC.Type, List<uint>> dicBusIndex=step.GetStepBusIndex();
                // If the step uses no CAN and no RS485 bus indexes, there is nothing to remap and
                // the step is sent directly.
                int CanIndexCount = step.GetCanBusIndexCount(dicBusIndex);
                int Rs485IndexCount = step.GetRs485BusIndexCount(dicBusIndex);
                if (CanIndexCount == 0 && Rs485IndexCount == 0)
                {
                    SendRestStepAdapterMap(devType, chl, step, parent);
                    return;
                }
                LogFile.LogHit("重置工步启用总线序号映射");

                //2.获取总线对应的映射
              
                List<Channel> listChl = new List<Channel>();
                listChl.Add(chl);
                // Bus index map rows for this one channel. If the list is empty, the loop below
                // sends nothing.
                List<BusIndexMap> list = MySql.GetListBusIndexMap(SvrIP, listChl);
                //3.根据工步中的总线序号集合，重新映射，

                foreach (BusIndexMap map in list)
                {
                    // Each row must provide at least as many CAN and RS485 indexes as the step
                    // uses. For example, a step using 3 CAN indexes is skipped against a row
                    // listing only 2, and the only trace is an error log.
                    string strTip = string.Format("{0}-{1}-{2}", map.DevUid,map.UnitID, map.ChlID);
                    //判断数据是否完整  
                    //CAN映射总线数量小于工步中具体数量
                    if (map.ListCanBusIndex.Count < CanIndexCount)
                    {
                        LogFile.LogErr(string.Format("重置工步, 通道{0},映射的CAN总线序号数小于工步中CAN总线序号数{1}"
                            ,strTip
                            ,CanIndexCount));
                        continue;
                    }
                    if (map.ListRs485BusIndex.Count < Rs485IndexCount)
                    {
                        LogFile.LogErr(string.Format("重置工步, 通道{0},映射的RS485总线序号数小于工步中RS485总线序号数{1}"
                            , strTip
                            , Rs485IndexCount));
                        continue;
                    }
                    //重新获取，防止之前映射错误对这次变更无效
                    dicBusIndex = step.GetStepBusIndex();
                    step.SetBusIndexMap(dicBusIndex, map.ListCanBusIndex, map.ListRs485BusIndex,map.ListMsgChl);
                    
                    step.CalcDbcSmbusCustomVar(new List<int>(), false);
                   
                    // A command is sent for each row that passes the checks. Several qualifying
                    // rows therefore send several reset commands built from the same step object.
                    SendRestStepAdapterMap(devType, chl, step, parent);
                }

            }
            catch (Exception ex)
            {
                LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// Sets the step's adapter runtime data, creating StepGlobalPrt first if it is absent, then
        /// picks the per-family sender. Device types that are not BTS82, BTS83, BTS8000 or a Plus
        /// type send nothing.
        /// </summary>
        public void SendRestStepAdapterMap(DevType.type devType, Channel chl, Step step, object parent = null)
        {
            try
            {
                // One past the highest aux ID the step uses. For example, if GetUseEndAuxID
                // returns 7, AdapterRtDf is built with 8 and the adapter map item.
                UInt32 end = step.GetUseEndAuxID() + 1;
                AdapterMapItem item = MySql.GetAdapterMap(SvrIP, chl);
                if (item != null && item.HasValue())
                {
                    if (step.StepGlobalPrt == null)
                    {
                        step.StepGlobalPrt = new StepGlobalPrt();
                    }
                    step.StepGlobalPrt.AdapterRtDf = new AdapterRtDf(end, item);
                }
                else
                {
                    // Without a usable adapter map, AdapterRtDf is replaced with an empty
                    // instance, so a value set by an earlier send of the same step is not kept.
                    if (step.StepGlobalPrt == null)
                    {
                        step.StepGlobalPrt = new StepGlobalPrt();
                    }
                    step.StepGlobalPrt.AdapterRtDf = new AdapterRtDf();
                }
                if (devType == DevType.type.BTS82)
                {
                    SendResetStep82Child(chl, step, parent);
                }
                else if (devType == DevType.type.BTS83 || devType == DevType.type.BTS8000)
                {
                    SendResetStep83Child(chl, step, parent);
                }
                else if (DevType.IsPlus(devType))
                {
                    SendResetStep85Child(chl, step, parent);
                }
            }
            catch (Exception ex)
            {
                LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// Builds a CmdResetStep82 for a single channel with a fresh GUID and queues it with
        /// SaveCmd. If the device lookup fails, nothing is queued and only a log is written. If
        /// SetStep fails, nothing is queued and the parent gets EncodeStepFailed with the command's
        /// ErrCode.
        /// </summary>
        private void SendResetStep82Child(Channel chl, Step step, object parent = null)
        {
            Device device = LookForDev(chl.DevType, chl.DevID);
            if (device == null)
            {
                LogErr(string.Format("SendResetStep82 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return;
            }

            //Guid 
            Guid guid = Guid.NewGuid();

            CmdResetStep82 cmd82 = new CmdResetStep82(this);
            cmd82.Parent = parent;
            cmd82.DevType = (Byte)chl.DevType;
            cmd82.DevID = (byte)chl.DevID;
            cmd82.UnitID = chl.UnitID;
            cmd82.ChlID = (byte)chl.ChlID;
            cmd82.Guid = guid.ToByteArray();
            // The current range comes from ChgParalRange on this path, whereas the BTS83 path uses
            // ChgCurrRange.
            cmd82.CurrRange = (float)chl.ChgParalRange;
            cmd82.StepFileName = step.StepFileName;
            cmd82.TestName = step.TestName;
            cmd82.ListChl.Add(chl);
            cmd82.sysConfig = sysConfig;

            // Every step item's limit is set to the channel's accuracy mode before SetStep encodes
            // it. This changes the step object that was passed in.
            bool Is10000 = chl.Is10000Accuracy;
            foreach (StepItem it in step.ListStep)
            {
                it.Limit.Is10000Accuracy = Is10000;
            }

            PacketSendStep80.StartChl startChl = new PacketSendStep80.StartChl();
            startChl.btUnitID = chl.UnitID;
            // The start-channel entry holds the unit ID and the value GetModifyChl gives for the
            // one-channel list.
            startChl.nChlID = (UInt32)GetModifyChl(cmd82.ListChl);
            cmd82.ListStartChl.Add(startChl);

            //设置数据内容
            if (!cmd82.SetStep(step, device))
            {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败",chl.DevType, chl.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)chl.DevType, chl.DevID, 0, cmd82.ErrCode);
                return;
            }
            // SMBus and DBC data are added only after SetStep has succeeded.
            cmd82.SetSmbusAndDBC(step);
            //保存指令      
            SaveCmd(chl.DevType, (int)chl.DevID, cmd82);

            // The GUID is logged in hex so this send can be matched with the GUID printed by the
            // response handlers.
            LogHit(string.Format("发送重置命令，{0}, 重置工步号:{1},GUID:{2}", chl.ToString(),step.StartStepID,StrChg.BufToStr16(cmd82.Guid, false)));
        }

        /// <summary>
        /// Follows the same sequence as the BTS82 builder, but the command also carries adapter map
        /// XML and uses ChgCurrRange, converted to int and then to float.
        /// </summary>
        private void SendResetStep83Child(Channel chl, Step step, object parent = null)
        {
            Device device = LookForDev(chl.DevType, chl.DevID);
            if (device == null)
            {
                LogErr(string.Format("SendResetStep82 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return;
            }

            //Guid 
            Guid guid = Guid.NewGuid();

            string strXml = XmlStep.GetStepAdapterRtDfXmlStr(step);
            StepStartXmlInfo xmlInfo = null;
            // If the step already has XmlInfo, that same object gets the new adapter map XML.
            // Otherwise a new StepStartXmlInfo is created only when the XML string is not blank,
            // so cmd83.XmlInfo stays null when there is no adapter XML.
            if (step.XmlInfo != null)
            {
                xmlInfo = step.XmlInfo;
                xmlInfo.AdapterMapXmlInfo = string.Empty;
                xmlInfo.AdapterMapXmlInfo = strXml;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(strXml))
                {
                    xmlInfo = new StepStartXmlInfo();
                    xmlInfo.AdapterMapXmlInfo = strXml;
                }
            }

            CmdResetStep83 cmd83 = new CmdResetStep83(this);
            cmd83.Parent = parent;
            cmd83.XmlInfo = xmlInfo;

            cmd83.DevType = (Byte)chl.DevType;
            cmd83.DevID = (byte)chl.DevID;
            cmd83.UnitID = chl.UnitID;
            cmd83.ChlID = (byte)chl.ChlID;
            cmd83.Guid = guid.ToByteArray();
            cmd83.CurrRange = (float)(int)chl.ChgCurrRange;
            cmd83.StepFileName = step.StepFileName;
            cmd83.TestName = step.TestName;
            cmd83.ListChl.Add(chl);
            cmd83.sysConfig = sysConfig;

            bool Is10000 = chl.Is10000Accuracy;
            foreach (StepItem it in step.ListStep)
            {
                it.Limit.Is10000Accuracy = Is10000;
            }

            PacketSendStep80.StartChl startChl = new PacketSendStep80.StartChl();
            startChl.btUnitID = chl.UnitID;
            startChl.nChlID = (UInt32)GetModifyChl(cmd83.ListChl);
            cmd83.ListStartChl.Add(startChl);

            //设置数据内容
            if (!cmd83.SetStep(step, device))
            {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", chl.DevType, chl.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)chl.DevType, chl.DevID, 0, cmd83.ErrCode);
                return;
            }
            cmd83.SetSmbusAndDBC(step);

            //保存指令      
            SaveCmd(chl.DevType, (int)chl.DevID, cmd83);

            LogHit(string.Format("发送重置命令，{0}, 重置工步号:{1},GUID:{2}", chl.ToString(), step.StartStepID, StrChg.BufToStr16(cmd83.Guid, false)));

        }

        /// <summary>
        /// The proto parser must be attached before Decode, because Proto is read afterwards and
        /// cast to ProtocModify83Resp.
        /// </summary>
        private void OnRespResetStep83(List<byte> data)
        {
            PacketProtoResp respRaw = new PacketProtoResp();
            respRaw.ParseProto += ProtocModify83Resp.ParseFrom;
            if (respRaw.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS83重置工步回应解包失败"));
                return;
            }
            ProtocModify83Resp resp = (ProtocModify83Resp)respRaw.Proto;
            LogDebug(string.Format("发送重置工步指令回应，{0}-{1}-{2}-{3} GUID:{4}，result:{5}", 
                (DevType.type)respRaw.DevType, respRaw.DevID, respRaw.UnitID, resp.ChlID, StrChg.BufToStr16(resp.Guid.ToArray(), false), respRaw.Result));

            // SendNextCmd is called whatever the result. The command it returns supplies the
            // parent for the failure event.
            CmdToSvr cmd = SendNextCmd((DevType.type)respRaw.DevType, respRaw.DevID, CmdToSvr.CmdType.resetStep, respRaw.Result);

            // Only failures raise a reset event here. A successful reset is reported from
            // OnRespSpecialContinue, when the command returned there is a reset step.
            if (!ResultSuccess(respRaw.Result))
            {
                SendEventResetStep(GetResetParent(cmd),respRaw.DevType, respRaw.DevID, respRaw.UnitID, resp.ChlID, respRaw.Result);
            }
        }
        /// <summary>
        /// Same flow as the BTS83 handler, but the response decodes directly into
        /// PacketSendStepModifyResp with no separate proto parser.
        /// </summary>
        private void OnRespResetStep(List<byte> data)
        {
            PacketSendStepModifyResp resp = new PacketSendStepModifyResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送重置工步回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送重置工步指令回应，{0}-{1}-{2}-{3} GUID:{4}，result:{5}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, StrChg.BufToStr16(resp.Guid, false), resp.Result));

            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.resetStep, resp.Result);

            if (!ResultSuccess(resp.Result))
            {
                SendEventResetStep(GetResetParent(cmd), resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, resp.Result);
            }
        }




        /// <summary>
        /// Handles the final response of move, reset-step, history-continue and upgrade-move
        /// sequences, so SendNextCmd is asked for any of those four command types. Failures raise
        /// events based on the response's continue type. Successes raise events and also persist
        /// XML info for the affected channels.
        /// </summary>
        private void OnRespSpecialContinue(List<byte> data)
        {
            PacketSpecialContinueResp resp = new PacketSpecialContinueResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送特殊接续回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送特殊接续指令回应，{0}-{1}-{2}-0x{3:X} GUID:{4}，result:{5}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.Channel, StrChg.BufToStr16(resp.Guid, false), resp.Result));

            List<CmdToSvr.CmdType> lstCmdType = new List<CmdToSvr.CmdType>()
            {
                CmdToSvr.CmdType.Move,
                CmdToSvr.CmdType.resetStep,//重置工步由设置数据变更接续变为重置工步接续
                CmdToSvr.CmdType.HisContinue,
                CmdToSvr.CmdType.UpgradeMove,
            };
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, lstCmdType, resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                // On failure, the continue type chooses the event. First or last step run-out
                // reports a reset failure. Adapter-config and step types report failedMove.
                // Adapter-update-config reports failedUpgradeContinue. The returned command's own
                // type may then add failedUpgradeMove or failedHisContinue, so one failure can
                // raise two events.
                if (resp.ContinueType == PacketSpecialContinue.Type.RunOutFirstStep
                    || resp.ContinueType == PacketSpecialContinue.Type.RunOutLastStep)
                {
                    SendEventResetStep(GetResetParent(cmd), resp.DevType, resp.DevID, resp.UnitID, resp.Channel, resp.Result);
                }
                else if (resp.ContinueType == PacketSpecialContinue.Type.AdapterConfig ||
                      resp.ContinueType == PacketSpecialContinue.Type.Step)//被迁移通道接续回应发送失败
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.failedMove, resp.Result, resp.Channel, 0);
                }
                else if(resp.ContinueType == PacketSpecialContinue.Type.AdapterUpdateConfig)//升级迁移通道接续回应失败 
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.failedUpgradeContinue, resp.Result, resp.Channel, 0);
                }
                if (cmd != null)
                {
                    if (cmd.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                    {
                        // An UpgradeMove command is cast to CmdUpgradeMove83 to read its ChlIndex.
                        SendMsgToParent(cmd, resp, NetEvent.type.failedUpgradeMove, resp.Result, resp.Channel, ((CmdUpgradeMove83)cmd).ChlIndex);
                    }
                    else if (cmd.CurrCmdType == CmdToSvr.CmdType.HisContinue)
                    {
                        SendMsgToParent(cmd, resp, NetEvent.type.failedHisContinue);
                    }
                }
            }
            else
            {
                // specialContinue is sent first on every success. For upgrade moves it also
                // carries ChlIndex, the start step and the XML info taken from the command.
                if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.specialContinue, resp.Result, resp.Channel, ((CmdUpgradeMove83)cmd).ChlIndex, GetStartStep(cmd), GetStepStartXmlInfo(cmd));
                }
                else
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.specialContinue, resp.Result, resp.Channel, 0);
                }
                //迁移成功消息
                if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.resetStep)
                {
                    StepStartXmlInfo xmlInfo = GetStepStartXmlInfo(cmd);
                    SendEventResetStep(GetResetParent(cmd), resp.DevType, resp.DevID, resp.UnitID, resp.Channel, resp.Result, GetStartStep(cmd), xmlInfo);
                    if (xmlInfo != null)
                    {
                        // For resets, the external adapter name is read from the database for the
                        // device, while the adapter map name comes from xmlInfo.
                        string strExAdapterFullName = MySql.GetZwjExternalAdapterConfigXmlStr(SvrIP, resp.DevType, (int)resp.DevID);
                        string adapterXmlFileName = xmlInfo.AdapterMapXmlInfo;
                        // resp.Channel is a 64-bit channel mask where bit i stands for channel
                        // i+1. For example, a mask of 0x5 updates channels 1 and 3.
                        UInt64 ullChlBit = 1;
                        for (int i = 0; i < 64; i++)
                        {
                            if ((resp.Channel & (ullChlBit << i)) != 0)
                            {
                                MySql.UpdateXmlInfo(xmlInfo, strExAdapterFullName, adapterXmlFileName, SvrIP, resp.DevType, resp.DevID, resp.UnitID, i + 1);
                            }
                        }
                    }
                }
                else if (cmd != null && cmd is CmdMove)
                {
                    CmdMove move = (CmdMove)cmd;
                    SendEventMove(move);
                    StepStartXmlInfo xmlInfo = move.XmlInfo;
                    if (xmlInfo != null)
                    {
                        // For a move, the XML info is written for the target channel, with its
                        // current test ID, into the table name looked up for the source channel.
                        uint testid = MySql.GetCurrTestID(SvrIP, (byte)move.MoveToChl.DevType, (int)move.MoveToChl.DevID, (int)move.MoveToChl.UnitID, move.MoveToChl.ChlID);
                        string strExAdapterFullName = xmlInfo.AdapterXmlInfo;
                        string adapterXmlFileName = xmlInfo.AdapterMapXmlInfo;
                        // ListChlTestID is replaced with a single entry for the target channel:
                        // DevUid, UnitID, ChlID and test ID.
                        xmlInfo.ListChlTestID = new List<Tuple<uint,uint, int, uint>>();
                        xmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(move.MoveToChl.DevUid,move.MoveToChl.UnitID, move.MoveToChl.ChlID, testid));
                        string strTableName = MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)move.MoveFromChl.DevType, move.MoveFromChl.DevID, move.MoveFromChl.UnitID, move.MoveFromChl.ChlID, 0, 0);
                        MySql.UpdateXmlInfo(xmlInfo, strExAdapterFullName, adapterXmlFileName, SvrIP, (byte)move.MoveToChl.DevType, move.MoveToChl.DevID, move.MoveToChl.UnitID, strTableName, 0);
                    }
                }else if(cmd != null && cmd is CmdUpgradeMove83)
                {
                    // Same persistence steps as the CmdMove branch, applied to an upgrade move's
                    // source and target channels.
                    CmdUpgradeMove83 move = (CmdUpgradeMove83)cmd;
                    SendEventMove(move);
                    StepStartXmlInfo xmlInfo = move.XmlInfo;
                    if (xmlInfo != null)
                    {
                        uint testid = MySql.GetCurrTestID(SvrIP, (byte)move.MoveToChl.DevType, (int)move.MoveToChl.DevID, (int)move.MoveToChl.UnitID, move.MoveToChl.ChlID);
                        string strExAdapterFullName = xmlInfo.AdapterXmlInfo;
                        string adapterXmlFileName = xmlInfo.AdapterMapXmlInfo;
                        xmlInfo.ListChlTestID = new List<Tuple<uint, uint, int, uint>>();
                        xmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(move.MoveToChl.DevUid,move.MoveToChl.UnitID, move.MoveToChl.ChlID, testid));
                        string strTableName = MySql.GetXmlInfoTableNameFromSql(SvrIP, (byte)move.MoveFromChl.DevType, move.MoveFromChl.DevID, move.MoveFromChl.UnitID, move.MoveFromChl.ChlID, 0, 0);
                        MySql.UpdateXmlInfo(xmlInfo, strExAdapterFullName, adapterXmlFileName, SvrIP, (byte)move.MoveToChl.DevType, move.MoveToChl.DevID, move.MoveToChl.UnitID, strTableName, 0);
                    }
                }
                else if (cmd != null && cmd is CmdHisContinue83)
                {
                    CmdHisContinue83 cmdHisContinue = (CmdHisContinue83)cmd;
                    SendEventHisConginue(cmdHisContinue);
                    StepStartXmlInfo xmlInfo = cmdHisContinue.XmlInfo;
                    if (xmlInfo != null)
                    {
                        // For a history continue, device and unit come from the response and the
                        // channel comes from the command, so source and target are the same
                        // channel.
                        uint testid = MySql.GetCurrTestID(SvrIP, resp.DevType, (int)resp.DevID, (int)resp.UnitID, cmdHisContinue.Chl.ChlID);
                        string strExAdapterFullName = xmlInfo.AdapterXmlInfo;
                        string adapterXmlFileName = xmlInfo.AdapterMapXmlInfo;
                        xmlInfo.ListChlTestID = new List<Tuple<uint, uint, int, uint>>();
                        xmlInfo.ListChlTestID.Add(new Tuple<uint, uint, int, uint>(cmdHisContinue.Chl.DevUid,resp.UnitID, cmdHisContinue.Chl.ChlID, testid));
                        string strTableName = MySql.GetXmlInfoTableNameFromSql(SvrIP, resp.DevType, resp.DevID, resp.UnitID, cmdHisContinue.Chl.ChlID, 0, 0);
                        MySql.UpdateXmlInfo(xmlInfo, strExAdapterFullName, adapterXmlFileName, SvrIP, resp.DevType, resp.DevID, resp.UnitID, strTableName, 0);
                    }
                }

                // After any successful special continue on a 4S-normal type numerically at or
                // above BTS82, each channel in the mask is looked up. Channels found are
                // reinitialised with InitListChlVirtualAux(false), and channels not found are
                // skipped.
                if (DevType.Is4SNormal((DevType.type)resp.DevType) && resp.DevType >= (UInt16)DevType.type.BTS82)
                {
                    List<Channel> lstChl = new List<Channel>();

                    UInt64 ullChlBit = 1;
                    for (int i = 0; i < 64; i++)
                    {
                        if ((resp.Channel & (ullChlBit << i)) != 0)
                        {
                            Channel chlOne = LookForChl((DevType.type)resp.DevType, resp.DevID, resp.UnitID, i + 1);
                            if (chlOne != null)
                            {
                                lstChl.Add(chlOne);
                            }
                        }
                    }

                    this.InitListChlVirtualAux(lstChl, false);
                }
            }
        }
        /// <summary>
        /// Returns Parent for the five reset command classes and null for any other command,
        /// including a null one, since `is` is false for null.
        /// </summary>
        private object GetResetParent(CmdToSvr cmdToSvr)
        {
            object parent = null;
            if (cmdToSvr is CmdResetStep80)
            {
                parent = ((CmdResetStep80)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdResetStep81)
            {
                parent = ((CmdResetStep81)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdResetStep82)
            {
                parent = ((CmdResetStep82)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdResetStep83)
            {
                parent = ((CmdResetStep83)cmdToSvr).Parent;
            }
            else if (cmdToSvr is CmdResetStep85)
            {
                parent = ((CmdResetStep85)cmdToSvr).Parent;
            }
            return parent;
        }
    

        /// <summary>
        /// Plus devices are handed to SendMoveChlPlus. For other devices, a CmdMove is built with
        /// the source channel's XML info read from the database and a new GUID, then queued under
        /// the source device.
        /// </summary>
        public void SendMoveChl(Channel chlMoveFrom, Channel chlMoveTo, bool bMoveAux)
        {
            if (DevType.IsPlus(chlMoveFrom.DevType))
            {
                SendMoveChlPlus(chlMoveFrom, chlMoveTo, bMoveAux);
                return;
            }
            CmdMove cmdMove = new CmdMove(this, chlMoveFrom, chlMoveTo);
            cmdMove.XmlInfo = MySql.GetXmlInfoFromSql(chlMoveFrom.SvrIP, (byte)chlMoveFrom.DevType, chlMoveFrom.DevID, chlMoveFrom.UnitID, chlMoveFrom.ChlID, 0, 0);
            cmdMove.IsMoveAux = bMoveAux;
            Guid guid = Guid.NewGuid();
            cmdMove.Guid = guid.ToByteArray();
            cmdMove.sysConfig = sysConfig;
            SaveCmd(chlMoveFrom.DevType, (int)chlMoveFrom.DevID, cmdMove);
        }

        /// <summary>
        /// 处理工作状态的迁移通道插入、删除回应
        /// </summary>
        /// <param name="data"></param>
        ///
        private void OnRespSendCopyMoveMap(List<byte> data)
        {
            // A failure reports failedMove with channel and index zero and stops. On success, the
            // device state is refreshed only when SendNextCmd returns no command.
            PacketSendCopyMoveMapResp resp = new PacketSendCopyMoveMapResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送拷贝迁移通道映射回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送拷贝迁移通道映射回应，{0}-{1} GUID:{2}，result:{3}", (DevType.type)resp.DevType, resp.DevID, StrChg.BufToStr16(resp.Guid, false), resp.Result));
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.Move, resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                SendMsgToParent(cmd, resp, NetEvent.type.failedMove, resp.Result,0,0);
                return;
            }
            if (cmd == null)
            {
                //更新设备状态
                UpdateDevice(resp.DevType, resp.DevID);
            }
        }
        private void OnRespSendDelMoveMap(List<byte> data)
        {
            // Same pattern as the copy-map handler: failure reports failedMove, and success
            // refreshes the device only when no command comes back.
            PacketSendDelMoveMapResp resp = new PacketSendDelMoveMapResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送删除被迁移通道映射回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送删除被迁移通道映射回应，{0}-{1} GUID:{2}，result:{3}", (DevType.type)resp.DevType, resp.DevID, StrChg.BufToStr16(resp.Guid, false), resp.Result));
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.Move, resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                SendMsgToParent(cmd, resp, NetEvent.type.failedMove, resp.Result, 0,0);
                return;
            }
            if (cmd == null)
            {
                //更新设备状态
                UpdateDevice(resp.DevType, resp.DevID);
            }
        }

        /// <summary>
        /// Accepts either a Move or an UpgradeMove as the pending command. On failure, an upgrade
        /// move reports its target channel ID and ChlIndex; any other case reports failedMove with
        /// zeros. Success needs no action here.
        /// </summary>
        private void OnRespSendMoveMap(List<byte> data)
        {
            PacketSendMoveMapResp resp = new PacketSendMoveMapResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送迁移回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送迁移回应，{0}-{1} GUID:{2}，result:{3}", (DevType.type)resp.DevType, resp.DevID, StrChg.BufToStr16(resp.Guid, false), resp.Result));
            List<CmdToSvr.CmdType> lstCmdType = new List<CmdToSvr.CmdType>()
            {
                CmdToSvr.CmdType.Move,
                CmdToSvr.CmdType.UpgradeMove,
            };
            CmdToSvr cmd = SendNextCmd((DevType.type)resp.DevType, resp.DevID, lstCmdType, resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.failedUpgradeMove, resp.Result, (ulong)((CmdUpgradeMove83)cmd).MoveToChl.ChlID, ((CmdUpgradeMove83)cmd).ChlIndex);
                }
                else
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.failedMove, resp.Result, 0, 0);
                }
                return;
            }
        }

        /// <summary>
        /// 发送更改权限
        /// </summary>
        /// <param name="cmdPope"></param>
        /// <param name="parent"></param>
        public void SendGetPopedom(PacketGetPopedom cmdPope,object parent)
        {
            // Wraps the packet in a CmdGetPopedom that remembers the parent window, and queues it
            // under the device type and ID taken from the packet itself.
            CmdGetPopedom cmd = new CmdGetPopedom(this);
            cmd.Cmd = cmdPope;
            cmd.ParentWnd = parent;
            SaveCmd((DevType.type)cmdPope.DevType, (Int32)cmdPope.DevID, cmd);
        }
    }
}
