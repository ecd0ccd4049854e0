// Part of the stand-in server: the real-time data of the selected devices, computed from the table.
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;

namespace StandInServer
{
    /// <summary>
    /// One round of real-time data for a device: classic devices get the 82/83 push (32980) per
    /// unit, Plus devices the RT push (<see cref="BTS.Cmd.CmdR.RT"/>). Every channel reports its
    /// work state and step as the requests left them (<see cref="WorkState"/>), a Plus row also its
    /// alarm; its voltage is 70 % of its unit's range plus 10 mV per real channel and a slow ripple, and each
    /// aux input reads 25 (+ 0.5 per input). Classic rows carry volts, Plus rows whole 0.1 mV.
    /// </summary>
    internal static class RealTime
    {
        /// <summary>
        /// Code of the classic real-time push of the 82 and 83 series.
        /// </summary>
        private const ushort Classic82 = 32980;

        public static IEnumerable<NetworkBase.Packet> Packets(DeviceEntry d, double seconds)
        {
            return DevType.IsPlus(d.Type) ? new[] { Plus(d, seconds) } : Classic(d, seconds);
        }

        /// <summary>
        /// Plus devices send voltage as whole 0.1 mV.
        /// </summary>
        private const float PlusVoltPerVolt = 10000;

        /// <summary>
        /// The channel's voltage in volts.
        /// </summary>
        internal static float Volt(ChannelEntry chl, double seconds)
        {
            return (float)(0.7 * chl.Unit.VoltRange / 1000 + 0.01 * (chl.RealChlID + 1) + 0.005 * Math.Sin(seconds / 10));
        }

        internal static float AuxValue(AuxEntry aux)
        {
            return 25 + 0.5f * aux.Input;
        }

        private static IEnumerable<NetworkBase.Packet> Classic(DeviceEntry d, double seconds)
        {
            bool is83 = DevType.Is4SNormal((DevType.type)d.Type);
            foreach (IGrouping<UnitEntry, ChannelEntry> unit in d.Channels().GroupBy(c => c.Unit))
            {
                ProtocSendRTData82Resp.Builder b = ProtocSendRTData82Resp.CreateBuilder();
                foreach (ChannelEntry chl in unit)
                {
                    ChannelRun run = WorkState.Of(d, chl);
                    Row(b, is83, 0, chl.ChlID, run, Volt(chl, seconds), 25, seconds);
                    foreach (AuxEntry a in d.AuxOf(chl))
                    {
                        Row(b, is83, a.AuxID, chl.ChlID, run, AuxValue(a), AuxValue(a), seconds);
                    }
                }
                yield return new PacketProtoResp(Classic82, b.Build()) { DevType = d.Type, DevID = d.ID, UnitID = (byte)unit.Key.No };
            }
        }

        /// <summary>
        /// One row: a main channel (aux 0) or an aux channel, with the main channel's test;
        /// temperatures in tenths of a degree.
        /// </summary>
        private static void Row(ProtocSendRTData82Resp.Builder b, bool is83, int auxID, int chlID, ChannelRun run, float volt, float temp, double seconds)
        {
            if (is83)
            {
                b.AddRTData83(RTData83.CreateBuilder().SetAuxChlID((uint)auxID).SetChlID((uint)chlID).SetVolt(volt).SetTemp((int)(temp * 10))
                    .SetWorkType(run.Raw(false)).SetStepID(run.StepID)
                    .SetTestTime(seconds).SetTotalTime(seconds).SetReserveStopType(255).Build());
            }
            else
            {
                b.AddRTData(RTData82.CreateBuilder().SetAuxChlID((uint)auxID).SetChlID((uint)chlID).SetVolt(volt).SetTemp((int)(temp * 10))
                    .SetWorkType(run.Raw(false)).SetStepID(run.StepID)
                    .SetTestTime(seconds).SetTotalTime(seconds).SetReserveStopType(255).Build());
            }
        }

        private static NetworkBase.Packet Plus(DeviceEntry d, double seconds)
        {
            TPacketRtData.Builder b = TPacketRtData.CreateBuilder();
            foreach (ChannelEntry chl in d.Channels())
            {
                ChannelRun run = WorkState.Of(d, chl);
                TProtoMainRt.Builder main = TProtoMainRt.CreateBuilder().SetChStatus(run.Raw(true)).SetVoiceLightState(run.Alarm)
                    .SetVoltage((float)Math.Round(Volt(chl, seconds) * PlusVoltPerVolt))
                    .SetStepRunTime((ulong)seconds).SetTotolRunTime((ulong)seconds).SetReserveType(255);
                if (run.StepID != 0)
                {
                    main.AddStepNo(run.StepID);
                }
                TProtoRtData.Builder row = TProtoRtData.CreateBuilder().SetChNo((uint)chl.PlusChlID).SetMainRt(main.Build());
                foreach (AuxEntry a in d.AuxOf(chl))
                {
                    row.AddAuxRt(TProtoAuxRt.CreateBuilder().SetDataType((TDataType)a.DataType)
                        .SetAuxChNo((uint)a.RealChlID + 1).SetValue(AuxValue(a)).Build());
                }
                b.AddRtData(row.Build());
            }
            return new PacketPlus((ushort)BTS.Cmd.CmdR.RT, b.Build()) { DevType = d.Type, DevID = d.ID };
        }
    }
}
