/*
 * Handles the client side of several request and reply exchanges: sound-and-light alarm queries,
 * parallel channel grouping, Zwj and Xwj upgrades and their progress, reserved pauses, and device
 * info and Df commands. Requests go out in one of two ways: straight through SendCmd, or as
 * command objects queued with SaveCmd. Each OnResp handler decodes its bytes and logs and stops on
 * a negative Decode result. For the queued kinds, the handler then calls SendNextCmd to get back
 * the pending command it answers. Results reach the caller through SendMsgToParent with a NetEvent
 * type, and parallel replies rewire the ParallMainChl and ParallChls links between Channel objects
 * found with LookForChl.
 */
using BTSCS;
using Common;
using Google.ProtocolBuffers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 获取声光报警信息返回
        //回应
        private void OnRespGetAlarm(List<byte> data)
        {
            // The reply is only acted on when SendNextCmd hands back a CmdGetAlarm; any other or
            // missing command leaves the reported alarms untouched.
            PacketGetAlarmResp resp = new PacketGetAlarmResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取声光报警回应解包失败"));
                return;
            }

            // The getAlarm type and the device from the reply pick which pending command this
            // reply belongs to. That command's flags decide whether every channel in the reply is
            // released or only the ones it asked about.
            CmdToSvr cmd = this.SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.getAlarm);
            if (cmd is CmdGetAlarm)
            {
                CmdGetAlarm cmdGetAlarm = (cmd as CmdGetAlarm);
                if (cmdGetAlarm.IsClearAllAlarm)//消除所有报警
                {
                    foreach (AlarmChl alarmChl in resp.ListChl)
                    {
                        alarmChl.FreeAlarm();
                    }
                    // The release is written back with SendSetAlarm only when the reply listed at
                    // least one channel, so an empty reply sends nothing.
                    if (resp.ListChl.Count > 0)
                    {
                        this.SendSetAlarm((DevType.type)resp.DevType, resp.DevID, resp.ListChl);
                    }
                }
                else//只匹配通道的报警情况
                {
                    List<AlarmChl> listAlarmChl = new List<AlarmChl>();
                    foreach (Channel alarmChl in cmdGetAlarm.ListChl)
                    {
                        // Requested channels on another device type or ID are skipped, because the
                        // reply describes a single device.
                        if ((byte)alarmChl.DevType == resp.DevType && alarmChl.DevID == resp.DevID)
                        {
                            // Only the first reply entry with the same UnitID and ChlID is
                            // released per requested channel. For example, a request for 1-2 and
                            // 1-3 against a reply holding only 1-2 sends one channel back.
                            List<AlarmChl> tmp = resp.ListChl.Where(table => table.UnitID == alarmChl.UnitID && table.ChlID == alarmChl.ChlID).ToList();
                            if (tmp != null && tmp.Count > 0)
                            {
                                tmp[0].FreeAlarm();
                                listAlarmChl.Add(tmp[0]);
                            }
                        }
                    }

                    if (listAlarmChl.Count > 0)
                    {
                        this.SendSetAlarm((DevType.type)resp.DevType, resp.DevID, listAlarmChl);
                    }
                }
            }
        }

        //回应
        private void OnRespSetAlarm(List<byte> data)
        {
            // A reply that decodes is not acted on any further here; only a decode failure leaves
            // a trace in the log.
            PacketSetAlarmResp resp = new PacketSetAlarmResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("设置声光报警回应解包失败"));
                return;
            }
        }
        #endregion

        #region 获取并联信息
        //发送指令，获取并联
        private void SendGetParal(byte btDevType, ushort sDevID)
        {            
            //只有161设备才可以并联
            if (DevType.IsPlus(btDevType))
            {
                return;
            }

            // Plus device types never get here, because of the early return above. The request
            // carries only the device type and ID and goes out directly through SendCmd, not
            // through the command queue.
            PacketGetParal cmd = new PacketGetParal();
            cmd.DevType = btDevType;
            cmd.DevID = sDevID;
            this.SendCmd(cmd);
        }

        //回兄
        private void OnRespGetParal(List<byte> data)
        {
            // Rebuilds the parallel links of one device from the server's list. An empty list
            // returns without notifying the parent.
            PacketGetParalResp packetGetParalResp = new PacketGetParalResp();
            if (packetGetParalResp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取并联回应解包失败"));
                return;
            }

            if (packetGetParalResp.ListParalChl.Count <= 0)
            {
                return;
            }

            //按修改时间将通道分组
            var grpParalUnitChl = from table in packetGetParalResp.ListParalChl
                                  group table by table.InsetTime
                                      into newtable
                                  select newtable;

            // Entries sharing an InsetTime form one parallel set, and LINQ grouping keeps reply
            // order inside each group. For example, A and B at t1 plus C at t2 make A the main of
            // B, while C's group of one is ignored.
            foreach (var item in grpParalUnitChl)
            {
                List<BTSCS.PacketGetParalResp.ParalUnitChl> listItem = item.ToList<BTSCS.PacketGetParalResp.ParalUnitChl>();
                if (listItem.Count > 1)//并联至少2个通道
                {
                    Channel chlMain = null;
                    for (int index = 0; index < listItem.Count; index++)
                    {
                        if (index == 0)//第一个通道是主通道
                        {
                            chlMain = this.LookForChl((DevType.type)packetGetParalResp.DevType, packetGetParalResp.DevID, listItem[index].UnitID, listItem[index].ChlID);
                            if (chlMain == null)
                            {
                                // If the main channel is not found locally, the whole group is
                                // skipped, because the sub channels would have no main to attach
                                // to.
                                break;
                            }
                            // Each old sub loses its back reference and the main's list is emptied
                            // before the new subs are attached. A repeated reply therefore
                            // rebuilds the set instead of adding to it.
                            foreach (var tmp in chlMain.ParallChls)
                            {
                                tmp.ParallMainChl = null;
                            }
                            chlMain.ParallChls.Clear();
                        }
                        else
                        {
                            Channel chlSub = this.LookForChl((DevType.type)packetGetParalResp.DevType, packetGetParalResp.DevID, listItem[index].UnitID, listItem[index].ChlID);
                            // A sub channel that LookForChl cannot find is left out, and the rest
                            // of the group is still linked.
                            if (chlSub != null)
                            {
                                chlSub.ParallMainChl = chlMain;
                                chlMain.ParallChls.Add(chlSub);
                            }
                        }
                    }
                }
            }

            // The parent is told updateParal once per decoded non-empty reply, whether or not any
            // group was actually linked.
            this.SendMsgToParent(null, packetGetParalResp, NetEvent.type.updateParal);
        }

        //设置并联至数据库，不下发至下位机
        public void SendSetParalDB(List<Channel> listChl)
        {
            //未选中通道
            if (listChl.Count <= 1)
            {
                return;
            }

            //只有881161设备才可以并联
            if (DevType.IsPlus(listChl[0].DevType))
            {
                // Plus devices take the SendSetParalDBPlus path. true means set, and the delete path
                // passes false.
                SendSetParalDBPlus(listChl, true);
                return;
            }

            string logTmp = string.Empty;
            // The packet takes its device type and ID from the first channel only, so every
            // channel in listChl is treated as belonging to that device.
            PacketSetParalDB cmd = new PacketSetParalDB();
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = listChl[0].DevID;
            // The first channel is the main one. It is also added to ListParalChl by the loop
            // below, so the list holds the main followed by its subs.
            cmd.ParalMainUnit = (byte)listChl[0].UnitID;
            cmd.ParalMainChl = (byte)listChl[0].ChlID;
            // For example, channels 1-3 and 1-4 give main 1/3, a list of 1-3 and 1-4, and the log
            // text "1-3 1-4 ".
            foreach (Channel chl in listChl)
            {
                UnitChl unitChl = new UnitChl();
                unitChl.UnitID = chl.UnitID;
                unitChl.ChlID = (byte)chl.ChlID;
                logTmp += (string.Format("{0}-{1} ", chl.UnitID, chl.ChlID));
                cmd.ListParalChl.Add(unitChl);
            }
            this.LogHit(string.Format("{0}-{1}发送设置并联：{2}", listChl[0].DevType, cmd.DevID, logTmp));
            this.SendCmd(cmd);
        }

        //回兄
        private void OnRespSetParalDB(List<byte> data)
        {
            // A reply with fewer than two channels describes no parallel set and returns without
            // notifying the parent. Otherwise, the first entry is the main channel and the rest
            // become its subs.
            PacketSetParalDBResp resp = new PacketSetParalDBResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("设置并联到数据库回应解包失败"));
                return;
            }

            if (resp.ListParalChl.Count <= 1)
            {
                return;
            }

            string logTmp = string.Empty;
            Channel chlMain = null;
            List<UnitChl> listUnitChl = resp.ListParalChl;
            for (int index = 0; index < listUnitChl.Count; index++)
            {
                if (index == 0)//第一个通道是主通道
                {
                    chlMain = this.LookForChl((DevType.type)resp.DevType, resp.DevID, listUnitChl[index].UnitID, listUnitChl[index].ChlID);
                    if (chlMain == null)
                    {
                        // Breaking when the main channel is missing also stops the log text from
                        // collecting, so logTmp then stays empty.
                        break;
                    }
                }
                else
                {
                    Channel chlSub = this.LookForChl((DevType.type)resp.DevType, resp.DevID, listUnitChl[index].UnitID, listUnitChl[index].ChlID);
                    if (chlSub != null)
                    {
                        chlSub.ParallMainChl = chlMain;
                        chlMain.ParallChls.Add(chlSub);
                    }
                }
                // Every entry that is processed is logged, including subs that were not found
                // locally.
                logTmp += (string.Format("{0}-{1} ", listUnitChl[index].UnitID, listUnitChl[index].ChlID));
            }
            this.LogHit(string.Format("{0}-{1}发送设置并联回应,result:{2},chl：{3}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result, logTmp));
            this.SendMsgToParent(null, resp, NetEvent.type.updateParal);
            // Indexing the first entry is safe here because at least two entries were checked
            // above. Callers get both a generic updateParal event and a SetParalToDb event
            // carrying the result and the main channel's unit and channel ID.
            this.SendMsgToParent(null, resp, NetEvent.type.SetParalToDb, (uint)resp.Result, (int)listUnitChl[0].UnitID, (int)listUnitChl[0].ChlID);
        }

        //删除通道并联
        public void SendDelParalDB(Channel chl)
        {
            // Only a main channel that has at least one sub can be ungrouped, so a sub channel or
            // a lone channel sends nothing.
            if (chl == null || chl.ParallChls.Count <= 0)
            {
                return;
            }

            string logTmp;
            PacketDelParal cmd;
            UnitChl unitChl;

            //只有881161设备才可以并联
            if (DevType.IsPlus(chl.DevType))
            {
                // For Plus devices, the main channel alone is passed with false, which selects
                // deletion on the same path that setting uses.
                var tmp = new List<Channel>() { chl };
                SendSetParalDBPlus(tmp, false);
                return;
            }

            // The delete packet lists the main channel first, followed by each of its current
            // subs, with the same text collected for the log.
            logTmp = string.Format("{0}-{1} ", chl.UnitID, chl.ChlID);
            cmd = new PacketDelParal();
            cmd.DevType = (byte)chl.DevType;
            cmd.DevID = chl.DevID;

            unitChl = new UnitChl();
            unitChl.UnitID = chl.UnitID;
            unitChl.ChlID = (byte)chl.ChlID;
            cmd.ListParalChl.Add(unitChl);

            foreach (var subChl in chl.ParallChls)
            {
                unitChl = new UnitChl();
                unitChl.UnitID = subChl.UnitID;
                unitChl.ChlID = (byte)subChl.ChlID;
                cmd.ListParalChl.Add(unitChl);
                logTmp += (string.Format("{0}-{1} ", subChl.UnitID, subChl.ChlID));
            }

            this.LogHit(string.Format("{0}-{1}发送删除并联：{2}", chl.DevType, cmd.DevID, logTmp));
            this.SendCmd(cmd);
        }

        //回兄
        private void OnRespDelParalDB(List<byte> data)
        {
            PacketDelParalResp resp = new PacketDelParalResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("删除并联回应解包失败"));
                return;
            }

            string logTmp = string.Empty;
            foreach (var unitChl in resp.ListParalChl)
            {
                // Every listed channel that is found has its own ParallMainChl cleared as well as
                // its subs unlinked. The same step therefore releases an entry whether it was a
                // main or a sub.
                Channel chlMain = this.LookForChl((DevType.type)resp.DevType, resp.DevID, unitChl.UnitID, unitChl.ChlID);
                if (chlMain != null)
                {
                    foreach (var subChl in chlMain.ParallChls)
                    {
                        subChl.ParallMainChl = null;
                    }
                    chlMain.ParallChls.Clear();
                    chlMain.ParallMainChl = null;

                }

                logTmp += (string.Format("{0}-{1} ", unitChl.UnitID, unitChl.ChlID));
            }
            this.LogHit(string.Format("{0}-{1}发送删除并联回应,result:{2},chl：{3}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result, logTmp));
            this.SendMsgToParent(null, resp, NetEvent.type.updateParal);
            // A failure reply may list no channel.
            UnitChl first = resp.ListParalChl.FirstOrDefault() ?? new UnitChl();
            this.SendMsgToParent(null, resp, NetEvent.type.DelParalToDb, (uint)resp.Result, (int)first.UnitID, (int)first.ChlID);
        }
        #endregion

        #region 发送并联指令
        //回兄
        private void OnRespSendParal(List<byte> data)
        {
            // This reply is matched against a pending command of either the setParal or the
            // setParalPlus type, and the result is handed to SendNextCmd.
            PacketSetParalResp resp = new PacketSetParalResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("发送并联指令回应解包失败"));
                return;
            }

            this.LogDebug(string.Format("发送并联指令回应，{0}-{1}，result:{2}",  (DevType.type)(resp.DevType), resp.DevID, (PacketResp.Result)resp.Result));
            List<CmdToSvr.CmdType> listCmd = new List<CmdToSvr.CmdType>();
            listCmd.Add(CmdToSvr.CmdType.setParal);
            listCmd.Add(CmdToSvr.CmdType.setParalPlus);
            CmdToSvr cmd = this.SendNextCmd((DevType.type)resp.DevType, resp.DevID, listCmd, resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                // Only failures are reported to the parent, with the start channel taken from the
                // command that SendNextCmd returned. A success is just logged at debug level.
                this.SendMsgToParent(null, resp, NetEvent.type.failedSetParal, resp.Result, this.GetStartChl(cmd), 0);
            }
        }
        #endregion

        #region 发送升级中位机指令
        //发送升级中位机指令
        public void SendUpdateZwj(byte devType, ushort sDevID, byte[] zwjBuf)
        {
            // The whole image is placed in ListData and queued with SaveCmd rather than sent
            // directly. Its progress is then reported from OnRespSendUpdateZwj through the queued
            // command's PacketIndex and PacketCount.
            CmdUpdateZwj cmd = new CmdUpdateZwj(this);
            cmd.DevType = devType;
            // DevID is narrowed to a byte, which keeps only the low eight bits of sDevID (300
            // becomes 44), while SaveCmd still receives the full sDevID.
            cmd.DevID = (byte)sDevID;
            cmd.ListData.AddRange(zwjBuf);
            this.SaveCmd((DevType.type)devType, sDevID, cmd);
        }

        //解析指令返回
        private void OnRespSendUpdateZwj(List<byte> data)
        {
            PacketUpdateZwjResp resp = new PacketUpdateZwjResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("发送升级中位机指令回应解包失败"));
                return;
            }

            // Only replies of the normal or end update type are logged at hit level; any other
            // update type passes without a log line.
            if (resp.UpdateCmdType == PacketUpdateZwj.type.normal || resp.UpdateCmdType == PacketUpdateZwj.type.end)
            {
                this.LogHit(string.Format("发送升级中位机指令回应，{0}-{1}，result:{2}", (DevType.type)(resp.DevType), resp.DevID, (PacketResp.Result)resp.Result));
            }
            CmdToSvr cmd = this.SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.updateZwj, resp.Result);
            // Progress reaches the parent only while a CmdUpdateZwj is returned for this device.
            // The event carries the reply result and the command's current packet index and packet
            // count.
            if (cmd != null && cmd is CmdUpdateZwj)
            {
                CmdUpdateZwj updateZwj = (cmd as CmdUpdateZwj);
                this.SendMsgToParent(cmd, resp, NetEvent.type.SendUpdateZwj, resp.Result, updateZwj.PacketIndex, updateZwj.PacketCount);
            }
        }
        #endregion

        #region 发送升级下位机指令
        //发送升级下位机指令，下位机升级包文件只能由单一的通道类型和只能升级给单个设备
        public void SendUpdateXwj(byte devType, ushort devID, List<byte> listXwjID, byte[] zwjBuf, ChlType.type chlType)
        {
            // Plus devices take SendUpdateXwjPlus. Other devices queue a CmdUpdateXwj built the
            // same way as the Zwj command, with the target IDs in XwjID and the same byte
            // narrowing of DevID.
            if (DevType.IsPlus(devType))
            {
                this.SendUpdateXwjPlus(devType, devID, listXwjID, zwjBuf, chlType);
                return;
            }

            CmdUpdateXwj cmd = new CmdUpdateXwj(this);
            cmd.DevType = devType;
            cmd.DevID = (byte)devID;
            cmd.XwjID = listXwjID;            
            cmd.ListData.AddRange(zwjBuf);
            this.SaveCmd((DevType.type)devType, devID, cmd);
        }

        //解析指令返回
        private void OnRespSendUpdateXwj(List<byte> data)
        {
            PacketUpdateXwjResp resp = new PacketUpdateXwjResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("发送升级下位机指令回应解包失败"));
                return;
            }

            // As with the Zwj reply, only the normal and end update types are logged, and progress
            // goes to the parent only when a CmdUpdateXwj comes back from SendNextCmd.
            if (resp.UpdateCmdType == PacketUpdateXwj.type.normal || resp.UpdateCmdType == PacketUpdateXwj.type.end)
            {
                this.LogHit(string.Format("发送升级下位机指令回应，{0}-{1}，result:{2}", (DevType.type)(resp.DevType), resp.DevID, (PacketResp.Result)resp.Result));
            }
            CmdToSvr cmd = this.SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.updateXwj, resp.Result);
            if (cmd != null && cmd is CmdUpdateXwj)
            {
                CmdUpdateXwj updateXwj = (cmd as CmdUpdateXwj);
                this.SendMsgToParent(cmd, resp, NetEvent.type.SendUpdateXwj, (uint)resp.Result, updateXwj.PacketIndex, updateXwj.PacketCount);
            }
        }
        #endregion

        #region 升级下位机进度包
        private void OnRespUpdateXwjProgress(List<byte> data)
        {
            PacketUpdateXwjProgressResp resp = new PacketUpdateXwjProgressResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("升级下位机进度回应解包失败"));
                return;
            }
            // The progress reply is forwarded as is, with the count, the current index and the
            // progress value. No result check is made and no queued command is consulted.
            this.SendMsgToParent(null, resp, NetEvent.type.updateXwjProgress, (uint)resp.XwjCount, (uint)resp.CurrXwjIndex, (uint)resp.Progress);
        }
        #endregion

        #region 预约暂停
        //预约暂停更新入库
        public void SendReservePause(List<Channel> listChl, ReservePause reservePause, ReservePause.Action action)
        {           
            // An empty list is logged and nothing is sent. Otherwise, the channels are split per
            // device, and each device gets either the Plus path or one ProtocReserveStop82 packet.
            if (listChl.Count <= 0)
            {
                LogFile.LogErr("预约暂停通道个数为0");
                return;
            }

            //按设备分组后发送
            List<List<Channel>> listChlGroup = this.SplitByDev(listChl);
            foreach (var item in listChlGroup)
            {
                if (DevType.IsPlus(item[0].DevType))
                {
                    this.SendReservePausePlus(item, reservePause, action);
                }
                else
                {
                    //按unitID统计，32一组
                    List<List<Channel>> listChlUnit = this.SplitByUnit(item);
                    // This return leaves the whole method, so device groups after this one are not
                    // sent either.
                    if (listChlUnit.Count <= 0)
                    {
                        LogFile.LogErr("预约暂停通道个数为0");
                        return;
                    }

                    // One packet is built per non-Plus device. Each gets its own fresh Guid, but
                    // all share the same action and the same encoded reservePause.
                    PacketProto cmd = new PacketProto((ushort)ProtoType.ProtocReserveStop82, ProtocReserveStop82.DefaultInstance);
                    ProtocReserveStop82.Builder protocCmd = ((ProtocReserveStop82)cmd.Proto).ToBuilder();
                    protocCmd.DevType = (int)item[0].DevType;
                    protocCmd.DevID = item[0].DevID;
                    protocCmd.Guid = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
                    foreach (var item1 in listChlUnit)
                    {
                        UnitChl64Info.Builder chl64Info = new UnitChl64Info.Builder();
                        chl64Info.UnitID = item1[0].UnitID;
                        // Each unit group adds one UnitChl64Info entry, with the UnitID of its
                        // first channel and the value computed by GetStartChl over that group.
                        chl64Info.ChlID = GetStartChl(item1, false);
                        protocCmd.AddUnitChl(chl64Info.Build());
                    }
                    // UnitCount is copied from the number of unit entries just added, so the two
                    // always agree.
                    protocCmd.UnitCount = protocCmd.UnitChlCount;
                    protocCmd.ReserveStopOpType = (int)action;

                    List<byte> listTmp = new List<byte>();
                    // The reservePause settings are encoded once per device into a byte buffer,
                    // and the buffer's length is sent alongside the bytes.
                    reservePause.Encode(listTmp);
                    protocCmd.ReserveStopBufLen = listTmp.Count;
                    protocCmd.ReserveStopBuf = ByteString.CopyFrom(listTmp.ToArray());
                    cmd.Proto = protocCmd.Build();
                    // One log line is written for each reserved step or cycle entry, so a pause
                    // with no entries is sent without any hit log.
                    foreach (var item1 in reservePause.ListReserveStepOrCycle)
                    {
                        LogHit(string.Format("设备{0}-{1}发送预约暂停:{2}，暂停循环号:{3},暂停工步号:{4},超时时间:{5}",
                        item[0].DevType, item[0].DevID, action, item1.CycleIDStr, item1.StepIDStr, reservePause.TimeOut));
                    }
                    // The packet goes out directly with SendCmd. The reply handler below therefore
                    // does not call SendNextCmd.
                    this.SendCmd(cmd);
                }       
            }         
        }

        //更新预约暂停数据库返回
        private void OnRespReservePause(List<byte> data)
        {
            // The generic proto reply is decoded with the ProtocReserveStop82Resp parser attached.
            // A success is only logged at debug level, and only a failure raises
            // failedReservePause.
            PacketProtoResp resp = new PacketProtoResp(0, null);
            resp.ParseProto += ProtocReserveStop82Resp.ParseFrom;
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("预约暂停指令回应解包失败"));
                return;
            }

            this.LogDebug(string.Format("预约暂停指令回应，{0}-{1}，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
            if (!ResultSuccess(resp.Result))
            {
                this.SendMsgToParent(null, resp, NetEvent.type.failedReservePause, resp.Result, 0, 0);
            }
        }
        #endregion

        #region 获取预约暂停信息
        public void SendGetReservePause(Channel chl, object parent = null)
        {     
            // Plus devices take SendGetReservePausePlus. Others get a queued CmdGetReservePause
            // that asks about a single channel and carries a new Guid.
            if (DevType.IsPlus(chl.DevType))
            {
                SendGetReservePausePlus(chl);
                return;
            }

            CmdGetReservePause cmd = new CmdGetReservePause(this);
            // The caller's parent object is stored on the command, so the reply handler can hand
            // it back in the getReservePause event.
            cmd.Parent = parent;
            ProtocGetReserveStop82.Builder protocCmd = ((ProtocGetReserveStop82)cmd.Cmd.Proto).ToBuilder();
            protocCmd.DevType = (int)chl.DevType;
            protocCmd.DevID = chl.DevID;
            protocCmd.UnitID = chl.UnitID;
            protocCmd.ChannelID = chl.ChlID;
            protocCmd.Guid = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
            cmd.Cmd.Proto = protocCmd.Build();

            this.SaveCmd(chl.DevType, chl.DevID, cmd);
        }

        //获取预约暂停信息返回
        private void OnRespGetReservePause(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp(0, null);
            resp.ParseProto += ProtocGetReserveStop82Resp.ParseFrom;
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取预约暂停指令回应解包失败"));
                return;
            }

            this.LogDebug(string.Format("获取预约暂停指令回应，{0}-{1}，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));

            // The pending getReservePause command for this device is fetched. Its stored Parent
            // and the parsed proto are passed on to the parent with the result.
            CmdToSvr cmd = this.SendNextCmd((DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.getReservePause, resp.Result);
            if (cmd is CmdGetReservePause)
            {             
                this.SendMsgToParent(cmd, resp , NetEvent.type.getReservePause, resp.Result, (cmd as CmdGetReservePause).Parent, resp.Proto);                
            }
        }
        #endregion

        #region 获取设备信息
        private void SendGetDevInfo(DevType.type devType, ushort sDevID)
        {
            // SendGetDevInfo, SendSetDevInfo and SendFlushDf all do nothing while AllowFlushDf is
            // false.
            if (!this.AllowFlushDf)
            {
                return;
            }

            // The request names only the device and is sent directly with SendCmd, not queued.
            PacketProto cmd = new PacketProto((ushort)ProtoType.ProtocGetDevInfo, ProtocGetDevInfo.DefaultInstance);
            ProtocGetDevInfo.Builder protocCmd = ((ProtocGetDevInfo)cmd.Proto).ToBuilder();
            protocCmd.DevType = (int)devType;
            protocCmd.DevID = (int)sDevID;
            cmd.Proto = protocCmd.Build();
            this.LogDebug(string.Format("设备{0}-{1}发送获取设备信息", devType, sDevID));
            this.SendCmd(cmd);
        }

        //获取设备信息返回
        private void OnRespGetDevInfo(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp(0, null);
            resp.ParseProto += ProtocGetDevInfoResp.ParseFrom;
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("获取设备信息回应解包失败"));
                return;
            }

            ProtocGetDevInfoResp tmpProto = (ProtocGetDevInfoResp)resp.Proto;
            // The remark arrives as UTF-8 and is converted before it is logged and passed on.
            string strRemark = StrChg.Utf8ToUnicode(tmpProto.Remark);
            this.LogDebug(string.Format("获取设备信息回应，{0}-{1}，result:{2}, remark:{3}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result, strRemark));
            Device dev = this.LookForDev((DevType.type)resp.DevType, resp.DevID);
            // The device's water, pressure, height gauge and temperature ID lists are replaced
            // only for a known device of the 4SNormal kind. This happens even when the reply's
            // result is not a success.
            if (dev != null && DevType.Is4SNormal(dev.DevType))
            {
                dev.ListWater = tmpProto.WaterDevIDList.ToList();
                dev.ListPressure = tmpProto.PressureDevIDList.ToList();
                dev.ListHeightGuage = tmpProto.HeightGuageDevIDList.ToList();
                dev.ListTempMode = tmpProto.TempDevIDList.ToList();
            }
            // Only a successful reply raises getDevInfo, carrying the converted remark.
            if (ResultSuccess(resp.Result))
            {
                this.SendMsgToParent(null, resp, NetEvent.type.getDevInfo, resp.Result, strRemark, 0);
            }
        }
        #endregion

        #region 设置设备信息
        public void SendSetDevInfo(DevType.type devType, ushort sDevID, string strRemark)
        {
            if (!this.AllowFlushDf)
            {
                return;
            }

            // The remark is converted to UTF-8 before it is placed in the proto, which is the
            // reverse of the conversion in OnRespGetDevInfo.
            PacketProto cmd = new PacketProto((ushort)ProtoType.ProtocSetDevInfo, ProtocSetDevInfo.DefaultInstance);
            ProtocSetDevInfo.Builder protocCmd = ((ProtocSetDevInfo)cmd.Proto).ToBuilder();
            protocCmd.DevType = (int)devType;
            protocCmd.DevID = (int)sDevID;
            protocCmd.Remark = StrChg.UnicodeToUtf8Str(strRemark);
            cmd.Proto = protocCmd.Build();
            this.LogDebug(string.Format("设备{0}-{1}发送获取设备信息", devType, sDevID));
            this.SendCmd(cmd);
        }

        //设置设备信息返回
        private void OnRespSetDevInfo(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp(0, null);
            resp.ParseProto += ProtocSetDevInfoResp.ParseFrom;
            if (resp.Decode(data.ToArray()) < 0)
            {
                this.LogErr(string.Format("设置设备信息回应解包失败"));
                return;
            }
            this.LogDebug(string.Format("设置设备信息回应，{0}-{1}，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
            // A successful set is followed by a fresh SendGetDevInfo for the same device.
            // Listeners therefore learn the stored remark through a later getDevInfo event, not
            // from this reply.
            if (ResultSuccess(resp.Result))
            {
                this.SendGetDevInfo((DevType.type)resp.DevType, resp.DevID);
            }
        }
        #endregion

        #region 刷新Df
        public void SendFlushDf(DevType.type devType, ushort sDevID)
        {
            if (!this.AllowFlushDf)
            {
                return;
            }

            // The flush request carries only the device type and ID and is sent directly with
            // SendCmd.
            PacketProto cmd = new PacketProto((ushort)ProtoType.ProtocFlushDf, ProtocFlushDf.DefaultInstance);
            ProtocFlushDf.Builder protocCmd = ((ProtocFlushDf)cmd.Proto).ToBuilder();
            protocCmd.DevType = (int)devType;
            protocCmd.DevID = (int)sDevID;
            cmd.Proto = protocCmd.Build();
            this.LogDebug(string.Format("设备{0}-{1}发送DF缓存数据分解保存", devType, sDevID));
            this.SendCmd(cmd);
        }
        #endregion       
    }
}
