using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Cail;
using Common.Cail.Calculate;
using Common.NewCali;
using Network;
using Xunit;
using OldChannel = Common.Cail.CaliChannel;

namespace Network.Tests
{
    /// <summary>
    /// Calibration through the ZWJ fixture and the XWJ boxes (J49-J62), in both stacks: the old
    /// one (results in a CailMessage, CaliOk, CaliInfoRemove) and the new one (results in the
    /// caller's CaliCmdReplyMsg). The stand-in server answers each pass-through with a reply of
    /// the same packet type, Result 0 and zero reply fields; a reply class carries the request's
    /// own fields back.
    /// </summary>
    public class CalibrationJobTests : IClassFixture<StandInFixture>
    {
        private const DevType.type Classic = DevType.type.BTS82;
        private const ushort ClassicID = 1;
        private const DevType.type Plus = DevType.type.BTS85;
        private const ushort PlusID = 3;

        private readonly StandInFixture _f;

        public CalibrationJobTests(StandInFixture f)
        {
            _f = f;
        }

        private Client C
        {
            get { return _f.Client; }
        }

        /// <summary>
        /// Sends an old-stack request and waits for the CaliOk that hands its message back.
        /// </summary>
        private CailMessage Old(Action<CailMessage> send, CailMessage msg = null)
        {
            CailMessage m = msg ?? new CailMessage();
            _f.Mark();
            send(m);
            Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m)));
            return m;
        }

        /// <summary>
        /// Sends a new-stack request and waits until its reply is filed as a success.
        /// </summary>
        private CaliCmdReplyMsg New(Action<CaliCmdReplyMsg> send, CaliCmdReplyMsg reply = null)
        {
            CaliCmdReplyMsg r = reply ?? new CaliCmdReplyMsg();
            send(r);
            Assert.True(StandInFixture.Wait(() => r.ReplyState != CaliCmdReplyMsg.ReplyStates.Waiting), "no reply");
            Assert.Equal(CaliCmdReplyMsg.ReplyStates.Success, r.ReplyState);
            Assert.Equal(0u, r.Result);
            return r;
        }

        [Fact]
        public void J49_FixtureCheckWorkOccupancyAndOccupyReachTheCallerInBothStacks()
        {
            Dictionary<int, byte> chls = new Dictionary<int, byte> { { 0, 0x05 } };
            CailMessage work = new CailMessage();
            _f.Mark();
            C.CailZWJCheckWork(Classic, ClassicID, work);
            NetEvent ok = _f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, work));
            Assert.NotNull(ok);
            Assert.Equal((byte)Classic, ok.DevType);
            Assert.Equal(ClassicID, ok.DevID);
            Assert.Equal(CailEnum.CaliPacketZWJType.zwjtpCaliWorkCheck, work.zwjPackType);
            Old(m => C.CailZWJCheckOccupy(Classic, ClassicID, m));
            CailMessage occupy = Old(m => C.CailZWJOccupy(Classic, ClassicID, 1, chls, m));
            Assert.Equal(CailEnum.CaliPacketZWJType.zwjtpOccupyCfg, occupy.zwjPackType);

            CaliCmdReplyMsg newWork = New(r => C.CailZwjCheckWork(Classic, ClassicID, r));
            Assert.Equal(CaliEnum.CaliZwjPacketTypes.QueryCaliState, newWork.ZwjPacketType);
            New(r => C.CailZwjQueryOccupy(Classic, ClassicID, r));
            CaliCmdReplyMsg newOccupy = New(r => C.CailZwjOccupy(Classic, ClassicID, 1, chls, r));
            Assert.Equal(Classic, newOccupy.DevType);
            Assert.Equal(ClassicID, newOccupy.DevID);
        }

        [Fact]
        public void J50_ConnectThenBaseInfoBuildTheBoxVersionTextInBothStacks()
        {
            CailMessage connect = Old(m => C.SendCaliXWJConnect(Classic, ClassicID, 1, m));
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            Assert.Same(box, connect.box);
            Assert.Equal("000000_000000", box.strVerStr);
            Old(m => C.SendCaliSetCartonNo(Classic, ClassicID, 1, 2, m));
            CailMessage info = Old(m => C.SendCaliXWJGetBaseInfo(Classic, ClassicID, 1, m));
            Assert.Same(box, info.box);
            Assert.Equal("A00000000_000000_000000", box.strVerStr);

            New(r => C.SendCaliXwjConnect(Classic, ClassicID, 1, r));
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            Assert.Equal("000000_000000", xwj.VerStr);
            New(r => C.SendCaliSetCartonNo(Classic, ClassicID, 1, 2, r));
            CaliCmdReplyMsg newInfo = New(r => C.SendCaliXwjGetBaseInfo(Classic, ClassicID, 1, r));
            Assert.Equal(1, newInfo.XwjID);
            Assert.Equal("A00000000_000000_000000", xwj.VerStr);
        }

        [Fact]
        public void J51_RangeBaseInfoIsFiledUnderTheRequestedRangeInBothStacks()
        {
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.CVRangeHigh[1] = 7;
            box.CVRangeHigh[2] = 9;
            box.CCRangeHigh[3] = 9;
            box.DCRangeLow[1] = 9;
            Old(m => C.SendCaliXWJGetVoltBaseInfo(Classic, ClassicID, 1, 2, m));
            Old(m => C.SendCaliXWJGetChgCurrBaseInfo(Classic, ClassicID, 1, 3, m));
            Old(m => C.SendCaliXWJGetDisChgCurrBaseInfo(Classic, ClassicID, 1, 1, m));
            Assert.Equal(0, box.CVRangeHigh[2]);
            Assert.Equal(7, box.CVRangeHigh[1]);
            Assert.Equal(0, box.CCRangeHigh[3]);
            Assert.Equal(0, box.DCRangeLow[1]);
            Old(m => C.SendCaliXWJSetVoltMaxMinLimit(Classic, ClassicID, 1, 4.5, 0.5, 1, 2, m));
            Old(m => C.SendCaliXWJSetChgCurrMaxMinLimit(Classic, ClassicID, 1, 10, 0.1, 1, 3, m));
            Old(m => C.SendCaliXWJSetDisChgCurrMaxMinLimit(Classic, ClassicID, 1, 10, 0.1, 1, 1, m));

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.VoltRange = null;
            xwj.CurrRange = null;
            New(r => C.SendCaliXwjGetVoltBaseInfo(Classic, ClassicID, 1, 2, r));
            New(r => C.SendCaliXwjGetChgCurrBaseInfo(Classic, ClassicID, 1, 3, r));
            New(r => C.SendCaliXwjGetDisChgCurrBaseInfo(Classic, ClassicID, 1, 1, r));
            Assert.Equal(new[] { 2 }, xwj.VoltRange.Upper.Keys);
            Assert.Equal(new[] { 3 }, xwj.CurrRange.ChargeUpper.Keys);
            Assert.Equal(new[] { 1 }, xwj.CurrRange.DischargeLower.Keys);
            New(r => C.SendCaliXwjSetVoltMaxMinLimit(Classic, ClassicID, 1, 4.5, 0.5, 1, 2, r));
            New(r => C.SendCaliXwjSetChgCurrMaxMinLimit(Classic, ClassicID, 1, 10, 0.1, 1, 3, r));
            New(r => C.SendCaliXwjSetDisChgCurrMaxMinLimit(Classic, ClassicID, 1, 10, 0.1, 1, 1, r));
        }

        [Fact]
        public void J52_SegmentCountAndKBAreFiledUnderTheRequestedChannelRangeAndStepInBothStacks()
        {
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.BoardType = (byte)CailEnum.BoxType.Main;
            box.LogicChannelNum = 1;
            KBValue cv = new KBValue();
            KBValue cvOther = new KBValue();
            KBValue cc = new KBValue();
            BoxKBCalc.SetChlCVKBVal(box, 1, 2, 0, cv);
            BoxKBCalc.SetChlCVKBVal(box, 1, 1, 0, cvOther);
            BoxKBCalc.SetChlCCKBVal(box, 1, 2, 0, cc);
            Old(m => C.SendCaliXWJGetCaliSegment(Classic, ClassicID, 1, 1, CailEnum.StepADType.CV_H, 2, m));
            Assert.NotSame(cv, BoxKBCalc.GetChlCVKBVal(box, 1, 2, 0));
            Assert.Same(cvOther, BoxKBCalc.GetChlCVKBVal(box, 1, 1, 0));
            Assert.Same(cc, BoxKBCalc.GetChlCCKBVal(box, 1, 2, 0));

            box.BoardType = (byte)CailEnum.BoxType.Logic;
            KBValue kb = new KBValue { lAD_K_Save = 5, lAD_B_Save = 6, lDA_K_Save = 7 };
            BoxKBCalc.SetChlCVKBVal(box, 3, 1, 2, kb);
            Old(m => C.SendCaliXWJGetCaliData(Classic, ClassicID, 1, 3, CailEnum.StepADType.电压清零AD, 2, 1, m));
            Assert.Same(kb, BoxKBCalc.GetChlCVKBVal(box, 3, 1, 2));
            Assert.Equal(0, kb.lAD_K_Save);
            Assert.Equal(0, kb.lAD_B_Save);
            Assert.Equal(7, kb.lDA_K_Save);
            Old(m => C.SendCaliXWJSetCaliSegment(Classic, ClassicID, 1, 3, CailEnum.StepADType.CV_H, 2, 0, 1, m));
            Old(m => C.SendSendCaliXWJSetCaliData(Classic, ClassicID, 1, 3, kb, true, 2, (byte)CailEnum.StepADType.CV_H, false, 1, m, false));

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.XwjType = CaliEnum.XwjTypes.MainXwj;
            xwj.ChlCount = 1;
            CaliXwjKB seg = new CaliXwjKB();
            CaliXwjKB segOther = new CaliXwjKB();
            xwj.SetChlCVKBVal(1, 2, 0, seg);
            xwj.SetChlCVKBVal(1, 1, 0, segOther);
            New(r => C.SendCaliXwjGetCaliSegment(Classic, ClassicID, 1, 1, CaliEnum.StepADTypes.TempResIn, 2, r));
            Assert.NotSame(seg, xwj.GetChlCVKBVal(1, 2, 0));
            Assert.Same(segOther, xwj.GetChlCVKBVal(1, 1, 0));

            xwj.XwjType = CaliEnum.XwjTypes.Local_Xwj;
            CaliXwjKB xkb = new CaliXwjKB();
            xkb.IntBeforKB.AD_K = 5;
            xkb.IntBeforKB.DA_K = 7;
            xwj.SetChlCVKBVal(3, 1, 2, xkb);
            New(r => C.SendCaliXwjGetCaliData(Classic, ClassicID, 1, 3, CaliEnum.StepADTypes.PrecCVStepUp_1, 2, 1, r));
            Assert.Same(xkb, xwj.GetChlCVKBVal(3, 1, 2));
            Assert.Equal(0, xkb.IntBeforKB.AD_K);
            Assert.Equal(7, xkb.IntBeforKB.DA_K);
            New(r => C.SendCaliXwjSetCaliSegment(Classic, ClassicID, 1, 3, CaliEnum.StepADTypes.PrecCVStepUp_1, 2, 0, 1, r));
            New(r => C.SendCaliXwjSetCaliData(Classic, ClassicID, 1, 3, xkb, true, 2, (byte)CaliEnum.StepADTypes.PrecCVStepUp_1, false, 1, r, false));
        }

        [Fact]
        public void J53_CalibrationRecordIsWrittenAndReadBackInBothStacks()
        {
            byte[] time = { 24, 6, 1, 12, 0, 0 };
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.CaliPerson = "old";
            box.CaliSoftVer = 5;
            Old(m => C.SendCaliXWJSetCaliBaseInfo(Classic, ClassicID, 1, time, 3, 4, "Operator", m));
            Old(m => C.SendCaliXWJGetCaliBaseInfo(Classic, ClassicID, 1, m));
            Assert.Equal("UNKNOWN", box.CaliPerson);
            Assert.Equal(0u, box.CaliSoftVer);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.CaliPerson = "old";
            xwj.CaliSoftVer = 5;
            New(r => C.SendCaliXwjSetCaliBaseInfo(Classic, ClassicID, 1, time, 3, 4, "Operator", r));
            New(r => C.SendCaliXwjGetCaliBaseInfo(Classic, ClassicID, 1, r));
            Assert.Equal("UNKNOWN", xwj.CaliPerson);
            Assert.Equal(0u, xwj.CaliSoftVer);
        }

        [Fact]
        public void J54_StepsZeroPointAndShutOffAreAnsweredInBothStacks()
        {
            Old(m => C.SendCaliXWJSetStepCV(Classic, ClassicID, 1, 2, 1, 3600, m));
            Old(m => C.SendCaliXWJSetStepDV(Classic, ClassicID, 1, 2, 1, 3600, m));
            Old(m => C.SendCaliXWJSetStepCC(Classic, ClassicID, 1, 2, 1, 500, m));
            Old(m => C.SendCaliXWJSetStepDC(Classic, ClassicID, 1, 2, 1, 500, m));
            Old(m => C.SendCaliXWJStartZeroPoint(Classic, ClassicID, 1, 2, 1, 1, 0, m));
            Old(m => C.SendCaliXWJSetChannelShut(Classic, ClassicID, 1, 2, m));

            New(r => C.SendCaliXwjSetStepCV(Classic, ClassicID, 1, 2, 1, 3600, r));
            New(r => C.SendCaliXwjSetStepDV(Classic, ClassicID, 1, 2, 1, 3600, r));
            New(r => C.SendCaliXwjSetStepCC(Classic, ClassicID, 1, 2, 1, 500, r));
            New(r => C.SendCaliXwjSetStepDC(Classic, ClassicID, 1, 2, 1, 500, r));
            New(r => C.SendCaliXwjStartZeroPoint(Classic, ClassicID, 1, 2, 1, 1, 0, r));
            New(r => C.SendCaliXwjSetChannelShut(Classic, ClassicID, 1, 2, r));
        }

        [Fact]
        public void J55_MeasurementsAreWrittenIntoTheCallersMessageInBothStacks()
        {
            CailMessage sample = Old(m => C.SendCaliXWJGetSampleInfo(Classic, ClassicID, 1, 2, 0, m), new CailMessage { VolValue = 9, CurrValue = 9, Result = 9 });
            Assert.Equal(0, sample.VolValue);
            Assert.Equal(0, sample.CurrValue);
            Assert.Equal(0, sample.Result);
            CailMessage vc = Old(m => C.SendCaliXWJGetVoltCurr(Classic, ClassicID, 1, 2, 0, m), new CailMessage { VolValue = 9, CurrValue = 9 });
            Assert.Equal(0, vc.VolValue);
            Assert.Equal(0, vc.CurrValue);
            CailMessage aux = Old(m => C.SendCaliXWJGetAucChannelValue(Classic, ClassicID, 1, 2, m), new CailMessage { VolValue = 9, TempValue = 9 });
            Assert.Equal(0, aux.VolValue);
            Assert.Equal(0, aux.TempValue);
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.TempRangeHigh[2] = 9;
            Old(m => C.SendCaliXWJGetTemperatureValue(Classic, ClassicID, 1, m), new CailMessage { nRangeIndex = 2 });
            Assert.Equal(0, box.TempRangeHigh[2]);

            CaliCmdReplyMsg nSample = New(r => C.SendCaliXwjGetSampleInfo(Classic, ClassicID, 1, 2, 0, r), new CaliCmdReplyMsg { VoltValue = 9, CurrValue = 9 });
            Assert.Equal(0, nSample.VoltValue);
            Assert.Equal(0, nSample.CurrValue);
            CaliCmdReplyMsg nVc = New(r => C.SendCaliXwjGetVoltCurr(Classic, ClassicID, 1, 2, 0, r), new CaliCmdReplyMsg { VoltValue = 9, CurrValue = 9 });
            Assert.Equal(0, nVc.VoltValue);
            Assert.Equal(0, nVc.CurrValue);
            CaliCmdReplyMsg nAux = New(r => C.SendCaliXwjGetAucChannelValue(Classic, ClassicID, 1, 2, r), new CaliCmdReplyMsg { VoltValue = 9, TempValue = 9 });
            Assert.Equal(0, nAux.VoltValue);
            Assert.Equal(0, nAux.TempValue);
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.TempRange = null;
            New(r => C.SendCaliXwjGetTemperatureValue(Classic, ClassicID, 1, r));
            Assert.NotNull(xwj.TempRange);
        }

        [Fact]
        public void J56_TemperatureOffsetsSentComeBackIntoTheBoxInBothStacks()
        {
            short[] offsets = { 1, 2, 3, 4, 5, 6, 7, 8 };
            int[] table = { 10, 11, 12, 13, 14, 15, 16 };
            CailEnum.GetOrSetPresureOrTemp oldCmd = (CailEnum.GetOrSetPresureOrTemp)1;
            Old(m => C.SendCaliXWJSetTresistorTable(Classic, ClassicID, 1, 0, 1, 150, -40, 1, m));
            Old(m => C.SendCaliXWJSetTresistorTable(Classic, ClassicID, 1, 1, 1, 0, table, m));
            Old(m => C.SendCaliXWJSetTempType(Classic, ClassicID, 1, (CailEnum.AuxTempType)1, m));
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            Old(m => C.SendCaliXWGetAuxTempOffsetOrPresure(Classic, ClassicID, 1, oldCmd, offsets, m));
            Assert.Equal(offsets, box.ArrayTempOffet);
            Old(m => C.SendCaliXWGetAuxTempOffsetOrPresure(Classic, ClassicID, 1, oldCmd, m));
            Assert.Equal(new short[8], box.ArrayTempOffet);

            CaliEnum.CaliXwjPressTempCmdTypes newCmd = (CaliEnum.CaliXwjPressTempCmdTypes)1;
            New(r => C.SendCaliXwjSetTresistorTable(Classic, ClassicID, 1, 0, 1, 150, -40, 1, r));
            New(r => C.SendCaliXwjSetTresistorTable(Classic, ClassicID, 1, 1, 1, 0, table, r));
            New(r => C.SendCaliXwjSetTempType(Classic, ClassicID, 1, (CaliEnum.TempComponentTypes)1, r));
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            New(r => C.SendCaliXwjGetAuxTempOffsetOrPresure(Classic, ClassicID, 1, newCmd, offsets, r));
            Assert.Equal(offsets, xwj.TempOffset);
            New(r => C.SendCaliXwjGetAuxTempOffsetOrPresure(Classic, ClassicID, 1, newCmd, r));
            Assert.Equal(new short[8], xwj.TempOffset);
        }

        [Fact]
        public void J57_CalibrationRunCommandsAreAnsweredInBothStacks()
        {
            Old(m => C.SendCaliXWJBeginCali(Classic, ClassicID, 1, 2, m));
            Old(m => C.SendCaliXWJCheckOperaResult(Classic, ClassicID, 1, 2, m));
            Old(m => C.SendCaliXWJEndCali(Classic, ClassicID, 1, 2, m));
            Old(m => C.SendCaliXWJInitEEPROM(Classic, ClassicID, 1, m));
            Old(m => C.SendCaliXWJSetValidRangeNum(Classic, ClassicID, 1, 2, 3, m));

            New(r => C.SendCaliXwjBeginCali(Classic, ClassicID, 1, 2, r));
            New(r => C.SendCaliXwjCheckOperaResult(Classic, ClassicID, 1, 2, r));
            New(r => C.SendCaliXwjEndCali(Classic, ClassicID, 1, 2, r));
            New(r => C.SendCaliXwjInitEEPROM(Classic, ClassicID, 1, r));
            New(r => C.SendCaliXwjSetValidRangeNum(Classic, ClassicID, 1, 2, 3, r));
        }

        [Fact]
        public void J58_BoardConfigFixedInfoAndSpecialFunctionsAreReadIntoTheBoxInBothStacks()
        {
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.PSN = "PSN";
            box.MutiChlTool = true;
            Old(m => C.SendCaliXWJSetDevConfig(Classic, ClassicID, 1, 0, box, m));
            Old(m => C.SendCaliToolSetDevConfig(Classic, ClassicID, 1, 0, box, m));
            Old(m => C.SendCaliXWJModifyLanguage(Classic, ClassicID, 1, new byte[] { 1 }, box, m));
            Old(m => C.SendCaliToolInfo(Classic, ClassicID, 1, box, CailEnum.eSetToolInfo.ESetToolInfo_BindDate, m));
            Old(m => C.SendCaliXWJGetFixInfo(Classic, ClassicID, 1, CailEnum.eGetFixInfo.psn, m));
            Assert.Equal(string.Empty, box.PSN);
            Old(m => C.SendCaliXWJPeculiarFunction(Classic, ClassicID, 1, m));
            Assert.False(box.MutiChlTool);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.FixedInfo.Psn = "PSN";
            xwj.SpecialFun = new XwjSpecialFun { IsMutiChlTool = true };
            New(r => C.SendCaliXwjSetDevConfig(Classic, ClassicID, 1, 0, xwj, r));
            New(r => C.SendCaliToolSetDevConfig(Classic, ClassicID, 1, 0, xwj, r));
            New(r => C.SendCaliXwjModifyLanguage(Classic, ClassicID, 1, new byte[] { 1 }, xwj, r));
            New(r => C.SendCaliXwjGetFixInfo(Classic, ClassicID, 1, CaliEnum.GetXwjFixInfoTypes.PSN_CHECK, r));
            Assert.Equal(string.Empty, xwj.FixedInfo.Psn);
            New(r => C.SendCaliXwjPeculiarFunction(Classic, ClassicID, 1, r));
            Assert.False(xwj.SpecialFun.IsMutiChlTool);
        }

        [Fact]
        public void J59_PowerFixtureModeOutputAndRunTimeInfoInBothStacks()
        {
            Old(m => C.SendSendCaliXWJCtrlPower(Classic, ClassicID, 1, 2, 3, true, m));
            Old(m => C.SendCaliXWJSetToolMode(Classic, ClassicID, 1, 2, 1, 1, 3.6, 0, m));
            Old(m => C.SendCaliXWJSetToolOutPutVoltage(Classic, ClassicID, 1, 2, 3.6, 0, m));
            CailMessage rt = Old(m => C.SendToolGetRTInfo(Classic, ClassicID, 1, 2, m), new CailMessage { GreenStatus = 9, pwrStatus = 9, Result = 9 });
            Assert.Equal(0, rt.GreenStatus);
            Assert.Equal(0, rt.pwrStatus);
            Assert.Equal(0, rt.Result);

            New(r => C.SendCaliXwjCtrlPower(Classic, ClassicID, 1, 2, 3, true, r));
            New(r => C.SendCaliXwjSetToolMode(Classic, ClassicID, 1, 2, CaliEnum.ToolCaliModes.InnerResistanceParamter_50R, 1, 3.6, 0, r));
            New(r => C.SendCaliXwjSetToolOutPutVoltage(Classic, ClassicID, 1, 2, 3.6, 0, r));
            CaliCmdReplyMsg nRt = New(r => C.SendToolGetRTInfo(Classic, ClassicID, 1, 2, r), new CaliCmdReplyMsg { VoltValue = 9, CurrValue = 9 });
            Assert.Equal(0, nRt.VoltValue);
            Assert.Equal(0, nRt.CurrValue);
        }

        [Fact]
        public void J60_MeterReadingAndShuntOfTheRequestedRangeInBothStacks()
        {
            CailMessage meter = Old(m => C.SendCaliXWJGetMeterValue(Classic, ClassicID, 1, m), new CailMessage { VolValue = 9, CurrValue = 9 });
            Assert.Equal(0, meter.VolValue);
            Assert.Equal(0, meter.CurrValue);
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            box.RangeType = CailEnum.eToolRangeType.CheckTool;
            box.SplitFlowList[2] = 7;
            box.SplitFlowList[3] = 9;
            Old(m => C.SendCaliXWJGetResisValue(Classic, ClassicID, 1, 2, 3, m));
            Assert.Equal(0, box.SplitFlowList[3]);
            Assert.Equal(7, box.SplitFlowList[2]);
            Old(m => C.SendCaliXWJSetResisValue(Classic, ClassicID, 1, 2, 3, 0.002, m));

            CaliCmdReplyMsg nMeter = New(r => C.SendCaliXwjGetMeterValue(Classic, ClassicID, 1, r), new CaliCmdReplyMsg { VoltValue = 9, CurrValue = 9 });
            Assert.Equal(0, nMeter.VoltValue);
            Assert.Equal(0, nMeter.CurrValue);
            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            xwj.ToolOrRangType = CaliEnum.ToolOrRangeTypes.CheckTool;
            xwj.DicSplitFlow.Clear();
            New(r => C.SendCaliXwjGetResisValue(Classic, ClassicID, 1, 2, 3, r));
            Assert.Equal(new[] { 3 }, xwj.DicSplitFlow.Keys);
            New(r => C.SendCaliXwjSetResisValue(Classic, ClassicID, 1, 2, 3, 0.002, r));
        }

        [Fact]
        public void J61_BoardResetAndStatusReplaceTheBoxErrorFlagsInBothStacks()
        {
            CailBox box = C.GetCailBox(Classic, ClassicID, 0);
            byte[] oldFlags = new byte[32];
            oldFlags[0] = 1;
            box.DevStatusErrCode = oldFlags;
            Old(m => C.SendCaliXWJSetResetValue(Classic, ClassicID, 1, m));
            Old(m => C.SendCaliXWJCheckDevStatus(Classic, ClassicID, 1, m));
            Assert.NotSame(oldFlags, box.DevStatusErrCode);
            Assert.Equal(new byte[32], box.DevStatusErrCode);

            CaliXwjBox xwj = C.LookForCaliXwjBox(Classic, ClassicID, 1);
            bool[] newFlags = new bool[32];
            newFlags[0] = true;
            xwj.DevStatusErrCode = newFlags;
            New(r => C.SendCaliXwjSetResetValue(Classic, ClassicID, 1, r));
            New(r => C.SendCaliXwjCheckDevStatus(Classic, ClassicID, 1, r));
            Assert.NotSame(newFlags, xwj.DevStatusErrCode);
            Assert.Equal(new bool[32], xwj.DevStatusErrCode);
        }

        [Fact]
        public void J62_OldCachesMapChannelsToBoxesAndAreRebuiltAfterRemoval()
        {
            CailBox box2 = C.GetCailBox(Classic, ClassicID, 2);
            Assert.Same(box2, C.GetCailBox(Classic, ClassicID, 2));
            Assert.Equal(2, box2.XwjIndex);
            OldChannel chl = C.GetCailChannel(Classic, ClassicID, 19);
            Assert.Equal(3, chl.XwjID);
            Assert.Same(box2, chl.Box);
            Assert.Same(chl, C.GetCailChannel(box2, 3));
            Assert.Contains(box2, C.LookForBox(Classic, ClassicID));
            Assert.DoesNotContain(box2, C.LookForBox(Plus, PlusID));

            C.RemoveCaliBoxChlInfo();
            Assert.Empty(C.LookForBox(Classic, ClassicID));
            OldChannel fresh = C.GetCailChannel(Classic, ClassicID, 19);
            Assert.NotSame(chl, fresh);
            Assert.NotSame(box2, fresh.Box);
            Assert.Same(fresh.Box, C.GetCailBox(Classic, ClassicID, 2));
        }

        [Fact]
        public void J62_NewCachesKeyBoxesFromOneAndListOneBoxsChannels()
        {
            C.ClearCaliBoxChlInfo();
            CaliXwjBox box3 = C.LookForCaliXwjBox(Classic, ClassicID, 3);
            Assert.Equal(3, box3.XwjID);
            Assert.Equal(2, box3.XwjIndex);
            Assert.Same(box3, C.LookForCaliXwjBox(Classic, ClassicID, 3));
            Assert.Null(C.LookForCaliXwjBox(Classic, 99, 1));
            Common.NewCali.CaliChannel chl = C.LookForCaliChl(Classic, ClassicID, 19);
            Assert.Equal(3, chl.XwjID);
            Assert.Equal(4, chl.ChlID);
            Assert.Same(chl, C.LookForCaliChl(box3, 3));
            Common.NewCali.CaliChannel other = C.LookForCaliChl(Classic, ClassicID, 1);
            C.LookForCaliChl(Classic, ClassicID, 17);
            Assert.Equal(new[] { 2, 4 }, C.LookForAllCaliChl(Classic, ClassicID, 3).Select(c => c.ChlID));
            Assert.DoesNotContain(other, C.LookForAllCaliChl(Classic, ClassicID, 3));
            List<int> ids = C.LookForAllXwjBox(Classic, ClassicID).Select(b => b.XwjID).ToList();
            Assert.Equal(ids.OrderBy(i => i), ids);
            Assert.Contains(1, ids);
            Assert.Contains(3, ids);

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
            // A head left unanswered would hold the next one back for at least 1.6 s.
            Assert.True(StandInFixture.Wait(() => replies.All(r => r.ReplyState == CaliCmdReplyMsg.ReplyStates.Success), 1));
            foreach (CailMessage m in messages)
            {
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m), 1));
            }
            Assert.Equal(2, replies[3].XwjID);
        }

        [Fact]
        public void OldStackDropsAStaleReplyAndRemovesTheTimedOutCommandClassicAndPlus()
        {
            Tuple<DevType.type, ushort>[] devs = { Tuple.Create(Classic, ClassicID), Tuple.Create(Plus, PlusID) };
            Dictionary<DevType.type, CailMessage> shared = devs.ToDictionary(d => d.Item1, d => new CailMessage());
            _f.Mark();
            foreach (Tuple<DevType.type, ushort> dev in devs)
            {
                // Commands queued ahead, so that both sends below happen before the first of them
                // is on the wire.
                for (int i = 0; i < 20; i++)
                {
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
                NetEvent removed = _f.WaitEvent(e => e.MsgType == NetEvent.type.CaliInfoRemove && ReferenceEquals(e.Msg1, m));
                Assert.NotNull(removed);
                Assert.Equal((byte)dev.Item1, removed.DevType);
                Assert.Equal(dev.Item2, removed.DevID);
                Assert.NotNull(_f.WaitEvent(e => e.MsgType == NetEvent.type.CaliOk && ReferenceEquals(e.Msg1, m)));
                Assert.Same(C.GetCailBox(dev.Item1, dev.Item2, 0), m.box);
            }
        }
    }
}
