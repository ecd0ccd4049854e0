/*
 * Drives the network client's channel-control commands against the server run by the shared class
 * fixture, for the classic 82, 83-series and Plus device families. A test first looks up its
 * channels with Chl. It may bring them to running or stopped through Running or Stopped, calls
 * Mark, sends one or more commands, and then waits for NetEvents naming the channel's device or
 * counts the request lines the server heard. Bus-map tests write rows into bus_index_map and
 * aux_can_index_map through TestDb and always delete them in finally. Queue tests switch a request
 * to unanswered or failing and switch it back in finally, because every test in the class shares
 * one fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Resource;
using Network;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// Channel control (J9-J19): start, the pre-start map check, stop, continue, jump, clear,
    /// control code, step reset, move, upgrade move and history continue on the classic 82
    /// device 24/1, the 83-series 25/2 and the Plus 27/3; and the per-device queue they rest on.
    /// Each test drives channels of its own, so that the states the stand-in reports for them
    /// (WorkState) stay its own.
    /// </summary>
    public class ChannelJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The three device families under test. OfDevice compares their byte values with
        /// NetEvent.DevType.
        /// </summary>
        private const DevType.type Classic = DevType.type.BTS82;
        private const DevType.type Series83 = DevType.type.BTS83;
        private const DevType.type Plus = DevType.type.BTS85;

        /// <summary>
        /// The one fixture instance given to every test of the class, so any server switch or
        /// database row a test sets must be undone before the test ends.
        /// </summary>
        private readonly StandInFixture _f;

        public ChannelJobTests(StandInFixture f)
        {
            _f = f;
        }

        [Fact]
        public void StartOnTheClassic82DeviceCoversBothUnitsInOneCommand()
        {
            // Channel 1 on units 1 and 2 of classic device 1, so the single start command spans
            // two units.
            Channel a = Chl(Classic, 1, 1, 1), b = Chl(Classic, 1, 2, 1);
            // Given a barcode so the test can check afterwards that the start clears it.
            a.Barcode = "BC-82";
            Step step = CcStep();
            // Mark comes before the send so the waits below see only events raised from this point
            // on.
            _f.Mark();

            _f.Client.SendStartStep(new List<Channel> { a, b }, step, "start82");

            NetEvent started = WaitEvent(NetEvent.type.successStartStep, a);
            Assert.Equal("start82", started.Parent);
            // Msg2 lists the channels in the order they were passed, and Msg3 is the same Step
            // instance that was sent.
            Assert.Equal(new[] { a, b }, (List<Channel>)started.Msg2);
            Assert.Same(step, started.Msg3);
            // Each unit's channels get their test IDs; a started channel's barcode is used up.
            foreach (Channel chl in new[] { a, b })
            {
                // One StartTestID event comes per unit, matched on UnitID, and each one carries
                // exactly one channel entry, the one started on that unit.
                NetEvent ids = _f.WaitEvent(e => e.MsgType == NetEvent.type.StartTestID && OfDevice(e, chl) && e.UnitID == chl.UnitID);
                Assert.Equal(chl.ChlID, ((List<BTSCS.PacketSendTestIDResp.ChlTestID>)ids.Msg1).Single().ChlID);
            }
            Assert.Equal(string.Empty, a.Barcode);
            // The confirmation names the started channels of both units.
            NetEvent confirmed = WaitEvent(NetEvent.type.successSendStart, a);
            // Entries are formatted as unit-channel, so "2-1" is unit 2, channel 1.
            Assert.Equal(new[] { "1-1", "2-1" }, ((List<Channel>)confirmed.Msg2).Select(c => c.UnitID + "-" + c.ChlID));
        }

        [Fact]
        public void StartOn83SeriesByBarcodesConfirmsTheTestIDsTheStartGave()
        {
            // Channels 1 and 2 on unit 1 of 83-series device 2.
            Channel a = Chl(Series83, 2, 1, 1), b = Chl(Series83, 2, 1, 2);
            // One BarcodeDefine per channel, giving "BC-1" and "BC-2".
            List<BarcodeDefine> barcodes = new[] { a, b }
                .Select(c => new BarcodeDefine { DevType = (byte)c.DevType, DevID = c.DevID, UnitID = c.UnitID, ChlID = c.ChlID, Barcode = "BC-" + c.ChlID })
                .ToList();
            _f.Mark();

            // This overload takes DevType.ANY and device 0, so the channels come from the barcode
            // list alone; the started event still names a and b in that order.
            _f.Client.SendStartStep(DevType.type.ANY, 0, CcStep(), barcodes, null, "start83");

            NetEvent started = WaitEvent(NetEvent.type.successStartStep, a);
            Assert.Equal("start83", started.Parent);
            Assert.Equal(new[] { a, b }, (List<Channel>)started.Msg2);
            // On the 83 series, Msg1 of StartTestID is the whole ProtocStart83Resp rather than the
            // per-unit ChlTestID list used on the classic 82.
            BTSCS.ProtocStart83Resp ids = (BTSCS.ProtocStart83Resp)WaitEvent(NetEvent.type.StartTestID, a).Msg1;
            Assert.Equal(new[] { 1, 2 }, ids.StartChlInfoList.Select(i => i.ChlID));
            // The confirmation is built from the start reply's channels, one entry each.
            NetEvent confirmed = WaitEvent(NetEvent.type.successSendStart, a);
            Assert.Equal(new[] { 1, 2 }, ((List<Channel>)confirmed.Msg2).Select(c => c.ChlID));
        }

        [Fact]
        public void StartOnPlusConfirmsWithTheTestIDOfTheStart()
        {
            Channel chl = Chl(Plus, 3, 1, 1);
            _f.Mark();

            _f.Client.SendStartStep(new List<Channel> { chl }, CcStep(), "start85");

            NetEvent confirmed = WaitEvent(NetEvent.type.successSendStart, chl);
            Assert.Equal("start85", confirmed.Parent);
            // On Plus, Msg1 of the confirmation is a uint test ID, which must be nonzero.
            Assert.NotEqual(0u, (uint)confirmed.Msg1);
            Channel sent = Assert.Single((List<Channel>)confirmed.Msg2);
            Assert.Equal(chl.ChlID, sent.ChlID);
        }

        [Fact]
        public void StartWithBusMapsStartsEachMappedChannelOnItsOwnAndSkipsAShortMap()
        {
            // Channels 8, 6 and 7 on unit 2 of Plus device 3. Only a and b get a CAN map.
            Channel shortMap = Chl(Plus, 3, 2, 8), a = Chl(Plus, 3, 2, 6), b = Chl(Plus, 3, 2, 7);
            Step step = CcStep();
            // The step uses one CAN bus, so each channel needs one mapped CAN bus.
            step.ListDbc.Add(new DBC { BusType = DBC.Type.CAN, BusIndex = 1 });
            try
            {
                // The step uses one CAN bus; the first channel maps an RS485 bus only.
                DeleteMaps(shortMap, a, b);
                TestDb.Exec("INSERT INTO bus_index_map VALUES (@p0, @p1, @p2, @p3, 'RS485', 0, 7, 0)", (byte)shortMap.DevType, shortMap.DevID, shortMap.UnitID, shortMap.ChlID);
                // a maps its first CAN bus to bus 5 and b maps its first to bus 6.
                MapBus(a, 0, 5);
                MapBus(b, 0, 6);
                _f.Mark();

                // With the trailing true, the waits below expect each mapped channel to be
                // confirmed by a separate start and shortMap not to be started at all.
                _f.Client.SendStartStep(new List<Channel> { shortMap, a, b }, step, "bus", true);

                foreach (Channel chl in new[] { a, b })
                {
                    // This matches a confirmation tagged "bus" whose channel list holds that one
                    // channel and nothing else.
                    Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.successSendStart && "bus".Equals(e.Parent)
                        && ((List<Channel>)e.Msg2).Select(c => c.ChlID).SequenceEqual(new[] { chl.ChlID })));
                }
                // Exactly two request-518 lines from Plus device 3, the same count as the channels
                // confirmed above.
                Assert.Equal(2, _f.Heard(518, Plus, 3).Count);
            }
            finally
            {
                // The map rows are removed even when an assertion fails, so they cannot affect
                // later tests.
                DeleteMaps(shortMap, a, b);
            }
        }

        [Fact]
        public void PreStartCheckWantsAsManyMappedCanBusesAsTheStepUses()
        {
            Channel chl = Chl(Classic, 1, 2, 8);
            Step step = CcStep();
            // Two CAN buses in the step, so the check needs two mapped CAN buses on the channel.
            step.ListDbc.Add(new DBC { BusType = DBC.Type.CAN, BusIndex = 1 });
            step.ListDbc.Add(new DBC { BusType = DBC.Type.CAN, BusIndex = 2 });
            try
            {
                DeleteMaps(chl);
                // Only sequence 0 is mapped, so the check returns false and puts the channel's ID
                // into msg.
                MapBus(chl, 0, 5);
                string msg = string.Empty;
                Assert.False(_f.Client.CheckBusIndexMap(new List<Channel> { chl }, step, true, ref msg));
                Assert.Contains(chl.devUidUnitChl_ID_ToString(), msg);

                // Mapping sequence 1 makes two CAN buses for two DBCs. The check then passes and
                // leaves msg empty, so msg is reset before each call.
                MapBus(chl, 1, 6);
                msg = string.Empty;
                Assert.True(_f.Client.CheckBusIndexMap(new List<Channel> { chl }, step, true, ref msg));
                Assert.Equal(string.Empty, msg);
            }
            finally
            {
                DeleteMaps(chl);
            }
        }

        [Fact]
        public void PreStartCheckWantsAnAuxCanMapWhoseBusesAreNotTheChannelsOwn()
        {
            Channel chl = Chl(Classic, 1, 2, 8);
            Step step = CcStep();
            step.ListDbc.Add(new DBC { BusType = DBC.Type.CAN, BusIndex = 1 });
            // An aux DBC with a signal to read, on CAN bus 1 like the channel's own DBC.
            DBC aux = new DBC { BusType = DBC.Type.CAN, BusIndex = 1, IsAuxChl = true };
            aux.ListSignal.Add(new DbcSignal { IsRead = true });
            step.ListDbc.Add(aux);
            List<Channel> chls = new List<Channel> { chl };
            try
            {
                // An aux DBC without the channel's aux CAN map.
                DeleteMaps(chl);
                // The channel's own first CAN bus is bus 3.
                MapBus(chl, 0, 3);
                string msg = string.Empty;
                Assert.False(_f.Client.CheckBusIndexMap(chls, step, true, ref msg));
                // With no aux CAN map, msg is exactly the StepExistDbcAux resource text and not a
                // channel ID.
                Assert.Equal(Resource.StepExistDbcAux, msg);
                // So too in a step that uses no bus of its own.
                Step auxOnly = CcStep();
                auxOnly.ListDbc.Add(aux);
                msg = string.Empty;
                Assert.False(_f.Client.CheckBusIndexMap(chls, auxOnly, true, ref msg));

                // The aux map puts the aux DBC on bus 3, the channel's own bus.
                TestDb.Exec("INSERT INTO aux_can_index_map VALUES (@p0, @p1, @p2, @p3, 'SAMPLING', 0, 0), (@p0, @p1, @p2, @p3, 'BUS', 0, 3)",
                    (byte)chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                msg = string.Empty;
                Assert.False(_f.Client.CheckBusIndexMap(chls, step, true, ref msg));
                // The collision fails the check, and msg names the channel.
                Assert.Contains(chl.devUidUnitChl_ID_ToString(), msg);

                // Moving the channel's own CAN bus to 4 removes the collision while the aux map
                // stays on 3, so the check passes.
                TestDb.Exec("UPDATE bus_index_map SET bus_index = 4 WHERE dev_type = @p0 AND dev_id = @p1 AND unit_id = @p2 AND chl_id = @p3",
                    (byte)chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                msg = string.Empty;
                Assert.True(_f.Client.CheckBusIndexMap(chls, step, true, ref msg));
            }
            finally
            {
                DeleteMaps(chl);
            }
        }

        [Fact]
        public void StopOnAClassicDeviceStopsOnlyTheChannelsGiven()
        {
            // Channels 2 and 3 on unit 1 of classic device 1. Both are brought to running before
            // only one is stopped.
            Channel stop = Chl(Classic, 1, 1, 2), keep = Chl(Classic, 1, 1, 3);
            Running(stop, keep);

            _f.Client.SendStop(new List<Channel> { stop }, false);

            // StandInFixture.Wait returns whether the condition came true. The channel states come
            // from the device's reports.
            Assert.True(StandInFixture.Wait(() => stop.WorkTypee == WorkType.type.Stop));
            // Checked right after the stopped channel has changed, so an all-channel stop would
            // already show here.
            Assert.Equal(WorkType.type.WorkingRecord, keep.WorkTypee);
        }

        [Fact]
        public void StopAllOnAClassicDeviceStopsItsRunningChannels()
        {
            Channel chl = Chl(Classic, 1, 1, 4);
            Running(chl);

            // The device is chosen by type and ID alone. The channel is not named, yet it must
            // still reach Stop.
            _f.Client.SendStopAll(Classic, 1, false);

            Assert.True(StandInFixture.Wait(() => chl.WorkTypee == WorkType.type.Stop));
        }

        [Fact]
        public void StopOnPlusStopsOnlyTheChannelsGiven()
        {
            Channel stop = Chl(Plus, 3, 1, 2), keep = Chl(Plus, 3, 1, 3);
            Running(stop, keep);

            _f.Client.SendStop(new List<Channel> { stop }, false);

            Assert.True(StandInFixture.Wait(() => stop.WorkTypee == WorkType.type.Stop));
            Assert.Equal(WorkType.type.WorkingRecord, keep.WorkTypee);
        }

        [Fact]
        public void ContinueOnAClassicDeviceQueuesOneCommandPerUnit()
        {
            // Channel 5 on units 1 and 2 of the same classic device, both stopped before the
            // continue.
            Channel a = Chl(Classic, 1, 1, 5), b = Chl(Classic, 1, 2, 5);
            Stopped(a, b);
            _f.Mark();

            _f.Client.SendContinue(new List<Channel> { a, b });

            foreach (Channel chl in new[] { a, b })
            {
                // Each Continue event lists exactly one channel, which shows the command was split
                // per unit.
                NetEvent e = _f.WaitEvent(ev => ev.MsgType == NetEvent.type.Continue && ((List<Channel>)ev.Msg1).Contains(chl));
                Assert.Same(chl, Assert.Single((List<Channel>)e.Msg1));
            }
            // The second unit's continue goes out when the first is answered.
            Assert.True(StandInFixture.Wait(() => a.WorkTypee == WorkType.type.WorkingRecord && b.WorkTypee == WorkType.type.WorkingRecord));
        }

        [Fact]
        public void ContinueOnPlusResumesTheStoppedChannel()
        {
            Channel chl = Chl(Plus, 3, 1, 4);
            Stopped(chl);
            _f.Mark();

            _f.Client.SendContinue(new List<Channel> { chl });

            Assert.Contains(chl, (List<Channel>)WaitEvent(NetEvent.type.Continue, chl).Msg1);
            Assert.True(StandInFixture.Wait(() => chl.WorkTypee == WorkType.type.WorkingRecord));
        }

        [Fact]
        public void JumpOnAClassic82DeviceMovesTheTestToTheFirstStepGiven()
        {
            Channel chl = Chl(Classic, 1, 1, 6);
            Running(chl);

            // Two step IDs are given; the classic 82 device takes the first, so the channel must
            // land on step 3.
            _f.Client.SendJump(new List<Channel> { chl }, new List<int> { 3, 4 });

            // StepID comes from the channel's reported state, so the test polls for it.
            Assert.True(StandInFixture.Wait(() => chl.StepID == 3));
        }

        [Fact]
        public void JumpOn83SeriesMovesTheTestToTheStepGiven()
        {
            Channel chl = Chl(Series83, 2, 1, 3);
            Running(chl);

            _f.Client.SendJump(new List<Channel> { chl }, new List<int> { 3 });

            Assert.True(StandInFixture.Wait(() => chl.StepID == 3));
        }

        [Fact]
        public void JumpOnPlusMovesTheTestToTheStepGiven()
        {
            Channel chl = Chl(Plus, 3, 1, 5);
            Running(chl);

            _f.Client.SendJump(new List<Channel> { chl }, new List<int> { 3 });

            Assert.True(StandInFixture.Wait(() => chl.StepID == 3));
        }

        [Fact]
        public void ClearFlagOnAClassicDeviceMakesTheStoppedChannelIdle()
        {
            Channel chl = Chl(Classic, 1, 1, 7);
            Stopped(chl);
            _f.Mark();

            _f.Client.SendClearFlag(new List<Channel> { chl });

            Assert.Contains(chl, (List<Channel>)WaitEvent(NetEvent.type.ClearFlag, chl).Msg1);
            // Msg1 is a channel bit mask with bit ChlID-1 set. For channel 7 that is 1 << 6 = 64.
            Assert.Equal(1UL << (chl.ChlID - 1), (ulong)WaitEvent(NetEvent.type.successSendStart, chl).Msg1);
            // eNormal is the idle state reached from Stop by clearing the flag.
            Assert.True(StandInFixture.Wait(() => chl.WorkTypee == WorkType.type.eNormal));
        }

        [Fact]
        public void ClearFlagOnPlusMakesTheStoppedChannelIdle()
        {
            Channel chl = Chl(Plus, 3, 1, 6);
            Stopped(chl);
            _f.Mark();

            _f.Client.SendClearFlag(new List<Channel> { chl });

            Assert.Contains(chl, (List<Channel>)WaitEvent(NetEvent.type.ClearFlag, chl).Msg1);
            Assert.True(StandInFixture.Wait(() => chl.WorkTypee == WorkType.type.eNormal));
        }

        [Fact]
        public void ChannelControlGoesToTheChannelAtOnce()
        {
            Channel chl = Chl(Classic, 1, 1, 8);
            _f.Mark();

            _f.Client.SendChlCtrl(chl, 1);

            // Heard lines take the form "req <number> <name> dev <type>/<id> unit ... chl ...".
            // 24/1 is classic device 1, and the line must appear with no queued command ahead of
            // it.
            Assert.True(StandInFixture.Wait(() => _f.Heard().Contains("req 220 ProtocSendChlCtrl dev 24/1 unit 1 chl ChlID 8")));
        }

        [Fact]
        public void ResetStepOnAClassic82DeviceReportsTheResultForTheChannel()
        {
            // Unit 2, channel 2 of classic device 1.
            ResetStepReportsTheResult(Chl(Classic, 1, 2, 2));
        }

        [Fact]
        public void ResetStepOn83SeriesReportsTheResultForTheChannel()
        {
            ResetStepReportsTheResult(Chl(Series83, 2, 1, 4));
            // A step that cannot be encoded is reported and not sent.
            Step bad = CcStep();
            // StartStepID 9 names no step in the program, whose only step is 1, so encoding the
            // step fails.
            bad.StartStepID = 9;
            _f.Mark();
            _f.Client.SendResetStep(Chl(Series83, 2, 1, 4), bad, "bad");
            // Chl is called again here, and it returns the channel as the client holds it at this
            // point.
            Assert.NotNull(WaitEvent(NetEvent.type.EncodeStepFailed, Chl(Series83, 2, 1, 4)));
            // No request 183 reached device 2 after the Mark, so the bad step was never sent.
            Assert.Empty(_f.Heard(183, Series83, 2));
        }

        [Fact]
        public void ResetStepOnPlusReportsTheResultForTheChannel()
        {
            ResetStepReportsTheResult(Chl(Plus, 3, 1, 7));
        }

        [Fact]
        public void MoveOnAClassic82DeviceEndsOnTheTarget()
        {
            MoveEndsOnTheTarget(Chl(Classic, 1, 2, 3), Chl(Classic, 1, 2, 4));
        }

        [Fact]
        public void MoveOn83SeriesEndsOnTheTarget()
        {
            MoveEndsOnTheTarget(Chl(Series83, 2, 1, 5), Chl(Series83, 2, 1, 6));
        }

        [Fact]
        public void MoveOnPlusEndsOnTheTarget()
        {
            // On Plus the source and the target are on different units, 1 and 2.
            MoveEndsOnTheTarget(Chl(Plus, 3, 1, 8), Chl(Plus, 3, 2, 1));
        }

        [Fact]
        public void UpgradeMoveOn83SeriesEndsOnTheTargetWithTheCallersIndex()
        {
            UpgradeMoveEndsOnTheTarget(Chl(Series83, 2, 1, 6), Chl(Series83, 2, 1, 7));
        }

        [Fact]
        public void UpgradeMoveOnPlusEndsOnTheTargetWithTheCallersIndex()
        {
            UpgradeMoveEndsOnTheTarget(Chl(Plus, 3, 2, 2), Chl(Plus, 3, 2, 3));
        }

        [Fact]
        public void HistoryContinueOn83SeriesReportsTheHistoryAndLeavesTheChannelStopped()
        {
            // Neither resume nor recover is asked: the channel stays stopped.
            HistoryContinueReports(Chl(Series83, 2, 1, 8), Chl(Series83, 2, 1, 1), WorkType.type.Stop);
        }

        [Fact]
        public void HistoryContinueOnPlusReportsTheHistoryAndTheChannel()
        {
            // The Plus continue ends with a resume, which runs the channel.
            HistoryContinueReports(Chl(Plus, 3, 2, 4), Chl(Plus, 3, 2, 5), WorkType.type.WorkingRecord);
        }

        [Fact]
        public void AnUnansweredHeadIsSentOnceMoreThenDroppedBeforeItsDeviceGoesOn()
        {
            // start and behind share classic device 1 and so queue in order; other is on 83-series
            // device 2 with its own queue.
            Channel start = Chl(Classic, 1, 2, 6), behind = Chl(Classic, 1, 2, 7), other = Chl(Series83, 2, 1, 3);
            // The classic 82 start opens with its barcodes (request 214).
            _f.Server.SetUnanswered(214, true);
            try
            {
                _f.Mark();
                // The order matters: start heads device 24/1's queue and behind waits behind it.
                _f.Client.SendStartStep(new List<Channel> { start }, CcStep(), "late");
                _f.Client.SendResetStep(behind, CcStep(), "behind");
                _f.Client.SendResetStep(other, CcStep(), "other");

                // Another device's queue goes on while this one waits.
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.ResetStepResult && "other".Equals(e.Parent)));
                // Nothing of request 171 came from classic device 1 yet, so behind is still held
                // by the unanswered head.
                Assert.Empty(_f.Heard(171, Classic, 1));

                // The timeout event carries the caller's tag in Msg4 and the started channels in
                // Msg2.
                NetEvent timeOut = WaitEvent(NetEvent.type.StartTestTimeOut, start);
                Assert.Equal("late", timeOut.Msg4);
                Assert.Equal(new[] { start }, (List<Channel>)timeOut.Msg2);
                // Request 214 was heard twice: the first send and one resend before the head was
                // dropped.
                Assert.Equal(2, _f.Heard(214, Classic, 1).Count);
            }
            finally
            {
                _f.Server.SetUnanswered(214, false);
            }
            // The next command of the device goes out once the head is dropped.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.ResetStepResult && "behind".Equals(e.Parent)));
            List<string> heard = _f.Heard();
            // The first request 171 on device 24/1 comes after its last request 214, so behind
            // went out only after the head was dropped.
            Assert.True(heard.FindIndex(l => l.StartsWith("req 171 ") && l.Contains(" dev 24/1 ")) > heard.FindLastIndex(l => l.StartsWith("req 214 ") && l.Contains(" dev 24/1 ")));
        }

        [Fact]
        public void AReplyToAnotherCommandLeavesTheHeadInItsStage()
        {
            // Channel 8 moves to channel 2 on unit 2 of classic device 1.
            Channel moveFrom = Chl(Classic, 1, 2, 8), moveTo = Chl(Classic, 1, 2, 2);
            // The move's stage after its stop: the copy of the source's map (request 176).
            _f.Server.SetUnanswered(176, true);
            try
            {
                _f.Mark();
                _f.Client.SendMoveChl(moveFrom, moveTo, false);
                // Wait until the copy has gone out once and is held unanswered.
                Assert.True(StandInFixture.Wait(() => _f.Heard(176, Classic, 1).Count == 1));
                // A stop reply while a move is queued is matched against the move's stop stage.
                _f.Client.SendStopAll(Classic, 1, false);
                // The wait for the second request 10 on the device ensures the stop-all's reply
                // has arrived while the move sits at its copy stage.
                Assert.True(StandInFixture.Wait(() => _f.Heard(10, Classic, 1).Count == 2));
            }
            finally
            {
                // Answering is switched back on, so the copy's resend is answered and the move can
                // finish.
                _f.Server.SetUnanswered(176, false);
            }
            Assert.NotNull(WaitEvent(NetEvent.type.MoveSuccess, moveTo));
            // The map is read again only after the copy was answered (on its resend).
            Assert.Equal(2, _f.Heard(176, Classic, 1).Count);
            List<string> heard = _f.Heard();
            // The first request 98 on device 24/1 comes after the last request 176, so the map was
            // read only after the copy was answered.
            Assert.True(heard.FindIndex(l => l.StartsWith("req 98 ") && l.Contains(" dev 24/1 ")) > heard.FindLastIndex(l => l.StartsWith("req 176 ")));
        }

        [Fact]
        public void AMoveWhoseMapIsNotReadAgainFailsOnceAndTheQueueGoesOn()
        {
            Channel moveFrom = Chl(Classic, 1, 2, 3), moveTo = Chl(Classic, 1, 2, 4), behind = Chl(Classic, 1, 2, 2);
            // The source is running so the move gets as far as reading the map again, which is
            // request 98 here, set to fail.
            Running(moveFrom);
            _f.Server.SetFailing(98, true);
            try
            {
                _f.Mark();
                _f.Client.SendMoveChl(moveFrom, moveTo, false);
                _f.Client.SendResetStep(behind, CcStep(), "behind");
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.ResetStepResult && "behind".Equals(e.Parent)));
                // Since the Mark, exactly one failedMove event was raised and one request 98 was
                // heard, so the failed read was not retried.
                Assert.Single(_f.Since(NetEvent.type.failedMove));
                Assert.Single(_f.Heard(98, Classic, 1));
            }
            finally
            {
                _f.Server.SetFailing(98, false);
                // The failed read left the device without channels.
                _f.Mark();
                _f.Client.UpdateDevice((byte)Classic, 1);
                Assert.NotNull(_f.WaitEvent(NetEvent.type.updateChlMap));
            }
        }

        [Fact]
        public void AFailedStageDropsTheRestOfItsCommandAndTheQueueGoesOn()
        {
            // Channels 4 and 5 on unit 1 of 83-series device 2; request 171 fails for both
            // commands.
            Channel start = Chl(Series83, 2, 1, 4), behind = Chl(Series83, 2, 1, 5);
            // Both commands send their steps (request 171).
            _f.Server.SetFailing(171, true);
            try
            {
                _f.Mark();
                _f.Client.SendStartStep(new List<Channel> { start }, CcStep(), "failed");
                _f.Client.SendResetStep(behind, CcStep(), "behind");

                NetEvent failed = _f.WaitEvent(e => e.MsgType == NetEvent.type.failedSendStep && "failed".Equals(e.Parent));
                // Msg1 of failedSendStep is the uint 1.
                Assert.Equal(1u, failed.Msg1);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.failedSendStep && "behind".Equals(e.Parent)));
            }
            finally
            {
                _f.Server.SetFailing(171, false);
            }
            // Neither request 235 nor request 183 reached device 2, so the stages after the failed
            // step send were dropped for both commands.
            Assert.Empty(_f.Heard(235, Series83, 2));
            Assert.Empty(_f.Heard(183, Series83, 2));
        }

        [Fact]
        public void RequestsForADeviceTheServerLacksOrForTheChannelsOfAnOfflineOneFail()
        {
            // Channel 1, unit 0 of Plus device 4. Chl finds it in the client even though its
            // device is offline.
            Channel offline = Chl(Plus, 4, 0, 1);
            _f.Mark();

            // Device 99 is one the client has no entry for, as the null lookup below confirms.
            _f.Client.SendRestartZwj(Classic, 99);
            _f.Client.SendStartStep(new List<Channel> { offline }, CcStep(), "offline");

            // The start fails; the restart before it on the link took no device offline and back.
            Assert.Equal(1, Convert.ToInt32(WaitEvent(NetEvent.type.failedSendStart, offline).Msg1));
            // No event of any type named classic device 99 after the Mark.
            Assert.Empty(_f.Since(e => e.DevType == (byte)Classic && e.DevID == 99));
            Assert.Null(_f.Client.LookForDev(Classic, 99));
        }

        /// <summary>
        /// Sends a default step as a reset and checks the ResetStep event, the result, and that the
        /// channel runs afterwards.
        /// </summary>
        private void ResetStepReportsTheResult(Channel chl)
        {
            Step step = CcStep();
            _f.Mark();

            _f.Client.SendResetStep(chl, step, "reset");

            // The ResetStep event carries the channel object itself in Msg1.
            Assert.Same(chl, WaitEvent(NetEvent.type.ResetStep, chl).Msg1);
            NetEventResetStep result = (NetEventResetStep)WaitEvent(NetEvent.type.ResetStepResult, chl);
            Assert.Equal("reset", result.Parent);
            // A zero Result is the success the test expects, and Msg1 of the result is the Step
            // instance that was sent.
            Assert.Equal(0u, result.Result);
            Assert.Equal(chl.ChlID, result.ChlID);
            Assert.Same(step, result.Msg1);
            // Now is used with ?. because the client may hand out a new Channel object or none
            // while the device map is rebuilt.
            Assert.True(StandInFixture.Wait(() => Now(chl)?.WorkTypee == WorkType.type.WorkingRecord));
        }

        /// <summary>
        /// Starts the source, moves it without the flag, and checks the source fields and the
        /// target channel the MoveSuccess event carries.
        /// </summary>
        private void MoveEndsOnTheTarget(Channel moveFrom, Channel moveTo)
        {
            Running(moveFrom);
            _f.Mark();

            _f.Client.SendMoveChl(moveFrom, moveTo, false);

            // The success is raised under the target's device, and it names both the source's
            // device and channel.
            NetEventMove moved = (NetEventMove)WaitEvent(NetEvent.type.MoveSuccess, moveTo);
            Assert.Equal(moveFrom.DevID, moved.MoveFromDevID);
            Assert.Equal(moveFrom.ChlID, moved.MoveFromChlID);
            Assert.Equal(moveTo.ChlID, moved.ChlID);
            Assert.Equal(moveTo.ChlID, ((Channel)moved.Msg2).ChlID);
            // The target goes on with the source's test, at the step the start set.
            Assert.True(StandInFixture.Wait(() => Now(moveTo)?.WorkTypee == WorkType.type.WorkingRecord && Now(moveTo).StepID == 1));
        }

        private void UpgradeMoveEndsOnTheTarget(Channel moveFrom, Channel moveTo)
        {
            Running(moveFrom);
            _f.Mark();

            // 7 is the caller's index and the GUID bytes are a fresh 16-byte value. The index must
            // come back in Msg3.
            _f.Client.SendUpgradeMove(moveFrom, moveTo, CcStep(), 7, Guid.NewGuid().ToByteArray());

            NetEventMove moved = (NetEventMove)WaitEvent(NetEvent.type.MoveSuccess, moveTo);
            Assert.Equal(moveFrom.ChlID, moved.MoveFromChlID);
            Assert.Equal(moveTo.ChlID, moved.ChlID);
            Assert.Equal(7, moved.Msg3);
            Assert.True(StandInFixture.Wait(() => Now(moveTo)?.WorkTypee == WorkType.type.WorkingRecord));
        }

        private void HistoryContinueReports(Channel chl, Channel hisChl, WorkType.type after)
        {
            _f.Mark();

            // 4711 is the history test ID, which must come back as HisTestID. The returned index
            // identifies this command's events.
            uint index = _f.Client.SendHisContinue(chl, 0, hisChl, 4711, null, null, CcStep(), 0, false, false, 0, 0, 0);

            // The event carries the index the send returned.
            Assert.NotEqual(0u, index);
            // Matching on GlobalCmdIndex rather than on the device means no other command's
            // success is picked up.
            NetEventHisContinue done = (NetEventHisContinue)_f.WaitEvent(e => e.MsgType == NetEvent.type.HisContinueSuccess && e.GlobalCmdIndex == index);
            Assert.NotNull(done);
            Assert.Equal(4711u, done.HisTestID);
            Assert.Equal(hisChl.ChlID, done.MoveFromChlID);
            Assert.Equal(chl.ChlID, done.ChlID);
            // The expected end state is given by the caller: Stop on the 83 series, WorkingRecord
            // on Plus.
            Assert.True(StandInFixture.Wait(() => Now(chl)?.WorkTypee == after));
        }

        /// <summary>
        /// The first event of the type since the last Mark that names the channel's device.
        /// </summary>
        private NetEvent WaitEvent(NetEvent.type t, Channel chl)
        {
            // Returns null when nothing matches; the assert turns that into a test failure here.
            NetEvent e = _f.WaitEvent(ev => ev.MsgType == t && OfDevice(ev, chl));
            Assert.NotNull(e);
            return e;
        }

        private static bool OfDevice(NetEvent e, Channel chl)
        {
            // Only the device is compared, not the unit or the channel, so callers that need a
            // unit or channel filter add it themselves.
            return e.DevType == (byte)chl.DevType && e.DevID == chl.DevID;
        }

        private Channel Chl(DevType.type type, int devID, int unitID, int chlID)
        {
            // Looks up the channel in the client's map; a missing channel fails the test
            // immediately.
            Channel chl = _f.Client.LookForChl(type, devID, unitID, chlID);
            Assert.NotNull(chl);
            return chl;
        }

        /// <summary>
        /// The channel as the client holds it now (a move reads the device's map again); null
        /// while the map is rebuilt.
        /// </summary>
        private Channel Now(Channel chl)
        {
            // Looks up the channel again each time instead of reusing the object, because a move
            // may replace it.
            return _f.Client.LookForChl(chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
        }

        /// <summary>
        /// A step program of one constant-current step.
        /// </summary>
        private static Step CcStep()
        {
            // Each call makes a new GUID, so no two steps share one. StartStepID 1 matches the
            // only StepItem below.
            Step step = new Step { StepFileName = "cc.xml", TestName = "cc", SN = "SN-CC", StartStepID = 1, GUID = Guid.NewGuid() };
            // Step type 1: constant current.
            step.ListStep.Add(new StepItem { StepID = 1, StepType = (StepType.type)1, Limit = new StepLimit { Curr = 1, Time = 60 } });
            return step;
        }

        /// <summary>
        /// Starts a test on the channels (of one device) and waits until they report it running.
        /// </summary>
        private void Running(params Channel[] chls)
        {
            // A start with no caller tag. Every channel must reach WorkingRecord before the helper
            // returns.
            _f.Client.SendStartStep(chls.ToList(), CcStep());
            Assert.True(StandInFixture.Wait(() => chls.All(c => c.WorkTypee == WorkType.type.WorkingRecord)));
        }

        /// <summary>
        /// Starts and stops a test on the channels and waits until they report it stopped.
        /// </summary>
        private void Stopped(params Channel[] chls)
        {
            Running(chls);
            // The stop is sent only after Running confirmed the test, so the wait for Stop cannot
            // be met by a channel that never started.
            _f.Client.SendStop(chls.ToList(), false);
            Assert.True(StandInFixture.Wait(() => chls.All(c => c.WorkTypee == WorkType.type.Stop)));
        }

        /// <summary>
        /// Maps the channel's seq-th CAN bus to bus.
        /// </summary>
        private static void MapBus(Channel chl, int seq, int bus)
        {
            // The last column is always 0. seq is the position among the channel's CAN buses, and
            // bus is the bus it maps to.
            TestDb.Exec("INSERT INTO bus_index_map VALUES (@p0, @p1, @p2, @p3, 'CAN', @p4, @p5, 0)", (byte)chl.DevType, chl.DevID, chl.UnitID, chl.ChlID, seq, bus);
        }

        /// <summary>
        /// Drops the bus-index and aux CAN maps of the channels.
        /// </summary>
        private static void DeleteMaps(params Channel[] chls)
        {
            foreach (Channel chl in chls)
            {
                foreach (string table in new[] { "bus_index_map", "aux_can_index_map" })
                {
                    // The table name comes only from the fixed array above; the channel keys are
                    // passed as parameters.
                    TestDb.Exec("DELETE FROM " + table + " WHERE dev_type = @p0 AND dev_id = @p1 AND unit_id = @p2 AND chl_id = @p3",
                        (byte)chl.DevType, chl.DevID, chl.UnitID, chl.ChlID);
                }
            }
        }
    }
}
