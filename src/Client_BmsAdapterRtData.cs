/*
 * Builds and sends the "Plus" protocol commands for RTC setup, BMS/DBC data, BMS ID search,
 * adapter configuration, the full PLC config JSON and the external adapter map, and handles their
 * responses along with several formats of real-time data. Some commands go out at once through
 * SendCmd. Others are handed to SaveCmd under the first channel's device type and ID, and their
 * response handlers call SendNextCmd with the same device and command type so the next stored
 * command for that device can proceed. Every Plus response handler follows the same steps: create
 * a PacketPlusResp, attach the message-specific ParseFrom to ParseProto, call Decode, treat a
 * negative result as failure, then check ResultSuccess. The real-time handlers write decoded
 * values into the Channel and AuxChl objects returned by LookForChl and LookForAuxChl, then pass
 * those same objects to the parent. The BTS79 handler also appends to each channel's curve
 * history, which is trimmed to RtCurveTime seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using BTSCS;
using BTSPLUS;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region RTC
        /// <summary>
        /// 发送设置RTC命令
        /// </summary>
        public void SendSetRtcPlus(Common.DevType.type devType, ushort sDevID)
        {
            // The packet starts out holding the SET_RTC command code and the message's default
            // instance. Protobuf messages are immutable, so the fields are filled on a builder
            // taken from that instance.
            PacketPlus pkSend = new PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SET_RTC, TPacketRtc.DefaultInstance);
            TPacketRtc.Builder tpr = ((TPacketRtc)pkSend.Proto).ToBuilder();
            pkSend.DevType = (byte)devType;
            pkSend.DevID = sDevID;
            tpr.ProcessType = 2;
            // Seconds since 1970-01-01 are measured from DateTime.Now, which is local time, and
            // the fraction is dropped by the uint cast. A local clock exactly one day past that
            // date gives 86400. The offset from local time is sent separately in TimeZone.
            tpr.TimeStamp = (uint)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
            tpr.RtcType = 0;
            tpr.TimeZone = (int)ValueValidate.GetCurrTimeZone();
            // The built message must be put back on the packet. Without this the default instance,
            // with none of the fields above, would be encoded.
            pkSend.Proto = tpr.Build();
            SendCmd(pkSend);
        }

        /// <summary>
        /// 处理设置RTC命令回应
        /// </summary>
        private void OnRespSendSetRtcPlus(List<byte> data)
        {
            // The command code and message are left empty here. Decode fills the header fields,
            // and the ParseProto handler attached on the next line turns the body into a TRespRtc.
            PacketPlusResp pkResp = new PacketPlusResp((ushort)0, null);
            pkResp.ParseProto += TRespRtc.ParseFrom;

            // A negative value means the bytes could not be decoded. The handler logs this and
            // stops, with no event to the parent.
            int result = pkResp.Decode(data.ToArray());
            if (result < 0)
            {
                LogErr(string.Format("设置RTC回应解包失败"));
                return;
            }

            // The result is only logged. SendSetRtcPlus sends directly rather than through
            // SaveCmd, so there is no stored command to advance.
            LogDebug(string.Format("{0}-{1}设置RTC回应:{2}", (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.Result));
        }
        #endregion

        #region BMS
        /// <summary>
        /// 发送BMS数据
        /// </summary>
        public void SendBmsDataPlus(List<Common.Channel> listChl, List<Common.DBC> listdbc, Common.SMBUS smbus = null)
        {
            try
            {
                // The device type and ID of listChl[0] address the whole list. An empty or null
                // list throws here, and the catch below only logs it, so nothing is stored.
                CmdSendDBCPlus pkSendBms = new CmdSendDBCPlus(this, listChl, listdbc, smbus, SvrIP, (byte)listChl[0].DevType, listChl[0].DevID);

                LogHit(string.Format("设备{0}-{1}发送BMS数据帧命令", listChl[0].DevType, listChl[0].DevID));
                // Nothing is transmitted here. The command is stored per device through SaveCmd,
                // and OnPlusRespSendDBC later calls SendNextCmd with CmdType.SetDbcPlus.
                SaveCmd(listChl[0].DevType, (int)listChl[0].DevID, pkSendBms);
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 停止发送BMS数据
        /// </summary> 
        public void StopSendBmsPlus(List<Common.Channel> listChl, CmdSendDBC.StopType t)
        {
            try
            {
                // This overload takes the stop type in place of the DBC list. It is addressed and
                // stored the same way as SendBmsDataPlus, including the dependence on listChl[0].
                CmdSendDBCPlus pkSend2Svr = new CmdSendDBCPlus(this, listChl, t, (byte)listChl[0].DevType, listChl[0].DevID);

                LogHit(string.Format("设备{0}-{1}发送停止发送BMS数据帧命令", listChl[0].DevType, listChl[0].DevID));
                SaveCmd(listChl[0].DevType, (int)listChl[0].DevID, pkSend2Svr);
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 回应发送DBC
        /// </summary>
        private void OnPlusRespSendDBC(List<byte> data)
        {
            PacketPlusResp pkResp = new PacketPlusResp((ushort)0, null);
            pkResp.ParseProto += TRespSetDbc.ParseFrom;
            // On a decode failure the handler returns before SendNextCmd, because the device type
            // and ID needed to advance that device's commands come from this decode.
            int result = pkResp.Decode(data.ToArray());
            if (result < 0)
            {
                LogErr(string.Format("获取发送DBC回应解包失败"));
                return;
            }

            // A success only adds a debug log. The SendNextCmd below runs whatever the result is,
            // so a rejected DBC write still lets the device's next command go.
            if (ResultSuccess((int)pkResp.Result))
            {
                LogDebug(string.Format("写入发送DBC信息回应，{0}-{1}-{2},result:{3}", (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.UnitID, pkResp.Result));
            }

            // ResultEx is passed along with the command type, so SendNextCmd receives the detailed
            // result for the command that just finished.
            SendNextCmd((Common.DevType.type)pkResp.DevType, pkResp.DevID, CmdToSvr.CmdType.SetDbcPlus, pkResp.ResultEx);
        }
        #endregion

        #region ID检索
        /// <summary>
        /// 发送ID检索命令
        /// </summary>
        public void SendSearchBmsIdPlus(List<Common.Channel> listChl, List<Common.SearchBmsID> listItem)
        {
            try
            {
                // Addressing comes from listChl[0], as with the BMS data command. Exceptions from
                // an empty list or from building the packet are logged and the search is not
                // stored.
                PacketSearchBmsId pkSendSearchBms = new PacketSearchBmsId(this, listChl, listItem, (byte)listChl[0].DevType, listChl[0].DevID);

                // The response arrives in OnPlusRespSearchBms, and every outcome there past
                // decoding ends with SendNextCmd for CmdType.SEARCH_BMSID.
                SaveCmd(listChl[0].DevType, (int)listChl[0].DevID, pkSendSearchBms);
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 获取发送BMS的ID检索命令回应
        /// </summary>
        private void OnPlusRespSearchBms(List<byte> data)
        {
            PacketPlusResp pkResp = new PacketPlusResp((ushort)0, null);
            pkResp.ParseProto += TRespGetBmsSearch.ParseFrom;
            int result = pkResp.Decode(data.ToArray());
            if (result < 0)
            {
                LogErr(string.Format("获取发送BMS的ID检索命令回应解包失败"));
                return;
            }

            // The cast holds because TRespGetBmsSearch.ParseFrom was the only parser attached
            // before Decode.
            TRespGetBmsSearch respProto = (TRespGetBmsSearch)pkResp.Proto;

            if (ResultSuccess((int)pkResp.Result))
            {
                LogDebug(string.Format("发送BMS的ID检索命令回应，{0}-{1}-{2},result:{3},检索指令类型:{4}",
                   (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.UnitID, pkResp.Result, respProto.SearchType));
            }
            else
            {
                // A failed search leaves the queue too, so the device's next command goes out.
                SendMsgToParent(null, pkResp, NetEvent.type.SearchBmsIdFail);
                SendNextCmd((Common.DevType.type)pkResp.DevType, pkResp.DevID, CmdToSvr.CmdType.SEARCH_BMSID, pkResp.ResultEx);
                return;
            }

            //解析
            PacketSearchBmsIdResp packRecSearchBmsId = new PacketSearchBmsIdResp((Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.UnitID);
            // A second decode turns the protobuf message into a PacketSearchBmsIdResp. If it
            // fails, the parent gets the same SearchBmsIdFail event as for a rejected search, and
            // the command is still marked finished.
            if (!packRecSearchBmsId.DecodeProbuf(respProto))
            {
                LogFile.LogErr("解包probuf失败!");

                SendMsgToParent(null, pkResp, NetEvent.type.SearchBmsIdFail);
                SendNextCmd((Common.DevType.type)pkResp.DevType, pkResp.DevID, CmdToSvr.CmdType.SEARCH_BMSID, pkResp.ResultEx);
                return;
            }

            // The success event carries the decoded PacketSearchBmsIdResp as an extra argument.
            // The failure events carry only the response packet.
            SendMsgToParent(null, pkResp, NetEvent.type.SearchBmsIdSuccess, packRecSearchBmsId);

            //本命令执行完毕,继续下一条命令
            SendNextCmd((Common.DevType.type)pkResp.DevType, pkResp.DevID, CmdToSvr.CmdType.SEARCH_BMSID, pkResp.ResultEx);
        }
        #endregion

        #region 获取链接适配器
        /// <summary>
        /// 启动前获取链接转换器
        /// </summary>
        public void SendGetZwjAdapter(List<Common.Channel> listChl)
        {
            // This guard matters because the lines below read listChl[0]. An empty list only logs
            // and sends nothing, and the parent gets no event.
            if (listChl.Count <= 0)
            {
                LogHit("客户端启动前向中位机获取链接转换器的配置的通道数量为0");
                return;
            }

            // The request is sent at once rather than stored. Its message has no fields set, so
            // only the device type and ID in the header identify what is asked for.
            PacketPlus pkSend = new PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_ADAPTER_CONFIG, TPacketGetAdapterConfig.DefaultInstance);
            TPacketGetAdapterConfig.Builder tpr = ((TPacketGetAdapterConfig)pkSend.Proto).ToBuilder();
            pkSend.DevType = (byte)listChl[0].DevType;
            pkSend.DevID = listChl[0].DevID;
            pkSend.Proto = tpr.Build();
            SendCmd(pkSend);
        }

        /// <summary>
        /// 处理启动前获取链接转换器回应
        /// </summary>
        private void OnRespGetZwjAdapter(List<byte> data)
        {
            PacketPlusResp pkResp = new PacketPlusResp((ushort)0, null);
            pkResp.ParseProto += TRespGetAdapterConfig.ParseFrom;
            int result = pkResp.Decode(data.ToArray());
            if (result < 0)
            {
                LogErr(string.Format("客户端启动前向中位机获取链接转换器的配置回应解包失败"));
                // Unlike the other handlers here, a decode failure is also reported to the parent
                // as GetZwjAdapterFail, so the caller gets an outcome either way.
                SendMsgToParent(null, pkResp, NetEvent.type.GetZwjAdapterFail);
                return;
            }

            TRespGetAdapterConfig trr = (TRespGetAdapterConfig)pkResp.Proto;

            if (ResultSuccess((int)pkResp.Result))
            {
                // This starts empty so that a response without a Guid field fails the 16-byte
                // check below and is reported as a failure.
                List<byte> listGuid = new List<byte>();
                if (trr.HasGuid)
                {
                    listGuid = trr.Guid.ToByteArray().ToList();
                }

                // Exactly 16 bytes are required, because the Guid(byte[]) constructor throws for
                // any other length. Any other count, including zero, takes the failure branch.
                if (listGuid.Count() == 16)
                {
                    // Guid(byte[]) reads the first three groups in little-endian order, and
                    // ToString gives the 36-character hyphenated form. This string is what the
                    // success event hands to the parent.
                    string strGuid = new Guid(listGuid.ToArray()).ToString();
                    LogHit(string.Format("客户端启动前向中位机获取链接转换器的配置回应，{0}-{1}-{2},result:{3},guid:{4}",
                      (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.UnitID, pkResp.Result, strGuid));
                    SendMsgToParent(null, pkResp, NetEvent.type.GetZwjAdapterSuccess, strGuid);
                }
                else
                {
                    LogHit(string.Format("客户端启动前向中位机获取链接转换器的配置回应，{0}-{1}-{2},result:{3},guid长度:{4}",
     (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.UnitID, pkResp.Result, listGuid.Count()));
                    SendMsgToParent(null, pkResp, NetEvent.type.GetZwjAdapterFail);
                }
            }
            else
            {
                // The packet decoded, but the device did not report success. The parent still gets
                // the same GetZwjAdapterFail event as for a bad GUID.
                LogDebug(string.Format("客户端启动前向中位机获取链接转换器的配置回应解包失败{0}-{1}回应:{2}", (Common.DevType.type)pkResp.DevType, pkResp.DevID, pkResp.Result));
                SendMsgToParent(null, pkResp, NetEvent.type.GetZwjAdapterFail);
            }
        }
        #endregion

        #region 发送完整的键值对文件
        /// <summary>
        /// 发送完整的配置文件
        /// </summary>
        public void SendSendAllPlcConfigJsonPlus(byte devType, ushort devID, string strJson)
        {
            // The command object is built from the raw JSON and stored for this device through
            // SaveCmd instead of being sent here. The byte device type is cast to the DevType enum
            // for the store key.
            CmdSendAllPlcConfigJsonPlus cms = new CmdSendAllPlcConfigJsonPlus(this, devType, devID, strJson);
            SaveCmd((Common.DevType.type)devType, devID, cms);
        }
        #endregion

        #region 发送外部设置映射
        /// <summary>
        /// 发送外部设置映射
        /// </summary>
        public void SendAdapterMapPlus(byte btDevType, ushort sDevID, List<Common.AdapterMapItem> listMap)
        {
            // Device types that are not Plus return without sending, logging or notifying
            // anything.
            if (!Common.DevType.IsPlus(btDevType))
            {
                return;
            }

            // The map travels as a SEND_TEMP_MAP command carrying a TPacketThermostat message.
            // DevType and Operation below are fixed constants, not taken from the arguments.
            PacketPlus pkSend = new PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SEND_TEMP_MAP, TPacketThermostat.DefaultInstance);
            TPacketThermostat.Builder tpr = ((TPacketThermostat)pkSend.Proto).ToBuilder();
            pkSend.DevType = btDevType;
            pkSend.DevID = sDevID;
            tpr.DevType = 5;
            tpr.Operation = 1;

            foreach (AdapterMapItem litem in listMap)
            {
                TExternalDevMapInfo.Builder oDevInfo = TExternalDevMapInfo.CreateBuilder();
                oDevInfo.DevType = 5;
                // The constant 10001 is written here and also passed to AdapterRtDf below, so the
                // auxiliary ID in the message matches the one used to build the index lists.
                oDevInfo.VirtualAuxId = 10001;
                oDevInfo.Chl = (uint)litem.ChlID;

                AdapterRtDf f = new AdapterRtDf(10001u, litem);
                // For each channel's map, one TExternalDevPlcInfo is added per index returned by
                // GetAllPlcIndex, in that order. Each one carries the level and signal lists for
                // that index.
                List<int> lPlc = f.GetAllPlcIndex();
                int nPlcNum = lPlc.Count;
                for (int plcindex = 0; plcindex < nPlcNum; plcindex++)
                {
                    TExternalDevPlcInfo.Builder oPlcInfo = TExternalDevPlcInfo.CreateBuilder();
                    oPlcInfo.Index = (uint)lPlc[plcindex];

                    foreach (int nLevelIndex in f.GetAllLevelIndex(lPlc[plcindex]))
                    {
                        // Levels above zero are shifted down by one, so 3 becomes 2 and 1 becomes
                        // 0. Zero and negative values also become 0, which means a level of 1 and
                        // an invalid level are sent as the same value.
                        if (nLevelIndex > 0)
                        {
                            oPlcInfo.LevelList.Add((uint)(nLevelIndex - 1));//1开始从C#层2=>TH层1
                        }
                        else
                        {
                            //无效为0
                            oPlcInfo.LevelList.Add((uint)0);
                        }
                    }

                    foreach (int nSignalGlobelindex in f.GetAllSignalGloIndex(lPlc[plcindex]))
                    {
                        // Global signal indices are passed through with only a uint cast. In the
                        // default unchecked context a negative index would wrap, for example -1
                        // becomes 4294967295.
                        oPlcInfo.SignalList.Add((uint)nSignalGlobelindex);
                    }

                    oDevInfo.PlcInfoList.Add(oPlcInfo.Build());
                }

                tpr.ExternalDevMapInfoList.Add(oDevInfo.Build());
            }

            // The map is sent at once rather than stored, so no response handler in this class
            // advances a queue for it.
            pkSend.Proto = tpr.Build();
            LogHit(string.Format("{0}-{1}发送外部设备转换器映射", btDevType, sDevID));
            SendCmd(pkSend);
        }
        #endregion

        #region 处理实时数据回应
        /// <summary>
        /// Each decoded record is routed by AuxChlID, where 0 means a main channel and any other
        /// value an auxiliary channel. The updated objects are collected into two lists for a
        /// single event.
        /// </summary>
        private void OnRespRtData70(List<byte> data)
        {
            PacketRtData70 pkResp = new PacketRtData70();
            if (pkResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS70实时数据解包失败"));
                return;
            }

            List<Common.Channel> listChl = new List<Common.Channel>();
            List<Common.AuxChl> listAuxChl = new List<Common.AuxChl>();
            Common.DevType.type tDev = (Common.DevType.type)pkResp.DevType;

            foreach (PacketRtData70.RtData rt in pkResp.ListRtData)
            {
                if (rt.AuxChlID == 0)//通道
                {
                    // The lookup uses the packet's device type, ID and unit plus the record's
                    // channel ID. A record with no matching channel is skipped without logging.
                    Common.Channel chl = LookForChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID);
                    if (chl != null)
                    {
                        chl.Cycle = rt.Cycle;
                        chl.StepID = (uint)rt.StepID;
                        chl.StepType = (Common.StepType.type)rt.StepType;
                        chl.WorkType = (uint)rt.WorkType;

                        chl.TestTime = rt.TestTime;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.IR = rt.IR;
                        chl.Temp = rt.Temp;
                        // This format carries a single capacity value, so charge and discharge
                        // capacity are both set to it. Energy fields are not updated.
                        chl.CCap = rt.Cap;
                        chl.DCap = rt.Cap;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        // The list holds the same objects that LookForChl returned, so the parent
                        // receives the channel state that was just updated.
                        listChl.Add(chl);
                    }


                }
                else//辅助通道
                {
                    // The two trailing zeros are passed as given to LookForAuxChl. A null result
                    // drops the record.
                    Common.AuxChl chl = LookForAuxChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID, rt.AuxChlID, 0, 0);
                    if (chl != null)
                    {
                        chl.DataFlag = rt.DataFlag;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.Temp = rt.Temp;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listAuxChl.Add(chl);
                    }
                }
            }

            // One RecRtData event is raised per packet, even when both lists are empty.
            SendMsgToParent(null, pkResp, NetEvent.type.RecRtData, listChl, listAuxChl);
        }

        /// <summary>
        /// This handler follows the BTS70 mapping field for field, including the single capacity
        /// written to both CCap and DCap. Only the packet type differs.
        /// </summary>
        private void OnRespRtData70Ex(List<byte> data)
        {
            PacketRtData70Ex pkResp = new PacketRtData70Ex();
            if (pkResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS70Ex实时数据解包失败"));
                return;
            }

            List<Common.Channel> listChl = new List<Common.Channel>();
            List<Common.AuxChl> listAuxChl = new List<Common.AuxChl>();
            Common.DevType.type tDev = (Common.DevType.type)pkResp.DevType;

            foreach (PacketRtData70Ex.RtData rt in pkResp.ListRtData)
            {
                if (rt.AuxChlID == 0)
                {
                    Common.Channel chl = LookForChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID);
                    if (chl != null)
                    {
                        chl.Cycle = rt.Cycle;
                        chl.StepID = (uint)rt.StepID;
                        chl.StepType = (Common.StepType.type)rt.StepType;
                        chl.WorkType = (uint)rt.WorkType;

                        chl.TestTime = rt.TestTime;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.IR = rt.IR;
                        chl.Temp = rt.Temp;
                        chl.CCap = rt.Cap;
                        chl.DCap = rt.Cap;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listChl.Add(chl);
                    }
                }
                else
                {
                    Common.AuxChl chl = LookForAuxChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID, rt.AuxChlID, 0, 0);
                    if (chl != null)
                    {
                        chl.DataFlag = rt.DataFlag;
                        chl.Volt = rt.Volt;
                        chl.Temp = rt.Temp;
                        chl.Curr = rt.Curr;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listAuxChl.Add(chl);
                    }
                }
            }

            SendMsgToParent(null, pkResp, NetEvent.type.RecRtData, listChl, listAuxChl);
        }

        /// <summary>
        /// The BTS76 format carries charge and discharge capacity and energy separately, so CCap,
        /// DCap, CEng and DEng each get their own value.
        /// </summary>
        private void OnRespRtData76(List<byte> data)
        {
            PacketRtData76 pkResp = new PacketRtData76();
            if (pkResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS76实时数据解包失败"));
                return;
            }

            List<Common.Channel> listChl = new List<Common.Channel>();
            List<Common.AuxChl> listAuxChl = new List<Common.AuxChl>();

            Common.DevType.type tDev = (Common.DevType.type)pkResp.DevType;

            foreach (PacketRtData76.RtData rt in pkResp.ListRtData)
            {
                if (rt.AuxChlID == 0)
                {
                    Common.Channel chl = LookForChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID);
                    if (chl != null)
                    {
                        chl.Cycle = rt.Cycle;
                        chl.StepID = (uint)rt.StepID;
                        chl.StepType = (Common.StepType.type)rt.StepType;
                        chl.WorkType = (uint)rt.WorkType;
                        chl.TestTime = rt.TestTime;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.IR = rt.IR;
                        chl.Temp = rt.Temp;
                        chl.CCap = rt.CCap;
                        chl.DCap = rt.DCap;
                        chl.CEng = rt.CEng;
                        chl.DEng = rt.DEng;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listChl.Add(chl);
                    }
                }
                else
                {
                    Common.AuxChl chl = LookForAuxChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID, rt.AuxChlID, 0, 0);
                    if (chl != null)
                    {
                        chl.DataFlag = rt.DataFlag;
                        chl.Volt = rt.Volt;
                        chl.Temp = rt.Temp;
                        chl.Curr = rt.Curr;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listAuxChl.Add(chl);
                    }
                }
            }

            SendMsgToParent(null, pkResp, NetEvent.type.RecRtData, listChl, listAuxChl);
        }

        /// <summary>
        /// Same mapping as BTS76, decoded from the extended packet type.
        /// </summary>
        private void OnRespRtData76Ex(List<byte> data)
        {
            PacketRtData76Ex pkResp = new PacketRtData76Ex();
            if (pkResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS76Ex实时数据解包失败"));
                return;
            }

            List<Common.Channel> listChl = new List<Common.Channel>();
            List<Common.AuxChl> listAuxChl = new List<Common.AuxChl>();

            Common.DevType.type tDev = (Common.DevType.type)pkResp.DevType;

            foreach (PacketRtData76Ex.RtData rt in pkResp.ListRtData)
            {
                if (rt.AuxChlID == 0)
                {
                    Common.Channel chl = LookForChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID);
                    if (chl != null)
                    {
                        chl.Cycle = rt.Cycle;
                        chl.StepID = (uint)rt.StepID;
                        chl.StepType = (Common.StepType.type)rt.StepType;
                        chl.WorkType = (uint)rt.WorkType;
                        chl.TestTime = rt.TestTime;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.IR = rt.IR;
                        chl.Temp = rt.Temp;
                        chl.CCap = rt.CCap;
                        chl.DCap = rt.DCap;
                        chl.CEng = rt.CEng;
                        chl.DEng = rt.DEng;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listChl.Add(chl);
                    }
                }
                else
                {
                    Common.AuxChl chl = LookForAuxChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID, rt.AuxChlID, 0, 0);
                    if (chl != null)
                    {
                        chl.DataFlag = rt.DataFlag;
                        chl.Volt = rt.Volt;
                        chl.Temp = rt.Temp;
                        chl.Curr = rt.Curr;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listAuxChl.Add(chl);
                    }
                }
            }

            SendMsgToParent(null, pkResp, NetEvent.type.RecRtData, listChl, listAuxChl);
        }

        /// <summary>
        /// Compared with BTS76, this format also fills the test ID, total time and sequence ID, and
        /// feeds the real-time curve for each main channel.
        /// </summary>
        private void OnRespRtData79(List<byte> data)
        {
            PacketRtData79 pkResp = new PacketRtData79();
            if (pkResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS79实时数据解包失败"));
                return;
            }

            List<Common.Channel> listChl = new List<Common.Channel>();
            List<Common.AuxChl> listAuxChl = new List<Common.AuxChl>();

            Common.DevType.type tDev = (Common.DevType.type)pkResp.DevType;

            // One timestamp is taken before the loop, so every channel in the same packet gets an
            // identical AbsTime in its curve data.
            DateTime dtt = DateTime.Now;

            foreach (PacketRtData79.RtData rt in pkResp.ListRtData)
            {
                if (rt.AuxChlID == 0)
                {
                    Common.Channel chl = LookForChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID);
                    if (chl != null)
                    {
                        chl.Cycle = rt.Cycle;
                        chl.StepID = (uint)rt.StepID;
                        chl.StepType = (Common.StepType.type)rt.StepType;
                        chl.WorkType = rt.WorkType;
                        chl.TestTime = rt.TestTime;
                        chl.Volt = rt.Volt;
                        chl.Curr = rt.Curr;
                        chl.IR = rt.IR;
                        chl.Temp = rt.Temp;
                        chl.CCap = rt.CCap;
                        chl.DCap = rt.DCap;
                        chl.CEng = rt.CEng;
                        chl.DEng = rt.DEng;
                        // nCEng and nDEng receive the same values as CEng and DEng.
                        chl.nCEng = rt.CEng;
                        chl.nDEng = rt.DEng;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;
                        chl.RtTestID = rt.TestID;
                        chl.TotalTime = rt.TotalTime;
                        chl.SeqID = rt.SeqID;
                        listChl.Add(chl);
                        // This runs after the channel's fields are assigned, because AddCurveData
                        // reads Volt, Curr and CurrStepRange from the channel.
                        AddCurveData(chl, dtt);
                    }
                }
                else
                {
                    Common.AuxChl chl = LookForAuxChl(tDev, pkResp.DevID, pkResp.UnitID, rt.ChlID, rt.AuxChlID, 0, 0);
                    if (chl != null)
                    {
                        chl.DataFlag = rt.DataFlag;
                        chl.Volt = rt.Volt;
                        chl.Temp = rt.Temp;
                        chl.Curr = rt.Curr;
                        chl.CurrStepRange = rt.CurrStepRange;
                        chl.PrtCode = rt.PrtCode;

                        listAuxChl.Add(chl);
                    }
                }
            }

            SendMsgToParent(null, pkResp, NetEvent.type.RecRtData, listChl, listAuxChl);
        }

        /// <summary>
        /// 添加实时曲线数据
        /// </summary>
        private void AddCurveData(Common.Channel chl, DateTime dt)
        {
            //保留实时数据
            if (RtCurveTime > 0)
            {
                // A sample with a NaN voltage or current is not stored. Trimming is skipped too,
                // so old entries stay until the next valid sample.
                if (double.IsNaN(chl.Volt) || double.IsNaN(chl.Curr))
                {
                    return;
                }
                RtCurveItem item = new RtCurveItem();
                item.Volt = chl.Volt;
                item.Curr = chl.Curr;
                item.Range = chl.CurrStepRange;
                item.AbsTime = dt;

                // New samples are appended at the end, so the list stays in arrival order with the
                // oldest entry at index 0.
                chl.ListRtCurveData.Add(item);

                //删除排队中的多余的实时曲线数据
                while (chl.ListRtCurveData.Count > 0)
                {
                    // A null entry at the head fails this test and falls through to RemoveAt, so
                    // nulls at the front are always removed.
                    if (chl.ListRtCurveData[0] != null)
                    {
                        // The loop stops at the first entry within RtCurveTime seconds of the new
                        // sample and assumes the entries after it are newer. With RtCurveTime 60,
                        // a head entry 70 s old is removed and one 60 s old is kept. The loop
                        // always ends, because the new item is 0 s from itself.
                        if ((item.AbsTime - chl.ListRtCurveData[0].AbsTime).TotalSeconds <= RtCurveTime)
                        {
                            break;
                        }
                    }

                    // Removing from index 0 shifts the rest of the list down, so the next pass
                    // checks the new oldest entry.
                    chl.ListRtCurveData.RemoveAt(0);
                }
            }
        }
        #endregion
    }
}
