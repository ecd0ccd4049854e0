/*
 * Turns a request to start tests on some channels of one device into start commands, and each
 * command is handed to SaveCmd. SendSingleDevStartStep filters the requested channels, dropping
 * any that are missing, in a state that forbids starting, or locked. It then clears each step's
 * encode buffers and picks a SendStartNN builder by device type. For types ordered before WBC9, it
 * builds one command per unit. For the other types, it makes one call that covers every unit. Each
 * builder fills in the command's header, step data, parallel groups, channel map and barcodes, and
 * it stops at the first failure without saving anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Common;

namespace Network
{
    public partial class Client
    {
        /// <summary>
        /// 发送启动某个设备某几个通道的测试命令
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="listBarcode">启动的通道号列表</param>
        /// <param name="step">工步文件</param>
        private void SendSingleDevStartStep(DevType.type devType, UInt16 sDevID, Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList = null, object parent = null, bool bIsBusIndexMap=false)
        {
            LogHit("整柜启动");
            // The enum is compared by its order, so every type declared before WBC9 takes this
            // per-unit path; WBC9 and later types are sent through the single-call path below.
            if (devType < DevType.type.WBC9)
            {
                List<List<BarcodeDefine>> listBarcodeByUnit = new List<List<BarcodeDefine>>();
                // GroupBy keeps the units in the order they first appear. For example, barcodes
                // with UnitIDs 1, 2, 1 give [unit 1: two barcodes] and then [unit 2: one barcode],
                // so each unit gets its own command.
                foreach (var newtable in from table in listBarcode group table by table.UnitID into newtable select newtable)
                {
                    listBarcodeByUnit.Add(newtable.ToList());
                }
                foreach (List<BarcodeDefine> listBarcodeItem in listBarcodeByUnit)
                {
                    List<Channel> listChl = new List<Channel>();                            //待启动的通道
                    foreach (BarcodeDefine barcode in listBarcodeItem)
                    {
                        Channel ch = LookForChl(devType, sDevID, barcode.UnitID, barcode.ChlID);
                        if (ch != null)
                        {
                            // A channel that fails a check is logged and skipped, but the rest of
                            // the unit can still start. If every channel in a unit is rejected,
                            // that unit sends nothing.
                            if (!WorkType.AllowStart(ch.WorkTypee))
                            {
                                LogErr(string.Format("通道{0}工作状态为:[{1}],不允许启动", ch.ToString(), WorkType.Text(ch.WorkTypee)));
                                continue;
                            }
                            if (ch.Locked)
                            {
                                LogErr(string.Format("通道{0}被锁定，不允许启动", ch.ToString()));
                                continue;
                            }
                            listChl.Add(ch);
                        }
                        else
                        {
                            LogErr(string.Format("通道{0}-{1}-{2}-{3}", devType, sDevID, barcode.UnitID, barcode.ChlID));
                        }
                    }
                    // This runs once for each unit, even when none of its channels survived, so
                    // each unit's encoding starts with empty condition buffers. Here step is
                    // dereferenced without a null check, so callers on this path must supply a
                    // step.
                    foreach (var item in step.ListStep)
                    {
                        item.ListEncodeCndBuf.Clear();
                    }
                    // The builder is chosen by the first accepted channel's own DevType, not by
                    // the devType argument. The whole barcode group for the unit is passed on,
                    // including barcodes whose channel was skipped above.
                    if (listChl.Count > 0)
                    {
                        if (listChl[0].DevType == DevType.type.WBC2)
                        {
                            SendStart76(listChl, step, listBarcodeItem);
                        }
                        else if (listChl[0].DevType == DevType.type.WBC5)
                        {
                            SendStart78(listChl, step, listBarcodeItem);
                        }
                        else if (listChl[0].DevType == DevType.type.WBC6)
                        {
                            SendStart79(listChl, step, listBarcodeItem);
                        }
                        else if (listChl[0].DevType == DevType.type.WBC7)
                        {
                            SendStart80(listChl, step, listBarcodeItem, parent);
                        }
                        else if (listChl[0].DevType == DevType.type.WBC8)
                        {
                            SendStart81(listChl, step, listBarcodeItem, parent);
                        }
                        else
                        {
                            LogErr($"暂不支持设备类型{listChl[0].DevType}");
                        }
                    }
                }
            }
            else
            {
                // All units go into one list here. listChlBarcode is filled in step with listChl,
                // so entry i of each list refers to the same channel, and the barcodes of rejected
                // channels are left out.
                List<Channel> listChl = new List<Channel>();                            //待启动的通道
                List<BarcodeDefine> listChlBarcode = new List<BarcodeDefine>();
                foreach (BarcodeDefine barcode in listBarcode)
                {
                    Channel ch = LookForChl(devType, sDevID, barcode.UnitID, barcode.ChlID);
                    if (ch != null)
                    {
                        if (!WorkType.AllowStart(ch.WorkTypee))
                        {
                            LogErr($"通道{ch.ToString()}工作状态为:[{WorkType.Text(ch.WorkTypee)}],不允许启动");
                            continue;
                        }
                        if (ch.Locked)
                        {
                            LogErr(string.Format("通道{0}被锁定，不允许启动", ch.ToString()));
                            continue;
                        }
                        listChl.Add(ch);
                        listChlBarcode.Add(barcode);
                    }
                    else
                    {
                        LogErr($"通道{devType}-{sDevID}-{barcode.UnitID}-{barcode.ChlID}不存在");
                    }
                }
                if (listChl.Count > 0)
                {
                    // Unlike the per-unit path, step may be null here. The buffers are cleared
                    // only when at least one channel will actually be started.
                    if (step != null)
                    {
                        foreach (var item in step.ListStep)
                        {
                            item.ListEncodeCndBuf.Clear();
                        }
                    }
                    // Dispatch here uses the devType argument. WBC10 and WBC11 share one builder,
                    // and any type for which DevType.IsPlus is true goes to SendStart85.
                    if (devType == DevType.type.WBC9)
                    {
                        SendStart82(listChl, step, listChlBarcode, stepList, parent, bIsBusIndexMap);
                    }
                    else if (devType == DevType.type.WBC10 || devType == DevType.type.WBC11)
                    {
                        SendStart83(listChl, step, listChlBarcode, stepList, parent, bIsBusIndexMap);
                    }
                    else if (DevType.IsPlus(devType))
                    {
                        SendStart85(listChl, step, listChlBarcode, stepList, parent, bIsBusIndexMap);
                    }
                    else
                    {
                        LogErr($"暂不支持设备类型{listChl[0].DevType}");
                    }
                }
                else
                {
                    LogErr("启动的通道个数为0");
                }
            }
        }

        /// <summary>
        /// 发送启动某个设备某几个通道的测试命令
        /// </summary>
        private void SendStart76(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode)
        {
            // GetStartChl reduces the channel list to one 64-bit start value. A result of 0 ends
            // the call quietly, with no log, no parent message and no saved command.
            UInt64 startChl = GetStartChl(listChl);
            if(startChl==0)
            {
                return;
            }

            // Every command field below is taken from listChl[0]. This relies on the caller
            // passing channels from a single device and unit, which the per-unit grouping
            // provides.
            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart76 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }

            // A new GUID is made for every command. It is logged in hex below, so a sent command
            // can be matched to its log entry.
            Guid guid = Guid.NewGuid();
            CmdStart76 cmd = new CmdStart76(this);
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = startChl;
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;

            //设置工步数据
            if (!cmd.SetStep(step, dev))
            {
                LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                return;
            }

            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.ListChl = listChl;
            // Each channel that has parallel partners adds one group with the channel first and
            // its partners after it. For example, channel 1 paralleled with 2 and 3 gives [1, 2,
            // 3]. Channels without partners add no group.
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();
            // startChl is printed in hex through the :X format, so a value of 5 appears as 0x5.
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}-{listChl[0].UnitID}-0x{startChl:X}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            // This is reached only after the start channel, the device lookup and SetStep have all
            // succeeded, and after ListBarcode was set, which must happen before SetBarcodeCmd.
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        /// <summary>
        /// Follows the same sequence as SendStart76 but builds a CmdStart78. Its zero-start early
        /// return, device lookup, SetStep failure path and grouping of parallel channels all behave
        /// the same way.
        /// </summary>
        private void SendStart78(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode)
        {
            UInt64 startChl = GetStartChl(listChl);
            if (startChl == 0)
            {
                return;
            }
            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart78 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }

            Guid guid = Guid.NewGuid();
            CmdStart78 cmd = new CmdStart78(this);
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = startChl;
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;

            //设置工步数据
            if (!cmd.SetStep(step, dev))
            {
                LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                return;
            }

            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.ListChl = listChl;
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}-{listChl[0].UnitID}-0x{startChl:X}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        /// <summary>
        /// Follows the same sequence as SendStart76 but builds a CmdStart79, with the same early
        /// returns and failure notice to the parent.
        /// </summary>
        private void SendStart79(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode)
        {
            UInt64 startChl = GetStartChl(listChl);
            if (startChl == 0)
            {
                return;
            }
            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart79 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }

            Guid guid = Guid.NewGuid();
            CmdStart79 cmd = new CmdStart79(this);
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = startChl;
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;

            //设置工步数据
            if (!cmd.SetStep(step, dev))
            {
                LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                return;
            }

            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;                                   //设置工步文件
            cmd.TestName = step.TestName;
            cmd.ListChl = listChl;
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}-{listChl[0].UnitID}-0x{startChl:X}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        /// <summary>
        /// This builder also stores the caller's parent object on the command. It assigns ListChl
        /// before SetStep rather than after, so the channel list is already on the command while
        /// the steps are encoded.
        /// </summary>
        private void SendStart80(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode, object parent = null)
        {
            UInt64 startChl = GetStartChl(listChl);
            if (startChl == 0)
            {
                return;
            }

            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart80 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }

            Guid guid = Guid.NewGuid();
            CmdStart80 cmd = new CmdStart80(this);
            cmd.Parent = parent;
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = startChl;
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;
            cmd.ListChl = listChl;
            //设置工步数据
            if (!cmd.SetStep(step, dev))
            {
                LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                return;
            }
            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            // This builder copies the step's SN onto the command, which the 76/78/79 builders do
            // not do.
            cmd.SN = step.SN;
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}-{listChl[0].UnitID}-0x{startChl:X}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        /// <summary>
        /// Follows the same sequence as SendStart80 but builds a CmdStart81. Parent and ListChl are
        /// set before encoding, and the SN is copied from the step.
        /// </summary>
        private void SendStart81(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode, object parent = null)
        {
            UInt64 startChl = GetStartChl(listChl);
            if (startChl == 0)
            {
                return;
            }

            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart81 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }

            Guid guid = Guid.NewGuid();
            CmdStart81 cmd = new CmdStart81(this);
            cmd.Parent = parent;
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            cmd.ChannelID = startChl;
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;
            cmd.ListChl = listChl;
            //设置工步数据
            if (!cmd.SetStep(step, dev))
            {
                LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                return;
            }
            cmd.ListBarcode = listBarcode;
            cmd.StepFileName = step.StepFileName;
            cmd.TestName = step.TestName;
            cmd.SN = step.SN;
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}-{listChl[0].UnitID}-0x{startChl:X}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }

        private void SendStart82(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList=null, object parent=null, bool bIsBusIndexMap = false)
        {
            // Sends all the work to PretreatmentStartChl with the type fixed to WBC9, and passes
            // along the optional per-channel step list, the parent and the bus-index flag.
            PretreatmentStartChl(DevType.type.WBC9, listChl, step, listBarcode, stepList,parent, bIsBusIndexMap);
        }

        private void SendStart82Child(List<Channel> listChl, Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList=null, object parent=null, Common.StepStartXmlInfo xmlInfo = null)
        {
            // A non-null stepList switches to per-channel encoding, in which each channel is
            // matched to its own step definition. Otherwise every channel is encoded with the
            // shared step.
            bool bNeedSplitStep = stepList != null;
            List<List<Channel>> listByUnit = SplitByUnit(listChl);
            if (listByUnit.Count<=0)
            {
                LogFile.LogErr("启动的通道个数为0");
                return;
            }
            CmdStart82 cmd = new CmdStart82(this);
            cmd.Parent = parent;
            cmd.XmlInfo = xmlInfo;
            cmd.AllowStartConfirm82 = AllowStartConfirm82;
            cmd.sysConfig = sysConfig;
            foreach (var listChlItem in listByUnit)
            {
                // One StartChl entry is added per unit, carrying that unit's ID and start channel.
                // The cast to uint keeps only the low 32 bits of the 64-bit value. Unlike the
                // older builders, a zero start value does not stop the command here.
                BTSCS.PacketSendStep80.StartChl startChl = new BTSCS.PacketSendStep80.StartChl();
                startChl.btUnitID = listChlItem[0].UnitID;
                startChl.nChlID = (uint)GetStartChl(listChlItem);          //启动的起始通道，如果工作在并联或成组模式下，ChlID大小有要求
                cmd.ListStartChl.Add(startChl);
            }

            // The device is looked up only after ListStartChl has been filled. If the lookup
            // fails, the partly built command is discarded and nothing is saved.
            Device dev = LookForDev(listChl[0].DevType, listChl[0].DevID);
            if (dev == null)
            {
                LogErr($"SendStart82 查找设备{listChl[0].DevType}-{listChl[0].DevID}失败");
                return;
            }
            // The accuracy flag comes from the first channel alone, and it is copied onto the
            // Limit of every step that gets encoded below.
            bool bIs10000Accuracy = listChl[0].Is10000Accuracy;

            SetStartTempMap(cmd, dev, listChl);
            Guid guid = Guid.NewGuid();
            cmd.DevType = (byte)listChl[0].DevType;
            cmd.DevID = (byte)listChl[0].DevID;
            cmd.UnitID = listChl[0].UnitID;
            // The header channel is left at 0 here, because the start channel for each unit
            // travels in ListStartChl instead.
            cmd.ChannelID =0;//启动的起始通道，如果工作在并联或成组模式下，ChlID大小有要求
            cmd.Guid = guid.ToByteArray();
            cmd.CurrRange = listChl[0].ChgParalRange;
            cmd.ListBarcode = listBarcode;
            // Even in split mode, step must be non-null: the file name, the test name,
            // SetSmbusAndDBC and the final log all read from it.
            cmd.StepFileName = step.StepFileName;         //设置工步文件
            cmd.TestName = step.TestName;
            cmd.ListChl = listChl;
            if (!bNeedSplitStep)
            {
                foreach (var item in step.ListStep)
                {
                    item.Limit.Is10000Accuracy = bIs10000Accuracy;
                }
                if (!cmd.SetStep(step, dev))
                {
                    LogErr($"设备{listChl[0].DevType}-{listChl[0].DevID} 设置工步数据包失败");
                    SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                    return;
                }
                cmd.SN = step.SN;
            }
            else
            {
                Step lastStep = null;           //如果有启动时重新计算的引用量就引用上一通道的
                foreach (List<Channel> lst in listByUnit)
                {
                    foreach (Channel chl in lst)
                    {
                        // The lookup key always uses the device ID of the unit's first channel.
                        // For device 3, unit 1 and channel 4, the key is "3-1-4". A result of -1
                        // means that channel has no step definition, so SetChlStep is not called
                        // for it.
                        string sChlNo = $"{ lst[0].DevID}-{chl.UnitID}-{chl.ChlID}";
                        int i = StepDefine.CheckIfChlExist(stepList, sChlNo);
                        if (i != -1)
                        {
                            foreach (var item in stepList[i].ChlStep.ListStep)
                            {
                                item.Limit.Is10000Accuracy = bIs10000Accuracy;
                            }
                            // lastStep holds the first channel that matched, not the one just
                            // before. For every later channel, the first channel's encode buffers
                            // are appended and its first five AllEncodeCndMap entries are copied,
                            // index by index, up to the shorter step list. For example, 6 steps
                            // against 4 steps copies indices 0 to 3.
                            if (lastStep!=null)
                            {
                                for (int j = 0; j < Math.Min(lastStep.ListStep.Count, stepList[i].ChlStep.ListStep.Count); j++)
                                {
                                    stepList[i].ChlStep.ListStep[j].ListEncodeCndBuf.AddRange(lastStep.ListStep[j].ListEncodeCndBuf);
                                    for (int k = 0; k < 5; k++)
                                    {
                                        stepList[i].ChlStep.ListStep[j].AllEncodeCndMap[k] = lastStep.ListStep[j].AllEncodeCndMap[k];
                                    }
                                }
                            }
                            cmd.SetChlStep(stepList[i].ChlStep, chl, dev);
                            // The first matched channel is encoded with its own buffers before it
                            // becomes lastStep. SetStepDefSetting is called only for that first
                            // channel, and if it fails, the whole command is abandoned.
                            if(lastStep==null)
                            {
                                lastStep = stepList[i].ChlStep;
                                if (!cmd.SetStepDefSetting(stepList[i].ChlStep))
                                {
                                    LogFile.LogErr("设置工步数据包失败");
                                    SendMsgToParent(NetEvent.type.EncodeStepFailed, (byte)listChl[0].DevType, listChl[0].DevID, 0, cmd.ErrCode);
                                    return;
                                }
                            }
                        }
                    }
                }
                // The SN is read from stepList[0], so the list must hold at least one entry,
                // whether or not that entry matched a channel.
                cmd.SN = stepList[0].ChlStep.SN;
            }
            foreach (var chl in listChl)
            {
                if (chl.ParallChls.Count > 0)
                {
                    List<Channel> lt = new List<Channel>();
                    lt.Add(chl);
                    lt.AddRange(chl.ParallChls);
                    cmd.ListParalChl.Add(lt);
                }
            }

            //通道对应关系
            cmd.ListMap = GetStartMap(listChl);

            //设置SN码
            cmd.SetBarcodeCmd();

            // This is called after the barcodes have been set and takes the shared step even in
            // split mode. It is the only extra encoding step that the WBC9 path has over the older
            // builders.
            cmd.SetSmbusAndDBC(step);

            // This log leaves out the unit and start channel, because they differ per unit and are
            // carried in ListStartChl.
            LogHit($"发送启动测试命令，{listChl[0].DevType}-{listChl[0].DevID}, 起始工步号:{step.StartStepID},GUID:{StrChg.BufToStr16(cmd.Guid)}");
            SaveCmd(listChl[0].DevType, listChl[0].DevID, cmd);
        }
    }
}
