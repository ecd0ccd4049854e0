/*
 * Handles the extended device protocol for the client. Received response codes are routed by a
 * switch to per-command handlers. Multi-part payloads are rebuilt in a buffer keyed by device
 * type, device ID and extended command. Outgoing protobuf payloads larger than 3996 bytes are cut
 * into numbered chunks before going to SendCmd. Server health flags, disk-space records and the
 * enhanced-heartbeat gate are exposed as properties. Device refresh runs from UpdateDevicePlus to
 * SendGetPlusDevInfo, which sends a get-device-info packet through the same chunking sender.
 */
using BTSPLUS;
using Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 手动成员
        /// <summary>
        /// Returns the element at nIndex times nMult as an int, or 0 when the list is null or
        /// nIndex is past the end. For example, a double list {1.25} with nIndex 0 and nMult 100
        /// gives 125.
        /// </summary>
        private int GetArrData<T>(List<T> listData, int nIndex, int nMult = 1)
        {
            int data = 0;
            if (listData != null && listData.Count - 1 >= nIndex)
            {
                // The element is read as dynamic so that the multiplication binds at runtime to
                // whatever numeric type T is. A T without an int multiply throws at runtime
                // instead of failing to compile.
                dynamic value = listData[nIndex];
                // Convert.ToInt32 of a double rounds half to even, so 2.5 times 1 gives 2. Results
                // outside the int range throw OverflowException.
                data = Convert.ToInt32(value * nMult);
            }
            return data;
        }
        #endregion

        #region 以下为Plus设备新增
        /// <summary>
        /// 是否增强的心跳灯
        /// </summary>
        bool AllowPlusHeartBeat
        {
            get
            {
                // Server versions below 2048 never allow the enhanced heartbeat, whatever the
                // server date is.
                if ((int)SvrVersion < 2048) return false;

                //服务器时间需在2019.9.6之后
                try
                {
                    DateTime BaseData = new DateTime(2019, 9, 6);
                    // The server date must be on or after the base date. The same instant gives
                    // TotalDays 0, which counts as allowed, and any earlier moment gives a
                    // negative value.
                    TimeSpan vTime = SvrData - BaseData;
                    if (vTime.TotalDays >= 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception)
                {
                    // Any exception while computing the difference is treated as not allowed.
                    return false;
                }
            }
        }

        #region 服务器状态获取
        /// <summary>
        /// These four status fields hold raw codes, and SvrEnable treats 0 as normal.
        /// </summary>
        public int SvrDisStatus { get { return _svrDiskStatus; } }

        public int SvrMemoryStatus { get { return _svrMemoryStatus; } }

        public int SvrThreadStatus { get { return _svrThreadStatus; } }

        public int SvrMysqlStatus { get { return _svrMysqlStatus; } }

        /// <summary>
        /// 空间内存线程mysql都正常才算使能
        /// </summary>
        public bool SvrEnable
        {
            get
            {
                // Each check returns early, so any single nonzero status disables the server. True
                // comes back only when all four are exactly zero.
                if (_svrDiskStatus != 0) return false;
                if (_svrMemoryStatus != 0) return false;
                if (_svrThreadStatus != 0) return false;
                if (_svrMysqlStatus != 0) return false;
                return true;
            }
        }
        #endregion
        #endregion

        #region 空间记录
        /// <summary>
        /// The disk record properties below pass values straight through to their fields with no
        /// validation or range checks.
        /// </summary>
        public string DbRoot
        {
            get { return _dbRoot; }
            set { _dbRoot = value; }
        }

        public int DbTotalDisk
        {
            get { return _dbTotalDisk; }
            set { _dbTotalDisk = value; }
        }

        public int DbFreeDisk
        {
            get { return _dbFreeDisk; }
            set { _dbFreeDisk = value; }
        }

        public string NdcRoot
        {
            get { return _ndcRoot; }
            set { _ndcRoot = value; }
        }

        public int NdcTotalDisk
        {
            get { return _ndcTotalDisk; }
            set { _ndcTotalDisk = value; }
        }

        public int NdcFreeDisk
        {
            get { return _ndcFreeDisk; }
            set { _ndcFreeDisk = value; }
        }

        public ulong DiskEnableTime
        {
            get { return _DiskEnableTime; }
            set { _DiskEnableTime = value; }
        }
        #endregion

        /// <summary>
        /// Routes one received response by its command code. Most cases are extended codes, but
        /// three codes from the base BTS command sets are also handled in this switch.
        /// </summary>
        protected void OnRespPlus(ushort sCmd, List<byte> listRecBuf)
        {
            switch (sCmd)
            {
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_GET_DEVICE_INFO:
                    OnPlusRespGetDevInfo(listRecBuf);
                    break;
                case (ushort)BTS.Cmd.CmdR.RT:
                    OnPlusCmdRt(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_START_REMARK_INFO:
                    OnPlusRespSendStartRemarkInfo(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SEND_STEP:
                    OnPlusRespSendStep(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_STEP_DBC:
                    OnPlusRespSetStepDBC(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_START:
                    OnPlusRespSendStart(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_START_CONFIRM:
                    OnPlusRespStartConfirm(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_START_INFO:
                    OnPlusRespStartInfo(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_STOP:
                    OnPlusRespStop(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_CTNUE:
                    OnPlusRespContinue(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_JUMP:
                    OnPlusRespJump(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_CLEAR:
                    OnPlusRespClear(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_GET_VERSION_INFO:
                    OnPlusRespGetVersionInfo(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_MAP:
                    OnPlusRespSetMap(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_PUT_FILE:
                    OnRespPutFile(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_RESET_STEP:
                    OnPlusRespResetStep(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_MOVE:
                    OnPlusRespMove(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_HEART_BEAT:
                    OnPlusRespHeartBeat(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SEND_TFTP:
                    OnRespSendTftpPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_PARALDB:
                    OnRespSetParalDbPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_RESERVE_PAUSE:
                    OnRespReservePausePlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_GET_RESERVE_PAUSE:
                    OnRespGetReservePausePlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_DEVICEID:
                    OnRespSetDevIDPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_RESTART_ZWJ:
                    OnRespRestartZwjPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_LIGHT:
                    OnRespLightPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_TF_CTNUE:
                    OnPlusRespHisContinue(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SEND_TEMP_MAP:
                    OnRespSendTempMapPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_GET_DEV_LIST:
                    OnRespGetDevListPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_ALNORMAL_DEV_INFO:
                    OnRespAbnormalDevStatus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_UPDATEDEVSTATUS:
                    OnRespUpdateDevStatusPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_DELOFFLINEDEV:
                    OnRespDelOfflineDevPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SELECTDEV:
                    OnRespSelectDevPlus(listRecBuf);
                    break;
                case (ushort)BTS.Cmd.CmdMaster.CMD_UPDATE_XWJ_PROGRESS:
                    OnCmdUpdateXwjProgress(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_ALARM:
                    OnRespSetAlarmPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SET_RTC:
                    OnRespSendSetRtcPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SEND_GLOBAL_PRT:
                    OnPlusRespSendGlobalPrt(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_DBC:
                    OnPlusRespSendDBC(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_PLC_STATUS:
                    OnPlcStatusPlus(listRecBuf);
                    break;
                case (ushort)BTSPLUS.Cmd.CmdPlus.RESP_SEARCH_BMS:
                    OnPlusRespSearchBms(listRecBuf);
                    break;
                case (ushort)BTS.Cmd.CmdR.ZWJ_ADAPTER:
                    OnRespGetZwjAdapter(listRecBuf);
                    break;
                default:
                    // Unrecognised codes are only logged in lower-case hex, for example 26 as
                    // 0x1a, and the buffer is dropped.
                    LogErr(string.Format("不识别命令：0x{0:x}", sCmd));
                    break;
            }
        }

        /// <summary>
        /// Collects the chunks of one split response and returns the accumulated bytes so far. The
        /// key joins DevType, DevID and CmdEx, so parallel transfers for different devices or
        /// commands keep separate buffers.
        /// </summary>
        private List<byte> OnSubResp(BTSPLUS.PacketPlusResp resp)
        {
            string strKey = string.Format("{0}-{1}-{2}", resp.DevType, resp.DevID, resp.CmdEx);
            List<byte> bufLst = null;
            // The same list instance is stored and returned for each key. Callers therefore see
            // later chunks appended to the list they already hold.
            if (_dicPlusSubBuf.ContainsKey(strKey))
            {
                bufLst = _dicPlusSubBuf[strKey];
            }
            else
            {
                bufLst = new List<byte>();
                _dicPlusSubBuf[strKey] = bufLst;
            }
            // Chunk index 0 starts a new sequence, so leftover bytes from an earlier or aborted
            // transfer are discarded first. A chunk of 3996 bytes at index 0 followed by one of
            // 100 bytes at index 1 yields 4096 bytes.
            if (resp.SubIndex == 0)
            {
                bufLst.Clear();
            }
            bufLst.AddRange(resp.ProtoBuf);
            return bufLst;
        }

        /// <summary>
        /// Sends a packet and returns false as soon as any underlying SendCmd fails. Payloads of
        /// 3996 bytes or fewer, and packets without a proto, are sent unchanged.
        /// </summary>
        private bool SendPlusCmd(PacketPlus packet)
        {
            if (packet.Proto != null)
            {
                int index = 0;
                int nLen = packet.Proto.SerializedSize;
                if (nLen > 3996)
                {
                    List<PacketPlus> subList = new List<PacketPlus>();
                    // The whole message is serialized once into memory, and each chunk then copies
                    // its slice from that stream.
                    MemoryStream ms = new MemoryStream();
                    packet.Proto.WriteTo(ms);
                    int nCpy = 0;
                    PacketPlus cpyPacket = null;
                    // For nLen 9000 the loop makes chunks of 3996, 3996 and 1008 bytes with
                    // SubIndex 0, 1 and 2.
                    while (nCpy < nLen)
                    {
                        int nSub = 3996;
                        // The >= test makes an exact multiple end cleanly: with nLen 7992 the
                        // second chunk takes the remaining 3996 bytes and no empty chunk follows.
                        if (nSub + nCpy >= nLen)
                        {
                            nSub = nLen - nCpy;
                        }
                        // Each chunk carries the original CmdEx, device type and ID with a null
                        // proto, and its raw slice goes in ProtoBuf. The receiver can then key and
                        // reassemble it the same way OnSubResp does.
                        cpyPacket = new PacketPlus(packet.CmdEx, null);
                        cpyPacket.DevType = packet.DevType;
                        cpyPacket.DevID = packet.DevID;
                        cpyPacket.ProtoBuf = new byte[nSub];
                        cpyPacket.SubIndex = (ushort)(index++);
                        cpyPacket.SubFlagg = PacketPlus.SubFlag.NEXT;
                        // WriteTo leaves the stream position at the end, so each chunk seeks back
                        // to its own offset before reading.
                        ms.Seek(nCpy, SeekOrigin.Begin);
                        ms.Read(cpyPacket.ProtoBuf, 0, nSub);
                        subList.Add(cpyPacket);
                        nCpy += nSub;
                    }
                    // Only the last chunk built is re-flagged END, and every earlier chunk keeps
                    // NEXT.
                    if (cpyPacket != null)
                    {
                        cpyPacket.SubFlagg = PacketPlus.SubFlag.END;
                    }
                    foreach (PacketPlus item in subList)
                    {
                        // Sending stops at the first failure, and the chunks already sent are not
                        // withdrawn.
                        if (!SendCmd(item))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return SendCmd(packet);
                }
            }
            else
            {
                return SendCmd(packet);
            }
        }

        /// <summary>
        /// Device info is requested when the device is online or was not previously known. A known
        /// device that is offline is skipped.
        /// </summary>
        private void UpdateDevicePlus(Common.Device dev, bool bExist)
        {
            if (dev.IsOnline || !bExist)
            {
                SendGetPlusDevInfo(dev.DevType, dev.DevID);
            }
        }

        private void UpdateDevicePlus(byte btDevType, ushort sDevID)
        {
            // The raw byte is cast straight to the device type enum, so values without a named
            // member pass through unchanged.
            SendGetPlusDevInfo((DevType.type)btDevType, sDevID);
        }

        public void SendGetPlusDevInfo(Common.DevType.type devType, ushort sDevID)
        {
            // The request carries the default, empty get-device-info message, and the target
            // device is chosen only by DevType and DevID.
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_DEVICE_INFO, BTSPLUS.TPacketGetDeviceInfo.DefaultInstance);
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            LogDebug(string.Format("设备{0}-{1}发送获取设备信息", devType, sDevID));
            // The boolean result of the send is discarded, so this method gives callers no sign of
            // a failed send.
            SendPlusCmd(packet);
        }
    }
}
