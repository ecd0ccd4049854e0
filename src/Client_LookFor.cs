using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 查找设备
        /// <summary>
        /// The device of this type and ID, or null when the server has not listed it.
        /// </summary>
        public Device LookForDev(DevType.type devType, int nDevID)
        {
            Device dev;
            if (_dicDev.TryGetValue(ValueValidate.MakeDevUid((byte)devType, nDevID), out dev))
            {
                return dev;
            }
            return null;
        }

        /// <summary>
        /// Every known device of the type, online or not; DevType.type.All gives every device.
        /// </summary>
        public List<Device> LookForAllDev(DevType.type devType)
        {
            try
            {
                return _dicDev.Values.Where(dev => devType == DevType.type.All || dev.DevType == devType).ToList();
            }
            catch (InvalidOperationException)
            {
                // The map changed under the copy (the receive thread updates it); the caller
                // gets an empty list and asks again.
                return new List<Device>();
            }
        }
        #endregion

        #region 查找辅助通道
        /// <summary>
        /// The aux channel nAuxID of a channel. Plus devices key their aux channels by ID, type and
        /// type ID, so there the first aux channel with this ID is taken.
        /// </summary>
        public AuxChl LookForAuxChl(DevType.type devType, ushort sDevID, byte btUnitID, int nChlID, int nAuxID)
        {
            if (!DevType.IsPlus(devType))
            {
                return LookForAuxChl(devType, sDevID, btUnitID, nChlID, nAuxID, default(ChlType.type), 0);
            }
            try
            {
                Channel chl = LookForChl(devType, sDevID, btUnitID, nChlID);
                if (chl == null)
                {
                    return null;
                }
                return chl.DicAuxChlPlus.Values.FirstOrDefault(aux => aux.AuxID == nAuxID);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
        #endregion

        #region 删除脱机设备
        /// <summary>
        /// Forgets a device the server deleted: the device, its channels and every map built
        /// for it.
        /// </summary>
        private void RemoveOfflineDev(DevType.type devType, ushort sDevID)
        {
            uint uid = ValueValidate.MakeDevUid((byte)devType, sDevID);
            lock (_lockListChl)
            {
                _listChl.RemoveAll(chl => chl.DevType == devType && chl.DevID == sDevID);
            }
            _dicDev.Remove(uid);
            _dicChls.Remove(uid);
            _dicChlInDev.Remove(uid);
            _dicChlReal.Remove(uid);
            _dicCailTool.Remove(uid);
            foreach (string ip in _dicAdapterZwj.Where(kv => kv.Value.DevUid == uid).Select(kv => kv.Key).ToList())
            {
                _dicAdapterZwj.Remove(ip);
            }
            LogHit(string.Format("移除脱机设备{0}-{1}", devType, sDevID));
        }
        #endregion

        #region 设备状态变化
        /// <summary>
        /// A device's status or version changed outside the device list (a status push): the
        /// device is stored again and read again when it is online or new.
        /// </summary>
        private void UpdateDevice(byte btDevType, ushort sDevID, ushort sVersion, byte btStatus)
        {
            UpdateDevice(btDevType, sDevID, sVersion, btStatus, false);
        }
        #endregion
    }
}
