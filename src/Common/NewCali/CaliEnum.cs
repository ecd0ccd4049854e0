using System;

namespace Common.NewCali
{
    /// <summary>
    /// The codes of the new calibration stack, and the conversions of the box's connect reply.
    /// The wire codes are those of the old stack (Common.Cail.CailEnum); a reply carries the type
    /// code of its request, so a request name and the reply label it pairs with are one value.
    /// </summary>
    public static class CaliEnum
    {
        /// <summary>
        /// Type of the outer (ZWJ) calibration frame.
        /// </summary>
        public enum CaliZwjPacketTypes : byte
        {
            /// <summary>
            /// An XWJ packet passed through the ZWJ to a box.
            /// </summary>
            ZWJ_MSG = 1,

            /// <summary>
            /// Which boxes have work running.
            /// </summary>
            QueryCaliState = 2,
            CaliZwjPacket_CheckWork = QueryCaliState,

            /// <summary>
            /// Which channels are occupied.
            /// </summary>
            QueryCailBoxOccupy = 3,
            CaliZwjPacket_QueryOccupy = QueryCailBoxOccupy,

            /// <summary>
            /// Occupy or release channels.
            /// </summary>
            OccupyCailBox = 4,
            CaliZwjPacket_Occupy = OccupyCailBox,
        }

        /// <summary>
        /// Type of the inner (XWJ) calibration packet, byte 2 of the packet.
        /// </summary>
        public enum CaliXwjPacketTypes : byte
        {
            CaliXwjPacketInvalid = 0,

            CaliXWJConnectResp = 0x01,

            XWJ_CARTON_NO = 0x02,
            CaliXWJSetCartonNoResp = XWJ_CARTON_NO,

            XWJ_BASEINFO = 0x03,
            CaliXWJGetBaseInfoResp = XWJ_BASEINFO,

            XWJ_CALIVOLTBASEINFO = 0x04,
            CaliXWJGetVoltBaseInfoResp = XWJ_CALIVOLTBASEINFO,

            XWJ_SETVOLTLIMITINFO = 0x05,
            CaliXWJSetVoltMaxMinLimitResp = XWJ_SETVOLTLIMITINFO,

            XWJ_CALICHGCURRBASEINFO = 0x06,
            CaliXWJGetChgCurrBaseInfoResp = XWJ_CALICHGCURRBASEINFO,

            XWJ_CALIDISCHGCURRBASEINFO = 0x07,
            CaliXWJGetDisChgCurrBaseInfoResp = XWJ_CALIDISCHGCURRBASEINFO,

            XWJ_SETCHGCURRLIMITINFO = 0x08,
            CaliXWJSetChgCurrMaxMinLimitResp = XWJ_SETCHGCURRLIMITINFO,

            XWJ_SETDISCHGCURRLIMITINFO = 0x09,
            CaliXWJSetDisChgCurrMaxMinLimitResp = XWJ_SETDISCHGCURRLIMITINFO,

            XWJ_CALISEGMENTINFO = 0x0A,
            CaliXWJGetCaliSegmentResp = XWJ_CALISEGMENTINFO,

            XWJ_SETCALISEGMENT = 0x0B,
            CaliXWJSetCaliSegmentResp = XWJ_SETCALISEGMENT,

            XWJ_CALIGETDATAINFO = 0x0C,
            CaliXWJGetStepDataResp = XWJ_CALIGETDATAINFO,

            XWJ_CALIDATAINFO = 0x0D,
            CaliXWJSetCaliDataResp = XWJ_CALIDATAINFO,

            XWJ_CALISETSAVEBASEINFO = 0x0E,
            CaliXWJSaveCaliDataResp = XWJ_CALISETSAVEBASEINFO,

            XWJ_CALIGETSAVEBASEINFO = 0x0F,
            CaliXWJGetCaliBaseInfoResp = XWJ_CALIGETSAVEBASEINFO,

            XWJ_GETSAMPLEINFO = 0x10,
            CaliXWJGetSampleInfoResp = XWJ_GETSAMPLEINFO,

            XWJ_SETSTEPCV = 0x11,
            CaliXWJSetChStVoltResp = XWJ_SETSTEPCV,

            XWJ_SETSTEPDV = 0x12,
            CaliXWJSetChVoltResp = XWJ_SETSTEPDV,

            XWJ_SETSTEPCC = 0x13,
            CaliXWJSetChStCurrResp = XWJ_SETSTEPCC,

            XWJ_SETSTEPDC = 0x14,
            CaliXWJSetChCurrResp = XWJ_SETSTEPDC,

            XWJ_GETADVALUEINFO = 0x15,
            CaliXWJGetVoltCurrResp = XWJ_GETADVALUEINFO,

            XWJ_CHLSHUT = 0x16,
            CaliXWJSetChShutResp = XWJ_CHLSHUT,

            XWJ_GETAUXVALUE = 0x17,
            CaliXWJGetAuxChResp = XWJ_GETAUXVALUE,

            XWJ_GETTEMPERATURE = 0x18,
            CaliXWJGetThermistorResp = XWJ_GETTEMPERATURE,

            XWJ_SETRESISTORTABLE = 0x19,
            CaliXwjPacket_SetResistorTable = XWJ_SETRESISTORTABLE,
            CaliXWJSetTresistorTable = XWJ_SETRESISTORTABLE,

            CaliXwjPacket_CheckOperaResult = 0x1A,
            CaliXWJCheckOperaResult = CaliXwjPacket_CheckOperaResult,

            CaliXwjPacket_BeginCali = 0x1B,
            CaliXWJStartCali = CaliXwjPacket_BeginCali,

            CaliXwjPacket_EndCali = 0x1C,
            CaliXWJEndCali = CaliXwjPacket_EndCali,

            CaliXwjPacket_InitEeprom = 0x1D,
            CaliXWJInitEEPROM = CaliXwjPacket_InitEeprom,

            CaliXwjPacket_SetValidRangeNum = 0x1E,
            CaliXWJSetValidRangeNum = CaliXwjPacket_SetValidRangeNum,

            CaliXwjPacket_SetAuxType = 0x1F,
            CaliXWJSetTempType = CaliXwjPacket_SetAuxType,

            CaliXwjPacket_SetDevConfig = 0x20,
            CaliXWJSetDevConfig = CaliXwjPacket_SetDevConfig,

            CaliXWJSetDevPsn = 0x21,

            // Language, multimeter binding and borrower; the dispatcher has no case for its reply.
            CaliXwjPacket_SetEffectiveFunc = 0x22,

            CaliXwjPacket_GetFixInfo = 0x23,
            CaliXWJGetFixInfo = CaliXwjPacket_GetFixInfo,

            CaliXwjPacket_CtrlPower = 0x24,
            CaliXWJCtrlPower = CaliXwjPacket_CtrlPower,

            CaliXwjPacket_PeculiarFunction = 0x25,
            CaliXwjPeculiarFunction = CaliXwjPacket_PeculiarFunction,

            CaliXwjPacket_SetToolMode = 0x26,
            Cali_SetToolMode = CaliXwjPacket_SetToolMode,

            CaliXwjPacket_SetToolOutputVoltage = 0x27,
            Cali_SetToolOutPutVoltage = CaliXwjPacket_SetToolOutputVoltage,

            CaliXwjPacket_GetMeterValue = 0x28,
            CaliXWJGetMeterValue = CaliXwjPacket_GetMeterValue,

            CaliXwjPacket_GetResisValue = 0x29,
            Cali_GetResisValue = CaliXwjPacket_GetResisValue,

            CaliXwjPacket_SetResisValue = 0x2A,
            Cali_SetResisValue = CaliXwjPacket_SetResisValue,

            CaliXwjPacket_SetPresOrTemp = 0x2B,
            Cali_SetGetPresureOrTemp = CaliXwjPacket_SetPresOrTemp,

            XWJ_STARTZEROPOINT = 0x2C,
            Cali_GetStartZeroPoint = XWJ_STARTZEROPOINT,

            CaliXwjPacket_GetRunningParam = 0x2D,
            Cali_SetToolRTInfo = CaliXwjPacket_GetRunningParam,

            CaliXwjPacketReset = 0x2E,
            CaliXWJSetResetValue = CaliXwjPacketReset,

            CaliXwjPacket_GetDevStatus = 0x2F,
            CaliXWJCheckDevStatus = CaliXwjPacket_GetDevStatus,

            /// <summary>
            /// Connect: a request whose type the packet gives (it goes out as
            /// <see cref="CaliXWJConnectResp"/>); never on the wire.
            /// </summary>
            XWJ_QT = 0xFE,

            /// <summary>
            /// The box's answer to a type it does not support.
            /// </summary>
            CaliXwjUnSupResp = 0xFF,
        }

        /// <summary>
        /// Kind of box, from the type byte of the connect and base-info replies.
        /// </summary>
        public enum XwjTypes : byte
        {
            MainXwj = 1,
            SubXwj = 2,
            CaliHKC2020 = 3,
            CaliMutiMeter = 4,
            CaliTool = 5,
            EBTS_VER24 = 6,
            Local_Xwj = 7,
            Remote_Xwj = 8,
            Local_Tool = 9,
            Xwj_V7 = 10,
        }

        /// <summary>
        /// Calibration step, sent as the CaliType byte; it picks the table a reply is filed in.
        /// </summary>
        public enum StepADTypes : byte
        {
            VoltIn = 1,
            VoltOut = 2,
            CurrChgIn = 3,
            CurrDisChgIn = 4,
            CurrChgOut = 5,
            CurrDisChgOut = 6,
            CurrChgInCaliSource = 7,
            CurrDisChgInCaliSource = 8,
            ResOut = 9,
            TempResIn = 10,
            Out01v = 11,
            dnIN01v = 12,
            PrecCVStepUp_1 = 13,
            PrecCVStepDown_1 = 14,
            ComCVStepUp_1 = 15,
            ComCVStepDown_1 = 16,
            PrecCCStepUp_1 = 17,
            PrecCCStepDown_1 = 18,
            PrecDVStepUp_1 = 19,
            PrecDVStepDown_1 = 20,
            ComDVStepUp_1 = 21,
            ComDVStepDown_1 = 22,
            PrecDCStepUp_1 = 23,
            PrecDCStepDown_1 = 24,
        }

        /// <summary>
        /// Which fixed information a GetFixInfo packet reads.
        /// </summary>
        public enum GetXwjFixInfoTypes : byte
        {
            SN_READ = 1,
            PSN_CHECK = 2,
            CPN_READ = 3,
            BindMultimeterSn = 4,
            Borrow_Name = 5,
        }

        /// <summary>
        /// What a SetEffectiveFunc packet sets.
        /// </summary>
        public enum XwjInfoSetTypes : byte
        {
            /// <summary>
            /// Language and function rights.
            /// </summary>
            Lanaguage = 1,

            /// <summary>
            /// The multimeter bound to the box.
            /// </summary>
            MultimeterBins = 2,

            /// <summary>
            /// The borrower and the borrowing time.
            /// </summary>
            BorrowInfo = 3,
        }

        /// <summary>
        /// Calibration mode of a fixture. The inner-resistance modes set only mode, range and
        /// channel; the other (output) modes, coded by the desktop program, also set a voltage.
        /// </summary>
        public enum ToolCaliModes : byte
        {
            InnerResistanceParamter_50R = 9,
            InnerResistanceParamter_non50R = 10,
            InnerResistanceParamter_Reset = 11,
        }

        /// <summary>
        /// Shunt arrangement of a fixture, from the range-type byte of the connect reply.
        /// </summary>
        public enum ToolOrRangeTypes : byte
        {
            /// <summary>
            /// One shunt for the whole fixture.
            /// </summary>
            Normal = 0,

            /// <summary>
            /// Voltage-regulating and other check fixtures: one shunt per range.
            /// </summary>
            CheckTool = 1,

            /// <summary>
            /// Multi-range fixtures: one shunt per channel and range.
            /// </summary>
            MultiRangeTool = 2,
        }

        /// <summary>
        /// How a box samples, from the sample-type byte of the connect reply.
        /// </summary>
        public enum SampleTypes : byte
        {
            /// <summary>
            /// A code the library does not know.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Voltage and current in turn through one AD converter.
            /// </summary>
            SingleAD = 1,

            /// <summary>
            /// Voltage and current each through its own AD converter.
            /// </summary>
            DualAD = 2,
        }

        /// <summary>
        /// Command of a pressure / temperature-offset packet, as the desktop program codes it (the
        /// codes of Common.Cail.CailEnum.GetOrSetPresureOrTemp). The library passes it on.
        /// </summary>
        public enum CaliXwjPressTempCmdTypes : byte
        {
        }

        /// <summary>
        /// AD converter code of the connect reply.
        /// </summary>
        public enum ADTypes : byte
        {
        }

        /// <summary>
        /// DA converter code of the connect reply.
        /// </summary>
        public enum DATypes : byte
        {
        }

        /// <summary>
        /// Sample rate code of the device config.
        /// </summary>
        public enum SampRateTypes : byte
        {
        }

        /// <summary>
        /// Temperature sensor type, as the box codes it.
        /// </summary>
        public enum TempComponentTypes : byte
        {
        }

        /// <summary>
        /// True for voltage-regulating and other check fixtures, which keep one shunt per range.
        /// </summary>
        public static bool IsCheckTool(ToolOrRangeTypes type)
        {
            return type == ToolOrRangeTypes.CheckTool;
        }

        /// <summary>
        /// True for multi-range fixtures, which keep one shunt per channel and range.
        /// </summary>
        public static bool IsMultRangeTool(ToolOrRangeTypes type)
        {
            return type == ToolOrRangeTypes.MultiRangeTool;
        }

        /// <summary>
        /// The shunt arrangement a connect reply reports; boards that predate the field send other
        /// codes and have one shunt.
        /// </summary>
        public static ToolOrRangeTypes ConvertToolOrRangeTypes(byte rangeType)
        {
            ToolOrRangeTypes type = (ToolOrRangeTypes)rangeType;
            return Enum.IsDefined(typeof(ToolOrRangeTypes), type) ? type : ToolOrRangeTypes.Normal;
        }

        /// <summary>
        /// The sampling a connect reply reports; an unknown code gives <see cref="SampleTypes.Unknown"/>.
        /// </summary>
        public static SampleTypes ConvertSampleTypes(byte sampleType)
        {
            SampleTypes type = (SampleTypes)sampleType;
            return Enum.IsDefined(typeof(SampleTypes), type) ? type : SampleTypes.Unknown;
        }
    }
}
