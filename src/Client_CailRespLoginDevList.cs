/*
 * Manages this client's session with the server and decodes calibration replies that arrive
 * wrapped in CaliPacketZWJMsgTransmitResp. SendLogin clears _isLogined, and OnRespSendLogin
 * reports the server as online. OnGetSvrVersion then sets _isLogined and asks for device lists,
 * but only when the server version reaches MinSupported. Every entry in a device-list or status
 * reply goes through the private UpdateDevice, which replaces the device's Device record in
 * _listChl under _lockListChl, updates its channels, stores it in _dicDev and sends follow-up
 * requests chosen by device type and online state. The calibration handlers decode
 * GetXwjMsgBuffer, write success into respMain.cailResult and, on success, copy fields into the
 * CailBox or CailMessage found for respMain.
 */
using Common;
using Common.Cail;
using Common.Cail.Calculate;
using static Common.DevType;
using Common.Version;
using NetworkBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Common.Cail.CailEnum;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 设置工步回应
        /// <summary>
        /// 设置工步回应
        /// </summary>
        /// <param name="respZwj"></param>
        /// <param name="respMain"></param>
        void OnSetStepResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            // Only Result 0 counts as success here, while the set handlers further down also
            // accept 3.
            CaliXWJSetStepCVResp resp = new CaliXWJSetStepCVResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
        }
        #endregion

        #region 获取工步设置
        /// <summary>
        /// 获取工步设置回应
        /// </summary>
        /// <param name="respZwj"></param>
        /// <param name="respMain"></param>
        void OnGetCaliBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetCaliBaseInfoResp resp = new CaliXWJGetCaliBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // On failure the handler returns before the box is looked up, so the box keeps its
            // earlier calibration details.
            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            box.CaliTime = resp.CaliDateTime;
            box.CaliSoftVer = resp.CaliSoftVer;
            box.ToolSoftVer = resp.CaliToolSoftVer;
            // The name bytes are decoded with the system default encoding and every NUL is
            // removed, so a zero-padded fixed-width field yields only its text.
            box.CaliPerson = System.Text.Encoding.Default.GetString(resp.CaliPersion).Replace("\0", "");
            // This check reads the raw buffer rather than the decoded response: a zero byte at
            // offset 5 replaces the decoded name with "UNKNOWN".
            if (respZwj.GetXwjMsgBuffer()[5] == 0)
                box.CaliPerson = "UNKNOWN";
            box.KBChangeTime = (int)resp.kbChangeTime;
        }
        #endregion


        #region  获取状态回应
        /// <summary>
        /// 获取状态回应
        /// </summary>
        /// <param name="respZwj"></param>
        /// <param name="respMain"></param>
        void OnGetToolRTInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetToolRTInfoResp resp = new CaliXWJGetToolRTInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);

            // Result is copied to the message even when it reports failure, so the caller can see
            // the returned code. The three status fields change only on success and only when a
            // matching message exists.
            CailMessage message = GetCailMessage(respMain);
            if (message != null)
                message.Result = resp.Result;

            if (respMain.cailResult && message != null)
            {
                message.GreenStatus = resp.GreenStatus;
                message.RedStatus = resp.RedStatus;
                message.pwrStatus = resp.pwrStatus;
            }
        }
        #endregion

        #region  设置工步基本信息回应
        /// <summary>
        /// Result 0 and Result 3 are both taken as success; any other value leaves cailResult
        /// false.
        /// </summary>
        void OnSetCaliBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJSetCaliBaseInfoResp resp = new CaliXWJSetCaliBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());
            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        #endregion

        #region 设置工步测量数据
        /// <summary>
        /// 设置工步测量数据回应
        /// </summary>
        /// <param name="respZwj"></param>
        /// <param name="respMain"></param>
        void OnSetCaliDataResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJSetCaliDataResp resp = new CaliXWJSetCaliDataResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        #endregion

        #region 获取工步段数

        void OnGetCaliSegmentResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetCaliSegmentResp resp = new CaliXWJGetCaliSegmentResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            CailMessage message = GetCailMessage(respMain);
            if (message == null)
                return;
            // The step type comes from the pending message, not from the reply, so the reply
            // supplies only the board address and the segment count.
            StepADType stepADType = message.stepADType;

            // Segments are stored only for Main and FunctionBox boards; for any other box type the
            // reply still counts as success but nothing is saved.
            if (box.boxType == BoxType.Main || box.boxType == BoxType.FunctionBox)
            {
                for (int sub = 0; sub < box.LogicChannelNum; sub++)
                {
                    // BoxKBCalc gets 1-based channel numbers, so with LogicChannelNum 4 the calls
                    // go to channels 1, 2, 3 and 4, all with the same range index and segment
                    // count.
                    int channel = sub + 1;
                    // The CV, DCV, TC and TD step types store the count through SetChlVoltSeg, and
                    // the CC and DCC types through SetChlCurrSeg; any other step type stores
                    // nothing.
                    switch (stepADType)
                    {
                        case StepADType.CV_H:
                        case StepADType.CV_L:
                        case StepADType.DCV_H:
                        case StepADType.DCV_L:
                            BoxKBCalc.SetChlVoltSeg(box, channel, message.nRangeIndex, resp.CaliSegment);
                            break;
                        case StepADType.CC_H:
                        case StepADType.CC_L:
                        case StepADType.DCC_H:
                        case StepADType.DCC_L:
                            BoxKBCalc.SetChlCurrSeg(box, channel, message.nRangeIndex, resp.CaliSegment);
                            break;
                        case StepADType.TC_H:
                        case StepADType.TC_L:
                        case StepADType.TD_H:
                        case StepADType.TD_L:
                            BoxKBCalc.SetChlVoltSeg(box, channel, message.nRangeIndex, resp.CaliSegment);
                            break;

                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        #region  设置电压测量最大最小限压值回应
        /// <summary>
        /// Decodes the same response type as OnSetVoltMaxMinLimitResp and uses the same success
        /// rule, Result 0 or 3.
        /// </summary>
        void OnSetMaxMinAck(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJSetVoltMaxMinLimitResp resp = new CaliXWJSetVoltMaxMinLimitResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());
            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        #endregion

        #region 获取放电电流测量在线基本信息回应
        void OnGetDisChgCurrBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetDisChgCurrBaseInfoResp resp = new CaliXWJGetDisChgCurrBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            CailMessage message = GetCailMessage(respMain);
            if (message == null)
                return;

            // Raw limits are mapped through Unit.GetCurrRange and then converted from mA to the
            // base unit. nRangeIndex must lie inside the box's DC arrays, or the assignment
            // throws.
            box.DCRangeHigh[message.nRangeIndex] = SystemUnit.ToBaseValue(Unit.GetCurrRange(resp.maxLimit), Unit.UnitIndex.mA);
            box.DCRangeLow[message.nRangeIndex] = SystemUnit.ToBaseValue(Unit.GetCurrRange(resp.minLimit), Unit.UnitIndex.mA);
            box.DCPrecision[message.nRangeIndex] = resp.precision;

        }
        #endregion

        #region 获取充电电流测量在线基本信息回应
        void OnGetChgCurrBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetChgCurrBaseInfoResp resp = new CaliXWJGetChgCurrBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            CailMessage message = GetCailMessage(respMain);
            if (message == null)
                return;

            // Same steps as the discharge handler, but the values fill the CC arrays at the
            // message's range index.
            box.CCRangeHigh[message.nRangeIndex] = SystemUnit.ToBaseValue(Unit.GetCurrRange(resp.maxLimit), Unit.UnitIndex.mA);
            box.CCRangeLow[message.nRangeIndex] = SystemUnit.ToBaseValue(Unit.GetCurrRange(resp.minLimit), Unit.UnitIndex.mA);
            box.CCPrecision[message.nRangeIndex] = resp.precision;
        }
        #endregion

        #region 设置电压测量最大最小限压值回应
        void OnSetVoltMaxMinLimitResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJSetVoltMaxMinLimitResp resp = new CaliXWJSetVoltMaxMinLimitResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());
            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        #endregion

        #region 获取电压测量基本信息回应
        void OnGetVoltBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetVoltBaseInfoResp resp = new CaliXWJGetVoltBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            CailMessage message = GetCailMessage(respMain);
            if (message == null)
                return;

            // Voltage limits are converted directly from V, with no GetCurrRange mapping as used
            // for the current limits.
            box.CVRangeHigh[message.nRangeIndex] = SystemUnit.ToBaseValue(resp.maxLimit, Unit.UnitIndex.V);
            box.CVRangeLow[message.nRangeIndex] = SystemUnit.ToBaseValue(resp.minLimit, Unit.UnitIndex.V);
            box.CVPrecision[message.nRangeIndex] = resp.precision;

        }
        #endregion

        #region 获取基本信息-对端设备的基本信息
        /// <summary>
        /// 获取基本信息的回应
        /// </summary>
        /// <param name="respZwj"></param>
        /// <param name="respMain"></param>
        void OnGetBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Client.CaliResult respMain)
        {
            CaliXWJGetBaseInfoResp resp = new CaliXWJGetBaseInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (!respMain.cailResult)
                return;

            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            box.BoardType = resp.BoardType;
            box.BoardNo = resp.BoardNo;
            // LogicChannelNum is set before the loop, so GetCailChannel runs for indexes 0 to
            // LogicChannelNum-1. OnGetCaliSegmentResp later loops over the same count.
            box.LogicChannelNum = resp.LogicChannelNum;
            box.btLogicChlNum = resp.LogicChannelNum;
            for (int i = 0; i < box.LogicChannelNum; i++)
            {
                GetCailChannel(box, i);
            }
            // BitConverter reads the first four bytes of SoftWareVer in the machine's byte order.
            box.SoftVer = BitConverter.ToUInt32(resp.SoftWareVer, 0);
            box.MaxSampleRate = resp.MaxSampleRate;
            box.SupportStepType = resp.SupportStepType;
            box.BoardGUID = resp.BoardGUID;
            box.VoltRangeNum = resp.VoltRangeNum;
            box.CurrRangeNum = resp.CurrRangeNum;
            string strBoard = "";
            byte[] data = respZwj.GetXwjMsgBuffer();
            // The letter depends on boxType, which must already be set on the box when this reply
            // arrives.
            if (box.boxType == BoxType.Main)
                strBoard += "M";
            else
                strBoard += "A";
            // Bytes 11 down to 8 are written in reverse order as two-digit hex. On a main box,
            // bytes 8 to 11 of 0x01, 0x02, 0x03, 0xAB give "MAB030201".
            for (int i = 11; i >= 8; i--)
                strBoard += string.Format("{0:X2}", data[i]);
            // The board code is placed in front of the strVerStr that OnConnectResp built. For
            // example, "010203_040506" becomes "MAB030201_010203_040506", so the connect reply has
            // to be handled first for the string to hold both parts.
            box.strVerStr = strBoard + "_" + box.strVerStr;

            // Linking the box to the pending message lets whoever waits on that message reach the
            // board's details.
            CailMessage message = GetCailMessage(respMain);
            if (message != null)
                message.box = box;
        }
        #endregion

        #region 设备连接回应
        /// <summary>
        /// 设备连接回应
        /// </summary>
        /// <param name="resp"></param>
        void OnConnectResp(CaliPacketZWJMsgTransmitResp resp, Client.CaliResult respMain)
        {
            CaliXWJConnectResp xwjResp = new CaliXWJConnectResp();
            xwjResp.Decode(resp.GetXwjMsgBuffer());

            // Unlike the other handlers, this one has no Result check; the box is filled from
            // whatever the reply decodes to.
            CailBox box = GetCailBox((type)respMain.DevType, respMain.DevID, xwjResp.BoardAddr);
            box.protocolVer = xwjResp.protocolVer;
            box.clientType = xwjResp.ClientType;
            box.caliDateTime = xwjResp.CaliDateTime;
            box.ADtype = (eADtype)xwjResp.ADtype;
            box.DAtype = (eDAtype)xwjResp.DAtype;
            box.RangeType = (eToolRangeType)xwjResp.RangeType;
            box.SampleType = (eSampleType)xwjResp.SampleType;
            box.VolDischarge = (eIsAupportVolDischarge)xwjResp.VolDischarge;
            string boxVer = "";
            byte[] data = resp.GetXwjMsgBuffer();

            // Bytes 7 to 9 and bytes 10 to 12 become groups of two-digit decimals joined by "_".
            // Bytes 1, 2, 3, 4, 5, 6 give "010203_040506", and a byte above 99 takes three digits.
            for (int i = 7; i < 10; i++)
                boxVer += string.Format("{0:D2}", data[i]);
            boxVer += "_";
            for (int i = 10; i < 13; i++)
                boxVer += string.Format("{0:D2}", data[i]);

            // Only a main box gets a third group, made of bytes 13 to 17, each cast to a
            // character.
            if (box.boxType == BoxType.Main)
            {
                boxVer += "_";
                for (int i = 13; i < 18; i++)
                    boxVer += string.Format("{0}", Convert.ToChar(data[i]));
            }
            // This overwrites strVerStr completely; OnGetBaseInfoResp later adds the board code in
            // front.
            box.strVerStr = boxVer;

            CailMessage message = GetCailMessage(respMain);
            if (message != null)
                message.box = box;
        }
        #endregion


        #region 登录函数
        /// <summary>
        /// 向服务器登录
        /// </summary>
        void SendLogin()
        {
            // _isLogined stays false until OnGetSvrVersion receives a server version at or above
            // MinSupported.
            _isLogined = false;
            CmdLogin send = new CmdLogin(this);
            send.Cmd.ClientType = 3;
            send.Cmd.Version = (ushort)Version;
            LogHit("Client 发送登录命令");
            // The login command is handed to SaveCmd under device type UnDef and ID 0 rather than
            // sent with SendCmd.
            SaveCmd(type.UnDef, 0, send);
        }
        #endregion

        #region 登录回应
        /// <summary>
        ///  登录回应
        /// </summary>
        /// <param name="data"></param>
        void OnRespSendLogin(List<byte> data)
        {
            // The logged connection type is ClientType or ClientSpecialType, depending on
            // IsDevTypeType.
            if (IsDevTypeType)
                LogHit($"登录回应,连接类型：{ClientType},客户端版本:{Version}");
            else
                LogHit($"登录回应,连接类型：{ClientSpecialType},客户端版本:{Version}");

            PacketConnectResp resp = new PacketConnectResp();
            // A negative Decode result ends the handler after logging, so the server is not
            // reported online.
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr($"登录回应解包失败");
                return;
            }

            // The four server status fields are reset on each decoded login reply, before the
            // parent hears that the server is online.
            _svrDiskStatus = 0;
            _svrMemoryStatus = 0;
            _svrThreadStatus = 0;
            _svrMysqlStatus = 0;

            SendMsgToParent(null, resp, NetEvent.type.svrOnline);

            // SendNextCmd receives the device type and ID carried in the login reply.
            this.SendNextCmd((type)resp.DevType, resp.DevID);
        }
        #endregion

        #region 获取服务器版本回应
        /// <summary>
        /// 获取服务器版本回应
        /// </summary>
        /// <param name="data"></param>
        void OnGetSvrVersion(List<byte> data)
        {
            BTSCS.PacketGetSvrVer resp = new BTSCS.PacketGetSvrVer();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr($"获取服务器版本解包失败");
                return;
            }
            // The numeric version and the NUL-trimmed version string are both stored before any
            // version check.
            SvrVersion = (ServerVersion)resp.Version;
            SvrVerStr = StrChg.ByteToStr(resp.SvrVer, true).TrimEnd('\0');
            LogHit($"获取服务器版本:{SvrVerStr}  {SvrVersion}");
            // For these client versions the handler stops here: the parent gets no GetSvrVersion
            // event, _isLogined stays false and no device list is requested.
            if (Version == (ClientVersion)1 || (int)Version == 61440 || (int)Version >= 61443)
                return;
            base.SendMsgToParent(null, resp, NetEvent.type.GetSvrVersion, SvrIP, SvrVersion, SvrVerStr);
            // This check alone decides whether the session counts as logged in and whether device
            // lists are requested.
            if (this.SvrVersion >= ServerVersion.MinSupported)
            {
                _isLogined = true;

                //获取设备列表
                if (AllowUndefinedDev)
                {
                    // With AllowUndefinedDev, one BTSPLUS request covers all device types.
                    // Otherwise four legacy requests go out, one per cabinet type, and
                    // OnRespGetDevList answers each one separately.
                    SendGetDevListPlus();
                }
                else
                {
                    SendGetDevList((byte)type.CabPC);
                    SendGetDevList((byte)type.CabWen);
                    SendGetDevList((byte)type.CabDio);
                    SendGetDevList((byte)type.CabChlAux);
                }
            }
            else
            {
                // Below MinSupported the handler only logs; _isLogined stays false and no device
                // list is requested.
                LogErr($"不支持的服务器版本:{SvrVerStr}");
            }
        }
        #endregion

        #region  更新设备状态
        /// <summary>
        /// 更新设备状态
        /// </summary>
        /// <param name="data"></param>
        void OnUpdateDevStatus(List<byte> data)
        {
            BTSCS.PacketUpdateDevStatusResp resp = new BTSCS.PacketUpdateDevStatusResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr($"更新设备状态回应解包失败");
                return;
            }

            // Status pushes go through the same UpdateDevice path as list replies, so the device
            // record is replaced and follow-up requests can be sent.
            UpdateDevice(resp.DevType, resp.DevID, resp.Version, resp.Status, false);

            base.SendMsgToParent(null, resp, NetEvent.type.OnUpDevStatus, resp.Status, 0, 0);
        }
        #endregion



        #region BTSPROTO获取设备列表
        void SendGetDevListPlus()
        {
            BTSPLUS.PacketPlus cmd = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_DEV_LIST, BTSPLUS.TPacketGetDeviceList.DefaultInstance);
            SendCmd(cmd);
        }
        #endregion

        #region BTSPROTO 获取设备列表的回应
        /// <summary>
        /// BTS获取设备列表的回应
        /// </summary>
        /// <param name="data"></param>
        void OnRespGetDevListPlus(List<byte> data)
        {
            BTSPLUS.PacketPlusResp resp = new BTSPLUS.PacketPlusResp(0, null);
            // The parser has to be attached before Decode so the payload can become a
            // TRespGetDeviceList; Proto is read only after a successful decode.
            resp.ParseProto += BTSPLUS.TRespGetDeviceList.ParseFrom;

            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr($"获取设备列表回应解包失败");
                return;
            }

            var proto = (BTSPLUS.TRespGetDeviceList)resp.Proto;
            // When ResultEx reports failure, the parent gets a failedGetDevList event carrying it,
            // and no device is touched.
            if (!ResultSuccess(resp.ResultEx))
            {
                LogErr($"获取设备列表回应失败，result:{resp.ResultStr}");
                SendMsgToParent(null, resp, NetEvent.type.failedGetDevList, resp.ResultEx);
                return;
            }

            // A key is created for every device type seen, but only online IDs (status 1) go into
            // its list. A type whose devices are all offline still gets an OnGetDevList event with
            // an empty list, plus a virtual-device request.
            Dictionary<byte, List<ushort>> dicDevType = new Dictionary<byte, List<ushort>>();
            foreach (BTSPLUS.TDevParam DevParamInfo in proto.DevsList)
            {
                if (!dicDevType.ContainsKey((byte)DevParamInfo.DevType))
                    dicDevType[(byte)DevParamInfo.DevType] = new List<ushort>();

                // Every device, online or not, is recorded through UpdateDevice before the online
                // check.
                UpdateDevice((byte)DevParamInfo.DevType, (ushort)DevParamInfo.DevID, (ushort)DevParamInfo.Version, (byte)DevParamInfo.OnLineStatus, true);

                if (DevParamInfo.OnLineStatus == 1)
                {
                    dicDevType[(byte)DevParamInfo.DevType].Add((ushort)DevParamInfo.DevID);
                    this.SelectDev((type)DevParamInfo.DevType, (ushort)DevParamInfo.DevID);
                }
            }

            foreach (var item in dicDevType)
            {
                SendMsgToParent(NetEvent.type.OnGetDevList, item.Key, 0, 0, null, item.Value);
                SendGetVirDevList(item.Key);
            }

            //这里是针对通信协议2.0新协议处理过滤后的状态异常的设备
            foreach (var filterStatus in proto.AbnDevsList)
            {
                // Each entry in AbnDevsList is forwarded to the parent as its own
                // AbnormalDevStatus event.
                SendMsgToParent(null, resp, NetEvent.type.AbnormalDevStatus, filterStatus);
            }
        }
        #endregion

        #region BTS获取设备列表
        void SendGetDevList(byte btDevType)
        {
            // Legacy request for one device type; the reply arrives in OnRespGetDevList.
            BTSCS.PacketGetDevList612 cmd = new BTSCS.PacketGetDevList612();
            cmd.DevType = btDevType;
            this.SendCmd(cmd);
        }
        #endregion

        #region BTS获取设备列表的回应
        /// <summary>
        /// BTS获取设备列表的回应
        /// </summary>
        /// <param name="data"></param>
        void OnRespGetDevList(List<byte> data)
        {
            BTSCS.PacketGetDevList612Resp resp = new BTSCS.PacketGetDevList612Resp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr($"获取设备列表回应解包失败");
                return;
            }
            // An empty list is still processed and forwarded to the parent, just not logged.
            if (resp.ListDevInfo.Count > 0)
                LogHit($"获取设备列表回应,设备类型:{(type)resp.DevType}");
            List<ushort> listOnlineDevID = new List<ushort>();
            foreach (var item in resp.ListDevInfo)
            {
                UpdateDevice(resp.DevType, (ushort)item.DevID, item.Version, item.Status, true);
                // Status 1 marks a device as online; only those IDs are collected and selected.
                if (item.Status == 1)
                {
                    listOnlineDevID.Add((ushort)item.DevID);
                    SelectDev((type)resp.DevType, item.DevID);
                }
            }

            SendMsgToParent(null, resp, NetEvent.type.OnGetDevList, resp.ListDevInfo, listOnlineDevID);
            // The virtual-device list is requested only when the type had at least one device.
            if (resp.ListDevInfo.Count > 0)
                SendGetVirDevList(resp.DevType);
        }
        #endregion

        #region 更新设备
        /// <summary>
        /// 更新下位机
        /// </summary>
        private void UpdateDevice(byte btDevType, ushort sDevID, ushort sVersion, byte btStatus, bool bGetDevList)
        {
            // A fresh Device object is built on every call, so its fields replace the old record
            // instead of merging with it.
            Common.Device dev = new Common.Device();
            dev.SvrIP = SvrIP;
            dev.DevType = (type)btDevType;
            dev.DevID = sDevID;
            dev.Version = sVersion;
            dev.DevStatus = btStatus;
            //保存设备，设备相关通道映射跟着更新
            bool hadAdd = false;
            lock (_lockListChl)
            {
                // ToList copies the matches first, so removing entries from _listChl inside the
                // loop does not break the enumeration.
                foreach (Common.Channel channel in _listChl.Where(item => (byte)item.DevType == btDevType && item.DevID == sDevID).ToList())
                {
                    // The comparison is on the exact runtime type. Entries that are exactly Device
                    // are replaced, while every other entry for this type and ID is kept and
                    // pointed at the new device.
                    if (channel.GetType() != typeof(Common.Device))
                    {
                        //设备断开连接，需要将子通道的离线
                        if (dev.IsOnline == false)
                        {
                            // Channels are marked offline only when the new record is offline; an
                            // online update leaves their flags as they were.
                            channel.IsOnline = false;
                            channel.IsXwjOnline = false;
                        }
                        channel.Dev = dev;
                        // Auxiliary channels get IsXwjOnline cleared on every update, whether the
                        // device is online or not.
                        foreach (AuxChl aux in channel.ListAuxChl)
                            aux.IsXwjOnline = false;
                        continue;
                    }

                    // hadAdd becomes true when a Device record for this type and ID already
                    // existed.
                    _listChl.Remove(channel);
                    hadAdd = true;
                }
                // The old Device records for this type and ID were removed above, so the new one
                // takes their place in the list.
                _listChl.Add(dev);
            }
            if (Version != ClientVersion.Com1)
                LogHit($"更新设备状态,设备类型:{(type)btDevType},设备号{sDevID},是否在线{dev.IsOnline}");
            //获取当前设备的操作ID
            uint uiDevUid = ValueValidate.MakeDevUid((byte)dev.DevType, dev.DevID);
            //保存设备
            _dicDev[uiDevUid] = dev;
            //主线程更新，设备列表
            SendMsgToParent(NetEvent.type.updateDev, btDevType, sDevID, 0, dev.IsOnline, 0, 0);
            //选择设备后才是最终显示状态
            if (dev.IsOnline)
                SelectDev((type)btDevType, sDevID);

            // Follow-up requests split three ways: Plus types go to UpdateDevicePlus with hadAdd,
            // types at or above CabTemp go to UpdateDevice83, and the rest use the legacy map
            // requests below.
            if (DevType.IsPlus(dev.DevType))
            {
                UpdateDevicePlus(dev, hadAdd);//调用BTSProto新协议代码,获取下位机状态和版本信息
            }
            else if (dev.DevType >= type.CabTemp)
            {
                // Requests go out when the device is online or was not known before. A known
                // device going offline triggers nothing here, while an offline device seen for the
                // first time is still queried.
                if (dev.IsOnline || !hadAdd)
                    UpdateDevice83(btDevType, sDevID);
            }
            else
            {
                // A first-seen offline device still gets its channel map requested, but the
                // sub-device ID request is only sent for online devices.
                if (dev.IsOnline || !hadAdd)
                {
                    SendGetChlMap(btDevType, sDevID);
                    if (dev.IsOnline)
                        this.SendGetSubDevID(btDevType, sDevID);
                }
                //中位机相关信息  -只有设备在线才会获取这些内容
                if (dev.IsOnline)
                {
                    if (Version != ClientVersion.Com1)
                        this.SendGetTempMap(btDevType, sDevID);
                    SendGetZwjIP(dev.DevType, sDevID);
                    //线程获取下位机SN 、信息、状态参数
                    System.Threading.Thread thread = new Thread(RunTheadGetDevInfo);
                    // A background thread does not keep the process alive. The device type and ID
                    // are packed into one uint so they fit the thread's single object argument.
                    thread.IsBackground = true;
                    thread.Start(ValueValidate.MakeDevUid(btDevType, sDevID));
                }
            }
            // Unless Version is Com1, SendGetDevInfo runs for every device type and online state,
            // after whichever branch above was taken.
            if (Version != ClientVersion.Com1)
                this.SendGetDevInfo(dev.DevType, sDevID);
        }

        /// <summary>
        /// 线程获取中位机详细参数  -放在线程避免获取太多协议后网络拥塞，导致获取通道状态的协议失败
        /// </summary>
        /// <param name="objDevUid"></param>
        void RunTheadGetDevInfo(Object objDevUid)
        {
            try
            {
                BTS.RefreshLanguage(BTS.Language, null, true);
                // The two-second pause puts the SN and version requests behind the requests
                // UpdateDevice has just sent.
                System.Threading.Thread.Sleep(2000);
                // Unpacks the uint built by ValueValidate.MakeDevUid back into device type and ID.
                byte btDevType = ValueValidate.GetDevTypeFromDevUid((uint)objDevUid);
                ushort sDevID = ValueValidate.GetDevIDFromDevUid((uint)objDevUid);
                this.SendGetZwjSnEx((type)btDevType, sDevID);
                this.SendGetXwjSn((type)btDevType, sDevID);
                this.SendGetVersionInfo((type)btDevType, sDevID);
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception from escaping the background thread, where an
                // unhandled exception would end the process.
                LogFile.LogErr($"RunTheadGetDevInfo {ex.ToString()}");
            }
        }
        #endregion


        /// <summary>
        /// 从服务器获取下位机响应
        /// </summary>
        public override void UpdateDevice(byte btDevType, ushort sDevID)
        {
            // Unlike the private UpdateDevice, this method neither rebuilds the device record nor
            // checks online state; for legacy types it always requests both the channel map and
            // the sub-device ID.
            LogHit($"重新获取设备映射,设备类型:{(type)btDevType},设备号{sDevID}");
            if (DevType.IsPlus(btDevType))
            {
                UpdateDevicePlus(btDevType, sDevID);
            }
            else if (btDevType >= (byte)type.CabTemp)
            {
                UpdateDevice83(btDevType, sDevID);
            }
            else
            {
                SendGetChlMap(btDevType, sDevID);
                this.SendGetSubDevID(btDevType, sDevID);
            }
        }


        #region 获取通道映射
        /// <summary>
        /// BST获取通道映射
        /// </summary>
        /// <param name="btDevType"></param>
        /// <param name="sDevID"></param>
        void SendGetChlMap(byte btDevType, ushort sDevID)
        {
            // Plus types take their own path, so this call does nothing for them; both
            // UpdateDevice methods already send Plus types elsewhere before reaching this point.
            if (DevType.IsPlus(btDevType))
                return;
            BTSCS.PacketGetMap612 cmd = new BTSCS.PacketGetMap612();
            cmd.DevType = btDevType;
            cmd.DevID = sDevID;
            this.SendCmd(cmd);
        }
        #endregion
    }
}
