/*
 * Builds history-data continuation and upgrade-move commands for one channel and queues them per
 * device. It also turns the continuation reply into a stored test ID, cleared channel barcode
 * fields and a step forward in that device's queue. The calibration part keeps two caches keyed by
 * ValueValidate.MakeDevUid: box objects by box key and channel objects by device-wide channel
 * index, both created on first lookup. Calibration commands wait in a queue per device and box
 * whose first entry is in flight; SaveCmd starts it, SendNextCmd advances it on a reply and
 * ResendCaliCmd retries or drops it on timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Common;
using Common.Ndc;
using Common.NewCali;
using NewCali = Common.NewCali;
using BTSCS;
using NetworkBase;


namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// Returns the queued command's GlobalPacketIndex, or 0 when the device is not found or the
        /// step data cannot be encoded. hisChl.TestID is written after the device check but before
        /// SetStep, so an encoding failure still leaves it changed.
        /// </summary>
        public uint SendHisContinue83(Channel chl, uint nTestID, Channel hisChl, uint nHisTestID,
                                         byte[] esBuf, NdcFile ndcLastDf, Step step, uint nMaxSeqID, bool bResumeWorking,
                                         bool bTestRecover, uint nLogCount, uint nFreeCount, uint nRunIndex, StepStartXmlInfo stepStartXmlInfo = null, BackupParam backupTask = null)
        {
            Device dev = LookForDev(chl.DevType, chl.DevID);
            if (null == dev)
            {
                LogErr(string.Format("SendHisContinue83 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return 0;
            }

            hisChl.TestID = nHisTestID;//老数据要历史通道测试ID
            //下传3种参数供中位机进行识别

            CmdHisContinue83 hisContinueCmd = new CmdHisContinue83(this, chl, hisChl, ndcLastDf, nMaxSeqID);
            // The channel status reset goes out before the continuation command. It is skipped for
            // a test recovery and for a channel whose work type is WorkingRecord.
            if (!bTestRecover && chl.WorkTypee != WorkType.type.WorkingRecord)
            {   //在发送历时数据接续之前，先重置通道工作状态
                SendResetChlStatus(new List<Channel> { chl }, true);
            }
            // ContinueType is chosen only when both the device and this server allow custom
            // continuation; otherwise the constructor's value is kept and only a log line is
            // written. Test recovery takes precedence over bResumeWorking. With both true, the
            // command carries RecoverTest plus the run index, log count and free count; with
            // neither, it carries RecoverStopStatus.
            if (!dev.EnableHisContinueCustom)
            {
                LogHit("中位机版本历史数据接续不支持配置状态是恢复还是停止");
            }
            else if (!AllowHisContinueCustom)
            {
                LogHit("服务器版本历史数据接续不支持配置状态是恢复还是停止");
            }
            else if (bTestRecover)
            {
                hisContinueCmd.RunIndex = nRunIndex;
                hisContinueCmd.LogCount = nLogCount;
                hisContinueCmd.FreeCount = nFreeCount;
                hisContinueCmd.ContinueType = BTSCS.PacketSpecialContinue.Type.RecoverTest;
                LogHit("恢复测试接续");
            }
            else if (bResumeWorking)
            {
                hisContinueCmd.ContinueType = BTSCS.PacketSpecialContinue.Type.RecoverWorkStatus;
                LogHit("历史数据接续后通道恢复原来的工作状态");
            }
            else
            {
                hisContinueCmd.ContinueType = BTSCS.PacketSpecialContinue.Type.RecoverStopStatus;
                LogHit("历史数据接续后通道状态恢复停止");
            }

            // A new GUID is made for every call and is logged in hex just before queuing.
            System.Guid guid = System.Guid.NewGuid();
            hisContinueCmd.DevType = (byte)chl.DevType;
            hisContinueCmd.DevID = (byte)chl.DevID;
            hisContinueCmd.UnitID = chl.UnitID;
            // GetStartChl runs here on a temporary one-channel list and again below on ListChl;
            // both calls pass true for the continuation case.
            hisContinueCmd.ChannelID = GetStartChl(new List<Channel> { chl }, true/*是历史数据接续*/);

            hisContinueCmd.Guid = guid.ToByteArray();
            hisContinueCmd.CurrRange = (float)chl.ChgCurrRange;
            hisContinueCmd.XmlInfo = stepStartXmlInfo;
            hisContinueCmd.BackupTask = backupTask;
            hisContinueCmd.StepFileName = step.StepFileName;
            hisContinueCmd.TestName = step.TestName;

            // The channel's accuracy flag is written into every step item's limit before SetStep
            // encodes them. This changes the caller's Step object, so the flag stays set on it
            // after the call returns.
            bool bIs10000Accuracy = chl.Is10000Accuracy;
            foreach (StepItem item in step.ListStep)
            {
                item.Limit.Is10000Accuracy = bIs10000Accuracy;
            }


            hisContinueCmd.SN = step.SN;
            hisContinueCmd.ListChl.Add(chl);
            // The start channel ID is narrowed from ulong to uint to fit the packet structure.
            ulong startChlID = GetStartChl(hisContinueCmd.ListChl, true/*是历史数据接续*/);
            BTSCS.PacketSendStep80.StartChl info = new BTSCS.PacketSendStep80.StartChl();
            info.btUnitID = chl.UnitID;
            info.nChlID = (uint)startChlID;
            hisContinueCmd.ListStartChl.Add(info);


            // On an encoding failure, the parent gets an EncodeStepFailed event carrying the
            // command's ErrCode, and nothing is queued.
            if (!hisContinueCmd.SetStep(step, dev))
            {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", chl.DevType, chl.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed,
                    (byte)chl.DevType, chl.DevID, 0,
                        hisContinueCmd.ErrCode, null, null, null, null);
                return 0;
            }

            hisContinueCmd.SetEsFile(esBuf);
            // Parallel channels are added as one group: the main channel first, followed by its
            // ParallChls in list order.
            if (chl.ParallChls.Count > 0)
            {
                List<Channel> paralChls = new List<Channel>();
                paralChls.Add(chl);
                paralChls.AddRange(chl.ParallChls);
                hisContinueCmd.ListParalChl.Add(paralChls);
            }

            // SetStartTempMap is given ListChl, which must already hold the channel added above;
            // SetSmbusAndDBC takes the same step that SetStep encoded.
            SetStartTempMap(hisContinueCmd, dev, hisContinueCmd.ListChl);
            hisContinueCmd.SetBarcodeCmd();
            hisContinueCmd.SetSmbusAndDBC(step);
            LogHit(string.Format("发送历史数据接续命令，{0}-{1},GUID:{2}", chl.DevType, chl.DevID, StrChg.BufToStr16(hisContinueCmd.Guid)));
            // The command is queued through the device-level SaveCmd overload, not through the
            // calibration queue further down.
            SaveCmd(chl.DevType, chl.DevID, hisContinueCmd);
            return hisContinueCmd.GlobalPacketIndex;
        }

        /// <summary>
        /// Handles the continuation reply. A decode failure only logs and returns, so SendNextCmd
        /// is not called for that reply. Otherwise the device's current command is updated on
        /// success or reported with failedHisContinue on failure, and SendNextCmd then runs with
        /// the hisContinue type and the reply's result.
        /// </summary>
        void OnRespHisContinue(List<byte> data)
        {
            PacketProtoResp packetResp = new PacketProtoResp(0);
            // The parser delegate is attached before Decode so that Proto comes back as a
            // ProtocHisContinueMapResp; the cast below relies on this.
            packetResp.ParseProto += ProtocHisContinueMapResp.ParseFrom;

            if (packetResp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("启动指令回应解包失败"));
                return;
            }

            BTSCS.ProtocHisContinueMapResp protocHisContinueMapResp = (BTSCS.ProtocHisContinueMapResp)packetResp.Proto;

            LogHit(string.Format("发送历史数据接续指令回应，{0}-{1} TestID:{2}，result:{3}", (Common.DevType.type)packetResp.DevType,
                packetResp.DevID, protocHisContinueMapResp.TestID, packetResp.Result));
            // The current command is fetched before the result is checked because both branches
            // test its type.
            CmdToSvr cmd = GetLastCmd((Common.DevType.type)packetResp.DevType, (ushort)packetResp.DevID);
            // Success handling happens only when the current command is a CmdHisContinue83; any
            // other command is left untouched, but SendNextCmd still runs.
            if (ResultSuccess((int)packetResp.Result))
            {
                if (cmd is CmdHisContinue83)
                {
                    bool bTempBarcode = false;
                    CmdHisContinue83 c = (CmdHisContinue83)cmd;
                    // The test ID assigned by the reply is stored on the command.
                    c.TestID = (uint)protocHisContinueMapResp.TestID;//
                    //为了处理历史数据接续之后的条码重复问题，将历史通道的条码复制过来，记得置为空，不然会重复记录条码。
                    Channel chl = LookForChl(c.Chl.DevType, c.Chl.DevID, c.Chl.UnitID, c.Chl.ChlID);

                    // The flag is set when any one of the four fields is non-blank; for example, a
                    // channel with only a remark set still counts. All four fields and TestID are
                    // then cleared on the channel whether or not the flag is set.
                    if (!((string.IsNullOrWhiteSpace(chl.Barcode)) && (string.IsNullOrWhiteSpace(chl.StartRemark))
                                       && (string.IsNullOrWhiteSpace(chl.BatteryMass)) && (string.IsNullOrWhiteSpace(chl.BdmsBarcode))))
                    {
                        //条码不为空处理
                        bTempBarcode = true;
                    }
                    chl.Barcode = "";
                    chl.StartRemark = "";
                    chl.BdmsBarcode = "";
                    chl.BatteryMass = "";
                    chl.TestID = 0;

                    // When the flag was set, one BarcodeDefine per channel of the device is saved
                    // with BarcodeFile.SaveTempBarcode under SvrIP. Each entry carries only the
                    // device and channel IDs and the Barcode field.
                    if (bTempBarcode)
                    {
                        List<Channel> listChl = LookForChls((Common.DevType.type)packetResp.DevType, packetResp.DevID);
                        List<BarcodeDefine> listBc = new List<BarcodeDefine>();
                        for (int i = 0; i < listChl.Count; i++)
                        {
                            BarcodeDefine bc = new BarcodeDefine();
                            bc.DevType = packetResp.DevType;
                            bc.DevID = packetResp.DevID;
                            bc.UnitID = listChl[i].UnitID;
                            bc.ChlID = listChl[i].ChlID;
                            bc.Barcode = listChl[i].Barcode;
                            listBc.Add(bc);
                        }
                        BarcodeFile.SaveTempBarcode(SvrIP, listBc);
                    }

                }
            }
            else
            {
                // A failure is reported to the parent only for a continuation command; the queue
                // still advances below.
                if (cmd is CmdHisContinue83)
                    base.SendMsgToParent(cmd, packetResp, NetEvent.type.failedHisContinue);
            }

            // Called for both success and failure, passing the reply's Result.
            SendNextCmd((Common.DevType.type)packetResp.DevType, (ushort)packetResp.DevID, CmdToSvr.CmdType.hisContinue, (uint)packetResp.Result);
        }
        /// <summary>
        /// Builds and queues an upgrade-move command that carries a test from chlMoveFrom onto
        /// chlMoveTo. The current range and accuracy come from the source channel; device, unit,
        /// channel list, barcode fields and start channel come from the target. ChannelID is fixed
        /// at 0. Nothing is returned, so a missing device or an encoding failure shows only in the
        /// log and the EncodeStepFailed event.
        /// </summary>
        public void SendUpgradeMove(Channel chlMoveFrom, Channel chlMoveTo, Step step,int nChlIndex, byte[] guid,StepStartXmlInfo xmlInfo = null)
        {
            // Plus devices take a separate path. The guid is not passed to it.
            if(Common.DevType.IsPlus(chlMoveTo.DevType))
            {
                SendUpgradeMovePlus(chlMoveFrom, chlMoveTo, step, nChlIndex, xmlInfo);
                return;
            }
            
            CmdUpgradeMove83 upgradeMoveCmd = new CmdUpgradeMove83(this, chlMoveFrom, chlMoveTo);
            // The caller's GUID is used as given, whereas the continuation command makes its own.
            upgradeMoveCmd.Guid = guid;
            upgradeMoveCmd.XmlInfo = xmlInfo;
            upgradeMoveCmd.ChlIndex = nChlIndex;
            upgradeMoveCmd.sysConfig = sysConfig;

            upgradeMoveCmd.DevType = (byte)chlMoveTo.DevType;
            upgradeMoveCmd.DevID = (byte)chlMoveTo.DevID;
            upgradeMoveCmd.UnitID = chlMoveTo.UnitID;
            upgradeMoveCmd.ChannelID = 0;
            upgradeMoveCmd.CurrRange = (float)chlMoveFrom.ChgCurrRange;
            upgradeMoveCmd.StepFileName = step.StepFileName;
            upgradeMoveCmd.TestName = step.TestName;

            // The accuracy flag is copied into the step items before the device lookup, so the
            // caller's step is changed even when the method then returns on a missing device.
            bool bIs10000Accuracy = chlMoveFrom.Is10000Accuracy;
            foreach (StepItem item in step.ListStep)
            {
                item.Limit.Is10000Accuracy = bIs10000Accuracy;
            }
            Device dev = LookForDev(chlMoveTo.DevType, chlMoveTo.DevID);
            if (null == dev)
            {
                LogErr(string.Format("SendStart82 查找设备{0}-{1}失败", chlMoveTo.DevType, chlMoveTo.DevID));
                return;
            }
            upgradeMoveCmd.SN = step.SN;
            upgradeMoveCmd.StepFileName = step.StepFileName;
            upgradeMoveCmd.TestName = step.TestName;
            // ListChl is replaced by a one-element list holding the target channel; GetStartChl
            // and GetStartMap below both use it.
            upgradeMoveCmd.ListChl = new List<Channel> { chlMoveTo };

            // A single barcode entry takes the barcode, battery mass and BDMS barcode from the
            // target channel and the remark from the step.
            BarcodeDefine bc = new BarcodeDefine();
            bc.UnitID = chlMoveTo.UnitID;
            bc.ChlID = chlMoveTo.ChlID;
            bc.Barcode = chlMoveTo.Barcode;
            bc.Remark = step.Remark;
            bc.BatteryMass = chlMoveTo.BatteryMass;
            bc.BdmsBarcode = chlMoveTo.BdmsBarcode;
            upgradeMoveCmd.ListBarcode.Add(bc);

            // Passing false marks this as a normal start, not a history-data continuation.
            ulong startChlID = GetStartChl(upgradeMoveCmd.ListChl, false);
            BTSCS.PacketSendStep80.StartChl info = new BTSCS.PacketSendStep80.StartChl();
            info.btUnitID = chlMoveTo.UnitID;
            info.nChlID = (uint)startChlID;
            upgradeMoveCmd.ListStartChl.Add(info);

            if (!upgradeMoveCmd.SetStep(step, dev))
            {
                LogErr(string.Format("设备{0}-{1} 设置工步数据包失败", chlMoveTo.DevType, chlMoveTo.DevID));
                SendMsgToParent(NetEvent.type.EncodeStepFailed,
                    (byte)chlMoveTo.DevType, chlMoveTo.DevID, 0, 
                        upgradeMoveCmd.ErrCode, null, null, null, null);
                return;
            }

            // The channel map is built only after SetStep has succeeded.
            upgradeMoveCmd.ListMap = GetStartMap(upgradeMoveCmd.ListChl);

            upgradeMoveCmd.SetBarcodeCmd();
            upgradeMoveCmd.SetSmbusAndDBC(step);
            LogHit(string.Format("发送升级迁移命令，{0}-{1}, 起始工步号:{2},GUID:{3}",
                chlMoveTo.DevType, chlMoveTo.DevID, step.StartStepID, StrChg.BufToStr16(upgradeMoveCmd.Guid)));

            SaveCmd(chlMoveTo.DevType, chlMoveTo.DevID, upgradeMoveCmd);
        }

        #region 校准命令
        /// <summary>
        /// 清除校准信息
        /// </summary>
        public void ClearCaliBoxChlInfo()
        {
            // Dropping both caches makes the next lookups create new box and channel objects. The
            // calibration command queues in _dicSendCaliCmdList are not touched.
            _dicRealCailChl.Clear();
            _dicCailXwjBox.Clear();
        }
        /// <summary>
        /// 查找校准箱
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjID">箱位机序号(0序)</param>
        /// <returns></returns>
        public NewCali.CaliXwjBox LookForCaliXwjBox(DevType.type devType, ushort sDevID, int nXwjID)
        {
            // Returns the cached box for the device and box key, creating it on first use. The box
            // object is given nXwjID - 1, so key 3 builds a box with 2; the index-based
            // LookForCaliChl derives the key as channel index / 8 + 1. A missing device yields
            // null, and any exception is logged and also yields null.
            try
            {
                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicCailXwjBox.ContainsKey(nUid))
                {
                    _dicCailXwjBox[nUid] = new Dictionary<int, NewCali.CaliXwjBox>();
                }
                if (!_dicCailXwjBox[nUid].ContainsKey(nXwjID))
                {
                    Device dev = LookForDev(devType, sDevID);
                    if (null == dev)
                    {
                        return null;
                    }
                    // The entry is stored only after the device was found, so a later call for the
                    // same key tries the device lookup again; the empty per-device dictionary
                    // stays in place.
                    _dicCailXwjBox[nUid][nXwjID] = new NewCali.CaliXwjBox(dev, nXwjID - 1);
                }
                return _dicCailXwjBox[nUid][nXwjID];
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 查找 校准通道根据通道在下位机上的序号
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nChlRealIndex">校准装置上通道序号(0序)</param>
        /// <returns></returns>
        public NewCali.CaliChannel LookForCaliChl(DevType.type devType,
            ushort sDevID, int nChlRealIndex)
        {
            try
            {
                // Channels are cached by device-wide index. Building a missing channel first
                // fetches or builds its box, so this lookup can also fill the box cache.
                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicRealCailChl.ContainsKey(nUid))
                {
                    _dicRealCailChl[nUid] = new Dictionary<int, NewCali.CaliChannel>();
                }
                if (!_dicRealCailChl[nUid].ContainsKey(nChlRealIndex))
                {
                    // Integer division maps a device-wide channel index to its 1-based box key,
                    // eight channels per box. For example, index 19 gives box key 3. A missing box
                    // makes the whole lookup return null, and no channel entry is cached in that case.
                    NewCali.CaliXwjBox box = LookForCaliXwjBox(devType, sDevID, nChlRealIndex / 8 + 1);
                    if (null == box)
                    {
                        return null;
                    }
                    // The CaliChannel is given the device-wide index, which is the same key the
                    // box-based overload computes.
                    _dicRealCailChl[nUid][nChlRealIndex] = new NewCali.CaliChannel(box, nChlRealIndex);
                }
                return _dicRealCailChl[nUid][nChlRealIndex];
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 查找校准通道
        /// </summary>
        /// <param name="box">校准箱对象</param>
        /// <param name="nChlIndex">通道号0序</param>
        /// <returns></returns>
        public NewCali.CaliChannel LookForCaliChl(NewCali.CaliXwjBox box,
            int nChlIndex)
        {
            try
            {
                // This overload needs no device lookup because the box is passed in; a null box
                // throws inside the try and ends in a logged null.
                uint nUid = ValueValidate.MakeDevUid((byte)(box.DevType), box.DevID);
                if (!_dicRealCailChl.ContainsKey(nUid))
                {
                    _dicRealCailChl[nUid] = new Dictionary<int, NewCali.CaliChannel>();
                }
                // Converts the box-local index to the device-wide key at eight channels per box:
                // XwjIndex 2 and nChlIndex 3 give 19, so both overloads share one cache entry per
                // device-wide index.
                int nChlRealIndex = box.XwjIndex * 8 + nChlIndex;
                if (!_dicRealCailChl[nUid].ContainsKey(nChlRealIndex))
                {
                    _dicRealCailChl[nUid][nChlRealIndex] = new NewCali.CaliChannel(box, nChlRealIndex);
                }
                return _dicRealCailChl[nUid][nChlRealIndex];
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 查找所有校准箱
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <returns></returns>
        public List<NewCali.CaliXwjBox> LookForAllXwjBox(DevType.type devType, ushort sDevID)
        {
            try
            {
                // Returns a new list of only the boxes already created for the device, ordered by
                // XwjID. An unknown device gives an empty list without adding a cache entry, and
                // an exception is logged and also gives an empty list.
                List<NewCali.CaliXwjBox> listXwj = new List<NewCali.CaliXwjBox>();
                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicCailXwjBox.ContainsKey(nUid))
                {
                    return listXwj;
                }
                List<NewCali.CaliXwjBox> listBox = _dicCailXwjBox[nUid].Values.ToList().OrderBy(p => p.XwjID).ToList();
                if ((null != listBox) && (listBox.Count > 0))
                {
                    listXwj.AddRange(listBox);
                }
                return listXwj;
            }
            catch (Exception ex)
            {
                LogNC.LogErr(string.Format("查找所有下位机箱异常:{0}", ex.ToString()));                
                return new List<NewCali.CaliXwjBox>();
            }
        }

        /// <summary>
        /// 查找所有某箱位机上的所有校准通道
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjID">箱位机ID</param>
        /// <returns></returns>
        public List<NewCali.CaliChannel> LookForAllCaliChl(DevType.type devType, ushort sDevID, int nXwjID)
        {
            try
            {
                // Only channels already created through the lookups can appear. The filter uses
                // each channel's own XwjID, not the box key.
                List<NewCali.CaliChannel> listCaliChl = new List<NewCali.CaliChannel>();
                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                // The lookup adds an empty entry for an unknown device as a side effect.
                if (!_dicRealCailChl.ContainsKey(nUid))
                {
                    _dicRealCailChl[nUid] = new Dictionary<int, NewCali.CaliChannel>();
                }
                Dictionary<int, NewCali.CaliChannel> dicChl = _dicRealCailChl[nUid];
                if (dicChl.Count <= 0)
                {
                    return new List<NewCali.CaliChannel>();
                }
                // Channels are sorted by channel ID.
                return dicChl.Values.Where(p => p.XwjID == nXwjID).OrderBy(q => q.ChlID).ToList();
            }
            catch (Exception ex)
            {
                LogNC.LogErr(string.Format("查找所有校准通道异常:{0}", ex.ToString()));
                return new List<NewCali.CaliChannel>();
            }
        }
        /// <summary>
        /// 保存校准命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="nDevID"></param>
        /// <param name="nXwjID"></param>
        /// <param name="cmd"></param>
        protected void SaveCmd(DevType.type devType, int nDevID, int nXwjID, CmdToSvr cmd)
        {
            try
            {
                // Appends cmd to the queue for this device and box. The queue's first entry is the
                // command in flight, so SendCmd is called only when the new command is the sole
                // entry. A command queued behind others waits until SendNextCmd or ResendCaliCmd
                // removes the head and starts it. A null cmd is logged and not queued.
                if (null == cmd)
                {
                    LogNC.LogErr("发送命令为空");
                    return;
                }
                uint nUid = ValueValidate.MakeDevUid((byte)devType, nDevID);
                if(!_dicSendCaliCmdList.ContainsKey(nUid))
                {
                    _dicSendCaliCmdList[nUid] = new Dictionary<int, List<CmdToSvr>>();
                }
                if (!_dicSendCaliCmdList[nUid].ContainsKey(nXwjID))
                {
                    _dicSendCaliCmdList[nUid][nXwjID] = new List<CmdToSvr>();
                }
                _dicSendCaliCmdList[nUid][nXwjID].Add(cmd);
                // For example, with two commands already queued, a third one makes Count 3 and is
                // not sent here.
                if (_dicSendCaliCmdList[nUid][nXwjID].Count == 1)
                {
                    _dicSendCaliCmdList[nUid][nXwjID][0].SendCmd();
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 发送下一条命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjID"></param>
        /// <param name="listCmdType">要清除的命令类型</param>
        /// <returns></returns>
        private CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID, int nXwjID,
            List<CmdToSvr.CmdType> listCmdType, uint iResult)
        {
            try
            {
                // Acts on a reply for the head of one device and box queue. If the head's
                // CurrCmdType is not in listCmdType, nothing changes and null is returned.
                // Otherwise the head is returned: on success it may send its own next part through
                // its SendNextCmd, and only when that returns false is it removed and the
                // following command started. On failure it is removed and the next one is started
                // at once.
                CmdToSvr nextCmd = null;
                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicSendCaliCmdList.ContainsKey(nUid))
                {
                    return nextCmd;
                }
                if (!_dicSendCaliCmdList[nUid].ContainsKey(nXwjID))
                {
                    return nextCmd;
                }
                List<CmdToSvr> cmdLst = _dicSendCaliCmdList[nUid][nXwjID];
                if (cmdLst.Count <= 0)
                {
                    return nextCmd;
                }
                // A null head is removed and null is returned; this call does not start the entry
                // behind it.
                if (null == cmdLst[0])
                {
                    LogNC.LogErr(string.Format("设备{0}-{1}-{2}发送队列中首条命令为null", devType, sDevID, nXwjID));
                    cmdLst.RemoveAt(0);
                    return nextCmd;
                }
                if (listCmdType.Contains(cmdLst[0].CurrCmdType))
                {
                    nextCmd = cmdLst[0];
                    if (ResultSuccess(iResult))
                    {
                        if (!cmdLst[0].SendNextCmd())
                        {
                            cmdLst.RemoveAt(0);
                            //下发下一条命令
                            if (cmdLst.Count > 0)
                            {
                                cmdLst[0].SendCmd();
                            }
                        }
                    }
                    else
                    {
                        cmdLst.RemoveAt(0);
                        //下发下一条命令
                        if (cmdLst.Count > 0)
                        {
                            cmdLst[0].SendCmd();
                        }
                    }
                }
                return nextCmd;
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 发送下一条命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjID"></param>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        protected CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID, int nXwjID,
            CmdToSvr.CmdType cmdType, uint iResult)
        {
            // Wraps the single command type in a list for the list-based overload.
            List<CmdToSvr.CmdType> listType = new List<CmdToSvr.CmdType>();
            listType.Add(cmdType);
            return SendNextCmd(devType, sDevID, nXwjID, listType, iResult);
        }
        protected void ResendCaliCmd(bool bClear)
        {
            try
            {
                // Scans every device and box queue, looking only at each head. A head older than
                // the IsTimeOut(600) limit is resent while AllowResend(1) permits it; otherwise it
                // is collected for removal, as a null head is. Collected queues lose their head
                // after the scan. With bClear true, the finally block empties every queue even
                // after an exception, including commands just resent or started here.
                List<List<CmdToSvr>> lstRemoveCmd = null;
                foreach (KeyValuePair<uint, Dictionary<int, List<CmdToSvr>>> kvPair
                    in _dicSendCaliCmdList)
                {
                    Dictionary<int, List<CmdToSvr>> dicXwjInfo = kvPair.Value;
                    if (dicXwjInfo.Count <= 0)
                    {
                        continue;
                    }
                    foreach (KeyValuePair<int, List<CmdToSvr>> kv in dicXwjInfo)
                    {
                        List<CmdToSvr> lstCmd = kv.Value;
                        if (lstCmd.Count <= 0)
                        {
                            continue;
                        }
                        CmdToSvr curCmd = lstCmd[0];
                        if (null == curCmd)
                        {
                            LogNC.LogErr(string.Format("{0}-{1}校准指令首条命令为null", kvPair.Key, kv.Key));
                            if (null == lstRemoveCmd)
                            {
                                lstRemoveCmd = new List<List<CmdToSvr>>();
                            }
                            lstRemoveCmd.Add(lstCmd);
                        }
                        else if (curCmd.IsTimeOut(600))
                        {
                            if (curCmd.AllowResend(1))
                            {
                                curCmd.ResendCmd();
                                // AllowResendLog and TimeOutLog receive the box key as a uint for
                                // the log text.
                                LogNC.LogErr(curCmd.AllowResendLog((uint)kv.Key));
                            }
                            else
                            {
                                LogNC.LogErr(curCmd.TimeOutLog((uint)kv.Key));
                                if (null == lstRemoveCmd)
                                {
                                    lstRemoveCmd = new List<List<CmdToSvr>>();
                                }
                                lstRemoveCmd.Add(lstCmd);
                            }
                        }
                    }
                }

                if (null != lstRemoveCmd)
                {
                    // Each collected queue loses only its head, and if entries remain, the new
                    // head is sent at once.
                    for (int i = 0; i < lstRemoveCmd.Count; ++i)
                    {
                        if (lstRemoveCmd[i].Count > 0)
                        {
                            lstRemoveCmd[i].RemoveAt(0);
                        }
                        if (lstRemoveCmd[i].Count > 0)
                        {
                            lstRemoveCmd[i][0].SendCmd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogErr(string.Format("重发数据异常:{0}", ex.ToString()));
            }
            finally
            {
                try
                {
                    if (bClear)
                    {
                        _dicSendCaliCmdList.Clear();
                    }
                }
                catch (Exception ex)
                {
                    LogErr(string.Format("清除命令异常:{0}", ex.ToString()));
                }
            }
        }
        /// <summary>
        /// 取最后一条命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjID"></param>
        /// <returns></returns>
        protected CmdToSvr GetLastCmd(DevType.type devType, ushort sDevID, int nXwjId)
        {
            try
            {
                // Returns the first entry of the device and box queue, which is the command in
                // flight, not the most recently added one. Returns null for an unknown device, an
                // unknown box or an empty queue.
                CmdToSvr lastCmd = null;

                uint nUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicSendCaliCmdList.ContainsKey(nUid))
                {
                    return lastCmd;
                }
                Dictionary<int, List<CmdToSvr>> dicXwjInfo = _dicSendCaliCmdList[nUid];
                if (!dicXwjInfo.ContainsKey(nXwjId))
                {
                    return lastCmd;
                }
                List<CmdToSvr> lstCmd = dicXwjInfo[nXwjId];
                if (lstCmd.Count <= 0)
                {
                    return lastCmd;
                }
                return lstCmd[0];
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 取校准装置母机命令回应信息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <returns></returns>
        private NewCali.CaliCmdReplyMsg GetZwjCaliCmdReplyMsg(DevType.type devType, ushort sDevID)
        {
            try
            {
                // Takes the current command from the device-level GetLastCmd overload and returns
                // its reply object only if that command is a CmdSendCaliZwjMsg; any other command
                // type gives null.
                CmdSendCaliZwjMsg cmd = GetLastCmd(devType, sDevID) as CmdSendCaliZwjMsg;
                if (null == cmd)
                {
                    return null;
                }
                return cmd.CaliCmdReply;
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 取校准装置子机命令回应信息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjId"></param>
        /// <returns></returns>
        private NewCali.CaliCmdReplyMsg GetXwjCaliCmdReplyMsg(DevType.type devType, ushort sDevID, int nXwjId)
        {
            try
            {
                // Same as the master-unit version, but reads the head of the given box's
                // calibration queue and expects a CmdSendCaliXwjMsg.
                CmdSendCaliXwjMsg cmd = GetLastCmd(devType, sDevID, nXwjId) as CmdSendCaliXwjMsg;
                if (null == cmd)
                {
                    return null;
                }
                return cmd.CaliCmdReply;
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 向校准仪母机发送消息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="caliCmdReply"></param>
        /// <param name="listBuf"></param>
        private void SendCaliZwjMsg(DevType.type devType, ushort sDevID, NewCali.CaliCmdReplyMsg caliCmdReply, List<byte> listBuf)
        {
            try
            {
                // The encoded bytes go into the protobuf template the command already holds. Plus
                // devices use BTSPLUS.TPacketCali with device type and ID on the CmdPlus wrapper;
                // other devices use BTSCS.ProtocCali with device type and ID inside the message.
                // Protobuf messages are immutable, so each branch copies the message to a builder
                // and stores the rebuilt message back.
                CmdSendCaliZwjMsg cmd = new CmdSendCaliZwjMsg(this, devType);
                cmd.CaliCmdReply = caliCmdReply;
                if (Common.DevType.IsPlus(devType))
                {
                    BTSPLUS.TPacketCali.Builder b = (cmd.CmdPlus.Proto as BTSPLUS.TPacketCali).ToBuilder();
                    b.Buf = Google.ProtocolBuffers.ByteString.CopyFrom(listBuf.ToArray());
                    cmd.CmdPlus.Proto = b.Build();
                    cmd.CmdPlus.DevType = (byte)devType;
                    cmd.CmdPlus.DevID = sDevID;
                }
                else
                {
                    BTSCS.ProtocCali.Builder b = (cmd.Cmd.Proto as BTSCS.ProtocCali).ToBuilder();
                    b.CaliValue = Google.ProtocolBuffers.ByteString.CopyFrom(listBuf.ToArray());
                    b.DevType = (int)devType;
                    b.DevID = sDevID;
                    cmd.Cmd.Proto = b.Build();
                }
                // The command is queued through the device-level SaveCmd overload, then the raw
                // bytes are logged with the packet types recorded on the reply object.
                SaveCmd(devType, sDevID, cmd);
                LogCaliPacket.LogHit(GetstrPacket(listBuf, (int)caliCmdReply.ZwjPacketType, (int)caliCmdReply.XwjPacketType, 0));
            }
            catch (Exception ex)
            {
                LogNC.LogErr("SendCaliZwjMsg Exception" + ex.ToString());
            }
        }

        private void SendCaliZwjPacket(DevType.type devType, ushort sDevID,
            CaliZWJPacket zwjPack, NewCali.CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                if (null == zwjPack)
                {
                    return;
                }
                // The session counter is advanced before encoding, so the packet and the reply
                // object carry the same new value; the reply also records the device type and ID.
                // A null packet returns before the counter changes.
                ++_cailSessionID;
                List<byte> listBuf = new List<byte>();
                zwjPack.SessionID = _cailSessionID;
                zwjPack.Encode(listBuf);
                caliCmdReply.DevType = devType;
                caliCmdReply.DevID = sDevID;
                caliCmdReply.SessionID = _cailSessionID;
                SendCaliZwjMsg(devType, sDevID, caliCmdReply, listBuf);
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        private void SendCaliZwjPacket(DevType.type devType, ushort sDevID, NewCali.CaliEnum.CaliZwjPacketTypes zwjType,
            NewCali.CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // The packet type is recorded on the reply before the factory call, so it is set
                // even when the factory returns null and nothing is sent.
                caliCmdReply.ZwjPacketType = zwjType;
                CaliZWJPacket pack = CaliCmdPacketFactory.CreatePacketInfo(zwjType);
                SendCaliZwjPacket(devType, sDevID, pack, caliCmdReply);
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 向校准仪母机发送自检消息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="caliCmdReply"></param>
        public void CailZwjCheckWork(DevType.type devType, ushort sDevID,
            NewCali.CaliCmdReplyMsg caliCmdReply)
        {
            SendCaliZwjPacket(devType, sDevID, CaliEnum.CaliZwjPacketTypes.QueryCaliState, caliCmdReply);
        }

        /// <summary>
        /// 向校准母机发送查询校准箱占用情况
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="caliCmdReply"></param>
        public void CailZwjQueryOccupy(DevType.type devType, ushort sDevID,
            NewCali.CaliCmdReplyMsg caliCmdReply)
        {
            SendCaliZwjPacket(devType, sDevID,
                CaliEnum.CaliZwjPacketTypes.QueryCailBoxOccupy, caliCmdReply);
        }

        /// <summary>
        /// 向校准母机发送占用校准箱
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="byOccupy"></param>
        /// <param name="subDevChlID"></param>
        /// <param name="caliCmdReply"></param>
        public void CailZwjOccupy(DevType.type devType, ushort sDevID,
            byte byOccupy, Dictionary<int, byte> subDevChlID,
            NewCali.CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // If the factory does not return a CaliPacketZWJOccupy, nothing is sent and
                // nothing is logged, although the reply object already holds OccupyCailBox.
                caliCmdReply.ZwjPacketType = CaliEnum.CaliZwjPacketTypes.OccupyCailBox;
                CaliPacketZWJOccupy cpOccupy = CaliCmdPacketFactory.CreatePacketInfo(CaliEnum.CaliZwjPacketTypes.OccupyCailBox)
                    as CaliPacketZWJOccupy;
                if (null != cpOccupy)
                {
                    cpOccupy.Occupy = byOccupy;
                    cpOccupy.SubDevChlID = subDevChlID;
                    SendCaliZwjPacket(devType, sDevID, cpOccupy, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr("CailZWJOccupy Exception" + ex.ToString());
            }
        }
        #endregion
    }
}
