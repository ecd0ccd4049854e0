/*
 * Builds the channel mappings and runs the checks and per-channel splits needed before a step is
 * started on a set of channels. PretreatmentStartChl is the entry point: it moves the step's
 * client-side XML into a StepStartXmlInfo and, when the step uses auxiliary-channel DBC, sends a
 * cloned step per channel carrying that channel's auxiliary CAN sampling map. Each send goes
 * through SendStartBusIndexMap, which can split channels by their bus index map and rewrite the
 * step, and then SendStartAdapterMap. That last stage groups channels that share an adapter
 * mapping, sets the step's AdapterRtDf and calls the 82, 83 or 85 child sender for the device
 * type. CheckBusIndexMap runs the same database checks in advance and collects every problem into
 * strMsg, while SetStartTempMap and GetStartMap fill mapping lists for start commands.
 */
using BTSCS;
using Common;
using Common.Resource;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Network
{
    /// <summary>
    /// 向服务器发连接, 请求仿真数据
    /// </summary>
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// 启动启动临时通道映射
        /// </summary> 
        /// <param name="cmd"></param>
        /// <param name="dev"></param>
        /// <param name="listChl"></param>
        private void SetStartTempMap(CmdStart76 cmd, Device dev, List<Common.Channel> listChl)
        {
            // Only channels that have an entry in the device's temperature map contribute, and
            // channels without one are skipped silently.
            List<Common.TempBoxMapItem> listTempItem = new List<TempBoxMapItem>();
            foreach (var item in listChl)
            {
                Common.TempBoxMapItem tempItem = dev.TempMap.LookForChl(item.UnitID, item.ChlID);
                if (tempItem != null)
                {
                    listTempItem.Add(tempItem);
                }
            }
            // cmd.ListTempBoxMap is assigned only when at least one entry was found, so with no
            // matches it keeps whatever value it already had.
            if (listTempItem.Count > 0)
            {
                // Groups the found items by Key so that each inner list shares one Key. For
                // example, keys A, B, A give [[A, A], [B]], with groups in the order their keys
                // first appear.
                IEnumerable<IGrouping<string, Common.TempBoxMapItem>> query = from table in listTempItem
                                                                              group table by table.Key into newTable
                                                                              select newTable;
                List<List<Common.TempBoxMapItem>> temp = new List<List<Common.TempBoxMapItem>>();
                foreach (var item in query)
                {
                    temp.Add(item.ToList());
                }
                cmd.ListTempBoxMap = temp;
            }

            #region 水温采集盒
            // For each requested channel, every water temperature box entry with the same UnitID
            // and ChlID is appended to cmd.ListWaterMap. The list is added to, not replaced, so a
            // channel listed twice contributes its entries twice.
            if (dev.DicOtherDevMap.ContainsKey(OtherDev.type.WaterTempbox) && dev.DicOtherDevMap[OtherDev.type.WaterTempbox].Count > 0)
            {
                foreach (var item in listChl)
                {
                    var table = dev.DicOtherDevMap[OtherDev.type.WaterTempbox].Where(p => p.UnitID == item.UnitID && p.ChlID == item.ChlID);
                    cmd.ListWaterMap.AddRange(table.ToList());
                }
            }
            #endregion
            #region 压力采集盒
            // The pressure box works the same way as the water box and appends to
            // cmd.ListPressureMap.
            if (dev.DicOtherDevMap.ContainsKey(OtherDev.type.PressuerTempbox) && dev.DicOtherDevMap[OtherDev.type.PressuerTempbox].Count > 0)
            {
                foreach (var item in listChl)
                {
                    var table = dev.DicOtherDevMap[OtherDev.type.PressuerTempbox].Where(p => p.UnitID == item.UnitID && p.ChlID == item.ChlID);
                    cmd.ListPressureMap.AddRange(table.ToList());
                }
            }
            #endregion
            #region 绝缘采集盒
            // Entries of the IRTempbox type are appended to cmd.ListTempModeMap, matched on UnitID
            // and ChlID as above.
            if (dev.DicOtherDevMap.ContainsKey(OtherDev.type.IRTempbox) && dev.DicOtherDevMap[OtherDev.type.IRTempbox].Count > 0)
            {
                foreach (var item in listChl)
                {
                    var table = dev.DicOtherDevMap[OtherDev.type.IRTempbox].Where(p => p.UnitID == item.UnitID && p.ChlID == item.ChlID);
                    cmd.ListTempModeMap.AddRange(table.ToList());
                }
            }
            #endregion
            #region 高度规定义
            // Height gauge entries are appended to cmd.ListHeightGuageMap by the same per-channel
            // match.
            if (dev.DicOtherDevMap.ContainsKey(OtherDev.type.HeightGuageChl) && dev.DicOtherDevMap[OtherDev.type.HeightGuageChl].Count > 0)
            {
                foreach (var item in listChl)
                {
                    var table = dev.DicOtherDevMap[OtherDev.type.HeightGuageChl].Where(p => p.UnitID == item.UnitID && p.ChlID == item.ChlID);
                    cmd.ListHeightGuageMap.AddRange(table.ToList());
                }
            }
            #endregion
        }


        /// <summary>
        /// 初始化虚拟辅助通道
        /// </summary>
        /// <param name="chl"></param>
        public void InitVirtualAuxChl(Common.Channel chl)
        {
            // Resets the channel's SMBus, DBC list, custom variable grouping and adapter runtime
            // definition to new empty objects, then clears both virtual auxiliary channel lists. A
            // null channel is ignored, and any exception is only logged.
            try
            {
                if (chl != null)
                {
                    chl.Smbus = new SMBUS();
                    chl.ListDbc = new List<Common.DBC>();
                    chl.CusVarGroup = new Common.Grouping();
                    chl.AdapterRt = new AdapterRtDf();
                    chl.ListVirtualAuxChl.Clear();
                    chl.ListCLabVirtualAuxChl.Clear();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }


        /// <summary>
        /// 初始化虚拟辅助通道
        /// </summary>
        /// <param name="listChl"></param>
        public void InitListChlVirtualAux(List<Common.Channel> listChl, bool bLook = true)
        {
            try
            {
                // When bLook is true, the client's own Channel instance is found by device type,
                // device, unit and channel and reset. That leaves the passed items untouched, and
                // a failed lookup resets nothing. When bLook is false the passed items themselves
                // are reset. An exception stops the loop for the remaining channels.
                foreach (var item in listChl)
                {
                    if (bLook)
                    {
                        Common.Channel ch = LookForChl(item.DevType, item.DevID, item.UnitID, item.ChlID);
                        InitVirtualAuxChl(ch);
                    }
                    else
                    {
                        InitVirtualAuxChl(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 获取通道映射关系
        /// </summary>
        /// <param name="listChl"></param>
        /// <returns></returns>
        private List<BTSCS.PacketSendChlMap70.ChlMap> GetStartMap(List<Common.Channel> listChl)
        {
            // For each channel, the order is: the main channel (AuxChlIDMap 0), then each parallel
            // channel, then the main channel's auxiliary channels, then each parallel channel's
            // auxiliary channels. For example, one parallel channel, two auxiliaries on the main
            // and one on the parallel gives five entries. The byte casts keep only the low 8 bits
            // of each ID.
            List<BTSCS.PacketSendChlMap70.ChlMap> chlMapList = new List<BTSCS.PacketSendChlMap70.ChlMap>();
            foreach (Common.Channel item in listChl)
            {
                BTSCS.PacketSendChlMap70.ChlMap map = new BTSCS.PacketSendChlMap70.ChlMap();
                map.UnitIDMap = item.UnitID;
                map.ChlIDMap = (byte)item.ChlID;
                map.AuxChlIDMap = 0;
                map.RealChlID = (byte)item.RealChlID;
                chlMapList.Add(map);
                foreach (Common.Channel chl in item.ParallChls)
                {
                    map = new BTSCS.PacketSendChlMap70.ChlMap();
                    map.UnitIDMap = chl.UnitID;
                    map.ChlIDMap = (byte)chl.ChlID;
                    map.AuxChlIDMap = 0;
                    map.RealChlID = (byte)chl.RealChlID;
                    chlMapList.Add(map);
                }

                foreach (AuxChl auxItem in item.ListAuxChl)
                {
                    map = new BTSCS.PacketSendChlMap70.ChlMap();
                    // Auxiliary entries carry the owning channel's unit and channel IDs, the
                    // auxiliary's AuxID and the auxiliary's own RealChlID.
                    map.UnitIDMap = item.UnitID;
                    map.ChlIDMap = (byte)item.ChlID;
                    map.AuxChlIDMap = (byte)auxItem.AuxID;
                    map.RealChlID = (byte)auxItem.RealChlID;
                    chlMapList.Add(map);
                }
                foreach (Common.Channel chl in item.ParallChls)
                {
                    foreach (AuxChl auxItem in chl.ListAuxChl)
                    {
                        map = new BTSCS.PacketSendChlMap70.ChlMap();
                        map.UnitIDMap = chl.UnitID;
                        map.ChlIDMap = (byte)chl.ChlID;
                        map.AuxChlIDMap = (byte)auxItem.AuxID;
                        map.RealChlID = (byte)auxItem.RealChlID;
                        chlMapList.Add(map);
                    }
                }
            }
            return chlMapList;
        }

        /// <summary>
        /// 检查总线序号映射(可能产生滤波器信息和CAN配置参数信息)
        /// </summary>
        /// <param name="listChl"></param>
        /// <param name="step"></param>
        /// <param name="bBusIndexMap"></param>
        /// <returns></returns>
        public bool CheckBusIndexMap(List<Common.Channel> listChl, Step step, bool bBusIndexMap, ref string strMsg)
        {
            try
            {
                #region 工步模块配置检查
                // Each adapter map row stored for these channels whose GUID differs from the
                // step's adapter GUID is named in one combined error.
                if (step.HaveAdapterConfig())
                {
                    List<AdapterMapItem> allListMapItem = MySql.GetListAdapterMapItem(SvrIP, listChl);
                    int nCount = allListMapItem.Count;
                    List<string> allListGUIDErr = new List<string>();
                    for (int i = 0; i < nCount; i++)
                    {
                        AdapterMapItem item = allListMapItem[i];
                        if (!step.Adapter.GUID.Equals(item.GUID))
                        {
                            allListGUIDErr.Add(item.ToString(false));
                        }
                    }
                    if (allListGUIDErr.Count > 0)
                    {
                        string err = string.Format(Common.Resource.Resource1.StepMapGUID, string.Join(",", allListGUIDErr));
                        LogFile.LogErr(err);
                        // Messages are appended to strMsg with a CRLF separator only when strMsg
                        // already holds text. The same pattern is used for every error in this
                        // method.
                        if (!string.IsNullOrWhiteSpace(strMsg))
                            strMsg += "\r\n" + err;
                        else
                            strMsg += err;
                    }
                }
                #endregion

                // AuxList stays null when the step has no auxiliary-channel DBC, and the later
                // repeat check relies on that flag as well.
                bool bStepExistAuxChlDbc = step.HasAuxChlDBC();
                List<AuxCanIndexMap> AuxList = null;
                if (bStepExistAuxChlDbc)
                {
                    //查询是否配置了辅助通道CAN通讯总线序号
                    AuxList = MySql.GetAllListAuxCANBusIndexMap(SvrIP, listChl);
                    // A step with auxiliary DBC needs at least one auxiliary CAN bus index map row
                    // among the channels, otherwise an error is recorded.
                    if (AuxList.Count <= 0)
                    {
                        string err = Resource.StepExistDbcAux;
                        LogFile.LogErr(err);
                        if (!string.IsNullOrWhiteSpace(strMsg))
                            strMsg += "\r\n" + err;
                        else
                            strMsg += err;
                    }
                    else
                    {
                        // Each map row must have at least as many sampling indexes as the step has
                        // auxiliary DBCs with a read count above zero. For example, 3 such DBCs
                        // against a row with 2 indexes records an error naming 3, the channel and
                        // 2.
                        List<DBC> listDbcAux = step.ListDbc.FindAll(delegate (DBC p) { return p.IsAuxChl && p.GetReadCount() > 0; });
                        if (listDbcAux != null && listDbcAux.Count > 0)
                        {
                            int nStepCanSamplingCount = listDbcAux.Count;
                            foreach (AuxCanIndexMap itemAux in AuxList)
                            {
                                if (listDbcAux.Count > itemAux.ListCanSamplingIndex.Count)
                                {
                                    string err = string.Format(Common.Resource.ResourceN.StepCanSampling, nStepCanSamplingCount, itemAux.devUidUnitChl_ID_ToString(), itemAux.ListCanSamplingIndex.Count);
                                    LogFile.LogErr(err);
                                    if (!string.IsNullOrWhiteSpace(strMsg))
                                        strMsg += "\r\n" + err;
                                    else
                                        strMsg += err;
                                }
                            }
                        }
                    }
                }

                #region //查询总线映射，无则返回。
                // When bus index mapping is not requested, the result depends only on the checks
                // above and on any text already in strMsg.
                if (bBusIndexMap == false)
                {
                    if (string.IsNullOrWhiteSpace(strMsg))
                        return true;
                    else
                        return false;
                }
                #endregion

                #region //Step检查总线序号映射
                // These are the numbers of CAN and RS485 bus indexes the step uses, and when both
                // are zero no bus map checks are needed.
                Dictionary<DBC.Type, List<uint>> StepBusIndex = step.GetStepBusIndex();
                int nStepCanBusIndex = step.GetCanBusIndexCount(StepBusIndex);
                int nStepRs485BusIndex = step.GetRs485BusIndexCount(StepBusIndex);
                if (nStepCanBusIndex == 0 && nStepRs485BusIndex == 0)
                {//Step无需检查查总线序号映射
                    return string.IsNullOrWhiteSpace(strMsg);
                }

                List<BusIndexMap> AllListMap = MySql.GetListBusIndexMap(SvrIP, listChl);
                if (nStepCanBusIndex > 0)
                {
                    // Every channel whose map has fewer CAN bus indexes than the step uses is
                    // listed as DevUid-Unit-Chl. For example, a step using 2 indexes and a channel
                    // mapped to 1 lists that channel.
                    List<BusIndexMap> listErr = AllListMap.FindAll(delegate (BusIndexMap p) { return p.ListCanBusIndex.Count < nStepCanBusIndex; }).ToList();
                    if (listErr != null && listErr.Count > 0)
                    {
                        string strChlErr = string.Join(",", listErr.Select(p => string.Format("{0}-{1}-{2}", p.DevUid, p.UnitIDDisplay, p.ChlIDDisplay)).ToList());
                        string err = string.Format(Resource2.ChlBusIndexMapLessStep, strChlErr, nStepCanBusIndex);
                        LogFile.LogErr(err);
                        if (!string.IsNullOrWhiteSpace(strMsg))
                            strMsg += "\r\n" + err;
                        else
                            strMsg += err;
                    }
                }
                if (nStepRs485BusIndex > 0)
                {
                    // This is the same shortfall check for RS485 bus indexes.
                    List<BusIndexMap> listErr = AllListMap.FindAll(delegate (BusIndexMap p) { return p.ListRs485BusIndex.Count < nStepRs485BusIndex; }).ToList();
                    if (listErr != null && listErr.Count > 0)
                    {
                        string strChlErr = string.Join(",", listErr.Select(p => string.Format("{0}-{1}-{2}", p.DevUid, p.UnitIDDisplay, p.ChlIDDisplay)).ToList());
                        string err = string.Format(Resource2.ChlBusIndexMapLessStepRs485, strChlErr, nStepRs485BusIndex);
                        LogFile.LogErr(err);
                        if (!string.IsNullOrWhiteSpace(strMsg))
                            strMsg += "\r\n" + err;
                        else
                            strMsg += err;
                    }
                }
                #endregion

                // For each channel, the bus map row and the auxiliary map row are matched on
                // DevUid, UnitIDDisplay and ChlID. Any CAN bus index present in both is reported
                // as a repeat. For example, auxiliary [1, 2] against main [2, 3] reports 2.
                if (bStepExistAuxChlDbc)
                {
                    foreach (Common.Channel chl in listChl)
                    {
                        #region 查找总线序号
                        BusIndexMap mapItem = null;
                        AuxCanIndexMap AuxMapItem = null;
                        if (AllListMap != null && AllListMap.Count > 0)
                        {
                            mapItem = AllListMap.Find(delegate (BusIndexMap p) { return p.DevUid == chl.DevUid && p.UnitIDDisplay == chl.UnitIDDisplay && p.ChlID == chl.ChlID; });
                        }
                        if (AuxList != null && AuxList.Count > 0)
                        {
                            AuxMapItem = AuxList.Find(delegate (AuxCanIndexMap p) { return p.DevUid == chl.DevUid && p.UnitIDDisplay == chl.UnitIDDisplay && p.ChlID == chl.ChlID; });
                        }
                        #endregion

                        if (mapItem != null && AuxMapItem != null)
                        {
                            List<int> listRepeat = new List<int>();
                            foreach (int item in AuxMapItem.ListCanBusIndex)
                            {
                                if (mapItem.ListCanBusIndex.Contains((byte)item))
                                {
                                    listRepeat.Add(item);
                                }
                            }
                            if (listRepeat.Count > 0)
                            {
                                string err = string.Format(Resource2.ChlDbcAuxBusIndexRepeat, chl.devUidUnitChl_ID_ToString(), string.Join<int>(",", listRepeat));
                                LogFile.LogErr(err);
                                if (!string.IsNullOrWhiteSpace(strMsg))
                                    strMsg += "\r\n" + err;
                                else
                                    strMsg += err;
                            }
                        }
                    }
                }

                // True only when strMsg is blank at the end. A non-blank message passed in
                // therefore yields false even if no new error was found.
                if (string.IsNullOrWhiteSpace(strMsg))
                    return true;
                return false;
            }
            catch(Exception ex)
            {
                // On an exception the method returns false, and strMsg keeps whatever was appended
                // before the failure.
                LogErr(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 预处理和启动启动通道
        /// </summary>
        /// <param name="devType">设备类型</param>
        /// <param name="listChl">通道列表</param>
        /// <param name="step">需启动的工步</param>
        /// <param name="listBarcode">启动时输入的条码信息</param>
        /// <param name="stepList">工序中的工步列表,以便查找GroupStep对应的工步</param>
        /// <param name="parent">发送控件或消息事件发生后处理界面控件</param>
        public void PretreatmentStartChl(DevType.type devType, List<Channel> listChl, Step step, List<Common.BarcodeDefine> listBarcode, List<Common.StepDefine> stepList = null, object parent = null, bool bIsBusIndexMap = false)
        {
            try
            {
                StepStartXmlInfo startStepXmlInfo = null;
                // The XML is copied into startStepXmlInfo only for device types at or after
                // BTSC_4C10_V22 in the enum order that are not Plus types. It is cleared from the
                // step in every case, so other device types start without it.
                if (step.HasXmlInfo()) //将工步中(客户端)的Xml信息取出用下发的启动信息
                {
                    if (devType >= DevType.type.BTSC_4C10_V22 && !Common.DevType.IsPlus(devType))
                        startStepXmlInfo = new StepStartXmlInfo(step.StepFileName, step.XmlInfo.StepXmlInfo, step.XmlInfo.AdvancedPrtXmlInfo);
                    step.ClearXmlInfo();//否则, 属于比较大的信息, 可能导致OnRecExt大量信息时可能出现错误
                }

                // Without auxiliary-channel DBC, all channels go out together with the original
                // step.
                if (step.HasAuxChlDBC() == false)
                {//无辅助通道CAN配置，直接用情况发送启动命令
                    SendStartBusIndexMap(devType, listChl, step, listBarcode, startStepXmlInfo, stepList, parent, bIsBusIndexMap);
                }
                else
                {
                    #region //获取Step中辅助通道和主通道对应的映射通道对应的CAN通讯采样序号
                    List<AuxCanIndexMap> AllAuxMap = MySql.GetAllListAuxCANBusIndexMap(SvrIP, listChl);
                    // With auxiliary DBC but no auxiliary CAN sampling map, a failure event is
                    // sent using the first channel's device type and ID, and no channel is
                    // started.
                    if (AllAuxMap.Count <= 0)
                    {
                        string strErr = "未进行辅助通道CAN通讯采样点映射!";
                        LogFile.LogErr(strErr);
                        SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, strErr);
                        return;
                    }
                    else
                    {
                        LogFile.LogHit(string.Format("通道{0},辅助通道CAN通讯采样点映射不同,分{1}次下发启动信息!", string.Join(",", listChl.Select(p => p.ToString(false)).ToList()), AllAuxMap.Count));
                    }
                    #endregion

                    #region //为每个通道映射不同的辅助通道(通过CAN通讯获取的数据)

                    int nListChl = listChl.Count;
                    List<Channel> listErrSendChl = new List<Channel>();
                    List<BarcodeDefine> listErrSendBarcode = new List<BarcodeDefine>();
                    // Barcodes are paired with channels by position. A channel with no barcode at
                    // its index is skipped entirely and is not added to the fallback list.
                    for (int i = 0; i < nListChl; i++)
                    {
                        Channel chl = listChl[i];
                        string strChlKey = string.Format("{0}-{1}-{2}", chl.DevUid, chl.UnitID, chl.ChlID);

                        #region 获取条码信息
                        if (listBarcode.Count <= i)
                        {
                            LogFile.LogErr(string.Format("未找到通道{0}BarcodeDefine信息", strChlKey));
                            continue;
                        }
                        #endregion

                        #region //查找辅助通道CAN通讯采样序号
                        // Channels without their own auxiliary map row are collected and started
                        // together afterwards with the unmodified step.
                        AuxCanIndexMap AuxMapItem = AllAuxMap.Find(delegate (AuxCanIndexMap p) { return p.DevUid == chl.DevUid && p.UnitIDDisplay == chl.UnitIDDisplay && p.ChlID == chl.ChlID; });
                        if (AuxMapItem == null)
                        {
                            listErrSendChl.Add(chl);
                            listErrSendBarcode.Add(listBarcode[i]);
                            LogFile.LogErr(string.Format("未找到通道{0}辅助通道CAN接口", strChlKey));
                            continue;
                        }
                        #endregion

                        #region //设置工步采样序号
                        // The per-channel sampling signals and auxiliary bus index map are applied
                        // to a clone, not to step. Derived DBC, SMBus and custom variable data are
                        // then recalculated.
                        Step NewStep = step.Clone();
                        NewStep.SetSamplingSignal(AuxMapItem);
                        NewStep.SetAuxChlBusIndexMap(AuxMapItem);
                        NewStep.CalcDbcSmbusCustomVar(new List<int>(), false);
                        StepStartXmlInfo xmlinfo = null;
                        // Each send gets a new StepStartXmlInfo built from the saved XML,
                        // including its Version.
                        if (startStepXmlInfo != null)
                            xmlinfo = new StepStartXmlInfo(step.StepFileName, startStepXmlInfo.StepXmlInfo, startStepXmlInfo.AdvancedPrtXmlInfo, startStepXmlInfo.Version);

                        List<Channel> listNew = new List<Channel>() { chl };
                        List<BarcodeDefine> listBarcodeNew = new List<BarcodeDefine>() { listBarcode[i] };
                        // Each mapped channel is started on its own with its own barcode.
                        SendStartBusIndexMap(devType, listNew, NewStep, listBarcodeNew, xmlinfo, stepList, parent, bIsBusIndexMap);
                        #endregion
                    }

                    //发送异常情况下的开启步骤
                    if (listErrSendChl.Count > 0)
                    {
                        // The fallback channels are started in one call with the original step and
                        // the original XML info.
                        SendStartBusIndexMap(devType, listErrSendChl, step, listErrSendBarcode, startStepXmlInfo, stepList, parent, bIsBusIndexMap);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 发送总线序号映射
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="listChl"></param>
        /// <param name="step"></param>
        /// <param name="listBarcode"></param>
        /// <param name="initXmlInfo"></param>
        /// <param name="stepList"></param>
        /// <param name="parent"></param>
        /// <param name="bIsBusIndexMap"></param>
        public void SendStartBusIndexMap(DevType.type devType, List<Channel> listChl, Step step, List<Common.BarcodeDefine> listBarcode, StepStartXmlInfo initXmlInfo, List<Common.StepDefine> stepList = null, object parent = null, bool bIsBusIndexMap = false)
        {
            try
            {
                #region 发送总线序号映射
                // When bus index mapping is off, all channels pass straight to the adapter stage
                // with the step unchanged.
                if (bIsBusIndexMap == false)
                {
                    SendStartAdapterMap(devType, listChl, step, listBarcode, initXmlInfo, stepList, parent);
                    return;
                }
                #endregion

                #region 发送总线序号映射
                Dictionary<DBC.Type, List<uint>> StepBusIndex = step.GetStepBusIndex();
                int nStepCanBusIndex = step.GetCanBusIndexCount(StepBusIndex);
                int nStepRs485BusIndex = step.GetRs485BusIndexCount(StepBusIndex);
                // A step that uses no CAN or RS485 bus index also passes straight to the adapter
                // stage.
                if (nStepCanBusIndex == 0 && nStepRs485BusIndex == 0)
                {
                    SendStartAdapterMap(devType, listChl, step, listBarcode, initXmlInfo, stepList, parent);
                    return;
                }

                LogFile.LogHit("启用总线序号映射");
                // Each returned map row is handled separately, so channels with different maps are
                // started in separate sends.
                List<BusIndexMap> allListMap = MySql.GetListBusIndexMap(SvrIP, listChl);
                if (allListMap != null && allListMap.Count > 1)
                {
                    LogFile.LogHit(string.Format("通道{0},启用了总线序号映射,但总线序号映射不同,分{1}次下发启动信息!", string.Join(",", listChl.Select(p => p.ToString(false)).ToList()), allListMap.Count));
                }
                //循环生成Channel和发送启动命令
                foreach (BusIndexMap item in allListMap)
                {//需要配置映射的通道关系
                    string strChlKey = string.Format("{0}-{1}-{2}", item.DevUid, item.UnitID, item.ChlID);
                    // A row with fewer CAN or RS485 indexes than the step uses is skipped, and
                    // that channel is not started by this method.
                    if (item.ListCanBusIndex.Count < nStepCanBusIndex)
                    {
                        LogFile.LogErr(string.Format("通道{0},映射的CAN总线序号数小于工步中CAN总线序号数{1}", strChlKey, nStepCanBusIndex));
                        continue;
                    }
                    if (item.ListRs485BusIndex.Count < nStepRs485BusIndex)
                    {
                        LogFile.LogErr(string.Format("通道{0},映射的RS485总线序号数小于工步中RS485总线序号数{1}", strChlKey, nStepRs485BusIndex));
                        continue;
                    }
                    #region 查找总线设备通道信息
                    // The row is matched to a channel on DevUid, UnitID and ChlID, and the found
                    // index also selects the barcode.
                    int nIndex = listChl.FindIndex(delegate (Channel p) { return p.DevUid == item.DevUid && p.UnitID == item.UnitID && p.ChlID == item.ChlID; });
                    Channel chl = nIndex >= 0 ? listChl[nIndex] : null;
                    if (chl == null)
                    {
                        LogFile.LogErr(string.Format("{0}{1}", strChlKey, Resource.chlNotExit));
                        continue;
                    }
                    #endregion
                    #region 查找总线设备通道信息
                    List<Channel> listNew = new List<Channel>();
                    listNew.Add(chl);
                    if (listBarcode.Count <= nIndex)
                    {
                        LogFile.LogErr(string.Format("未找到通道{0}BarcodeDefine信息", strChlKey));
                        continue;
                    }
                    List<BarcodeDefine> listBarcodeNew = new List<BarcodeDefine>() { listBarcode[nIndex] };
                    #endregion

                    #region //修正Step,比如设置Step中总线序号
                    // The same step instance is reused for every row, so its bus indexes are read
                    // again from its current state before this row's CAN, RS485 and
                    // message-channel lists are applied.
                    StepBusIndex = step.GetStepBusIndex();
                    step.SetBusIndexMap(StepBusIndex, item.ListCanBusIndex, item.ListRs485BusIndex, item.ListMsgChl);
                    step.CalcDbcSmbusCustomVar(new List<int>(), false);
                    StepStartXmlInfo xmlinfo = null;
                    if (initXmlInfo != null)
                        xmlinfo = new StepStartXmlInfo(step.StepFileName, initXmlInfo.StepXmlInfo, initXmlInfo.AdvancedPrtXmlInfo, initXmlInfo.Version);
                    #endregion
                    // Each accepted channel continues alone to the adapter stage with the step as
                    // modified for its row.
                    SendStartAdapterMap(devType, listNew, step, listBarcodeNew, xmlinfo, stepList, parent);
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 发送外接设备转换器映射
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="listChl"></param>
        /// <param name="step"></param>
        /// <param name="listBarcode"></param>
        /// <param name="initXmlInfo"></param>
        /// <param name="stepList"></param>
        /// <param name="parent"></param>
        public void SendStartAdapterMap(DevType.type devType, List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode, StepStartXmlInfo initXmlInfo, List<StepDefine> stepList = null, object parent = null)
        {
            try
            {
                #region //发送没有映射时的通道
                // With no adapter configuration, all channels are dispatched by device type. The
                // 82 sender takes no XML info, and device types matching no branch send nothing.
                if (step.HaveAdapterConfig() == false)
                {
                    if (devType == DevType.type.BTSC_4C82)
                    {
                        SendStart82Child(listChl, step, listBarcode, stepList, parent);
                    }
                    else if (devType == DevType.type.BTSC_4C83 || devType == DevType.type.BTSC_4C83F)
                    {
                        SendStart83Child(listChl, step, listBarcode, stepList, parent, initXmlInfo);
                    }
                    else if (Common.DevType.IsPlus(devType))
                    {
                        SendStart85Child(listChl, step, listBarcode, stepList, parent, initXmlInfo);
                    }
                    return;
                }
                #endregion

                #region //调用外接设备映射
                // For Plus types the adapter ID is 10001. Otherwise it is one past the last
                // auxiliary ID the step uses; for example, 7 gives 8.
                uint id = 0;
                if (Common.DevType.IsPlus(devType))
                {
                    id = 10001;
                }
                else
                {
                    id = step.GetUseEndAuxID() + 1;
                }
                // Channels are grouped into lists of adapter map items that share one mapping, and
                // each group is sent separately.
                Dictionary<int, List<AdapterMapItem>> chlMap = MySql.GetChlSameAdapterMap(SvrIP, listChl);
                if (chlMap != null && chlMap.Count > 1)
                {
                    LogFile.LogHit(string.Format("通道{0},外部设备转换器映射信号不同,分{1}次下发启动信息!", string.Join(",", listChl.Select(p => p.ToString(false)).ToList()), chlMap.Count));
                }
                foreach (var item in chlMap)
                {
                    List<Common.Channel> listNew = new List<Common.Channel>();
                    List<Common.BarcodeDefine> listBarcodeNew = new List<Common.BarcodeDefine>();
                    int nCount = item.Value.Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        AdapterMapItem mapItem = item.Value[i];
                        // Map items whose channel is not in listChl, or whose channel index has no
                        // barcode, are logged and left out of the group.
                        int index = listChl.FindIndex(delegate (Channel p) { return p.DevUid == mapItem.DevUid && p.UnitID == mapItem.UnitID && p.ChlID == mapItem.ChlID; });
                        if (index == -1)
                        {
                            LogFile.LogErr(string.Format("{0}{1}", mapItem.ToString(false), Common.Resource.Resource.chlNotExit));
                            continue;
                        }
                        if (listBarcode.Count <= index)
                        {
                            LogFile.LogErr(string.Format("未找到通道{0}BarcodeDefine信息", mapItem.ToString(false)));
                            continue;
                        }
                        listNew.Add(listChl[index]);
                        listBarcodeNew.Add(listBarcode[index]);
                    }
                    if (listNew.Count > 0)
                    {
                        // The group's first item decides the adapter runtime definition for the
                        // whole group. Without a value an empty AdapterRtDf is set, and
                        // StepGlobalPrt is created first if missing.
                        if (item.Value[0].HasValue())
                        {
                            if (step.StepGlobalPrt == null)
                                step.StepGlobalPrt = new StepGlobalPrt();
                            step.StepGlobalPrt.AdapterRtDf = new AdapterRtDf(id, item.Value[0]);
                        }
                        else
                        {
                            if (step.StepGlobalPrt == null)
                                step.StepGlobalPrt = new StepGlobalPrt();
                            step.StepGlobalPrt.AdapterRtDf = new AdapterRtDf();
                        }
                        // The adapter definition is serialized to XML. A clone of initXmlInfo
                        // carries it, or, without initXmlInfo, a new info object is made only when
                        // the XML is not blank.
                        string xml = XmlStep.GetStepAdapterRtDfXmlStr(step);
                        StepStartXmlInfo xmlinfo = null;
                        if (initXmlInfo != null)
                        {
                            xmlinfo = initXmlInfo.Clone();
                            xmlinfo.AdapterMapXmlInfo = xml;
                        }
                        else if (!String.IsNullOrWhiteSpace(xml))
                        {
                            xmlinfo = new StepStartXmlInfo();
                            xmlinfo.AdapterMapXmlInfo = xml;
                        }

                        // The same step object, carrying this group's adapter definition, is
                        // passed to the device-specific sender.
                        if (devType == DevType.type.BTSC_4C82)
                        {
                            SendStart82Child(listNew, step, listBarcodeNew, stepList, parent);
                        }
                        else if (devType == DevType.type.BTSC_4C83 || devType == DevType.type.BTSC_4C83F)
                        {
                            SendStart83Child(listNew, step, listBarcodeNew, stepList, parent, xmlinfo);
                        }
                        else if (Common.DevType.IsPlus(devType))
                        {
                            SendStart85Child(listNew, step, listBarcodeNew, stepList, parent, xmlinfo);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so groups after the failing one are not sent.
                LogErr(ex.ToString());
            }
        }
    }
}
