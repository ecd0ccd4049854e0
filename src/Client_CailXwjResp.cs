/*
 * Turns XWJ command replies, carried inside a ZWJ message-transmit frame, into calibration results
 * and stored fixture data for the client. Every handler follows the same path. It creates the
 * reply object, decodes it from the frame's XWJ payload and sets respMain.cailResult from the
 * reply's Result code. For commands that return data, it then copies values either into the
 * fixture record from GetCailBox or into the request record from GetCailMessage. GetCailBox picks
 * the record by device type, device id and the reply's board address. Which Result codes count as
 * success differs from command to command, and most data is stored only after success is decided.
 */
namespace Network
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Text;
    using NetworkBase;
    using Common;
    using Common.Cail;
    using Common.Cail.Calculate;

   public partial class Client :OnLineEx, IClient
   {

        /// <summary>
        /// Puts one channel's read-back K and B coefficients into the fixture's table. The step
        /// picks the table: 电压清零 to CV, 电压零点 to CC, 电流清零 to DV, 电流零点 to DC. Example: a reply for
        /// channel address 2, with step 电流零点DA, range 1 and segment 0 in the message, patches the
        /// DC slot for channel 3, range 1, segment 0. It sets that slot's DA K and B to the reply's
        /// values.
        /// </summary>
        private void OnGetCaliXWJGetCaliDataResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {   CaliXWJGetCaliDataResp resp = new CaliXWJGetCaliDataResp();
            // The reply is read from the XWJ payload of the transmit frame; every handler below
            // opens with these same two steps.
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // cailResult is fixed here from the device's code alone, so every later return in this
            // method still reports the device's answer.
            respMain.cailResult = resp.Result == 0;
            if (respMain.cailResult == false) return;

            // The fixture is picked by the board address echoed in the reply, so a reply from
            // another board updates that board's record.
            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType ,respMain.DevID, resp.BoardAddr);
            // Channel addresses in the reply are zero-based, while the BoxKBCalc accessors take
            // one-based channels: address 0 maps to channel 1.
            int nChl = resp.ChannelAddr + 1;

            //定标参数
            CailMessage cailMessage = GetCailMessage(respMain);
            // Without the pending calibration message the step, range and segment are unknown, so
            // nothing is stored although cailResult is already true.
            if (cailMessage == null) return;

            // Step, range and segment are read once and drive all three switches, so the lookup,
            // the patch and the write-back always address the same slot.
            CailEnum.StepADType nStepADType = cailMessage.stepADType;
            int nRange = cailMessage.nRangeIndex;
            int nSeg = cailMessage.nSegIndex;

            // Coefficients are stored only for Logic and Process fixtures; other box types still
            // report success without storing anything.
            if (cailBox.boxType == CailEnum.BoxType.Logic || cailBox.boxType == CailEnum.BoxType.Process)
            {
                // Coefficients are fetched, patched and written back in three passes; the AD or DA
                // half of the object keeps whatever it held before, so only the pair named by the
                // step changes.
                KBValue kbValueTemp = null;
                //找出对应定标点的数据对象
                //电压
                switch (nStepADType)
                {
                    //清零步骤
                    case CailEnum.StepADType.电压清零AD:
                    case CailEnum.StepADType.电压清零DA:
                    case CailEnum.StepADType.逻辑定标电压清零AD:
                    case CailEnum.StepADType.逻辑定标电压清零DA:
                        // Both 电压清零 steps and their 逻辑定标 variants read the CV table.
                        kbValueTemp = BoxKBCalc.GetChlCVKBVal(cailBox, nChl, nRange, nSeg);
                        break;
                    //零点步骤
                    case CailEnum.StepADType.电压零点AD:
                    case CailEnum.StepADType.电压零点DA:
                        // Only the plain 电压零点 steps read CC; no 逻辑定标 step is routed here.
                        kbValueTemp = BoxKBCalc.GetChlCCKBVal(cailBox, nChl, nRange, nSeg);
                        break;
                    //电流清零
                    case CailEnum.StepADType.电流清零AD:
                    case CailEnum.StepADType.电流清零DA:
                    case CailEnum.StepADType.逻辑定标电流清零AD:
                    case CailEnum.StepADType.逻辑定标电流清零DA:
                        // Both 电流清零 steps and their 逻辑定标 variants read the DV table.
                        kbValueTemp = BoxKBCalc.GetChlDVKBVal(cailBox, nChl, nRange, nSeg);
                        break;
                    //电流零点
                    case CailEnum.StepADType.电流零点AD:
                    case CailEnum.StepADType.电流零点DA:
                        // Only the plain 电流零点 steps read DC.
                        kbValueTemp = BoxKBCalc.GetChlDCKBVal(cailBox, nChl, nRange, nSeg);
                        break;
                    // Any other step leaves kbValueTemp null. Neither later switch has a case for
                    // it, so the method ends without touching the fixture.
                    default:
                        break;
                }
                //保存数据
                switch (nStepADType)
                {
                    case CailEnum.StepADType.电压清零AD:
                    case CailEnum.StepADType.电压零点AD:
                    case CailEnum.StepADType.电流清零AD:
                    case CailEnum.StepADType.电流零点AD:
                    case CailEnum.StepADType.逻辑定标电压清零AD:
                    case CailEnum.StepADType.逻辑定标电流清零AD:
                        // kbValueTemp is still null here when no lookup case matched above; every
                        // step listed in this switch is also listed in the lookup switch, and new
                        // steps must be added to both.
                        kbValueTemp.lAD_K_Save = (int)resp.KValue;
                        kbValueTemp.lAD_B_Save = (int)resp.BValue;
                        break;
                    case CailEnum.StepADType.电压清零DA:
                    case CailEnum.StepADType.电压零点DA:
                    case CailEnum.StepADType.电流清零DA:
                    case CailEnum.StepADType.电流零点DA:
                    case CailEnum.StepADType.逻辑定标电压清零DA:
                    case CailEnum.StepADType.逻辑定标电流清零DA:
                        kbValueTemp.lDA_K_Save = (int)resp.KValue;
                        kbValueTemp.lDA_B_Save = (int)resp.BValue;
                        break;
                    default:
                        break;
                }
                //放回部分对象
                switch (nStepADType)
                {
                    //清零步骤
                    case CailEnum.StepADType.电压清零AD:
                    case CailEnum.StepADType.电压清零DA:
                    case CailEnum.StepADType.逻辑定标电压清零AD:
                    case CailEnum.StepADType.逻辑定标电压清零DA:
                        // The write-back uses the same accessor family as the lookup. The case
                        // lists of the lookup and write-back switches must stay identical, or a
                        // patched object would be stored into another table.
                        BoxKBCalc.SetChlCVKBVal(cailBox, nChl, nRange, nSeg, kbValueTemp);
                        break;
                    //零点步骤
                    case CailEnum.StepADType.电压零点AD:
                    case CailEnum.StepADType.电压零点DA:
                        BoxKBCalc.SetChlCCKBVal(cailBox, nChl, nRange, nSeg, kbValueTemp);
                        break;
                    //电流清零
                    case CailEnum.StepADType.电流清零AD:
                    case CailEnum.StepADType.电流清零DA:
                    case CailEnum.StepADType.逻辑定标电流清零AD:
                    case CailEnum.StepADType.逻辑定标电流清零DA:
                        BoxKBCalc.SetChlDVKBVal(cailBox, nChl, nRange, nSeg, kbValueTemp);
                        break;
                    //电流零点
                    case CailEnum.StepADType.电流零点AD:
                    case CailEnum.StepADType.电流零点DA:
                        BoxKBCalc.SetChlDCKBVal(cailBox, nChl, nRange, nSeg, kbValueTemp);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Set-only reply: nothing is stored, only the result code is translated.
        /// </summary>
        private void OnSetCaliXWJSetTempTypeResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetTempTypeResp resp = new CaliXWJSetTempTypeResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // Result 3 is accepted as success here alongside 0; the same pair is used by most set
            // commands below.
            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges a change to the number of valid ranges; only the result code is kept.
        /// </summary>
        private void OnSetValidRangeNumResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetValidRangeNumResp resp = new CaliXWJSetValidRangeNumResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges a calibration-segment change; only the result code is kept.
        /// </summary>
        private void OnSetCaliSegmentResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetCaliSegmentResp resp = new CaliXWJSetCaliSegmentResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges the EEPROM command; nothing besides the result code is kept.
        /// </summary>
        private void OnInitEEPROMResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            // This reply is decoded with the carton-number response type, the same as the handler
            // below.
            CaliSetCartonNoResp resp = new CaliSetCartonNoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges the carton-number setting with the usual 0-or-3 success rule.
        /// </summary>
        private void OnSetCartonNoResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliSetCartonNoResp resp = new CaliSetCartonNoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges a resistance-value setting; the value read back is handled by
        /// OnGetResisValueResp instead.
        /// </summary>
        private void OnSetResisValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetResisValueResp resp = new CaliXWJSetResisValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges a reset-value setting and stores nothing.
        /// </summary>
        private void OnSetResetValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetResetValueResp resp = new CaliXWJSetResetValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // Unlike the other set commands, only result 0 counts as success for this reply.
            respMain.cailResult = (resp.Result == 0 );
        }
        /// <summary>
        /// Unpacks the 32-bit device status word into one byte per bit on the fixture, so callers
        /// index errors by bit position instead of masking.
        /// </summary>
        private void OnCheckDevStatusResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJCheckDevStatusResp resp = new CaliXWJCheckDevStatusResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // The status bits are unpacked whatever the result, so a failed reply still replaces
            // the fixture's previous status array.
            respMain.cailResult = (resp.Result == 0);

            // GetCailBox is called before any success check here, so even a failed reply selects
            // and updates a fixture.
            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            // A fresh array of 32 entries is allocated each time; entry n holds bit n of the
            // status word as 0 or 1, e.g. 0x00000005 sets entries 0 and 2.
            cailBox.DevStatusErrCode = new byte[32];
            cailBox.DevStatusErrCode[0] = (byte)((resp.DevStatusErrCode >> 0) & 0x01);
            cailBox.DevStatusErrCode[1] = (byte)((resp.DevStatusErrCode >> 1) & 0x01);
            cailBox.DevStatusErrCode[2] = (byte)((resp.DevStatusErrCode >> 2) & 0x01);
            cailBox.DevStatusErrCode[3] = (byte)((resp.DevStatusErrCode >> 3) & 0x01);
            cailBox.DevStatusErrCode[4] = (byte)((resp.DevStatusErrCode >> 4) & 0x01);
            cailBox.DevStatusErrCode[5] = (byte)((resp.DevStatusErrCode >> 5) & 0x01);
            cailBox.DevStatusErrCode[6] = (byte)((resp.DevStatusErrCode >> 6) & 0x01);
            cailBox.DevStatusErrCode[7] = (byte)((resp.DevStatusErrCode >> 7) & 0x01);
            cailBox.DevStatusErrCode[8] = (byte)((resp.DevStatusErrCode >> 8) & 0x01);
            cailBox.DevStatusErrCode[9] = (byte)((resp.DevStatusErrCode >> 9) & 0x01);
            cailBox.DevStatusErrCode[10] = (byte)((resp.DevStatusErrCode >> 10) & 0x01);
            cailBox.DevStatusErrCode[11] = (byte)((resp.DevStatusErrCode >> 11) & 0x01);
            cailBox.DevStatusErrCode[12] = (byte)((resp.DevStatusErrCode >> 12) & 0x01);
            cailBox.DevStatusErrCode[13] = (byte)((resp.DevStatusErrCode >> 13) & 0x01);
            cailBox.DevStatusErrCode[14] = (byte)((resp.DevStatusErrCode >> 14) & 0x01);
            cailBox.DevStatusErrCode[15] = (byte)((resp.DevStatusErrCode >> 15) & 0x01);
            cailBox.DevStatusErrCode[16] = (byte)((resp.DevStatusErrCode >> 16) & 0x01);
            cailBox.DevStatusErrCode[17] = (byte)((resp.DevStatusErrCode >> 17) & 0x01);
            cailBox.DevStatusErrCode[18] = (byte)((resp.DevStatusErrCode >> 18) & 0x01);
            cailBox.DevStatusErrCode[19] = (byte)((resp.DevStatusErrCode >> 19) & 0x01);
            cailBox.DevStatusErrCode[20] = (byte)((resp.DevStatusErrCode >> 20) & 0x01);
            cailBox.DevStatusErrCode[21] = (byte)((resp.DevStatusErrCode >> 21) & 0x01);
            cailBox.DevStatusErrCode[22] = (byte)((resp.DevStatusErrCode >> 22) & 0x01);
            cailBox.DevStatusErrCode[23] = (byte)((resp.DevStatusErrCode >> 23) & 0x01);
            cailBox.DevStatusErrCode[24] = (byte)((resp.DevStatusErrCode >> 24) & 0x01);
            cailBox.DevStatusErrCode[25] = (byte)((resp.DevStatusErrCode >> 25) & 0x01);
            cailBox.DevStatusErrCode[26] = (byte)((resp.DevStatusErrCode >> 26) & 0x01);
            cailBox.DevStatusErrCode[27] = (byte)((resp.DevStatusErrCode >> 27) & 0x01);
            cailBox.DevStatusErrCode[28] = (byte)((resp.DevStatusErrCode >> 28) & 0x01);
            cailBox.DevStatusErrCode[29] = (byte)((resp.DevStatusErrCode >> 29) & 0x01);
            cailBox.DevStatusErrCode[30] = (byte)((resp.DevStatusErrCode >> 30) & 0x01);
            // For bit 31 the & 0x01 keeps the entry at 0 or 1, even if the status field is a
            // signed type whose right shift fills with ones.
            cailBox.DevStatusErrCode[31] = (byte)((resp.DevStatusErrCode >> 31) & 0x01);
        }
        /// <summary>
        /// Stores eight temperature offsets reported by the fixture. ArrayTempOffet must already
        /// hold at least eight slots, because slots are assigned by index rather than added.
        /// </summary>
        private void OnSetGetPresureOrTemp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJPresureOrTempSetResp resp = new CaliXWJPresureOrTempSetResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // For this command result 2, not 3, is accepted as success alongside 0.
            respMain.cailResult = (resp.Result == 0 || resp.Result == 2);
            // On failure the previous offsets stay in place.
            if (respMain.cailResult == false) return;

            //定标参数
            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            // The eight offsets are copied in reply order into slots 0 to 7 of the fixture's
            // offset array.
            cailBox.ArrayTempOffet[0] = resp.tempOffset1;
            cailBox.ArrayTempOffet[1] = resp.tempOffset2;
            cailBox.ArrayTempOffet[2] = resp.tempOffset3;
            cailBox.ArrayTempOffet[3] = resp.tempOffset4;
            cailBox.ArrayTempOffet[4] = resp.tempOffset5;
            cailBox.ArrayTempOffet[5] = resp.tempOffset6;
            cailBox.ArrayTempOffet[6] = resp.tempOffset7;
            cailBox.ArrayTempOffet[7] = resp.tempOffset8;
        }
        /// <summary>
        /// Reads a shunt resistance in mΩ, converts it to the base unit and stores it according to
        /// fixture kind. Check tools fill a per-range list, multi-range tools a per-channel,
        /// per-range map, and all other fixtures a single value.
        /// </summary>
        private void OnGetResisValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetResisValueResp resp = new CaliXWJGetResisValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (respMain.cailResult == false) return;

            // The message is fetched before branching. Only the check and multi-range branches
            // need its range index, so the single-value branch still stores a value when no
            // message exists.
            CailMessage cailMessage = GetCailMessage(respMain);
            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);

            // The raw ResisValue bits are reinterpreted as a 32-bit float, not converted
            // numerically; check tools below overwrite this with a plain numeric conversion of the
            // same field.
            double fValue = SystemUnit.ToBaseValue(BitConverter.ToSingle(BitConverter.GetBytes(resp.ResisValue),0), Unit.UnitIndex.Resistance_mΩ); 
            if (BoxCalc.IsCheckTool(cailBox))
            {
                // The plain numeric conversion replaces the reinterpreted value computed above.
                fValue = SystemUnit.ToBaseValue(resp.ResisValue, Unit.UnitIndex.Resistance_mΩ);
                if (cailMessage is null) return ;
                // Range indexes outside 0..5 are dropped silently, leaving the stored shunt list
                // unchanged while cailResult stays true.
                if (cailMessage.nRangeIndex < 0 || cailMessage.nRangeIndex > 5) return;
                // SplitFlowList must already have six entries, because slots are assigned here,
                // not added.
                cailBox.SplitFlowList[cailMessage.nRangeIndex] = fValue;
            }
            //多量程分流检测工装
            else if (BoxCalc.IsMultRangeTool(cailBox))
            {
                if (cailMessage is null) return ;
                // Same 0..5 range bound as the check tool; replies with other ranges are ignored
                // but still reported as successful.
                if (cailMessage.nRangeIndex < 0 || cailMessage.nRangeIndex > 5) return;
                // Per-channel map of range index to shunt value; an existing entry is overwritten,
                // a missing channel or range is created, so repeated replies never throw on
                // duplicate keys.
                if (cailBox.DicChlSplitFlowList.ContainsKey(resp.ChannelAddr))
                {
                    // Channels are keyed by the raw zero-based ChannelAddr, with no +1 as in the
                    // coefficient handler.
                    if (cailBox.DicChlSplitFlowList[resp.ChannelAddr].ContainsKey(cailMessage.nRangeIndex))
                        cailBox.DicChlSplitFlowList[resp.ChannelAddr][cailMessage.nRangeIndex] = fValue;
                    else
                        cailBox.DicChlSplitFlowList[resp.ChannelAddr].Add(cailMessage.nRangeIndex, fValue);
                }
                else
                {
                    // First reply for a channel: a new per-range map is created holding just this
                    // range.
                    Dictionary<int, double> dicTemp = new Dictionary<int, double>();
                    dicTemp[cailMessage.nRangeIndex] = fValue;
                    cailBox.DicChlSplitFlowList.Add(resp.ChannelAddr, dicTemp);
                }
             }
            else
            {
                // Only non-check, non-multi-range fixtures take this path; the float value is
                // divided by 100000 before it is stored, e.g. a base value of 250000 becomes 2.5.
                fValue = fValue / 100000;
                // OnSetDevConfigResp also writes SplitFlow, for check fixtures; whichever of the
                // two runs later decides the stored value.
                cailBox.SplitFlow = fValue;
            }
        }
        /// <summary>
        /// Reads a meter value from the fixture into the request's message.
        /// </summary>
        private void OnGetMeterValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetMeterValueResp resp = new CaliXWJGetMeterValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // Every result except 0xFE and 0xFF counts as success, so other nonzero codes still
            // store readings.
            respMain.cailResult = (resp.Result != 0xFE && resp.Result != 0xFF);
            // The message is looked up even on failure, but values are written only when the reply
            // succeeded and a message exists.
            CailMessage cailMessage = GetCailMessage(respMain);
            if (respMain.cailResult!=false && cailMessage != null)
            {
                // The same RealValue is stored as both voltage and current, converted with each
                // unit; the caller picks whichever matches the measurement.
                cailMessage.VolValue = SystemUnit.ToBaseValue(resp.RealValue, Unit.UnitIndex.伏特);
                cailMessage.CurrValue = SystemUnit.ToBaseValue(resp.RealValue, Unit.UnitIndex.安培);
            }
        }
        /// <summary>
        /// Acknowledges a fixture output-voltage setting.
        /// </summary>
        private void OnSetToolOutPutVoltageResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetToolOutPutVoltageResp resp = new CaliXWJSetToolOutPutVoltageResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Acknowledges a fixture mode change.
        /// </summary>
        private void OnSetToolModeResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetToolModeResp resp = new CaliXWJSetToolModeResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Reads the fixture's capability flags into its record, with a different set of fields for
        /// Process fixtures than for every other kind.
        /// </summary>
        private void OnPeculiarFunctionResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJPeculiarFunctionResp resp = new CaliXWJPeculiarFunctionResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (respMain.cailResult == false) return;

            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            //测试机解析的数据与工装箱接受软件不同
            if (cailBox.boxType == CailEnum.BoxType.Process)
            {
                // For Process fixtures only these three fields change; HighPrecVer, MutiChlTool
                // and the rest keep their previous values.
                cailBox.HighPrecision_24_Compatibility = resp.HighPrecision_24_CompatibilityPrecision;
                cailBox.EEStatus = resp.EEStatus;
                cailBox.SupportEECheck = resp.SupportEECheck;
            }
            else
            {
                cailBox.HighPrecVer = resp.HighPrecision;// tag=0x10中高精读取接口用于获取高精度等级， 0x11中，表示是否支持高精度校验
                cailBox.MutiChlTool = resp.MutiChlTool;
                cailBox.ToolSupportSpecPower = resp.SpecVoltSource;
                cailBox.HighPrecision_24 = resp.HighPrecision_24;
                cailBox.DVCopyCV = resp.DVCopyCV;
                cailBox.DCCopyCC = resp.DCCopyCC;
                cailBox.ReducedXwjDateContent = resp.ReducedXwjDateContent;
                cailBox.HighPrecision_24_Compatibility = resp.HighPrecision_24_CompatibilityPrecision;
                cailBox.SupportReverseCalibration = resp.SupportReverseCalibration;
                cailBox.ReverseCalibrationStatus = resp.ReverseCalibrationStatus;
                cailBox.EEStatus = resp.EEStatus;
                cailBox.SupportEECheck = resp.SupportEECheck;
                cailBox.SupportZeroPointCali = resp.SupportZeroPointCali;
            }
        }
        /// <summary>
        /// Acknowledges a power-control command; only result 0 counts.
        /// </summary>
        private void OnCtrlPowerResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJCtrlPowerResp resp = new CaliXWJCtrlPowerResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
        }
        /// <summary>
        /// Reads one group of identity or bookkeeping data, chosen by the reply's infoType.
        /// </summary>
        private void OnGetFixInfoResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetFixInfoResp resp = new CaliXWJGetFixInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (respMain.cailResult == false) return;

            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            // Each info type fills only its own group of fields; unknown types leave the fixture
            // unchanged while still reporting success.
            switch ((CailEnum.eGetFixInfo)resp.infoType)
            {
                //guid
                case CailEnum.eGetFixInfo.guid:
                    cailBox.UniqueGUID = resp.GuidCode;
                    cailBox.GUIDDate = resp.GUIDDate;
                    break;
                    //psn\生效日期\用途
                case CailEnum.eGetFixInfo.psn:
                    cailBox.PSN = resp.PSN;
                    cailBox.PSNDate = resp.PSNDate;
                    cailBox.EfectiveDate = resp.efectiveDate;
                    cailBox.Never = resp.Never;
                    cailBox.FuncSet = resp.funcSet;
                    break;
                    //CPN号码
                case CailEnum.eGetFixInfo.cpn:
                    cailBox.CPN = resp.CPN;
                    cailBox.CPNDate = resp.CPN_PSN_Date;
                    cailBox.FirstCaliTime = resp.firstCaliTime;
                    break;
                case CailEnum.eGetFixInfo.deviceBind:
                    // Binding data is copied as decoded, with no conversion.
                    cailBox.BindMutiMeterSn = resp.BindMutiMeterSn;
                    cailBox.BindTime= resp.BindTime;
                    break;
                case CailEnum.eGetFixInfo.deviceBorrow:
                    // The name bytes are decoded with the system default code page and trailing
                    // zero padding is removed.
                    cailBox.BorrowPerson = Encoding.Default.GetString(resp.BorrowPerson).Replace("\0", "");
                    cailBox.BorrowTime = resp.BorrowTime;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Handles replies to both reading and setting device configuration; readOrSet in the reply
        /// says which one it answers.
        /// </summary>
        private void OnSetDevConfigResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetDevConfigResp resp = new CaliXWJSetDevConfigResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // Result 3 is accepted only for a set request (readOrSet 1); a read must return 0.
            respMain.cailResult = (resp.Result == 0 || (resp.Result == 3 && (resp.readOrSet == 1)));
            if (respMain.cailResult == false) return;

            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);

            //读取工装配置
            if (resp.readOrSet == 0)
            {
                // Meter ranges, precisions, shunt value and sample type are taken only from read
                // replies, and only for Check fixtures.
                if (cailBox.boxType == CailEnum.BoxType.Check)
                {
                    cailBox.MeterVoltRange = resp.MultimeterVoltRange;
                    cailBox.MeterVoltPrecision = resp.MultimeterVoltPrecision;
                    cailBox.MeterCurrRange = resp.MultimeterCurrRange;
                    cailBox.MeterCurrPrecision = resp.MultimeterCurrPrecision;//09年新增
                    // The shunt resistance arrives in mΩ and is stored in base units.
                    cailBox.SplitFlow = SystemUnit.ToBaseValue(resp.ResistanceValue, Unit.UnitIndex.Resistance_mΩ);
                    cailBox.MeterSampleType = resp.XWJSampleType;
                }
            }

            // Unlike the meter fields, these sample and channel-count fields are copied from read
            // and set replies alike.
            if (cailBox.boxType == CailEnum.BoxType.Logic)
            {
                // The enum cast accepts any numeric value, even one with no named member.
                cailBox.SampleRate = (CailEnum.eSampRType)resp.SampleRate;
                cailBox.ByteDVSupport = resp.CVDSupport;
                cailBox.LogicStart = resp.LogicStart;
                cailBox.btLogicChlNum = resp.LogicChlNum;
                cailBox.DesignChlNum = resp.DesignChlNum;
            }
            else if (cailBox.boxType == CailEnum.BoxType.Gather)
            {
                cailBox.SampleRate = (CailEnum.eSampRType)resp.SampleRate;
                cailBox.ByteDVSupport = resp.CVDSupport;
                cailBox.LogicStart = resp.LogicStart;
                // Gather fixtures keep their channel counts in the Tool-prefixed fields, not in
                // btLogicChlNum and DesignChlNum as Logic fixtures do.
                cailBox.ToolLogicChlNum = resp.ToolLogicChlNum;
                cailBox.ToolDesignChlNum = resp.ToolDesignChlNum;
            }
        }
        /// <summary>
        /// The begin and the end command both come back as this one reply type, so a single handler
        /// covers both.
        /// </summary>
        private void OnStartOrEndCaliResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJBeginCaliResp resp = new CaliXWJBeginCaliResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }

        /// <summary>
        /// Acknowledges a check of an earlier operation's result; only 0 counts as success.
        /// </summary>
        private void OnCheckOperaResultResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJCheckOperaResultResp resp = new CaliXWJCheckOperaResultResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
        }
        /// <summary>
        /// Reads one range's temperature limits and precision into the fixture's per-range arrays.
        /// </summary>
        private void OnGetTemperatureValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetTemperatureValueResp resp = new CaliXWJGetTemperatureValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            if (respMain.cailResult == false) return;

            //获取工装箱信息-----设置
            CailBox cailBox = GetCailBox((DevType.type)respMain.DevType, respMain.DevID, resp.BoardAddr);
            CailMessage cailMessage = GetCailMessage(respMain);
            // Without the message there is no range index, so nothing is stored.
            if (cailMessage is null) return ;

            // The range index from the pending message selects the slot in the three per-range
            // temperature arrays; the temperature type applies to the whole fixture.
            cailBox.TempRangeHigh[cailMessage.nRangeIndex] =
                SystemUnit.ToBaseValue(resp.MaxTemperatureLimit, Unit.UnitIndex.摄氏度);
            cailBox.TempRangeLow[cailMessage.nRangeIndex] =
                SystemUnit.ToBaseValue(resp.MinTemperatureLimit, Unit.UnitIndex.摄氏度);
            cailBox.TempPrecision[cailMessage.nRangeIndex]
                = resp.TemperaturePrecision;
            // TempType belongs to the whole fixture, so each reply overwrites it, whichever range
            // it was read for.
            cailBox.TempType = (CailEnum.AuxTempType)resp.TemperatureType;

        }
        /// <summary>
        /// Reads an auxiliary channel's voltage and temperature into the request's message.
        /// </summary>
        private void OnGetAucChannelValueResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetAucChannelValueResp resp = new CaliXWJGetAucChannelValueResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            CailMessage cailMessage = GetCailMessage(respMain);
            if (respMain.cailResult != false && cailMessage != null)
            {
                cailMessage.VolValue = SystemUnit.ToBaseValue(resp.VolValue, Unit.UnitIndex.伏特);
                // The voltage is converted to base units; the temperature is copied as received.
                cailMessage.TempValue = resp.TempValue;
            }
        }

        /// <summary>
        /// Acknowledges a channel shutdown.
        /// </summary>
        private void OnSetChannelShutResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJSetChannelShutResp resp = new CaliXWJSetChannelShutResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
        }
        /// <summary>
        /// Acknowledges the start of zero-point calibration.
        /// </summary>
        private void OnGetStartZeroPointResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetStartZeroPointResp resp = new CaliXWJGetStartZeroPointResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        /// <summary>
        /// Reads live voltage and current into the message, converting volts and amperes to base
        /// units.
        /// </summary>
        private void OnGetVoltCurrResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetVoltCurrResp resp = new CaliXWJGetVoltCurrResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            respMain.cailResult = (resp.Result == 0);
            CailMessage cailMessage = GetCailMessage(respMain);
            if (respMain.cailResult != false && cailMessage != null)
            {
                cailMessage.VolValue = SystemUnit.ToBaseValue(resp.VolValue, Unit.UnitIndex.伏特);
                cailMessage.CurrValue = SystemUnit.ToBaseValue(resp.CurrValue, Unit.UnitIndex.安培);
            }
        }
        /// <summary>
        /// Reads sample voltage and current into the message.
        /// </summary>
        private void OnGetSampleInfoResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            CaliXWJGetSampleInfoResp resp = new CaliXWJGetSampleInfoResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());

            // Result 6 is accepted as success alongside 0; the raw result is kept on the message
            // either way so callers can tell them apart.
            respMain.cailResult = (resp.Result == 0 || resp.Result == 6);

            // A missing message is tolerated: the readings are simply not stored.
            CailMessage cailMessage = GetCailMessage(respMain);
            // The raw result is written before the success test, so a failing code also reaches
            // the message.
            if (cailMessage != null) cailMessage.Result = resp.Result;
            if (respMain.cailResult&& cailMessage != null)
            {
                cailMessage.VolValue = SystemUnit.ToBaseValue(resp.VolValue, Unit.UnitIndex.伏特);
                cailMessage.CurrValue = SystemUnit.ToBaseValue(resp.CurValue, Unit.UnitIndex.安培);
            }
        }


    }
}
