/*
 * Builds and sends the "plus" protocol commands for jumping to a step, clearing step flags,
 * reading version and serial information, setting auxiliary channel maps, updating lower units and
 * resetting steps. It also handles the replies to those commands. Each send either encodes a
 * protobuf payload into a PacketPlus and sends it at once, or fills a command object and queues it
 * with SaveCmd. Each reply handler decodes the raw bytes with PacketPlusResp, whose ParseProto
 * delegate picks the protobuf type. It then calls SendNextCmd to match the reply to the queued
 * command of that device and move the queue on. Results reach the parent through SendMsgToParent
 * events.
 */
using Common;
using Common.Nda;
using Google.ProtocolBuffers;
using System;
using System.Collections.Generic;
using System.Linq;
using static Network.NetWorkClient;

namespace Network
{
    using BTSPLUS;

    public partial class Client : OnLineEx, IClient
    {       
        /// <summary>
        /// Sends one jump packet addressed by the first channel's device type and ID, so all
        /// channels in the list are expected to share one device. An empty list sends nothing.
        /// </summary>
        private void SendPlusJump(List<Channel> listChl,List<int> listSubStep)
        {
            if (listChl.Count <= 0)
            {
                return;
            }

            // The packet starts from the default proto so a builder can be taken from it. The
            // built message replaces Proto before sending.
            PacketPlus packetPlus = new PacketPlus((ushort)PacketCmdPlus.eCmdCode.JumpStep, TPacketJump.DefaultInstance);
            TPacketJump.Builder protoBuild = ((TPacketJump)packetPlus.Proto).ToBuilder();
            packetPlus.DevType = (byte)listChl[0].DevType;
            packetPlus.DevID = listChl[0].DevID;
            string chlStr = string.Empty;
            foreach (var chl in listChl)
            {
                // Only channels whose work type allows a jump and that are not calibrating are put
                // in the channel list. The others are silently left out of the packet and the log.
                if(WorkType.AllowJump(chl.WorkTypee)&&!chl.IsCaling)
                {
                    protoBuild.ChNoList.Add((uint)chl.ChlID);
                    chlStr += chl.ChlID.ToString() + "、";
                }
            }
            string subStep = string.Empty;
            // Step numbers go into the packet in list order and are joined with underscores for
            // the log, so [3, 5] logs as "3_5".
            for (int i = 0; i < listSubStep.Count; i++)
            {
                protoBuild.StepNoList.Add((uint)listSubStep[i]);
                if(i!=0)
                {
                    subStep += "_";
                }
                subStep += listSubStep[i].ToString();
            }
            packetPlus.Proto = protoBuild.Build();
            LogHit(string.Format("设备{0}-{1}发送跳转测试，通道:{2},跳转工步号:{3}", listChl[0].DevType, listChl[0].DevID, chlStr, subStep));
            SendPlusCmd(packetPlus);
        }

        /// <summary>
        /// The jump reply is only decoded and logged. It does not call SendNextCmd, so no queued
        /// command is matched or advanced here.
        /// </summary>
        private void OnPlusRespJump(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespJump.ParseFrom;
            // A negative Decode result means the bytes did not parse. The handler logs and drops
            // the reply.
            if(rsp.Decode(data.ToArray())<0)
            {
                LogErr(string.Format("发送跳转测试解包失败"));
                return;
            }
            if (rsp.SubFlagg == PacketPlus.SubFlag.ePacketPlusRespResult)
            {
                LogFile.LogHit(string.Format("跳转测试回应:{0}", rsp.ResultStr));
            }  
        }

        /// <summary>
        /// Sends a clear-flag packet for every channel in the list without filtering, addressed by
        /// the first channel's device. An empty list sends nothing.
        /// </summary>
        private void SendPlusClear(List<Channel> listChl)
        {
            if (listChl.Count <= 0)
            {
                return;
            }

            PacketPlus packetPlus = new PacketPlus((ushort)PacketCmdPlus.eCmdCode.ClearStepFlag, TPacketClear.DefaultInstance);
            TPacketClear.Builder protoBuild = ((TPacketClear)packetPlus.Proto).ToBuilder();
            packetPlus.DevType = (byte)listChl[0].DevType;
            packetPlus.DevID = listChl[0].DevID;
            string chlStr = string.Empty;
            foreach (var chl in listChl)
            {
                protoBuild.ChNoList.Add((uint)chl.ChlID);
                chlStr += chl.ChlID.ToString() + "、";
            }
            
            packetPlus.Proto = protoBuild.Build();
            LogHit(string.Format("设备{0}-{1}发送清除标记，通道:{2}", listChl[0].DevType, listChl[0].DevID, chlStr));
            SendPlusCmd(packetPlus);
            // After sending, the parent is told which channels were cleared, before any reply has
            // arrived.
            SendMsgToParent(null, packetPlus, NetEvent.type.ClearFlag, listChl, null, null, null, null);
        }

        private void OnPlusRespClear(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespClear.ParseFrom;
            if (rsp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送清除标记回应解包失败"));
                return;
            }
            if (rsp.SubFlagg == PacketPlus.SubFlag.ePacketPlusRespResult)
            {
                LogFile.LogHit(string.Format("清除标记回应:{0}", rsp.ResultStr));
            }           
            // The queue is advanced with the ClearStepFlag type whatever the sub flag is. This
            // differs from the jump reply, which advances nothing.
            SendNextCmd((DevType.type)rsp.DevType, rsp.DevID, CmdToSvr.CmdType.ClearStepFlag, rsp.ResultEx);
        }


        /// <summary>
        /// Does not send directly. It fills a CmdGetVersionInfoPlus with channel and test IDs and
        /// queues it with SaveCmd. Parent is stored on the command so the reply handler can hand it
        /// back to the caller.
        /// </summary>
        private void SendGetVersionInfoPlus(DevType.type devType, ushort sDevID, byte btUnitID, int nChlID, uint nTestID, object objParent)
        {
            CmdGetVersionInfoPlus cmd = new CmdGetVersionInfoPlus(this);
            cmd.DeviceType = devType;
            cmd.DevID = sDevID;
            cmd.Parent = objParent;
            TPacketGetVersionInfo.Builder protoBuild = cmd.Cmd.ToBuilder();
            protoBuild.ChlID = (uint)nChlID;
            protoBuild.TestID = nTestID;
            cmd.Cmd = protoBuild.Build();
            LogDebug(string.Format("发送获取版本信息命令，{0}-{1}-{2}-{3}", devType, sDevID, nChlID, nTestID));
            SaveCmd(devType, sDevID, cmd);
        }

        /// <summary>
        /// Turns one version reply into three results: a version block, the main unit serial record
        /// and a list of lower-unit serial records. These are raised as three events in that order.
        /// </summary>
        private void OnPlusRespGetVersionInfo(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespGetVersionInfo.ParseFrom;
            if (rsp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送获取版本信息解包失败"));
                return;
            }
            TRespGetVersionInfo t = (TRespGetVersionInfo)rsp.Proto;

            LogDebug(string.Format("发送获取版本信息回应，{0}-{1}-{2}-{3}，result:{4}", (DevType.type)rsp.DevType, rsp.DevID, t.ChlID, t.TestID,rsp.ResultStr));
            // The returned command is the queued one matched to this reply, or null when none
            // matched. The parent object is read from it later.
            CmdToSvr cmd = SendNextCmd((DevType.type)rsp.DevType, rsp.DevID, CmdToSvr.CmdType.GetVersionInfo, rsp.ResultEx);


            NdaDefine.NdaVersionInfo info = new NdaDefine.NdaVersionInfo();
            // Each byte field is passed to NdaDefine.ToArray with the fixed length of its target
            // field: 50, 30, 32 or 16.
            info.btServerVer = NdaDefine.ToArray<byte>(t.ServerVer.ToArray(), 50);
            info.btCurServerVer = NdaDefine.ToArray<byte>(t.CurServerVer.ToArray(), 50);
            info.btZwjVer = NdaDefine.ToArray<byte>(t.ZwjVer.ToArray(), 30);
            info.btZwjSN = NdaDefine.ToArray<byte>(t.ZwjSn.ToArray(), 32);
            info.btMainXwjVer = NdaDefine.ToArray<byte>(t.MainXwjInfo.SoftVersion.ToArray(), 30);
            info.auxXwjVer = new NdaDefine.NdaAuxXwjVer[32];
            // The auxiliary version array has 32 slots, so the count is capped at 32. With 40
            // auxiliary entries, only the first 32 are copied and btAuxXwjCount is 32.
            info.btAuxXwjCount = (byte)Math.Min(t.AuxXwjInfoList.Count, 32);
            for(int i=0;i<info.btAuxXwjCount;i++)
            {
                info.auxXwjVer[i].btXwjID =(byte) t.AuxXwjInfoList[i].XwjNo;
                info.auxXwjVer[i].btXwjVer = NdaDefine.ToArray<byte>(t.AuxXwjInfoList[i].SoftVersion.ToArray(), 30);
            }


            NdaDefine.NdaZwjSn zwjSn = new NdaDefine.NdaZwjSn();
            zwjSn.btGuid = NdaDefine.ToArray<byte>(t.GuidNo.ToArray(), 16);
            zwjSn.stGuidTime = NdaDefine.ToSystemTime(t.GuidTime.ToStringUtf8());
            // Unlike the other byte fields, the serial number is copied as received, with no
            // target length.
            zwjSn.btSN = t.ZwjSn.ToArray();
            zwjSn.stProductionTime = NdaDefine.ToSystemTime(t.FactoryTime.ToStringUtf8());  
            zwjSn.dwCnp = t.CopyCounter;
            zwjSn.stCpnTime = NdaDefine.ToSystemTime(t.CNPTime.ToStringUtf8());
            zwjSn.btCpnLanguate = (byte)t.CNPLanguage;
            zwjSn.btCompatibility = (byte)t.CNPCompatib;


            // The list always starts with the main lower unit, followed by every auxiliary entry.
            // It is not capped at 32 like the version block.
            List<NdaDefine.NdaXwjSn> listXwjSn = new List<NdaDefine.NdaXwjSn>();
            NdaDefine.NdaXwjSn xwjSn = new NdaDefine.NdaXwjSn();
            xwjSn.btXwjID = (byte)t.MainXwjInfo.XwjNo;
            xwjSn.btGuid = NdaDefine.ToArray<byte>(t.MainXwjInfo.GuidNo.ToArray(), 16);
            xwjSn.stGuidTime = NdaDefine.ToSystemTime(t.MainXwjInfo.GuidTime.ToStringUtf8());
            xwjSn.btSN = NdaDefine.ToArray<byte>(t.MainXwjInfo.FactorySN.ToArray(), 13);
            xwjSn.stProductionTime = NdaDefine.ToSystemTime(t.MainXwjInfo.FactoryTime.ToStringUtf8());
            // A nonzero language value sets only bit 31 of the function word, which is 2147483648.
            // Zero leaves the word at 0.
            if (t.MainXwjInfo.Language != 0)
            {
                xwjSn.dwXwjFuncTion = (2147483648u);
            }
            else
            {
                xwjSn.dwXwjFuncTion = (0);
            }
            listXwjSn.Add(xwjSn);
            // The same mapping as the main unit is applied to each auxiliary unit, using its own
            // number, GUID, serial and times.
            foreach (var p in t.AuxXwjInfoList)
            {
                xwjSn = new NdaDefine.NdaXwjSn();
                xwjSn.btXwjID = (byte)p.XwjNo;
                xwjSn.btGuid = NdaDefine.ToArray<byte>(p.GuidNo.ToArray(), 16);
                xwjSn.stGuidTime = NdaDefine.ToSystemTime(p.GuidTime.ToStringUtf8());
                xwjSn.btSN = NdaDefine.ToArray<byte>(p.FactorySN.ToArray(), 13);
                xwjSn.stProductionTime = NdaDefine.ToSystemTime(p.FactoryTime.ToStringUtf8());
                if (p.Language != 0)
                {
                    xwjSn.dwXwjFuncTion = 2147483648u;
                }
                else
                {
                    xwjSn.dwXwjFuncTion = 0;
                }

                listXwjSn.Add(xwjSn);
            }


            // When the matched command is a version command, its Parent is passed along so the
            // caller can be identified. Otherwise the events carry a null parent.
            if (cmd is CmdGetVersionInfoPlus)
            {
                CmdGetVersionInfoPlus cmd1 = (CmdGetVersionInfoPlus)cmd;
                SendMsgToParent(cmd, rsp, NetEvent.type.GetZwjSnEx, zwjSn, cmd1.Parent, null, null, null);
                SendMsgToParent(cmd, rsp, NetEvent.type.GetXwjSn, listXwjSn, cmd1.Parent, null, null, null);
                SendMsgToParent(cmd, rsp, NetEvent.type.GetVersionInfo, info, cmd1.Parent, (int)t.ChlID, null, null);
            }
            else
            {
                SendMsgToParent(cmd, rsp, NetEvent.type.GetZwjSnEx, zwjSn, null, null, null, null);
                SendMsgToParent(cmd, rsp, NetEvent.type.GetXwjSn, listXwjSn, null, null, null, null);
                SendMsgToParent(cmd, rsp, NetEvent.type.GetVersionInfo, info, null, (int)t.ChlID, null, null);
            }  
        }

        /// <summary>
        /// Sends a mapping proto that the caller has already built, straight away and without
        /// queuing. The reply comes back through OnPlusRespSetMap.
        /// </summary>
        public void SendSetMapPlus(DevType.type devType, ushort sDevID,TPacketSetAuxMap proto)
        {
            PacketPlus packetPlus = new PacketPlus((ushort)PacketCmdPlus.eCmdCode.SetMap, proto);
            packetPlus.DevType =(byte)devType;
            packetPlus.DevID = sDevID;          
            LogHit(string.Format("设备{0}-{1}发送设置辅助通道映射", devType,  sDevID));
            SendPlusCmd(packetPlus);
        }

        private void OnPlusRespSetMap(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespSetAuxMap.ParseFrom;
            if(rsp.Decode(data.ToArray())<0)
            {
                LogErr(string.Format("发送设置辅助通道映射回应解包失败"));
                return;
            }
            // Only result-type replies are acted on. Any other sub flag is ignored without
            // advancing the queue.
            if (rsp.SubFlagg == PacketPlus.SubFlag.ePacketPlusRespResult)
            {
                TRespSetAuxMap setMap = (TRespSetAuxMap)rsp.Proto;
                LogFile.LogHit(string.Format("设置{0}-{1}辅助通道映射回应，result:{2}", (DevType.type)rsp.DevType, rsp.DevID,rsp.ResultStr));
                CmdToSvr cmd = SendNextCmd((DevType.type)rsp.DevType, rsp.DevID, CmdToSvr.CmdType.SetAuxMap, rsp.ResultEx);
                // A failed result raises failedSendMap. A successful result with no matching
                // queued command triggers a device-info request with SendGetPlusDevInfo. Every
                // successful result then raises successSendMap, whether a command matched or not.
                if(!ResultSuccess(rsp.ResultEx))
                {
                    SendMsgToParent(cmd, rsp, NetEvent.type.failedSendMap, null, null, null, null, null);
                }
                else if(cmd==null)
                {
                    SendGetPlusDevInfo((DevType.type)rsp.DevType, rsp.DevID);
                }
                if(ResultSuccess(rsp.ResultEx))
                {
                    SendMsgToParent(cmd, rsp, NetEvent.type.successSendMap, null, null, null, null, null);
                }
            }          
        }

        /// <summary>
        /// Handles put-file replies, which can belong to any of several file-based commands. The
        /// matched command's type decides which failure or progress event is raised.
        /// </summary>
        private void OnRespPutFile(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespPutFile.ParseFrom;
            if (rsp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送文件信息回应解包失败"));
                return;
            }
            // A put-file reply may match a queued command of any of these six types.
            var cmdList = new List<CmdToSvr.CmdType>() {
                 CmdToSvr.CmdType.SendStep,
                 CmdToSvr.CmdType.ResetStep85,
                 CmdToSvr.CmdType.UpgradeMove,
                 CmdToSvr.CmdType.UpdateXwj,
                 CmdToSvr.CmdType.ClearStepFlag,
                 CmdToSvr.CmdType.SendAdapterConfig,
            };           
            CmdToSvr cmd =SendNextCmd((DevType.type)rsp.DevType, rsp.DevID, cmdList, rsp.ResultEx);
            if (!ResultSuccess(rsp.ResultEx))
            {
                LogErr(string.Format("{0}-{1}发送文件数据回应:{2}", (DevType.type)rsp.DevType, rsp.DevID, rsp.ResultStr));
                // On failure, a lower-unit update raises no event here; it is only logged. An
                // adapter config failure raises SendAdapterJsonConfFail. Every other type raises
                // failedSendStep with the start channel, step and parent taken from the command.
                if(cmd==null||cmd.CurrCmdType!= CmdToSvr.CmdType.UpdateXwj)
                {
                    if(cmd!=null&&cmd.CurrCmdType== CmdToSvr.CmdType.SendAdapterConfig)
                    {
                        SendMsgToParent(cmd, rsp, NetEvent.type.SendAdapterJsonConfFail,rsp.ResultEx,
                            GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd), null);
                    }
                    else
                    {
                        SendMsgToParent(cmd, rsp, NetEvent.type.failedSendStep, rsp.ResultEx,
                                                      GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd), null);
                        // An upgrade-move failure also raises failedUpgradeMove, carrying the
                        // target channel ID and channel index from the CmdUpgradeMovePlus.
                        if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                        {
                            SendMsgToParent(cmd, rsp, NetEvent.type.failedUpgradeMove, rsp.ResultEx, (ulong)((CmdUpgradeMovePlus)cmd).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmd).ChlIndex, null, null);
                        }
                    }
                    
                }                   
                return;
            }
              
            TRespPutFile t = (TRespPutFile)rsp.Proto;

            if (t != null)
            {
                // Adapter config success is reported only once, when the block index equals the
                // block count. With BlockCount 4, only the reply where BlockIndex is 4 raises the
                // event.
                if (t.FileType == (uint)TPacketPutFile.Kind.AdapterConfig &&
                    t.BlockCount == t.BlockIndex)
                {
                    SendMsgToParent(cmd, rsp, NetEvent.type.SendAdapterJsonConfSuccess, rsp.ResultEx,
                        null, null, null, null);
                }
                
            }
           
            // For a lower-unit update, each successful packet reply raises SendUpdateXwj with the
            // command's packet index and count, so the caller can show progress.
            if(cmd!=null&& cmd.CurrCmdType == CmdToSvr.CmdType.UpdateXwj)
            {
                if (cmd != null && cmd is CmdUpdateXwjPlus)
                {
                    CmdUpdateXwjPlus cur = (CmdUpdateXwjPlus)cmd;
                    SendMsgToParent(cmd, rsp, NetEvent.type.SendUpdateXwj, rsp.ResultEx,
                        cur.PacketIndex, cur.PacketCount, null, null);
                }
                    
            }         
        }

        /// <summary>
        /// listXwjID is a bitmask. Bit j of byte i selects the unit numbered i*8+j. For example,
        /// bytes {0x05, 0x01} select units 0, 2 and 8. The buffer is set on the command before it
        /// is queued.
        /// </summary>
        private void SendUpdateXwjPlus(byte devType, ushort devID, List<byte> listXwjID, byte[] zwjBuf,ChlType.type chlType)
        {
            CmdUpdateXwjPlus cmd = new CmdUpdateXwjPlus(this, devType, devID);            
            for (int i = 0; i < listXwjID.Count; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if ((listXwjID[i] & (1 << j)) != 0)
                    {
                        cmd.ListXwjID.Add((uint)i * 8 + (uint)j);
                    }
                }
            }
            cmd.SetBuf(zwjBuf,chlType);
            SaveCmd((DevType.type)devType, devID, cmd);
        }

        /// <summary>
        /// Progress reports arrive as request-type packets rather than replies, so they are decoded
        /// with PacketPlus. The unit count, current index and percent are then forwarded to the
        /// parent.
        /// </summary>
        private void OnCmdUpdateXwjProgress(List<byte> data)
        {          
            PacketPlus packetPlus = new PacketPlus(0, null);
            packetPlus.ParseProto += TPacketXwjUpdateState.ParseFrom;
            if (packetPlus.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("下位机升级进度解包失败"));
                return;
            }
            TPacketXwjUpdateState t = (TPacketXwjUpdateState)packetPlus.Proto;

            //发送前台界面
            SendMsgToParent(null, packetPlus, NetEvent.type.updateXwjProgress, t.XwjCount, t.CurrXwjIndex, t.ProcessPercent, null, null);
        }

        /// <summary>
        /// Passes the work to PreResetStep with the device type fixed to BTS85, keeping the map
        /// flags as given.
        /// </summary>
        private void SendResetStep85(Channel chl, Step step, object parent, bool bIsBusIndexMap = false, bool bRestDbcMap = true)
        {
            PreResetStep(DevType.type.BTS85, chl, step, parent, bIsBusIndexMap, bRestDbcMap);
        }

        /// <summary>
        /// Builds the BTS85 reset command with a new GUID for every call. The GUID is also logged
        /// in hex.
        /// </summary>
        private void SendResetStep85Child(Channel chl, Step step, object parent)
        {
            //重置步命令        
            Guid guid = Guid.NewGuid();
            StepStartXmlInfo startXml = null;
            if (step.XmlInfo != null)
            {
                startXml = step.XmlInfo;
            }
            CmdResetStep85 cmd = new CmdResetStep85(this, (byte)chl.DevType, chl.DevID);
            cmd.Parent = parent;
            cmd.XmlInfo = startXml;   
            cmd.ChlID = (uint)chl.ChlID;
            cmd.Guid = guid.ToByteArray();
            cmd.Step = step;
            cmd.sysConfig = sysConfig;      
            // SetCmds runs after all fields are assigned, because it is the last step before the
            // command is queued.
            cmd.SetCmds();
            SaveCmd(chl.DevType, chl.DevID, cmd);
            LogHit(string.Format("发送重置命令，{0}, 重置工步号:{1},GUID:{2}", chl.ToString(), step.StartStepID, StrChg.BufToStr16(cmd.Guid, false)));
        }

        private void OnPlusRespResetStep(List<byte> data)
        {
            PacketPlusResp rsp = new PacketPlusResp(0, null);
            rsp.ParseProto += TRespStepReset.ParseFrom;
            if (rsp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("重置工步回应解包失败"));
                return;
            }
            
            // Only ResetStep85 is listed, so a matched command is treated as a CmdResetStep85 when
            // its channel ID is read.
            var cmdList = new List<CmdToSvr.CmdType>() {CmdToSvr.CmdType.ResetStep85};
            CmdToSvr cmd = SendNextCmd((DevType.type)rsp.DevType, rsp.DevID, cmdList, rsp.ResultEx);
            if (!ResultSuccess(rsp.ResultEx))
            {
                LogErr(string.Format("{0}-{1}重置工步回应:{2}", (DevType.type)rsp.DevType, rsp.DevID, rsp.ResultStr));
                // On failure, the channel ID comes from the matched CmdResetStep85, 0 when none
                // was queued. A successful reply raises no event here.
                SendEventResetStep(GetResetParent(cmd), rsp.DevType, rsp.DevID, rsp.UnitID, cmd == null ? 0 : (int)((CmdResetStep85)cmd).ChlID, rsp.ResultEx, null, null);
               
                return;
            }
        }
    }
}
