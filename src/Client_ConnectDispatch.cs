/*
 * Manages per-device command queues, the connection lifecycle and dispatch of server replies for
 * the client. Outgoing commands wait in _dicSendCmdList, a list per device key, and only the head
 * of each list is treated as in flight. ResendCmd resends an expired head or, once resends run
 * out, raises a typed timeout event, drops the head and sends the next command. Reply handlers
 * decode the buffer and pass the result to SendNextCmd, then act on the command it returns. OnResp
 * and OnRespEx route each message by code and trim it from the shared receive buffer; connect
 * sends a login and disconnect marks channels offline and empties the queues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// 重发数据
        /// </summary>
        protected override void ResendCmd()
        {
            // Set only on the login-timeout path. The finally block reads it to decide whether to
            // wipe every queue and passes it on to ResendCaliCmd.
            bool bDisconnect = false;
            try
            {
                // Created only when a queue needs its head dropped. Heads are removed and
                // successors sent only after every queue has been scanned.
                List<List<CmdToSvr>> listDelQueue = null;
                // Only item.Value[0] of each device queue is examined. Later commands in the same
                // list stay untouched until the head leaves.
                foreach (KeyValuePair<uint, List<CmdToSvr>> item in _dicSendCmdList)
                {
                    if (item.Value.Count > 0)
                    {
                        CmdToSvr cmd = item.Value[0];
                        // A null head can never time out or be resent, so it is queued for removal
                        // at once and its queue moves on to the next command.
                        if (null == cmd)
                        {
                            LogErr(string.Format("{0}首条命令为null", item.Key));
                            if (null == listDelQueue)
                                listDelQueue = new List<List<CmdToSvr>>();
                            listDelQueue.Add(item.Value);
                            continue;
                        }
                        // Nothing happens to a head until IsTimeOut(600) reports it expired; until
                        // then it stays in flight and its queue is blocked.
                        if (cmd.IsTimeOut(600))
                        {
                            //允许补发
                            if (cmd.AllowResend(1))
                            {
                                cmd.ResendCmd();
                                LogErr(cmd.AllowResendLog(item.Key));
                            }
                            else
                            {
                                // From here on resends are exhausted. The command type selects
                                // which timeout event, if any, goes to the parent, and then the
                                // head is dropped.
                                LogErr(cmd.TimeOutLog(item.Key));
                                //登录超时
                                if (cmd.CurrCmdType == CmdToSvr.CmdType.CMD_LOGIN)
                                {
                                    // An unanswered login leaves the session unusable, so this
                                    // path breaks the connection instead of dropping the head and
                                    // moving on.
                                    LogErr(string.Format("登录包未收到回应，网络断开重连"));
                                    Disconnect();
                                    bDisconnect = true;
                                    // Returning here still runs the finally block. Because
                                    // bDisconnect is set, it clears every device queue, and pending
                                    // commands of other devices get no timeout event.
                                    return;
                                }
                                //更新子设备超时
                                if (cmd.CurrCmdType == CmdToSvr.CmdType.CMD_UPDATE_ZWJ)
                                {
                                    // The cast result is checked, so a CMD_UPDATE_ZWJ command of
                                    // another class sends no event but is still dropped below.
                                    CmdUpdateZwj updateZwj = cmd as CmdUpdateZwj;
                                    if (null != updateZwj)
                                    {
                                        SendMsgToParent(NetEvent.type.UpdateZwjTimeOut, updateZwj.DevType, (ushort)updateZwj.DevID, 0);
                                    }
                                }
                                //更新小机超时
                                else if (cmd.CurrCmdType == CmdToSvr.CmdType.CMD_UPDATE_XWJ)
                                {
                                    // Both casts are tried independently, and each one that
                                    // succeeds sends its own UpdateXwjTimeOut event for the same
                                    // command.
                                    CmdUpdateXwj updateXwj = cmd as CmdUpdateXwj;
                                    CmdUpdateXwjPlus updateXwjPlus = cmd as CmdUpdateXwjPlus;
                                    if (null != updateXwj)
                                    {
                                        SendMsgToParent(NetEvent.type.UpdateXwjTimeOut, updateXwj.DevType, (ushort)updateXwj.DevID, 0);
                                    }
                                    if (null != updateXwjPlus)
                                    {
                                        SendMsgToParent(NetEvent.type.UpdateXwjTimeOut, updateXwjPlus.DevType, updateXwjPlus.DevID, 0);
                                    }
                                }
                                //启动测试超时
                                else if (cmd.CurrCmdType == CmdToSvr.CmdType.CMD_START)
                                {
                                    // Each start variant is matched by its concrete class to read
                                    // DevType, DevID and UnitID. CmdStart85 passes 0 as the unit.
                                    // Channel, step and parent come from the shared GetStart*
                                    // helpers.
                                    if (cmd is CmdStart80)
                                    {
                                        SendMsgToParent(NetEvent.type.StartTestTimeOut, (cmd as CmdStart80).DevType, (ushort)(cmd as CmdStart80).DevID, (cmd as CmdStart80).UnitID, cmd, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                                    }
                                    else if (cmd is CmdStart81)
                                    {
                                        SendMsgToParent(NetEvent.type.StartTestTimeOut, (cmd as CmdStart81).DevType, (ushort)(cmd as CmdStart81).DevID, (cmd as CmdStart81).UnitID, cmd, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                                    }
                                    else if (cmd is CmdStart82)
                                    {
                                        SendMsgToParent(NetEvent.type.StartTestTimeOut, (cmd as CmdStart82).DevType, (ushort)(cmd as CmdStart82).DevID, (cmd as CmdStart82).UnitID, cmd, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                                    }
                                    else if (cmd is CmdStart83)
                                    {
                                        SendMsgToParent(NetEvent.type.StartTestTimeOut, (cmd as CmdStart83).DevType, (ushort)(cmd as CmdStart83).DevID, (cmd as CmdStart83).UnitID, cmd, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                                    }
                                    else if (cmd is CmdStart85)
                                    {
                                        SendMsgToParent(NetEvent.type.StartTestTimeOut, (cmd as CmdStart85).DevType, (cmd as CmdStart85).DevID, 0, cmd, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                                    }
                                }
                                //小机移动通道超时
                                else if (cmd.CurrCmdType == CmdToSvr.CmdType.CMD_UPGRADE_MOVEPLUS)
                                {
                                    // The move event carries the target channel's ChlID and the
                                    // command's ChlIndex, so the receiver can tell which move
                                    // failed.
                                    CmdUpgradeMovePlus updatePlus = cmd as CmdUpgradeMovePlus;
                                    if (null != updatePlus)
                                    {
                                        SendMsgToParent(NetEvent.type.UpgradeMoveTimeOut, updatePlus.DevType, updatePlus.DevID, 0, 0, updatePlus.MoveToChl.ChlID, updatePlus.ChlIndex);
                                    }
                                }
                                //查找BMSID超时
                                else if (cmd.CurrCmdType == CmdToSvr.CmdType.SEARCH_BMSID)
                                {
                                    if (cmd is PacketSearchBmsId)
                                    {
                                        // This uses the base overload that passes the command
                                        // object itself, not the unpacked device fields.
                                        base.SendMsgToParent(cmd, null, NetEvent.type.SearchBmsIdFail);
                                    }
                                }
                                //历史接续超时
                                else if (cmd.CurrCmdType == CmdToSvr.CmdType.HISCONTINUE)
                                {
                                    // Either history-continue class raises the same
                                    // HisContinueTimeout event.
                                    if (cmd is CmdHisContinue83 || cmd is CmdHisContinue)
                                    {
                                        base.SendMsgToParent(cmd, null, NetEvent.type.HisContinueTimeout);
                                    }
                                }

                                // Every command that reaches this point, whether or not it matched
                                // a type above, has its queue scheduled for head removal.
                                if (null == listDelQueue)
                                    listDelQueue = new List<List<CmdToSvr>>();
                                listDelQueue.Add(item.Value);
                            }
                        }
                    }
                }

                if (null != listDelQueue)
                {
                    // Example: a queue [A, B, C] whose head A expired becomes [B, C].
                    // CaliRemoveInfo sees A first, then B.SendCmd() starts the next exchange.
                    for (int indexQueue = 0; indexQueue < listDelQueue.Count; indexQueue++)
                    {
                        // The head is removed only if the list still holds something. The second
                        // check then keeps an emptied queue from sending anything.
                        if (listDelQueue[indexQueue].Count > 0)
                        {
                            //校准命令移除
                            CaliRemoveInfo(listDelQueue[indexQueue][0]);
                            //移除命令
                            listDelQueue[indexQueue].RemoveAt(0);
                        }
                        if (listDelQueue[indexQueue].Count > 0)
                        {
                            //发送下一条命令
                            listDelQueue[indexQueue][0].SendCmd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends this pass, so queues not yet scanned or collected wait for the
                // next call. The finally block still runs.
                LogErr(string.Format("重发数据异常:{0}", ex.ToString()));
            }
            finally
            {
                try
                {
                    // The wipe happens only after a login timeout. In that case queued commands
                    // are discarded without sending their own timeout events.
                    if (bDisconnect)
                        _dicSendCmdList.Clear();
                    // Runs on every call, including after an exception, with the disconnect flag.
                    ResendCaliCmd(bDisconnect);
                }
                catch (Exception ex)
                {
                    // A failure in the cleanup is logged separately so that it never escapes
                    // ResendCmd.
                    LogErr(string.Format("清除命令异常:{0}", ex.ToString()));
                }
            }
        }
        /// <summary>
        /// 获取设备最近发送的命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <returns></returns>
        protected CmdToSvr GetLastCmd(DevType.type devType, ushort sDevID)
        {
            // Returns the head of the device's queue, which is the command currently in flight. It
            // returns null when the device has no queue or the queue is empty.
            CmdToSvr ret = null;
            // The queue key combines the device type byte with the 16-bit id. Other lookups must
            // build keys the same way to find the same queue.
            uint uDevID = ValueValidate.MakeDevUid((byte)devType, sDevID);
            if (!_dicSendCmdList.ContainsKey(uDevID))
                return ret;
            List<CmdToSvr> cmdlist = _dicSendCmdList[uDevID];
            if (cmdlist.Count <= 0)
                return ret;
            return cmdlist[0];
        }

        /// <summary>
        /// Adds nothing to the base timer behaviour.
        /// </summary>
        protected override void OnTimer()
        {
            base.OnTimer();
        }
        /// <summary>
        /// 连接成功
        /// </summary>
        protected override void OnConnectSuccess()
        {
            // The parse-failure counter from OnRespEx starts again at zero for each new
            // connection, so failures from an earlier session do not count toward the forced
            // reconnect.
            _errPacketCount = 0;
            LogHit("连接成功");
            // A login is sent as soon as the link is up. The only reply code OnResp handles is
            // routed to OnRespSendLogin.
            SendLogin();
        }
        /// <summary>
        /// 断开连接
        /// </summary>
        protected override void OnDisconnet()
        {
            // Each cleanup step has its own try block, so a failure in one step still lets the
            // later steps and base.OnDisconnet run.
            try
            {
                #region 设置离线
                LogNetWork(Common.Log.Leaver.NETWORK, string.Format("断开连接"));
                try
                {
                    // Every channel is marked offline before the parent is notified.
                    foreach (Channel chl in _listChl)
                    {
                        chl.IsOnline = false;
                    }
                }
                catch (Exception ex)
                {
                    LogFile.LogErr(string.Format("Client.OnDisconnet 断开连接设置通道离线异常:{0}", ex.ToString()));
                }
                #endregion
                #region 清除命令队列
                try
                {
                    // Pending commands are discarded without timeout events, since the connection
                    // they were waiting on is gone.
                    _dicSendCmdList.Clear();
                }
                catch (Exception ex)
                {
                    LogFile.LogErr(string.Format("Client.OnDisconnet 断开连接清空发送队列异常:{0}", ex.ToString()));
                }
                #endregion
                #region 清除当前下位机
                //调用委托函数
                SendMsgToParent(NetEvent.type.svrOffline, 0, 0, 0, this);
                #endregion
                // The base disconnect handling runs last, after the local state has been cleared.
                base.OnDisconnet();
            }
            catch (Exception ex)
            {
                LogFile.LogErr(string.Format("Client.OnDisconnet 断开连接异常:{0}", ex.ToString()));
            }
        }
        protected override void OnResp(byte btCmd, List<byte> listRecBuf)
        {
            // Only code 128 has a handler on this legacy path. Any other code is logged as
            // unrecognised, but its bytes are still consumed below.
            switch (btCmd)
            {
                case 128:
                    {
                        OnRespSendLogin(listRecBuf);
                        break;
                    }
                default:
                    LogErr(string.Format("不识别命令：0x{0:x}", btCmd));
                    break;
            }
            // The message length is read from the buffer and that many bytes are removed. Example:
            // length 20 with 50 bytes buffered leaves 30. Length 60 with 50 buffered clears the
            // buffer.
            ushort sMsgLen = Packet.GetMsgLenFromData(listRecBuf);
            if (sMsgLen <= listRecBuf.Count)
            {
                listRecBuf.RemoveRange(0, sMsgLen);
            }
            else
            {
                listRecBuf.Clear();
            }
        }
        protected override void OnRespEx(ushort sCmd, List<byte> listRecBuf)
        {
            try
            {
                // Routes each 16-bit reply code to its decoder. Each handler receives the whole
                // buffer, and the message is trimmed only after the handler returns.
                switch (sCmd)
                {
                    case 32786:
                        OnRespSendHeartBeat(listRecBuf);
                        break;
                    case 32780:
                        OnUpdateDevStatus(listRecBuf);
                        break;
                    case 32862:
                        OnRespGetDevList(listRecBuf);
                        break;
                    case 32866:
                        OnRespGetChlMap(listRecBuf);
                        break;
                    case 32770:
                        OnRespGetSubDevID(listRecBuf);
                        break;
                    case 32881:
                        OnRespGetChlInfo(listRecBuf);
                        break;
                    case 32863:
                        OnRespGetAuxChlInfo(listRecBuf);
                        break;
                    case 129:
                        OnGetSvrVersion(listRecBuf);
                        break;
                    case 32871:
                        OnRespGetVirDevList(listRecBuf);
                        break;
                    case 32869:
                        OnRespGetCombMap(listRecBuf);
                        break;
                    case 32868:
                        OnRespSetCombMap(listRecBuf);
                        break;
                    case 32870:
                        OnRespDelCombMap(listRecBuf);
                        break;
                    case 32772:
                        OnRespSelectDev(listRecBuf);
                        break;
                    case 32885:
                        OnRespSelectVirDev(listRecBuf);
                        break;
                    case 32976:
                        OnRespDelSelectDev(listRecBuf);
                        break;
                    case 32878:
                        OnRespRtData70(listRecBuf);
                        break;
                    case 32929:
                        OnRespRtData70Ex(listRecBuf);
                        break;
                    case 32899:
                        OnRespRtData76(listRecBuf);
                        break;
                    case 32930:
                        OnRespRtData76Ex(listRecBuf);
                        break;
                    case 32933:
                        OnRespRtData79(listRecBuf);
                        break;
                    case 32958:
                        OnRespRtData80(listRecBuf);
                        break;
                    case 32980:
                        OnRespRtData82(listRecBuf);
                        break;
                    case 32965:
                        OnBonStatus81(listRecBuf);
                        break;
                    case 32970:
                        OnPlcStatus(listRecBuf);
                        break;
                    case 32971:
                        OnRespFormationResult(listRecBuf);
                        break;
                    case 32894:
                        OnRespBedOpenClose(listRecBuf);
                        break;
                    case 32968:
                        OnRespBedCtrl(listRecBuf);
                        break;
                    case 158:
                        OnBonStatus78(listRecBuf);
                        break;
                    case 32857:
                        OnRespGetChlView(listRecBuf);
                        break;
                    case 32874:
                        OnRespSetMapDb(listRecBuf);
                        break;
                    case 32989:
                        OnRespSetMapDbEx(listRecBuf);
                        break;
                    case 32778:
                        OnRespStop(listRecBuf);
                        break;
                    case 32781:
                        OnRespContinue(listRecBuf);
                        break;
                    case 32853:
                        OnRespSendBarcode(listRecBuf);
                        break;
                    case 32982:
                        OnRespSendBarcode760(listRecBuf);
                        break;
                    case 32886:
                        OnRespSendMap(listRecBuf);
                        break;
                    case 32773:
                        OnRespSendAux(listRecBuf);
                        break;
                    case 32900:
                        OnRespSendStep76(listRecBuf);
                        break;
                    case 32928:
                        OnRespSendStep78(listRecBuf);
                        break;
                    case 32932:
                        OnRespSendStep79(listRecBuf);
                        break;
                    case 32939:
                        OnRespSendStep80(listRecBuf);
                        break;
                    case 32964:
                        OnRespSendStep81(listRecBuf);
                        break;
                    case 32977:
                        OnRespSendStep82(listRecBuf);
                        break;
                    case 32879:
                        OnRespStart70(listRecBuf);
                        break;
                    case 32957:
                        OnRespStart80(listRecBuf);
                        break;
                    case 32889:
                        OnRespStartTestID(listRecBuf);
                        break;
                    case 32961:
                        OnRespSendZwjFile(listRecBuf);
                        break;
                    case 32983:
                        OnRespSendGlobalPrt(listRecBuf);
                        break;
                    case 32941:
                        OnRespSendSimFile(listRecBuf);
                        break;
                    case 32995:
                        OnRespStartConfirm(listRecBuf);
                        break;
                    case 32875:
                        OnRespDelMapDb(listRecBuf);
                        break;
                    case 32880:
                        OnRespJump(listRecBuf);
                        break;
                    case 33004:
                        OnRespJump83(listRecBuf);
                        break;
                    case 32919:
                        OnRespResetChlStatus(listRecBuf);
                        break;
                    case 32951:
                        OnRespResetStep(listRecBuf);
                        break;
                    case 33005:
                        OnRespResetStep83(listRecBuf);
                        break;
                    case 32947:
                        OnRespSpecialContinue(listRecBuf);
                        break;
                    case 32944:
                        OnRespSendCopyMoveMap(listRecBuf);
                        break;
                    case 32945:
                        OnRespSendDelMoveMap(listRecBuf);
                        break;
                    case 32946:
                        OnRespSendMoveMap(listRecBuf);
                        break;
                    case 32884:
                        OnRespGetPopedom(listRecBuf);
                        break;
                    case 32883:
                        OnRespSetPopedom(listRecBuf);
                        break;
                    case 32948:
                        OnRespGetVersionInfo(listRecBuf);
                        break;
                    case 32962:
                        OnRespGetZwjSnEx(listRecBuf);
                        break;
                    case 32963:
                        OnRespGetXwjSn(listRecBuf);
                        break;
                    case 32783:
                        OnRespDelOfflineDev(listRecBuf);
                        break;
                    case 32913:
                        OnRespRestartZwj(listRecBuf);
                        break;
                    case 32851:
                        OnRespGetZwjIP(listRecBuf);
                        break;
                    case 32784:
                        OnRespGetZwjSn(listRecBuf);
                        break;
                    case 32852:
                        OnRespGetZwjVer(listRecBuf);
                        break;
                    case 32901:
                        OnRespGetXwjVer(listRecBuf);
                        break;
                    case 33000:
                        OnRespGetXwjVerEx(listRecBuf);
                        break;
                    case 32850:
                        OnRespSetDevID(listRecBuf);
                        break;
                    case 32887:
                        OnRespGetAlarm(listRecBuf);
                        break;
                    case 32888:
                        OnRespSetAlarm(listRecBuf);
                        break;
                    case 32903:
                        OnRespSendParal(listRecBuf);
                        break;
                    case 32902:
                        OnRespSetParalDB(listRecBuf);
                        break;
                    case 32905:
                        OnRespGetParal(listRecBuf);
                        break;
                    case 32904:
                        OnRespDelParalDB(listRecBuf);
                        break;
                    case 32846:
                        OnRespSendUpdateZwj(listRecBuf);
                        break;
                    case 32918:
                        OnRespSendUpdateXwj(listRecBuf);
                        break;
                    case 32960:
                        OnRespUpdateXwjProgress(listRecBuf);
                        break;
                    case 155:
                        OnDiskAlarm(listRecBuf);
                        break;
                    case 32978:
                        OnRespReservePause(listRecBuf);
                        break;
                    case 32979:
                        OnRespGetReservePause(listRecBuf);
                        break;
                    case 32993:
                        OnRespGetDevInfo(listRecBuf);
                        break;
                    case 32992:
                        OnRespSetDevInfo(listRecBuf);
                        break;
                    case 32994:
                        OnRespFlushDf(listRecBuf);
                        break;
                    case 32842:
                        OnRespLight76(listRecBuf);
                        break;
                    case 32967:
                        OnRespLight82(listRecBuf);
                        break;
                    case 32985:
                        OnRespSendTempMap(listRecBuf);
                        break;
                    case 32986:
                        OnRespGetTempMap(listRecBuf);
                        break;
                    case 32996:
                        OnRespGetWholeMap(listRecBuf);
                        break;
                    case 32997:
                        OnRespSetTftp(listRecBuf);
                        break;
                    case 32998:
                        OnRespSetDBC(listRecBuf);
                        break;
                    case 32988:
                        OnRespChlCtrl(listRecBuf);
                        break;
                    case 33008:
                        OnRespSetStepGlobal(listRecBuf);
                        break;
                    case 32999:
                        OnRespCailMsg(listRecBuf);
                        break;
                    case 33312:
                        OnRespCaliPlus(listRecBuf);
                        break;
                    case 33001:
                        OnRespSendDBC(listRecBuf);
                        break;
                    case 32956:
                        OnRespSetRtc(listRecBuf);
                        break;
                    case 33002:
                        OnRespGetLastRecDfTime(listRecBuf);
                        break;
                    case 33007:
                        OnRespSendOtherDevCtrl(listRecBuf);
                        break;
                    case 33003:
                        OnRespStart83(listRecBuf);
                        break;
                    case 33006:
                        OnRespHisContinue(listRecBuf);
                        break;
                    case 32966:
                        OnRespSetRemark(listRecBuf);
                        break;
                    // This group of codes is accepted without any processing. Their bytes are
                    // still trimmed after the switch instead of being passed to OnRespPlus.
                    case 123:
                        break;
                    case 124:
                        break;
                    case 127:
                        break;
                    case 128:
                        break;
                    case 0x9c:
                        break;
                    case 0x9d:
                        break;
                    case 0x80bf:
                        break;
                    default:
                        // Any code not listed here goes to OnRespPlus, which gets the same buffer.
                        OnRespPlus(sCmd, listRecBuf);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogErr(string.Format("解析回应包0x{0:x}异常:{1}", sCmd, ex.ToString()));
                // When a handler throws, the buffer is emptied, which discards any bytes queued
                // behind the bad message.
                listRecBuf.Clear();
                // The count grows only on handler exceptions and is reset on connect. Example:
                // after 99 failures, the next one logs, sets the count back to 0 and forces a
                // disconnect and reconnect.
                _errPacketCount++;
                if (_errPacketCount >= 100)
                {
                    LogErr(string.Format("本次联机解包失败次数{0},断开自动重连", _errPacketCount));
                    _errPacketCount = 0;
                    Disconnect();
                }
                ushort sMsgLen2 = Packet.GetMsgLenFromData(listRecBuf);
                if (sMsgLen2 <= listRecBuf.Count)
                {
                    listRecBuf.RemoveRange(0, sMsgLen2);
                }
                else
                {
                    listRecBuf.Clear();
                }
                // Returning here skips the normal trim below, because this path has already
                // cleaned the buffer.
                return;
            }
            // The same consume-or-clear trim as in OnResp.
            ushort sMsgLen = Packet.GetMsgLenFromData(listRecBuf);
            if (sMsgLen <= listRecBuf.Count)
            {
                listRecBuf.RemoveRange(0, sMsgLen);
            }
            else
            {
                listRecBuf.Clear();
            }
        }
        /// <summary>
        /// 发送心跳包
        /// </summary>
        protected override void SendCmdHeartBeat()
        {
            // No heartbeat is sent before login completes.
            if (_isLogined)
            {
                //新版心跳包改变
                if (SvrVersion >= Common.Version.ServerVersion.PlusHeartBeat && AllowPlusHeartBeat)
                {
                    SendCmdHeartBeatPlus();
                }
                else
                {
                    PacketHeartBeat packHeartbeat = new PacketHeartBeat();
                    SendCmd(packHeartbeat);
                }
            }
        }
        /// <summary>
        /// 心跳包回应
        /// </summary>
        /// <param name="data"></param>
        private void OnRespSendHeartBeat(List<byte> data)
        {
            PacketHeartBeatResp packResp = new PacketHeartBeatResp();
            // The reply is decoded only to detect a malformed packet. Its contents are not used
            // further.
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("心跳回应解包失败"));
                return;
            }
        }

        /// <summary>
        /// 发送删除选中设备
        /// </summary>
        public void SendDelSelectDev()
        {
            // The public entry point only forwards to the private builder.
            DeleteSelectDev();
        }
        /// <summary>
        /// 发送删除选中设备
        /// </summary>
        private void DeleteSelectDev()
        {
            // Builds a protobuf packet with code 208. It is sent straight through SendCmd, not
            // placed in a device queue through SaveCmd.
            PacketProto packCmd = new PacketProto(208, ProtocDeleteSelectVirtualDevID.DefaultInstance);
            ProtocDeleteSelectVirtualDevID.Builder proto = (packCmd.Proto as ProtocDeleteSelectVirtualDevID).ToBuilder();
            // Count, type and id are all set to zero, so no particular device is named.
            proto.DevCount = 0;
            proto.DevType = 0;
            proto.DevID = 0;
            packCmd.Proto = proto.Build();
            LogHit("清除选中设备");
            SendCmd(packCmd);
        }
        /// <summary>
        /// 响应发送删除选中设备
        /// </summary>
        /// <param name="data"></param>
        private void OnRespDelSelectDev(List<byte> data)
        {
            PacketProtoResp packResp = new PacketProtoResp(0, null);
            // ParseProto supplies the protobuf parser for this reply type, and Decode relies on it
            // to read the payload. Only Result is logged.
            packResp.ParseProto += ProtocDeleteSelectVirtualDevIDResp.ParseFrom;
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("清除选中设备回应解包失败"));
                return;
            }
            LogDebug(string.Format("清除选中设备回应,result:{0}", packResp.Result));
        }

        /// <summary>
        /// 发送选中设备
        /// 选择后才可以通过实时数据查询的方式查询到设备的数据
        /// </summary>
        public void SendSelectDev(DevType.type devType, ushort sDevID)
        {
            SelectDev(devType, sDevID);
        }
        /// <summary>
        /// 发送设备选择命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        private void SelectDev(DevType.type devType, ushort sDevID)
        {
            // With Allow256Zwj the plus form is used. Otherwise the legacy packet carries the id
            // twice: DevID as 16 bits and DeviceID cut to one byte.
            if (Allow256Zwj)
            {
                SendSelectDevPlus(devType, sDevID);
            }
            else
            {
                PacketSelectDevID packCmd = new PacketSelectDevID();
                packCmd.DevType = (byte)devType;
                packCmd.DevID = sDevID;
                // The byte cast keeps only the low 8 bits. For example, sDevID 300 gives DeviceID
                // 44, while DevID keeps 300.
                packCmd.DeviceID = (byte)sDevID;
                SendCmd(packCmd);
            }
        }
        /// <summary>
        /// 响应设备选中
        /// </summary>
        /// <param name="data"></param>
        private void OnRespSelectDev(List<byte> data)
        {
            PacketSelectDevIDResp packResp = new PacketSelectDevIDResp();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("选中设备回应解包失败"));
                return;
            }
            // The log reports the one-byte DeviceID from the reply, not a 16-bit id.
            LogDebug(string.Format("选中设备{0}-{1}回应", (DevType.type)packResp.DevType, packResp.DeviceID));
        }
        /// <summary>
        /// 响应选中虚拟设备
        /// </summary>
        /// <param name="data"></param>
        private void OnRespSelectVirDev(List<byte> data)
        {
            PacketSelectVirDevIDResp packResp = new PacketSelectVirDevIDResp();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("选中虚拟设备回应解包失败"));
                return;
            }
            LogDebug(string.Format("选中虚拟设备"));
        }

        private void OnDiskAlarm(List<byte> data)
        {
            PacketDiskAlarm packResp = new PacketDiskAlarm();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("磁盘告警解包失败"));
                return;
            }
            // The event passes AlarmSpace then CurrSpace as its numeric arguments, the reverse of
            // the order in this log line. Both are logged in M.
            LogHit(string.Format("磁盘空间不足，当前空闲磁盘大小{0}M，告警磁盘大小:{1}M", packResp.CurrSpace, packResp.AlarmSpace));
            base.SendMsgToParent(null, packResp, NetEvent.type.DiskAlarm, packResp.AlarmSpace, packResp.CurrSpace);
        }
        /// <summary>
        /// 获取通道视图
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        public void SendGetChlView(DevType.type devType, ushort sDevID, Object objParent)
        {
            // Plus device types return at once. No command is queued and no event is raised.
            if (DevType.IsPlus(devType))
                return;
            CmdGetChlView cmd = new CmdGetChlView(this, objParent);
            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            // SaveCmd queues the request under this device. A null objParent marks an internal
            // refresh, which OnRespGetChlView handles differently from a caller's request.
            SaveCmd(devType, sDevID, cmd);
        }
        private void OnRespGetChlView(List<byte> data)
        {
            PacketGetChlViewResp packResp = new PacketGetChlViewResp();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取通道视图回应解包失败"));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}获取通道视图回应:{2}", (DevType.type)packResp.DevType, packResp.DevID, packResp.Result));
            // The result is handed to SendNextCmd with CMD_GETVIEW. The returned command decides
            // how this reply is handled. Anything other than a CmdGetChlView is logged as a queue
            // error.
            CmdToSvr cmd = SendNextCmd((DevType.type)packResp.DevType, (ushort)packResp.DevID, CmdToSvr.CmdType.CMD_GETVIEW, (uint)packResp.Result);
            if (cmd is CmdGetChlView)
            {
                CmdGetChlView cmdGetChlView = cmd as CmdGetChlView;
                // A failed result raises failedGetChlView only for requests that carry a Parent.
                // Internal refreshes just stop here.
                if (!ResultSuccess(packResp.Result))
                {
                    if (null != cmdGetChlView.Parent)
                    {
                        base.SendMsgToParent(cmd, packResp, NetEvent.type.failedGetChlView, packResp.Result, 0, 0);
                    }
                    return;
                }
                else
                {
                    //有父窗口的为获取通道视图反调用
                    if (null != cmdGetChlView.Parent)
                    {
                        base.SendMsgToParent(cmd, packResp, NetEvent.type.GetChlView, cmdGetChlView.Parent, packResp.ChlView, 0);
                        return;
                    }
                    // For an internal refresh, each index of ChlView is treated as a real channel
                    // id. Channels are updated only when _dicChlReal holds this device.
                    uint uDevID = ValueValidate.MakeDevUid(packResp.DevType, packResp.DevID);
                    bool bCailToolIn = false;
                    if (_dicChlReal.ContainsKey(uDevID))
                    {
                        for (int index = 0; index < packResp.ChlView.Count(); index++)
                        {
                            ChlType.type chlType = (Common.ChlType.type)packResp.ChlView[index];
                            // Any ESampleCorrect entry anywhere in the view marks the calibration
                            // tool as present for the whole device.
                            if (chlType == ChlType.type.ESampleCorrect)
                            {
                                bCailToolIn = true;
                            }
                            // IsXwjOnline is set true only when the view type and the local
                            // channel type agree: both EXwj, or both not EXwj with a view type
                            // other than EVoid. EVoid entries leave the channel as it was, and
                            // nothing here sets the flag false.
                            if (chlType == ChlType.type.EXwj)
                            {
                                ChlBase chl = LookForChlByRealChlID(packResp.DevType, packResp.DevID, index);
                                if (null != chl && chl.ChlType == ChlType.type.EXwj)
                                {
                                    chl.IsXwjOnline = true;
                                }
                            }
                            else if (chlType != ChlType.type.EVoid)
                            {
                                ChlBase chl = LookForChlByRealChlID(packResp.DevType, packResp.DevID, index);
                                if (null != chl && chl.ChlType != ChlType.type.EXwj)
                                {
                                    chl.IsXwjOnline = true;
                                }
                            }

                        }
                    }
                    // Written even when _dicChlReal has no entry for the device, and in that case
                    // the value stored is false.
                    _dicCailTool[uDevID] = bCailToolIn;

                    base.SendMsgToParent(cmd, packResp, NetEvent.type.UpdateDevCailToolStatus, 0, 0, 0);


                    //小机取版本
                    if ((int)Version == 513 || (int)Version == 4097 ||
                        (int)Version == 4098)
                    {
                        // Checks every eighth view entry, up to 32 of them. Example: a 24-entry
                        // view tests indexes 0, 8 and 16; for each nonzero one it requests a
                        // version with number i+1, so 1, 2 or 3.
                        for (int i = 0; i < 32; i++)
                        {
                            if (packResp.ChlView.Count() > i * 8 && packResp.ChlView[i * 8] != 0)
                            {
                                SendGetXwjVer((DevType.type)(packResp.DevType), packResp.DevID, (byte)(i + 1), null);
                            }
                        }
                    }
                }
            }
            else
            {
                LogErr("消息队列异常");
            }
        }

        public void SendSetChlMapDb(DevType.type devType, ushort sDevID,
            List<PacketDelChlMap.ChlMap> listMapOld, List<PacketSetChlMapDb.ChlMap> listMapNew)
        {
            // One queued command carries both the delete of the old mapping and the set of the new
            // one, each addressed to the same device.
            CmdSetMapToDb cmd = new CmdSetMapToDb(this);
            cmd.CmdDelMap.DevType = (byte)devType;
            cmd.CmdDelMap.DevID = sDevID;
            cmd.CmdDelMap.ListChlMap = listMapOld;
            cmd.CmdSetMap.DevType = (byte)devType;
            cmd.CmdSetMap.DevID = sDevID;
            cmd.CmdSetMap.ListChlMap = listMapNew;
            SaveCmd(devType, sDevID, cmd);
        }
        private void OnRespDelMapDb(List<byte> data)
        {
            PacketDelChlMapResp packResp = new PacketDelChlMapResp();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("删除原有映射回应解包失败"));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}删除原有映射回应回应:{2}", (DevType.type)packResp.DevType, packResp.DevID, packResp.Result));
            // The delete reply only advances the same CMD_SETMAPTODB command, passing 0 as the
            // result. Its own Result is logged but not reported to the parent.
            SendNextCmd((DevType.type)packResp.DevType, (ushort)packResp.DevID, CmdToSvr.CmdType.CMD_SETMAPTODB, 0);
        }

        private void OnRespSetMapDb(List<byte> data)
        {
            PacketSetChlMapDbResp packResp = new PacketSetChlMapDbResp();
            if (packResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("重置映射回应解包失败"));
                return;
            }
            LogDebug(string.Format("设备{0}-{1}重置映射回应回应:{2}", (DevType.type)packResp.DevType, packResp.DevID, packResp.Result));
            // The set reply completes the pair. Success or failure goes to the parent, and
            // UpdateDevice runs in either case.
            CmdToSvr cmd = SendNextCmd((DevType.type)packResp.DevType, (ushort)packResp.DevID, CmdToSvr.CmdType.CMD_SETMAPTODB, (uint)packResp.Result);
            if (!ResultSuccess(packResp.Result))
            {
                base.SendMsgToParent(cmd, packResp, NetEvent.type.failedSetMapDb, packResp.Result, 0, 0);
            }
            else
            {
                base.SendMsgToParent(cmd, packResp, NetEvent.type.successSetMapDb, packResp.Result, 0, 0);
            }
            UpdateDevice(packResp.DevType, packResp.DevID);
        }

        public void SendSetMapDbEx(DevType.type devType, ushort sDevID, List<ProtocSetMapToDBEx.Types.ChlMap> listChlMap)
        {
            // Builds a protobuf packet with code 221 and sends it directly through SendCmd, not
            // through SaveCmd like SendSetChlMapDb.
            PacketProto packCmd = new PacketProto(221, ProtocSetMapToDBEx.DefaultInstance);
            ProtocSetMapToDBEx.Builder cmd = (packCmd.Proto as ProtocSetMapToDBEx).ToBuilder();
            cmd.DevType = (int)devType;
            cmd.DevID = sDevID;
            cmd.AddRangeChlMapInfo(listChlMap);
            packCmd.Proto = cmd.Build();
            LogHit("发送映射信息到数据库");
            SendCmd(packCmd);
        }
    }
}
