/*
 * Handles the device-info and start-test exchanges for one device family on a server connection. A
 * device-info response rebuilds the device's channel, auxiliary-channel, parallel-group and
 * temperature-box maps from the reported mapping lists. It swaps the rebuilt channels into the
 * shared channel list and per-device dictionaries, then notifies the parent. A start request is
 * built as a CmdStart83 from channels, steps and barcodes and queued with SaveCmd. The start
 * response records the test IDs on the last queued command, advances the queue with SendNextCmd
 * and clears each started channel's temporary barcode data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Common.Cail;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        uint _cailSessionID = 0;
        public Common.Cail.CailEnum.CaliPacketZWJType _OnRespZwjPackType;
        public Common.Cail.CailEnum.CaliXWJPacketType _OnRespXwjPackType;
        int _rtCurveTime;
        bool _isUserLogin;
        bool _isLogined;
        int _errPacketCount;
        int _svrDiskStatus;
        int _svrMemoryStatus;
        int _svrThreadStatus;
        int _svrMysqlStatus;
        int _dbTotalDisk;
        int _dbFreeDisk;
        int _ndcTotalDisk;
        int _ndcFreeDisk;
        ulong _DiskEnableTime;
        uint _heartIndex;

        /// <summary>
        /// Only sends the request. The device-info response that follows is handled by
        /// OnRespGetDevInfo83.
        /// </summary>
        void UpdateDevice83(byte btDevType, ushort sDevID)
        {
            SendGetPlusDevInfo((Common.DevType.type)btDevType, sDevID);
        }

        /// <summary>
        /// Rebuilds every channel object of the device rather than patching the existing ones.
        /// Runtime values are copied over from the old channel found by LookForChl, so readings
        /// shown before the refresh survive it. Main channels must come before their auxiliaries in
        /// ChlMapList, because an auxiliary is attached only to a main channel already built
        /// earlier in the loop.
        /// </summary>
        void OnRespGetDevInfo83(BTSPLUS.PacketPlusResp resp, Common.Device dev, BTSPLUS.TRespGetDeviceInfo proto)
        {
            BTSPLUS.DevInfo83 info = proto.DeviceInfo83;
            dev.Version = (ushort)proto.Version;
            dev.IP = proto.IP.ToStringUtf8();
            dev.DevInfoPlus = proto;
            dev.ZwjGuid = Common.StrChg.BufToStr16(info.GuidNo.ToByteArray(), false);
            dev.ZwjVer = Common.StrChg.ByteToStr(info.SoftVersion.ToArray(), true);
            // Each function code is narrowed to a byte, so only the low eight bits of each entry
            // are kept.
            List<byte> funcs = new List<byte>();
            foreach(var f in info.ZwjFuncList)
            {
                funcs.Add((byte)f);
            }
            dev.ListZwjFunc = funcs;
            uint devUid = dev.DevUid;
            // Maps a device-wide real channel ID to its channel type, and an XwjNo to its info
            // entry. Both are used below to mark channels online and to give them their ranges.
            Dictionary<uint, uint> dicXwjChlType = new Dictionary<uint, uint>();
            Dictionary<uint, BTSPLUS.TProtoXwjInfo83> dicXwjInfo = new Dictionary<uint, BTSPLUS.TProtoXwjInfo83>();
            // Becomes true as soon as any one entry reports the CAILIDIANYLI channel type.
            bool bAllXwjIsCailTool = false;
            foreach (var e in info.XwjInfoList)
            {
                // Bit 31 of Function selects the language. Clear means CN and set means EN. XwjNo
                // is treated as 1-based, so entry 1 writes index 0.
                if ((e.Function & 0x80000000) == 0)
                    dev.XwjLanguage[e.XwjNo - 1] = Common.SysConfigParam.Language_Tpye.CN;
                else
                    dev.XwjLanguage[e.XwjNo - 1] = Common.SysConfigParam.Language_Tpye.EN;
                var xwjInfo = dev.AddXwjInfo((int)e.XwjNo);
                xwjInfo.Guid = Common.StrChg.BufToStr16(e.GuidNo.ToByteArray(), false);
                xwjInfo.GuidTime = Common.StrChg.ByteToStr(e.GuidTime.ToByteArray(), true);
                xwjInfo.Ver = Common.StrChg.ByteToStr(e.SoftVersion.ToByteArray(), true);
                xwjInfo.XwjFunction = e.Function;
                if (e.ChlType == (int)Common.ChlType.type.CAILIDIANYLI)
                    bAllXwjIsCailTool = true;
                // Each set bit of the 8-bit XwjChannel mask gives one real channel ID. For
                // example, XwjNo 2 with bit 3 set gives (2-1)*8+3 = 11.
                for (int ch = 0; ch < 8; ch++)
                {
                    if ((e.XwjChannel & (1ul << ch)) != 0)
                    {
                        long newCh = (e.XwjNo - 1) * 8 + ch;
                        dicXwjChlType[(uint)newCh] = e.ChlType;
                    }
                }
                // If XwjNo repeats, a later entry overwrites both the channel-type entries and the
                // info entry of an earlier one.
                dicXwjInfo[e.XwjNo] = e;
            }

            // Stores the flag per device before the parent is told to refresh the tool status.
            _dicCailTool[devUid] = bAllXwjIsCailTool;
            SendMsgToParent(null, resp, NetEvent.type.UpdateDevCailToolStatus);

            // Temporary barcodes and channel locks are loaded from per-server, per-device storage.
            // They are keyed by MakeUint32(UnitID, ChlID) and reapplied to the new channel objects
            // below.
            Dictionary<uint, Tuple<string, string, string, string>> dicTempBarcode = Common.BarcodeFile.LoadTempBarcode(SvrIP, (byte)dev.DevType, dev.DevID);
            Dictionary<uint, Common.ChlLock> dicChlLock = Common.ChlLock.LoadLockedDic(SvrIP, (byte)dev.DevType, dev.DevID);
            Dictionary<uint, Common.Channel> dicChannels = new Dictionary<uint, Common.Channel>();
            Dictionary<int, Common.ChlBase> dicChlRealIDs = new Dictionary<int, Common.ChlBase>();
            int nChlIndex = 0;
            var listUsedChl = new List<Common.Channel>();
            foreach (var map in info.ChlMapList)
            {
                // AuxID 0 marks a main channel, and any other value marks an auxiliary channel of
                // the main channel with the same UnitID and ChlID.
                if (map.AuxID == 0)
                {
                    Common.Channel chl = new Common.Channel();
                    chl.Dev = dev;
                    chl.SvrIP = this.SvrIP;
                    chl.DevType = dev.DevType;
                    chl.DevID = dev.DevID;
                    chl.UnitID = (byte)map.UnitID;
                    chl.ChlID = (int)map.ChlID;
                    chl.RealChlID = (int)map.RealChlID;
                    chl.IsOnline = dev.IsOnline;
                    // A main channel counts as online only when its real channel is reported with
                    // the FENGE type. It is offline when the type is absent or is any other type.
                    if (!dicXwjChlType.ContainsKey(map.RealChlID))
                    {
                        chl.IsXwjOnline = false;
                    }
                    else
                    {
                        if (dicXwjChlType[map.RealChlID] != (int)Common.ChlType.type.FENGE)
                            chl.IsXwjOnline = false;
                        else
                            chl.IsXwjOnline = true;
                    }
                    //取X通道所在的线控通道量程
                    uint xwjno = (map.RealChlID / 8) + 1;
                    // Reverses the numbering used above. Real channel 11 gives 11/8+1 = 2, so the
                    // channel takes its ranges from entry 2.
                    if (dicXwjInfo.ContainsKey(xwjno))
                    {
                        chl.ChgCurrRange = dicXwjInfo[xwjno].ChgRange;
                        chl.DchgCurrRange = dicXwjInfo[xwjno].DChgRange;
                        chl.ListStepRange.Clear();
                        chl.ListStepRange.AddRange(dicXwjInfo[xwjno].CurrRangeList);
                        chl.VoltRange = Common.BTS.ToUInt32(dicXwjInfo[xwjno].VolRange);
                    }

                    // Index counts only main channels, in the order they appear in ChlMapList.
                    chl.Index = nChlIndex++;
                    uint chlKey = Common.ValueValidate.MakeUint32((ushort)chl.UnitID, (ushort)chl.ChlID);
                    if (dicTempBarcode.ContainsKey(chlKey))
                    {
                        chl.Barcode = dicTempBarcode[chlKey].Item1;
                        chl.StartRemark = dicTempBarcode[chlKey].Item2;
                        chl.BdmsBarcode = dicTempBarcode[chlKey].Item3;
                        chl.BatteryMass = dicTempBarcode[chlKey].Item4;
                    }
                    if(dicChlLock.ContainsKey(chlKey))
                    {
                        chl.LockInfo = dicChlLock[chlKey];
                    }
                    uint unitChlKey = Common.ValueValidate.MakeUnitChl(chl.UnitID, chl.ChlID);
                    dicChannels[unitChlKey] = chl;
                    dicChlRealIDs[chl.RealChlID] = chl;
                    // LookForChl still finds the previous channel object here, because the shared
                    // list is only replaced after this loop.
                    var findChl = LookForChl(chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                    if (findChl != null)
                    {
                        chl.Cycle = findChl.Cycle;
                        chl.StepID = findChl.StepID;
                        chl.StepType = findChl.StepType;
                        chl.WorkType = findChl.WorkType;
                        chl.TestTime = findChl.TestTime;
                        chl.Volt = findChl.Volt;
                        chl.Curr = findChl.Curr;
                        chl.IR = findChl.IR;
                        chl.Temp = findChl.Temp;
                        chl.CCap = findChl.CCap;
                        chl.DCap = findChl.DCap;
                        chl.CEng = findChl.CEng;
                        chl.DEng = findChl.DEng;
                        chl.CurrStepRange = findChl.CurrStepRange;
                        chl.PrtCode = findChl.PrtCode;
                        chl.TestID = findChl.TestID;
                        chl.TotalTime = findChl.TotalTime;
                        chl.SeqID = findChl.SeqID;
                        chl.CurrSeqID = findChl.CurrSeqID;
                        chl.SeqID = findChl.SeqID;
                        chl.VoiceLightState = findChl.VoiceLightState;
                        chl.ForbidResume = findChl.ForbidResume;
                    }

                    // The new channels are gathered first and only published after the whole map
                    // is processed.
                    listUsedChl.Add(chl);
                }
                else
                {
                    uint unitChlKey = Common.ValueValidate.MakeUnitChl(map.UnitID, map.ChlID);
                    // An auxiliary whose main channel has not been built yet is dropped silently.
                    if (dicChannels.ContainsKey(unitChlKey))
                    {
                        Common.AuxChl aux = new Common.AuxChl();
                        aux.DevType = dev.DevType;
                        aux.DevID = dev.DevID;
                        aux.UnitID = (byte)map.UnitID;
                        aux.ChlID = (int)map.ChlID;
                        aux.AuxID = (int)map.AuxID;
                        aux.RealChlID = (int)map.RealChlID;
                        aux.ChlType = (Common.ChlType.type)map.ChlType;
                        dicChannels[unitChlKey].ListAuxChl.Add(aux);
                        dicChannels[unitChlKey].DicAuxChl[aux.AuxID] = aux;
                        if (!dicXwjChlType.ContainsKey(map.RealChlID))
                        {
                            aux.IsXwjOnline = false;
                        }
                        else
                        {
                            // For auxiliaries the rule is the reverse of the main channel's. They
                            // are online for any reported type other than NONE and FENGE.
                            if (dicXwjChlType[map.RealChlID] == (int)Common.ChlType.type.NONE
                                || dicXwjChlType[map.RealChlID] == (int)Common.ChlType.type.FENGE)
                                aux.IsXwjOnline = false;
                            else
                                aux.IsXwjOnline = true;
                        }
                        //取X通道所在的线控通道量程
                        uint xwjno = (map.RealChlID / 8) + 1;
                        if (dicXwjInfo.ContainsKey(xwjno))
                        {
                            aux.VoltRange = Common.BTS.ToUInt32(dicXwjInfo[xwjno].VolRange);
                            aux.TempRange = Common.BTS.ToUInt32(dicXwjInfo[xwjno].TempRange);
                            aux.IrRange = Common.BTS.ToUInt32(dicXwjInfo[xwjno].InnerResRange);
                        }
                        var findAux = LookForAuxChl(dev.DevType, dev.DevID, aux.UnitID, aux.ChlID, aux.AuxID, aux.ChlType, aux.TypeID);
                        if (findAux != null)
                        {
                            aux.CycleID = findAux.CycleID;
                            aux.StepID = findAux.StepID;
                            aux.StepType = findAux.StepType;
                            aux.WorkType = findAux.WorkType;
                            aux.TestTime = findAux.TestTime;
                            aux.VoltF = findAux.VoltF;
                            aux.Temp = findAux.Temp;
                            aux.IR = findAux.IR;
                            aux.CurrF = findAux.CurrF;
                            aux.DataFlag = findAux.DataFlag;
                            aux.CCap = findAux.CCap;
                            aux.DCap = findAux.DCap;
                            aux.CEng = findAux.CEng;
                            aux.DEng = findAux.DEng;
                            aux.Value = findAux.Value;
                        }
                    }
                }
            }
            // Removes every entry of this device except the Device object itself, then appends the
            // rebuilt channels. The lock covers only _listChl. The three per-device dictionaries
            // below are replaced outside it.
            lock (_lockListChl)
            {
                var rmList = _listChl.Where(t => t.DevType == dev.DevType && t.DevID == dev.DevID && !(t is Common.Device)).ToList();
                foreach (var rm in rmList)
                {
                    _listChl.Remove(rm);
                }
                _listChl.AddRange(listUsedChl);
            }
            _dicChls.Remove(devUid);
            _dicChls[devUid] = dicChannels;
            _dicChlInDev.Remove(devUid);
            _dicChlInDev[devUid] = listUsedChl;
            _dicChlReal.Remove(devUid);
            _dicChlReal[devUid] = dicChlRealIDs;

            //处理并联通道组
            var listParalInfo = info.ParalInfoList.GroupBy(t => (t.ParalID << 16) | t.UnitID).Select(t => t.AsEnumerable()).ToList();
            // Groups are keyed by (ParalID << 16) | UnitID, so ParalID 1 on unit 2 gives 0x10002.
            // Equal ParalIDs on different units form separate groups.
            foreach( var reg in listParalInfo)
            {
                var info83 = reg.ToList();
                // A group of one channel has no partner and is skipped.
                if (info83.Count > 1)
                {
                    Common.Channel mainChl = null;
                    for (int i = 0; i < info83.Count; i++)
                    {
                        // The first entry of a group is taken as the main channel. If it cannot be
                        // found, the whole group is skipped.
                        if (i == 0)
                        {
                            mainChl = LookForChl(dev.DevType, dev.DevID, (int)info83[i].UnitID, (int)info83[i].ChlID);
                            if (mainChl == null)
                                break;
                            // Existing members are detached before the group is rebuilt, so a
                            // repeated response does not add the same sub-channels twice.
                            foreach (var item in mainChl.ParallChls)
                                item.ParallMainChl = null;
                            mainChl.ParallChls.Clear();
                        }
                        else
                        {
                            var subChl = LookForChl(dev.DevType, dev.DevID, (int)info83[i].UnitID, (int)info83[i].ChlID);
                            if (subChl != null)
                            {
                                subChl.ParallMainChl = mainChl;
                                mainChl.ParallChls.Add(subChl);
                            }
                        }
                    }
                }

            }

            // Entries are grouped by OtherDevType. Key 0 goes into the device's temperature-box
            // map, and every other key gets a fresh list in DicOtherDevMap.
            var allGroupOtherDev = info.TempBoxList.GroupBy((t) =>
            {
                return t.OtherDevType;
            }).ToList();
            foreach (var otherDev in allGroupOtherDev)
            {
                if (otherDev.Key == 0)
                {
                    foreach (var map in otherDev)
                    {
                        Common.TempBoxMapItem tempMap = new Common.TempBoxMapItem();
                        tempMap.DevType = dev.DevType;
                        tempMap.DevID = dev.DevID;
                        tempMap.UnitID = (int)map.UnitID;
                        tempMap.ChlID = (int)map.ChlID;
                        tempMap.ThermostatID = (int)map.TempBoxID;
                        tempMap.FloorID = (int)map.FloorID;
                        tempMap.OtherDevType = Common.OtherDev.type.ZWJ_NONE;
                        dev.TempMap.AddMap(tempMap);
                    }
                    continue;
                }

                // Assigning a new list drops any mapping stored for that type by an earlier
                // response.
                dev.DicOtherDevMap[(Common.OtherDev.type)otherDev.Key] = new List<Common.TempBoxMapItem>();

                foreach (var map in otherDev)
                {
                    Common.TempBoxMapItem tempMap = new Common.TempBoxMapItem();
                    tempMap.DevType = dev.DevType;
                    tempMap.DevID = dev.DevID;
                    tempMap.UnitID = (int)map.UnitID;
                    tempMap.ChlID = (int)map.ChlID;
                    tempMap.ThermostatID = (int)map.TempBoxID;
                    tempMap.FloorID = (int)map.FloorID;
                    tempMap.OtherDevType = (Common.OtherDev.type)otherDev.Key;
                    dev.DicOtherDevMap[(Common.OtherDev.type)otherDev.Key].Add(tempMap);
                }
            }

            // The command at the head of this device's queue decides the follow-up. updateChlMap
            // is sent in every case.
            CmdToSvr cmd = GetLastCmd((Common.DevType.type)resp.DevType, resp.DevID);
            SendMsgToParent(cmd, resp, NetEvent.type.updateChlMap);
            // For a pending move, the target channel is looked up again because the old object was
            // just replaced. Only when that lookup succeeds does the queue advance with
            // SyncDevChl.
            if (cmd != null && cmd is CmdMove)
            {
                if (ResultSuccess(resp.ResultEx))
                {
                    CmdMove moveCmd = (CmdMove)cmd;
                    var copyChl = LookForChl(moveCmd.MoveToChl.DevType, moveCmd.MoveToChl.DevID, moveCmd.MoveToChl.UnitID, moveCmd.MoveToChl.ChlID);
                    if (copyChl != null)
                    {
                        moveCmd.MoveToChl = copyChl;
                        cmd = SendNextCmd((Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.SyncDevChl, resp.ResultEx);
                    }
                    else
                    {
                        LogErr("拷贝迁移通道后获取新的通道失败");
                        SendMsgToParent(cmd, resp, NetEvent.type.failedMove);
                    }
                }
                else
                    SendMsgToParent(cmd, resp, NetEvent.type.failedMove);
            }

            // The remark is forwarded as getDevInfo only when it is not blank after conversion.
            string unicode = Common.StrChg.Utf8ToUnicode(proto.Remark);
            if (!string.IsNullOrWhiteSpace(unicode))
                SendMsgToParent(cmd, resp, NetEvent.type.getDevInfo, resp.Result, unicode, 0, null, null);
            SendMsgToParent(cmd, resp, NetEvent.type.DevInfoPlus);
        }
        /// <summary>
        /// Fixes the device type to SMU_8 and passes all the arguments through unchanged.
        /// </summary>
        void SendStart83(List<Common.Channel> listChl, Common.Step step, List<Common.BarcodeDefine> listBarcode, List<Common.StepDefine> stepList = null, object parent = null, bool bIsBusIndexMap = false)
        {
            PretreatmentStartChl(Common.DevType.type.SMU_8, listChl, step, listBarcode, stepList, parent, bIsBusIndexMap);
        }

        /// <summary>
        /// Builds and queues one start command for channels that all belong to the device of
        /// listChl[0]. A non-null stepList switches to per-channel step mode, and otherwise the
        /// single step is used for every channel.
        /// </summary>
        void SendStart83Child(List<Common.Channel> listChl, Common.Step step, List<Common.BarcodeDefine> listBarcode, List<Common.StepDefine> stepList = null, object parent = null, Common.StepStartXmlInfo xmlInfo = null)
        {
            bool bOneStep = stepList == null ? false : true;
            var listUnitChl = SplitByUnit(listChl);
            // Nothing is queued when the channels split into zero units.
            if (listUnitChl.Count <= 0)
            {
                Common.LogFile.LogErr("启动的通道个数为0");
                return;
            }
            CmdStart83 cmd = new CmdStart83(this);
            cmd.Parent = parent;
            cmd.XmlInfo = xmlInfo;
            cmd.sysConfig = this.sysConfig;
            // Each unit adds one StartChl entry, whose channel value comes from GetStartChl over
            // that unit's channels.
            foreach (var chli in listUnitChl)
            {
                BTSCS.PacketSendStep80.StartChl chlInfo = new BTSCS.PacketSendStep80.StartChl();
                chlInfo.btUnitID = chli[0].UnitID;
                chlInfo.nChlID = (uint)GetStartChl(chli, true);
                cmd.ListStartChl.Add(chlInfo);
            }
            var dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            // When the device is not found, the command is dropped without being queued. The
            // parent gets no failure event.
            if (dev == null)
            {
                LogErr(string.Format("SendStart82 查找设备{0}-{1}失败", listChl[0].DevType, listChl[0].DevID));
                return;
            }
            // The accuracy flag of the first channel is written into the limits of every step, for
            // all channels.
            bool bIs10000Accuracy = listChl[0].Is10000Accuracy;
            SetStartTempMap(cmd, dev, listChl);
            Guid guid = Guid.NewGuid();
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = 0;
            cmd.Guid = guid.ToByteArray();
            // The double cast drops the fraction, so a range of 12.7 is sent as 12.0.
            cmd.CurrRange = (float)(int)listChl[0].ChgCurrRange;
            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.ListChl = listChl;
            if (!bOneStep)
            {
                foreach (var item in step.ListStep)
                {
                    item.Limit.Is10000Accuracy = bIs10000Accuracy;
                }
                // In single-step mode a failed encoding sends EncodeStepFailed with the command's
                // ErrCode and stops before anything is queued.
                if (!cmd.SetStep(step, dev))
                {
                    LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", listChl[0].DevType, listChl[0].DevID));
                    SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, (byte)0, cmd.ErrCode);
                    return;
                }
                cmd.SN = step.SN;
            }
            else
            {
                Common.Step oneStep = null;
                foreach (var chls in listUnitChl)
                {
                    foreach (var chl in chls)
                    {
                        // The per-channel key uses the DevID of the unit's first channel. For
                        // example, DevID 3, unit 1, channel 5 gives "3-1-5". Channels with no
                        // matching entry (index -1) get no step.
                        string k = string.Format("{0}-{1}-{2}", chls[0].DevID, chl.UnitID, chl.ChlID);
                        int index = Common.StepDefine.CheckIfChlExist(stepList, k);
                        if (index != -1)
                        {
                            foreach (var item in stepList[index].ChlStep.ListStep)
                            {
                                item.Limit.Is10000Accuracy = bIs10000Accuracy;
                            }
                            // The condition buffers of the first matched step are appended to each
                            // later channel's step at the same position, up to the shorter list.
                            // If the first step has 5 steps and a later one has 3, only 3 are
                            // merged.
                            if (oneStep != null)
                            {
                                for (int i = 0; i < Math.Min(oneStep.ListStep.Count, stepList[index].ChlStep.ListStep.Count); i++)
                                {
                                    stepList[index].ChlStep.ListStep[i].ListEncodeCndBuf.AddRange(oneStep.ListStep[i].ListEncodeCndBuf);
                                }
                            }
                            cmd.SetChlStep(stepList[index].ChlStep, chl, dev);
                            // Only the first matched step supplies the default step settings. If
                            // they fail to encode, the command is dropped with EncodeStepFailed.
                            if (oneStep == null)
                            {
                                oneStep = stepList[index].ChlStep;
                                if (!cmd.SetStepDefSetting(stepList[index].ChlStep))
                                {
                                    Common.LogFile.LogErr("设置工步数据包失败");
                                    SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, (byte)0, cmd.ErrCode);
                                    return;
                                }
                            }
                        }
                    }
                }
                // The serial number comes from stepList[0], which is not necessarily the entry of
                // the first started channel.
                cmd.SN = stepList[0].ChlStep.SN;
            }
            //处理并联通道组
            foreach (var chl in listChl)
            {
                // Each channel that has sub-channels adds one group, with the main channel first
                // and then its sub-channels.
                if (chl.ParallChls.Count > 0)
                {
                    List<Common.Channel> listParal = new List<Common.Channel>();
                    listParal.Add(chl);
                    listParal.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(listParal);
                }
            }
            cmd.ListMap = GetStartMap(listChl);
            cmd.SetBarcodeCmd();
            cmd.SetSmbusAndDBC(step);
            LogHit(string.Format("发送启动测试命令，{0}-{1}, 起始工步号:{2},GUID:{3}", listChl[0].DevType, listChl[0].DevID, step.StartStepID, Common.StrChg.BufToStr16(cmd.Guid, false)));
            // The command is only queued here. Its response is handled by OnRespStart83.
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        /// <summary>
        /// Called with the raw response bytes of a start command. The queue is advanced for both
        /// success and failure, but not when decoding fails.
        /// </summary>
        void OnRespStart83(List<byte> data)
        {
            BTSCS.PacketProtoResp resp = new BTSCS.PacketProtoResp(0, null);
            resp.ParseProto += BTSCS.ProtocStart83Resp.ParseFrom;
            // A negative Decode result ends processing after logging, so the queued command is not
            // advanced.
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("启动指令回应解包失败"));
                return;
            }
            var proto = (BTSCS.ProtocStart83Resp)resp.Proto;
            LogHit(string.Format("发送启动指令回应，{0}-{1} GUID:{2}，result:{3}", (Common.DevType.type)resp.DevType, resp.DevID, Common.StrChg.BufToStr16(proto.Guid.ToArray(), false), resp.Result));
            if (ResultSuccess(resp.Result))
            {
                // The confirmed unit, channel and test IDs are added to the command still at the
                // head of the queue, before SendNextCmd runs.
                CmdToSvr cmdToSave = GetLastCmd((Common.DevType.type)resp.DevType, resp.DevID);
                if (cmdToSave is CmdStart83)
                {
                    foreach (var chlInfo in proto.StartChlInfoList)
                    {
                        ((CmdStart83)cmdToSave).ListConfirmTest.Add(new Tuple<int, int, uint>(chlInfo.UnitID, chlInfo.ChlID, chlInfo.TestID));
                    }
                }
            }
            // The queue advances with the device result, and the returned command supplies the
            // channels, step and parent used by the events below.
            CmdToSvr cmd = SendNextCmd((Common.DevType.type)resp.DevType, resp.DevID, CmdToSvr.CmdType.Start, (uint)resp.Result);
            if (!ResultSuccess(resp.Result))
            {
                SendMsgToParent(cmd, resp, NetEvent.type.failedSendStart, resp.Result, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd));
                // When the returned command is a MoveUpgrade, its failure is also reported with
                // the target channel ID and channel index.
                if (cmd != null && cmd.CurrCmdType == CmdToSvr.CmdType.MoveUpgrade)
                {
                    SendMsgToParent(cmd, resp, NetEvent.type.failedUpgradeMove, resp.Result, (ulong)(((CmdUpgradeMove83)cmd).MoveToChl.ChlID), ((CmdUpgradeMove83)cmd).ChlIndex);
                }
            }
            else
            {
                Common.StepStartXmlInfo xmlInfo = GetStepStartXmlInfo(cmd);
                bool ifanyreset = false;
                string resettedinfo = string.Empty;
                List<Tuple<uint, uint, int, uint>> resetlist = new List<Tuple<uint, uint, int, uint>>();
                // Every started channel found locally has its barcode, remark, BDMS barcode,
                // battery mass and TestID cleared. The reported TestID is kept in resetlist and
                // paired with the channel's DevUid.
                foreach (var info in proto.StartChlInfoList)
                {
                    var chl = LookForChl((Common.DevType.type)resp.DevType, resp.DevID, info.UnitID, info.ChlID);
                    if (chl != null)
                    {
                        if (!string.IsNullOrWhiteSpace(chl.Barcode) || !string.IsNullOrWhiteSpace(chl.StartRemark) || !string.IsNullOrWhiteSpace(chl.BatteryMass) || !string.IsNullOrWhiteSpace(chl.BdmsBarcode))
                        {
                            // Marks that at least one channel had stored start data, so the
                            // temporary barcode file must be rewritten.
                            ifanyreset = true;
                        }
                        chl.Barcode = string.Empty;
                        chl.StartRemark = string.Empty;
                        chl.BdmsBarcode = string.Empty;
                        chl.BatteryMass = string.Empty;
                        chl.TestID = 0;
                        resetlist.Add(new Tuple<uint, uint, int, uint>(chl.DevUid, (uint)info.UnitID, info.ChlID, info.TestID));
                    }
                    // The log text lists every reported channel, including those not found
                    // locally.
                    resettedinfo += string.Format("{0}-{1}-{2}  ", info.UnitID, info.ChlID, info.TestID);
                }
                // The start XML info is updated only when the command carries one. It receives the
                // channel test IDs and the device's external adapter configuration before being
                // saved with UpdateXmlInfo.
                if(xmlInfo != null)
                {
                    xmlInfo.ListChlTestID = resetlist;
                    string adapterconfig = Common.MySql.GetZwjExternalAdapterConfigXmlStr(SvrIP, resp.DevType, resp.DevID);
                    string adaptermap = xmlInfo.AdapterMapXmlInfo;
                    Common.MySql.UpdateXmlInfo(xmlInfo, adapterconfig, adaptermap, SvrIP, resp.DevType, resp.DevID, resp.UnitID);
                }
                // Virtual auxiliaries are initialised before successStartStep is sent to the
                // parent.
                InitListChlVirtualAux(GetStartChl(cmd), true);
                SendMsgToParent(cmd, resp, NetEvent.type.successStartStep, resp.Result, GetStartChl(cmd), GetStartStep(cmd), GetStartParent(cmd), xmlInfo);
                if (ifanyreset)
                {
                    // Rewrites the barcode file from every channel of the device, not only the
                    // started ones. The cleared barcodes therefore replace the stored values.
                    List<Common.Channel> listchls = LookForChls((Common.DevType.type)resp.DevType, resp.DevID);
                    List<Common.BarcodeDefine> list = new List<Common.BarcodeDefine>();
                    for (int i = 0; i < listchls.Count; ++i)
                    {
                        Common.BarcodeDefine mod = new Common.BarcodeDefine();
                        mod.DevType = resp.DevType;
                        mod.DevID = resp.DevID;
                        mod.UnitID = listchls[i].UnitID;
                        mod.ChlID = (byte)listchls[i].ChlID;
                        mod.Barcode = listchls[i].Barcode;
                        list.Add(mod);
                    }
                    Common.BarcodeFile.SaveTempBarcode(SvrIP, list);
                }
                LogDebug(string.Format("发送启动测试回应，{0}-{1}-{2} GUID:{3}，result:{4}, Chl-TestID:{5}", (Common.DevType.type)resp.DevType, resp.DevID, resp.UnitID, Common.StrChg.BufToStr16(proto.Guid.ToArray(), false), resp.Result, resettedinfo));
                // StartTestID carries the whole decoded response, so the parent receives the full
                // list of channel test IDs.
                SendMsgToParent(cmd, resp, NetEvent.type.StartTestID, proto, 0, 0, null);
            }
        }
    }
}
