/*
 * Handles a device-info response by decoding the packet, checking its result and finding the known
 * device. Devices that pass DevType.Is4SNormal go to OnRespGetDevInfo83. For the others it
 * rebuilds the device's channel model from the reported lower units: main channels, aux channels,
 * parallel groups, thermostat and other-device maps, and external device ID lists. It then swaps
 * the new channels into _listChl (under _lockListChl), _dicChls, _dicChlInDev and _dicChlReal,
 * notifies the parent, and resumes a pending CmdMovePlus. SetAdapterInfo runs last on both paths.
 * It resets the device's adapter fields, fills them from the response, and keeps _dicAdapterZwj
 * mapping a device IP to the device that reports a Plc adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Network
{
    using BTSPLUS;
    using Common;

    public partial class Client : OnLineEx
    {
        /// <summary>
        /// Takes the raw response bytes. Any failure before the device is found (decode error,
        /// non-success result, other sub flag, unknown device) returns early, so no stored state is
        /// touched.
        /// </summary>
        private void OnPlusRespGetDevInfo(List<byte> data)
        {
            {
                PacketPlusResp packet = new PacketPlusResp((ushort)PacketPlus.CommandPlus.RespGetDeviceInfo);
                // The sub-payload parser is attached before Decode, which returns a negative value
                // on failure.
                packet.ParseProto += TRespGetDeviceInfo.ParseFrom;

                if (packet.Decode(data.ToArray()) < 0)
                {
                    LogErr(string.Format("获取设备信息解包失败"));
                    return;
                }
                // ResultEx is checked before the sub-payload is used, so a rejected request only
                // logs the device type, ID and result text.
                if (!ResultSuccess(packet.ResultEx))
                {
                    LogErr(string.Format("{0}-{1}获取设备信息回应:{2}",
                        (DevType.type)packet.DevType, packet.DevID,
                        packet.ResultStr));
                    return;
                }
                // OnSubResp yields the inner payload bytes. Only the GetDeviceInfo sub flag is
                // parsed; any other flag returns silently.
                List<byte> rData = this.OnSubResp(packet);
                TRespGetDeviceInfo resp = null;
                if (packet.SubFlagg == PacketPlus.SubFlag.GetDeviceInfo)
                {
                    resp = TRespGetDeviceInfo.ParseFrom(rData.ToArray());
                }
                else
                {
                    return;
                }

                // The response only updates a device that is already registered. An unknown
                // type/ID pair is logged and ignored.
                Device dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
                if (null == dev)
                {
                    LogErr(string.Format("设备{0}-{1}不存在", (DevType.type)packet.DevType, packet.DevID));
                    return;
                }
                LogDebug(string.Format("获取设备信息回应"));

                // 4S-normal devices skip all the channel building below and only get the 83-style
                // handling plus adapter info.
                if (DevType.Is4SNormal(dev.DevType))
                {
                    OnRespGetDevInfo83(packet, dev, resp);
                    SetAdapterInfo(dev, resp);
                    return;
                }

                dev.Version = (ushort)resp.Version;

                // The raw response is kept on the device as DevInfoPlus, so later code can read
                // fields that are not copied out here.
                dev.IP = resp.IP.ToStringUtf8();

                dev.DevInfoPlus = resp;

                dev.ZwjGuid = StrChg.BufToStr16(resp.DeviceInfo.GuidNo.ToByteArray(), false);
                dev.ZwjVer = StrChg.ByteToStr(resp.DeviceInfo.SoftVersion.ToArray(), true);
                // Each 32-bit function word is unpacked low byte first into four bytes. For
                // example, 0x01020304 becomes 04 03 02 01. The loop is bounded by ZwjFuncCount.
                List<byte> funcBuf = new List<byte>();
                for (int i = 0; i < resp.DeviceInfo.ZwjFuncCount; i++)
                {
                    funcBuf.Add((byte)(resp.DeviceInfo.ZwjFuncList[i] & 0xff));
                    funcBuf.Add((byte)((resp.DeviceInfo.ZwjFuncList[i] >> 8) & 0xff));
                    funcBuf.Add((byte)((resp.DeviceInfo.ZwjFuncList[i] >> 16) & 0xff));
                    funcBuf.Add((byte)((resp.DeviceInfo.ZwjFuncList[i] >> 24) & 0xff));
                }
                dev.ListZwjFunc = funcBuf;
                // devUid is the key for the calibration-tool flag and for the three per-device
                // channel dictionaries replaced further down.
                uint devUid = ValueValidate.MakeDevUid(packet.DevType, (int)packet.DevID);
                bool isSupCailTool = false;

                foreach (TProtoXwjInfo xwj in resp.DeviceInfo.XwjInfoList)
                {
                    // XwjNo is 1-based, so XwjNo 1 sets XwjLanguage[0]. Numbers outside the array
                    // are skipped for language but still get an XwjInfo entry. Language 0 maps to
                    // English; any other value maps to Chinese.
                    long xwjLangIndex = (long)xwj.XwjNo - 1;
                    if (xwjLangIndex >= 0 && xwjLangIndex < dev.XwjLanguage.Count())
                    {
                        if (xwj.Language == 0)
                            dev.XwjLanguage[(int)xwjLangIndex] = SysConfigParam.Language_Tpye.English;
                        else
                            dev.XwjLanguage[(int)xwjLangIndex] = SysConfigParam.Language_Tpye.Chinese;
                    }
                    Device.XwjInfo xwjInfo = dev.AddXwjInfo((int)xwj.XwjNo);
                    xwjInfo.Guid = StrChg.BufToStr16(xwj.GuidNo.ToByteArray(), false);
                    xwjInfo.GuidTime = StrChg.ByteToStr(xwj.GuidTime.ToByteArray(), true);
                    xwjInfo.Ver = StrChg.ByteToStr(xwj.SoftVersion.ToByteArray(), true);
                    // One unit of type XwjCl is enough to mark the whole device as supporting the
                    // calibration tool.
                    if (xwj.XwjType == TProtoXWJType.XwjCl)
                        isSupCailTool = true;
                }
                // The flag is stored before the parent is told, so a handler of
                // UpdateDevCailToolStatus can read the new value.
                _dicCailTool[devUid] = isSupCailTool;
                this.SendMsgToParent(null, packet, NetEvent.type.UpdateDevCailToolStatus, 0, 0, 0, null, null);

                // Persisted barcode and lock data are keyed by MakeUint32(UnitID, ChlID). Every
                // channel here has UnitID 0, so the key depends only on ChlID.
                Dictionary<uint, Tuple<string, string, string, string>> dicBarcode = BarcodeFile.LoadTempBarcode(SvrIP, packet.DevType, packet.DevID);
                Dictionary<uint, ChlLock> dicLockedChl = ChlLock.LoadLockedDic(SvrIP, packet.DevType, packet.DevID);

                // newChls is keyed by MakeUnitChl(0, ChlID), dicChlsReal by the zero-based
                // RealChlID. listChl keeps creation order, and listItem collects "XwjNo-DataType"
                // strings.
                Dictionary<uint, Channel> newChls = new Dictionary<uint, Channel>();
                Dictionary<int, ChlBase> dicChlsReal = new Dictionary<int, ChlBase>();
                int index = 0;
                List<Channel> listChl = new List<Channel>();
                List<string> listItem = new List<string>();
                foreach (TProtoXwjInfo xwj in resp.DeviceInfo.XwjInfoList)
                {
                    foreach (TAuxData auxData in xwj.DataTypeList)
                    {
                        // Every data type of every unit is recorded, including units that produce
                        // no main channels. The aux pass uses this list to decide IsXwjOnline.
                        listItem.Add(string.Format("{0}-{1}", xwj.XwjNo, auxData.DataType));
                    }
                    // Only units whose first data type is ChlData create main channels. Units that
                    // list channel data at a later position create none.
                    if (xwj.DataTypeCount > 0 && xwj.DataTypeList[0].DataType == TDataType.ChlData)
                    {
                        // Each unit owns a block of eight channel numbers, even if it reports
                        // fewer. For example, XwjNo 3 with i = 2 gives chlIndex 18, ChlID 19 and
                        // RealChlID 18. Counts above 8 are capped at 8.
                        for (int i = 0; i < Math.Min(xwj.XwjChannel, 8u); i++)
                        {
                            int chlIndex = ((int)xwj.XwjNo - 1) * 8 + i;
                            Channel chl = new Channel();
                            chl.Dev = dev;
                            chl.SvrIP = SvrIP;
                            chl.DevType = (DevType.type)packet.DevType;
                            chl.DevID = packet.DevID;
                            chl.UnitID = 0;
                            chl.ChlID = chlIndex + 1;
                            chl.RealChlID = chlIndex;
                            chl.IsOnline = dev.IsOnline;
                            chl.IsXwjOnline = true;
                            // The last charge and discharge range entries become the channel's
                            // current ranges. ListStepRange receives every charge range in order.
                            if (xwj.ChgCurRangeCount > 0)
                            {
                                chl.ChgCurrRange = xwj.ChgCurRangeList.Last();
                            }
                            if (xwj.DchgCurRangeCount > 0)
                            {
                                chl.DchgCurrRange = xwj.DchgCurRangeList.Last();
                            }
                            chl.ListStepRange.Clear();
                            foreach (float cr in xwj.ChgCurRangeList)
                            {
                                chl.ListStepRange.Add(cr);
                            }
                            chl.VoltRange = BTS.ToUInt32(xwj.VolRange);
                            // Index runs across all units in creation order, so it matches the
                            // channel's position in listChl.
                            chl.Index = index++;
                            uint chlUid = ValueValidate.MakeUint32((ushort)chl.UnitID, (ushort)chl.ChlID);
                            if (dicBarcode.ContainsKey(chlUid))
                            {
                                chl.Barcode = dicBarcode[chlUid].Item1;
                                chl.StartRemark = dicBarcode[chlUid].Item2;
                                chl.BdmsBarcode = dicBarcode[chlUid].Item3;
                                chl.BatteryMass = dicBarcode[chlUid].Item4;
                            }
                            if (dicLockedChl.ContainsKey(chlUid))
                            {
                                chl.LockInfo = dicLockedChl[chlUid];
                            }
                            uint newChlUid = ValueValidate.MakeUnitChl(0, (uint)chl.ChlID);
                            newChls[newChlUid] = chl;
                            dicChlsReal[chl.RealChlID] = chl;
                            // LookForChl runs before the stores are replaced, so it sees the
                            // channel object from the previous build. Its live readings and step
                            // state are copied so a refresh does not blank the display.
                            Channel oldChl = LookForChl(chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                            if (null != oldChl)
                            {
                                chl.Cycle = oldChl.Cycle;
                                chl.StepID = oldChl.StepID;
                                chl.StepType = oldChl.StepType;
                                chl.WorkType = oldChl.WorkType;
                                chl.TestTime = oldChl.TestTime;
                                chl.Volt = oldChl.Volt;
                                chl.Curr = oldChl.Curr;
                                chl.IR = oldChl.IR;
                                chl.Temp = oldChl.Temp;
                                chl.CCap = oldChl.CCap;
                                chl.DCap = oldChl.DCap;
                                chl.CEng = oldChl.CEng;
                                chl.DEng = oldChl.DEng;
                                chl.CurrStepRange = oldChl.CurrStepRange;
                                chl.PrtCode = oldChl.PrtCode;
                                chl.TestID = oldChl.TestID;
                                chl.TotalTime = oldChl.TotalTime;
                                chl.SeqID = oldChl.SeqID;
                                chl.CurrSeqID = oldChl.CurrSeqID;
                                chl.SeqID = oldChl.SeqID;
                                chl.VoiceLightState = oldChl.VoiceLightState;
                                chl.ForbidResume = oldChl.ForbidResume;
                            }
                            listChl.Add(chl);
                        }
                    }
                }
                // Aux mappings are only applied to main channel IDs created above. Entries for any
                // other main channel are skipped entirely.
                foreach (var mapInfo in resp.DeviceInfo.AuxChlMapList)
                {
                    uint chlUid = ValueValidate.MakeUnitChl(0, mapInfo.MainChlID);
                    if (newChls.ContainsKey(chlUid))
                    {
                        for (int i = 0; i < mapInfo.AuxChlCount; i++)
                        {
                            AuxChl auxChl = new AuxChl();
                            auxChl.DevType = (DevType.type)packet.DevType;
                            auxChl.DevID = packet.DevID;
                            auxChl.UnitID = 0;
                            auxChl.ChlID = (int)mapInfo.MainChlID;
                            auxChl.AuxID = (int)mapInfo.AuxChlList[i].AuxChlID;
                            // RealChlID is the zero-based form of AuxChlID. ChlType is the
                            // reported data type offset by 100.
                            auxChl.RealChlID = (int)mapInfo.AuxChlList[i].AuxChlID - 1;
                            auxChl.ChlType = (ChlType.type)((int)mapInfo.AuxChlList[i].DataType + 100);
                            auxChl.TypeID = mapInfo.AuxChlList[i].TypeID;
                            newChls[chlUid].ListAuxChl.Add(auxChl);
                            // If two aux entries share AuxID, ChlType and TypeID, the dictionary
                            // keeps the later one, but ListAuxChl still holds both.
                            string auxKey = string.Format("{0}-{1}-{2}", auxChl.AuxID, auxChl.ChlType, auxChl.TypeID);


                            newChls[chlUid].DicAuxChlPlus[auxKey] = auxChl;
                            // A temperature aux whose zero-based ID equals a main channel's
                            // RealChlID marks that main channel as mapped, whichever main channel
                            // the aux belongs to.
                            if (auxChl.ChlType == ChlType.type.TempChl)
                            {
                                if (dicChlsReal.ContainsKey(auxChl.RealChlID))
                                    dicChlsReal[auxChl.RealChlID].isMaped = true;
                            }
                            // The owning unit is derived as RealChlID / 8 + 1. For example,
                            // AuxChlID 12 gives RealChlID 11, so the key is "2-<DataType>". The
                            // aux is online only if unit 2 reported that data type.
                            string key = string.Format("{0}-{1}", auxChl.RealChlID / 8 + 1, mapInfo.AuxChlList[i].DataType);
                            if (listItem.Contains(key))
                            {
                                auxChl.IsXwjOnline = true;
                            }
                            // Same carry-over as for main channels. The match uses the full aux
                            // identity: AuxID, ChlType and TypeID.
                            AuxChl oldAuxChl = LookForAuxChl((DevType.type)packet.DevType, packet.DevID, auxChl.UnitID, auxChl.ChlID, auxChl.AuxID, auxChl.ChlType, auxChl.TypeID);
                            if (null != oldAuxChl)
                            {
                                auxChl.CycleID = oldAuxChl.CycleID;
                                auxChl.StepID = oldAuxChl.StepID;
                                auxChl.StepType = oldAuxChl.StepType;
                                auxChl.WorkType = oldAuxChl.WorkType;
                                auxChl.TestTime = oldAuxChl.TestTime;
                                auxChl.Volt = oldAuxChl.Volt;
                                auxChl.Temp = oldAuxChl.Temp;
                                auxChl.IR = oldAuxChl.IR;
                                auxChl.Curr = oldAuxChl.Curr;
                                auxChl.DataFlag = oldAuxChl.DataFlag;
                                auxChl.CCap = oldAuxChl.CCap;
                                auxChl.DCap = oldAuxChl.DCap;
                                auxChl.CEng = oldAuxChl.CEng;
                                auxChl.DEng = oldAuxChl.DEng;
                                auxChl.Value = oldAuxChl.Value;
                            }
                        }
                    }
                }

                // Within each main channel, aux channels of the same ChlType are numbered 1, 2, 3…
                // in ListAuxChl order. GroupBy keeps the original element order inside each group.
                foreach (Channel chl in listChl)
                {
                    var listType = chl.ListAuxChl.GroupBy(p => p.ChlType).Select(p => p);
                    foreach (var a in listType)
                    {
                        List<AuxChl> sameChlTypes = a.ToList();
                        for (int i = 0; i < sameChlTypes.Count; i++)
                        {
                            sameChlTypes[i].PlusAuxMap = i + 1;
                        }
                    }
                }

                // Every non-Device channel of this server and device is removed, and the new list
                // is appended inside the lock. Readers of _listChl never see old and new channels
                // together.
                lock (_lockListChl)
                {
                    foreach (Channel chl in _listChl.Where(p => p.SvrIP == SvrIP && p.DevUid == dev.DevUid && !(p is Device)).ToList())
                    {
                        _listChl.Remove(chl);
                    }
                    _listChl.AddRange(listChl);
                }
                // The three per-device dictionaries are replaced with the newly built collections
                // rather than merged, so channels no longer reported disappear.
                _dicChls.Remove(devUid);
                _dicChls[devUid] = newChls;
                _dicChlInDev.Remove(devUid);
                _dicChlInDev[devUid] = listChl;
                _dicChlReal.Remove(devUid);
                _dicChlReal[devUid] = dicChlsReal;

                // This runs after the channel stores are replaced. Each listed main channel has
                // its old parallel links cleared first, then linked only to the listed channels
                // that are found. A main channel that cannot be found is skipped.
                foreach (var parallel in resp.DeviceInfo.ParallelList)
                {
                    Channel mainCh = LookForChl((DevType.type)packet.DevType, packet.DevID, 0, (int)parallel.MainCh);
                    if (mainCh != null)
                    {
                        foreach (Channel chl in mainCh.ParallChls)
                        {
                            chl.ParallMainChl = null;
                        }
                        mainCh.ParallChls.Clear();
                        for (int i = 0; i < parallel.ParallelChCount; i++)
                        {
                            Channel chl = LookForChl((DevType.type)packet.DevType, packet.DevID, 0, (int)parallel.ParallelChList[i]);
                            if (chl != null)
                            {
                                chl.ParallMainChl = mainCh;
                                mainCh.ParallChls.Add(chl);
                            }
                        }
                    }
                }

                // The temperature box map and the other-device map are rebuilt from scratch on
                // every response.
                dev.TempMap = new Common.TempBoxMap();
                dev.DicOtherDevMap.Clear();
                foreach (var thermostat in resp.DeviceInfo.ThermostatList)
                {
                    // Type 0 adds one temperature box item per listed channel, carrying the
                    // thermostat and floor IDs.
                    if (thermostat.DevType == 0) //温度箱
                    {
                        foreach (uint ch in thermostat.ChsList)
                        {
                            TempBoxMapItem item = new TempBoxMapItem();
                            item.DevType = (DevType.type)packet.DevType;
                            item.DevID = (int)packet.DevID;
                            item.ChlID = (int)ch;
                            item.ThermostatID = (int)thermostat.ThermostatID;
                            item.FloorID = (int)thermostat.FloorID;
                            item.OtherDevType = OtherDev.type.None;
                            dev.TempMap.AddMap(item);
                        }
                    }
                    else if (thermostat.DevType == 1) //风机
                    {
                        // Type 1 adds one item per channel and takes the floor value from the
                        // first entry of DevIDsList.
                        if (!dev.DicOtherDevMap.ContainsKey((OtherDev.type)thermostat.DevType))
                        {
                            dev.DicOtherDevMap[(OtherDev.type)thermostat.DevType] = new List<TempBoxMapItem>();
                        }
                        foreach (uint ch in thermostat.ChsList)
                        {
                            TempBoxMapItem item = new TempBoxMapItem();
                            item.DevType = (DevType.type)packet.DevType;
                            item.DevID = (int)packet.DevID;
                            item.ChlID = (int)ch;
                            item.FloorID = (int)thermostat.DevIDsList[0];
                            item.OtherDevType = (OtherDev.type)thermostat.DevType;
                            dev.DicOtherDevMap[(OtherDev.type)thermostat.DevType].Add(item);
                        }
                    }
                    else
                    {
                        // Every other type adds one item per listed device ID, all pointing at the
                        // first channel in ChsList.
                        if (!dev.DicOtherDevMap.ContainsKey((OtherDev.type)thermostat.DevType))
                        {
                            dev.DicOtherDevMap[(OtherDev.type)thermostat.DevType] = new List<TempBoxMapItem>();
                        }
                        foreach (var devID in thermostat.DevIDsList)
                        {
                            TempBoxMapItem item = new TempBoxMapItem();
                            item.DevType = (DevType.type)packet.DevType;
                            item.DevID = (int)packet.DevID;
                            item.ChlID = (int)thermostat.ChsList[0];
                            item.FloorID = (int)devID;
                            item.OtherDevType = (OtherDev.type)thermostat.DevType;
                            dev.DicOtherDevMap[(OtherDev.type)thermostat.DevType].Add(item);
                        }
                    }
                }

                // The four external device ID lists are cleared and refilled by type code 1 to 4.
                // Entries with any other type code are ignored.
                dev.ListWater.Clear();
                dev.ListPressure.Clear();
                dev.ListHeightGuage.Clear();
                dev.ListTempMode.Clear();
                foreach (var extDev in resp.DeviceInfo.ExternalDevList)
                {
                    if (extDev.DevType == 1)//外部水位计
                    {
                        foreach (uint id in extDev.DevIDsList)
                        {
                            dev.ListWater.Add((int)id);
                        }
                    }
                    else if (extDev.DevType == 2)//外部压力计
                    {
                        foreach (uint id in extDev.DevIDsList)
                        {
                            dev.ListPressure.Add((int)id);
                        }
                    }
                    else if (extDev.DevType == 3)//外部高度计
                    {
                        foreach (uint id in extDev.DevIDsList)
                        {
                            dev.ListHeightGuage.Add((int)id);
                        }
                    }
                    else if (extDev.DevType == 4)//环境温控箱
                    {
                        foreach (uint id in extDev.DevIDsList)
                        {
                            dev.ListTempMode.Add((int)id);
                        }
                    }
                }

                // The parent hears about the new channel map only after all channel, parallel and
                // device maps are rebuilt.
                this.SendMsgToParent(null, packet, NetEvent.type.updateChlMap, null, null, null, null, null);

                CmdToSvr cmd;

                // A pending CmdMovePlus holds a target channel from before this rebuild. It is
                // re-resolved to the new Channel object before the next command is sent. If the
                // target no longer exists, the move is reported as failed.
                cmd = GetLastCmd((DevType.type)packet.DevType, packet.DevID);
                if (null != cmd && cmd is CmdMovePlus)
                {
                    if (ResultSuccess(packet.ResultEx))
                    {
                        CmdMovePlus cmdMove = cmd as CmdMovePlus;
                        Channel newChl = LookForChl(cmdMove.MoveToChl.DevType, cmdMove.MoveToChl.DevID, cmdMove.MoveToChl.UnitID, cmdMove.MoveToChl.ChlID);
                        if (null != newChl)
                        {
                            cmdMove.MoveToChl = newChl;
                            cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID, CmdToSvr.CmdType.CopyMove, packet.ResultEx);
                        }
                        else
                        {
                            LogErr("拷贝迁移通道后获取新的通道失败");
                            SendMsgToParent(cmd, packet, NetEvent.type.failedMove);
                        }
                    }
                    else
                    {
                        SendMsgToParent(cmd, packet, NetEvent.type.failedMove);
                    }
                }

                // cmd here is the last command, or the result of SendNextCmd when a move was
                // resumed. A non-blank remark is sent as a separate getDevInfo event with that
                // command.
                string str = StrChg.Utf8ToUnicode(resp.Remark);
                if (!string.IsNullOrWhiteSpace(str))
                {
                    SendMsgToParent(cmd, packet, NetEvent.type.getDevInfo, packet.Result, str, 0);
                }
                // DevInfoPlus is always raised for non-4S devices that get this far. Adapter info
                // is set afterwards.
                this.SendMsgToParent(cmd, packet, NetEvent.type.DevInfoPlus);
                SetAdapterInfo(dev, resp);
                // Both paths out of the main handler call this method. It first clears the adapter
                // fields so values from a previous response never survive. Any exception is logged
                // and swallowed, which can leave the fields partly set.
                LogDebug(string.Format("{0}通道创建完成", packet.DevID));
            }
        }
        /// <summary>
        /// 设置外部设备转换器相关信息
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="proto"></param>
        public void SetAdapterInfo(Device dev, TRespGetDeviceInfo proto)
        {
            try
            {
                dev.AdapterType = DevType.AdapterTypes.Null;
                dev.AdapterZwjIp = string.Empty;
                dev.AdapterGuid = new List<byte>();
                if (null == _dicAdapterZwj)
                    _dicAdapterZwj = new Dictionary<string, Device>();
                // With no response data, the method only drops this device's registration from
                // _dicAdapterZwj, and only if the entry for its IP belongs to the same DevUid.
                if (null == proto)
                {
                    if (_dicAdapterZwj.ContainsKey(dev.IP) && _dicAdapterZwj[dev.IP].DevUid == dev.DevUid)
                    {
                        _dicAdapterZwj.Remove(dev.IP);
                    }
                    return;
                }

                // Plus devices read only the first ExtAdapterList entry, because every path
                // through the loop breaks. A Null adapter type stops early. An all-zero GUID
                // leaves AdapterGuid as the empty list set above.
                if (DevType.IsPlus(dev.DevType))
                {
                    foreach (var extDev in proto.DeviceInfo.ExtAdapterList)
                    {
                        dev.AdapterType = (DevType.AdapterTypes)(int)(byte)extDev.AdapterType;

                        if (dev.AdapterType == DevType.AdapterTypes.Null) break;

                        dev.AdapterZwjIp = AdapterConvert.BytesToIp(extDev.AdapterZwjIP.ToByteArray().ToList());
                        List<byte> guid = extDev.AdapterConfigFileGUID.ToByteArray().ToList();

                        if (guid.FindIndex(p => p != 0) == -1) break;
                        dev.AdapterGuid = guid;

                        break;
                    }

                    // The database config is fetched only when at least one channel map entry
                    // carries PLC info. Otherwise adapterInfo stays null and the reconcile is
                    // skipped.
                    if (proto.DeviceInfo.HasExtDevConfigInfo && proto.DeviceInfo.ExtDevConfigInfo.ExtDevMapInfoCount > 0)
                    {
                        int index = proto.DeviceInfo.ExtDevConfigInfo.ExtDevMapInfoList.ToList().FindIndex(p => p.PlcInfoCount > 0);
                        AdapterInfo adapterInfo = null;
                        if (index != -1)
                        {
                            adapterInfo = MySql.GetZwjExternalAdapterConfig(SvrIP, (byte)dev.DevType, (int)dev.DevID);
                        }
                        if (null != adapterInfo)
                        {
                            // An empty AdapterGuid gives an empty string. Otherwise the 16 bytes
                            // are formatted by Guid.ToString, and the stored GUID must match that
                            // text exactly for the maps to be reconciled.
                            string guidInfo = string.Empty;
                            if (dev.AdapterGuid.Count > 0)
                            {
                                guidInfo = new Guid(dev.AdapterGuid.ToArray()).ToString();
                            }

                            if (adapterInfo.GUID.Equals(guidInfo))
                            {
                                List<Common.AdapterReadElement> readElements = adapterInfo.ListReadElement;
                                List<Channel> listChl = LookForChls(dev.DevType, dev.DevID);
                                MySql.CreateExternalAdapterMapTable(SvrIP);
                                List<Common.AdapterMapItem> mapInfos = MySql.GetAllListAdapterMapItem(SvrIP, listChl);
                                bool changed = false;
                                // Each stored map item is reconciled against the device's current
                                // signal lists. A channel absent from the device map loses all its
                                // signals; otherwise signals are removed or added to match the PLC
                                // signal lists.
                                for (int i = 0, i_max = mapInfos.Count; i < i_max; i++)
                                {
                                    Common.AdapterMapItem map = mapInfos[i];
                                    index = proto.DeviceInfo.ExtDevConfigInfo.ExtDevMapInfoList.ToList().FindIndex(p => p.Chl == map.ChlID);
                                    // A stored item for a channel the device no longer maps is
                                    // only marked changed if it actually had signals to clear.
                                    if (index == -1 && map.ListSignalItem.Count > 0)
                                    {
                                        map.ListSignalItem.Clear();
                                        changed = true;
                                    }
                                    else if (index != -1)
                                    {
                                        TExternalDevMapInfo externalMap = proto.DeviceInfo.ExtDevConfigInfo.ExtDevMapInfoList[index];
                                        for (int signalIndex = 0; signalIndex < map.ListSignalItem.Count; signalIndex++)
                                        {
                                            var signal = map.ListSignalItem[signalIndex];
                                            bool isContain = false;
                                            foreach (TExternalDevPlcInfo plc in externalMap.PlcInfoList)
                                            {
                                                if (plc.SignalCount > 0)
                                                {
                                                    if (plc.SignalList.Contains((uint)signal.GloIndex))
                                                    {
                                                        isContain = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            // The index is decremented after RemoveAt so the
                                            // element that shifted into this slot is checked next.
                                            if (!isContain)
                                            {
                                                changed = true;
                                                map.ListSignalItem.RemoveAt(signalIndex);
                                                signalIndex--;
                                            }
                                        }

                                        foreach (TExternalDevPlcInfo plc in externalMap.PlcInfoList)
                                        {
                                            foreach (uint sigIndex in plc.SignalList)
                                            {
                                                if (map.ListSignalItem.FindIndex(p => p.GloIndex == sigIndex) == -1)
                                                {
                                                    // Missing signals are cloned from readElements by
                                                    // global index. An index past the end adds nothing
                                                    // but still marks the map changed.
                                                    if (readElements.Count > sigIndex)
                                                    {
                                                        map.ListSignalItem.Add(readElements[(int)sigIndex].Clone());
                                                    }
                                                    changed = true;
                                                }
                                            }
                                        }
                                        // changed is shared across all items, so once it is set,
                                        // each later item with signals is also re-sorted by
                                        // GloIndex.
                                        if (changed && map.ListSignalItem.Count > 0)
                                        {
                                            var data = map.ListSignalItem.OrderBy(p => p.GloIndex).ToList();
                                            map.ListSignalItem.Clear();
                                            map.ListSignalItem.AddRange(data);
                                        }
                                    }
                                }
                                // The database is written once, with all map items, and only when
                                // some item changed.
                                if (changed)
                                {
                                    MySql.UpdateExternalAdapterMap(SvrIP, mapInfos);
                                    LogFile.LogHit(string.Format("设备{0}上线后检查外部设备转换器映射信息，更新中位机的映射信息至数据库表", ValueValidate.MakeDevUid((byte)dev.DevType, (int)dev.DevID), SvrIP));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The non-Plus layout must start with a zero byte and hold at least 22 bytes.
                    // That is 1 leading byte, 1 type byte, 4 IP bytes and 16 GUID bytes.
                    if (proto.DeviceInfo83.HasExtAdapter)
                    {
                        List<byte> extAdapters = proto.DeviceInfo83.ExtAdapter.ToByteArray().ToList();
                        int index = 0;
                        if (EncodeDecodeBase.DecodeByte(extAdapters, ref index) == 0 && extAdapters.Count >= 22)
                        {
                            dev.AdapterType = (DevType.AdapterTypes)(int)EncodeDecodeBase.DecodeByte(extAdapters, ref index);
                            if (dev.AdapterType != DevType.AdapterTypes.Null)
                            {
                                dev.AdapterZwjIp = AdapterConvert.BytesToIp(extAdapters.GetRange(index, 4));
                                index += 4;
                                List<byte> guid = extAdapters.GetRange(index, 16);
                                // As on the Plus path, an all-zero GUID is treated as no GUID and
                                // leaves AdapterGuid empty.
                                if (guid.FindIndex(p => p != 0) != -1)
                                {
                                    dev.AdapterGuid = guid;
                                }
                            }
                        }
                    }
                }
                // Only Plc adapters are registered by device IP. A later device with the same IP
                // overwrites the entry. Removal happens only when the entry belongs to this same
                // device.
                if (dev.AdapterType == DevType.AdapterTypes.Plc)
                {
                    _dicAdapterZwj[dev.IP] = dev;
                }
                else if (_dicAdapterZwj.ContainsKey(dev.IP) && _dicAdapterZwj[dev.IP].DevUid == dev.DevUid)
                {
                    _dicAdapterZwj.Remove(dev.IP);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogErr(ex.ToString());
            }
        }
    }
}
