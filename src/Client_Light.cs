using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Common;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region 点灯
        /// <summary>
        /// Lights (bLight) or puts out the indicators of the channels, per device: Plus devices
        /// through SendLightPlus, classic ones per unit, the 76 to 81 generations with the unit's
        /// whole lit state (request 74), the 82 generation and later with the changed channels
        /// (request 199). Only online channels whose work state allows it change.
        /// </summary>
        public void SendLight(List<Channel> listChl, bool bLight)
        {
            foreach (var dev in listChl.GroupBy(chl => new { chl.DevType, chl.DevID }))
            {
                if (DevType.IsPlus(dev.Key.DevType))
                {
                    List<Channel> listLight = dev.Where(chl => WorkType.AllowLight(chl.WorkTypee) && chl.IsOnline).ToList();
                    if (listLight.Count == 0)
                    {
                        continue;
                    }
                    foreach (Channel chl in listLight)
                    {
                        chl.IsLighted = bLight;
                    }
                    LogHit(string.Format("设备{0}-{1}{2}，通道数:{3}", dev.Key.DevType, dev.Key.DevID, bLight ? "点灯" : "灭灯", listLight.Count));
                    SendLightPlus(listLight, bLight);
                    continue;
                }
                bool bLight82 = dev.Key.DevType >= DevType.type.BTS82;
                foreach (var unit in dev.GroupBy(chl => chl.UnitID))
                {
                    // The 76 request carries the whole lit state of the unit, the 82 request only
                    // the channels that change.
                    ulong chlMask = GetLightChl(unit.ToList(), bLight, !bLight82);
                    if (bLight82)
                    {
                        if (chlMask == 0)
                        {
                            continue;
                        }
                        PacketLight82 cmd = new PacketLight82();
                        cmd.DevType = (byte)dev.Key.DevType;
                        cmd.DevID = dev.Key.DevID;
                        cmd.UnitID = unit.Key;
                        cmd.ChannelID = chlMask;
                        cmd.Light = (byte)(bLight ? 1 : 0);
                        LogHit(string.Format("设备{0}-{1}-{2}{3}，通道:0x{4:X}", dev.Key.DevType, dev.Key.DevID, unit.Key, bLight ? "点灯" : "灭灯", chlMask));
                        SendCmd(cmd);
                    }
                    else
                    {
                        PacketLight76 cmd = new PacketLight76();
                        cmd.DevType = (byte)dev.Key.DevType;
                        cmd.DevID = dev.Key.DevID;
                        cmd.UnitID = unit.Key;
                        cmd.ChannelID = chlMask;
                        LogHit(string.Format("设备{0}-{1}-{2}点灯状态，通道:0x{3:X}", dev.Key.DevType, dev.Key.DevID, unit.Key, chlMask));
                        SendCmd(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Reply to the lit state of a 76-series unit; only logged.
        /// </summary>
        private void OnRespLight76(List<byte> data)
        {
            PacketLight76Resp resp = new PacketLight76Resp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("点灯回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("点灯回应失败，{0}-{1}-{2}，通道:0x{3:X}，result:{4}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChannelID, (PacketResp.Result)resp.Result));
                return;
            }
            LogHit(string.Format("点灯回应，{0}-{1}-{2}，通道:0x{3:X}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChannelID));
        }

        /// <summary>
        /// Reply to a light change of an 82-series unit; only logged.
        /// </summary>
        private void OnRespLight82(List<byte> data)
        {
            PacketLight82Resp resp = new PacketLight82Resp();
            if (resp.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("点灯回应解包失败"));
                return;
            }
            if (!ResultSuccess(resp.Result))
            {
                LogErr(string.Format("点灯回应失败，{0}-{1}-{2}，通道:0x{3:X}，点灯:{4}，result:{5}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChannelID, resp.Light, (PacketResp.Result)resp.Result));
                return;
            }
            LogHit(string.Format("点灯回应，{0}-{1}-{2}，通道:0x{3:X}，点灯:{4}", (DevType.type)resp.DevType, resp.DevID, resp.UnitID, resp.ChannelID, resp.Light));
        }
        #endregion
    }
}
