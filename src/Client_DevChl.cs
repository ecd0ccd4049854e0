/*
 * Looks up devices, channels and auxiliary channels held by this client, and turns channel lists
 * into 64-bit masks for command packets. Channels are reached through several indexes: _dicChls
 * (device key, then unit/channel key), _dicChlReal (device key, then real channel ID),
 * _dicChlInDev (channels per device) and the flat _listChl. SCS2000 requests go through
 * _dicCombMap instead: each CombMap entry maps a combined unit/channel to a real
 * device/unit/channel. That real channel is looked up again and tagged with the combined IDs, or
 * replaced by an offline placeholder when absent. Most lookups drop InvalidOperationException
 * without logging, log any other exception, and then return null or whatever list they have.
 */
using BTSCS;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region IClient 成员

        #region 查找在线设备.
        /// <summary>
        /// 查找在线设备.
        /// </summary>
        /// <param name="devType"></param>
        /// <returns></returns>
        public List<Common.Device> LookForOnlineDev(DevType.type devType)
        {
            // Returned even if the scan throws, so callers get an empty list rather than an
            // exception; only Common.Device items of ListAllChl whose IsOnline is true are added.
            List<Common.Device> listOnlineDev = new List<Common.Device>();
            try
            {
                // All skips the type filter; any other value also requires the device's DevType to
                // equal devType.
                if (devType == DevType.type.All)
                {
                    //查找所有在线设备
                    foreach (Common.Device dev in ListAllChl.OfType<Common.Device>().Where(table => table.IsOnline).ToList())
                        listOnlineDev.Add(dev);
                }
                else
                {
                    //查找某类设备
                    foreach (Common.Device dev in ListAllChl.OfType<Common.Device>().Where(table => table.IsOnline && table.DevType.Equals(devType)).ToList())
                        listOnlineDev.Add(dev);
                }
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找在线设备异常:{0}", ex.ToString()));
            }

            return listOnlineDev;
        }
        #endregion

        #region 查找一个通道
        /// <summary>
        /// 查找一个通道
        /// 改变该函数也需要同步到PollingPlc().
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="nDevID"></param>
        /// <param name="nUnitID"></param>
        /// <param name="nChlID"></param>
        /// <returns></returns>
        public Channel LookForChl(DevType.type devType, int nDevID, int nUnitID, int nChlID)
        {
            try
            {
                // SCS2000 IDs are combined coordinates, not real ones: the triple is matched
                // against the device's CombMap list and resolved to the real channel it maps to.
                if (devType == DevType.type.SCS2000)//加载通道映射文件.
                {
                    // LookForCombMap already returns the list stored under nDevID; this filter
                    // also requires CombDevID, CombUnitID and CombChlID to match the requested
                    // values.
                    List<BTSCS.CombMap> listCombMap = LookForCombMap(nDevID).Where(table => table.CombDevID == nDevID && table.CombUnitID == nUnitID && table.CombChlID == nChlID).ToList();
                    if (listCombMap.Count <= 0)
                        return null;

                    // If several map entries match, only the first in list order is used.
                    BTSCS.CombMap combMap = listCombMap[0];
                    // Recursive call with the real coordinates and the real device type stored in
                    // the map entry.
                    Channel chl = LookForChl((DevType.type)combMap.DevType, combMap.RealDevID, combMap.RealUnitID, combMap.RealChlID);
                    if (chl == null)
                        chl = GetNullRealChl(combMap);//离线的真实通道信息.
                    else
                    {
                        // For a non-SCS2000 type the recursive call returns the Channel object
                        // held in _dicChls, so these assignments change the stored channel, not a
                        // copy.
                        chl.CombUnitID = (int)combMap.CombUnitID;
                        chl.CombChlID = (int)combMap.CombChlID;
                    }
                    return chl;
                }
                // Outer dictionary key built from the type byte and the device ID; a missing
                // device gives null at the end.
                uint nDevUid = ValueValidate.MakeDevUid((byte)devType, nDevID);
                if (_dicChls.ContainsKey(nDevUid))
                {
                    uint nUnitChlNo;
                    // For Plus device types with a nonzero unit, the inner key is a flat channel
                    // number of eight per unit: unit 3, channel 2 gives 2 + (3 - 1) * 8 = 18. Unit
                    // 0, or any other type, uses MakeUnitChl instead.
                    if (DevType.IsPlus(devType) && nUnitID != 0)
                    { nUnitChlNo = (uint)nChlID + (uint)(nUnitID - 1) * 8; }//uBMS_Plus一个下位一个通道号.
                    else
                    { nUnitChlNo = ValueValidate.MakeUnitChl((uint)nUnitID, (uint)nChlID); }
                    // Both levels must exist; a known device with an unknown unit/channel key
                    // falls through to null.
                    if (_dicChls[nDevUid].ContainsKey(nUnitChlNo))
                    { return _dicChls[nDevUid][nUnitChlNo]; }
                }
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找通道异常:{0}", ex.ToString()));
            }
            return null;
        }
        #endregion

        #region 根据真实通道ID, 查找一个通道.
        /// <summary>
        /// Finds a channel by device type, device ID and real channel ID through _dicChlReal;
        /// returns null unless both the device key and the channel ID are present.
        /// </summary>
        public Common.ChlBase LookForChlByRealChlID(byte btDevType, ushort sDevID, int nRealChlID)
        {
            try
            {
                uint nDevUid = ValueValidate.MakeDevUid(btDevType, sDevID);
                if (_dicChlReal.ContainsKey(nDevUid) && _dicChlReal[nDevUid].ContainsKey(nRealChlID))
                { return _dicChlReal[nDevUid][nRealChlID]; }
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找真实通道异常:{0}", ex.ToString()));
            }

            return null;
        }
        #endregion

        #region 查找通道, 请使用LookForAllChls()替代.
        /// <summary>
        /// For SCS2000 this returns one entry per CombMap entry of the device, in map order, with
        /// offline placeholders where the real channel is missing. For other types it returns the
        /// list stored in _dicChlInDev itself, so changes to the result change that stored list.
        /// </summary>
        public List<Common.Channel> LookForChls(DevType.type devType, ushort sDevID)
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                if (devType == DevType.type.SCS2000)//加载通道映射文件.
                {
                    List<BTSCS.CombMap> listCombMap = LookForCombMap(sDevID);
                    // Iterates a copy of the map list, so the stored list is not enumerated
                    // directly during the recursive lookups.
                    foreach (var combMap in listCombMap.ToList())
                    {
                        Channel channel = LookForChl((DevType.type)combMap.DevType, combMap.RealDevID,
                                                     combMap.RealUnitID, combMap.RealChlID);
                        if (channel != null)
                        {
                            channel.CombUnitID = (int)combMap.CombUnitID;
                            channel.CombChlID = (int)combMap.CombChlID;
                        }
                        else
                        {
                            channel = GetNullRealChl(combMap);
                        }
                        listChl.Add(channel);
                    }
                    return listChl;
                }
                // Unknown devices leave listChl as the empty list created above.
                uint nDevUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (_dicChlInDev.ContainsKey(nDevUid))
                    listChl = _dicChlInDev[nDevUid];

            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找所有通道异常:{0}", ex.ToString()));
            }
            return listChl;
        }
        #endregion

        #region 查找所有通道
        /// <summary>
        /// Builds a new list from _listChl each call, leaving out channels for which
        /// Channel.IsAllAllChl is true; the default All applies no device-type filter.
        /// </summary>
        public List<Common.Channel> LookForAllChls(DevType.type devType = DevType.type.All)
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                if (devType == DevType.type.All)
                    listChl = _listChl.Where(table => !Channel.IsAllAllChl(table.ChlType)).ToList();
                else
                    listChl = _listChl.Where(table => !Channel.IsAllAllChl(table.ChlType) && table.DevType == devType).ToList();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找所有通道异常2:{0}", ex.ToString()));
            }

            return listChl;
        }
        #endregion

        #region 查找设备下所有单元的通道
        /// <summary>
        /// Same two paths as the two-argument overload, narrowed to one unit. For SCS2000 the unit
        /// is the combined unit (CombUnitID); otherwise it is the channel's own UnitID.
        /// </summary>
        public List<Common.Channel> LookForChls(DevType.type devType, ushort sDevID, byte btUnitID)
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                if (devType == DevType.type.SCS2000)//加载通道映射文件.
                {
                    List<BTSCS.CombMap> listCombMap = LookForCombMap(sDevID).Where(table => table.CombUnitID == btUnitID).ToList();
                    foreach (var combMap in listCombMap.ToList())
                    {
                        Channel chl = LookForChl((DevType.type)combMap.DevType, combMap.RealDevID,
                                                combMap.RealUnitID, combMap.RealChlID);
                        if (chl != null)
                        {
                            chl.CombUnitID = (int)combMap.CombUnitID;
                            chl.CombChlID = (int)combMap.CombChlID;
                        }
                        else
                        {
                            chl = GetNullRealChl(combMap);
                        }
                        listChl.Add(chl);
                    }
                    return listChl;
                }
                // Unlike the two-argument overload, this returns a new filtered list, not the
                // stored one.
                uint nDevUid = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (_dicChlInDev.ContainsKey(nDevUid))
                    listChl = _dicChlInDev[nDevUid].Where(table => table.UnitID == btUnitID).ToList();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找单元内所有通道异常:{0}", ex.ToString()));
            }
            return listChl;
        }
        #endregion

        #region 查找下位机所属下的辅助通道
        /// <summary>
        /// nXwjID selects a block of eight real channel IDs counting from 1: nXwjID 2 matches
        /// RealChlID 8 through 15. Only the flat _listChl is searched, so SCS2000 mapping is not
        /// applied here.
        /// </summary>
        public List<Common.Channel> LookForChlsByXwjID(DevType.type devType, ushort sDevID, int nXwjID)
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                listChl = _listChl.Where(table => table.DevType == devType && table.DevID == sDevID
                                                    && table.RealChlID >= (nXwjID - 1) * 8 && table.RealChlID < nXwjID * 8
                                                    && !Channel.IsAllAllChl(table.ChlType)).ToList();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找下位机异常:{0}", ex.ToString()));
            }
            return listChl;
        }
        #endregion

        #region 查找与辅助通道对应下位机的通道.
        /// <summary>
        /// Returns each main channel of the device that has at least one auxiliary channel whose
        /// RealChlID lies in the block of eight for nXwjID (block 1 is 0 to 7).
        /// </summary>
        public List<Common.Channel> LookForChlsByAuxXwjID(DevType.type devType, ushort sDevID, int nXwjID)
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                // Goes through LookForChls, so an SCS2000 device is expanded through its CombMap,
                // placeholders included.
                var listChlInDev = LookForChls(devType, sDevID);
                foreach (var chl in listChlInDev)
                {
                    foreach (var auxchl in chl.ListAuxChl)
                    {
                        if (auxchl.RealChlID >= (nXwjID - 1) * 8 && auxchl.RealChlID < nXwjID * 8)
                        {
                            listChl.Add(chl);
                            // Stops after the first matching auxiliary channel so a main channel
                            // is added only once.
                            break;
                        }
                    }
                }            
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找辅助通道下位机异常:{0}", ex.ToString()));
            }
            return listChl;
        }
        #endregion

        #region 查找所有选中的通道
        /// <summary>
        /// New list of channels with IsSelect set, excluding those for which IsAllAllChl is true.
        /// </summary>
        public List<Common.Channel> LookForSelectedChl()
        {
            List<Common.Channel> listChl = new List<Common.Channel>();
            try
            {
                listChl = _listChl.Where(table => table.IsSelect && !Channel.IsAllAllChl(table.ChlType)).ToList();
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找选中通道异常:{0}", ex.ToString()));
            }

            return listChl;
        }
        #endregion

        #region 查找鼠标所在的通道
        /// <summary>
        /// If several channels report IsMouseIn, the first in _listChl order wins.
        /// </summary>
        public Common.Channel LookForMouseInChl()
        {
            try
            {
                List<Channel> listChl = _listChl.Where(table => table.IsMouseIn && !Channel.IsAllAllChl(table.ChlType)).ToList();
                if (listChl.Count > 0)
                    return listChl[0];
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找鼠标所在通道异常:{0}", ex.ToString()));
            }

            return null;
        }
        #endregion

        #region 查找真实的辅助通道
        /// <summary>
        /// Resolves the main channel first, then picks the auxiliary channel from one of two
        /// dictionaries depending on the device type.
        /// </summary>
        public AuxChl LookForAuxChl(DevType.type devType, ushort sDevID, byte btUnitID, int nChlID, int nAuxID, ChlType.type chlType, uint nTypeID)
        {
            try
            {
                Channel chl = LookForChl(devType, sDevID, btUnitID, nChlID);
                if (chl == null)
                    return null;

                if (DevType.IsPlus(devType))
                {
                    // Plus devices key auxiliary channels by aux ID, channel type name and type ID
                    // joined with dashes: aux 3 and type ID 5 give "3-<chlType>-5". Other types
                    // key by nAuxID alone, so chlType and nTypeID are ignored there.
                    string strKey = String.Format("{0}-{1}-{2}", nAuxID, chlType, nTypeID);
                    if (chl.DicAuxChlPlus.ContainsKey(strKey))
                        return chl.DicAuxChlPlus[strKey];
                }
                else
                {
                    if (chl.DicAuxChl.ContainsKey(nAuxID))
                        return chl.DicAuxChl[nAuxID];
                }
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("查找辅助通道异常:{0}", ex.ToString()));
            }
            return null;
        }
        #endregion

        #region 查找关联辅助通道
        /// <summary>
        /// Get-or-create: a missing virtual aux channel is created and appended to the channel's
        /// ListVirtualAuxChl, so repeated calls with the same arguments return the same object.
        /// Null comes back only when the main channel itself is not found or an exception occurs.
        /// </summary>
        public VirtualAuxChl LookForVirtualAuxChl(DevType.type devType, ushort sDevID, byte btUnitID,
                                                    int nChlID, int nAuxID)
        {
            try
            {
                Channel chl = LookForChl(devType, sDevID, btUnitID, nChlID);
                if (chl == null)
                    return null;

                // The first entry with the requested AuxID is returned; duplicates later in the
                // list are never reached.
                List<VirtualAuxChl> listAux = chl.ListVirtualAuxChl.Where(table => table.AuxID == nAuxID).ToList();
                if (listAux.Count > 0)
                    return listAux[0];

                // Set only on the creation path, marking the main channel as having a new,
                // unfilled virtual aux channel.
                chl.bRequery = true;
                VirtualAuxChl virtualAuxChl = new VirtualAuxChl();
                virtualAuxChl.AuxID = nAuxID;
                virtualAuxChl.DevType = devType;
                virtualAuxChl.DevID = sDevID;
                virtualAuxChl.UnitID = btUnitID;
                virtualAuxChl.ChlID = nChlID;
                chl.ListVirtualAuxChl.Add(virtualAuxChl);
                return virtualAuxChl;
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("LookForVirtualAuxChl() Exception:{0}", ex.ToString()));
            }

            return null;
        }
        #endregion

        #region 查找关联辅助通道(无线传感器)
        /// <summary>
        /// Same get-or-create behavior as LookForVirtualAuxChl, but on the channel's
        /// ListCLabVirtualAuxChl and with CLabVirtualAuxChl objects.
        /// </summary>
        public CLabVirtualAuxChl LookForCLabVirtualAuxChl(DevType.type devType, ushort sDevID, byte btUnitID,
                                                    int nChlID, int nAuxID)
        {
            try
            {
                Channel chl = LookForChl(devType, sDevID, btUnitID, nChlID);
                if (chl == null)
                    return null;

                List<CLabVirtualAuxChl> listAux = chl.ListCLabVirtualAuxChl.Where(table => table.AuxID == nAuxID).ToList();
                if (listAux.Count > 0)
                    return listAux[0];

                // As above, only a newly created entry sets bRequery.
                chl.bRequery = true;
                CLabVirtualAuxChl labVirtualAuxChl = new CLabVirtualAuxChl();
                labVirtualAuxChl.AuxID = nAuxID;
                labVirtualAuxChl.DevType = devType;
                labVirtualAuxChl.DevID = sDevID;
                labVirtualAuxChl.UnitID = btUnitID;
                labVirtualAuxChl.ChlID = nChlID;
                chl.ListCLabVirtualAuxChl.Add(labVirtualAuxChl);
                return labVirtualAuxChl;
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                LogErr(String.Format("LookForCLabVirtualAuxChl() Exception:{0}", ex.ToString()));
            }

            return null;
        }
        #endregion
        #endregion

        #region 拆分设备
        /// <summary>
        /// Splits channels into one list per DevType; LINQ GroupBy keeps groups in order of the
        /// first appearance of each type, and channels keep their input order inside each group.
        /// </summary>
        private List<List<Common.Channel>> SplitByDevType(List<Common.Channel> listChl)
        {
            List<List<Common.Channel>> listSplitByType = new List<List<Common.Channel>>();
            try
            {
                var listType = from table in listChl
                               group table by table.DevType into newtable
                               select newtable;
                foreach (var table in listType)
                {
                    listSplitByType.Add(table.ToList());
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("拆分设备类型异常:{0}", ex.ToString()));
            }

            return listSplitByType;
        }

        /// <summary>
        /// Groups by device type first, then by DevID inside each type, so two devices with the
        /// same ID but different types stay in separate lists.
        /// </summary>
        private List<List<Common.Channel>> SplitByDev(List<Common.Channel> listChl)
        {
            List<List<Common.Channel>> listSplitByType = SplitByDevType(listChl);
            List<List<Common.Channel>> listSplitByDev = new List<List<Common.Channel>>();
            try
            {
                foreach (var table1 in listSplitByType)
                {
                    var listType = from table in table1
                                   group table by table.DevID into newtable
                                   select newtable;
                    foreach (var table in listType)
                    {
                        listSplitByDev.Add(table.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("拆分设备号异常:{0}", ex.ToString()));
            }
            return listSplitByDev;
        }

        /// <summary>
        /// Groups only by UnitID, so channels of different devices that share a unit ID end up in
        /// the same list.
        /// </summary>
        private List<List<Common.Channel>> SplitByUnit(List<Common.Channel> listChl)
        {
            List<List<Common.Channel>> listSplitByUnit = new List<List<Common.Channel>>();
            try
            {
                var listType = from table in listChl
                               group table by table.UnitID into newtable
                               select newtable;
                foreach (var table in listType)
                {
                    listSplitByUnit.Add(table.ToList());
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("拆分单元号异常:{0}", ex.ToString()));
            }
            return listSplitByUnit;
        }
        #endregion

        #region 获得一个命令包中的通道

        #region 停止通道
        /// <summary>
        /// A channel qualifies when its work type allows stop, or when bAllowStopWhenPause is set
        /// and its work type allows stop while paused; it must also be online with its auxiliary
        /// side online. Unlike start, jump and continue, IsCaling is not checked.
        /// </summary>
        private UInt64 GetStopChl(List<Common.Channel> listChl, bool bAllowStopWhenPause)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;
            try
            {
                foreach (Channel chl in listChl.Where(
                table => (WorkType.AllowStop(table.WorkTypee)
                || (bAllowStopWhenPause && WorkType.AllowStopWhenPause(table.WorkTypee)))
                && table.IsOnline
                && table.IsAuxOnline))
                {
                    // Channel N sets bit N - 1: channels 1 and 5 give 0x11. A ulong shift uses
                    // only the low six bits of its count, so channel 65 would set the same bit as
                    // channel 1.
                    nChl |= (n << (chl.ChlID - 1));
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取停止通道异常:{0}", ex.ToString()));
            }

            return nChl;
        }
        #endregion

        #region 跳转通道
        /// <summary>
        /// Jump mask: work type must allow jump, channel and auxiliary side online, and the channel
        /// not in the IsCaling state.
        /// </summary>
        private UInt64 GetJumpChl(List<Common.Channel> listChl)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;
            try
            {
                foreach (Channel chl in listChl.Where(
                    table => WorkType.AllowJump(table.WorkTypee)
                    && table.IsOnline
                    && table.IsAuxOnline
                    && !table.IsCaling))
                {
                    nChl |= (n << (chl.ChlID - 1));
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取跳转通道异常:{0}", ex.ToString()));
            }

            return nChl;
        }
        #endregion

        #region 接续通道
        /// <summary>
        /// Continue mask, with the same online and IsCaling conditions as jump, checked against
        /// AllowContinue.
        /// </summary>
        private UInt64 GetContinueChl(List<Common.Channel> listChl)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;
            try
            {
                foreach (Channel chl in listChl.Where(
                    table => WorkType.AllowContinue(table.WorkTypee)
                    && table.IsOnline
                    && table.IsAuxOnline
                    && !table.IsCaling))
                {
                    nChl |= (n << (chl.ChlID - 1));
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取接续通道异常:{0}", ex.ToString()));
            }

            return nChl;
        }
        #endregion

        #region 重置工步状态的通道
        /// <summary>
        /// Reset mask: the work type must allow a status reset, or, when bAllow is set, a reset
        /// while paused; channel and auxiliary side must be online.
        /// </summary>
        private UInt64 GetResetChlStatusChl(List<Common.Channel> listChl, bool bAllow)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;
            try
            {
                foreach (Channel chl in listChl.Where(
                table => (WorkType.AllowResetChlStatus(table.WorkTypee)
                || (bAllow && WorkType.AllowResetChlWhenPause(table.WorkTypee)))
                && table.IsOnline
                && table.IsAuxOnline))
                {
                    nChl |= (n << (chl.ChlID - 1));
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取重置工步通道异常:{0}", ex.ToString()));
            }

            return nChl;
        }
        #endregion

        #region 启动通道
        /// <summary>
        /// With bCheckWorkType false every channel in the list gets its bit, whatever its state or
        /// online flag.
        /// </summary>
        private UInt64 GetStartChl(List<Common.Channel> listChl, bool bCheckWorkType = true)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;

            try
            {
                if (bCheckWorkType)
                {
                    foreach (Channel chl in listChl.Where(table => WorkType.AllowStart(table.WorkTypee)
                                                            && table.IsOnline
                                                            && table.IsAuxOnline
                                                            && !table.IsCaling))
                    {
                        nChl |= (n << (chl.ChlID - 1));
                    }
                }
                else
                {
                    foreach (var chl in listChl)
                    { nChl |= (n << (chl.ChlID - 1)); }
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取启动通道异常:{0}", ex.ToString()));
            }

            return nChl;
        }
        #endregion

        #region 迁移通道
        /// <summary>
        /// Sets a bit for every channel passed in, with no state or online check.
        /// </summary>
        private UInt64 GetModifyChl(List<Common.Channel> listChl)
        {
            UInt64 n = 1;
            UInt64 nChl = 0;

            try
            {
                foreach (Channel chl in listChl)
                {
                    nChl |= (n << (chl.ChlID - 1));
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取迁移通道异常:{0}", ex.ToString()));
            }
            return nChl;
        }
        #endregion

        #region 点灯
        /// <summary>
        /// Besides building the mask, this sets IsLighted on each qualifying channel. With
        /// bCompareOld it merges with the lit state of the whole unit, so the result is the full
        /// set of lit channels rather than only the changed ones.
        /// </summary>
        private UInt64 GetLightChl(List<Common.Channel> listChl, bool bLight, bool bCompareOld)
        {  
            UInt64 n = 1;
            UInt64 chlChange = 0;
            UInt64 chlOld = 0;

            try
            {
                // Needed before listChl[0] is read below; an empty list yields 0 in every mode.
                if (listChl.Count == 0)
                    return 0;
                
                #region 获得所有要点灯/灭灯的通道号,

                foreach (Channel chl in listChl.Where(
                    table => WorkType.AllowLight(table.WorkTypee)
                    && table.IsOnline))
                {
                    chlChange |= (n << (chl.ChlID - 1));

                    // This happens before the comparison step reads IsLighted, so the channels
                    // just changed already show their new state there.
                    if (bLight) { chl.IsLighted = true; }
                    else { chl.IsLighted = false; }
                }
                #endregion

                #region 获得所有点亮/未点亮的通道号,
                if (bCompareOld)
                {
                    // The device and unit of the first channel are used for the comparison, so
                    // every channel passed in is treated as belonging to that one unit.
                    List<Channel> listChls = LookForChls(listChl[0].DevType,
                        listChl[0].DevID, listChl[0].UnitID);
                    foreach (Channel chl in listChls)
                    {
                        if (chl.IsLighted)
                        {
                            chlOld |= (n << (chl.ChlID - 1));
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogErr(String.Format("获取点灯通道异常:{0}", ex.ToString()));
            }

            // Example: channels 1 and 3 are lit (old 0b101). Lighting channel 2 (change 0b010)
            // returns 0b111; turning off channel 1 (change 0b001) returns ~0b001 & 0b101 = 0b100.
            if (bCompareOld)
            {
                if (bLight)
                    return chlChange | chlOld;
                else
                    return ~chlChange & chlOld;
            }
            return chlChange;
        }
        #endregion
        #endregion

        #region 保存超级通道映射
        /// <summary>
        /// Creates an empty map list for a combined device only if none exists; an existing list is
        /// kept.
        /// </summary>
        private void AddCombID(int nDevID)
        {
            try
            {
                if (!_dicCombMap.ContainsKey(nDevID))
                    _dicCombMap[nDevID] = new List<BTSCS.CombMap>();
            }
            catch (Exception ex)
            {
                LogErr(String.Format("添加超级映射异常:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Returns the stored list itself, so callers that add to it change the map. An unknown ID
        /// gets a new empty list that is not stored.
        /// </summary>
        public List<BTSCS.CombMap> LookForCombMap(int nDevID)
        {
            try
            {
                if (_dicCombMap.ContainsKey(nDevID))
                    return _dicCombMap[nDevID];
            }
            catch (Exception ex)
            {
                LogErr(String.Format("查找超级映射异常:{0}", ex.ToString()));
            }
            return new List<CombMap>();
        }

        /// <summary>
        /// Replaces the whole map list for the device, adding the key if absent.
        /// </summary>
        private void SetCombMap(int nDevID, List<BTSCS.CombMap> listCombMap)
        {
            try
            {
                _dicCombMap[nDevID] = listCombMap;
            }
            catch (Exception ex)
            {
                LogErr(String.Format("设置超级映射异常:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// 通过真实设备的设备类型,设备ID, 查找超级设备列表.
        /// </summary>
        /// <param name="btDevType"></param>
        /// <param name="sDevID"></param>
        /// <returns></returns>
        public List<int> LookForCombDevIDByRealDevID(byte btDevType, ushort sDevID)
        {
            // Scans every combined device in _dicCombMap and collects the IDs whose map has any
            // entry for the given real device type and ID, in dictionary enumeration order.
            List<int> listDevID = new List<int>();
            try
            {
                foreach (var kvCombMap in _dicCombMap)
                {
                    if (IsCombMapContains(kvCombMap.Key, btDevType, sDevID))
                    {
                        listDevID.Add(kvCombMap.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                LogErr(String.Format("LookForCombDevIDByRealDevID:{0}", ex.ToString()));
            }

            return listDevID;
        }

        /// <summary>
        /// 通过真实通道信息判断，判断某个真实通道是否属于指定的超级设备中.
        /// </summary>
        /// <param name="nCombDevID"></param>
        /// <param name="btRealDevType"></param>
        /// <param name="nRealDevID"></param>
        /// <returns></returns>
        public bool IsCombMapContains(int nCombDevID, byte btRealDevType, int nRealDevID)
        {
            // Matches on real device type and real device ID only, so one mapped channel of that
            // device is enough; unit and channel are not compared.
            if (LookForCombMap(nCombDevID).Where(
                    table => table.DevType == btRealDevType && table.RealDevID == nRealDevID).Count() > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Builds a placeholder for a mapped real channel that was not found: a new Channel, marked
        /// offline, carrying both the real and the combined coordinates and this client's server
        /// IP. It is not stored anywhere, so changes to it are lost after the call.
        /// </summary>
        private Common.Channel GetNullRealChl(CombMap combMap)
        {
            Channel chl = new Channel();
            chl.SvrIP = this.SvrIP;
            chl.DevType = (DevType.type)combMap.DevType;
            chl.DevID = (ushort)combMap.RealDevID;
            chl.UnitID = (byte)combMap.RealUnitID;
            chl.ChlID = (int)combMap.RealChlID;
            chl.IsOnline = false;
            chl.CombUnitID = (int)combMap.CombUnitID;
            chl.CombChlID = (int)combMap.CombChlID;
            return chl;
        }
        #endregion

        #region 适配器所有设备

        /// <summary>
        /// Asks each client in turn through the instance overload and returns the first device
        /// found; the order follows dictionary enumeration. Being static, it logs through LogFile
        /// instead of the instance LogErr.
        /// </summary>
        public static Common.Device LookForAdapterZwj(Dictionary<string, Client> dicClient, string strZwj)
        {
            try
            {
                if (dicClient == null || dicClient.Count <= 0)
                    return null;

                foreach (KeyValuePair<string, Client> kv in dicClient)
                {
                    Common.Device dev = kv.Value.LookForAdapterZwj(strZwj);
                    if (dev != null)
                        return dev;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogFile.LogErr(String.Format("查找设备异常:{0}", ex.ToString()));

            }
            return null;
        }

        /// <summary>
        /// Returns null when the map is null or the key is absent.
        /// </summary>
        public Common.Device LookForAdapterZwj(string strZwj)
        {
            try
            {
                if (_dicAdapterZwj != null && _dicAdapterZwj.ContainsKey(strZwj))
                    return _dicAdapterZwj[strZwj];
                return null;
            }
            catch (Exception ex)
            {
                LogErr(String.Format("查找设备异常:{0}", ex.ToString()));
                return null;
            }
        }
        #endregion

        #region 查找所有连接上某智能辅助控制器的主机
        /// <summary>
        /// Collects online devices whose adapter type is Zwj and whose AdapterZwjIp equals the
        /// given string with an ordinal, case-sensitive comparison. If the scan throws, the error
        /// is logged and the devices found so far are returned.
        /// </summary>
        public List<Common.Device> LookForAllConnectZwj(string strZwjIP)
        {
            List<Common.Device> listDev = new List<Common.Device>();
            try
            {
                if (_dicDev == null)
                    return listDev;

                foreach (KeyValuePair<uint, Common.Device> kv in _dicDev)
                {
                    if (kv.Value.IsOnline && kv.Value.AdapterType == DevType.AdapterTypes.Zwj && kv.Value.AdapterZwjIp.Equals(strZwjIP))//添加了设备连接上智能辅助控制器
                    {
                        listDev.Add(kv.Value);
                    }
                }
                return listDev;
            }
            catch(Exception e)
            {
                LogErr(e.ToString());
                return listDev;
            }

        }
        #endregion

        /// <summary>
        /// 解析无线采集工控机通知的电池网络状态
        /// </summary>
        /// <param name="data"></param>
        private void OnBonStatus78(List<byte> data)
        {
            // Handles one status packet: decodes it, finds the device it names and passes the bed
            // status, six pressure values and Param to that device.
            PacketBonStatus78 bonStatus78 = new PacketBonStatus78();
            // A negative result from Decode means the packet could not be parsed; it is logged and
            // dropped.
            if (bonStatus78.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS78针床数据解包失败"));
                return;
            }
            // A packet for a device this client does not know is ignored without logging.
            var dev = LookForDev((DevType.type)bonStatus78.DevType, bonStatus78.DevID);    
            if(dev!=null)
                dev.SetPlcStatus200Ah(bonStatus78.BonStatus,bonStatus78.Pressure1,bonStatus78.Pressure2,
                    bonStatus78.Pressure3,bonStatus78.Pressure4,bonStatus78.Pressure5,bonStatus78.Pressure6,bonStatus78.Param);
        }
    }
}
