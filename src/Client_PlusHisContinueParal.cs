/*
 * Builds and sends protobuf "Plus" protocol packets for several channel operations and handles the
 * decoded replies: history data continuation, data migration, heartbeat, TFTP notices, parallel
 * channel setup and reserve pause. Continuation and migration wrap their data in command objects
 * that SaveCmd queues per device. Their replies call SendNextCmd to match and advance that queue.
 * Each reply handler attaches a ParseProto parser to a PacketPlusResp and decodes it, logs and
 * returns when decoding fails, and reports results to the parent through SendMsgToParent. The
 * heartbeat reply updates shared server-status and disk fields and keeps up to 50 free-disk
 * samples, from which GetEnableTime estimates the remaining run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 历史数据接续
        /// <summary>
        /// 历史数据接续
        /// </summary>
        /// <param name="chl">通道</param>
        /// <param name="nTestID">当前通道将填入数据库的ID</param>
        /// <param name="hisChl">需要接续的数据的通道</param>
        /// <param name="nHisTestID">需要接续的数据的测试ID</param>
        /// <param name="esBuf">上位机知道中位机内存状态的信息，当正常接续时此内容为空</param>
        /// <param name="ndcLastDf">最后一条完整数据</param>
        /// <param name="step">测试开始时携带的工步信息</param>
        /// <param name="nMaxSeqID">当前通道最大的序号</param>
        /// <param name="bResumeWorking">测试接续后继续工作</param>
        /// <param name="bTestRecover">是否是恢复测试</param>
        /// <param name="nLogCount">已保存的保护日志的序号</param>
        /// <param name="nFreeCount">闲时数据区当前的包序列号</param>
        /// <param name="nRunIndex">状态数据有效的包序列号</param>
        public uint SendHisContinue(Common.Channel chl, uint nTestID, Common.Channel hisChl, uint nHisTestID, byte[] esBuf, Common.Ndc.NdcFile ndcLastDf, Common.Step step, uint nMaxSeqID, bool bResumeWorking, bool bTestRecover, uint nLogCount, uint nFreeCount, uint nRunIndex, Common.StepStartXmlInfo stepStartXmlInfo = null, Common.BackupParam backupTask = null)
        {
            // 一拖多 中位机为8.3
            if (Common.DevType.Is4SNormal(chl.DevType))
            {
                // Devices for which Is4SNormal is true take the separate 8.3 path and return its
                // result. Everything below runs only for the other device types.
                return SendHisContinue83(chl, nTestID, hisChl, nHisTestID, esBuf, ndcLastDf, step, nMaxSeqID, bResumeWorking, bTestRecover, nLogCount, nFreeCount, nRunIndex, stepStartXmlInfo, backupTask);
            }
            #region 8.5以好的版本发送
            Common.Device dev = LookForDev(chl.DevType, chl.DevID);
            // If the device is unknown, the method returns 0 and queues nothing. Callers therefore
            // receive 0 in place of a packet index.
            if (dev == null)
            {
                LogErr(string.Format("SendHisContinue 查找设备{0}-{1}失败", chl.DevType, chl.DevID));
                return 0;
            }
            #region 构建包
            // oneDf is the snapshot of the last complete record sent to the device. MainData is
            // attached only when ndcLastDf is present. RunInfo and TestInfo are always attached,
            // but RunInfo is empty when there is no record.
            BTSPLUS.TProtoOneDf.Builder oneDf = BTSPLUS.TProtoOneDf.CreateBuilder();
            // 构造主控数据
            BTSPLUS.TProtoMainData.Builder mainData = BTSPLUS.TProtoMainData.CreateBuilder();
            if (ndcLastDf != null)
            {
                // Each value is read in the unit selected by its Common.Unit index. Voltage and
                // current are narrowed to float, and the capacity and energy values are assigned
                // as returned.
                mainData.Voltage = (float)ndcLastDf.Volt(Common.Unit.UnitIndex.eUnitIndex_Volt);
                mainData.Current = (float)ndcLastDf.Curr(Common.Unit.UnitIndex.eUnitIndex_Current);
                mainData.ChgCap = ndcLastDf.CCap(Common.Unit.UnitIndex.eUnitIndex_Capacity);
                mainData.DchgCap = ndcLastDf.DCap(Common.Unit.UnitIndex.eUnitIndex_Capacity);
                mainData.ChgEnergy = ndcLastDf.CEng(Common.Unit.UnitIndex.eUnitIndex_Energy);
                mainData.DchgEnergy = ndcLastDf.DEng(Common.Unit.UnitIndex.eUnitIndex_Energy);
                mainData.TotalCap = ndcLastDf.TotalCap(Common.Unit.UnitIndex.eUnitIndex_Capacity);
                mainData.TotalEng = ndcLastDf.TotalEng(Common.Unit.UnitIndex.eUnitIndex_Energy);
                // StatusSwitchNum carries the caller's nRunIndex, so that status sequence is sent
                // only when a last record exists.
                mainData.StatusSwitchNum = nRunIndex;
                oneDf.MainData = mainData.Build();
            }

            // 构造工步运行数据
            BTSPLUS.TProtoRunInfo.Builder runInfo = BTSPLUS.TProtoRunInfo.CreateBuilder();
            if (ndcLastDf != null)
            {
                runInfo.StepSwitchNum = (uint)ndcLastDf.StepChgCount();                        //工步状态的切换次数
                runInfo.AllRunTime = ndcLastDf.TotalTime();                                 //测试总时间
                // RealTime is the record's action time as whole seconds since 1970-01-01 00:00.
                // For example, an ATime of 1970-01-02 00:00 gives 86400.
                runInfo.RealTime = Common.BTS.ToUInt32((ndcLastDf.ATime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);                        //动作实时时间
                runInfo.CycleNo = ndcLastDf.CycleID();                                      //当前执行的循环号
                runInfo.RunStepCnt = ndcLastDf.StepIndex();                                 //工步执行次数
                // Sub-step IDs are copied in order, and the first 0 ends the list. For example,
                // IDs 3, 5, 0, 7 produce the list [3, 5].
                for (int i = 0; i < ndcLastDf.SubStepCount(); i++)                         //执行的子步号
                {
                    uint stepID = ndcLastDf.SubStepID(i);
                    if (stepID == 0)
                    {
                        break;
                    }
                    runInfo.StepNoList.Add(stepID);
                }
                // The record's step type is converted to the protocol enum by its numeric value.
                runInfo.StepType = (BTSPLUS.TStepType)(int)ndcLastDf.StepType();            //当前工步类型
                runInfo.StepRunTime = ndcLastDf.TestTime();                                 //当前工步执行的时间
            }
            // RunInfo is set outside the null check, so a message without a last record still
            // carries an empty run-info block.
            oneDf.RunInfo = runInfo.Build();

            // 测试运行情况
            BTSPLUS.TProtoTestInfo.Builder testInfo = BTSPLUS.TProtoTestInfo.CreateBuilder();
            // DataSerial tells the device the channel's current highest sequence number. It is
            // sent whether or not a last record exists.
            testInfo.DataSerial = nMaxSeqID;
            oneDf.TestInfo = testInfo.Build();
            // 保护状态日志
            //当“恢复测试”时存在;当为“历史数据接续”时此项都为0
            if (bTestRecover && nLogCount != 0)
            {
                // A log entry is added only when recovering and nLogCount is non-zero. With either
                // condition false, LogDataList stays empty.
                BTSPLUS.TProtoLogData.Builder logData = BTSPLUS.TProtoLogData.CreateBuilder();
                logData.LogSerial = nLogCount;
                oneDf.LogDataList.Add(logData.Build());
            }

            // 闲时数据区
            //当“恢复测试”时存在;当为“历史数据接续”时此项都为0
            if (bTestRecover && nFreeCount != 0)
            {
                // The free-time data entry follows the same rule: it is added only when recovering
                // and nFreeCount is non-zero.
                BTSPLUS.TProtoFreeData.Builder freeData = BTSPLUS.TProtoFreeData.CreateBuilder();
                freeData.DataSerial = nFreeCount;
                oneDf.FreeDataList.Add(freeData.Build());
            }
            // A fresh GUID is made for each request. Its bytes go on the command and, as hex, into
            // the start log line.
            Guid guid = Guid.NewGuid();
            CmdHisContinue cmd = new CmdHisContinue(this, (byte)chl.DevType, chl.DevID);

            // The clear flag is set only for a plain continuation, not a recovery, on a channel
            // whose work type is not eNormal.
            if (!bTestRecover && chl.WorkTypee != Common.WorkType.type.eNormal)
            {
                cmd.SetClearFlag();
            }
            // ContinueType is assigned only when both the device and this server support custom
            // continuation. Otherwise it keeps its default. Within the supported case, recovery
            // takes precedence over bResumeWorking, which picks continue; if neither is set, the
            // channel stops.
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
                cmd.ContinueType = BTSPLUS.TResumType.eResum;
                LogHit("恢复测试接续");
            }
            else if (bResumeWorking)
            {
                cmd.ContinueType = BTSPLUS.TResumType.eContinue;
                LogHit("历史数据接续后通道恢复原来的工作状态");
            }
            else
            {
                cmd.ContinueType = BTSPLUS.TResumType.eStop;
                LogHit("历史数据接续后通道状态恢复停止");
            }
            // The fields below carry the continuation request: source channel and test ID, GUID,
            // step, device memory state, the snapshot built above, the new test ID and the system
            // configuration.
            cmd.XmlInfo = stepStartXmlInfo;                                        // 中位机配置参数
            cmd.BackupTask = backupTask;
            cmd.ChlID = (uint)chl.ChlID;
            cmd.HisContinueChl = hisChl;                                               // 需要接续的通道
            cmd.HisContinueTestID = nHisTestID;                                   // 需要接续的数据的测试ID
            cmd.Guid = guid.ToByteArray();
            cmd.Step = step;
            cmd.EsBuf = esBuf;
            cmd.LastDf = oneDf;
            cmd.TestID = nTestID;
            cmd.sysConfig = sysConfig;
            // SetCmds is called only after every property above has been assigned.
            cmd.SetCmds();
            string hitHis = string.Format("开始历史数据接续，{0}, 测试ID:{1},GUID:{2},数据序号:{3},工步序号:{4},状态序号:{5},日志序号{6},闲时数据序号:{7}",
                 chl.ToString(), nTestID, Common.StrChg.BufToStr16(cmd.Guid, false), ndcLastDf == null ? (object)0 : ndcLastDf.SeqID(true), ndcLastDf == null ? (object)0 : ndcLastDf.StepIndex(), nRunIndex, nLogCount, nFreeCount);
            LogHit(hitHis);
            // The command is queued under the device's type and ID. Its GlobalPacketIndex is
            // returned, so callers can relate later events to this request.
            SaveCmd(chl.DevType, chl.DevID, cmd);

            return cmd.GlobalPacketIndex;
            #endregion
            #endregion
        }

        /// <summary>
        /// Handles the continuation reply, which is decoded with the TRespESFileInfo parser.
        /// SendNextCmd is called with the HisContinue type before the result is checked, so the
        /// queue advances on both success and failure. Only a failure is reported further, as
        /// failedHisContinue, together with the matched command.
        /// </summary>
        private void OnPlusRespHisContinue(List<byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespESFileInfo.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("历史数据接续回应解包失败"));
                return;
            }
            List<CmdToSvr.CmdType> listCmdType = new List<CmdToSvr.CmdType>();
            listCmdType.Add(CmdToSvr.CmdType.HisContinue);
            CmdToSvr cmdFound = SendNextCmd((Common.DevType.type)packet.DevType, packet.DevID, listCmdType, packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}历史数据接续回应:{2}", (Common.DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                base.SendMsgToParent(cmdFound, packet, NetEvent.type.failedHisContinue, null, null, null, null, null);
                return;
            }
        }
        #endregion

        #region 迁移数据
        /// <summary>
        /// 迁移数据
        /// </summary>
        private void SendMoveChlPlus(Common.Channel chlMoveFrom, Common.Channel chlMoveTo, bool bMoveAux)
        {
            // The migration command is addressed to the destination device. Its XML configuration
            // is read from MySQL using the source channel's server IP, device, unit and channel,
            // with the last two arguments passed as 0.
            CmdMovePlus cmd = new CmdMovePlus(this, chlMoveFrom, chlMoveTo, (byte)chlMoveTo.DevType, (ushort)chlMoveTo.DevID);
            cmd.XmlInfo = Common.MySql.GetXmlInfoFromSql(chlMoveFrom.SvrIP, (byte)chlMoveFrom.DevType, (ushort)chlMoveFrom.DevID, chlMoveFrom.UnitID, chlMoveFrom.ChlID, 0, 0);
            cmd.IsMoveAux = bMoveAux;
            // Each migration gets its own GUID, stored as a byte array on the command.
            Guid guid = Guid.NewGuid();
            cmd.Guid = guid.ToByteArray();
            cmd.sysConfig = sysConfig;
            // The command is queued under the destination device, the same device that the command
            // addresses.
            SaveCmd(chlMoveTo.DevType, chlMoveTo.DevID, cmd);
        }

        /// <summary>
        /// The migration reply may answer either a FormatEs or an UpgradeMove command, so both
        /// types are offered to SendNextCmd. On failure, a parent event is raised only when the
        /// matched command is an UpgradeMove. That command is cast to CmdUpgradeMovePlus to report
        /// its destination channel and index. Every other failure is only logged.
        /// </summary>
        private void OnPlusRespMove(List<byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespMove.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("迁移回应解包失败"));
                return;
            }
            List<CmdToSvr.CmdType> listCmdType = new List<CmdToSvr.CmdType>();
            listCmdType.Add(CmdToSvr.CmdType.FormatEs);
            listCmdType.Add(CmdToSvr.CmdType.UpgradeMove);
            CmdToSvr cmdFound = SendNextCmd((Common.DevType.type)packet.DevType, packet.DevID, listCmdType, packet.ResultEx);
            if (!ResultSuccess(packet.ResultEx))
            {
                LogErr(string.Format("{0}-{1}迁移回应:{2}", (Common.DevType.type)packet.DevType, packet.DevID, packet.ResultStr));
                if (cmdFound != null && cmdFound.CurrCmdType == CmdToSvr.CmdType.UpgradeMove)
                {
                    base.SendMsgToParent(cmdFound, packet, NetEvent.type.failedUpgradeMove, packet.ResultEx, (ulong)((CmdUpgradeMovePlus)cmdFound).MoveToChl.ChlID, ((CmdUpgradeMovePlus)cmdFound).ChlIndex, null, null);
                }
            }
        }
        #endregion

        #region 心跳包
        /// <summary>
        /// Sends a heartbeat whose counter is the current _heartIndex, then increments the field,
        /// so consecutive heartbeats carry 0, 1, 2 and so on from its starting value.
        /// </summary>
        private void SendCmdHeartBeatPlus()
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.HEART_BEAT, BTSPLUS.TPacketClientHeart.DefaultInstance);
            // The message is built from the default instance's builder and then replaces the
            // packet's proto before sending.
            BTSPLUS.TPacketClientHeart.Builder heart = ((BTSPLUS.TPacketClientHeart)packet.Proto).ToBuilder();
            heart.Counter = _heartIndex++;
            packet.Proto = heart.Build();
            SendPlusCmd(packet);
        }
        /// <summary>
        /// Handles the heartbeat reply. Each server status flag is logged only when it differs from
        /// the stored value and is then stored. The NDC free-disk size is compared with the
        /// previous heartbeat's value, because _ndcFreeDisk is overwritten only later in this
        /// method.
        /// </summary>
        private void OnPlusRespHeartBeat(List<byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespClientHeart.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("心跳回应解包失败"));
                return;
            }
            BTSPLUS.TRespClientHeart proto = (BTSPLUS.TRespClientHeart)packet.Proto;

            if (_svrDiskStatus != proto.DiskStatus)
            {
                LogHit(string.Format("服务器磁盘空间不足状态:{0}", proto.DiskStatus));
            }
            _svrDiskStatus = proto.DiskStatus;
            if (_svrMemoryStatus != proto.MemoryStatus)
            {
                LogHit(string.Format("服务器内存不足状态:{0}", proto.MemoryStatus));
            }
            _svrMemoryStatus = proto.MemoryStatus;
            if (_svrThreadStatus != proto.ThreadStatus)
            {
                LogHit(string.Format("服务器繁忙状态:{0}", proto.ThreadStatus));
            }
            _svrThreadStatus = proto.ThreadStatus;
            // MysqlStatus is compared here but stored only after the disk block, so this
            // comparison still uses the value from the previous heartbeat.
            if (_svrMysqlStatus != proto.MysqlStatus)
            {
                LogHit(string.Format("服务器数据库异常状态:{0}", proto.MysqlStatus));
            }

            // Free space fell since the last heartbeat, so this reading is recorded with its time
            // as a sample for the rate estimate.
            if (proto.NdcRootFreeDisk < _ndcFreeDisk)
            {
                Common.LogFile.LogHit(string.Format("服务器磁盘空闲大小:{0}M,减少{1}M", proto.NdcRootFreeDisk, _ndcFreeDisk - proto.NdcRootFreeDisk));
                _svrFreeDisk.Add(new Tuple<int, DateTime>(proto.NdcRootFreeDisk, DateTime.Now));

                // The target is the free space left above a 5% reserve of the total. For example,
                // 1000 MB free of 10000 MB total gives 1000 − 500 = 500 MB to consume.
                double enableTime = GetEnableTime(_svrFreeDisk, proto.NdcRootFreeDisk - proto.NdcRootTotalDisk * 0.05);
                // A zero estimate means there are too few samples or no usable rate, so nothing is
                // logged. Otherwise the estimate is printed in seconds below one hour, in hours
                // below one day, and in days beyond that.
                if ((int)enableTime != 0)
                {
                    if (enableTime < 3600)
                    {
                        Common.LogFile.LogHit(string.Format("预计可运行{0:f0}秒", enableTime));
                    }
                    else if (enableTime < 3600 * 24)
                    {
                        Common.LogFile.LogHit(string.Format("预计可运行{0:f0}小时", enableTime / 3600));
                    }
                    else
                    {
                        Common.LogFile.LogHit(string.Format("预计可运行{0:f0}天", enableTime / 3600 / 24));
                    }
                }
                // The stored estimate is reset to 0 when it is negative or at least ten years
                // (3650 days × 86400 s).
                _DiskEnableTime = (ulong)enableTime;
                if (_DiskEnableTime >= 3650 * 24 * 3600 || enableTime < 0)
                {
                    _DiskEnableTime = 0;
                }
            }
            else if (proto.NdcRootFreeDisk > _ndcFreeDisk)
            {
                // Growth is not logged when the previous value is 0.
                if (_ndcFreeDisk != 0)
                {
                    Common.LogFile.LogHit(string.Format("服务器磁盘释放部分空间,原空闲大小:{0}M,现空闲大小:{1}M", _ndcFreeDisk, proto.NdcRootFreeDisk));
                }
                // A rise of 100 MB or more clears the sample history, so later rates are measured
                // only from readings taken after the space was freed.
                if (proto.NdcRootFreeDisk - _ndcFreeDisk >= 100)
                {
                    _svrFreeDisk.Clear();
                }
            }
            _svrMysqlStatus = proto.MysqlStatus;
            #region 扩展存储及数据路径
            // The paths and disk sizes are overwritten on every heartbeat. _ndcFreeDisk set here
            // becomes the baseline for the next comparison.
            _dbRoot = proto.DbRoot;                         //扩展存储路径
            _dbFreeDisk = proto.DbRootFreeDisk;             //扩展存储剩余空间
            _dbTotalDisk = proto.DbRootTotalDisk;           //扩展存储总空间

            _ndcRoot = proto.NdcRoot;                        //ndc存储路径
            _ndcFreeDisk = proto.NdcRootFreeDisk;            //ndc剩余空间
            _ndcTotalDisk = proto.NdcRootTotalDisk;         //ndc总空间
            #endregion

            // The parent receives two notifications: a general service-status event, then the
            // heartbeat reply together with its decoded proto.
            SendMsgToParent(NetEvent.type.ServiceStatus);

            base.SendMsgToParent((CmdToSvr)null, packet, NetEvent.type.ClientHeartBeatResp, proto, null, null, null, null);

            // The oldest samples are trimmed to keep at most 50. This runs after the estimate, so
            // GetEnableTime can see 51 samples.
            while (_svrFreeDisk.Count > 50)
            {
                _svrFreeDisk.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns 0 until 20 samples exist. It pairs each of the first ten samples with the sample
        /// ten from the end at the same offset. For each pair it takes the MB lost per second and
        /// converts dTotal into seconds, then averages the results. Example: with 20 samples,
        /// sample 0 at 2000 MB and sample 10 at 1900 MB taken 1000 s later give 0.1 MB/s; with
        /// dTotal = 500 that pair estimates 5000 s.
        /// </summary>
        private double GetEnableTime(List<Tuple<int, DateTime>> listFreeDisk, double dTotal)
        {
            if (listFreeDisk.Count < 20)
            {
                return 0;
            }
            List<double> listSpeed = new List<double>();
            for (int i = 0; i < 10; i++)
            {
                double speed = (listFreeDisk[i].Item1 - listFreeDisk[listFreeDisk.Count - 10 + i].Item1) / (listFreeDisk[listFreeDisk.Count - 10 + i].Item2 - listFreeDisk[i].Item2).TotalSeconds;
                // A negative rate means space grew between the two samples, so that pair gives no
                // remaining time and is left out of the average. With no pair left there is no
                // estimate.
                if (speed < 0)
                {
                    continue;
                }
                double dtime = dTotal / speed;
                listSpeed.Add(dtime);
            }
            return listSpeed.Count > 0 ? listSpeed.Average() : 0;
        }
        #endregion

        #region 升级相关
        /// <summary>
        /// 通知中位机开启/关闭TFTP服务器
        /// 以协议包的形式发送
        /// </summary>
        public void SendTftpPlus(Common.DevType.type devType, ushort sDevID, Common.FtpUpgradeType.UpgradeType tftpUpgradeType, string strFileName, int nPort)
        {
            // Tells the device to serve or fetch a file over TFTP. The upgrade type is sent as its
            // numeric value, the file name as UTF-8 bytes, and the port as an unsigned number.
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SEND_TFTP, BTSPLUS.TPacketTftpFile.DefaultInstance);
            BTSPLUS.TPacketTftpFile.Builder proto = ((BTSPLUS.TPacketTftpFile)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            proto.FileType = (uint)tftpUpgradeType;
            proto.FileName = Google.ProtocolBuffers.ByteString.CopyFromUtf8(strFileName);
            proto.TftpPort = (uint)nPort;
            packet.Proto = proto.Build();
            LogHit(string.Format("设备{0}-{1}发送TFTP指令,type:{2}({3}),port:{4},tftpPath:{5}", devType, sDevID, tftpUpgradeType, (int)tftpUpgradeType, nPort, strFileName));
            SendCmd(packet);
        }

        /// <summary>
        /// The TFTP reply is logged at debug level with its result. Whatever that result is, the
        /// parent is notified with SetTftp only when the file type is Zwj or Xwj.
        /// </summary>
        private void OnRespSendTftpPlus(List<byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespTftpFile.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送TFTP指令回应解包失败"));
                return;
            }
            BTSPLUS.TRespTftpFile proto = (BTSPLUS.TRespTftpFile)packet.Proto;
            LogDebug(string.Format("发送TFTP指令回应，{0}-{1}，result:{2},type:{3}", (Common.DevType.type)packet.DevType, packet.DevID, packet.ResultEx, proto.FileType));
            if (proto.FileType == (uint)Common.FtpUpgradeType.UpgradeType.Zwj || proto.FileType == (uint)Common.FtpUpgradeType.UpgradeType.Xwj)
            {
                base.SendMsgToParent(null, packet, NetEvent.type.SetTftp, null, null, null, null, null);
            }
        }
        #endregion

        #region 设置并联
        /// <summary>
        /// 设置并联协议包
        /// </summary>
        private void SendSetParalDBPlus(List<Common.Channel> listChl, bool bSet)
        {
            // The first channel in listChl supplies the device address and becomes the main
            // channel, and the remaining channels are the parallel ones. The list must hold at
            // least one channel, because indexing [0] on an empty list throws. Operation 1 sets
            // the parallel group and 2 releases it.
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.SET_PARALDB, BTSPLUS.TPacketParallel.DefaultInstance);
            BTSPLUS.TPacketParallel.Builder proto = ((BTSPLUS.TPacketParallel)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;
            if (bSet)
            {
                proto.Operation = 1;
            }
            else
            {
                proto.Operation = 2;
            }
            BTSPLUS.TParallelMap.Builder parallel = BTSPLUS.TParallelMap.CreateBuilder();
            // chlID is only a display string for the log, joined with "、", for example "3、4、5".
            string chlID = string.Empty;
            for (int i = 0; i < listChl.Count; i++)
            {
                Common.Channel chl = listChl[i];
                if (i == 0)
                {
                    parallel.MainCh = (uint)chl.ChlID;
                }
                else
                {
                    parallel.ParallelChList.Add((uint)chl.ChlID);
                }
                if (!string.IsNullOrWhiteSpace(chlID))
                {
                    chlID += "、";
                }
                chlID += chl.ChlID.ToString();
            }
            proto.Parallel = parallel.Build();
            packet.Proto = proto.Build();
            if (bSet)
            {
                LogHit(string.Format("设备{0}-{1}通道{2}设置并联", listChl[0].DevType, listChl[0].DevID, chlID));
            }
            else
            {
                LogHit(string.Format("设备{0}-{1}通道{2}解除并联", listChl[0].DevType, listChl[0].DevID, chlID));
            }
            SendCmd(packet);
        }
        /// <summary>
        /// 接收并联协议回应
        /// </summary>
        private void OnRespSetParalDbPlus(List<byte> data)
        {
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespParallel.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送设置并联指令回应解包失败"));
                return;
            }
            BTSPLUS.TRespParallel proto = (BTSPLUS.TRespParallel)packet.Proto;
            if (ResultSuccess(packet.ResultEx))
            {
                string chlID = string.Empty;
                // If the main channel cannot be found, no links change, but the success log and
                // the SetParal event still follow.
                Common.Channel mainChl = LookForChl((Common.DevType.type)packet.DevType, packet.DevID, 0, (int)proto.Parallel.MainCh);
                if (mainChl != null)
                {
                    foreach (Common.Channel chl in mainChl.ParallChls)
                    {
                        chl.ParallMainChl = null;
                    }
                    mainChl.ParallChls.Clear();
                    chlID += proto.Parallel.MainCh.ToString();
                    foreach (uint no in proto.Parallel.ParallelChList)
                    {
                        chlID += "、" + no.ToString();
                        Common.Channel parallChl = LookForChl((Common.DevType.type)packet.DevType, packet.DevID, 0, (int)no);
                        if (parallChl != null && proto.Operation == 1)                    //设置并联
                        {
                            parallChl.ParallMainChl = mainChl;
                            mainChl.ParallChls.Add(parallChl);
                        }
                    }
                }

                if (proto.Operation == 1)
                {
                    LogHit(string.Format("设备{0}-{1}通道{2}设置并联成功", packet.DevType, packet.DevID, chlID));
                }
                else
                {
                    LogHit(string.Format("设备{0}-{1}通道{2}解除并联成功", packet.DevType, packet.DevID, chlID));
                }
                base.SendMsgToParent(null, packet, NetEvent.type.SetParal, null, null, null, null, null);
            }
            else
            {
                LogErr(string.Format("发送设置并联指令回应失败:{0}", packet.ResultStr));
            }
            if (proto.Operation == 1)
            {
                base.SendMsgToParent(null, packet, NetEvent.type.SetParalToDb, packet.ResultEx, 0, (int)proto.Parallel.MainCh, null, null);
            }
            else
            {
                base.SendMsgToParent(null, packet, NetEvent.type.DelParalToDb, packet.ResultEx, 0, (int)proto.Parallel.MainCh, null, null);
            }
        }
        #endregion

        #region 预约暂停
        /// <summary>
        /// 设置预约暂停
        /// </summary>
        /// <param name="listChl">通道号</param>
        /// <param name="reservePause">预约暂停参数(工步号、循环号、预置时间到、超时时间)</param>
        /// <param name="action">设置或取消预约暂停</param>
        private void SendReservePausePlus(List<Common.Channel> listChl, Common.ReservePause reservePause, Common.ReservePause.Action action)
        {
            // Every channel in listChl goes into one packet addressed to the first channel's
            // device. Only the first step/cycle entry of the reservation is sent. The timeout is
            // added only when HaveTimeOut is set, and the preset-time flag becomes 1 when PreTime
            // is set.
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.RESERVE_PAUSE, BTSPLUS.TPacketReserveSet.DefaultInstance);
            BTSPLUS.TPacketReserveSet.Builder proto = ((BTSPLUS.TPacketReserveSet)packet.Proto).ToBuilder();
            packet.DevType = (byte)listChl[0].DevType;
            packet.DevID = listChl[0].DevID;
            string strChlIDs = string.Empty;
            foreach (Common.Channel chl in listChl)
            {
                proto.ChNoList.Add((uint)chl.ChlID);
                if (!string.IsNullOrWhiteSpace(strChlIDs))
                {
                    strChlIDs += ",";
                }
                strChlIDs += chl.ChlID.ToString();
            }
            if (reservePause.ListReserveStepOrCycle.Count > 0)
            {
                Common.ReservePause.ReservePauseStepOrCycle pause = reservePause.ListReserveStepOrCycle[0];
                BTSPLUS.TProtoStepReserve.Builder step = BTSPLUS.TProtoStepReserve.CreateBuilder();
                step.StepNo = pause.StepID;
                step.CycleNo = pause.CycleID;
                proto.StepReserve = step.Build();
            }
            if (reservePause.HaveTimeOut)
            {
                proto.TimeOut = reservePause.TimeOut;
            }
            if (reservePause.PreTime)
            {
                proto.IsPresetTimeReserve = 1;
            }
            // eSet maps to Operation 1, and any other action is sent as a cancel with Operation 2.
            if (action == Common.ReservePause.Action.eSet)
            {
                proto.Operation = 1;
                LogHit(string.Format("通道{0}设置预约暂停", strChlIDs));
            }
            else
            {
                proto.Operation = 2;
                LogHit(string.Format("通道{0}取消预约暂停", strChlIDs));
            }
            packet.Proto = proto.Build();
            SendCmd(packet);
        }

        /// <summary>
        /// 接收设置预约暂停回应
        /// </summary>
        private void OnRespReservePausePlus(List<byte> data)
        {
            // The reserve-pause reply is always logged at debug level. Only a failure result is
            // passed on to the parent as failedReservePause.
            BTSPLUS.PacketPlusResp packet = new BTSPLUS.PacketPlusResp(0, null);
            packet.ParseProto += BTSPLUS.TRespReserveSet.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("发送预约暂停指令回应解包失败"));
                return;
            }
            BTSPLUS.TRespReserveSet proto = (BTSPLUS.TRespReserveSet)packet.Proto;
            LogDebug(string.Format("发送预约暂停指令回应，{0}-{1}，result:{2},Operation:{3}", (Common.DevType.type)packet.DevType, packet.DevID, packet.ResultEx, proto.Operation));
            if (!ResultSuccess(packet.ResultEx))
            {
                base.SendMsgToParent(null, packet, NetEvent.type.failedReservePause, null, null, null, null, null);
            }
        }

        /// <summary>
        /// 查询预约暂停
        /// </summary>
        private void SendGetReservePausePlus(Common.Channel chl)
        {
            // Queries the reserve-pause setting of a single channel, addressed by that channel's
            // device type and ID.
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_RESERVE_PAUSE, BTSPLUS.TPacketReserveGet.DefaultInstance);
            BTSPLUS.TPacketReserveGet.Builder proto = ((BTSPLUS.TPacketReserveGet)packet.Proto).ToBuilder();
            packet.DevType = (byte)chl.DevType;
            packet.DevID = chl.DevID;
            proto.ChNo = (uint)chl.ChlID;
            packet.Proto = proto.Build();
            LogHit(string.Format("通道{0}获取预约暂停信息", chl.ToString()));
            SendCmd(packet);
        }
        #endregion

    }
}
