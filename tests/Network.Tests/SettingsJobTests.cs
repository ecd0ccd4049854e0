/*
 * Exercises the settings a Client sends to the devices, against the server run by the shared
 * StandInFixture, which also logs every NetEvent the client raises and every request the server
 * hears. A test calls Mark, sends, then waits with WaitEvent or reads Since, both of which see
 * only events raised after that mark; Heard lists the requests received under a command code.
 * SetFailing and SetUnanswered switch the server's reply for one code and are always undone in a
 * finally, because every test shares the one server and its devices. One online device of each
 * family is used, plus Plus device 4, which is offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using BTSPLUS;
using Common;
using Google.ProtocolBuffers;
using Network;
using Xunit;

namespace Network.Tests
{
    /// <summary>
    /// Settings sent to the devices (J33-J48, J63): global protection, firmware upgrades, PLC and
    /// press bed, BMS frames and ID search, adapter and chamber maps, combined devices, the
    /// channel map in the server's database, permissions, the local login and the lookups.
    /// </summary>
    public class SettingsJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// One online device of each family the tests address; each ID constant belongs to the type
        /// constant just above it.
        /// </summary>
        private const DevType.type Classic = DevType.type.BTS82;
        private const ushort ClassicID = 1;
        private const DevType.type Series83 = DevType.type.BTS83;
        private const ushort Series83ID = 2;
        private const DevType.type Plus = DevType.type.BTS85;
        private const ushort PlusID = 3;
        /// <summary>
        /// Command codes passed to Heard, SetFailing and SetUnanswered: the Plus file block
        /// transfer and the BMS ID search.
        /// </summary>
        private const ushort PutFile = (ushort)Cmd.CmdPlus.PUT_FILE;
        private const ushort SearchBms = (ushort)Cmd.CmdPlus.SEARCH_BMS;

        /// <summary>
        /// Shared by every test of the class through xunit's IClassFixture, so server switches and
        /// the event log outlive a single test.
        /// </summary>
        private readonly StandInFixture _f;

        /// <summary>
        /// The wait's result is not asserted: if the channels never load, the test's own lookups
        /// fail instead.
        /// </summary>
        public SettingsJobTests(StandInFixture f)
        {
            _f = f;
            // The fixture can hand the client over before the Plus device's channels are read.
            StandInFixture.Wait(() => C.LookForChls(Plus, PlusID).Count > 0 && C.LookForChls(Classic, ClassicID).Count == 16);
        }

        private Client C
        {
            get { return _f.Client; }
        }

        private List<Channel> PlusChannels(params int[] chlIDs)
        {
            // Maps each ID to that channel of unit 0 on the Plus device, keeping the order given.
            return chlIDs.Select(id => C.LookForChl(Plus, PlusID, 0, id)).ToList();
        }

        /// <summary>
        /// Waits until every reply to what was sent before has been handled: the link keeps
        /// order, so the answer to a direct request sent now comes after them.
        /// </summary>
        private void Drain()
        {
            // Either answer counts: the marker request only has to come back, with success or
            // failure.
            Func<NetEvent, bool> answer = e => e.MsgType == NetEvent.type.GetZwjAdapterFail || e.MsgType == NetEvent.type.GetZwjAdapterSuccess;
            int before = _f.Since(answer).Count;
            // Channel 1 of the Plus device is the marker; the count taken before keeps answers to
            // earlier markers, still in the log since the last Mark, from ending the wait.
            C.SendGetZwjAdapter(PlusChannels(1));
            Assert.True(StandInFixture.Wait(() => _f.Since(answer).Count > before));
        }

        /// <summary>
        /// The progress of an upgrade of that many sub units reported since the last Mark, each as
        /// "unit:percent".
        /// </summary>
        private List<string> XwjProgress(uint units)
        {
            // Msg1 carries the number of sub units, Msg2 the unit and Msg3 its percent, so passing
            // 2 keeps only a two-unit upgrade's progress.
            return _f.Since(e => e.MsgType == NetEvent.type.updateXwjProgress && (uint)e.Msg1 == units).Select(e => e.Msg2 + ":" + e.Msg3).ToList();
        }

        // J33

        [Fact]
        public void SimulatedGlobalProtectionComesBackIntoThePlusDevice()
        {
            Device dev = C.LookForDev(Plus, PlusID);
            // Text, number and flag fields are each checked after the round trip.
            SysGlobalPrt prt = new SysGlobalPrt { FireTempH = "80", FixErrVoltL = "2000", ZeroRecord = 5, IsCCDelaySampling = true };
            _f.Mark();
            // With false, the protection comes back into dev and a success event is raised; the
            // next test shows that with true neither happens.
            C.SendGlobalPrtByDev(prt, dev, false);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SendGlobalPrtSuccess));
            Assert.Equal("80", dev.GlobPrt.FireTempH);
            Assert.Equal("2000", dev.GlobPrt.FixErrVoltL);
            Assert.Equal(5, dev.GlobPrt.ZeroRecord);
            Assert.True(dev.GlobPrt.IsCCDelaySampling);
        }

        [Fact]
        public void GlobalProtectionSentToAllGoesToOnlineDevicesAndIsNotReadBack()
        {
            Device online = C.LookForDev(Plus, PlusID);
            Device offline = C.LookForDev(Plus, 4);
            // Both devices get a known value first: the online one must end with it cleared, the
            // offline one must keep the very same instance.
            SysGlobalPrt kept = new SysGlobalPrt();
            online.GlobPrt = new SysGlobalPrt();
            offline.GlobPrt = kept;
            _f.Mark();
            // A null target with true sends to every device; only the online one is touched and no
            // success event is raised for this form.
            C.SendGlobalPrt(new SysGlobalPrt { FireTempH = "80" }, null, true);
            // Drain waits for the server's replies, so the checks below are not racing an answer
            // still on its way.
            Drain();
            Assert.Null(online.GlobPrt);
            Assert.Same(kept, offline.GlobPrt);
            Assert.Empty(_f.Since(NetEvent.type.SendGlobalPrtSuccess));
        }

        // J34

        [Fact]
        public void ZwjFirmwareGoesOutInPartsWithProgressAndFreesTheQueueAfterTheLast()
        {
            _f.Mark();
            // 2 × 2048 + 100 = 4196 bytes make three parts of at most 2048 bytes; each part event
            // carries its index in Msg2, the total 3 in Msg3 and 0 in Msg1.
            C.SendUpdateZwj((byte)Classic, ClassicID, new byte[2 * 2048 + 100]);
            // Queued behind the upgrade: it goes out only when the last part is answered.
            C.SendFormationResult(Classic, ClassicID, 2, 3, false, new[] { 1 });
            // The formation result only leaves the queue after the upgrade's last part is
            // answered, so waiting for it is enough to know all three parts were sent.
            NetEvent formation = _f.WaitEvent(NetEvent.type.FormationResult);
            Assert.NotNull(formation);
            List<NetEvent> parts = _f.Since(NetEvent.type.SendUpdateZwj);
            Assert.Equal(new[] { 1, 2, 3 }, parts.Select(e => (int)e.Msg2));
            Assert.All(parts, e => Assert.Equal(3, (int)e.Msg3));
            Assert.All(parts, e => Assert.Equal(0u, (uint)e.Msg1));
        }

        // J35

        [Fact]
        public void XwjFirmwareGoesOutInPartsToAClassicDevice()
        {
            _f.Mark();
            // 2049 bytes: one full 2048-byte part and one of a single byte, hence two part events
            // numbered 1 and 2, each with total 2.
            C.SendUpdateXwj((byte)Classic, ClassicID, new List<byte> { 0x06 }, new byte[2048 + 1], ChlType.type.NONE);
            Assert.True(StandInFixture.Wait(() => _f.Since(NetEvent.type.SendUpdateXwj).Count == 2));
            Assert.Equal(new[] { 1, 2 }, _f.Since(NetEvent.type.SendUpdateXwj).Select(e => (int)e.Msg2));
            Assert.All(_f.Since(NetEvent.type.SendUpdateXwj), e => Assert.Equal(2, (int)e.Msg3));
            // Then each of units 1 and 2 reports its progress up to done.
            Assert.True(StandInFixture.Wait(() => XwjProgress(2).Count == 4));
            // Two parts per unit give 50 then 100 percent, reported one unit after the other.
            Assert.Equal(new[] { "1:50", "1:100", "2:50", "2:100" }, XwjProgress(2));
        }

        [Fact]
        public void XwjFirmwareGoesOutAsFileBlocksToAPlusDevice()
        {
            _f.Mark();
            // 4097 bytes split into three file blocks of at most 2048, the last holding one byte.
            C.SendUpdateXwj((byte)Plus, PlusID, new List<byte> { 0x06 }, new byte[2 * 2048 + 1], ChlType.type.NONE);
            Assert.True(StandInFixture.Wait(() => _f.Since(NetEvent.type.SendUpdateXwj).Count == 3));
            Assert.Equal(new[] { 1, 2, 3 }, _f.Since(NetEvent.type.SendUpdateXwj).Select(e => (int)e.Msg2));
            Assert.All(_f.Since(NetEvent.type.SendUpdateXwj), e => Assert.Equal(3, (int)e.Msg3));
            Assert.True(StandInFixture.Wait(() => XwjProgress(2).Count == 6));
            // With three blocks each unit reports the integer percent of blocks done: 100 × 1 / 3
            // = 33, 100 × 2 / 3 = 66, then 100.
            Assert.Equal(new[] { "1:33", "1:66", "1:100", "2:33", "2:66", "2:100" }, XwjProgress(2));
        }

        // J34, J35

        [Fact]
        public void UnansweredFirmwareTimesOut()
        {
            // The main unit of the classic device (78), the sub units of the 83-series device (150)
            // and of the Plus device (file blocks): three queues that time out side by side.
            ushort[] codes = { 78, 150, PutFile };
            foreach (ushort code in codes)
            {
                // The server ignores these codes, so each request waits for its time-out; the
                // finally turns the replies back on for the other tests.
                _f.Server.SetUnanswered(code, true);
            }
            try
            {
                _f.Mark();
                C.SendUpdateZwj((byte)Classic, ClassicID, new byte[100]);
                C.SendUpdateXwj((byte)Series83, Series83ID, new List<byte> { 0x01 }, new byte[100], ChlType.type.NONE);
                C.SendUpdateXwj((byte)Plus, PlusID, new List<byte> { 0x01 }, new byte[100], ChlType.type.NONE);

                // Each time-out event names its device type and ID, which is what tells the three
                // queues apart below.
                NetEvent zwj = _f.WaitEvent(NetEvent.type.UpdateZwjTimeOut);
                Assert.NotNull(zwj);
                Assert.Equal((byte)Classic, zwj.DevType);
                Assert.Equal(ClassicID, zwj.DevID);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.UpdateXwjTimeOut && e.DevType == (byte)Series83 && e.DevID == Series83ID));
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.UpdateXwjTimeOut && e.DevType == (byte)Plus && e.DevID == PlusID));
            }
            finally
            {
                foreach (ushort code in codes)
                {
                    _f.Server.SetUnanswered(code, false);
                }
            }
        }

        // J36

        [Fact]
        public void FormationResultIsAnsweredWithItsJigAndPlcType()
        {
            _f.Mark();
            // Msg2 and Msg3 echo the jig and PLC type passed in, 4 and 2; Msg1 is 0 for the
            // answered request.
            C.SendFormationResult(Classic, ClassicID, 4, 2, true, new[] { 1, 0, 1 });
            NetEvent e = _f.WaitEvent(NetEvent.type.FormationResult);
            Assert.NotNull(e);
            Assert.Equal(0u, (uint)e.Msg1);
            Assert.Equal(4, Convert.ToInt32(e.Msg2));
            Assert.Equal(2, Convert.ToInt32(e.Msg3));
            Assert.Equal(ClassicID, e.DevID);
            // On a Plus device the other PLC types go out as an N112 result, four bytes a result.
            TPacketPlcFormatResult n112 = (TPacketPlcFormatResult)_f.Heard(0x229, 1, () => C.SendFormationResult(Plus, PlusID, 4, 5, true, new[] { 1, 0, 1 }))[0].Item2;
            // Results 1, 0, 1 become three four-byte values, low byte first: 1 0 0 0, then 0 0 0
            // 0, then 1 0 0 0.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0 }, n112.N112Result.Result.ToByteArray());
        }

        // J37

        [Fact]
        public void PressBedCommandsCarryTheFloorAndWhatTheyDo()
        {
            // The casts show which item of Heard's tuple each command's request arrives in: the
            // classic packet in Item1, the protobuf message in Item2.
            PacketBonCtrl74 bed = (PacketBonCtrl74)_f.Heard(126, 1, () => C.SendBedOpenClose(Classic, ClassicID, 3, true))[0].Item1;
            Assert.Equal(0x31, bed.LayerNumCtrl);
            ProtocBonCtrl81 ctrl = (ProtocBonCtrl81)_f.Heard(200, 1, () => C.SendBedCtrl(Classic, ClassicID, 2, PlcStatus.CtrlType.LowVacuum, true))[0].Item2;
            Assert.Equal(new[] { 0, 0x21, 0 }, new[] { ctrl.HighVacuumCtrl, ctrl.LowVacuumCtrl, ctrl.MocorPositivePressureCtrl });
            // On a Plus device the same call goes out as a PLC_CTRL message with the control type,
            // process 0 and floor 2 as its only level.
            TPacketPlcCtrl plc = (TPacketPlcCtrl)_f.Heard((ushort)Cmd.CmdPlus.PLC_CTRL, 1, () => C.SendBedCtrl(Plus, PlusID, 2, PlcStatus.CtrlType.HighVacuum, false))[0].Item2;
            Assert.Equal(TPlcCtrlType.PLC_TYPE_CTRL_BON_HIGH_VACUOUM, plc.CtrlType);
            Assert.Equal(Tuple.Create(0u, 2u), Tuple.Create(plc.Process, Assert.Single(plc.LevelList)));
        }

        // J38

        [Fact]
        public void BmsFramesAreAnsweredAndFreeTheQueue()
        {
            // Both frame requests go out under the DBC code, and the search sent after them is
            // answered only once both have left the queue.
            List<Channel> chls = PlusChannels(1, 2);
            _f.Mark();
            C.SendBmsDataPlus(chls, new List<DBC> { new DBC() });
            C.StopSendBmsPlus(chls, CmdSendDBC.StopType.All);
            C.SendSearchBmsIdPlus(chls, new List<SearchBmsID> { new SearchBmsID() });
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SearchBmsIdSuccess));
            // Both were answered: a time-out would have sent them once more.
            Assert.Equal(2, _f.Heard((ushort)Cmd.CmdPlus.DBC, Plus, PlusID).Count);
        }

        // J39

        [Fact]
        public void BmsIdSearchReportsItsDevice()
        {
            _f.Mark();
            C.SendSearchBmsIdPlus(PlusChannels(3), new List<SearchBmsID> { new SearchBmsID() });
            NetEvent e = _f.WaitEvent(NetEvent.type.SearchBmsIdSuccess);
            Assert.NotNull(e);
            // The success event carries the decoded search reply in Msg1, and that reply names the
            // device searched.
            PacketSearchBmsIdResp resp = Assert.IsType<PacketSearchBmsIdResp>(e.Msg1);
            Assert.Equal(Plus, resp.DeviceType);
            Assert.Equal(PlusID, resp.DevID);
        }

        [Fact]
        public void UnansweredBmsIdSearchFails()
        {
            // With no reply the search ends in a time-out, which is also reported as
            // SearchBmsIdFail.
            _f.Server.SetUnanswered(SearchBms, true);
            try
            {
                _f.Mark();
                C.SendSearchBmsIdPlus(PlusChannels(4), new List<SearchBmsID> { new SearchBmsID() });
                Assert.NotNull(_f.WaitEvent(NetEvent.type.SearchBmsIdFail));
            }
            finally
            {
                _f.Server.SetUnanswered(SearchBms, false);
            }
        }

        [Fact]
        public void FailedBmsIdSearchIsReportedForItsDevice()
        {
            // The server now answers the search with a failure result of 1.
            _f.Server.SetFailing(SearchBms, true);
            try
            {
                _f.Mark();
                C.SendSearchBmsIdPlus(PlusChannels(5), new List<SearchBmsID> { new SearchBmsID() });
                // Queued behind the search, so when it is sent shows when the search left the
                // queue.
                C.SendUpdateXwj((byte)Plus, PlusID, new List<byte> { 0x01 }, new byte[1], ChlType.type.NONE);
                // The reply's failure; a time-out would name no device and no result.
                NetEvent e = _f.WaitEvent(NetEvent.type.SearchBmsIdFail);
                Assert.NotNull(e);
                Assert.Equal((byte)Plus, e.DevType);
                Assert.Equal(PlusID, e.DevID);
                Assert.Equal(1u, e.Result);
            }
            finally
            {
                _f.Server.SetFailing(SearchBms, false);
            }
            // The upgrade queued behind goes out once the search has left the queue, which the
            // failure does at once: the search is not sent again.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.SendUpdateXwj && e.DevID == PlusID));
            // Exactly one search request heard for the device: the failure was not followed by a
            // resend.
            Assert.Single(_f.Heard(SearchBms, Plus, PlusID));
        }

        // J40

        [Fact]
        public void ZwjAdapterIsTheDevicesConfigurationOrFailsWithoutOne()
        {
            // Either answer ends the wait; which one it was is checked afterwards.
            Func<NetEvent, bool> answer = e => e.MsgType == NetEvent.type.GetZwjAdapterFail || e.MsgType == NetEvent.type.GetZwjAdapterSuccess;
            _f.Mark();
            C.SendGetZwjAdapter(PlusChannels(1));
            NetEvent found = _f.WaitEvent(answer);
            Assert.NotNull(found);
            Assert.Equal(NetEvent.type.GetZwjAdapterSuccess, found.MsgType);
            Assert.Equal(PlusID, found.DevID);
            // The GUID expected is the adapter configuration the server holds for this device in
            // DeviceJobTests.Table.
            Assert.Equal(DeviceJobTests.Table.Find((int)Plus, PlusID).AdapterGuid, found.Msg1);
            // The offline Plus device has no configuration.
            _f.Mark();
            // Channel 1 of unit 0 on the offline device 4.
            C.SendGetZwjAdapter(new List<Channel> { C.LookForChl(Plus, 4, 0, 1) });
            NetEvent none = _f.WaitEvent(answer);
            Assert.NotNull(none);
            Assert.Equal(NetEvent.type.GetZwjAdapterFail, none.MsgType);
            Assert.Equal(4, none.DevID);
        }

        // J41

        [Fact]
        public void AdapterMapIsAnsweredForAPlusDeviceOnly()
        {
            AdapterMapItem item = new AdapterMapItem { DevUid = ValueValidate.MakeDevUid((byte)Plus, PlusID), ChlID = 1 };
            item.ListSignalItem.Add(new AdapterReadElement { PlcIndex = 1, Level = 2, GloIndex = 0 });
            _f.Mark();
            // Sent for the classic device, the map draws no answer of either kind; Drain makes the
            // Empty check wait until any answer would have arrived.
            C.SendAdapterMapPlus((byte)Classic, ClassicID, new List<AdapterMapItem> { item });
            Drain();
            Assert.Empty(_f.Since(e => e.MsgType == NetEvent.type.SendAdapterMapSuccess || e.MsgType == NetEvent.type.SendAdapterMapFailed));
            // The same item sent for the Plus device is answered with success.
            C.SendAdapterMapPlus((byte)Plus, PlusID, new List<AdapterMapItem> { item });
            NetEvent e = _f.WaitEvent(e2 => e2.MsgType == NetEvent.type.SendAdapterMapSuccess || e2.MsgType == NetEvent.type.SendAdapterMapFailed);
            Assert.NotNull(e);
            Assert.Equal(NetEvent.type.SendAdapterMapSuccess, e.MsgType);
            Assert.Equal(PlusID, e.DevID);
        }

        [Fact]
        public void AdapterInfoRegistersTheAdapterAndSyncsTheStoredMapWithTheDevice()
        {
            // The offline Plus device: nothing else rewrites its adapter info meanwhile.
            Device dev = C.LookForDev(Plus, 4);
            Channel chl1 = C.LookForChl(Plus, 4, 0, 1);
            Channel chl2 = C.LookForChl(Plus, 4, 0, 2);
            Guid guid = Guid.NewGuid();
            // Rows left for device 4 by an earlier run would change what is read back, so they are
            // cleared first and again in the finally.
            Db.DeleteDevice((byte)Plus, 4);
            try
            {
                TestDb.Exec("INSERT INTO zwj_adapter_config VALUES (@p0, @p1, @p2)", (byte)Plus, 4,
                    "<AdapterConfig GUID=\"" + guid + "\"><Signal Plc=\"1\" Level=\"1\" GloIndex=\"0\"/><Signal Plc=\"1\" Level=\"2\" GloIndex=\"1\"/></AdapterConfig>");
                // Both channels map signal 0; the device now reports signal 1 on channel 1 only.
                TestDb.Exec("INSERT INTO external_adapter_map VALUES (@p0, @p1, 0, 1, 0, 1, 1, @p2), (@p0, @p1, 0, 2, 0, 1, 1, @p2)", (byte)Plus, 4, guid.ToString());
                // The device reports signal 1 on channel 1 only; through the stored config, signal
                // 1 is GloIndex 1 at level 2, which channel 1's stored map must become, while
                // channel 2, missing from the report, loses its map.
                TExternalDevPlcInfo.Builder plc = TExternalDevPlcInfo.CreateBuilder();
                plc.SignalList.Add(1);
                TExternalDevMapInfo.Builder map = TExternalDevMapInfo.CreateBuilder();
                map.Chl = 1;
                map.PlcInfoList.Add(plc.Build());
                TProtoDeviceInfo info = TProtoDeviceInfo.CreateBuilder()
                    .AddExtAdapter(TProtoExtAdapter.CreateBuilder().SetAdapterType((uint)DevType.AdapterTypes.Plc)
                        .SetAdapterZwjIP(ByteString.CopyFrom(new byte[] { 10, 0, 0, 9 }))
                        .SetAdapterConfigFileGUID(ByteString.CopyFrom(guid.ToByteArray())).Build())
                    .SetExtDevConfigInfo(TProtoExtDevConfigInfo.CreateBuilder().AddExtDevMapInfo(map.Build()).Build())
                    .Build();

                // Records the adapter type, GUID and IP on the device and rewrites the stored
                // adapter map to match what the device reports.
                C.SetAdapterInfo(dev, TRespGetDeviceInfo.CreateBuilder().SetDeviceInfo(info).Build());

                Assert.Equal(DevType.AdapterTypes.Plc, dev.AdapterType);
                Assert.Equal(guid.ToByteArray(), dev.AdapterGuid);
                Assert.Same(dev, C.LookForAdapterZwj(dev.IP));
                // The static lookup searches every client in the dictionary by IP and finds the
                // same device.
                Assert.Same(dev, Client.LookForAdapterZwj(new Dictionary<string, Client> { { "a", C } }, dev.IP));
                AdapterReadElement signal = Assert.Single(MySql.GetAdapterMap("127.0.0.1", chl1).ListSignalItem);
                Assert.Equal(1, signal.GloIndex);
                Assert.Equal(2, signal.Level);
                Assert.Null(MySql.GetAdapterMap("127.0.0.1", chl2));

                // No device info: the adapter is forgotten.
                C.SetAdapterInfo(dev, null);
                // Null device info resets the adapter type to Null and removes the device from the
                // IP lookup.
                Assert.Equal(DevType.AdapterTypes.Null, dev.AdapterType);
                Assert.Null(C.LookForAdapterZwj(dev.IP));

                // A ZWJ adapter: the online devices linked to it are found by its IP.
                TProtoDeviceInfo zwj = TProtoDeviceInfo.CreateBuilder()
                    .AddExtAdapter(TProtoExtAdapter.CreateBuilder().SetAdapterType((uint)DevType.AdapterTypes.Zwj)
                        .SetAdapterZwjIP(ByteString.CopyFrom(new byte[] { 10, 0, 0, 9 })).Build())
                    .Build();
                Device online = C.LookForDev(Plus, PlusID);
                C.SetAdapterInfo(online, TRespGetDeviceInfo.CreateBuilder().SetDeviceInfo(zwj).Build());
                // The online device and offline device 4 report the same ZWJ adapter IP, yet the
                // lookup below returns only the online one.
                C.SetAdapterInfo(dev, TRespGetDeviceInfo.CreateBuilder().SetDeviceInfo(zwj).Build());
                Assert.Equal("10.0.0.9", online.AdapterZwjIp);
                Assert.Same(online, Assert.Single(C.LookForAllConnectZwj("10.0.0.9")));
            }
            finally
            {
                // Forgets the adapter on both devices, since the devices are shared with later
                // tests.
                C.SetAdapterInfo(dev, null);
                C.SetAdapterInfo(C.LookForDev(Plus, PlusID), null);
                Db.DeleteDevice((byte)Plus, 4);
            }
        }

        // J42

        [Fact]
        public void PlcConfigJsonSucceedsOnceAfterItsLastBlock()
        {
            _f.Mark();
            // The 2 × 2048 x characters plus the JSON wrapper need more than two 2048-byte blocks,
            // yet only one success is raised, after the last.
            C.SendSendAllPlcConfigJsonPlus((byte)Plus, PlusID, "{\"plc\":\"" + new string('x', 2 * 2048) + "\"}");
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SendAdapterJsonConfSuccess));
            // Drain lets any extra success arrive before the count is checked.
            Drain();
            Assert.Single(_f.Since(NetEvent.type.SendAdapterJsonConfSuccess));
        }

        [Fact]
        public void FailedPlcConfigBlockFailsTheJsonAndFreesTheQueue()
        {
            _f.Server.SetFailing(PutFile, true);
            try
            {
                _f.Mark();
                // 2048 x characters plus the wrapper need two blocks, yet only one PUT_FILE is
                // heard below: the first failed block ends the transfer.
                C.SendSendAllPlcConfigJsonPlus((byte)Plus, PlusID, "{\"plc\":\"" + new string('x', 2048) + "\"}");
                C.SendSearchBmsIdPlus(PlusChannels(6), new List<SearchBmsID> { new SearchBmsID() });
                NetEvent e = _f.WaitEvent(NetEvent.type.SendAdapterJsonConfFail);
                Assert.NotNull(e);
                Assert.Equal(PlusID, e.DevID);
                // Msg1 carries the failed block's result, 1.
                Assert.Equal(1u, (uint)e.Msg1);
                // Behind it in the queue: sent on the failure, not after a time-out and a resend.
                Assert.NotNull(_f.WaitEvent(NetEvent.type.SearchBmsIdSuccess));
                Assert.Single(_f.Heard(PutFile, Plus, PlusID));
            }
            finally
            {
                _f.Server.SetFailing(PutFile, false);
            }
            // The failure raises neither a step failure nor a late success.
            Assert.Empty(_f.Since(e => e.MsgType == NetEvent.type.failedSendStep || e.MsgType == NetEvent.type.SendAdapterJsonConfSuccess));
        }

        // J43

        [Fact]
        public void ChamberMapIsKeptAsTheDeviceAnswersAndRemovedByFloor()
        {
            Device dev = C.LookForDev(Plus, PlusID);
            // Channels 2 and 3 on chamber 1, floor 2.
            List<TempBoxMapItem> items = new[] { 2, 3 }.Select(id => new TempBoxMapItem
            {
                DevType = Plus, DevID = PlusID, ChlID = id, ThermostatID = 1, FloorID = 2, OtherDevType = OtherDev.type.TempBox,
            }).ToList();
            _f.Mark();
            C.SendTempMapPlus((byte)Plus, PlusID, items, TempBoxMap.Action.SetMap, OtherDev.type.TempBox);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SetTempBoxResult));
            Assert.NotNull(_f.WaitEvent(NetEvent.type.updateTempBoxMap));
            // The answer is stored in dev.TempMap, where channel 3 of unit 0 is now found at floor
            // 2.
            Assert.Equal(2, dev.TempMap.LookForChl(0, 3).FloorID);

            _f.Mark();
            // Only channel 2's item is sent with DelMap, yet channel 3 goes too: the delete
            // removes the whole floor.
            C.SendTempMapPlus((byte)Plus, PlusID, items.Take(1).ToList(), TempBoxMap.Action.DelMap, OtherDev.type.TempBox);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SetTempBoxResult));
            Assert.Null(dev.TempMap.LookForChl(0, 2));
            Assert.Null(dev.TempMap.LookForChl(0, 3));
        }

        [Fact]
        public void WaterProbeAndChamberMapsAreKeptAndComeBackWithTheDeviceInfo()
        {
            Device dev = C.LookForDev(Plus, PlusID);
            // Probe 5 on channels 1 and 2, probe 6 on channel 3; chamber 2, floor 1 on channel 4.
            List<TempBoxMapItem> items = new[] { Tuple.Create(5, 1), Tuple.Create(5, 2), Tuple.Create(6, 3) }.Select(p => new TempBoxMapItem
            {
                DevType = Plus, DevID = PlusID, FloorID = p.Item1, ChlID = p.Item2, OtherDevType = OtherDev.type.WaterProbe,
            }).ToList();
            TempBoxMapItem chamber = new TempBoxMapItem { DevType = Plus, DevID = PlusID, ChlID = 4, ThermostatID = 2, FloorID = 1, OtherDevType = OtherDev.type.TempBox };
            string[] probes = { "5-1", "5-2", "6-3" };
            _f.Mark();
            C.SendTempMapPlus((byte)Plus, PlusID, items, TempBoxMap.Action.SetMap, OtherDev.type.WaterProbe);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.SetTempBoxResult));
            // Probe maps are kept per kind in DicOtherDevMap; each is written as floor-channel and
            // sorted, so the order they are stored in does not matter.
            Assert.Equal(probes, dev.DicOtherDevMap[OtherDev.type.WaterProbe].Select(t => t.FloorID + "-" + t.ChlID).OrderBy(k => k));
            C.SendTempMapPlus((byte)Plus, PlusID, new List<TempBoxMapItem> { chamber }, TempBoxMap.Action.SetMap, OtherDev.type.TempBox);
            // Both SetMap replies must be in before the device info is asked for.
            Assert.True(StandInFixture.Wait(() => _f.Since(NetEvent.type.SetTempBoxResult).Count == 2));

            // The device info rebuilds both maps from what the device keeps.
            _f.Mark();
            // The device info the client requests rebuilds both maps; the checks show the probes
            // and chamber 2 on channel 4 survive it.
            C.SendGetPlusDevInfo(Plus, PlusID);
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.DevInfoPlus && e.DevID == PlusID));
            Assert.Equal(probes, dev.DicOtherDevMap[OtherDev.type.WaterProbe].Select(t => t.FloorID + "-" + t.ChlID).OrderBy(k => k));
            Assert.Equal(2, dev.TempMap.LookForChl(0, 4).ThermostatID);
        }

        [Fact]
        public void FailedMapRaisesTheFailureOfItsKindAndIsNotKept()
        {
            Device dev = C.LookForDev(Plus, PlusID);
            TempBoxMapItem chamber = new TempBoxMapItem { DevType = Plus, DevID = PlusID, ChlID = 5, ThermostatID = 1, FloorID = 4, OtherDevType = OtherDev.type.TempBox };
            TempBoxMapItem probe = new TempBoxMapItem { DevType = Plus, DevID = PlusID, ChlID = 5, FloorID = 7, OtherDevType = OtherDev.type.WaterProbe };
            // While code 538 fails, both map sends below are answered with failure.
            _f.Server.SetFailing(538, true);
            try
            {
                _f.Mark();
                C.SendTempMapPlus((byte)Plus, PlusID, new List<TempBoxMapItem> { chamber }, TempBoxMap.Action.SetMap, OtherDev.type.TempBox);
                C.SendTempMapPlus((byte)Plus, PlusID, new List<TempBoxMapItem> { probe }, TempBoxMap.Action.SetMap, OtherDev.type.WaterProbe);
                // The replies come in order: the probe map's is the last.
                NetEvent probeFailed = _f.WaitEvent(NetEvent.type.failedSendWaterMap);
                Assert.NotNull(probeFailed);
                Assert.Equal(PlusID, probeFailed.DevID);
                Assert.Equal(1u, (uint)probeFailed.Msg1);
            }
            finally
            {
                _f.Server.SetFailing(538, false);
            }
            // The chamber map fails under its own event, failedSendTempMap, also with result 1.
            NetEvent chamberFailed = Assert.Single(_f.Since(NetEvent.type.failedSendTempMap));
            Assert.Equal(1u, (uint)chamberFailed.Msg1);
            // Both still report their result; nothing is stored.
            Assert.True(StandInFixture.Wait(() => _f.Since(NetEvent.type.SetTempBoxResult).Count == 2));
            // SetTempBoxResult still comes for each send, carrying 1 in Msg1 both times.
            Assert.Equal(new[] { 1u, 1u }, _f.Since(NetEvent.type.SetTempBoxResult).Select(e => (uint)e.Msg1));
            Assert.Empty(_f.Since(NetEvent.type.updateTempBoxMap));
            Assert.Null(dev.TempMap.LookForChl(0, 5));
        }

        // J44

        [Fact]
        public void CombinedMapsAreReadBackAndDeletedAsTheServerKeepsThem()
        {
            // RealChlID is id − 5, so combined device 7 maps to real channel 2 and device 8 to
            // channel 3, both on unit 1 of the classic device.
            Func<int, CombMap> map = id => new CombMap { DevType = (byte)Classic, CombDevID = (ushort)id, CombUnitID = 1, CombChlID = 1, RealDevID = ClassicID, RealUnitID = 1, RealChlID = (ushort)(id - 5) };
            // Matches the channel map re-read for the combined device with that ID.
            Func<int, Func<NetEvent, bool>> read = id => e => e.MsgType == NetEvent.type.updateChlMap && e.DevType == RealDevType.COMBIN && e.DevID == id;
            _f.Mark();
            C.SendSetCombMap(7, new List<CombMap> { map(7) });
            // The new combined device is announced with COMBIN as its type and the real device
            // type in Msg2.
            NetEvent dev = _f.WaitEvent(e => e.MsgType == NetEvent.type.updateDev && e.DevType == RealDevType.COMBIN);
            Assert.NotNull(dev);
            Assert.Equal(7, dev.DevID);
            Assert.Equal((byte)Classic, Convert.ToByte(dev.Msg2));
            Assert.NotNull(_f.WaitEvent(read(7)));
            CombMap back = Assert.Single(C.LookForCombMap(7));
            Assert.Equal(Tuple.Create(ClassicID, (byte)1, (ushort)2), Tuple.Create(back.RealDevID, back.RealUnitID, back.RealChlID));
            // The reverse lookup from the real classic device finds combined device 7 only, since
            // 8 is not set yet.
            Assert.Equal(new[] { 7 }, C.LookForCombDevIDByRealDevID((byte)Classic, ClassicID));
            Assert.True(C.IsCombMapContains(7, (byte)Classic, ClassicID));
            C.SendSetCombMap(8, new List<CombMap> { map(8) });
            Assert.NotNull(_f.WaitEvent(read(8)));

            _f.Mark();
            C.SendDelCombMap(7);
            Assert.Equal(7, _f.WaitEvent(NetEvent.type.DelCombMap).DevID);
            // One delete request for device 7 heard under code 102.
            Assert.Single(_f.Heard(102, Classic, 7));
            // The client drops its copy after raising the event.
            Assert.True(StandInFixture.Wait(() => C.LookForCombMap(7).Count == 0));
            // A client that logs in now learns what the server kept: device 8 only, whose map
            // comes after the one 7 would have had.
            using (Client other = new Client("127.0.0.1", null))
            {
                Assert.True(StandInFixture.Wait(() => other.LookForCombMap(8).Count == 1));
                Assert.Equal(new[] { 8 }, other.LookForCombDevIDByRealDevID((byte)Classic, ClassicID));
            }
            _f.Mark();
            // Device 8 is deleted too, so the server keeps no combined maps for later tests.
            C.SendDelCombMap(8);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.DelCombMap));
        }

        // J45

        /// <summary>
        /// Writes the map through the queued delete and set (107, 106) and waits for the re-read.
        /// </summary>
        private void SetChlMapDb(List<PacketChlMapList.ChlMap> old, List<PacketChlMapList.ChlMap> now)
        {
            _f.Mark();
            // Old rows go out as the delete and new ones as the set, one after the other in the
            // queue.
            C.SendSetChlMapDb(Classic, ClassicID, old, now);
            Assert.NotNull(_f.WaitEvent(NetEvent.type.successSetMapDb));
            // The device's channel map is re-read after the write; waiting for it makes the
            // lookups below see the new map.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.updateChlMap && e.DevID == ClassicID && e.DevType == (byte)Classic));
        }

        [Fact]
        public void ChannelMapToDbDeletesThenSetsAndTheRereadShowsIt()
        {
            // An aux channel for channel 2-1, which has none, on a free real ID.
            PacketChlMapList.ChlMap aux = new PacketChlMapList.ChlMap { SubDevID = 2, MainChlMap = 1, AuxChlMap = 1, RealChlID = 25, ChlType = (byte)ChlType.type.TempChl };
            // Nothing to delete and one row to set.
            SetChlMapDb(new List<PacketChlMapList.ChlMap>(), new List<PacketChlMapList.ChlMap> { aux });
            Drain();
            // One success for the two stages.
            Assert.Single(_f.Since(NetEvent.type.successSetMapDb));
            Assert.Empty(_f.Since(NetEvent.type.failedSetMapDb));
            // The re-read gives channel 2-1 one aux channel with real ID 25, and the classic
            // device still has its 16 channels.
            Assert.Equal(25, Assert.Single(C.LookForChl(Classic, ClassicID, 2, 1).ListAuxChl).RealChlID);
            Assert.Equal(16, C.LookForChls(Classic, ClassicID).Count);
            // Deleting the row restores the map for the other tests.
            SetChlMapDb(new List<PacketChlMapList.ChlMap> { aux }, new List<PacketChlMapList.ChlMap>());
            Assert.Empty(C.LookForChl(Classic, ClassicID, 2, 1).ListAuxChl);
        }

        [Fact]
        public void ChannelMapToDbExWritesItsRowsAndTheRereadShowsThem()
        {
            // Aux 1 of channel 2-2 as a temperature channel on real ID 26, written in one direct
            // request instead of the queued delete and set.
            ProtocSetMapToDBEx.Types.ChlMap map = ProtocSetMapToDBEx.Types.ChlMap.CreateBuilder().SetSubDevID(2).SetMainChlMap(2).SetAuxChlMap(1)
                .SetRealChlID(26).SetChlType((int)ChlType.type.TempChl).Build();
            _f.Mark();
            C.SendSetMapDbEx(Classic, ClassicID, new List<ProtocSetMapToDBEx.Types.ChlMap> { map });
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.updateChlMap && e.DevID == ClassicID && e.DevType == (byte)Classic));
            Assert.Empty(_f.Since(NetEvent.type.failedSetMapDb));
            AuxChl aux = Assert.Single(C.LookForChl(Classic, ClassicID, 2, 2).ListAuxChl);
            Assert.Equal(Tuple.Create(26, ChlType.type.TempChl), Tuple.Create(aux.RealChlID, aux.ChlType));
            // Removed through the queued delete, so the shared device's map is back as before.
            SetChlMapDb(new List<PacketChlMapList.ChlMap> { new PacketChlMapList.ChlMap { SubDevID = 2, MainChlMap = 2, AuxChlMap = 1 } }, new List<PacketChlMapList.ChlMap>());
            Assert.Empty(C.LookForChl(Classic, ClassicID, 2, 2).ListAuxChl);
        }

        [Fact]
        public void ChannelMapToDbGoesPastAFailedDeleteAndAFailedSetStillRereadsTheDevice()
        {
            // The same row for channel 1-1 is both deleted and set; with all three codes failing,
            // it is never applied.
            List<PacketDelChlMap.ChlMap> old = new List<PacketDelChlMap.ChlMap> { new PacketDelChlMap.ChlMap { SubDevID = 1, MainChlMap = 1, RealChlID = 0 } };
            List<PacketSetChlMapDb.ChlMap> now = new List<PacketSetChlMapDb.ChlMap> { new PacketSetChlMapDb.ChlMap { SubDevID = 1, MainChlMap = 1, RealChlID = 0 } };
            Func<NetEvent, bool> reread = e => e.MsgType == NetEvent.type.updateChlMap && e.DevID == ClassicID && e.DevType == (byte)Classic;
            // The delete (107) and the set (106) of the queued write, then the direct write (221).
            ushort[] codes = { 107, 106, 221 };
            foreach (ushort code in codes)
            {
                _f.Server.SetFailing(code, true);
            }
            try
            {
                _f.Mark();
                C.SendSetChlMapDb(Classic, ClassicID, old, now);
                NetEvent failed = _f.WaitEvent(NetEvent.type.failedSetMapDb);
                Assert.NotNull(failed);
                // Result 1 in Msg1; 106 is still heard once, so the set goes out after the failed
                // delete and is not resent.
                Assert.Equal(1u, (uint)failed.Msg1);
                Assert.Single(_f.Heard(106, Classic, ClassicID));
                // Even a failed write ends in a re-read of the device, and no success is raised.
                Assert.NotNull(_f.WaitEvent(reread));
                Assert.Empty(_f.Since(NetEvent.type.successSetMapDb));

                _f.Mark();
                C.SendSetMapDbEx(Classic, ClassicID, new List<ProtocSetMapToDBEx.Types.ChlMap> { ProtocSetMapToDBEx.Types.ChlMap.CreateBuilder().SetSubDevID(1).SetMainChlMap(1).SetRealChlID(0).Build() });
                failed = _f.WaitEvent(NetEvent.type.failedSetMapDb);
                Assert.NotNull(failed);
                Assert.Equal(1u, (uint)failed.Msg1);
                Assert.NotNull(_f.WaitEvent(reread));
            }
            finally
            {
                foreach (ushort code in codes)
                {
                    _f.Server.SetFailing(code, false);
                }
            }
            // The device's 16 channels must be back before a later test uses it.
            Assert.True(StandInFixture.Wait(() => C.LookForChls(Classic, ClassicID).Count == 16));
        }

        // J46

        /// <summary>
        /// Sends the Plus device's aux map and waits for the device info it re-reads.
        /// </summary>
        private void SetMapPlus(IEnumerable<TProtoAuxChlMap> maps)
        {
            TPacketSetAuxMap.Builder b = TPacketSetAuxMap.CreateBuilder();
            // Copies each map into the request in the order given.
            maps.ToList().ForEach(m => b.AuxChlMapList.Add(m));
            _f.Mark();
            C.SendSetMapPlus(Plus, PlusID, b.Build());
            // successSendMap for the Plus device comes first, then the DevInfoPlus re-read that
            // updates its channels; no failure may appear.
            NetEvent e = _f.WaitEvent(NetEvent.type.successSendMap);
            Assert.NotNull(e);
            Assert.Equal(PlusID, e.DevID);
            Assert.NotNull(_f.WaitEvent(e2 => e2.MsgType == NetEvent.type.DevInfoPlus && e2.DevID == PlusID));
            Assert.Empty(_f.Since(NetEvent.type.failedSendMap));
        }

        [Fact]
        public void AuxMapOfAPlusDeviceIsWhatTheRereadDeviceInfoShows()
        {
            // The current aux maps are saved so the test can put them back at the end.
            List<TProtoAuxChlMap> before = C.LookForDev(Plus, PlusID).DevInfoPlus.DeviceInfo.AuxChlMapList.ToList();
            // Channel 16 alone gets an aux channel: the first input of the aux box (ID 17).
            TProtoAuxChl.Builder one = TProtoAuxChl.CreateBuilder();
            one.AuxChlID = 17;
            one.DataType = (TDataType)(ChlType.type.TempChl - 100);
            TProtoAuxChlMap.Builder aux = TProtoAuxChlMap.CreateBuilder();
            aux.MainChlID = 16;
            aux.AuxChlList.Add(one.Build());
            SetMapPlus(new[] { aux.Build() });
            // Only channel 16 has an aux channel after the re-read; channel 1's earlier one is
            // gone, so the map sent replaces the whole set.
            Assert.Equal(17, Assert.Single(PlusChannels(16)[0].ListAuxChl).AuxID);
            Assert.Empty(PlusChannels(1)[0].ListAuxChl);
            // Sending the saved maps gives channel 1 back its single aux channel.
            SetMapPlus(before);
            Assert.Single(PlusChannels(1)[0].ListAuxChl);
        }

        [Fact]
        public void FailedAuxMapIsReportedAndTheDeviceInfoIsNotReread()
        {
            TProtoAuxChlMap.Builder aux = TProtoAuxChlMap.CreateBuilder();
            aux.MainChlID = 1;
            TPacketSetAuxMap.Builder b = TPacketSetAuxMap.CreateBuilder();
            b.AuxChlMapList.Add(aux.Build());
            // While this is set, the server answers SET_MAP with failure result 1.
            _f.Server.SetFailing((ushort)Cmd.CmdPlus.SET_MAP, true);
            try
            {
                _f.Mark();
                C.SendSetMapPlus(Plus, PlusID, b.Build());
                NetEvent e = _f.WaitEvent(NetEvent.type.failedSendMap);
                Assert.NotNull(e);
                Assert.Equal(PlusID, e.DevID);
                Assert.Equal(1u, e.Result);
            }
            finally
            {
                _f.Server.SetFailing((ushort)Cmd.CmdPlus.SET_MAP, false);
            }
            Drain();
            // After Drain, neither a success nor a device info re-read for the device may have
            // been raised.
            Assert.Empty(_f.Since(e => e.MsgType == NetEvent.type.successSendMap || (e.MsgType == NetEvent.type.DevInfoPlus && e.DevID == PlusID)));
        }

        // J47, J48

        [Fact]
        public void PermissionsAreWrittenAndReadBackForEachAskerInTurn()
        {
            PacketGetPopedomResp.UGroupInfo group = new PacketGetPopedomResp.UGroupInfo { IsAdmin = true, UserGroup = StrChg.StrToByte("ops") };
            PacketGetPopedomResp.UserInfo user = new PacketGetPopedomResp.UserInfo { User = StrChg.StrToByte("ann"), UserGroup = StrChg.StrToByte("ops") };
            PacketSetPopedom packet = new PacketSetPopedom
            {
                DataBuf = PacketGetPopedomResp.EncodeBuf(new List<PacketGetPopedomResp.UGroupInfo> { group }, new List<PacketGetPopedomResp.UserInfo> { user }),
            };
            object parent = new object();
            _f.Mark();
            C.SendSetPopedom(packet, parent);
            // Result 0 in Msg1, and in Msg2 the CmdSetPopedom holding the same packet and the
            // parent passed in.
            NetEvent e = _f.WaitEvent(NetEvent.type.SetPopedom);
            Assert.NotNull(e);
            Assert.Equal(0u, (uint)e.Msg1);
            Assert.Same(packet, Assert.IsType<CmdSetPopedom>(e.Msg2).Cmd);
            Assert.Same(parent, ((CmdSetPopedom)e.Msg2).ParentWnd);

            object first = new object();
            object second = new object();
            _f.Mark();
            // Each asker object comes back in Msg3 of its own reply event, which tells the two
            // answers apart.
            C.SendGetPopedom(new PacketGetPopedom(), first);
            // Queued behind the first: sent once its last fragment has come, not on a resend.
            C.SendGetPopedom(new PacketGetPopedom(), second);
            Assert.NotNull(_f.WaitEvent(e2 => e2.MsgType == NetEvent.type.getPopedom && e2.Msg3 == second));
            // Two requests under code 116 with device type and ID 0: one per asker, none resent.
            Assert.Equal(2, _f.Heard(116, 0, 0).Count);
            NetEvent e1 = Assert.Single(_f.Since(e2 => e2.MsgType == NetEvent.type.getPopedom && e2.Msg3 == first));
            // Msg1 holds the groups and Msg2 the users; Msg4 is 0 for this reply.
            PacketGetPopedomResp.UGroupInfo groupBack = Assert.Single(Assert.IsType<List<PacketGetPopedomResp.UGroupInfo>>(e1.Msg1));
            Assert.Equal(Tuple.Create(true, "ops"), Tuple.Create(groupBack.IsAdmin, StrChg.ByteToStr(groupBack.UserGroup)));
            PacketGetPopedomResp.UserInfo userBack = Assert.Single(Assert.IsType<List<PacketGetPopedomResp.UserInfo>>(e1.Msg2));
            Assert.Equal("ann", userBack.UserStr);
            Assert.Equal(0u, (uint)e1.Msg4);

            // J48: the user read back logs in; logging out keeps the user.
            C.SetUserLoginSuccess(groupBack, userBack);
            Assert.True(C.IsUserLogin && C.CurrUserName == "ann");
            C.LoginOut();
            Assert.False(C.IsUserLogin);
            Assert.Equal("ann", C.CurrUserName);
        }

        // J63

        [Fact]
        public void ChannelsAreFoundByUnitRealIDAndBox()
        {
            // Unit 2, channel 3 of the classic device is real channel 10: each unit has eight, so
            // (2 − 1) × 8 + (3 − 1) = 10.
            Channel chl = C.LookForChl(Classic, ClassicID, 2, 3);
            Assert.Equal(10, chl.RealChlID);
            Assert.Same(chl, C.LookForChlByRealChlID((byte)Classic, ClassicID, 10));
            Assert.Equal(Enumerable.Range(1, 8), C.LookForChls(Classic, ClassicID, 2).Select(c => c.ChlID));
            // Searching by box 2 returns unit 2's channels, whose real IDs run 8 to 15.
            Assert.Equal(Enumerable.Range(8, 8), C.LookForChlsByXwjID(Classic, ClassicID, 2).Select(c => c.RealChlID));
            // Aux box 3 (real IDs 16-23) belongs to the channels of unit 1.
            Assert.Equal(Enumerable.Range(0, 8), C.LookForChlsByAuxXwjID(Classic, ClassicID, 3).Select(c => c.RealChlID));
            Assert.NotNull(C.LookForAuxChl(Classic, ClassicID, 1, 3, 1, ChlType.type.NONE, 0));
            // A Plus unit counts 8 channels: unit 2, channel 1 is channel 9.
            Assert.Equal(9, C.LookForChl(Plus, PlusID, 2, 1).ChlID);
        }

        [Fact]
        public void VirtualAuxChannelIsCreatedOnAMissAndFoundAfterwards()
        {
            Channel chl = C.LookForChl(Classic, ClassicID, 2, 8);
            // No virtual aux 40 exists yet on channel 2-8, the last of its unit: the lookup
            // creates it, adds it to the channel and sets bRequery.
            VirtualAuxChl made = C.LookForVirtualAuxChl(Classic, ClassicID, 2, 8, 40);
            Assert.Equal(40, made.AuxID);
            Assert.True(chl.bRequery);
            // A second lookup returns the same instance, and the channel's list holds one entry
            // for aux 40, not two.
            Assert.Same(made, C.LookForVirtualAuxChl(Classic, ClassicID, 2, 8, 40));
            Assert.Single(chl.ListVirtualAuxChl, v => v.AuxID == 40);
            // Unit 2 has no channel 9, so nothing is created and null comes back.
            Assert.Null(C.LookForVirtualAuxChl(Classic, ClassicID, 2, 9, 40));
        }
    }

    /// <summary>
    /// Rows of the client's database that a test writes itself.
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Removes the device's rows from both adapter tables; the table names are fixed in the
        /// code and the device values go in as parameters.
        /// </summary>
        public static void DeleteDevice(byte devType, ushort devID)
        {
            foreach (string table in new[] { "zwj_adapter_config", "external_adapter_map" })
            {
                TestDb.Exec("DELETE FROM " + table + " WHERE dev_type = @p0 AND dev_id = @p1", devType, devID);
            }
        }
    }
}
