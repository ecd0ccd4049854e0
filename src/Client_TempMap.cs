/*
 * Requests, rebuilds and reports the chamber and sensor maps of classic devices. SendGetTempMap
 * sends the request. OnRespGetTempMap replaces the found device's TempMap and DicOtherDevMap from
 * the reply and then raises updateTempBoxMap. OnRespSendTempMap handles the reply to a map change:
 * on success it calls SendGetTempMap, so the new maps reach the device only through the later
 * OnRespGetTempMap.
 */
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 温箱映射
        /// <summary>
        /// Asks a classic device for its chamber and sensor maps (reply 32986).
        /// </summary>
        private void SendGetTempMap(byte btDevType, ushort sDevID)
        {
            // Plus devices bring their maps with the device info.
            if (DevType.IsPlus(btDevType))
            {
                return;
            }
            PacketGetTempMap cmd = new PacketGetTempMap();
            cmd.DevType = btDevType;
            cmd.DevID = sDevID;
            LogDebug(string.Format("设备{0}-{1}发送获取温箱映射", (DevType.type)btDevType, sDevID));
            SendCmd(cmd);
        }

        /// <summary>
        /// The chamber and sensor maps of a classic device: they replace the device's maps
        /// (chambers in TempMap, every other kind in DicOtherDevMap), then updateTempBoxMap.
        /// </summary>
        private void OnRespGetTempMap(List<byte> data)
        {
            PacketGetTempMapResp resp = new PacketGetTempMapResp();
            // A negative Decode result ends the handler before any device is touched, so the
            // current maps stay as they were and no event is raised.
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取温箱映射回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("获取温箱映射回应失败，{0}-{1}，result:{2}", (DevType.type)resp.DevType, resp.DevID, (PacketResp.Result)resp.Result));
                return;
            }
            Device dev = LookForDev((DevType.type)resp.DevType, resp.DevID);
            if (dev == null)
            {
                LogErr(string.Format("设备{0}-{1}不存在", (DevType.type)resp.DevType, resp.DevID));
                return;
            }
            LogDebug(string.Format("获取温箱映射回应，{0}-{1}，映射数:{2}", (DevType.type)resp.DevType, resp.DevID, resp.ListMap.Count));
            // Both maps are reset before filling, so items missing from the reply are dropped
            // rather than merged, and a reply with an empty list leaves the device with no maps at
            // all.
            dev.TempMap = new TempBoxMap();
            dev.DicOtherDevMap.Clear();
            foreach (TempMapItem map in resp.ListMap)
            {
                TempBoxMapItem item = new TempBoxMapItem();
                // DevType and DevID come from the found device, not from the map item.
                item.DevType = dev.DevType;
                item.DevID = dev.DevID;
                item.UnitID = map.UnitID;
                item.ChlID = map.ChlID;
                item.ThermostatID = map.TempBoxID;
                item.FloorID = map.FloorID;
                item.OtherDevType = (OtherDev.type)map.OtherDevType;
                // For example, items of kinds TempBox, WaterProbe and WaterProbe give one entry in
                // TempMap and a two-item list under DicOtherDevMap[WaterProbe].
                if (item.OtherDevType == OtherDev.type.TempBox)
                {
                    dev.TempMap.AddMap(item);
                    continue;
                }
                // A list is created on the first item of each kind, so DicOtherDevMap has keys
                // only for kinds present in the reply.
                if (!dev.DicOtherDevMap.ContainsKey(item.OtherDevType))
                {
                    dev.DicOtherDevMap[item.OtherDevType] = new List<TempBoxMapItem>();
                }
                dev.DicOtherDevMap[item.OtherDevType].Add(item);
            }
            // Raised only after both maps are filled, so listeners see the complete maps.
            SendMsgToParent(null, resp, NetEvent.type.updateTempBoxMap);
        }

        /// <summary>
        /// Reply to a map change of a classic device. A failure is passed on as the failed event
        /// of the map's kind; after a success the maps are read again (updateTempBoxMap follows
        /// from that reply). SetTempBoxResult (Msg1 result, Msg2 the reply) is raised either way.
        /// </summary>
        private void OnRespSendTempMap(List<byte> data)
        {
            PacketSendTempMapResp resp = new PacketSendTempMapResp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("温箱回应解包失败"));
                return;
            }
            // Cast once here so the same kind serves the log and the switch.
            OtherDev.type otherDevType = (OtherDev.type)resp.OtherDevType;
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("温箱回应失败，{0}-{1}，类型:{2}，result:{3}", (DevType.type)resp.DevType, resp.DevID, otherDevType, (PacketResp.Result)resp.Result));
                switch (otherDevType)
                {
                    case OtherDev.type.TempBox:
                        SendMsgToParent(null, resp, NetEvent.type.failedSendTempMap, resp.Result, 0, 0);
                        break;
                    case OtherDev.type.WaterProbe:
                        SendMsgToParent(null, resp, NetEvent.type.failedSendWaterMap, resp.Result, 0, 0);
                        break;
                    case OtherDev.type.PressuerTempbox:
                        SendMsgToParent(null, resp, NetEvent.type.failedSendPressureMap, resp.Result, 0, 0);
                        break;
                    case OtherDev.type.HeightGuageChl:
                        SendMsgToParent(null, resp, NetEvent.type.failedSendHeightGaugeMap, resp.Result, 0, 0);
                        break;
                    // Other kinds raise no failed event here, only SetTempBoxResult below.
                    default:
                        break;
                }
            }
            else
            {
                LogHit(string.Format("温箱回应，{0}-{1}，类型:{2}，动作:{3}，通道:{4}", (DevType.type)resp.DevType, resp.DevID, otherDevType, resp.Action,
                    string.Join("、", resp.ListMap.Select(m => string.Format("{0}-{1}", m.UnitID, m.ChlID)))));
                // If the device type counts as Plus, SendGetTempMap returns without sending
                // anything, so no updateTempBoxMap follows this success.
                SendGetTempMap(resp.DevType, resp.DevID);
            }
            // Runs after both branches, so on failure it comes after the kind-specific failed
            // event, and on success it is raised before the re-read reply can arrive.
            SendMsgToParent(null, resp, NetEvent.type.SetTempBoxResult, resp.Result, resp);
        }
        #endregion
    }
}
