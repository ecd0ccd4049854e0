/*
 * Handles the client's part of device queries and management with the centre server: user
 * permissions, version and serial-number reads, IP lookup, device-id change, offline-device
 * deletion, restart and alarm commands. Most Send methods build a command object, record the
 * caller as its parent and queue it per device with SaveCmd. The matching OnResp handler decodes
 * the reply, calls SendNextCmd for that device and command type, and routes the result to the
 * returned command's parent with SendMsgToParent, or broadcasts with no parent. Other sends go
 * straight out through SendCmd and are never matched to a waiting command. Replies with TestID 0
 * also refresh the cached Device found by LookForDev.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Google.ProtocolBuffers;
using Common.Nda;
using Common;
using Common.Version;
using System.Net.Sockets;
 


 
namespace Network
{ 
    /// <summary>
    /// 客户端，相对服务端
    /// </summary>
    public partial class Client : OnLineEx, IClient    //与中心服务器交互
    {
        #region 请求响应
        /// <summary>
        /// Permission data can span several packets; each reply's bytes are appended to the waiting
        /// CmdGetPopedom's buffer, and decoding into user groups and users waits for the end-flag
        /// packet.
        /// </summary>
        private void OnRespGetPopedom(List<byte> data)
        {
            PacketGetPopedomResp resp = new PacketGetPopedomResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取权限回应解包失败"));
                return;
            }
            LogDebug(string.Format("获取权限回应，result:{0} endFlag:{1}", resp.Result, resp.EndFlag));

            // The waiting command is read before SendNextCmd runs below, so the partial buffer is
            // attached to the request that asked for it.
            CmdToSvr cmdLast = GetLastCmd((Common.DevType.type)resp.DevType, resp.DevID);
            if (cmdLast != null && cmdLast.CurrCmdType == CmdToSvr.CmdType.GetPopedom)
            {
                CmdGetPopedom cmdGetPop = cmdLast as CmdGetPopedom;
                if (null != cmdGetPop)
                {
                    cmdGetPop.RespEndFlag = resp.EndFlag;
                    cmdGetPop.ListRespBuf.AddRange(resp.DataBuf);

                    // Only the end-flag packet decodes the whole accumulated buffer and notifies
                    // the requesting window; earlier packets just add bytes.
                    if (PacketGetPopedomResp.endFlag.MaxOnePacket == resp.EndFlag)
                    {//最后一包
                        List<PacketGetPopedomResp.UGroupInfo> listUserGroup = new List<PacketGetPopedomResp.UGroupInfo>();
                        List<PacketGetPopedomResp.UserInfo> listUserInfo = new List<PacketGetPopedomResp.UserInfo>();
                        PacketGetPopedomResp.DecodeBuf(cmdGetPop.ListRespBuf.ToArray(), ref listUserGroup, ref listUserInfo);

                        SendMsgToParent(NetEvent.type.getPopedom, 0, 0, 0, listUserGroup, listUserInfo, cmdGetPop.ParentWnd, resp.Result);
                    }
                }
            }

            // Runs for every decoded packet, the final one included, whether or not a matching
            // command was found.
            SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetPopedom);
        }

        /// <summary>
        /// Queues the prepared permission packet; unlike most senders here there is no Plus-type
        /// branch.
        /// </summary>
        public void SendSetPopedom(PacketSetPopedom cmdPope, object parent)
        {
            CmdSetPopedom cmd = new CmdSetPopedom(this);
            cmd.Cmd = cmdPope;
            cmd.ParentWnd = parent;

            SaveCmd((Common.DevType.type)cmdPope.DevType, cmdPope.DevID, cmd);
        }
        /// <summary>
        /// A reply that fails to decode is logged and dropped before SendNextCmd, so no command is
        /// advanced for it.
        /// </summary>
        private void OnRespSetPopedom(List<byte> data)
        {
            PacketSetPopedomResp resp = new PacketSetPopedomResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("设置权限回应解包失败"));
                return;
            }
            LogHit(string.Format("设置权限回应，result:{0}", resp.Result));

            //构造外部命令
            CmdToSvr cmdSetPop = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.SetPopedom);

            // The type check guards against forwarding a reply to a command of another kind; the
            // as-cast result is passed along with the command itself.
            if (null != cmdSetPop && cmdSetPop.CurrCmdType == CmdToSvr.CmdType.SetPopedom)
            {
                CmdSetPopedom cmdSetPopSend = cmdSetPop as CmdSetPopedom;

                SendMsgToParent(cmdSetPop, resp, NetEvent.type.SetPopedom, resp.Result, cmdSetPopSend); 
            }
        }
        /// <summary>
        /// Records the logged-in user and group, marks the session as logged in, stamps the login
        /// time and writes a user-login entry to the action log.
        /// </summary>
        public void SetUserLoginSuccess(PacketGetPopedomResp.UGroupInfo userGroup, PacketGetPopedomResp.UserInfo userInfo)
        {
            _currUserGroup = userGroup;
            _currUserInfo = userInfo;
            _isUserLogin = true;

            _timeUserLogin = DateTime.Now;

            LogAction.WriteLine(LogAction.LogType.USER_LOGIN, userInfo.UserStr);
            
        }
        /// <summary>
        /// Clears only the login flag; the stored user, group and login time stay as they were.
        /// </summary>
        public void LoginOut()
        {
            _isUserLogin = false;
        }

        /// <summary>
        /// Plus device types take a separate path; for the rest, the address fields are packed into
        /// the command and it is queued for the device.
        /// </summary>
        public void SendGetVersionInfo(Common.DevType.type devType, UInt16 sDevID, byte btUnitID, int nChlID, uint nTestID, object objParent)
        {
            if (Common.DevType.IsPlus(devType))
            {
                SendGetVersionInfoPlus(devType, sDevID, btUnitID, nChlID, nTestID, objParent);
                return;
            }

            CmdGetVersionInfo cmd = new CmdGetVersionInfo(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            cmd.Cmd.UnitID = btUnitID;
            // The channel id is narrowed to a byte, so only 0–255 survive the cast.
            cmd.Cmd.ChlID = (byte)nChlID;
            cmd.Cmd.TestID = nTestID;

            cmd.Parent = objParent;

            LogDebug(string.Format("发送获取版本信息命令，{0}-{1}-{2}-{3}-{4}", devType, sDevID, btUnitID, nChlID, nTestID));
            SaveCmd(devType, sDevID, cmd);
        }
        private void OnRespGetVersionInfo(List<byte> data)
        {
            PacketGetVersionInfoResp resp = new PacketGetVersionInfoResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("清获取版本信息回应解包失败"));
                return;
            }

            // Only device-level replies (TestID 0) are logged here, with the function bytes shown
            // as a hex string.
            if (0 == resp.TestID)
            {
                LogHit(string.Format("发送获取版本信息回应，{0}-{1}-{2}-{3}-{4}，result:{5}, function:0x{6}",
                        (Common.DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, resp.TestID,
                        resp.Result, Common.StrChg.BufToStr16(resp.ListZwjFunc.ToArray(), false)));
            }

            // Called before the result is built so the command returned here identifies who asked
            // for it.
            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetVersionInfo);

            NdaDefine.NdaVersionInfo verInfo = new NdaDefine.NdaVersionInfo();
            verInfo.btServerVer = resp.ServerVer;
            verInfo.btCurServerVer = resp.CurServerVer;
            verInfo.btZwjVer = resp.ZwjVer;
            verInfo.btZwjSN = resp.ZwjSn;
            verInfo.btMainXwjVer = resp.MainXwjVer;

            // The auxiliary table is fixed at 32 slots and the count is clamped to it: a reply
            // with 40 entries fills all 32 slots and the rest are dropped, while 5 entries fill
            // slots 0–4.
            verInfo.auxXwjVer = new NdaDefine.NdaAuxXwjVer[32];
            verInfo.btAuxXwjCount = (byte)Math.Min(resp.ListAuxXwjVersion.Count, 32);
            for (int i = 0; i < verInfo.btAuxXwjCount; i++)
            {
                verInfo.auxXwjVer[i].btXwjID = (byte)resp.ListAuxXwjVersion[i].XwjID;
                verInfo.auxXwjVer[i].btXwjVer = resp.ListAuxXwjVersion[i].Version;
            }
            //中位机程序版本
            if (resp.TestID == 0)
            {
                Common.Device dev = this.LookForDev(
                    (Common.DevType.type)resp.DevType, resp.DevID);
                if (null != dev)
                {
                    dev.ZwjVer = Common.StrChg.ByteToStr(verInfo.btZwjVer);

                    dev.ListZwjFunc = resp.ListZwjFunc;
                }
            }

            // A matching command sends the result to its parent; otherwise the same message goes
            // out with a null parent, which the code comment calls a broadcast.
            if (cmdCurr is CmdGetVersionInfo)
            {
                CmdGetVersionInfo cmdGetVer = (CmdGetVersionInfo)cmdCurr;
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetVersionInfo,
                                verInfo, cmdGetVer.Parent, (int)resp.ChlID, resp.TestID);  
            }
            else
            {   //没有等待的命令，也广播
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetVersionInfo,
                                verInfo, null,  (int)resp.ChlID, resp.TestID);
            }
        }
         
        //获取zwj序列号
        public void SendGetZwjSnEx(Common.DevType.type devType, int nDevID, int nUnitID, int nChlID, uint nTestID, object objParent)
        {
            if (Common.DevType.IsPlus(devType))
            { 
                return;
            }

            CmdGetZwjSnEx cmd = new CmdGetZwjSnEx(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = (UInt16)nDevID;
            cmd.Cmd.UnitID = (byte)nUnitID;
            cmd.Cmd.ChlID = (byte)nChlID;
            cmd.Cmd.TestID = nTestID;

            cmd.Parent = objParent;
            SaveCmd(devType, nDevID, cmd);
            LogDebug(string.Format("发送获取中位机序列号命令，{0}-{1}-{2}-{3}-{4}", devType, nDevID, nUnitID, nChlID, nTestID));
        }
        /// <summary>
        /// Copies the serial block field by field into the NdaZwjSn form that parents receive.
        /// </summary>
        private void OnRespGetZwjSnEx(List<byte> data)
        {
            PacketGetZwjSnExResp resp = new PacketGetZwjSnExResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取中位机序列号回应解包失败"));
                return;
            }

            LogDebug(string.Format("发送获取中位机序列号回应，{0}-{1}-{2}-{3}-{4}，result:{5}",
                (Common.DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, resp.TestID, resp.Result));

            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetZwjSnEx);

            NdaDefine.NdaZwjSn sn = new NdaDefine.NdaZwjSn();
            sn.btGuid = resp.ZwjSn.Guid;
            sn.stGuidTime = resp.ZwjSn.GuidTime;
            sn.btSN = resp.ZwjSn.SN;
            sn.stProductionTime = resp.ZwjSn.ProductionTime;
            sn.dwCnp = resp.ZwjSn.Cnp;
            sn.stCpnTime = resp.ZwjSn.CnpTime;
            sn.btCpnLanguate = resp.ZwjSn.CnpLanguate;
            sn.btCompatibility = resp.ZwjSn.Compatibility;

            //设备序列号
            if (resp.TestID == 0)
            {
                Common.Device dev = this.LookForDev(
                    (Common.DevType.type)resp.DevType, resp.DevID);
                if (null != dev)
                {
                    dev.ZwjGuid = Common.StrChg.BufToStr16(sn.btGuid, false);
                }
            }

            if (cmdCurr is CmdGetZwjSnEx)
            {
                CmdGetZwjSnEx cmdGetSn = (CmdGetZwjSnEx)cmdCurr;
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetZwjSnEx,
                                sn, cmdGetSn.Parent, resp.TestID);
            }
            else
            {   //命令响应中如果没有对应的命令，广播出去 
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetZwjSnEx,
                                sn, null, resp.TestID);
            }
        }

        //获取下位机序列号
        public void SendGetXwjSn(Common.DevType.type devType, int nDevID, int nUnitID, int nChlID, uint nTestID, object objParent)
        {
            if (Common.DevType.IsPlus(devType))
            { 
                return;
            }

            CmdGetXwjSn cmd = new CmdGetXwjSn(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = (UInt16)nDevID;
            cmd.Cmd.UnitID = (byte)nUnitID;
            cmd.Cmd.ChlID = (byte)nChlID;
            cmd.Cmd.TestID = nTestID;

            cmd.Parent = objParent;

            SaveCmd(devType, nDevID, cmd);
            LogDebug(string.Format("发送获取下位机序列号命令，{0}-{1}-{2}-{3}-{4}", devType, nDevID, nUnitID, nChlID, nTestID));
        }
        private void OnRespGetXwjSn(List<byte> data)
        {
            PacketGetXwjSnResp resp = new PacketGetXwjSnResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取下位机序列号回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送获取下位机序列号回应，{0}-{1}-{2}-{3}-{4}，result:{5}",
                (Common.DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChlID, resp.TestID, resp.Result));

            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetXwjSn);

            // The single sn variable is refilled on each pass and added to the list once per reply
            // entry.
            List<NdaDefine.NdaXwjSn> listSn = new List<NdaDefine.NdaXwjSn>();
            NdaDefine.NdaXwjSn sn = new NdaDefine.NdaXwjSn();
            for (int i = 0; i < resp.ListXwjSn.Count; i++)
            {
                // Ids handed to parents are shifted up by one: a reply entry with XwjID 0 appears
                // as 1 in the list.
                sn.btXwjID = (byte)(resp.ListXwjSn[i].XwjID + 1);
                sn.btGuid = resp.ListXwjSn[i].Guid;
                sn.stGuidTime = resp.ListXwjSn[i].GuidTime;
                sn.btSN = resp.ListXwjSn[i].SN;
                sn.stProductionTime = resp.ListXwjSn[i].ProductionTime;
                sn.stEffectiveUseOf = resp.ListXwjSn[i].EffectiveUserOf;
                sn.dwXwjFuncTion = resp.ListXwjSn[i].XwjFuncTion;
                sn.dwKbChangeCount = resp.ListXwjSn[i].KbChangeCount;
                sn.stFirstCaliTime = resp.ListXwjSn[i].FirstCaliTime;
                sn.stLatestCaliTime = resp.ListXwjSn[i].LatestCaliTime;
                sn.dwLatestCaliSoftWareVer = resp.ListXwjSn[i].LatestCaliSoftWareVer;
                sn.dwLatestCaliToolingVer = resp.ListXwjSn[i].LatestCaliToolingVer;
                sn.btLatestCaliWorker = resp.ListXwjSn[i].LatestCaliWorker;
                sn.dwCpn = resp.ListXwjSn[i].Cnp;
                sn.stCpnTime = resp.ListXwjSn[i].CnpTime;
                listSn.Add(sn);
            }

            //设备序列号
            if (resp.TestID == 0)
            {
                Common.Device dev = this.LookForDev(
                    (Common.DevType.type)resp.DevType, resp.DevID);
                if (null != dev)
                {
                    // Each unit's language comes from the top bit of its function word: clear
                    // gives China, set gives English, so 0x80000001 maps to English and 0x00000001
                    // to China.
                    foreach (PacketGetXwjSnResp.XwjSn item in resp.ListXwjSn)
                    {
                        if (0 == (item.XwjFuncTion & 0x80000000))
                        {
                            // The language table is indexed by the raw XwjID, while the unit
                            // record below is keyed by XwjID + 1.
                            dev.XwjLanguage[item.XwjID] = Common.SysConfigParam.Language_Tpye.China;
                        }
                        else
                        {
                            dev.XwjLanguage[item.XwjID] = Common.SysConfigParam.Language_Tpye.English;
                        }

                        // AddXwjInfo's return value is used directly, so it is expected to hand
                        // back the record for that id, which then receives GUID, GUID time and
                        // function word.
                        Common.Device.XwjInfo xwjInfo = dev.AddXwjInfo(item.XwjID+1);

                        xwjInfo.Guid = Common.StrChg.BufToStr16(item.Guid, false);
                        xwjInfo.GuidTime = Common.SystemTime.ToString(item.GuidTime);
                        xwjInfo.XwjFunction = item.XwjFuncTion;
                    }
                }
            }

            if (cmdCurr is CmdGetXwjSn)
            {
                CmdGetXwjSn cmdGetXwjSn = (CmdGetXwjSn)cmdCurr;
                // When the client itself is the parent the request came from device
                // initialisation; the cache update above is all that is needed, so no message is
                // sent.
                if (cmdGetXwjSn.Parent is Client)       //设备初始化
                {
                    return;
                }

                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetXwjSn,
                                listSn, cmdGetXwjSn.Parent);


            }
            else
            {   //命令响应中如果没有对应的命令，广播出去
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetXwjSn,
                                listSn, null);
            }
        }

 
        //获取中位机IP
        public void SendGetZwjIP(Common.DevType.type devType, UInt16 sDevID, object objParent)
        {
            CmdGetIP cmd = new CmdGetIP(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;

            cmd.Parent = objParent;

            SaveCmd(devType, sDevID, cmd);
            if(Version != Common.Version.ClientVersion.E_CLIENT_VERSION_OOO)
                LogHit(string.Format("发送获取中位机IP命令，{0}-{1}", devType, sDevID));
        }
        private void OnRespGetZwjIP(List<byte> data)
        {
            PacketGetIPResp resp = new PacketGetIPResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取中位机IP回应解包失败"));
                return;
            }

            // Stays 0 when the reply lists no addresses, and that 0 is still sent to the parent.
            UInt32 ip = 0;
            if (resp.ListIP.Count > 0)
            {
                // Only the first entry's Ip1 is used; it is also converted to text and stored as
                // the cached device's IP.
                ip = resp.ListIP[0].Ip1;

                Common.Device dev = this.LookForDev(
                    (Common.DevType.type)resp.DevType, resp.DevID);
                if (null != dev)
                {
                    dev.IP = Common.StrChg.GetIpFromUint32(ip);
                }
            }

            //构造命令反馈
            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetZwjIP);

            if (cmdCurr is CmdGetIP)
            {
                CmdGetIP cmdGetIP = (CmdGetIP)cmdCurr;
                SendMsgToParent(cmdCurr, resp,
                    NetEvent.type.GetZwjIP, ip, cmdGetIP.Parent);
            }
            else
            {   //命令响应中如果没有对应的命令，广播出去
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetZwjIP, ip);
            }

        }

        //获取中位机序列号
        public void SendGetZwjSn(Common.DevType.type devType, UInt16 sDevID, object objParent)
        {
            CmdGetZwjSn cmd = new CmdGetZwjSn(this);
            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            cmd.Parent = objParent;

            SaveCmd(devType, sDevID, cmd);
            LogDebug(string.Format("发送获取中位机序列号命令，{0}-{1}", devType, sDevID));
        }
        /// <summary>
        /// Logs the serial as text and forwards the raw SN bytes, without touching the device
        /// cache.
        /// </summary>
        private void OnRespGetZwjSn(List<byte> data)
        {
            PacketGetZwjSnResp resp = new PacketGetZwjSnResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取中位机序列号回应解包失败"));
                return;
            }


            LogDebug(string.Format("发送获取中位机序列号回应，{0}-{1}-{2}，result:{3},SN:{4}",
                (Common.DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.Result, Common.StrChg.ByteToStr(resp.SN)));

            //构造命令反馈
            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetZwjSn);

            if (cmdCurr is CmdGetZwjSn)
            {
                CmdGetZwjSn cmdGetSN = (CmdGetZwjSn)cmdCurr;
                SendMsgToParent(cmdCurr, resp,
                    NetEvent.type.GetZwjSn, resp.SN, cmdGetSN.Parent);
            }
            else
            {   //命令响应中如果没有对应的命令，广播出去
                SendMsgToParent(cmdCurr, resp,
                    NetEvent.type.GetZwjSn, resp.SN);
            }
        }

        //获取zwj版本
        public void SendGetZwjVer(Common.DevType.type devType, UInt16 sDevID, object objParent)
        {
            if (Common.DevType.IsPlus(devType))
            { 
                return;
            }

            CmdGetZwjVer cmd = new CmdGetZwjVer(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            cmd.Parent = objParent;
            SaveCmd(devType, sDevID, cmd);
        }
        /// <summary>
        /// Forwards the raw version bytes to the requester, or broadcasts them when no GetZwjVer
        /// command is waiting.
        /// </summary>
        private void OnRespGetZwjVer(List<byte> data)
        {
            PacketGetZwjVerResp resp = new PacketGetZwjVerResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取中位机版本回应解包失败"));
                return;
            }

            //构造命令反馈
            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetZwjVer);

            if (cmdCurr is CmdGetZwjVer)
            {
                CmdGetZwjVer cmdGetVer = (CmdGetZwjVer)cmdCurr;
                SendMsgToParent(cmdCurr, resp,
                    NetEvent.type.GetZwjVer, resp.Ver, cmdGetVer.Parent);
            }
            else
            {   //命令响应中如果没有对应的命令，广播出去
                SendMsgToParent(cmdCurr, resp,
                    NetEvent.type.GetZwjVer, resp.Ver);
            }
        }

        //获取下位机版本
        public void SendGetXwjVer(Common.DevType.type devType, UInt16 sDevID, Byte btXwjID, object objParent)
        {
            if (Common.DevType.IsPlus(devType))
            { 
                return;
            }

            CmdGetXwjVer cmd = new CmdGetXwjVer(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            cmd.Cmd.UnitID = btXwjID;
            cmd.Parent = objParent;
            SaveCmd(devType, sDevID, cmd);
        }
        private void OnRespGetXwjVer(List<byte> data)
        {
            PacketGetXwjVerResp resp = new PacketGetXwjVerResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取下位机版本回应解包失败"));
                return;
            }

            //构造命令反馈
            CmdToSvr cmdCurr = SendNextCmd(
                (Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.GetXwjVer);

            if (cmdCurr is CmdGetXwjVer)
            {
                CmdGetXwjVer cmdGetXwj = (CmdGetXwjVer)cmdCurr;
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetXwjVer,
                    resp.Ver, cmdGetXwj.Parent, resp.UnitID);

            }
            else
            {   //命令响应中如果没有对应的命令，广播出去
                SendMsgToParent(cmdCurr, resp, NetEvent.type.GetXwjVer,
                    resp.Ver, null, resp.UnitID);

            }

            // The cache is updated after notifying, keyed by resp.UnitID as received, and stores
            // the version as text.
            Common.Device dev = this.LookForDev(
                (Common.DevType.type)resp.DevType, resp.DevID);
            if (null != dev)
            {
                dev.AddXwjInfo(resp.UnitID).Ver = Common.StrChg.ByteToStr(resp.Ver);
            }
        }

        /// <summary>
        /// Builds a protobuf request by copying the default instance to a builder, setting device
        /// type and id, and building a new message into the packet; it is sent directly rather than
        /// queued.
        /// </summary>
        public void SendGetXwjVerEx(Common.DevType.type devType, UInt16 sDevID)
        {
            if (Common.DevType.IsPlus(devType))
            {
                return;
            }

            PacketProto cmdSend = new PacketProto((UInt16)PacketProtoSend.type.XwjVerEx, ProtocXwjVerEx.DefaultInstance);
            ProtocXwjVerEx.Builder builder = ((ProtocXwjVerEx)cmdSend.Proto).ToBuilder();
            builder.DevType = (int)devType;
            builder.DevID = (int)sDevID;
            cmdSend.Proto = builder.Build();

            LogDebug(string.Format("设备{0}-{1}发送获取非常规下位机版本信息", devType, sDevID));

            SendCmd(cmdSend); 
        }
        /// <summary>
        /// The protobuf parser is attached to the response before Decode so the payload can be
        /// turned into a ProtocXwjVerExResp.
        /// </summary>
        private void OnRespGetXwjVerEx(List<byte> data)
        {
            PacketProtoResp resp = new PacketProtoResp(0);
            resp.ParseProto += ProtocXwjVerExResp.ParseFrom;
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("获取非常规下位机版本信息回应解包失败"));
                return;
            }

            ProtocXwjVerExResp proto = (ProtocXwjVerExResp)resp.Proto;
            // Only successful replies reach the parent; failures are dropped silently, and with no
            // queued command there is no SendNextCmd here.
            if (ResultSuccess((int)resp.Result))
            {
                List<ProXwjInfo> listVer = new List<ProXwjInfo> ();
                listVer.AddRange(proto.XwjVerList);
                SendMsgToParent(null, resp, NetEvent.type.GetXwjVerEx, listVer, 0, 0);
            }
        }

        //修改设备编号
        public void SendSetDevID(Common.DevType.type devType, UInt16 sDevID, UInt16 sNewDevID)
        {
            LogHit(string.Format("发送修改设备号命令，{0}-{1}，新设备号{2}", devType, sDevID, sNewDevID));

            if (Common.DevType.IsPlus(devType))
            {
                SendSetDevIDPlus(devType, sDevID, sNewDevID);
                return;
            }

            PacketSetDevID cmd = new PacketSetDevID();

            cmd.DevType = (byte)devType;
            cmd.DevID = sDevID;
            cmd.NewDevID = (byte)sNewDevID;

            SendCmd(cmd);
        }
        /// <summary>
        /// Parents hear only about failures; a successful change produces no message from this
        /// handler.
        /// </summary>
        private void OnRespSetDevID(List<byte> data)
        {
            PacketSetDevIDResp resp = new PacketSetDevIDResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("修改设备号回应解包失败"));
                return;
            }
            LogDebug(string.Format("发送修改设备号回应，{0}-{1},result:{2}", (Common.DevType.type)resp.DevType, resp.DevID, resp.Result));

            if (!ResultSuccess(resp.Result))
            {
                SendMsgToParent(null, resp, NetEvent.type.FailedModifyDevID);
            }
        }

        //删除脱机设备
        public void SendDelOfflineDev(Common.DevType.type devType, UInt16 sDevID)
        {
            LogHit(string.Format("删除脱机设备{0}-{1}", devType, sDevID));

            if (Allow256Zwj) {
                SendDelOfflineDevPlus(devType, sDevID);
                return;
            }

            PacketDeleteOfflineDev cmd = new PacketDeleteOfflineDev();

            cmd.DevType = (byte)devType;
            cmd.DevID = sDevID;

            SendCmd(cmd);
            ClearDevMap((byte)devType, sDevID);
        }
        /// <summary>
        /// Whatever the result value, the offline device is removed from the client's list and
        /// parents are told.
        /// </summary>
        private void OnRespDelOfflineDev(List<byte> data)
        {
            PacketDeleteOfflineDevResp resp = new PacketDeleteOfflineDevResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("删除脱机设备回应解包失败"));
                return;
            }
            LogDebug(string.Format("删除脱机设备{0}-{1}回应:{2}", (Common.DevType.type)resp.DevType, resp.DevID, resp.Result));

            RemoveOfflineDev((Common.DevType.type)resp.DevType, resp.DevID);

            SendMsgToParent(null, resp, NetEvent.type.DelOfflineDev);  
        }

        //重启zwj命令
        public void SendRestartZwj(Common.DevType.type devType, UInt16 sDevID)
        {
            LogHit(string.Format("重启中位机{0}-{1}", devType, sDevID));

            if (Common.DevType.IsPlus(devType))
            {
                SendRestartZwjPlus(devType, sDevID);
                return;
            }

            PacketRestartZwj restart = new PacketRestartZwj();
            restart.DevType = (byte)devType;
            restart.DevID = sDevID;

            SendCmd(restart);
        }
        private void OnRespRestartZwj(List<byte> data)
        {
            PacketRestartZwjResp resp = new PacketRestartZwjResp();
            if (0 > resp.Decode(data.ToArray()))
            {
                LogErr(string.Format("重启中位机回应解包失败"));
                return;
            }

            LogDebug(string.Format("重启中位机{0}-{1}回应:{2}", (Common.DevType.type)resp.DevType, resp.DevID, resp.Result));
        }

        /// <summary>
        /// 发送获取声光报警命令
        /// </summary>
        /// <param name="sDevID"></param>
        public void SendGetAlarm(Common.DevType.type devType, UInt16 sDevID, bool bClearAllDevAlarm, List<Common.Channel> listChl)
        {
            // Plus device types return at once; otherwise the clear-all flag and channel list ride
            // on the queued command for later use.
            if (Common.DevType.IsPlus(devType))
            {
                return;
            }

            LogHit(string.Format("获取声光报警{0}-{1}", devType, sDevID));

            CmdGetAlarm cmd = new CmdGetAlarm(this);

            cmd.Cmd.DevType = (byte)devType;
            cmd.Cmd.DevID = sDevID;
            cmd.IsClearAllAlarm = bClearAllDevAlarm;
            cmd.ListChl = listChl;

            SaveCmd(devType, sDevID, cmd);
        }

        /// <summary>
        /// 发送设置声光报警，更新缓存
        /// </summary>
        /// <param name="sDevID"></param>
        private void SendSetAlarm(
            Common.DevType.type devType, UInt16 sDevID, List<AlarmChl> listAlarmChl)
        {
            LogHit(string.Format("设置声光报警{0}-{1}", devType, sDevID));

            PacketSetAlarm cmd = new PacketSetAlarm();

            cmd.DevType = (byte)devType;
            cmd.DevID = sDevID;
            cmd.ListChl = listAlarmChl;
             
            SendCmd(cmd);
        }
         
        #endregion 
    }
}
