// Part of the stand-in server: what each channel is doing, as the commands left it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;

namespace StandInServer
{
    /// <summary>
    /// A main channel's test: whether it runs and at which step.
    /// </summary>
    public class ChannelRun
    {
        /// <summary>The work state (WorkType.type: idle, working or stopped).</summary>
        public WorkType.type Work { get; set; }

        /// <summary>The step the test is at; 0 while idle.</summary>
        public uint StepID { get; set; }

        /// <summary>
        /// The work state as the device reports it: Plus devices number their states otherwise
        /// (stopped is 4 there, 3 on classic devices).
        /// </summary>
        public uint Raw(bool plus)
        {
            return Work == WorkType.type.Stop && plus ? 4u : (uint)Work;
        }
    }

    /// <summary>
    /// The channels' tests as the requests change them: a start sets its channels working at
    /// step 1, a stop stops the working ones, a continue sets the stopped ones working again, a
    /// jump moves the working ones to its step, a clear makes them idle. The real-time data
    /// reports them; a channel no request touched is idle.
    /// </summary>
    internal static class WorkState
    {
        // Classic request codes.
        private const ushort Stop = 10;
        private const ushort Continue = 13;
        private const ushort Start70 = 111;
        private const ushort Jump = 112;
        private const ushort ResetChlStatus = 151;
        private const ushort Start80 = 189;
        private const ushort Jump83 = 236;

        /// <summary>
        /// The test on the channel.
        /// </summary>
        public static ChannelRun Of(DeviceEntry d, ChannelEntry chl)
        {
            lock (d.Runs)
            {
                ChannelRun run;
                return d.Runs.TryGetValue(chl.RealChlID, out run) ? new ChannelRun { Work = run.Work, StepID = run.StepID } : new ChannelRun();
            }
        }

        /// <summary>
        /// Changes the tests of the channels the request names, where the request starts, stops,
        /// continues, jumps or clears.
        /// </summary>
        public static void Apply(DeviceEntry d, Request req)
        {
            switch (req.Code)
            {
                case Start70:
                    Set(d, Masked(d, req.UnitID, req.Mask("ChannelID")), null, WorkType.type.WorkingRecord, 1);
                    break;
                case Start80:
                    Set(d, Field<PacketSendStep80.StartChl>(req, "ListStartChl").SelectMany(c => Masked(d, c.btUnitID, c.nChlID)), null, WorkType.type.WorkingRecord, 1);
                    break;
                case (ushort)ProtoType.ProtocStart83:
                    Set(d, Field<StartChlInfo>(req, "StartChlInfoList").SelectMany(c => Masked(d, c.UnitID, (uint)c.ChlID)), null, WorkType.type.WorkingRecord, 1);
                    break;
                case (ushort)Cmd.CmdPlus.START:
                    Set(d, Plus(d, req), null, WorkType.type.WorkingRecord, 1);
                    break;
                case Stop:
                    // Mask 0 stops the whole device.
                    ulong mask = req.Mask("ChannelID");
                    Set(d, mask == 0 ? d.Channels() : Masked(d, req.UnitID, mask), WorkType.type.WorkingRecord, WorkType.type.Stop, null);
                    break;
                case (ushort)Cmd.CmdPlus.STOP:
                    Set(d, Plus(d, req), WorkType.type.WorkingRecord, WorkType.type.Stop, null);
                    break;
                case Continue:
                    Set(d, Masked(d, req.UnitID, req.Mask("ChannelID")), WorkType.type.Stop, WorkType.type.WorkingRecord, null);
                    break;
                case (ushort)Cmd.CmdPlus.CTNUE:
                    Set(d, Plus(d, req), WorkType.type.Stop, WorkType.type.WorkingRecord, null);
                    break;
                case Jump:
                    Set(d, Masked(d, req.UnitID, req.Mask("ChannelID")), WorkType.type.WorkingRecord, WorkType.type.WorkingRecord, (uint)req.Number("StepID"));
                    break;
                case Jump83:
                    Set(d, Masked(d, req.UnitID, req.Mask("Channel")), WorkType.type.WorkingRecord, WorkType.type.WorkingRecord, (uint)req.Number("StepID"));
                    break;
                case (ushort)Cmd.CmdPlus.JUMP:
                    uint step = Field<uint>(req, "StepNoList").FirstOrDefault();
                    Set(d, Plus(d, req), WorkType.type.WorkingRecord, WorkType.type.WorkingRecord, step);
                    break;
                case ResetChlStatus:
                    Set(d, Masked(d, req.UnitID, req.Mask("ChannelID")), null, WorkType.type.eNormal, 0);
                    break;
                case (ushort)Cmd.CmdPlus.CLEAR:
                    Set(d, Plus(d, req), null, WorkType.type.eNormal, 0);
                    break;
            }
        }

        /// <summary>
        /// Gives the channels in state from (any state for null) the state to, and the step (null
        /// keeps it).
        /// </summary>
        private static void Set(DeviceEntry d, IEnumerable<ChannelEntry> chls, WorkType.type? from, WorkType.type to, uint? step)
        {
            lock (d.Runs)
            {
                foreach (ChannelEntry chl in chls)
                {
                    ChannelRun run;
                    if (!d.Runs.TryGetValue(chl.RealChlID, out run))
                    {
                        run = new ChannelRun();
                        d.Runs.Add(chl.RealChlID, run);
                    }
                    if (from != null && run.Work != from)
                    {
                        continue;
                    }
                    run.Work = to;
                    run.StepID = step ?? run.StepID;
                }
            }
        }

        /// <summary>
        /// The unit's channels in the mask (bit n-1 = channel n).
        /// </summary>
        private static IEnumerable<ChannelEntry> Masked(DeviceEntry d, int unitNo, ulong mask)
        {
            return d.Channels().Where(c => c.Unit.No == unitNo && c.ChlID <= 64 && (mask & (1UL << (c.ChlID - 1))) != 0);
        }

        /// <summary>
        /// The channels a Plus request lists by number.
        /// </summary>
        private static IEnumerable<ChannelEntry> Plus(DeviceEntry d, Request req)
        {
            List<uint> numbers = Field<uint>(req, "ChNoList").ToList();
            return d.Channels().Where(c => numbers.Contains((uint)c.PlusChlID));
        }

        private static IEnumerable<T> Field<T>(Request req, string name)
        {
            object value;
            return req.Fields.TryGetValue(name, out value) && value is IEnumerable list ? list.OfType<T>() : Enumerable.Empty<T>();
        }
    }
}
