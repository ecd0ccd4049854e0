/*
 * Drives a Client against the fixture's server and checks what it sends, what events it raises and
 * what device and channel state it keeps. A test typically calls Mark, then either calls a Send
 * method on the client or has the server Push a packet, and then waits with WaitEvent or Since for
 * the NetEvent the client raises. Requests that raise no event are checked with Heard, which
 * returns the packets the server received while the given action ran. Each class gets its own
 * StandInFixture instance, shared by all of that class's tests, so a test that changes server
 * behaviour or client settings restores them in a finally block. DeviceDiscoveryJobTests reads
 * events from the login onward, and DeviceLinkJobTests stops and restarts the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BTSCS;
using BTSPLUS;
using Common;
using Common.Nda;
using Google.ProtocolBuffers;
using Network;
using StandInServer;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// Devices and their data (J2, J4-J8, J20-J26, J28-J32, J67, J68): heartbeat and server
    /// health, the device maps, the channel view, selection and real-time data, parallel groups,
    /// reserved pauses, device info, versions, serial numbers, IP, ID, restart, alarms, lights,
    /// clock, TFTP and the server's pushes. Requests that raise nothing are checked as the
    /// stand-in server hears them.
    /// </summary>
    public class DeviceJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The three devices most tests work on, each kind paired with its ID in the device table.
        /// Classic channels are looked up by unit from 1, while every Plus channel sits on unit 0.
        /// </summary>
        private const DevType.type Classic = DevType.type.BTS82;
        private const ushort ClassicID = 1;
        private const DevType.type Series83 = DevType.type.BTS83;
        private const ushort Series83ID = 2;
        private const DevType.type Plus = DevType.type.BTS85;
        private const ushort PlusID = 3;

        /// <summary>
        /// The stand-in server's devices, for the values its replies carry.
        /// </summary>
        internal static readonly DeviceTable Table = DeviceTable.Load(DeviceTable.DefaultPath);

        /// <summary>
        /// xUnit creates one fixture per test class and hands the same instance to every test in
        /// it. Client state, server failure switches and selections therefore carry over from one
        /// test to the next.
        /// </summary>
        private readonly StandInFixture _f;

        public DeviceJobTests(StandInFixture f)
        {
            _f = f;
        }

        /// <summary>
        /// The one client that every test in this class drives.
        /// </summary>
        private Client C
        {
            get { return _f.Client; }
        }

        /// <summary>
        /// Looks the channel up afresh on each call, because a reload or device info replaces the
        /// Channel objects. After a rebuild, tests fetch channels again rather than keeping the old
        /// references.
        /// </summary>
        private Channel Chl(DevType.type devType, ushort devID, int unitID, int chlID)
        {
            return C.LookForChl(devType, devID, unitID, chlID);
        }

        /// <summary>
        /// Matches on event type, device kind and device ID. The event carries the kind as a byte,
        /// so the enum is cast before comparing.
        /// </summary>
        private NetEvent WaitEvent(NetEvent.type t, DevType.type devType, ushort devID)
        {
            return _f.WaitEvent(e => e.MsgType == t && e.DevType == (byte)devType && e.DevID == devID);
        }

        /// <summary>
        /// Fixed-size reply buffers are padded with NUL characters. Trimming them lets the text
        /// compare equal to the table's strings.
        /// </summary>
        private static string Text(byte[] buf)
        {
            return StrChg.ByteToStr(buf).TrimEnd('\0');
        }

        // J2

        [Fact]
        public void HeartbeatReplyUpdatesTheServerHealth()
        {
            // Marks first so that only a heartbeat reply arriving from now on is accepted, not one
            // from before this test.
            _f.Mark();
            NetEvent e = _f.WaitEvent(NetEvent.type.ClientHeartBeatResp);
            Assert.NotNull(e);
            TRespClientHeart heart = Assert.IsType<TRespClientHeart>(e.Msg1);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.ServiceStatus));
            // Requiring a non-zero total means the equality checks below cannot pass just because
            // both sides are zero.
            Assert.True(C.NdcTotalDisk > 0);
            Assert.Equal(heart.NdcRootTotalDisk, C.NdcTotalDisk);
            Assert.Equal(heart.DbRootTotalDisk, C.DbTotalDisk);
            Assert.Equal(heart.NdcRoot, C.NdcRoot);
            Assert.True(C.SvrEnable);
        }

        [Fact]
        public void HeartbeatAfterASmallReleaseOfDiskSpaceStillUpdatesTheServerHealth()
        {
            // A release of 100M or more starts the samples again; then ten falling samples, a
            // release under 100M that keeps them, and ten more, all above the first ten.
            List<int> free = new List<int> { 1000000000 };
            // Ten falling samples from 1000 down to 991.
            free.AddRange(Enumerable.Range(0, 10).Select(i => 1000 - i));
            // Eleven samples from 1090 down to 1080. The first one rises 99 above 991, under the
            // 100 release that would start the samples again; the ten after it are all above the
            // first ten.
            free.AddRange(Enumerable.Range(0, 11).Select(i => 1090 - i));
            _f.Mark();
            foreach (int f in free)
            {
                // Each reply sets only the NDC root's free disk, so the samples differ in that
                // value alone.
                _f.Server.Push(new PacketPlusResp((ushort)Cmd.CmdPlus.RESP_HEART_BEAT, TRespClientHeart.CreateBuilder().SetNdcRootFreeDisk(f).Build()));
            }
            // 1080 is the last value pushed, so finding it proves the client still raised the
            // heartbeat event after every sample in the series.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.ClientHeartBeatResp && ((TRespClientHeart)e.Msg1).NdcRootFreeDisk == 1080));
        }

        // J4

        [Fact]
        public void ClassicDeviceIsReadAgainWithItsChannelsAuxChannelsAndRanges()
        {
            // The first unit supplies the channel ranges, and the table's single aux unit supplies
            // the aux ranges.
            UnitEntry unit = Table.Find((int)Classic, ClassicID).Units[0];
            UnitEntry box = Table.Find((int)Classic, ClassicID).Units.Single(u => u.Kind == UnitEntry.Aux);
            // Set on the channel object from before the reload, so the check after the reload
            // shows the value was carried into the new channel.
            Chl(Classic, ClassicID, 1, 1).TestID = 77;
            _f.Mark();
            C.UpdateDevice((byte)Classic, ClassicID);
            // The ranges of both units, read after the map was rebuilt.
            Assert.True(StandInFixture.Wait(() =>
            {
                // Narrows the events to this device's, then finds where the channel map was
                // rebuilt. Only range reads after that point count, because reads on the old map
                // would be lost.
                List<NetEvent> seen = _f.Since(e => e.DevType == (byte)Classic && e.DevID == ClassicID);
                int map = seen.FindIndex(e => e.MsgType == NetEvent.type.updateChlMap);
                // Both units 1 and 2 must have a getChlInfo event after the map rebuild before the
                // test goes on.
                return map >= 0 && new[] { 1, 2 }.All(u => seen.Skip(map).Any(e => e.MsgType == NetEvent.type.getChlInfo && e.UnitID == u));
            }));
            List<Channel> chls = C.LookForAllChls(Classic).Where(c => c.DevID == ClassicID).ToList();
            Assert.Equal(16, chls.Count);
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            // The rebuilt channel keeps what the old one knew.
            Assert.Equal(77u, c1.TestID);
            Assert.Equal(unit.ChgRange, c1.ChgCurrRange);
            Assert.Equal(unit.StepRanges, c1.ListStepRange);
            AuxChl aux = Assert.Single(c1.ListAuxChl);
            Assert.Equal(ChlType.type.TempChl, aux.ChlType);
            // The dictionary and the list hold the same aux object, keyed by aux channel number 1,
            // so updating one updates the other.
            Assert.Same(aux, c1.DicAuxChl[1]);
            // The aux ranges come after the map.
            Assert.Equal((uint)box.TempRange, aux.TempRange);
            Assert.Equal((uint)box.VoltRange, aux.VoltRange);
            // Only unit 1's channel 1 has an aux channel; unit 2's first channel gets none.
            Assert.Empty(Chl(Classic, ClassicID, 2, 1).ListAuxChl);
        }

        // J5

        [Fact]
        public void PlusDeviceInfoRebuildsItsChannelsFromTheUnits()
        {
            DeviceEntry row = Table.Find((int)Plus, PlusID);
            UnitEntry unit = row.Units[0];
            Chl(Plus, PlusID, 0, 1).TestID = 78;
            // Cleared first, so the true value read at the end can only have come from this device
            // info.
            C.dicCailTool[ValueValidate.MakeDevUid((byte)Plus, PlusID)] = false;
            _f.Mark();
            // Device 4 is asked first. Its reply raises DevInfoPlus but no getDevInfo, because its
            // remark is blank.
            C.SendGetPlusDevInfo(Plus, 4);
            C.SendGetPlusDevInfo(Plus, PlusID);
            Assert.NotNull(WaitEvent(NetEvent.type.DevInfoPlus, Plus, PlusID));
            Assert.Equal(row.Remark, WaitEvent(NetEvent.type.getDevInfo, Plus, PlusID).Msg2);
            // Device 4 was answered first; its remark is blank and is not passed on.
            Assert.NotEmpty(_f.Since(e => e.MsgType == NetEvent.type.DevInfoPlus && e.DevID == 4));
            Assert.Empty(_f.Since(e => e.MsgType == NetEvent.type.getDevInfo && e.DevID == 4));
            // Unit n holds channels (n - 1) * 8 + 1 ..., all on unit 0; the aux box makes none.
            List<Channel> chls = C.LookForAllChls(Plus).Where(c => c.DevID == PlusID).ToList();
            // With eight channels per unit, unit 1 gives channels 1 to 8 and unit 2 gives 9 to 16,
            // all on unit 0.
            Assert.Equal(Enumerable.Range(1, 16), chls.Select(c => c.ChlID).OrderBy(id => id));
            Assert.All(chls, c => Assert.Equal(0, c.UnitID));
            Channel c1 = Chl(Plus, PlusID, 0, 1);
            Assert.Equal(78u, c1.TestID);
            // A Plus channel takes its charge range from the last step range, whereas a Classic
            // channel takes the unit's ChgRange.
            Assert.Equal(unit.StepRanges.Last(), c1.ChgCurrRange);
            Assert.Equal(unit.StepRanges, c1.ListStepRange);
            AuxChl aux = Assert.Single(c1.ListAuxChl);
            Assert.Equal(ChlType.type.TempChl, aux.ChlType);
            Assert.True(aux.IsXwjOnline);
            // PlusAuxMap is 1 for the single temperature aux channel on channel 1.
            Assert.Equal(1, aux.PlusAuxMap);
            Assert.True(C.dicCailTool[ValueValidate.MakeDevUid((byte)Plus, PlusID)]);
            // The table's software version is stored on the device as ZwjVer.
            Assert.Equal(row.SoftVersion, C.LookForDev(Plus, PlusID).ZwjVer);
        }

        [Fact]
        public void Series83DeviceInfoBuildsItsMapFromTheChannelList()
        {
            DeviceEntry row = Table.Find((int)Series83, Series83ID);
            _f.Mark();
            C.SendGetPlusDevInfo(Series83, Series83ID);
            Assert.NotNull(WaitEvent(NetEvent.type.DevInfoPlus, Series83, Series83ID));
            List<Channel> chls = C.LookForAllChls(Series83).Where(c => c.DevID == Series83ID).ToList();
            // The 83 device's channel list yields 8 channels, all marked online by the info.
            Assert.Equal(8, chls.Count);
            Assert.All(chls, c => Assert.True(c.IsXwjOnline));
            Channel c1 = Chl(Series83, Series83ID, 1, 1);
            Assert.Equal(row.Units[0].ChgRange, c1.ChgCurrRange);
            AuxChl aux = Assert.Single(c1.ListAuxChl);
            Assert.True(aux.IsXwjOnline);
            // The aux channel's temperature range comes from the second unit of the table row.
            Assert.Equal(row.Units[1].TempRange, aux.TempRange);
            // Channel 5 has no aux channel, so aux channels are attached per channel and not to
            // the whole unit.
            Assert.Empty(Chl(Series83, Series83ID, 1, 5).ListAuxChl);
            // Unlike the Plus info, the 83 info leaves the calibration tool flag false.
            Assert.False(C.dicCailTool[ValueValidate.MakeDevUid((byte)Series83, Series83ID)]);
        }

        // J6

        [Fact]
        public void ChannelViewGoesBackToItsAskerOrMarksTheChannelsAndTheCalibrationTool()
        {
            uint uid = ValueValidate.MakeDevUid((byte)Classic, ClassicID);
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            // Both the channel and the tool flag are cleared first. A view answered to an asker
            // must leave them unchanged, and one without an asker must set them.
            c1.IsXwjOnline = false;
            C.dicCailTool[uid] = false;
            object asker = new object();
            _f.Mark();
            C.SendGetChlView(Classic, ClassicID, asker);
            NetEvent view = _f.WaitEvent(NetEvent.type.GetChlView);
            // With an asker, the reply goes back as GetChlView carrying the asker and the raw byte
            // view, and the channel's online flag stays false.
            Assert.Same(asker, view.Msg1);
            Assert.IsType<byte[]>(view.Msg2);
            Assert.False(c1.IsXwjOnline);
            _f.Mark();
            C.SendGetChlView(Classic, ClassicID, null);
            // Without an asker, the client updates the calibration tool status and marks the
            // channels instead.
            Assert.NotNull(WaitEvent(NetEvent.type.UpdateDevCailToolStatus, Classic, ClassicID));
            Assert.True(c1.IsXwjOnline);
            Assert.True(C.dicCailTool[uid]);
            // A failure is reported only to an asker.
            _f.Server.SetFailing(89, true);
            try
            {
                _f.Mark();
                C.SendGetChlView(Classic, ClassicID, null);
                C.SendGetChlView(Classic, ClassicID, asker);
                // Two requests fail, but only the one with an asker raises failedGetChlView, and
                // its Parent is that asker.
                Assert.Same(asker, _f.WaitEvent(NetEvent.type.failedGetChlView).Parent);
                Assert.Single(_f.Since(NetEvent.type.failedGetChlView));
            }
            finally
            {
                _f.Server.SetFailing(89, false);
            }
        }

        // J7

        [Fact]
        public void DeselectStopsTheRealTimeDataAndSelectBringsBackOneDevice()
        {
            try
            {
                C.SendDelSelectDev();
                // Answered after the deselection: the data sent before it has arrived too.
                _f.Mark();
                // The version query is answered after the deselection. Once its reply is seen, any
                // data sent before the deselection has been handled, so the Mark after it only
                // catches data that followed.
                C.SendGetXwjVerEx(Classic, ClassicID);
                Assert.NotNull(_f.WaitEvent(NetEvent.type.GetXwjVerEx));
                _f.Mark();
                // A bounded wait that must find no real-time data while nothing is selected.
                Assert.Null(_f.WaitEvent(NetEvent.type.RecRtData, 2));
                C.SendSelectDev(Classic, ClassicID);
                // Selecting Classic brings its data back; the test waits for a frame from unit 2.
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.RecRtData && e.DevID == ClassicID && e.UnitID == 2));
                // Only Classic is selected, so every real-time frame since the mark is from that
                // kind.
                Assert.All(_f.Since(NetEvent.type.RecRtData), e => Assert.Equal((byte)Classic, e.DevType));
            }
            finally
            {
                // Puts the other two devices back in the selection so that later tests on this
                // fixture keep receiving their data.
                C.SendSelectDev(Series83, Series83ID);
                C.SendSelectDev(Plus, PlusID);
            }
        }

        // J8

        [Fact]
        public void RealTimeDataReachesClassicAndPlusChannelsInVolts()
        {
            C.SendSelectDev(Classic, ClassicID);
            C.SendSelectDev(Plus, PlusID);
            _f.Mark();
            NetEvent classic = _f.WaitEvent(e => e.MsgType == NetEvent.type.RecRtData && e.DevType == (byte)Classic && e.UnitID == 1);
            NetEvent plus = WaitEvent(NetEvent.type.RecRtData, Plus, PlusID);
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            Channel p1 = Chl(Plus, PlusID, 0, 1);
            // The event lists the channels that frame updated in its first value and their aux
            // channels in its second.
            Assert.Contains(c1, (List<Channel>)classic.Msg1);
            Assert.Contains(c1.ListAuxChl[0], (List<AuxChl>)classic.Msg2);
            Assert.Contains(p1, (List<Channel>)plus.Msg1);
            // 70 % of a 5 V range plus 10 mV for the first channel: classic rows carry volts,
            // Plus rows 0.1 mV.
            Assert.InRange(c1.Volt, 3.5, 3.52);
            Assert.InRange(p1.Volt, 3.5, 3.52);
            // The Classic aux channel's Temp holds 255, while the Plus aux Value reads 25.5,
            // compared to three decimal places.
            Assert.Equal(255, c1.ListAuxChl[0].Temp);
            Assert.Equal(25.5, p1.ListAuxChl[0].Value, 3);
        }

        [Fact]
        public void CurveWindowKeepsOnlyTheLastSeconds()
        {
            C.SendSelectDev(Classic, ClassicID);
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            int rounds = 0;
            // Counts the Classic unit 1 frames. Interlocked makes each increment atomic whichever
            // thread raises the event.
            NetMsg count = e =>
            {
                if (e.MsgType == NetEvent.type.RecRtData && e.DevType == (byte)Classic && e.UnitID == 1)
                {
                    Interlocked.Increment(ref rounds);
                }
            };
            // Emptied first, so the count below covers only points added while the one-second
            // window is set.
            c1.ListRtCurveData.Clear();
            C.RtCurveTime = 1;
            C.OnLineMsg += count;
            try
            {
                // Four rounds a second apart: at least three points, of which the window keeps
                // the last one or two.
                Assert.True(StandInFixture.Wait(() => rounds >= 4));
                // After four frames a second apart at least three points were added, but a
                // one-second window holds at most the last two.
                Assert.InRange(c1.ListRtCurveData.Count, 1, 2);
            }
            finally
            {
                // Unhooks the counter and resets the window on the shared client, even if the wait
                // failed.
                C.OnLineMsg -= count;
                C.RtCurveTime = 0;
            }
        }

        // J20

        [Fact]
        public void ClassicParallelGroupIsSetWithItsFirstChannelAsMainKeptOverAReloadAndDeleted()
        {
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            Channel c2 = Chl(Classic, ClassicID, 1, 2);
            Channel c3 = Chl(Classic, ClassicID, 1, 3);
            _f.Mark();
            // The first channel in the list becomes the main channel, and the rest become its
            // members.
            C.SendSetParalDB(new List<Channel> { c1, c2, c3 });
            NetEvent set = _f.WaitEvent(NetEvent.type.SetParalToDb);
            // The event's first value is 0 for this set; the failed delete later reports 1 in the
            // same place.
            Assert.Equal(0u, (uint)set.Msg1);
            Assert.Equal(1, (int)set.Msg2);
            Assert.Equal(1, (int)set.Msg3);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.updateParal));
            // The main channel lists its members in the order given, and each member points back
            // to the main channel.
            Assert.Equal(new[] { c2, c3 }, c1.ParallChls);
            Assert.Same(c1, c3.ParallMainChl);
            // The reloaded map's new channels get the group back from the server.
            _f.Mark();
            C.UpdateDevice((byte)Classic, ClassicID);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.updateParal));
            // The reload replaced the channel objects, so the group is checked on the new ones the
            // server refilled.
            c1 = Chl(Classic, ClassicID, 1, 1);
            c2 = Chl(Classic, ClassicID, 1, 2);
            Assert.Equal(new[] { c2, Chl(Classic, ClassicID, 1, 3) }, c1.ParallChls);
            // A failed delete whose reply lists no channel is reported and keeps the group.
            _f.Mark();
            // A delete reply with result 1 and no channel list is reported, but it must not break
            // up the group.
            _f.Server.Push(new PacketDelParalResp { DevType = (byte)Classic, DevID = ClassicID, Result = 1 });
            Assert.Equal(1u, (uint)_f.WaitEvent(NetEvent.type.DelParalToDb).Msg1);
            Assert.Equal(2, c1.ParallChls.Count);
            _f.Mark();
            // A real delete clears both sides: the main channel's list and each member's link back
            // to it.
            C.SendDelParalDB(c1);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.DelParalToDb));
            Assert.Empty(c1.ParallChls);
            Assert.Null(c2.ParallMainChl);
            // Deleted on the server too: the next reload, whose channel view comes after the
            // groups, links nothing.
            _f.Mark();
            C.UpdateDevice((byte)Classic, ClassicID);
            // The channel view comes after the groups, so once the calibration status is updated
            // any group event would already have arrived. None arriving shows the server kept
            // nothing.
            Assert.NotNull(WaitEvent(NetEvent.type.UpdateDevCailToolStatus, Classic, ClassicID));
            Assert.Empty(_f.Since(NetEvent.type.updateParal));
            Assert.Empty(Chl(Classic, ClassicID, 1, 1).ParallChls);
        }

        [Fact]
        public void PlusParallelGroupIsSetAndDeletedAndAFailureLinksNothing()
        {
            Channel p1 = Chl(Plus, PlusID, 0, 1);
            Channel p2 = Chl(Plus, PlusID, 0, 2);
            _f.Mark();
            C.SendSetParalDB(new List<Channel> { p1, p2 });
            // A Plus set raises SetParal as well as SetParalToDb.
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SetParal));
            Assert.Equal(1, (int)_f.WaitEvent(NetEvent.type.SetParalToDb).Msg3);
            Assert.Equal(new[] { p2 }, p1.ParallChls);
            Assert.Same(p1, p2.ParallMainChl);
            // The device info rebuilds the channels with the group the server keeps.
            _f.Mark();
            // The device info rebuilds the Plus channels; the group must come back from what the
            // server stored.
            C.SendGetPlusDevInfo(Plus, PlusID);
            Assert.NotNull(WaitEvent(NetEvent.type.DevInfoPlus, Plus, PlusID));
            p1 = Chl(Plus, PlusID, 0, 1);
            p2 = Chl(Plus, PlusID, 0, 2);
            Assert.Equal(new[] { p2 }, p1.ParallChls);
            _f.Mark();
            C.SendDelParalDB(p1);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.DelParalToDb));
            Assert.Empty(p1.ParallChls);
            Assert.Null(p2.ParallMainChl);
            _f.Mark();
            // After the delete, a further rebuild must bring back no group.
            C.SendGetPlusDevInfo(Plus, PlusID);
            Assert.NotNull(WaitEvent(NetEvent.type.DevInfoPlus, Plus, PlusID));
            p1 = Chl(Plus, PlusID, 0, 1);
            p2 = Chl(Plus, PlusID, 0, 2);
            Assert.Empty(p1.ParallChls);
            // Fails the Plus set command so the test can check that a failure links nothing; the
            // finally block turns the failure off again for the shared fixture.
            _f.Server.SetFailing((ushort)BTSPLUS.Cmd.CmdPlus.SET_PARALDB, true);
            try
            {
                _f.Mark();
                C.SendSetParalDB(new List<Channel> { p1, p2 });
                // The failure shows as a non-zero result on SetParalToDb, and no SetParal event
                // follows it.
                Assert.NotEqual(0u, _f.WaitEvent(NetEvent.type.SetParalToDb).Result);
                Assert.Empty(_f.Since(NetEvent.type.SetParal));
                Assert.Empty(p1.ParallChls);
            }
            finally
            {
                _f.Server.SetFailing((ushort)BTSPLUS.Cmd.CmdPlus.SET_PARALDB, false);
            }
        }

        // J21

        [Fact]
        public void ReservedPauseGoesOutPerDeviceWithOneChannelMaskPerUnit()
        {
            ReservePause pause = new ReservePause();
            pause.ListReserveStepOrCycle.Add(new ReservePause.ReservePauseStepOrCycle { StepID = 2, CycleID = 1 });
            List<Channel> chls = new List<Channel>
            {
                Chl(Classic, ClassicID, 1, 1), Chl(Plus, PlusID, 0, 1), Chl(Classic, ClassicID, 2, 1),
                Chl(Classic, ClassicID, 1, 3), Chl(Plus, PlusID, 0, 3),
            };
            List<Tuple<NetworkBase.Packet, IMessage>> plus = null;
            // Nested capture: the outer call waits for one Classic packet and the inner call for
            // one Plus packet, while a single send covers channels of both devices. So the client
            // sends exactly one packet per device.
            List<Tuple<NetworkBase.Packet, IMessage>> classic = _f.Heard((ushort)ProtoType.ProtocReserveStop82, 1,
                () => plus = _f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.RESERVE_PAUSE, 1, () => C.SendReservePause(chls, pause, ReservePause.Action.eSet)));
            ProtocReserveStop82 stop = Assert.IsType<ProtocReserveStop82>(Assert.Single(classic).Item2);
            // Unit 1's channels 1 and 3 set bits 0 and 2, giving 0x5; unit 2's channel 1 sets bit
            // 0, giving 0x1.
            Assert.Equal(new[] { Tuple.Create(1, 0x5UL), Tuple.Create(2, 0x1UL) },
                stop.UnitChlList.Select(u => Tuple.Create(u.UnitID, u.ChlID)).OrderBy(u => u.Item1));
            Assert.Equal(2, stop.UnitCount);
            Assert.Equal((int)ReservePause.Action.eSet, stop.ReserveStopOpType);
            TPacketReserveSet set = Assert.IsType<TPacketReserveSet>(Assert.Single(plus).Item2);
            // The Plus packet lists the channel numbers themselves, 1 and 3, rather than a mask.
            Assert.Equal(new uint[] { 1, 3 }, set.ChNoList);
            Assert.Equal(2u, set.StepReserve.StepNo);
            // An eSet goes out to Plus as operation 1.
            Assert.Equal(1u, set.Operation);
            // Only a failure is reported.
            _f.Server.SetFailing((ushort)ProtoType.ProtocReserveStop82, true);
            try
            {
                _f.Mark();
                C.SendReservePause(chls.Take(1).ToList(), pause, ReservePause.Action.eCancel);
                Assert.NotNull(WaitEvent(NetEvent.type.failedReservePause, Classic, ClassicID));
            }
            finally
            {
                _f.Server.SetFailing((ushort)ProtoType.ProtocReserveStop82, false);
            }
        }

        [Fact]
        public void ReservedPauseQueryAnswersItsAskerWithThePauseSetUntilItIsCancelled()
        {
            ReservePause pause = new ReservePause { TimeOut = 30, HaveTimeOut = true, PreTime = true };
            pause.ListReserveStepOrCycle.Add(new ReservePause.ReservePauseStepOrCycle { StepID = 4, CycleID = 2 });
            List<byte> buf = new List<byte>();
            // Encodes the pause locally so the bytes the server stored can be compared with it
            // byte for byte.
            pause.Encode(buf);
            // Channels the other pause test leaves alone.
            List<Channel> chls = new List<Channel> { Chl(Classic, ClassicID, 1, 2), Chl(Plus, PlusID, 0, 2) };
            object asker = new object();
            C.SendReservePause(chls, pause, ReservePause.Action.eSet);
            _f.Mark();
            C.SendGetReservePause(chls[0], asker);
            C.SendGetReservePause(chls[1], asker);
            NetEvent classic = _f.WaitEvent(NetEvent.type.getReservePause);
            // The Classic answer carries the asker in its second value and the server's reply in
            // its third.
            Assert.Same(asker, classic.Msg2);
            ProtocGetReserveStop82Resp classicPause = (ProtocGetReserveStop82Resp)classic.Msg3;
            Assert.Equal(Tuple.Create(1, 2), Tuple.Create(classicPause.UnitID, classicPause.ChannelID));
            Assert.Equal((int)ReservePause.Action.eSet, classicPause.ReserveStopOpType);
            // The stored pause buffer equals the local encoding, so the client sent the pause
            // unchanged.
            Assert.Equal(buf, classicPause.ReserveStopBuf.ToByteArray());
            TRespReserveGet plusPause = (TRespReserveGet)_f.WaitEvent(NetEvent.type.getReservePausePlus).Msg3;
            Assert.Equal(2u, plusPause.ChNo);
            // Step 4, cycle 2 and a 30 timeout come back as they were set.
            Assert.Equal(new[] { 4u, 2u, 30u }, new[] { plusPause.StepReserve.StepNo, plusPause.StepReserve.CycleNo, plusPause.TimeOut });
            // PreTime shows as IsPresetTimeReserve 1, and the eSet action shows as operation 1.
            Assert.Equal(Tuple.Create(1u, 1u), Tuple.Create(plusPause.IsPresetTimeReserve, plusPause.Operation));
            // A cancel leaves nothing to report.
            C.SendReservePause(chls, pause, ReservePause.Action.eCancel);
            _f.Mark();
            C.SendGetReservePause(chls[0], asker);
            C.SendGetReservePause(chls[1], asker);
            Assert.Equal(0, ((ProtocGetReserveStop82Resp)_f.WaitEvent(NetEvent.type.getReservePause).Msg3).ReserveStopBufLen);
            Assert.Equal(0u, ((TRespReserveGet)_f.WaitEvent(NetEvent.type.getReservePausePlus).Msg3).StepReserve.StepNo);
        }

        // J22

        [Fact]
        public void RemarkGoesOutInUtf8AndIsReadBack()
        {
            _f.Mark();
            // The remark contains non-ASCII characters, so reading it back as UTF-8 only matches
            // if the client encoded it as UTF-8.
            List<Tuple<NetworkBase.Packet, IMessage>> sent = _f.Heard((ushort)ProtoType.ProtocSetDevInfo, 1, () => C.SendSetDevInfo(Classic, ClassicID, "电池柜 1"));
            Assert.Equal("电池柜 1", ((ProtocSetDevInfo)sent[0].Item2).Remark.ToStringUtf8());
            // The reply to the remark change reports the remark as read back from the device.
            Assert.Equal("电池柜 1", WaitEvent(NetEvent.type.getDevInfo, Classic, ClassicID).Msg2);
        }

        [Fact]
        public void ExternalDevicesOfThe83AndPlusDeviceInfoAreKeptByKind()
        {
            foreach (Tuple<DevType.type, ushort> dev in new[] { Tuple.Create(Series83, Series83ID), Tuple.Create(Plus, PlusID) })
            {
                // The table keys each device's external IDs by kind number.
                Dictionary<uint, List<uint>> table = Table.Find((int)dev.Item1, dev.Item2).ExternalDevices;
                Assert.True(table.Count >= 2);
                Device d = C.LookForDev(dev.Item1, dev.Item2);
                // Kinds 1 to 4 map in order to the water, pressure, height gauge and temperature
                // mode lists, and a kind missing from the table must give an empty list. For
                // example, a table holding only kinds 1 and 3 needs the pressure and temperature
                // mode lists to be empty.
                Assert.Equal(Enumerable.Range(1, 4).Select(kind => table.TryGetValue((uint)kind, out List<uint> ids)
                    ? ids.Select(id => (int)id).ToList()
                    : new List<int>()), new[] { d.ListWater, d.ListPressure, d.ListHeightGuage, d.ListTempMode });
            }
        }

        // J23

        [Fact]
        public void DfFlushGoesToTheDevice()
        {
            // No event is raised for a flush, so the test checks the request the server received.
            List<Tuple<NetworkBase.Packet, IMessage>> sent = _f.Heard((ushort)ProtoType.ProtocFlushDf, 1, () => C.SendFlushDf(Classic, ClassicID));
            ProtocFlushDf flush = Assert.IsType<ProtocFlushDf>(sent[0].Item2);
            Assert.Equal((int)Classic, flush.DevType);
            Assert.Equal(ClassicID, flush.DevID);
        }

        // J24

        [Fact]
        public void VersionAndSerialQueriesGoOutOneAfterAnotherAndAnswerTheirAsker()
        {
            DeviceEntry row = Table.Find((int)Classic, ClassicID);
            Device dev = C.LookForDev(Classic, ClassicID);
            // Cleared first, so seeing it set later proves the reply stored it.
            dev.AddXwjInfo(2).Ver = null;
            object asker = new object();
            _f.Mark();
            // Eight queries are sent back to back with the same asker. The answer helper below
            // picks each reply by its type, its device kind and the asker in its second value.
            C.SendGetVersionInfo(Classic, ClassicID, 0, 0, 0, asker);
            C.SendGetZwjSnEx(Classic, ClassicID, 0, 0, 0, asker);
            C.SendGetXwjSn(Classic, ClassicID, 0, 0, 0, asker);
            C.SendGetZwjSn(Classic, ClassicID, asker);
            C.SendGetZwjVer(Classic, ClassicID, asker);
            C.SendGetXwjVer(Classic, ClassicID, 2, asker);
            C.SendGetXwjVerEx(Classic, ClassicID);
            C.SendGetVersionInfo(Plus, PlusID, 0, 0, 0, asker);
            Func<NetEvent.type, DevType.type, NetEvent> answer = (t, devType) =>
                _f.WaitEvent(e => e.MsgType == t && e.DevType == (byte)devType && e.Msg2 == asker);
            Assert.Equal(row.SoftVersion, Text(((NdaDefine.NdaVersionInfo)answer(NetEvent.type.GetVersionInfo, Classic).Msg1).btZwjVer));
            Assert.NotNull(answer(NetEvent.type.GetZwjSnEx, Classic));
            // The wire counts units from 0.
            List<NdaDefine.NdaXwjSn> sns = (List<NdaDefine.NdaXwjSn>)answer(NetEvent.type.GetXwjSn, Classic).Msg1;
            // The reply's unit numbers match the table's unit numbers one for one.
            Assert.Equal(row.Units.Select(u => u.No), sns.Select(s => (int)s.btXwjID));
            Assert.Equal(row.SN, Text((byte[])answer(NetEvent.type.GetZwjSn, Classic).Msg1));
            Assert.Equal(row.SoftVersion, Text((byte[])answer(NetEvent.type.GetZwjVer, Classic).Msg1));
            // The third value of the unit version reply is the unit number that was asked for, 2.
            Assert.Equal(2, Convert.ToInt32(answer(NetEvent.type.GetXwjVer, Classic).Msg3));
            // The unit's version is stored once its asker has been told.
            Assert.True(StandInFixture.Wait(() => dev.AddXwjInfo(2).Ver == row.Units[1].SoftVersion));
            // The extended version query has no asker, so its reply is matched by type alone.
            List<ProXwjInfo> vers = (List<ProXwjInfo>)_f.WaitEvent(NetEvent.type.GetXwjVerEx).Msg1;
            Assert.Equal(row.Units.Select(u => u.No), vers.Select(v => v.XwjID));
            Assert.Equal(row.Units.Select(u => u.SoftVersion), vers.Select(v => v.Version.ToStringUtf8()));
            Assert.Equal(Table.Find((int)Plus, PlusID).SoftVersion,
                Text(((NdaDefine.NdaVersionInfo)answer(NetEvent.type.GetVersionInfo, Plus).Msg1).btZwjVer));
        }

        // J25

        [Fact]
        public void ZwjIpIsReadIntoTheDevice()
        {
            Device dev = C.LookForDev(Classic, ClassicID);
            // Cleared first, so the table's IP showing up later proves the reply filled it in.
            dev.IP = null;
            object asker = new object();
            _f.Mark();
            C.SendGetZwjIP(Classic, ClassicID, asker);
            NetEvent e = _f.WaitEvent(NetEvent.type.GetZwjIP);
            Assert.Same(asker, e.Msg2);
            // The event carries the address as a raw 32-bit value, while the device keeps it as
            // the table's string.
            Assert.Equal(0x0100007Fu, (uint)e.Msg1);
            Assert.Equal(Table.Find((int)Classic, ClassicID).IP, dev.IP);
        }

        // J26

        [Fact]
        public void DeviceIdChangeGoesOutAndOnlyAFailureIsReported()
        {
            // The Classic request is checked on its packet object and the Plus request on its
            // protobuf message.
            PacketSetDevID classic = (PacketSetDevID)_f.Heard(82, 1, () => C.SendSetDevID(Classic, ClassicID, 7))[0].Item1;
            Assert.Equal(7, classic.NewDevID);
            Assert.Equal(ClassicID, classic.DevID);
            TPacketSetDevID plus = (TPacketSetDevID)_f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.SET_DEVICEID, 1, () => C.SendSetDevID(Plus, PlusID, 9))[0].Item2;
            Assert.Equal(9u, plus.NewDevID);
            // Only a failed change raises an event, so command 82 fails for one request and is
            // switched back in the finally block.
            _f.Server.SetFailing(82, true);
            try
            {
                _f.Mark();
                C.SendSetDevID(Classic, ClassicID, 7);
                Assert.NotNull(WaitEvent(NetEvent.type.FailedModifyDevID, Classic, ClassicID));
            }
            finally
            {
                _f.Server.SetFailing(82, false);
            }
        }

        // J28

        [Fact]
        public void RestartGoesToClassicAndPlusDevicesWhichGoOfflineAndComeBack()
        {
            _f.Mark();
            // Each restart request goes out to the server with the device's own ID.
            Assert.Equal(Series83ID, _f.Heard(145, 1, () => C.SendRestartZwj(Series83, Series83ID))[0].Item1.DevID);
            Assert.Equal(PlusID, _f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.RESTART_ZWJ, 1, () => C.SendRestartZwj(Plus, PlusID))[0].Item1.DevID);
            foreach (Tuple<DevType.type, ushort> dev in new[] { Tuple.Create(Series83, Series83ID), Tuple.Create(Plus, PlusID) })
            {
                // Collects each status the device reports from the mark onward, as integers.
                Func<List<int>> status = () => _f.Since(e => e.MsgType == NetEvent.type.OnUpDevStatus && e.DevType == (byte)dev.Item1 && e.DevID == dev.Item2)
                    .Select(e => Convert.ToInt32(e.Msg1)).ToList();
                Assert.True(StandInFixture.Wait(() => status().Count == 2));
                // After a restart each device reports 0 and then 1, so exactly two status events
                // are expected, in that order.
                Assert.Equal(new[] { 0, 1 }, status());
                // Back online, the device is read again.
                Assert.NotNull(WaitEvent(NetEvent.type.DevInfoPlus, dev.Item1, dev.Item2));
                Assert.True(C.LookForDev(dev.Item1, dev.Item2).IsOnline);
            }
        }

        // J29

        [Fact]
        public void ClassicAlarmClearFreesAllChannelsOrOnlyTheGivenOnesOfTheDevice()
        {
            List<Channel> given = new List<Channel> { Chl(Classic, ClassicID, 1, 3), Chl(Plus, PlusID, 0, 1), Chl(Classic, ClassicID, 2, 1) };
            // Both clear requests are sent within one capture that expects two packets of command
            // 120, in send order.
            List<Tuple<NetworkBase.Packet, IMessage>> sent = _f.Heard(120, 2, () =>
            {
                C.SendGetAlarm(Classic, ClassicID, true, new List<Channel>());
                C.SendGetAlarm(Classic, ClassicID, false, given);
            });
            List<AlarmChl> all = ((PacketSetAlarm)sent[0].Item1).ListChl;
            // Clearing all reaches all 16 channels of the device, each with alarm 0, even though
            // the channel list passed in is empty.
            Assert.Equal(16, all.Count);
            Assert.All(all, a => Assert.Equal(0, a.Alarm));
            List<AlarmChl> some = ((PacketSetAlarm)sent[1].Item1).ListChl;
            // Only the given channels of this device are cleared. The Plus channel in the list is
            // dropped, leaving unit 1 channel 3 and unit 2 channel 1.
            Assert.Equal(new[] { Tuple.Create(1, 3, 0), Tuple.Create(2, 1, 0) }, some.Select(a => Tuple.Create((int)a.UnitID, (int)a.ChlID, (int)a.Alarm)));
        }

        [Fact]
        public void PlusAlarmResetGoesOnlyToChannelsThatSoundAndSilencesThem()
        {
            // The table sounds channel 2's alarm; the real-time data reports it.
            uint flags = Table.Find((int)Plus, PlusID).Units[0].Alarms[2];
            // The poll waits until real-time data has brought channel 2 the table's alarm flags.
            // The ?. makes the poll return false instead of throwing if the lookup yields null.
            Assert.True(StandInFixture.Wait(() => Chl(Plus, PlusID, 0, 2)?.VoiceLightState == flags));
            Assert.Equal(0u, Chl(Plus, PlusID, 0, 1).VoiceLightState);
            List<Tuple<NetworkBase.Packet, IMessage>> sent = _f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.SET_ALARM, 1,
                () => C.SendSetAlarmPlus(new List<Channel> { Chl(Plus, PlusID, 0, 1), Chl(Plus, PlusID, 0, 2) }));
            // Both channels are passed, but channel 1 is silent, so the packet holds only channel
            // 2.
            TProtoVWResetOne reset = Assert.Single(((TPacketVoiceWarmReset)sent[0].Item2).VWSetList);
            Assert.Equal(2u, reset.ChNo);
            Assert.Equal(0u, reset.State);
            // After the reset the real-time data brings channel 2's state back to 0.
            Assert.True(StandInFixture.Wait(() => Chl(Plus, PlusID, 0, 2)?.VoiceLightState == 0));
        }

        // J30

        [Fact]
        public void LightGoesOutWithTheChangedChannelsOfEachUnit()
        {
            Channel c1 = Chl(Classic, ClassicID, 1, 1);
            Channel c3 = Chl(Classic, ClassicID, 1, 3);
            Channel p1 = Chl(Plus, PlusID, 0, 1);
            try
            {
                List<Tuple<NetworkBase.Packet, IMessage>> plus = null;
                // The outer capture expects two Classic packets and the inner one a single Plus
                // packet, while two light calls go out.
                List<Tuple<NetworkBase.Packet, IMessage>> classic = _f.Heard(199, 2, () =>
                {
                    plus = _f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.LIGHT, 1, () => C.SendLight(new List<Channel> { c1, p1 }, true));
                    C.SendLight(new List<Channel> { c3 }, true);
                });
                Assert.True(c1.IsLighted && c3.IsLighted && p1.IsLighted);
                // An 82 unit is told only what changes.
                Assert.Equal(new ulong[] { 0x1, 0x4 }, classic.Select(p => ((PacketLight82)p.Item1).ChannelID));
                Assert.All(classic, p => Assert.Equal(1, ((PacketLight82)p.Item1).Light));
                TProtoLightenOne one = Assert.Single(((TPacketLighten)plus[0].Item2).LightList);
                Assert.Equal(Tuple.Create(1u, 1u), Tuple.Create(one.ChNo, one.State));
            }
            finally
            {
                // Turns every light back off whatever happened. The off check after the block runs
                // only if the assertions inside passed.
                C.SendLight(new List<Channel> { c1, c3, p1 }, false);
            }
            Assert.False(c1.IsLighted || c3.IsLighted || p1.IsLighted);
        }

        // J31

        [Fact]
        public void ClockIsSetToTheLocalTime()
        {
            // Seconds since 1970 taken from the local clock, not UTC, which is what the client is
            // expected to send.
            uint now = (uint)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
            TPacketRtc rtc = (TPacketRtc)_f.Heard((ushort)BTSPLUS.Cmd.CmdPlus.SET_RTC, 1, () => C.SendSetRtcPlus(Plus, PlusID))[0].Item2;
            // A five-second margin allows for the time between taking this reading and the client
            // building the packet.
            Assert.InRange(rtc.TimeStamp, now - 5, now + 5);
            Assert.Equal(2u, rtc.ProcessType);
        }

        // J32

        [Fact]
        public void TftpReplyIsPassedOnOnlyForZwjAndXwjFiles()
        {
            _f.Mark();
            // The first request uses a type other than Zwj or Xwj, and its reply must raise
            // nothing.
            C.SendTftpPlus(Plus, PlusID, (FtpUpgradeType.UpgradeType)3, "other.bin", 69);
            C.SendTftpPlus(Plus, PlusID, FtpUpgradeType.UpgradeType.Zwj, "zwj.bin", 69);
            Assert.NotNull(WaitEvent(NetEvent.type.SetTftp, Plus, PlusID));
            // The replies come in order: the first had been handled and raised nothing.
            Assert.Single(_f.Since(NetEvent.type.SetTftp));
        }

        // Pushes from the server

        [Fact]
        public void PressBedAndPlcStatusPushesFillTheDeviceAndRaiseRecPlcData()
        {
            Device classic = C.LookForDev(Classic, ClassicID);
            _f.Mark();
            // A press bed status with status 5 and a first negative pressure of -30 lands in the
            // device's PlcStatusN2.
            ProtocBonStatus81 bed = ProtocBonStatus81.CreateBuilder().SetBonType((int)Device.PlcType.M2AU).SetBonStatus(5).SetNegativePressure1(-30).Build();
            _f.Server.Push(new PacketProtoResp(32965, bed)
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
            });
            Assert.NotNull(WaitEvent(NetEvent.type.RecPlcData, Classic, ClassicID));
            Assert.Equal(Tuple.Create(Device.PlcType.M2AU, 5UL, (short)-30),
                Tuple.Create(classic.PlcTypee, classic.PlcStatusN2.Status, classic.PlcStatusN2.Press[0]));
            _f.Mark();
            // A PLC status with entries 7 and 9 fills the first two slots of PlcStatuss and sets
            // the PLC type.
            ProtocPLCStatus plc = ProtocPLCStatus.CreateBuilder().SetPLCDeviceType((int)Device.PlcType.CLY).AddPLCStatus(7).AddPLCStatus(9).Build();
            _f.Server.Push(new PacketProtoResp(32970, plc)
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
            });
            Assert.NotNull(WaitEvent(NetEvent.type.RecPlcData, Classic, ClassicID));
            Assert.Equal(Device.PlcType.CLY, classic.PlcTypee);
            Assert.Equal(new ushort[] { 7, 9 }, classic.PlcStatuss.PlcStatuss.Take(2));
            // M2AU: each hot station takes its own entries of what the other ZWJs report.
            PLCStatusM2AUInfo m2au = PLCStatusM2AUInfo.CreateBuilder().AddHotStatus(1).AddHotStatus(1).SetOtherZwj(2)
                .AddOtherZwjHotStatus(5).AddOtherZwjHotStatus(6).AddOtherZwjHotStatus(7).AddOtherZwjHotStatus(8).Build();
            _f.Mark();
            _f.Server.Push(new PacketProtoResp(32970, ProtocPLCStatus.CreateBuilder().SetPLCDeviceType((int)Device.PlcType.M2AU).SetPLCStatusM2AU(m2au).Build())
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
            });
            Assert.NotNull(WaitEvent(NetEvent.type.RecPlcData, Classic, ClassicID));
            Assert.Equal(new[] { "5,6", "7,8" }, classic.PlcM2AUStatus_Plus.ListHotStatus.Select(h => string.Join(",", h.listStatus)));
            // An AU bed whose first report is of hot level 3 and of cold level 2, which carries
            // only temperatures: each goes to its level's slot.
            TProtoAUStatusItem running = TProtoAUStatusItem.CreateBuilder().SetRunStatus(google.protobuf.UInt32Value.CreateBuilder().SetValue(1).Build()).Build();
            // A hot fix at level 3 that is running, with barcode B3 and location 33; each value
            // goes to slot 2, the slot for level 3.
            TProtoAUFix hot = TProtoAUFix.CreateBuilder().SetFixLevel(3).AddStatus(running).AddBarCode(ByteString.CopyFromUtf8("B3")).AddLocationAddr(33).Build();
            // A cold fix at level 2 carrying only a temperature of 25.5, which ends up in slot 1.
            TProtoAUColdFix cold = TProtoAUColdFix.CreateBuilder().SetFixLevel(2).AddTemp(25.5f).Build();
            TProtoAUStatus bedAU = TProtoAUStatus.CreateBuilder().AddFix(hot).AddColdFix(cold).Build();
            _f.Mark();
            _f.Server.Push(new PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.RESP_PLC_STATUS, TPacketPlcStatus.CreateBuilder().SetPlcType(3).SetCommStatus(1).SetAU(bedAU).Build())
            {
                DevType = (byte)Plus,
                DevID = PlusID,
            });
            Assert.NotNull(WaitEvent(NetEvent.type.RecPlcData, Plus, PlusID));
            Device.PlcM2AU au = C.LookForDev(Plus, PlusID).PlcM2AUStatus;
            // Comm status 1 is read as Connected.
            Assert.Equal(Device.PlcBase.ConnectType.Connected, au.ConnectStatus);
            // The running flag becomes bit runStaus in slot 2, and the empty levels 1 and 2 stay
            // 0.
            Assert.Equal(new[] { 0, 0, 1 << (int)Device.PlcM2AU.type.runStaus }, au.ListHotStatus);
            Assert.Equal(new[] { "B3" }, au.ListBarcode[2]);
            Assert.Equal(new[] { 0, 0, 33 }, au.listBatteryLoc);
            // The cold temperature is stored times ten: 25.5 becomes 255.
            Assert.Equal(new[] { 255 }, au.ListCoolStatus[1].ListTemp);
        }

        [Fact]
        public void WholeMachinePushRefreshesTheZwjStatusAndReportsOnlyAFanThatNewlyFails()
        {
            // Builds a new packet for each push: fan statuses 1 and 2 and one disk with 512 total
            // and 128 used.
            Func<PacketProtoResp> whole = () => new PacketProtoResp(32996, ProtocZwjTotalRT.CreateBuilder().AddPanStatus(1).AddPanStatus(2)
                .AddDisk(ProtocZwjTotalRT.Types.Disk.CreateBuilder().SetTotal(512).SetUsed(128).Build()).Build())
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
            };
            _f.Mark();
            _f.Server.Push(whole());
            // The first push reports a fan exception and refreshes the ZWJ status once.
            Assert.NotNull(WaitEvent(NetEvent.type.PanException, Classic, ClassicID));
            Assert.Single(_f.Since(NetEvent.type.RefreshZwjStatus));
            ZwjStatus.DiskInfo disk = Assert.Single(C.LookForDev(Classic, ClassicID).ZwjStatuss.ListDiskInfo);
            // The disk sizes are stored as doubles with their values unchanged.
            Assert.Equal(Tuple.Create(512.0, 128.0), Tuple.Create(disk.Total, disk.Used));
            // The frames are handled in order: once the second has refreshed the status, the
            // first has raised all it would.
            _f.Mark();
            _f.Server.Push(whole());
            _f.Server.Push(whole());
            // Waits until both later pushes have refreshed the status; frames are handled in
            // order, so everything they could raise has arrived by then.
            Assert.True(StandInFixture.Wait(() => _f.Since(NetEvent.type.RefreshZwjStatus).Count == 2));
            // The fan statuses have not changed since the first push, so no new exception is
            // reported.
            Assert.Empty(_f.Since(NetEvent.type.PanException));
        }

        [Fact]
        public void DiskAlarmPushGivesTheAlarmSizeThenTheFreeSize()
        {
            _f.Mark();
            _f.Server.Push(new PacketDiskAlarm { CurrSpace = 900, AlarmSpace = 1024 });
            NetEvent e = _f.WaitEvent(NetEvent.type.DiskAlarm);
            // The event swaps the packet's order, giving the alarm size 1024 first and the current
            // free size 900 second.
            Assert.Equal(Tuple.Create(1024u, 900u), Tuple.Create((uint)e.Msg1, (uint)e.Msg2));
        }

        // J67

        [Fact]
        public void OtherDeviceControlFailureIsReportedAsTheFailureOfItsKind()
        {
            Tuple<OtherDev.type, NetEvent.type>[] kinds =
            {
                Tuple.Create(OtherDev.type.TempBox, NetEvent.type.failedTempBoxCtrl),
                Tuple.Create(OtherDev.type.WaterProbe, NetEvent.type.failedWaterCtrl),
                Tuple.Create(OtherDev.type.PressuerTempbox, NetEvent.type.failedPressureCtrl),
            };
            _f.Mark();
            // A success raises nothing.
            _f.Server.Push(new PacketSendOtherDevCtrlResp
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
                OtherDevType = (byte)OtherDev.type.TempBox,
                OtherDevID = 9,
            });
            for (int i = 0; i < kinds.Length; i++)
            {
                // Failures with result 2 for the three kinds, each with other device ID i + 1: 1,
                // 2 and 3.
                _f.Server.Push(new PacketSendOtherDevCtrlResp
                {
                    DevType = (byte)Classic,
                    DevID = ClassicID,
                    Result = 2,
                    OtherDevType = (byte)kinds[i].Item1,
                    OtherDevID = (ushort)(i + 1),
                });
            }
            for (int i = 0; i < kinds.Length; i++)
            {
                NetEvent e = WaitEvent(kinds[i].Item2, Classic, ClassicID);
                // Each kind raises its own failure event with the result first and the other
                // device ID second.
                Assert.Equal(Tuple.Create(2, i + 1), Tuple.Create(Convert.ToInt32(e.Msg1), Convert.ToInt32(e.Msg2)));
            }
            // A single temperature box failure proves the successful temperature box reply raised
            // none.
            Assert.Single(_f.Since(NetEvent.type.failedTempBoxCtrl));
        }

        // J68

        [Fact]
        public void LastDfTimeGivesTheChannelAndItsTimeOrNoneForNoDate()
        {
            DateTime last = new DateTime(2026, 12, 14, 8, 30, 15);
            _f.Mark();
            // The time goes out as a string with whole seconds, and the test time has no fraction,
            // so the time read back must equal it exactly.
            _f.Server.Push(new PacketGetLastRecDfTimeResp { DevType = (byte)Classic, DevID = ClassicID, UnitID = 1, ChlID = 3, LastTime = NdaDefine.ToSystemTime(last.ToString("yyyy-MM-dd HH:mm:ss")) });
            NetEvent e = WaitEvent(NetEvent.type.GetLastDfTime, Classic, ClassicID);
            // The event gives the channel number second and the time third.
            Assert.Equal(Tuple.Create(3, last), Tuple.Create(Convert.ToInt32(e.Msg2), (DateTime)e.Msg3));
            _f.Mark();
            // A reply with no time set reads back as DateTime.MinValue.
            _f.Server.Push(new PacketGetLastRecDfTimeResp { DevType = (byte)Classic, DevID = ClassicID, ChlID = 4 });
            Assert.Equal(DateTime.MinValue, WaitEvent(NetEvent.type.GetLastDfTime, Classic, ClassicID).Msg3);
        }
    }

    /// <summary>
    /// Discovery (J3) on a fixture of its own that nothing else has touched: every event since the
    /// login can still be read.
    /// </summary>
    public class DeviceDiscoveryJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// This class's own fixture instance. No other class's tests touch it, so the events logged
        /// since its login are all still there.
        /// </summary>
        private readonly StandInFixture _f;

        /// <summary>
        /// xUnit passes this class's own fixture to each of its tests.
        /// </summary>
        public DeviceDiscoveryJobTests(StandInFixture f)
        {
            _f = f;
        }

        [Fact]
        public void DiscoveryReadsTheIdentityOfOnlineClassicDevicesAndMapsOfflineOnes()
        {
            Client c = _f.Client;
            DeviceEntry row = DeviceJobTests.Table.Find((int)DevType.type.BTS82, 1);
            Device dev = c.LookForDev(DevType.type.BTS82, 1);
            // The set-up queries ask with the client as parent; the serial numbers come 2 s after
            // the map, before the versions.
            Func<NetEvent.type, NetEvent> own = t => _f.WaitEvent(e => e.MsgType == t && e.DevType == (byte)DevType.type.BTS82 && e.Msg2 == c);
            Assert.NotNull(own(NetEvent.type.GetZwjIP));
            Assert.NotNull(own(NetEvent.type.GetZwjSnEx));
            Assert.NotNull(own(NetEvent.type.GetVersionInfo));
            // Both the Classic device and Plus device 3 are online after discovery.
            Assert.True(dev.IsOnline && c.LookForDev(DevType.type.BTS85, 3).IsOnline);
            Assert.False(string.IsNullOrEmpty(dev.ZwjGuid));
            Assert.Equal(row.SoftVersion, dev.ZwjVer);
            // The units' serial numbers update the device and are told to no one.
            Assert.False(string.IsNullOrEmpty(dev.AddXwjInfo(row.Units.Count).Guid));
            // With a zero wait, this checks that no serial event has been raised at all.
            Assert.Null(_f.WaitEvent(NetEvent.type.GetXwjSn, 0));
            // Plus devices bring their identity with the device info.
            Assert.Null(_f.WaitEvent(e => e.MsgType == NetEvent.type.GetZwjIP && e.DevType == (byte)DevType.type.BTS85, 0));
            // A device seen for the first time is mapped even while offline; its channels are offline.
            Assert.False(c.LookForDev(DevType.type.BTS85, 4).IsOnline);
            List<Channel> offline = c.LookForAllChls(DevType.type.BTS85).Where(chl => chl.DevID == 4).ToList();
            // The offline device gets as many channels as the table lists for it, and every one of
            // them is offline.
            Assert.Equal(DeviceJobTests.Table.Find((int)DevType.type.BTS85, 4).Channels().Count, offline.Count);
            Assert.All(offline, chl => Assert.False(chl.IsOnline));
            // The table marks it abnormal: the server says so after the device list.
            TDevParam abnormal = (TDevParam)_f.WaitEvent(NetEvent.type.AbnormalDevStatus).Msg1;
            Assert.Equal(Tuple.Create((uint)DevType.type.BTS85, 4u), Tuple.Create(abnormal.DevType, abnormal.DevID));
        }
    }

    /// <summary>
    /// The link itself and a device deletion (J1, J27), on a fixture of their own: the
    /// server goes away and comes back, and a device is forgotten.
    /// </summary>
    public class DeviceLinkJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// This class's own fixture instance, so stopping the server and deleting a device cannot
        /// upset the other classes' tests.
        /// </summary>
        private readonly StandInFixture _f;

        /// <summary>
        /// xUnit passes this class's own fixture to each of its tests.
        /// </summary>
        public DeviceLinkJobTests(StandInFixture f)
        {
            _f = f;
        }

        // J1

        [Fact]
        public void LinkLossSetsEveryChannelOfflineAndTheClientLogsInAgain()
        {
            // A query the server leaves unanswered waits in the device's queue.
            _f.Server.SetUnanswered(83, true);
            // Withholding the answer to command 83 keeps this IP query queued, so the client's
            // command count is above zero.
            _f.Client.SendGetZwjIP(DevType.type.BTS82, 1, null);
            Assert.NotEqual(0, _f.Client.CmdCount);
            _f.Mark();
            // Stopping the server must raise svrOffline with the client as its first value, mark
            // every channel offline and empty the queue.
            _f.Server.Stop();
            NetEvent offline = _f.WaitEvent(NetEvent.type.svrOffline);
            Assert.Same(_f.Client, offline.Msg1);
            Assert.All(_f.Client.ListAllChl, c => Assert.False(c.IsOnline));
            Assert.Equal(0, _f.Client.CmdCount);
            // The withheld answer is switched off before the restart, so queries sent after the
            // new login are answered.
            _f.Server.SetUnanswered(83, false);
            _f.Mark();
            // Restarts on the client's default port, which is held as a string and parsed here.
            _f.Server.Start(int.Parse(OnLine.DefaultPort));
            Assert.NotNull(_f.WaitEvent(NetEvent.type.svrOnline));
            // The channel map is rebuilt after the new login. The ?. makes the poll return false
            // instead of throwing until channel 1 is back and online.
            Assert.True(StandInFixture.Wait(() => _f.Client.LookForChl(DevType.type.BTS82, 1, 1, 1)?.IsOnline == true));
            Assert.True(_f.Client.Connected);
            // After the new login the client knows the server version from the device table.
            Assert.Equal(DeviceJobTests.Table.ServerVersion, (ushort)_f.Client.SvrVersion);
        }

        // J27

        [Fact]
        public void OfflineDeviceIsDeletedWithItsChannels()
        {
            // xUnit does not fix the order of tests within a class, so the test first waits for
            // device 4 to have been mapped.
            Assert.True(StandInFixture.Wait(() => _f.Client.LookForDev(DevType.type.BTS85, 4) != null));
            _f.Mark();
            _f.Client.SendDelOfflineDev(DevType.type.BTS85, 4);
            NetEvent e = _f.WaitEvent(NetEvent.type.DelOfflineDev);
            // The event names device 4, and afterwards neither the device nor any of its channels
            // can be found.
            Assert.Equal(4, e.DevID);
            Assert.Null(_f.Client.LookForDev(DevType.type.BTS85, 4));
            Assert.DoesNotContain(_f.Client.LookForAllChls(DevType.type.BTS85), c => c.DevID == 4);
        }
    }
}
