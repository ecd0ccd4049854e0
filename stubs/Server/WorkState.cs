// Part of the stand-in server: what each channel is doing, as the commands left it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;

namespace StandInServer
{
    /// <summary>
    /// A main channel's test (whether it runs and at which step) and its sound/light alarm.
    /// </summary>
    public class ChannelRun
    {
        /// <summary>The work state (WorkType.type: idle, working or stopped).</summary>
        public WorkType.type Work { get; set; }

        /// <summary>The step the test is at; 0 while idle.</summary>
        public uint StepID { get; set; }

        /// <summary>The alarm flags; 0 while the alarm is silent.</summary>
        public uint Alarm { get; set; }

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
    /// jump moves the working ones to its step, a clear makes them idle; a move gives the
    /// target the source's test and leaves the source idle; the continue of a move, upgrade
    /// move, step reset or history (classic 179), a Plus step reset and a Plus history set
    /// their channel working, a history continue that asks to stay stopped stops it. The
    /// real-time data reports them; a channel no request touched is idle. The alarms start as
    /// the table's units list them and change as the clears (classic 120, Plus SET_ALARM)
    /// write them.
    /// </summary>
    internal static class WorkState
    {
        // Classic request codes.
        private const ushort Stop = 10;
        private const ushort Continue = 13;
        private const ushort Start70 = 111;
        private const ushort Jump = 112;
        private const ushort SetAlarm = 120;
        private const ushort ResetChlStatus = 151;
        private const ushort Move = 178;
        private const ushort SpecialContinue = 179;
        private const ushort Start80 = 189;
        private const ushort Jump83 = 236;

        /// <summary>
        /// The requests that change the channels' tests or alarms; an offline device refuses them.
        /// </summary>
        public static readonly HashSet<ushort> Changing = new HashSet<ushort>
        {
            Start70, Start80, (ushort)ProtoType.ProtocStart83, (ushort)Cmd.CmdPlus.START, Stop, (ushort)Cmd.CmdPlus.STOP,
            Continue, (ushort)Cmd.CmdPlus.CTNUE, Jump, Jump83, (ushort)Cmd.CmdPlus.JUMP, ResetChlStatus, (ushort)Cmd.CmdPlus.CLEAR,
            Move, (ushort)Cmd.CmdPlus.MOVE, SpecialContinue, (ushort)Cmd.CmdPlus.RESET_STEP, (ushort)Cmd.CmdPlus.TF_CTNUE,
            SetAlarm, (ushort)Cmd.CmdPlus.SET_ALARM,
        };

        public static ChannelRun Of(DeviceEntry d, ChannelEntry chl)
        {
            lock (d.Runs)
            {
                ChannelRun run = Run(d, chl);
                return new ChannelRun { Work = run.Work, StepID = run.StepID, Alarm = run.Alarm };
            }
        }

        /// <summary>
        /// Changes the tests or alarms of the channels the request names, where the request
        /// starts, stops, continues, jumps, clears, moves or silences; a move's source may be on
        /// another device of the table.
        /// </summary>
        public static void Apply(DeviceTable table, DeviceEntry d, Request req)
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
                case Move:
                    PacketMoveChl move = (PacketMoveChl)req.Packet;
                    Carry(table.Find(move.FromDevType, move.FromDevID), c => c.Unit.No == move.FromUnitID && c.ChlID == move.FromChlID,
                        table.Find(move.ToDevType, move.ToDevID), c => c.Unit.No == move.ToUnitID && c.ChlID == move.ToChlID);
                    break;
                case (ushort)Cmd.CmdPlus.MOVE:
                    TPacketMove.Builder plusMove = ((TPacketMove)req.Message).ToBuilder();
                    Carry(table.Find((int)plusMove.FromDevType, (int)plusMove.FromDevID), c => c.PlusChlID == plusMove.FromChNo,
                        d, c => c.PlusChlID == plusMove.ToChNo);
                    break;
                case SpecialContinue:
                    bool stays = req.Number("ContinueType") == (int)PacketSpecialContinue.Type.RecoverStopStatus;
                    Set(d, Masked(d, req.UnitID, req.Mask("ChannelID")), null, stays ? WorkType.type.Stop : WorkType.type.WorkingRecord, null);
                    break;
                case (ushort)Cmd.CmdPlus.RESET_STEP:
                case (ushort)Cmd.CmdPlus.TF_CTNUE:
                    Set(d, d.Channels().Where(c => c.PlusChlID == req.Number("ChNo")), null, WorkType.type.WorkingRecord, null);
                    break;
                case SetAlarm:
                    foreach (AlarmChl a in Field<AlarmChl>(req, "ListChl"))
                    {
                        WriteAlarm(d, d.Channels().Where(c => c.Unit.No == a.UnitID && c.ChlID == a.ChlID), a.Alarm);
                    }
                    break;
                case (ushort)Cmd.CmdPlus.SET_ALARM:
                    foreach (TProtoVWResetOne one in Field<TProtoVWResetOne>(req, "VWSetList"))
                    {
                        WriteAlarm(d, d.Channels().Where(c => c.PlusChlID == one.ChNo), one.State);
                    }
                    break;
            }
        }

        /// <summary>
        /// The channel's test, made when no request has touched it yet: idle, with the alarm the
        /// table gives it. Call it with d.Runs locked.
        /// </summary>
        private static ChannelRun Run(DeviceEntry d, ChannelEntry chl)
        {
            ChannelRun run;
            if (!d.Runs.TryGetValue(chl.RealChlID, out run))
            {
                uint alarm;
                run = new ChannelRun { Alarm = chl.Unit.Alarms.TryGetValue(chl.ChlID, out alarm) ? alarm : 0 };
                d.Runs.Add(chl.RealChlID, run);
            }
            return run;
        }

        /// <summary>
        /// Moves the test of the source channel to the target channel; the source goes idle.
        /// </summary>
        private static void Carry(DeviceEntry from, Func<ChannelEntry, bool> source, DeviceEntry to, Func<ChannelEntry, bool> target)
        {
            if (from == null || to == null)
            {
                return;
            }
            foreach (ChannelEntry chl in from.Channels().Where(source))
            {
                ChannelRun run = Of(from, chl);
                Set(from, new[] { chl }, null, WorkType.type.eNormal, 0);
                Set(to, to.Channels().Where(target), null, run.Work, run.StepID);
            }
        }

        /// <summary>
        /// Gives the channels' alarms the flags written.
        /// </summary>
        private static void WriteAlarm(DeviceEntry d, IEnumerable<ChannelEntry> chls, uint alarm)
        {
            lock (d.Runs)
            {
                foreach (ChannelEntry chl in chls)
                {
                    Run(d, chl).Alarm = alarm;
                }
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
                    ChannelRun run = Run(d, chl);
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
