/*
 * Keeps the client's per-device command queue, its channel maps and its combined-device maps.
 * Commands are queued per device uid, and only the head of each queue is on the wire; each
 * response advances that queue through SendNextCmd. A channel-map response rebuilds every lookup
 * for one device: it copies live values over from the old Channel objects, clears the device's
 * maps, then refills them and asks the server for more detail. Sub-device, channel-info and
 * aux-info responses fill in ranges on channels that already exist. Combined-device requests and
 * responses keep _dicCombMap and the parent informed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using BTSCS;
namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        private Dictionary<uint, Dictionary<int, Common.NewCali.CaliChannel>> _dicRealCailChl = new Dictionary<uint, Dictionary<int, Common.NewCali.CaliChannel>>();
        private Dictionary<uint, Dictionary<int, Common.NewCali.CaliXwjBox>> _dicCailXwjBox = new Dictionary<uint, Dictionary<int, Common.NewCali.CaliXwjBox>>();
        /// <summary>
        /// Calibration command queues, keyed first by device uid and then by an int index.
        /// </summary>
        private Dictionary<uint, Dictionary<int, List<CmdToSvr>>> _dicSendCaliCmdList = new Dictionary<uint, Dictionary<int, List<CmdToSvr>>>();
        private Dictionary<uint, Dictionary<int, Common.Cail.CaliChannel>> _dicChlRealCail = new Dictionary<uint, Dictionary<int, Common.Cail.CaliChannel>>();
        private Dictionary<uint, Dictionary<int, Common.Cail.CailBox>> _dicXwjCailBox = new Dictionary<uint, Dictionary<int, Common.Cail.CailBox>>();
        /// <summary>
        /// Guards the additions to and removals from _listChl in OnRespGetChlMap and ClearDevMap.
        /// </summary>
        private object _lockListChl = new object();
        private List<Channel> _listChl = new List<Channel>();
        protected Dictionary<uint, Device> _dicDev = new Dictionary<uint, Device>();
        protected Dictionary<string, Device> _dicAdapterZwj = new Dictionary<string, Device>();
        /// <summary>
        /// Channels of each device in map order, keyed by device uid; ClearDevMap swaps in a new
        /// empty list before each rebuild.
        /// </summary>
        private Dictionary<uint, List<Channel>> _dicChlInDev = new Dictionary<uint, List<Channel>>();
        /// <summary>
        /// Per-device lookup keyed by device uid, then by ValueValidate.MakeUnitChl(unit, channel).
        /// </summary>
        private Dictionary<uint, Dictionary<uint, Channel>> _dicChls = new Dictionary<uint, Dictionary<uint, Channel>>();
        /// <summary>
        /// Per-device lookup by RealChlID, where main and aux channels share one dictionary; a
        /// later entry with the same RealChlID overwrites an earlier one.
        /// </summary>
        private Dictionary<uint, Dictionary<int, ChlBase>> _dicChlReal = new Dictionary<uint, Dictionary<int, ChlBase>>();
        /// <summary>
        /// Cached combined-device maps keyed by combined device id; OnRespDelCombMap removes the
        /// entry after a delete response.
        /// </summary>
        private Dictionary<int, List<CombMap>> _dicCombMap = new Dictionary<int, List<CombMap>>();
        private Dictionary<uint, bool> _dicCailTool = new Dictionary<uint, bool>();
        /// <summary>
        /// Per-device command queue keyed by device uid. Index 0 is the command that is waiting for
        /// a response, and later entries wait until SendNextCmd moves them up.
        /// </summary>
        private Dictionary<uint, List<CmdToSvr>> _dicSendCmdList = new Dictionary<uint, List<CmdToSvr>>();
        private DateTime _timeUserLogin = DateTime.Now;
        private PacketGetPopedomResp.UGroupInfo _currUserGroup = new PacketGetPopedomResp.UGroupInfo();
        private PacketGetPopedomResp.UserInfo _currUserInfo = new PacketGetPopedomResp.UserInfo();
        public SysConfigParam sysConfig = new SysConfigParam();
        private string _dbRoot = string.Empty;
        private string _ndcRoot = string.Empty;
        private List<Tuple<int, DateTime>> _svrFreeDisk = new List<Tuple<int, DateTime>>();
        /// <summary>
        /// Per-key byte buffers of type List&lt;byte&gt;, keyed by string.
        /// </summary>
        private Dictionary<string, List<byte>> _dicPlusSubBuf = new Dictionary<string, List<byte>>();

        public List<Channel> ListAllChl
        {
            get { return _listChl; }
        }

        public Dictionary<uint, bool> dicCailTool
        {
            get { return _dicCailTool; }
        }

        /// <summary>
        /// Counts every queued command across all devices, including each head command that is
        /// still waiting for its reply; for example, queues of 2 and 3 give 5.
        /// </summary>
        public int CmdCount
        {
            get
            {
                int count = 0;
                foreach (var item in _dicSendCmdList)
                {
                    count += item.Value.Count;
                }
                return count;
            }
        }

        public int RtCurveTime
        {
            get { return _rtCurveTime; }
            set { _rtCurveTime = value; }
        }

        public PacketGetPopedomResp.UGroupInfo UserGroup
        {
            get { return _currUserGroup; }
        }

        public PacketGetPopedomResp.UserInfo UserInfo
        {
            get { return _currUserInfo; }
        }

        public string CurrUserName
        {
            get { return UserInfo.UserStr; }
        }

        public bool IsUserLogin
        {
            get { return _isUserLogin; }
        }

        public bool Connected
        {
            get { return base.Connected; }
        }

        public Common.Version.ClientVersion Version
        {
            get { return (Common.Version.ClientVersion)_version; }
        }

        /// <summary>
        /// The base class gets the version as a ushort and the type BTSClient. When either debug
        /// switch in TestSimuIni is on, the client starts out as a logged-in admin user and skips
        /// the login exchange.
        /// </summary>
        public Client(string strIP, object parent, Common.Version.ClientVersion ver = Common.Version.ClientVersion.BTS80, bool bStart = true)
            : base(strIP, DevType.type.BTSClient, parent, (ushort)ver, bStart)
        {
            _version = (ushort)ver;
            if (TestSimuIni.IsBTSClientDebug() || TestSimuIni.IsDeBugMode())
            {
                _isUserLogin = true;
                _currUserGroup.IsAdmin = true;
                _currUserGroup.UserGroup = StrChg.StrToByte("admin");
                _currUserInfo.User = StrChg.StrToByte("admin");
                _currUserInfo.Pwd = StrChg.StrToByte("<password>");
                _currUserInfo.UserGroup = StrChg.StrToByte("admin");
            }
        }

        /// <summary>
        /// True only when the code equals PacketResp.ResultType.Success; the int overload below
        /// does the same check for signed codes.
        /// </summary>
        public static bool ResultSuccess(uint iResult)
        {
            if (iResult == (uint)PacketResp.ResultType.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool ResultSuccess(int iResult)
        {
            if (iResult == (int)PacketResp.ResultType.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the command to the device's queue and sends it at once only when it is the sole
        /// entry, which means the queue was empty. Example: with A already waiting, B is queued and
        /// goes out only after SendNextCmd removes A.
        /// </summary>
        protected void SaveCmd(DevType.type devType, int nDevID, CmdToSvr cmd)
        {
            if (cmd == null)
            {
                LogErr("发送命令为空");
                return;
            }
            // The device uid is built from the type byte and the id; SendNextCmd and GetMap use
            // the same key to find this queue.
            uint uid = ValueValidate.MakeDevUid((byte)devType, nDevID);
            if (!_dicSendCmdList.ContainsKey(uid))
            {
                List<CmdToSvr> list = new List<CmdToSvr>();
                _dicSendCmdList.Add(uid, list);
            }
            _dicSendCmdList[uid].Add(cmd);
            if (_dicSendCmdList[uid].Count == 1)
            {
                _dicSendCmdList[uid][0].SendCmd();
            }
        }

        /// <summary>
        /// Returns the head command when its type is in listCmdType, or null when there is no
        /// queue, it is empty, or the type does not match. On success, the head gets a chance to
        /// send its own next step; it leaves the queue only when it reports that it has none. On
        /// failure it is dropped right away. In both cases the next queued command is sent once the
        /// head is removed.
        /// </summary>
        private CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID, List<CmdToSvr.CmdType> listCmdType, uint iResult)
        {
            CmdToSvr cmd = null;
            uint uid = ValueValidate.MakeDevUid((byte)devType, sDevID);
            if (!_dicSendCmdList.ContainsKey(uid))
            {
                return cmd;
            }
            List<CmdToSvr> listCmd = _dicSendCmdList[uid];
            if (listCmd.Count <= 0)
            {
                return cmd;
            }
            if (listCmd[0] == null)
            {
                LogErr(string.Format("设备{0}-{1}发送队列中首条命令为null", devType, sDevID));
                listCmd.RemoveAt(0);
                return cmd;
            }
            if (listCmdType.Contains(listCmd[0].CurrCmdType))
            {
                cmd = listCmd[0];
                if (ResultSuccess(iResult))
                {
                    // A true result means a multi-step command has sent another packet, so it
                    // stays at the head and waits for that reply.
                    if (!listCmd[0].SendNextCmd())
                    {
                        listCmd.RemoveAt(0);
                        if (listCmd.Count > 0)
                        {
                            listCmd[0].SendCmd();
                        }
                    }
                }
                else
                {
                    listCmd.RemoveAt(0);
                    if (listCmd.Count > 0)
                    {
                        listCmd[0].SendCmd();
                    }
                }
            }
            return cmd;
        }

        /// <summary>
        /// Single-type wrapper around the list overload.
        /// </summary>
        protected CmdToSvr SendNextCmd(DevType.type devType, ushort sDevID, CmdToSvr.CmdType cmdType, uint iResult)
        {
            List<CmdToSvr.CmdType> listCmdType = new List<CmdToSvr.CmdType>();
            listCmdType.Add(cmdType);
            return SendNextCmd(devType, sDevID, listCmdType, iResult);
        }

        /// <summary>
        /// Rebuilds all channel lookups for one device from a map response. Main entries, where
        /// AuxChlMap is 0, become new Channel objects. Aux entries are attached to a main channel
        /// built earlier in the same response. Live values are copied over from the old objects
        /// before ClearDevMap discards them.
        /// </summary>
        private void OnRespGetChlMap(List<byte> data)
        {
            PacketGetMap612Resp pack = new PacketGetMap612Resp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取映射回应解包失败"));
                return;
            }
            Device dev = LookForDev((DevType.type)pack.DevType, pack.DevID);
            if (dev == null)
            {
                LogErr(string.Format("设备{0}-{1}不存在", (DevType.type)pack.DevType, pack.DevID));
                return;
            }
            // Barcode and lock data come from local storage for this server and device, keyed by
            // ValueValidate.MakeUint32(unit, channel), the same key built as chlKey below.
            var dicBarcode = BarcodeFile.LoadTempBarcode(SvrIP, pack.DevType, pack.DevID);
            var dicLock = ChlLock.LoadLockedDic(SvrIP, pack.DevType, pack.DevID);
            int index = 0;
            List<Channel> listChl = new List<Channel>();
            foreach (PacketGetMap612Resp.ChlMap table in pack.ListChlMap)
            {
                if (table.AuxChlMap == 0)
                {
                    Channel chl = new Channel();
                    chl.Dev = dev;
                    chl.SvrIP = SvrIP;
                    chl.DevType = (DevType.type)pack.DevType;
                    chl.DevID = pack.DevID;
                    chl.UnitID = table.SubDevID;
                    chl.ChlID = table.MainChlMap;
                    chl.RealChlID = table.RealChlID;
                    chl.IsOnline = dev.IsOnline;
                    // Index counts main channels only, in response order, so aux entries do not
                    // move it.
                    chl.Index = index++;
                    var chlKey = ValueValidate.MakeUint32((ushort)chl.UnitID, (ushort)chl.ChlID);
                    if (dicBarcode.ContainsKey(chlKey))
                    {
                        chl.Barcode = dicBarcode[chlKey].Item1;
                        chl.StartRemark = dicBarcode[chlKey].Item2;
                        chl.BdmsBarcode = dicBarcode[chlKey].Item3;
                        chl.BatteryMass = dicBarcode[chlKey].Item4;
                    }
                    if (dicLock.ContainsKey(chlKey))
                    {
                        chl.LockInfo = dicLock[chlKey];
                    }
                    // This lookup has to run before ClearDevMap at the end of the method, while
                    // the old channel is still indexed; otherwise the runtime values would be
                    // lost.
                    var oldChl = LookForChl(chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                    if (oldChl != null)
                    {
                        chl.ChgCurrRange = oldChl.ChgCurrRange;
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
                        chl.IsXwjOnline = oldChl.IsXwjOnline;
                    }
                    listChl.Add(chl);
                }
                else
                {
                    // Only channels already built from this response are searched, so an aux entry
                    // that comes before its main entry, or has no main entry, is dropped.
                    var selectList = listChl.Where(c => c.DevType == (DevType.type)pack.DevType && c.DevID == pack.DevID && c.UnitID == table.SubDevID && c.ChlID == table.MainChlMap).ToList();
                    if (selectList.Count > 0)
                    {
                        //辅助通道
                        AuxChl chl = new AuxChl();
                        chl.DevType = (DevType.type)pack.DevType;
                        chl.DevID = pack.DevID;
                        chl.UnitID = table.SubDevID;
                        chl.ChlID = table.MainChlMap;
                        chl.AuxID = table.AuxChlMap;
                        chl.RealChlID = table.RealChlID;
                        chl.ChlType = (ChlType.type)table.ChlType;
                        // Live values come from the previous aux object with the same unit,
                        // channel and aux ids, if it exists.
                        var findAux = LookForAuxChl((DevType.type)pack.DevType, pack.DevID, table.SubDevID, table.MainChlMap, table.AuxChlMap);
                        if (findAux != null)
                        {
                            chl.CycleID = findAux.CycleID;
                            chl.StepID = findAux.StepID;
                            chl.StepType = findAux.StepType;
                            chl.WorkType = findAux.WorkType;
                            chl.TestTime = findAux.TestTime;
                            chl.Volt = findAux.Volt;
                            chl.Temp = findAux.Temp;
                            chl.IR = findAux.IR;
                            chl.Curr = findAux.Curr;
                            chl.DataFlag = findAux.DataFlag;
                            chl.CCap = findAux.CCap;
                            chl.DCap = findAux.DCap;
                            chl.CEng = findAux.CEng;
                            chl.DEng = findAux.DEng;
                            chl.IsXwjOnline = findAux.IsXwjOnline;
                        }
                        selectList[0].ListAuxChl.Add(chl);
                        selectList[0].DicAuxChl[chl.AuxID] = chl;

                    }
                }
            }
            // Clearing happens only after the new objects are built, because the lookups above
            // need the old maps.
            ClearDevMap(pack.DevType, pack.DevID);
            var uid = ValueValidate.MakeDevUid(pack.DevType, pack.DevID);
            foreach (Channel chl in listChl)
            {
                var unitUid = ValueValidate.MakeUnitChl((uint)chl.UnitID, (uint)chl.ChlID);
                _dicChls[uid][unitUid] = chl;
                // Aux channels are also indexed by their RealChlID in the loop below, so real-id
                // lookups reach both kinds.
                _dicChlReal[uid][chl.RealChlID] = chl;
                foreach (AuxChl chlAux in chl.ListAuxChl)
                {
                    _dicChlReal[uid][chlAux.RealChlID] = chlAux;
                }
            }
            lock (_lockListChl)
            {
                _listChl.AddRange(listChl);
            }
            _dicChlInDev[uid].AddRange(listChl);
            SendMsgToParent(null, pack, NetEvent.type.updateChlMap);
            SendGetParal(pack.DevType, pack.DevID);
            // A pending move command waiting on this map must point at the new Channel object,
            // since the old one has just been replaced.
            CmdToSvr cmd = GetLastCmd((DevType.type)pack.DevType, pack.DevID);
            if (cmd != null && cmd is CmdMove)
            {
                if (ResultSuccess(pack.Result))
                {
                    CmdMove move = (CmdMove)cmd;
                    var toChl = LookForChl(move.MoveToChl.DevType, move.MoveToChl.DevID, move.MoveToChl.UnitID, move.MoveToChl.ChlID);
                    if (toChl != null)
                    {
                        move.MoveToChl = toChl;
                        cmd = SendNextCmd((DevType.type)pack.DevType, pack.DevID, CmdToSvr.CmdType.GETMAP, pack.Result);
                    }
                    else
                    {
                        LogErr("拷贝迁移通道后获取新的通道失败");
                        SendMsgToParent(cmd, pack, NetEvent.type.failedMove, pack.Result, 0, 0);
                        // Passing Failed makes SendNextCmd drop the move command instead of
                        // letting it continue.
                        SendNextCmd((DevType.type)pack.DevType, pack.DevID, CmdToSvr.CmdType.GETMAP, (uint)PacketResp.Result.Failed);
                    }
                }
                else
                {
                    SendMsgToParent(cmd, pack, NetEvent.type.failedMove, pack.Result, 0, 0);
                    SendNextCmd((DevType.type)pack.DevType, pack.DevID, CmdToSvr.CmdType.GETMAP, pack.Result);
                }
            }
            // Live channel values are requested only for a device that is online.
            if (dev.IsOnline)
            {
                SendGetChlView((DevType.type)pack.DevType, pack.DevID);
            }
        }

        /// <summary>
        /// Replaces the device's three per-device maps with empty ones and removes its channels
        /// from _listChl under the lock. Entries that are Device objects stay in the list.
        /// </summary>
        private void ClearDevMap(byte btDevType, ushort sDevID)
        {
            var uid = ValueValidate.MakeDevUid(btDevType, sDevID);
            _dicChls.Remove(uid);
            _dicChls.Add(uid, new Dictionary<uint, Channel>());
            _dicChlInDev.Remove(uid);
            _dicChlInDev.Add(uid, new List<Channel>());
            _dicChlReal.Remove(uid);
            _dicChlReal.Add(uid, new Dictionary<int, ChlBase>());
            lock (_lockListChl)
            {
                foreach (var chl in _listChl.Where(c => c.DevType == (DevType.type)btDevType && c.DevID == sDevID && !(c is Device)).ToList())
                {
                    _listChl.Remove(chl);
                }
            }
        }


        /// <summary>
        /// DeviceID takes only the low byte of sDevID.
        /// </summary>
        private void SendGetSubDevID(byte btDevType, ushort sDevID)
        {
            PacketGetSubDevList pack = new PacketGetSubDevList();
            pack.DevType = btDevType;
            pack.DevID = sDevID;
            pack.DeviceID = (byte)sDevID;
            SendCmd(pack);
        }

        /// <summary>
        /// Sends one channel-info request for each sub device listed in the response.
        /// </summary>
        private void OnRespGetSubDevID(List<byte> data)
        {
            PacketGetSubDevListResp pack = new PacketGetSubDevListResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取子设备列表回应解包失败"));
                return;
            }
            foreach (byte subDevID in pack.ListSubDevs)
            {
                SendGetChlInfo(pack.DevType, pack.DevID, subDevID);
            }
        }

        /// <summary>
        /// Plus device types get no channel-info request here.
        /// </summary>
        private void SendGetChlInfo(byte btDevType, ushort sDevID, byte btSubDevID)
        {
            if (DevType.IsPlus(btDevType))
            {
                return;
            }
            PacketGetChlInfo70 pack = new PacketGetChlInfo70();
            pack.DevType = btDevType;
            pack.DevID = sDevID;
            pack.DeviceID = (byte)sDevID;
            pack.SubDevID = btSubDevID;
            pack.UnitID = btSubDevID;
            SendCmd(pack);
        }

        /// <summary>
        /// Updates the ranges of channels that already exist and skips entries that match no
        /// channel. A ChgRange of 0 leaves the charge, discharge and voltage ranges unchanged, but
        /// the step ranges are still replaced.
        /// </summary>
        private void OnRespGetChlInfo(List<byte> data)
        {
            PacketGetChlInfo70Resp pack = new PacketGetChlInfo70Resp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取通道列表回应解包失败"));
                return;
            }
            foreach (PacketGetChlInfo70Resp.ChlInfo chlinfo in pack.ListChlInfo)
            {
                Channel findChl = LookForChl((DevType.type)pack.DevType, pack.DevID, chlinfo.SubDevID, chlinfo.ChlID);
                if (chlinfo != null && findChl != null)
                {
                    if (chlinfo.ChgRange == 0)
                    {
                        LogFile.LogDebug(string.Format("通道{0}电流量程为0", findChl.ToString()));
                    }
                    else
                    {
                        findChl.ChgCurrRange = chlinfo.ChgRange;
                        findChl.DchgCurrRange = chlinfo.DChgRange;
                        findChl.VoltRange = chlinfo.VoltRange;
                    }

                    findChl.ListStepRange.Clear();
                    // Only the first CurrStepRangeCount entries of CurrStepRange are copied.
                    for (int i = 0; i < chlinfo.CurrStepRangeCount; i++)
                    {
                        findChl.ListStepRange.Add(chlinfo.CurrStepRange[i]);
                    }

                }
            }
            SendMsgToParent(null, pack, NetEvent.type.getChlInfo);
        }


        /// <summary>
        /// Packs the type into bits 24–31, the device id into bits 8–23 and the sub device into
        /// bits 0–7. Example: type 3, device 5, sub 2 gives 0x03000502.
        /// </summary>
        uint MakeKey(byte btDevType, ushort sDevID, byte btSubDevID)
        {
            return ((uint)btDevType << 24) + ((uint)sDevID << 8) + btSubDevID;
        }

        /// <summary>
        /// Buffers for aux-info responses that arrive in several frames, keyed by MakeKey(type,
        /// device, unit).
        /// </summary>
        Dictionary<uint, List<byte>> _dicAuxBuf = new Dictionary<uint, List<byte>>();
        /// <summary>
        /// Frame 1 starts a new buffer, and later frames are appended to it; a later frame with no
        /// buffer is logged and dropped. When EndFlag is 2, the whole buffer is decoded and the
        /// ranges are applied. The buffer stays in place until the next frame 1 replaces it.
        /// </summary>
        private void OnRespGetAuxChlInfo(List<byte> data)
        {
            PacketGetAuxChlInfoResp pack = new PacketGetAuxChlInfoResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取通道列表回应解包失败"));
                return;
            }
            var key = MakeKey(pack.DevType, pack.DevID, pack.UnitID);
            if (pack.FrameIndex == 1)
            {
                _dicAuxBuf[key] = new List<byte>();
            }
            else
            {
                if (!_dicAuxBuf.ContainsKey(key))
                {
                    LogErr(string.Format("{0}设备号{1}Buf为null", (DevType.type)pack.DevType, pack.DevID));
                    return;
                }
            }
            _dicAuxBuf[key].AddRange(pack.ListBuf);
            if (pack.EndFlag == 2)
            {
                List<PacketGetAuxChlInfoResp.AuxChlInfo> listAuxChl = pack.DecodeAuxChl(_dicAuxBuf[key].ToArray());
                for (int i = 0; i < listAuxChl.Count; i++)
                {
                    SetAuxChlRange(listAuxChl[i]);
                }
            }


        }
        /// <summary>
        /// Copies the voltage, temperature and IR ranges onto the matching aux channel; an aux
        /// entry with no match is ignored.
        /// </summary>
        private void SetAuxChlRange(PacketGetAuxChlInfoResp.AuxChlInfo auxChl)
        {
            AuxChl findchl = LookForAuxChl((DevType.type)auxChl.DevType, auxChl.DevID, auxChl.SubDevID, auxChl.ChlID, auxChl.AuxChlID);
            if (findchl == null)
            {
                return;
            }
            findchl.VoltRange = auxChl.VoltRange;
            findchl.TempRange = auxChl.TempRange;
            findchl.IrRange = auxChl.IrRange;
        }

        /// <summary>
        /// Asks the server for the combined devices built on the given real device type.
        /// </summary>
        private void SendGetVirDevList(byte btDevType)
        {
            PacketGetAllCombDev pack = new PacketGetAllCombDev();
            pack.DevType = btDevType;
            LogDebug(string.Format("获取设备类型{0}对应的超级映射设备列表", (DevType.type)btDevType));
            SendCmd(pack);
        }

        /// <summary>
        /// Each listed id is registered and announced to the parent as a COMBIN device first. After
        /// that a second pass requests each map, so every device is known before any map response
        /// can come back.
        /// </summary>
        private void OnRespGetVirDevList(List<byte> data)
        {
            PacketGetAllCombDevResp pack = new PacketGetAllCombDevResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取超级映射设备列表回应解包失败"));
                return;
            }
            string strlist = string.Empty;
            foreach (ushort devID in pack.ListDevID)
            {
                // The id is narrowed to a byte here and in the request below.
                AddCombID((byte)devID);
                strlist += devID.ToString() + " ";
                SendMsgToParent(NetEvent.type.updateDev, RealDevType.COMBIN, devID, 0, true, pack.DevType, 0);
            }
            if (pack.ListDevID.Count > 0)
            {
                LogHit(string.Format("获取超级映射设备列表回应,原始设备类型:{0}, 设备号:{1}", (DevType.type)pack.DevType, strlist));
            }
            foreach (ushort devId in pack.ListDevID)
            {
                SendGetCombMap(pack.DevType, (byte)devId);
            }
        }

        /// <summary>
        /// The combined device id is sent both as DevID and as the single entry in ListDevID.
        /// </summary>
        private void SendGetCombMap(byte btRealDevType, ushort sCombDevID)
        {
            PacketGetCombMap pack = new PacketGetCombMap();
            pack.DevID = sCombDevID;
            pack.DevType = btRealDevType;
            pack.ListDevID.Add((byte)sCombDevID);
            LogDebug(string.Format("获取真实设备类型{0},设备号{1}对应的超级映射设备列表", (DevType.type)btRealDevType, sCombDevID));
            SendCmd(pack);
        }

        /// <summary>
        /// Stores the decoded map under the combined device id with SetCombMap, then tells the
        /// parent that channels changed.
        /// </summary>
        private void OnRespGetCombMap(List<byte> data)
        {
            PacketGetCombMapResp pack = new PacketGetCombMapResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取超级映射回应解包失败"));
                return;
            }

            SetCombMap(pack.DevID, pack.ListCombMap);
            LogHit(string.Format("获取超级映射个数:{0}, 设备类型:{1}", pack.ListCombMap.Count, pack.DevType));
            SendMsgToParent(NetEvent.type.updateChlMap, RealDevType.COMBIN, pack.DevID, 0, pack.DevType, 0, 0);
        }


        /// <summary>
        /// Expects a non-empty list, because the first entry supplies the real device type for the
        /// packet.
        /// </summary>
        public void SendSetCombMap(int nCombDevID, List<CombMap> listCombMap)
        {
            PacketSetCombMap pack = new PacketSetCombMap();
            pack.DevType = listCombMap[0].DevType;
            pack.DevID = (ushort)nCombDevID;
            pack.ListCombMap = listCombMap;
            LogHit(string.Format("设置超级映射，设备类型{0},超级设备号{1}", (DevType.type)listCombMap[0].DevType, nCombDevID));
            SendCmd(pack);
        }

        private void OnRespSetCombMap(List<byte> data)
        {
            PacketSetCombMapResp pack = new PacketSetCombMapResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("设置超级映射回应解包失败"));
                return;
            }
            LogHit(string.Format("设置超级映射回应:{0},设备号：{1}，设备类型：{2}", pack.Result, pack.DevID, pack.DevType));
            SendMsgToParent(NetEvent.type.updateDev, RealDevType.COMBIN, pack.DevID, 0, true, pack.DevType, 0);
            // Requests the map again after the set reply, so the local copy matches what the
            // server holds.
            SendGetCombMap(pack.DevType, pack.DevID);
        }

        /// <summary>
        /// Builds the delete request from the locally cached map, so nothing is sent when that
        /// cache is empty. Entries are cloned into the packet rather than shared with the cache.
        /// </summary>
        public void SendDelCombMap(int nCombID)
        {
            List<CombMap> oldMap = LookForCombMap(nCombID);
            if (oldMap.Count <= 0)
            {
                LogHit(string.Format("超级映射设备{0}通道个数为0，不需发送删除命令", nCombID));
                return;
            }
            PacketDelCombMap pack = new PacketDelCombMap();
            pack.DevType = oldMap[0].DevType;
            pack.DevID = (ushort)nCombID;
            foreach (var map in oldMap)
            {
                pack.ListCombMap.Add(map.Clone());
            }
            LogHit(string.Format("删除超级映射，设备类型{0},超级设备号{1}", (DevType.type)oldMap[0].DevType, nCombID));
            SendCmd(pack);

        }

        /// <summary>
        /// Notifies the parent and drops the cached map for the combined device; pack.Result is
        /// logged but not checked before the removal.
        /// </summary>
        private void OnRespDelCombMap(List<byte> data)
        {
            PacketDelCombMapResp pack = new PacketDelCombMapResp();
            if (pack.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("删除超级映射回应解包失败"));
                return;
            }
            LogHit(string.Format("删除超级映射回应:{0},设备号：{1}，设备类型：{2}", pack.Result, pack.DevID, pack.DevType));
            SendMsgToParent(NetEvent.type.DelCombMap, RealDevType.COMBIN, pack.DevID, 0, true, pack.DevType, 0);
            if (_dicCombMap.ContainsKey(pack.DevID))
                _dicCombMap.Remove(pack.DevID);

        }
    }
}
