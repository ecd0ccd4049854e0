/*
 * Tests for the Client's calibration calls, run against the shared fixture's server in both the
 * old stack and the new one. Old and New send one request and block until it is answered. HeardXwj
 * decodes the XWJ packets the server received while an action ran. PushReply injects a box reply
 * when the server is told to stay silent. Most tests write values with a set call, clear or change
 * the local copy, read them back with a get, and then compare the cached box or channel objects.
 * All tests share one fixture, so the old and new box caches outlive each test; tests that depend
 * on fresh caches clear them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Common;
using Common.Cail;
using Common.Cail.Calculate;
using Common.NewCali;
using Google.ProtocolBuffers;
using Network;
using NetworkBase;
using Xunit;
using OldChannel = Common.Cail.CaliChannel;

namespace Network.Tests
{
    /// <summary>
    /// Calibration through the ZWJ fixture and the XWJ boxes (J49-J62), in both stacks: the old
    /// one (results in a CailMessage, CaliOk, CaliInfoRemove) and the new one (results in the
    /// caller's CaliCmdReplyMsg). The stand-in server plays the fixture and the boxes of its
    /// table: a get reads back what a set wrote, a measurement what the channel was driven to.
    /// </summary>
    public class CalibrationJobTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Device type and ID used for most requests. It is served in both stacks and has the
        /// calibration tool, which J62 asserts.
        /// </summary>
        private const DevType.type Classic = DevType.type.BTS82;
        private const ushort ClassicID = 1;
        /// <summary>
        /// A second device type with a tool. It checks that routing and caching work per device and
        /// not only for the classic type.
        /// </summary>
        private const DevType.type Plus = DevType.type.BTS85;
        private const ushort PlusID = 3;

        /// <summary>
        /// The calibration fixture's box of both devices (their cali unit).
        /// </summary>
        private const int Tool = 4;

        /// <summary>
        /// xUnit creates this fixture once for the whole class. Client state, caches and server
        /// state therefore carry over between tests, whatever order they run in.
        /// </summary>
        private readonly StandInFixture _f;

        public CalibrationJobTests(StandInFixture f)
        {
            _f = f;
        }

        /// <summary>
        /// Shorthand for the fixture's single client that every test drives.
        /// </summary>
        private Client C
        {
            get { return _f.Client; }
        }

        /// <summary>
        /// Sends an old-stack request and waits for the CaliOk that hands its message back.
        /// </summary>
        private CailMessage Old(Action<CailMessage> send, CailMessage msg = null)
        {
            // Passing a message lets a test preset fields, such as Result = 9, and so prove the
            // reply overwrote them. With no message, a fresh one is used.
            CailMessage m = msg ?? new CailMessage();
            // The event history is marked just before the send, so the wait below is meant to look
            // only at what this request caused.
            _f.Mark();
            send(m);
            // The CaliOk is matched by reference to this exact message, because other requests may
            // raise CaliOk events at the same time. If none arrives, the test fails here.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m)));
            return m;
        }

        /// <summary>
        /// Sends a new-stack request and waits until its reply is filed as a success.
        /// </summary>
        private CaliCmdReplyMsg New(Action<CaliCmdReplyMsg> send, CaliCmdReplyMsg reply = null)
        {
            CaliCmdReplyMsg r = reply ?? new CaliCmdReplyMsg();
            // The new stack raises no event. Completion shows only as ReplyState leaving Waiting,
            // so the state is polled.
            send(r);
            Assert.True(StandInFixture.Wait(() => r.ReplyState != CaliCmdReplyMsg.ReplyStates.Waiting), "no reply");
            // Only a successful reply with Result 0 passes. Tests that expect a failure, such as
            // the missing box in J50, call the client directly instead of using New.
            Assert.Equal(CaliCmdReplyMsg.ReplyStates.Success, r.ReplyState);
            Assert.Equal(0u, r.Result);
            return r;
        }

        /// <summary>
        /// Each value is the expected one to six places (the units convert in floating point).
        /// </summary>
        private static void Near(double[] expected, params double[] actual)
        {
            // The lengths must match first, so a missing or extra value fails instead of being
            // skipped.
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // The last argument is the number of decimal places both values are rounded to.
                // For example, 3.5999999 and 3.6 both round to 3.600000 and pass.
                Assert.Equal(expected[i], actual[i], 6);
            }
        }

        /// <summary>
        /// The XWJ packets the stand-in heard in the classic calibration requests while act ran.
        /// </summary>
        private List<CaliXWJPacket> HeardXwj(Action act)
        {
            List<CaliXWJPacket> heard = new List<CaliXWJPacket>();
            // Heard records every ProtocCali request received while act runs, with the payload in
            // Item2. Only ProtocCali payloads are kept, in the order they were heard.
            foreach (ProtocCali cali in _f.Heard((ushort)ProtoType.ProtocCali, 0, act).Select(h => h.Item2).OfType<ProtocCali>())
            {
                CaliPacketZWJMsgTransmitResp frame = new CaliPacketZWJMsgTransmitResp();
                // Only frames that decode (Decode returns zero or more) and whose CmdIDEx2 is the
                // message-transmit type carry an XWJ packet. Other fixture commands, such as
                // occupancy queries, are skipped.
                if (frame.Decode(cali.CaliValue.ToByteArray()) >= 0 && frame.CmdIDEx2 == (ushort)CailEnum.CaliPacketZWJType.zwjtpMsgTransmit)
                {
                    byte[] buf = frame.GetXwjMsgBuffer();
                    // The factory picks the packet class from the type byte at index 2 and takes
                    // bytes 0 and 1 as its other arguments. Decode then fills the fields, so
                    // callers can cast to typed packets such as CaliXWJSetStep.
                    CaliXWJPacket xwj = CaliPacketFactory.CreateXWJPrtclMsg((CailEnum.CaliXWJPacketType)buf[2], buf[0], buf[1]);
                    xwj.Decode(buf);
                    heard.Add(xwj);
                }
            }
            return heard;
        }

        /// <summary>
        /// Pushes a box's reply to a classic calibration request of the session, as the fixture
        /// passes it on.
        /// </summary>
        private void PushReply(CaliXWJPacket xwj, uint session)
        {
            // The session ID is how the client pairs a reply with its pending request. Tests pass
            // the pending message's SessionID to answer it, or 0 for readings no request waits
            // for.
            CaliPacketZWJMsgTransmitResp frame = new CaliPacketZWJMsgTransmitResp { SessionID = session };
            frame.SetXWJMsg(xwj);
            List<byte> bytes = new List<byte>();
            frame.Encode(bytes);
            // The reply is addressed to the classic device through DevType and DevID, so the
            // client hands it to that device's calibration handling.
            _f.Server.Push(new PacketProtoResp(32999, ProtocCaliResp.CreateBuilder().SetCaliValue(ByteString.CopyFrom(bytes.ToArray())).Build())
            {
                DevType = (byte)Classic,
                DevID = ClassicID,
            });
        }

        [Fact]
        public void J49_OccupiedChannelsAreReportedByTheOccupancyAndTheWorkCheckInBothStacks()
        {
            // Channels 0 and 2 (group 0, box 1) are occupied; the new stack then releases 2, then 0.
            CailMessage occupy = Old(m => C.CailZWJOccupy(Classic, ClassicID, 1, new Dictionary<int, byte> { { 0, 0x05 } }, m));
            Assert.Equal(CailEnum.CaliPacketZWJType.zwjtpOccupyCfg, occupy.zwjPackType);
            CailMessage work = new CailMessage();
            _f.Mark();
            C.CailZWJCheckWork(Classic, ClassicID, work);
            // The work check's CaliOk must carry the device type and ID it was sent for, not just
            // the message.
            NetEvent ok = _f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, work));
            Assert.NotNull(ok);
            Assert.Equal((byte)Classic, ok.DevType);
            Assert.Equal(ClassicID, ok.DevID);
            // The old cache is indexed from zero, so index 0 is box 1. Its working flag is set by
            // the work-check reply.
            Assert.True(C.GetCailBox(Classic, ClassicID, 0).haveDevWork);
            Old(m => C.CailZWJCheckOccupy(Classic, ClassicID, m));
            // The occupancy query refreshes the old channel flags. Channels 0 and 2 read occupied
            // and channel 1 free, matching the mask sent above.
            Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => C.GetCailChannel(Classic, ClassicID, i).IsOccupy));
            // The fixture of a device the table lacks fails the query: no success, the request times out.
            CailMessage failed = new CailMessage();
            _f.Mark();
            // Device ID 99 is not in the server's table, so the fixture rejects the query.
            C.CailZWJCheckOccupy(Classic, 99, failed);
            // A failed old request raises CaliInfoRemove for its message instead of CaliOk.
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliInfoRemove && ReferenceEquals(e.Msg1, failed)));
            // The zero timeout checks the events recorded so far without waiting further. No
            // CaliOk may appear for the failed request.
            Assert.Null(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, failed), 0));

            New(r => C.CailZwjOccupy(Classic, ClassicID, 0, new Dictionary<int, byte> { { 0, 0x04 } }, r));
            New(r => C.CailZwjQueryOccupy(Classic, ClassicID, r));
            // After the first new-stack call, only channel 0 stays occupied in the new channel
            // cache, which is separate from the old one read above.
            Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => C.LookForCaliChl(Classic, ClassicID, i).IsOccupy));
            // The new work check answers with the QueryCaliState packet type. It sets IsWorking on
            // box 1, looked up by its one-based ID.
            CaliCmdReplyMsg newWork = New(r => C.CailZwjCheckWork(Classic, ClassicID, r));
            Assert.Equal(CaliEnum.CaliZwjPacketTypes.QueryCaliState, newWork.ZwjPacketType);
            Assert.True(C.LookForCaliXwjBox(Classic, ClassicID, 1).IsWorking);
            // Releasing the group's last channel clears its flags.
            New(r => C.CailZwjOccupy(Classic, ClassicID, 0, new Dictionary<int, byte> { { 0, 0x01 } }, r));
            New(r => C.CailZwjQueryOccupy(Classic, ClassicID, r));
            Assert.False(C.LookForCaliChl(Classic, ClassicID, 0).IsOccupy);
            New(r => C.CailZwjCheckWork(Classic, ClassicID, r));
            Assert.False(C.LookForCaliXwjBox(Classic, ClassicID, 1).IsWorking);
        }

        [Fact]
        public void J50_ConnectAndBaseInfoDescribeTheFixtureBoxOfTheTableInBothStacks()
        {
            // Connect fills the cached box for Tool and hands that same object back in
            // connect.box.
            CailMessage connect = Old(m => C.SendCaliXWJConnect(Classic, ClassicID, Tool, m));
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            Assert.Same(box, connect.box);
            Assert.Equal(CailEnum.BoxType.BoxType_Tool, box.boxType);
            // Connect alone gives the short version string. GetBaseInfo below replaces it with the
            // longer form.
            Assert.Equal("000000_000000", box.strVerStr);
            Old(m => C.SendCaliSetCartonNo(Classic, ClassicID, Tool, 2, m));
            CailMessage info = Old(m => C.SendCaliXWJGetBaseInfo(Classic, ClassicID, Tool, m));
            Assert.Same(box, info.box);
            // Base info sets BoardNo to the zero-based index (Tool - 1 = 3) and eight logic
            // channels.
            Assert.Equal(Tool - 1, box.BoardNo);
            Assert.Equal(8, box.LogicChannelNum);
            Assert.Equal("A00000000_000000_000000", box.strVerStr);

            // The new-stack half runs on the Plus device, so the classic caches above play no part
            // in it.
            New(r => C.SendCaliXwjConnect(Plus, PlusID, Tool, r));
            // The new cache is keyed by the one-based box number. It is filled by the connect
            // reply.
            CaliXwjBox xwj = C.LookForCaliXwjBox(Plus, PlusID, Tool);
            Assert.Equal(CaliEnum.XwjTypes.CaliTool, xwj.XwjType);
            New(r => C.SendCaliSetCartonNo(Plus, PlusID, Tool, 2, r));
            New(r => C.SendCaliXwjGetBaseInfo(Plus, PlusID, Tool, r));
            Assert.Equal(Tool - 1, xwj.XwjIndex);
            Assert.Equal(8, xwj.ChlCount);
            Assert.Equal("A00000000_000000_000000", xwj.VerStr);
            // A box the table does not have.
            CaliCmdReplyMsg none = new CaliCmdReplyMsg();
            C.SendCaliXwjGetBaseInfo(Plus, PlusID, Tool + 1, none);
            Assert.True(StandInFixture.Wait(() => none.ReplyState != CaliCmdReplyMsg.ReplyStates.Waiting), "no reply");
            Assert.Equal(CaliCmdReplyMsg.ReplyStates.Fail, none.ReplyState);
            // A failed new-stack reply ends in the Fail state with Result 1.
            Assert.Equal(1u, none.Result);
        }

        [Fact]
        public void J51_LimitsSetAreTheLimitsReadUnderTheirRangeInBothStacks()
        {
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            // Each set passes upper limit, lower limit, an argument of 1, and the range index that
            // the later get reads back: voltage range 2, charge range 3, discharge range 1.
            Old(m => C.SendCaliXWJSetVoltMaxMinLimit(Classic, ClassicID, Tool, 4.5, 0.5, 1, 2, m));
            Old(m => C.SendCaliXWJSetChgCurrMaxMinLimit(Classic, ClassicID, Tool, 10, 0.1, 1, 3, m));
            Old(m => C.SendCaliXWJSetDisChgCurrMaxMinLimit(Classic, ClassicID, Tool, 8, 0.2, 1, 1, m));
            Old(m => C.SendCaliXWJGetVoltBaseInfo(Classic, ClassicID, Tool, 2, m));
            Old(m => C.SendCaliXWJGetChgCurrBaseInfo(Classic, ClassicID, Tool, 3, m));
            Old(m => C.SendCaliXWJGetDisChgCurrBaseInfo(Classic, ClassicID, Tool, 1, m));
            // The values are read from the box arrays at the range index each get was given. They
            // pass through unit conversion, hence Near.
            Near(new[] { 4.5, 0.5, 10, 0.1, 8, 0.2 }, box.CVRangeHigh[2], box.CVRangeLow[2], box.CCRangeHigh[3], box.CCRangeLow[3], box.DCRangeHigh[1], box.DCRangeLow[1]);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            // The values differ from the old-stack ones, so a passing read proves the new cache
            // was filled by its own replies and not shared with the old one.
            New(r => C.SendCaliXwjSetVoltMaxMinLimit(Classic, ClassicID, Tool, 4.4, 0.4, 1, 2, r));
            New(r => C.SendCaliXwjSetChgCurrMaxMinLimit(Classic, ClassicID, Tool, 1, 0.1, 1, 3, r));
            New(r => C.SendCaliXwjSetDisChgCurrMaxMinLimit(Classic, ClassicID, Tool, 0.8, 0.2, 1, 1, r));
            New(r => C.SendCaliXwjGetVoltBaseInfo(Classic, ClassicID, Tool, 2, r));
            New(r => C.SendCaliXwjGetChgCurrBaseInfo(Classic, ClassicID, Tool, 3, r));
            New(r => C.SendCaliXwjGetDisChgCurrBaseInfo(Classic, ClassicID, Tool, 1, r));
            Near(new[] { 4.4, 0.4, 1, 0.1, 0.8, 0.2 }, xwj.VoltRange.Upper[2], xwj.VoltRange.Lower[2], xwj.CurrRange.ChargeUpper[3],
                xwj.CurrRange.ChargeLower[3], xwj.CurrRange.DischargeUpper[1], xwj.CurrRange.DischargeLower[1]);
        }

        [Fact]
        public void J52_SegmentCountAndKBSetAreReadBackForTheirChannelRangeAndStepInBothStacks()
        {
            // Five segments set: the fifth (index 4) stays, the sixth is gone.
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            // The box type and channel count are set locally before the segment calls, because the
            // client reads the cached box to handle the segment reply.
            box.BoardType = (byte)CailEnum.BoxType.Main;
            box.LogicChannelNum = 3;
            KBValue fifth = new KBValue();
            KBValue sixth = new KBValue();
            // Two KB objects are planted at segment indexes 4 and 5 of channel 3, range 2. Only
            // the one inside the new count should survive.
            BoxKBCalc.SetChlCVKBVal(box, 3, 2, 4, fifth);
            BoxKBCalc.SetChlCVKBVal(box, 3, 2, 5, sixth);
            // The count sent is 5, so segment indexes 0 through 4 are valid. The get then keeps
            // index 4 as the same object and replaces index 5.
            Old(m => C.SendCaliXWJSetCaliSegment(Classic, ClassicID, Tool, 3, CailEnum.StepADType.CV_H, 5, 0, 2, m));
            Old(m => C.SendCaliXWJGetCaliSegment(Classic, ClassicID, Tool, 3, CailEnum.StepADType.CV_H, 2, m));
            Assert.Same(fifth, BoxKBCalc.GetChlCVKBVal(box, 3, 2, 4));
            Assert.NotSame(sixth, BoxKBCalc.GetChlCVKBVal(box, 3, 2, 5));

            // The box is switched to a logic board before the calibration-data round trip, since
            // data handling also depends on the cached box type.
            box.BoardType = (byte)CailEnum.BoxType.Logic;
            KBValue sent = new KBValue { lAD_K = 54321, lAD_B = -12 };
            Old(m => C.SendSendCaliXWJSetCaliData(Classic, ClassicID, Tool, 3, sent, true, 2, (byte)CailEnum.StepADType.电压清零AD, false, 1, m, false));
            Old(m => C.SendCaliXWJGetCaliData(Classic, ClassicID, Tool, 3, CailEnum.StepADType.电压清零AD, 2, 1, m));
            KBValue read = BoxKBCalc.GetChlCVKBVal(box, 3, 1, 2);
            // The sent K and B come back in the _Save fields of the entry at channel 3, first
            // index 1, second index 2, not in lAD_K and lAD_B.
            Assert.Equal(54321, read.lAD_K_Save);
            Assert.Equal(-12, read.lAD_B_Save);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            // The new stack is run on a main box with three channels, like the old half above.
            xwj.XwjType = CaliEnum.XwjTypes.MainXwj;
            xwj.ChlCount = 3;
            CaliXwjKB fourth = new CaliXwjKB();
            CaliXwjKB fifthNew = new CaliXwjKB();
            xwj.SetChlCVKBVal(3, 2, 3, fourth);
            xwj.SetChlCVKBVal(3, 2, 4, fifthNew);
            // A temperature step with count 4 keeps segment index 3 and replaces index 4 in the
            // voltage tables.
            New(r => C.SendCaliXwjSetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.TempResIn, 4, 0, 2, r));
            New(r => C.SendCaliXwjGetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.TempResIn, 2, r));
            Assert.Same(fourth, xwj.GetChlCVKBVal(3, 2, 3));
            Assert.NotSame(fifthNew, xwj.GetChlCVKBVal(3, 2, 4));
            // A voltage step's count goes to the voltage tables, a current step's to the current ones.
            CaliXwjKB ccFourth = new CaliXwjKB();
            xwj.SetChlCCKBVal(3, 2, 3, ccFourth);
            // A voltage step with count 3 replaces the voltage entry at index 3, while the current
            // entry at the same position stays the same object.
            New(r => C.SendCaliXwjSetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.VoltIn, 3, 0, 2, r));
            New(r => C.SendCaliXwjGetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.VoltIn, 2, r));
            Assert.NotSame(fourth, xwj.GetChlCVKBVal(3, 2, 3));
            Assert.Same(ccFourth, xwj.GetChlCCKBVal(3, 2, 3));
            // A charge-current step with count 3 then replaces the current entry at index 3.
            New(r => C.SendCaliXwjSetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.CurrChgOut, 3, 2, 0, r));
            New(r => C.SendCaliXwjGetCaliSegment(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.CurrChgOut, 2, r));
            Assert.NotSame(ccFourth, xwj.GetChlCCKBVal(3, 2, 3));

            // On a local box, values set in IntAfterKB are read back in IntBeforKB of the entry at
            // channel 3, indexes 1 and 2.
            xwj.XwjType = CaliEnum.XwjTypes.Local_Xwj;
            CaliXwjKB kb = new CaliXwjKB();
            kb.IntAfterKB.AD_K = 12345;
            kb.IntAfterKB.AD_B = -7;
            New(r => C.SendCaliXwjSetCaliData(Classic, ClassicID, Tool, 3, kb, true, 2, (byte)CaliEnum.StepADTypes.PrecCVStepUp_1, false, 1, r, false));
            New(r => C.SendCaliXwjGetCaliData(Classic, ClassicID, Tool, 3, CaliEnum.StepADTypes.PrecCVStepUp_1, 2, 1, r));
            Assert.Equal(12345, xwj.GetChlCVKBVal(3, 1, 2).IntBeforKB.AD_K);
            Assert.Equal(-7, xwj.GetChlCVKBVal(3, 1, 2).IntBeforKB.AD_B);
        }

        [Fact]
        public void J53_CalibrationRecordSetIsTheRecordReadInBothStacks()
        {
            // Six raw bytes that must come back unchanged. Nothing in the test reads their
            // meaning.
            byte[] time = { 24, 6, 1, 12, 0, 0 };
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            Old(m => C.SendCaliXWJSetCaliBaseInfo(Classic, ClassicID, Tool, time, 3, 4, "Operator", m));
            Old(m => C.SendCaliXWJGetCaliBaseInfo(Classic, ClassicID, Tool, m));
            // The tuple checks the person and both version numbers in one assert, so a mismatch
            // shows all three.
            Assert.Equal(Tuple.Create("Operator", 3u, 4u), Tuple.Create(box.CaliPerson, box.CaliSoftVer, box.ToolSoftVer));
            Assert.Equal(time, box.CaliTime);

            byte[] newTime = { 24, 7, 2, 8, 30, 0 };
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            // Different values from the old half, so the new box is shown to be filled by its own
            // get.
            New(r => C.SendCaliXwjSetCaliBaseInfo(Classic, ClassicID, Tool, newTime, 5, 6, "Tester", r));
            New(r => C.SendCaliXwjGetCaliBaseInfo(Classic, ClassicID, Tool, r));
            Assert.Equal(Tuple.Create("Tester", 5u, 6u), Tuple.Create(xwj.CaliPerson, xwj.CaliSoftVer, xwj.ToolSoftVer));
            Assert.Equal(newTime, xwj.CaliTime);
        }

        [Fact]
        public void J54_StepsZeroPointAndShutOffReachTheBoxWithTheirChannelRangeAndValueInBothStacks()
        {
            // All twelve requests run inside one capture, so the list holds the old stack's six
            // packets, then the new stack's six.
            List<CaliXWJPacket> heard = HeardXwj(() =>
            {
                Old(m => C.SendCaliXWJSetStepCV(Classic, ClassicID, 1, 2, 1, 36000, m));
                Old(m => C.SendCaliXWJSetStepDV(Classic, ClassicID, 1, 2, 1, 35000, m));
                Old(m => C.SendCaliXWJSetStepCC(Classic, ClassicID, 1, 2, 1, 500, m));
                Old(m => C.SendCaliXWJSetStepDC(Classic, ClassicID, 1, 2, 1, 400, m));
                Old(m => C.SendCaliXWJStartZeroPoint(Classic, ClassicID, 1, 2, 1, 1, 0, m));
                Old(m => C.SendCaliXWJSetChannelShut(Classic, ClassicID, 1, 2, m));

                New(r => C.SendCaliXwjSetStepCV(Classic, ClassicID, 1, 2, 1, 36000, r));
                New(r => C.SendCaliXwjSetStepDV(Classic, ClassicID, 1, 2, 1, 35000, r));
                New(r => C.SendCaliXwjSetStepCC(Classic, ClassicID, 1, 2, 1, 500, r));
                New(r => C.SendCaliXwjSetStepDC(Classic, ClassicID, 1, 2, 1, 400, r));
                New(r => C.SendCaliXwjStartZeroPoint(Classic, ClassicID, 1, 2, 1, 1, 0, r));
                New(r => C.SendCaliXwjSetChannelShut(Classic, ClassicID, 1, 2, r));
            });
            // Each stack must send exactly one packet per command. No retries or extra frames are
            // allowed.
            Assert.Equal(12, heard.Count);
            foreach (List<CaliXWJPacket> stack in new[] { heard.GetRange(0, 6), heard.GetRange(6, 6) })
            {
                // Both stacks must send the same command IDs in the same order as the calls above.
                Assert.Equal(new byte[] { 0x11, 0x12, 0x13, 0x14, 0x2C, 0x16 }, stack.Select(p => p.XwjCmdID));
                // Box 1, channel 2, both from 0.
                Assert.All(stack, p => Assert.Equal(Tuple.Create((byte)0, (byte)1), Tuple.Create(p.BoardAddr, p.ChannelAddr)));
                List<CaliXWJSetStep> steps = stack.Take(4).Cast<CaliXWJSetStep>().ToList();
                // Set-step values reach the box in the raw units given, with no conversion.
                Assert.Equal(new uint[] { 36000, 35000, 500, 400 }, steps.Select(s => s.SetValue));
                // The range argument 1 appears in both CurRangeType and SelectRangeByUser of each
                // set-step packet.
                Assert.All(steps, s => Assert.Equal(Tuple.Create((byte)1, (byte)1), Tuple.Create(s.CurRangeType, s.SelectRangeByUser)));
                CaliXWJStartZeroPoint zero = Assert.IsAssignableFrom<CaliXWJStartZeroPoint>(stack[4]);
                // The zero-point arguments 1, 1 and 0 become the zero type, the current range and
                // the voltage range.
                Assert.Equal(new byte[] { 1, 1, 0 }, new[] { zero.ZeroCaliType, zero.CurRangeType, zero.VolRangeType });
            }
        }

        [Fact]
        public void J55_MeasurementsAreTheValuesTheChannelWasDrivenToInBothStacks()
        {
            // Channel 2 of box 1 driven to 3.6 V and 0.5 A (old stack: mA, new stack: 0.1 uA).
            Old(m => C.SendCaliXWJSetStepCV(Classic, ClassicID, 1, 2, 1, 36000, m));
            Old(m => C.SendCaliXWJSetStepCC(Classic, ClassicID, 1, 2, 1, 500, m));
            // Result is preset to 9, so reading 0 afterwards proves the sample reply wrote it.
            CailMessage sample = Old(m => C.SendCaliXWJGetSampleInfo(Classic, ClassicID, 1, 2, 0, m), new CailMessage { Result = 9 });
            // The server reports what channel 2 was driven to: 36000 becomes 3.6 V and 500 mA
            // becomes 0.5 A.
            Near(new[] { 3.6, 0.5, 0 }, sample.VolValue, sample.CurrValue, sample.Result);
            CailMessage vc = Old(m => C.SendCaliXWJGetVoltCurr(Classic, ClassicID, 1, 2, 0, m));
            Near(new[] { 3.6, 0.5 }, vc.VolValue, vc.CurrValue);
            // An aux input (box 3) reads its real-time value.
            CailMessage aux = Old(m => C.SendCaliXWJGetAucChannelValue(Classic, ClassicID, 3, 2, m));
            Assert.NotEqual(0, aux.TempValue);

            New(r => C.SendCaliXwjSetStepDV(Classic, ClassicID, 1, 2, 1, 37000, r));
            // In the new stack, current is in 0.1 uA: 6000000 × 0.0000001 = 0.6 A. Voltage 37000
            // gives 3.7 V, as in the old stack.
            New(r => C.SendCaliXwjSetStepDC(Classic, ClassicID, 1, 2, 1, 6000000, r));
            // These discharge drives replace the charge drives set above, so both new reads return
            // 3.7 V and 0.6 A.
            CaliCmdReplyMsg nSample = New(r => C.SendCaliXwjGetSampleInfo(Classic, ClassicID, 1, 2, 0, r));
            Near(new[] { 3.7, 0.6 }, nSample.VoltValue, nSample.CurrValue);
            CaliCmdReplyMsg nVc = New(r => C.SendCaliXwjGetVoltCurr(Classic, ClassicID, 1, 2, 0, r));
            Near(new[] { 3.7, 0.6 }, nVc.VoltValue, nVc.CurrValue);
            CaliCmdReplyMsg nAux = New(r => C.SendCaliXwjGetAucChannelValue(Classic, ClassicID, 3, 2, r));
            Assert.NotEqual(0, nAux.TempValue);
        }

        [Fact]
        public void J56_SensorTableTypeAndOffsetsSetAreReadBackInBothStacks()
        {
            int[] table = { 10, 11, 12, 13, 14, 15, 16 };
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            // The first table call (first argument 0) sends the range limits 150 and -40. The
            // second (first argument 1) sends the seven table values.
            Old(m => C.SendCaliXWJSetTresistorTable(Classic, ClassicID, Tool, 0, 1, 150, -40, 1, m));
            Old(m => C.SendCaliXWJSetTresistorTable(Classic, ClassicID, Tool, 1, 1, 0, table, m));
            Old(m => C.SendCaliXWJSetTempType(Classic, ClassicID, Tool, (CailEnum.AuxTempType)2, m));
            // nRangeIndex = 2 is preset on the message, and the temperature reply fills the range
            // arrays at that index.
            Old(m => C.SendCaliXWJGetTemperatureValue(Classic, ClassicID, Tool, m), new CailMessage { nRangeIndex = 2 });
            // The limits are read back divided by ten: 150 gives 15 and -40 gives -4.
            Near(new[] { 15, -4.0 }, box.TempRangeHigh[2], box.TempRangeLow[2]);
            Assert.Equal((CailEnum.AuxTempType)2, box.TempType);
            short[] offsets = { 1, 2, 3, 4, 5, 6, 7, 8 };
            CailEnum.GetOrSetPresureOrTemp oldCmd = (CailEnum.GetOrSetPresureOrTemp)1;
            // This overload carries the eight offsets to the box.
            Old(m => C.SendCaliXWGetAuxTempOffsetOrPresure(Classic, ClassicID, Tool, oldCmd, offsets, m));
            // The local offsets are cleared before the get, so equality afterwards can only come
            // from the reply.
            Array.Clear(box.ArrayTempOffet);
            // The overload without offsets reads them back from the box.
            Old(m => C.SendCaliXWGetAuxTempOffsetOrPresure(Classic, ClassicID, Tool, oldCmd, m));
            Assert.Equal(offsets, box.ArrayTempOffet);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            // New-stack limits 120 and -20 come back as 12 and -2, with the same scaling as the
            // old stack.
            New(r => C.SendCaliXwjSetTresistorTable(Classic, ClassicID, Tool, 0, 1, 120, -20, 1, r));
            New(r => C.SendCaliXwjSetTresistorTable(Classic, ClassicID, Tool, 1, 1, 0, table, r));
            New(r => C.SendCaliXwjSetTempType(Classic, ClassicID, Tool, (CaliEnum.TempComponentTypes)3, r));
            New(r => C.SendCaliXwjGetTemperatureValue(Classic, ClassicID, Tool, r));
            Near(new[] { 12, -2.0 }, xwj.TempRange.Upper, xwj.TempRange.Lower);
            Assert.Equal((CaliEnum.TempComponentTypes)3, xwj.TempRange.TempType);
            short[] newOffsets = { 11, 12, 13, 14, 15, 16, 17, 18 };
            CaliEnum.CaliXwjPressTempCmdTypes newCmd = (CaliEnum.CaliXwjPressTempCmdTypes)1;
            New(r => C.SendCaliXwjGetAuxTempOffsetOrPresure(Classic, ClassicID, Tool, newCmd, newOffsets, r));
            // Cleared for the same reason as the old-stack offsets above.
            Array.Clear(xwj.TempOffset);
            New(r => C.SendCaliXwjGetAuxTempOffsetOrPresure(Classic, ClassicID, Tool, newCmd, r));
            Assert.Equal(newOffsets, xwj.TempOffset);
        }

        [Fact]
        public void J57_CalibrationRunCommandsReachTheBoxWithTheirChannelAndValuesInBothStacks()
        {
            // Ten requests in one capture: five old-stack packets, then five new-stack packets.
            List<CaliXWJPacket> heard = HeardXwj(() =>
            {
                Old(m => C.SendCaliXWJBeginCali(Classic, ClassicID, 1, 2, m));
                Old(m => C.SendCaliXWJCheckOperaResult(Classic, ClassicID, 1, 2, m, 3));
                Old(m => C.SendCaliXWJEndCali(Classic, ClassicID, 1, 2, m));
                Old(m => C.SendCaliXWJInitEEPROM(Classic, ClassicID, 1, m));
                Old(m => C.SendCaliXWJSetValidRangeNum(Classic, ClassicID, 1, 2, 3, m));

                New(r => C.SendCaliXwjBeginCali(Classic, ClassicID, 1, 2, r));
                New(r => C.SendCaliXwjCheckOperaResult(Classic, ClassicID, 1, 2, r, 3));
                New(r => C.SendCaliXwjEndCali(Classic, ClassicID, 1, 2, r));
                New(r => C.SendCaliXwjInitEEPROM(Classic, ClassicID, 1, r));
                New(r => C.SendCaliXwjSetValidRangeNum(Classic, ClassicID, 1, 2, 3, r));
            });
            Assert.Equal(10, heard.Count);
            foreach (List<CaliXWJPacket> stack in new[] { heard.GetRange(0, 5), heard.GetRange(5, 5) })
            {
                // Both stacks send the five command IDs in call order.
                Assert.Equal(new byte[] { 0x1B, 0x1A, 0x1C, 0x1D, 0x1E }, stack.Select(p => p.XwjCmdID));
                Assert.All(stack, p => Assert.Equal(0, p.BoardAddr));
                // The channel commands name channel 2, the box commands none.
                Assert.Equal(new byte[] { 1, 1, 1, 0, 0 }, stack.Select(p => p.ChannelAddr));
                // The trailing argument 3 of the check call becomes the packet's CheckType.
                Assert.Equal(3, Assert.IsAssignableFrom<CaliXWJCheckOperaResult>(stack[1]).CheckType);
                CaliXWJSetValidRangeNum ranges = Assert.IsAssignableFrom<CaliXWJSetValidRangeNum>(stack[4]);
                // The valid-range call's 2 and 3 become the voltage and current range counts.
                Assert.Equal(Tuple.Create((byte)2, (byte)3), Tuple.Create(ranges.VolRangeNum, ranges.CurRangeNum));
            }
        }

        [Fact]
        public void J58_ConfigRightsBindingAndBorrowerSetAreReadBackWithTheFixedInfoInBothStacks()
        {
            // A fixture box (type 5) sends its config; a gathering box (9) reads it.
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            // BoardType decides the direction of the config call. As a tool box, the call sends
            // logic 16 and design 24 with its trailing arguments.
            box.BoardType = (byte)CailEnum.BoxType.BoxType_Tool;
            Old(m => C.SendCaliToolSetDevConfig(Classic, ClassicID, Tool, 1, box, m, 2, 1, 16, 1, 24));
            // As a gathering box, the same call with first argument 0 reads the config back into
            // the box fields.
            box.BoardType = (byte)CailEnum.BoxType.Gather;
            Old(m => C.SendCaliToolSetDevConfig(Classic, ClassicID, Tool, 0, box, m));
            Assert.Equal(Tuple.Create((ushort)16, (ushort)24), Tuple.Create(box.ToolLogicChlNum, box.ToolDesignChlNum));
            // These fields are written to the box by the language and tool-info calls below. The
            // local copies are then reset so the fix-info reads must restore them.
            box.Never = 1;
            box.EfectiveDate = 20250101;
            box.BindMutiMeterSn = new byte[] { 77, 49 };
            box.BindTime = 20240501;
            box.BorrowPerson = "Lender";
            box.BorrowTime = 20240601;
            Old(m => C.SendCaliXWJModifyLanguage(Classic, ClassicID, Tool, new byte[] { 1, 2 }, box, m));
            Old(m => C.SendCaliToolInfo(Classic, ClassicID, Tool, box, CailEnum.eSetToolInfo.ESetToolInfo_BindDevice, m));
            Old(m => C.SendCaliToolInfo(Classic, ClassicID, Tool, box, CailEnum.eSetToolInfo.ESetToolInfo_BindDate, m));
            box.Never = 0;
            box.EfectiveDate = 0;
            box.BorrowPerson = string.Empty;
            box.BindTime = 0;
            foreach (CailEnum.eGetFixInfo kind in new[] { CailEnum.eGetFixInfo.psn, CailEnum.eGetFixInfo.deviceBind, CailEnum.eGetFixInfo.deviceBorrow })
            {
                Old(m => C.SendCaliXWJGetFixInfo(Classic, ClassicID, Tool, kind, m));
            }
            // The PSN comes from the server's table for this box, because the test never sets it.
            Assert.Equal("CAL-0001-4", box.PSN);
            Assert.Equal(Tuple.Create((byte)1, 20250101u), Tuple.Create(box.Never, box.EfectiveDate));
            Assert.Equal(new byte[] { 1, 2 }, box.FuncSet);
            // Only the first two bytes are compared, since the read-back serial may be longer than
            // what was sent.
            Assert.Equal(new byte[] { 77, 49 }, box.BindMutiMeterSn.Take(2));
            Assert.Equal(20240501u, box.BindTime);
            Assert.Equal(Tuple.Create("Lender", 20240601u), Tuple.Create(box.BorrowPerson, box.BorrowTime));
            // The flag is set locally so that reading false proves the peculiar-function reply
            // overwrote it.
            box.MutiChlTool = true;
            Old(m => C.SendCaliXWJPeculiarFunction(Classic, ClassicID, Tool, m));
            Assert.False(box.MutiChlTool);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            xwj.XwjType = CaliEnum.XwjTypes.CaliTool;
            // Same round trip in the new stack, which chooses direction by XwjType instead of
            // BoardType, with values 12 and 20.
            New(r => C.SendCaliToolSetDevConfig(Classic, ClassicID, Tool, 1, xwj, r, 2, 1, 12, 1, 20));
            xwj.XwjType = CaliEnum.XwjTypes.Local_Tool;
            New(r => C.SendCaliToolSetDevConfig(Classic, ClassicID, Tool, 0, xwj, r));
            Assert.Equal(Tuple.Create(12, 20), Tuple.Create(xwj.ToolLogicChlNum, xwj.ToolDesignChlNum));
            xwj.FixedInfo = new XwjFixedInfo { Never = 1, EfectiveDate = 20260101, BindMultimeterSn = new byte[] { 78 }, BindMultimeterDate = 20240701, Borrower = "Keeper", BorrowTime = 20240801 };
            New(r => C.SendCaliXwjModifyLanguage(Classic, ClassicID, Tool, new byte[] { 3 }, xwj, r));
            New(r => C.SendCaliToolInfo(Classic, ClassicID, Tool, xwj, CaliEnum.XwjInfoSetTypes.MultimeterBins, r));
            New(r => C.SendCaliToolInfo(Classic, ClassicID, Tool, xwj, CaliEnum.XwjInfoSetTypes.BorrowInfo, r));
            // Replacing FixedInfo with an empty object means every asserted field below must come
            // from the three fix-info reads.
            xwj.FixedInfo = new XwjFixedInfo();
            foreach (CaliEnum.GetXwjFixInfoTypes kind in new[] { CaliEnum.GetXwjFixInfoTypes.PSN_CHECK, CaliEnum.GetXwjFixInfoTypes.BindMultimeterSn, CaliEnum.GetXwjFixInfoTypes.Borrow_Name })
            {
                New(r => C.SendCaliXwjGetFixInfo(Classic, ClassicID, Tool, kind, r));
            }
            XwjFixedInfo info = xwj.FixedInfo;
            Assert.Equal("CAL-0001-4", info.Psn);
            Assert.Equal(Tuple.Create((byte)1, 20260101u), Tuple.Create(info.Never, info.EfectiveDate));
            Assert.Equal(new byte[] { 3 }, info.FuncSet);
            Assert.Equal(Tuple.Create((byte)78, 20240701u), Tuple.Create(info.BindMultimeterSn[0], info.BindMultimeterDate));
            Assert.Equal(Tuple.Create("Keeper", 20240801u), Tuple.Create(info.Borrower, info.BorrowTime));
            // Set true locally, so false afterwards proves the reply replaced it.
            xwj.SpecialFun = new XwjSpecialFun { IsMutiChlTool = true };
            New(r => C.SendCaliXwjPeculiarFunction(Classic, ClassicID, Tool, r));
            Assert.False(xwj.SpecialFun.IsMutiChlTool);
        }

        [Fact]
        public void J59_FixtureRunTimeInfoReportsTheLayerPowerAndTheOutputVoltageInBothStacks()
        {
            // Layer power off (status 1) and 3.6 V out on the fixture's channel 1.
            Old(m => C.SendSendCaliXWJCtrlPower(Classic, ClassicID, Tool, 2, 3, false, m));
            Old(m => C.SendCaliXWJSetToolMode(Classic, ClassicID, Tool, 1, 1, 1, 3.6, 0, m));
            Old(m => C.SendCaliXWJSetToolOutPutVoltage(Classic, ClassicID, Tool, 1, 3.6, 0, m));
            // GreenStatus and Result are preset to 9, so reading 0 proves the run-time reply wrote
            // them.
            CailMessage rt = Old(m => C.SendToolGetRTInfo(Classic, ClassicID, Tool, 1, m), new CailMessage { GreenStatus = 9, Result = 9 });
            Assert.Equal(Tuple.Create(1, 0, 0), Tuple.Create((int)rt.pwrStatus, (int)rt.GreenStatus, (int)rt.Result));

            New(r => C.SendCaliXwjCtrlPower(Classic, ClassicID, Tool, 2, 3, true, r));
            New(r => C.SendCaliXwjSetToolMode(Classic, ClassicID, Tool, 1, CaliEnum.ToolCaliModes.InnerResistanceParamter_50R, 1, 3.7, 0, r));
            New(r => C.SendCaliXwjSetToolOutPutVoltage(Classic, ClassicID, Tool, 1, 3.7, 0, r));
            // The new-stack run-time info carries the output voltage set just before, 3.7 V.
            CaliCmdReplyMsg nRt = New(r => C.SendToolGetRTInfo(Classic, ClassicID, Tool, 1, r));
            Near(new[] { 3.7 }, nRt.VoltValue);
        }

        [Fact]
        public void J60_MeterReadsTheOutputVoltageAndTheShuntSetIsReadUnderItsChannelAndRangeInBothStacks()
        {
            Old(m => C.SendCaliXWJSetToolOutPutVoltage(Classic, ClassicID, Tool, 1, 3.6, 0, m));
            // The meter reports the tool output voltage set on the line above.
            CailMessage meter = Old(m => C.SendCaliXWJGetMeterValue(Classic, ClassicID, Tool, m));
            Near(new[] { 3.6 }, meter.VolValue);
            CailBox box = C.GetCailBox(Classic, ClassicID, Tool - 1);
            // The range type is set locally before the shunt calls, because the client reads the
            // cached box when handling them.
            box.RangeType = CailEnum.eToolRangeType.MultiRangeTool;
            Old(m => C.SendCaliXWJSetResisValue(Classic, ClassicID, Tool, 2, 3, 0.002, m));
            Old(m => C.SendCaliXWJGetResisValue(Classic, ClassicID, Tool, 2, 3, m));
            // The shunt set for channel 2, range 3 is read back under key 1 (zero-based channel)
            // and range key 3.
            Near(new[] { 0.002 }, box.DicChlSplitFlowList[1][3]);

            New(r => C.SendCaliXwjSetToolOutPutVoltage(Classic, ClassicID, Tool, 1, 3.7, 0, r));
            CaliCmdReplyMsg nMeter = New(r => C.SendCaliXwjGetMeterValue(Classic, ClassicID, Tool, r));
            Near(new[] { 3.7 }, nMeter.VoltValue);
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, Tool);
            // The new stack keeps the same range-type setting in ToolOrRangType.
            xwj.ToolOrRangType = CaliEnum.ToolOrRangeTypes.MultiRangeTool;
            New(r => C.SendCaliXwjSetResisValue(Classic, ClassicID, Tool, 2, 3, 0.003, r));
            New(r => C.SendCaliXwjGetResisValue(Classic, ClassicID, Tool, 2, 3, r));
            Near(new[] { 0.003 }, xwj.DicChlSplitFlowList[1][3]);
        }

        [Fact]
        public void J61_BoardResetAndStatusReplaceTheBoxErrorFlagsInBothStacks()
        {
            // The old cache index 0 is box 1, the box the reset and status calls below address.
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            byte[] oldFlags = new byte[32];
            oldFlags[0] = 1;
            box.DevStatusErrCode = oldFlags;
            // Reset is sent first. The status check afterwards is expected to report no errors.
            Old(m => C.SendCaliXWJSetResetValue(Classic, ClassicID, 1, m));
            Old(m => C.SendCaliXWJCheckDevStatus(Classic, ClassicID, 1, m));
            // NotSame proves the status reply assigned a new array instead of clearing the old one
            // in place. The next assert requires all 32 entries to be zero.
            Assert.NotSame(oldFlags, box.DevStatusErrCode);
            Assert.Equal(new byte[32], box.DevStatusErrCode);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            bool[] newFlags = new bool[32];
            newFlags[0] = true;
            xwj.DevStatusErrCode = newFlags;
            // The same check in the new stack, with bool flags and box 1 looked up by ID.
            New(r => C.SendCaliXwjSetResetValue(Classic, ClassicID, 1, r));
            New(r => C.SendCaliXwjCheckDevStatus(Classic, ClassicID, 1, r));
            Assert.NotSame(newFlags, xwj.DevStatusErrCode);
            Assert.Equal(new bool[32], xwj.DevStatusErrCode);
        }

        [Fact]
        public void J62_OldCachesMapChannelsToBoxesAndAreRebuiltAfterRemoval()
        {
            CailBox box2 = C.GetCailBox(Classic, ClassicID, 2);
            // Repeated lookups return the cached object instead of building a new one.
            Assert.Same(box2, C.GetCailBox(Classic, ClassicID, 2));
            Assert.Equal(2, box2.XwjIndex);
            // The asserts fit eight channels a box: 19 = 2 × 8 + 3 gives box index 2 (XwjID 3) and
            // channel 3 within it.
            OldChannel chl = C.GetCailChannel(Classic, ClassicID, 19);
            Assert.Equal(3, chl.XwjID);
            Assert.Same(box2, chl.Box);
            // The same channel object is reachable both by its device-wide index and by box plus
            // channel within the box.
            Assert.Same(chl, C.GetCailChannel(box2, 3));
            Assert.Contains(box2, C.LookForBox(Classic, ClassicID));
            // The cache is per device, so the Plus device's list does not hold the classic box.
            Assert.DoesNotContain(box2, C.LookForBox(Plus, PlusID));

            // Removal empties the old caches. Later lookups build new objects instead of returning
            // the old ones.
            C.RemoveCaliBoxChlInfo();
            Assert.Empty(C.LookForBox(Classic, ClassicID));
            OldChannel fresh = C.GetCailChannel(Classic, ClassicID, 19);
            Assert.NotSame(chl, fresh);
            Assert.NotSame(box2, fresh.Box);
            // The rebuilt channel and the rebuilt box are linked to each other.
            Assert.Same(fresh.Box, C.GetCailBox(Classic, ClassicID, 2));
        }

        [Fact]
        public void J62_NewCachesKeyBoxesFromOneAndListOneBoxsChannels()
        {
            // Cleared first, because earlier tests may have filled the new cache in any order.
            C.ClearCaliBoxChlInfo();
            CaliXwjBox box3 = C.LookForCaliXwjBox(Classic, ClassicID, 3);
            Assert.Equal(3, box3.XwjID);
            // The new cache is keyed by one-based ID: ID 3 is index 2.
            Assert.Equal(2, box3.XwjIndex);
            Assert.Same(box3, C.LookForCaliXwjBox(Classic, ClassicID, 3));
            // An unknown device gives null, not an empty box.
            Assert.Null(C.LookForCaliXwjBox(Classic, 99, 1));
            Common.NewCali.CaliChannel chl = C.LookForCaliChl(Classic, ClassicID, 19);
            Assert.Equal(3, chl.XwjID);
            // Index 19 falls in box 3 as ChlID 4. The lookup by box takes the zero-based 3 for the
            // same channel.
            Assert.Equal(4, chl.ChlID);
            Assert.Same(chl, C.LookForCaliChl(box3, 3));
            Common.NewCali.CaliChannel other = C.LookForCaliChl(Classic, ClassicID, 1);
            C.LookForCaliChl(Classic, ClassicID, 17);
            // A box's channel list holds only channels already looked up: 17 (ChlID 2) and 19
            // (ChlID 4). Channel 1 belongs to box 1.
            Assert.Equal(new[] { 2, 4 }, C.LookForAllCaliChl(Classic, ClassicID, 3).Select(c => c.ChlID));
            Assert.DoesNotContain(other, C.LookForAllCaliChl(Classic, ClassicID, 3));
            List<int> ids = C.LookForAllXwjBox(Classic, ClassicID).Select(b => b.XwjID).ToList();
            // The box list must come back sorted by ID.
            Assert.Equal(ids.OrderBy(i => i), ids);
            Assert.Contains(1, ids);
            Assert.Contains(3, ids);

            // Clearing empties both the box list and the channel lists. A later lookup builds a
            // new box object.
            C.ClearCaliBoxChlInfo();
            Assert.Empty(C.LookForAllXwjBox(Classic, ClassicID));
            Assert.Empty(C.LookForAllCaliChl(Classic, ClassicID, 3));
            Assert.NotSame(box3, C.LookForCaliXwjBox(Classic, ClassicID, 3));
        }

        [Fact]
        public void J62_DevicesWithACalibrationToolAreFlagged()
        {
            uint classic = ValueValidate.MakeDevUid((byte)Classic, ClassicID);
            uint plus = ValueValidate.MakeDevUid((byte)Plus, PlusID);
            uint noTool = ValueValidate.MakeDevUid((byte)DevType.type.BTS83, 2);
            // The classic flag follows the channel view, which comes after the channels.
            Assert.True(StandInFixture.Wait(() => new[] { classic, plus, noTool }.All(C.dicCailTool.ContainsKey)));
            Assert.True(C.dicCailTool[classic]);
            Assert.True(C.dicCailTool[plus]);
            // The BTS83 device with ID 2 is in the dictionary but has no calibration tool.
            Assert.False(C.dicCailTool[noTool]);
        }

        [Fact]
        public void RepliesGoToTheStackWhoseCommandIsQueuedClassicAndPlus()
        {
            short[] oldOffsets = { 1, 2, 3, 4, 5, 6, 7, 8 };
            short[] newOffsets = { 11, 12, 13, 14, 15, 16, 17, 18 };
            foreach (Tuple<DevType.type, ushort> dev in new[] { Tuple.Create(Classic, ClassicID), Tuple.Create(Plus, PlusID) })
            {
                CailMessage oldXwj = new CailMessage();
                CailMessage oldZwj = new CailMessage();
                CaliCmdReplyMsg newXwj = new CaliCmdReplyMsg();
                CaliCmdReplyMsg newZwj = new CaliCmdReplyMsg();
                _f.Mark();
                // Both stacks in flight on box 1 and on the device queue at the same time; each
                // box keeps the offsets of its own stack's request.
                C.SendCaliXWGetAuxTempOffsetOrPresure(dev.Item1, dev.Item2, 1, (CailEnum.GetOrSetPresureOrTemp)1, oldOffsets, oldXwj);
                C.SendCaliXwjGetAuxTempOffsetOrPresure(dev.Item1, dev.Item2, 1, (CaliEnum.CaliXwjPressTempCmdTypes)1, newOffsets, newXwj);
                C.CailZwjCheckWork(dev.Item1, dev.Item2, newZwj);
                C.CailZWJCheckWork(dev.Item1, dev.Item2, oldZwj);
                Assert.True(StandInFixture.Wait(() => newXwj.ReplyState != CaliCmdReplyMsg.ReplyStates.Waiting && newZwj.ReplyState != CaliCmdReplyMsg.ReplyStates.Waiting));
                Assert.Equal(CaliCmdReplyMsg.ReplyStates.Success, newXwj.ReplyState);
                Assert.Equal(CaliCmdReplyMsg.ReplyStates.Success, newZwj.ReplyState);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, oldZwj)));
                NetEvent ok = _f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, oldXwj));
                Assert.NotNull(ok);
                Assert.Equal((byte)dev.Item1, ok.DevType);
                Assert.Equal(dev.Item2, ok.DevID);
                // Each stack's box keeps its own offsets, which shows that no reply was routed to
                // the other stack's cache.
                Assert.Equal(oldOffsets, C.GetCailBox(dev.Item1, dev.Item2, 0).ArrayTempOffet);
                Assert.Equal(newOffsets, C.LookForCaliXwjBox(dev.Item1, dev.Item2, 1).TempOffset);
                // Only the two old commands raise CaliOk.
                Assert.Null(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && !ReferenceEquals(e.Msg1, oldXwj) && !ReferenceEquals(e.Msg1, oldZwj), 0));
            }
        }

        [Fact]
        public void EachQueueSendsItsNextCommandWhenTheHeadIsAnswered()
        {
            // New stack: per-box queues (boxes 1 and 2); old stack: the device queue.
            List<CaliCmdReplyMsg> replies = Enumerable.Range(0, 4).Select(i => new CaliCmdReplyMsg()).ToList();
            List<CailMessage> messages = Enumerable.Range(0, 3).Select(i => new CailMessage()).ToList();
            _f.Mark();
            C.SendCaliXwjGetBaseInfo(Classic, ClassicID, 1, replies[0]);
            C.SendCaliXwjCheckDevStatus(Classic, ClassicID, 1, replies[1]);
            C.SendCaliXwjGetMeterValue(Classic, ClassicID, 1, replies[2]);
            C.SendCaliXwjCheckDevStatus(Classic, ClassicID, 2, replies[3]);
            C.SendCaliXWJGetBaseInfo(Classic, ClassicID, 1, messages[0]);
            C.SendCaliXWJCheckDevStatus(Classic, ClassicID, 1, messages[1]);
            C.SendCaliXWJGetMeterValue(Classic, ClassicID, 1, messages[2]);
            Assert.True(StandInFixture.Wait(() => replies.All(r => r.ReplyState == CaliCmdReplyMsg.ReplyStates.Success)));
            foreach (CailMessage m in messages)
            {
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m)));
            }
            // Each went out once: a head left unanswered would have been sent again.
            Assert.Equal(7, _f.Heard((ushort)ProtoType.ProtocCali, Classic, ClassicID).Count);
            // The new-stack reply records which box answered it.
            Assert.Equal(2, replies[3].XwjID);
        }

        [Fact]
        public void OldStackFailsAReplyItCannotHandleAndForwardsLateReadings()
        {
            // The fixture stops answering: the replies are the ones pushed here.
            _f.Server.SetUnanswered((ushort)ProtoType.ProtocCali, true);
            try
            {
                // A box answers a pending request with a type the client does not handle: no
                // success, the request times out.
                CailMessage pending = new CailMessage();
                _f.Mark();
                C.SendCaliXWJGetMeterValue(Classic, ClassicID, 1, pending);
                // The reply carries the pending session but a command type the client does not
                // handle, so the request must end in CaliInfoRemove and no CaliOk.
                PushReply(new CaliXWJGetMeterValueResp { XwjCmdID = (byte)CailEnum.CaliXWJPacketType.SetDevPsnResp }, pending.SessionID);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliInfoRemove && ReferenceEquals(e.Msg1, pending)));
                Assert.Null(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, pending), 0));
                // Readings that come when no request waits for them are forwarded with no message.
                _f.Mark();
                // Session 0 matches no pending request. Each of the three reading types must still
                // produce a CaliOk with a null message.
                PushReply(new CaliXWJGetMeterValueResp(), 0);
                PushReply(new CaliXWJGetVoltCurrResp(), 0);
                PushReply(new CaliXWJGetAucChannelValueResp(), 0);
                Assert.True(StandInFixture.Wait(() => _f.Since(e => e.MsgType == NetEvent.type.CaliOk && e.Msg1 == null).Count == 3));
            }
            finally
            {
                // Restores automatic answers in finally, because later tests share this server.
                _f.Server.SetUnanswered((ushort)ProtoType.ProtocCali, false);
            }
        }

        [Fact]
        public void OldStackDropsAStaleReplyAndRemovesTheTimedOutCommandClassicAndPlus()
        {
            Tuple<DevType.type, ushort>[] devs = { Tuple.Create(Classic, ClassicID), Tuple.Create(Plus, PlusID) };
            // One message per device is reused for two requests, so the second send overwrites the
            // message's session.
            Dictionary<DevType.type, CailMessage> shared = devs.ToDictionary(d => d.Item1, d => new CailMessage());
            _f.Mark();
            foreach (Tuple<DevType.type, ushort> dev in devs)
            {
                // Commands queued ahead, so that both sends below happen before the first of them
                // is on the wire.
                for (int i = 0; i < 20; i++)
                {
                    // Twenty work checks queued ahead ensure both sends below happen before either
                    // reaches the wire.
                    C.CailZWJCheckWork(dev.Item1, dev.Item2, new CailMessage());
                }
                C.SendCaliXWJGetBaseInfo(dev.Item1, dev.Item2, 1, shared[dev.Item1]);
                // The message now names the second command's session: the first one's replies
                // are stale, so it times out and the second one follows it.
                C.SendCaliXWJConnect(dev.Item1, dev.Item2, 1, shared[dev.Item1]);
            }
            foreach (Tuple<DevType.type, ushort> dev in devs)
            {
                CailMessage m = shared[dev.Item1];
                // The first command no longer matches the message's session, so its reply is
                // dropped and it times out. The resulting CaliInfoRemove must carry this device's
                // type and ID.
                NetEvent removed = _f.WaitEvent(e => e.MsgType == NetEvent.type.CaliInfoRemove && ReferenceEquals(e.Msg1, m));
                Assert.NotNull(removed);
                Assert.Equal((byte)dev.Item1, removed.DevType);
                Assert.Equal(dev.Item2, removed.DevID);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m)));
                // The second command, a connect to box 1, then completes and sets m.box to the
                // cached box at index 0.
                Assert.Same(C.GetCailBox(dev.Item1, dev.Item2, 0), m.box);
            }
        }
    }
}
