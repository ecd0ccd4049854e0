namespace Common.Cail
{
    /// <summary>
    /// The codes of the old calibration stack. A reply carries the type code of its request, so a
    /// request name and the reply label it pairs with are one value.
    /// </summary>
    public static class CailEnum
    {
        /// <summary>
        /// Type of the outer (ZWJ) calibration frame.
        /// </summary>
        public enum CaliPacketZWJType : byte
        {
            Invalid = 0,

            /// <summary>
            /// An XWJ packet passed through the ZWJ to a box.
            /// </summary>
            zwjtpMsgTransmit = 1,
            MsgTransmitReq = zwjtpMsgTransmit,
            PRTCL_ZWJCALI_PACKET = zwjtpMsgTransmit,
            MsgTransmitResp = zwjtpMsgTransmit,

            /// <summary>
            /// Which boxes have work running.
            /// </summary>
            zwjtpCaliWorkCheck = 2,
            CheckWorkResp = zwjtpCaliWorkCheck,

            /// <summary>
            /// Which channels are occupied.
            /// </summary>
            zwjtpOccupyCheck = 3,
            CheckOccupyResp = zwjtpOccupyCheck,

            /// <summary>
            /// Occupy or release channels.
            /// </summary>
            zwjtpOccupyCfg = 4,
            OccupyResp = zwjtpOccupyCfg,
        }

        /// <summary>
        /// Type of the inner (XWJ) calibration packet, byte 2 of the packet. The codes are the
        /// same as those of Common.NewCali.CaliEnum.CaliXwjPacketTypes.
        /// </summary>
        public enum CaliXWJPacketType : byte
        {
            Invalid = 0,

            ptConnect = 0x01,
            ToolCmdResp = ptConnect,

            ptSetCartonNo = 0x02,
            SetCartonNoResp = ptSetCartonNo,

            ptGetBasInfo = 0x03,
            GetBaseInfoResp = ptGetBasInfo,

            ptGetVoltBasInfo = 0x04,
            GetVoltBaseInfoResp = ptGetVoltBasInfo,

            ptSetVoltMaxMinLimit = 0x05,
            SetVoltMaxMinLimitResp = ptSetVoltMaxMinLimit,

            GetChgCurrBaseInfoResp = 0x06,

            PRTCL_CALI_GET_DISCHGCURR_BASEINFO = 0x07,
            GetDisChgCurrBaseInfoResp = PRTCL_CALI_GET_DISCHGCURR_BASEINFO,

            PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT = 0x08,
            SetMaxMinResp = PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT,

            PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT = 0x09,
            SetDisChgMaxMinResp = PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT,

            PRTCL_CALI_GET_SEGMENT = 0x0A,
            GetCaliSegmentResp = PRTCL_CALI_GET_SEGMENT,

            PRTCL_CALI_SET_CALI_SEGMENT = 0x0B,
            SetCaliSegmentResp = PRTCL_CALI_SET_CALI_SEGMENT,

            PRTCL_CALI_GET_CALI_DATA = 0x0C,
            CaliXWJGetCaliDataResp = PRTCL_CALI_GET_CALI_DATA,

            PRTCL_CALI_SET_CALI_DATA = 0x0D,
            SetCaliDataResp = PRTCL_CALI_SET_CALI_DATA,

            PRTCL_CALI_SET_CALI_BASEINFO = 0x0E,
            SetCaliBaseInfoResp = PRTCL_CALI_SET_CALI_BASEINFO,

            PRTCL_CALI_GET_CALI_BASEINFO = 0x0F,
            GetCaliBaseInfoResp = PRTCL_CALI_GET_CALI_BASEINFO,

            PRTCL_CALI_GET_SAMPLE_INFO = 0x10,
            GetSampleInfoResp = PRTCL_CALI_GET_SAMPLE_INFO,

            PRTCL_CALI_SET_STEP_CV = 0x11,
            SetStepResp = PRTCL_CALI_SET_STEP_CV,

            PRTCL_CALI_SET_STEP_DV = 0x12,
            SetStep_N_Resp = PRTCL_CALI_SET_STEP_DV,

            PRTCL_CALI_SET_STEP_CC = 0x13,
            SetOtherStepResp = PRTCL_CALI_SET_STEP_CC,

            PRTCL_CALI_SET_STEP_DC = 0x14,
            SetStepExResp = PRTCL_CALI_SET_STEP_DC,

            PRTCL_CALI_GET_VOLT_CURR = 0x15,
            GetVoltCurrResp = PRTCL_CALI_GET_VOLT_CURR,

            PRTCL_CALI_SET_CHNL_SHUT = 0x16,
            SetChannelShutResp = PRTCL_CALI_SET_CHNL_SHUT,

            PRTCL_CALI_GET_AUX_CHNL_VALUE = 0x17,
            GetAucChannelValueResp = PRTCL_CALI_GET_AUX_CHNL_VALUE,

            PRTCL_CALI_GET_AUX_TPRTURE_RESIST = 0x18,
            GetTemperatureValueResp = PRTCL_CALI_GET_AUX_TPRTURE_RESIST,

            PRTCL_CALI_SET_TPRTURE_RESIST = 0x19,
            CaliXWJSetTresistorTableResp = PRTCL_CALI_SET_TPRTURE_RESIST,

            PRTCL_CALI_CHECK_OPERA_RESULT = 0x1A,
            CheckOperaResultResp = PRTCL_CALI_CHECK_OPERA_RESULT,

            PRTCL_CALI_BEGIN_CALI = 0x1B,
            StartOrEndCaliResp = PRTCL_CALI_BEGIN_CALI,

            PRTCL_CALI_END_CALI = 0x1C,
            StartOrEndStep_N_Resp = PRTCL_CALI_END_CALI,

            PRTCL_CALI_SET_INIT_EEPROM = 0x1D,
            InitEEPROMResp = PRTCL_CALI_SET_INIT_EEPROM,

            PRTCL_CALI_SET_VALID_RANGE_NUM = 0x1E,
            SetValidRangeNumResp = PRTCL_CALI_SET_VALID_RANGE_NUM,

            PRTCL_CALI_SET_TEMP_TYPE = 0x1F,
            SetCaliXWJSetTempTypeResp = PRTCL_CALI_SET_TEMP_TYPE,

            PRTCL_CALI_GET_SET_DEVICE_INFO = 0x20,
            SetDevConfigResp = PRTCL_CALI_GET_SET_DEVICE_INFO,

            SetDevPsnResp = 0x21,

            // Language, multimeter binding and borrower; the dispatcher has no case for its reply.
            ECaliXWJPacketType_SetEffectiveFunc = 0x22,

            ECaliXWJPacketType_GetFixInfo = 0x23,
            GetFixInfoResp = ECaliXWJPacketType_GetFixInfo,

            PRTCL_CALI_CTRL_POWER = 0x24,
            CtrlPowerResp = PRTCL_CALI_CTRL_POWER,

            PeculiarFunction = 0x25,
            PeculiarFunctionResp = PeculiarFunction,

            SetToolMode = 0x26,
            SetToolModeResp = SetToolMode,

            SetToolOutPutVoltage = 0x27,
            SetToolOutPutVoltageResp = SetToolOutPutVoltage,

            GetMeterValue = 0x28,
            GetMeterValueResp = GetMeterValue,

            CaliGetResisValueReq = 0x29,
            CaliGetResisValueResp = CaliGetResisValueReq,

            CaliSetResisValueReq = 0x2A,
            CaliSetResisValueResp = CaliSetResisValueReq,

            PresureOrTempSet = 0x2B,
            PresureOrTempSetResp = PresureOrTempSet,

            PRTCL_CALI_START_ZERO_POINT = 0x2C,
            ptStartZeroChlMode = PRTCL_CALI_START_ZERO_POINT,
            GetStartZeroPointResp = PRTCL_CALI_START_ZERO_POINT,

            GetToolRT = 0x2D,
            GetToolRTResp = GetToolRT,

            SetResetValue = 0x2E,
            SetResetValueResp = SetResetValue,

            CheckDevStatus = 0x2F,
            CheckDevStatusResp = CheckDevStatus,

            /// <summary>
            /// The box's answer to a type it does not support.
            /// </summary>
            CaliXWJUnSupResp = 0xFF,
        }

        /// <summary>
        /// Kind of box, from the type byte of the connect and base-info replies. The codes are
        /// those of Common.NewCali.CaliEnum.XwjTypes.
        /// </summary>
        public enum BoxType : byte
        {
            Main = 1,
            FunctionBox = 2,
            BoxType_XWJ = 3,
            BoxType_MeterModular_1128 = 4,
            BoxType_Tool = 5,
            BoxType_FG2000 = 6,
            Logic = 7,
            Process = 8,
            Gather = 9,
            Check = 10,
        }

        /// <summary>
        /// Calibration step, sent as the CaliType byte; it picks the K/B table a reply is filed in.
        /// </summary>
        public enum StepADType : byte
        {
            CV_H = 1,
            CV_L = 2,
            DCV_H = 3,
            DCV_L = 4,
            CC_H = 5,
            CC_L = 6,
            DCC_H = 7,
            DCC_L = 8,
            TC_H = 9,
            TC_L = 10,
            TD_H = 11,
            TD_L = 12,
            电压清零AD = 13,
            电压清零DA = 14,
            逻辑定标电压清零AD = 15,
            逻辑定标电压清零DA = 16,
            电压零点AD = 17,
            电压零点DA = 18,
            电流清零AD = 19,
            电流清零DA = 20,
            逻辑定标电流清零AD = 21,
            逻辑定标电流清零DA = 22,
            电流零点AD = 23,
            电流零点DA = 24,
        }

        /// <summary>
        /// Device kind of the device-config packet (its Type byte); the codes of the box types.
        /// </summary>
        public enum DevKindType : byte
        {
            Dev_Type_XWJ = BoxType.BoxType_XWJ,
            Dev_Type_Vector1128 = BoxType.BoxType_MeterModular_1128,
            Dev_Type_Tool = BoxType.BoxType_Tool,
        }

        /// <summary>
        /// What a SetEffectiveFunc packet sets.
        /// </summary>
        public enum eSetToolInfo : byte
        {
            /// <summary>
            /// Language and function rights.
            /// </summary>
            ESetToolInfo_SetOptionalFunction = 1,

            /// <summary>
            /// The multimeter bound to the box.
            /// </summary>
            ESetToolInfo_BindDevice = 2,

            /// <summary>
            /// The borrower and the borrowing time.
            /// </summary>
            ESetToolInfo_BindDate = 3,
        }

        /// <summary>
        /// Which fixed information a GetFixInfo packet reads.
        /// </summary>
        public enum eGetFixInfo : byte
        {
            guid = 1,
            psn = 2,
            cpn = 3,
            deviceBind = 4,
            deviceBorrow = 5,
        }

        /// <summary>
        /// Shunt arrangement of a fixture, from the range-type byte of the connect reply.
        /// </summary>
        public enum eToolRangeType : byte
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
        /// Command of a pressure / temperature-offset packet, as the desktop program codes it.
        /// The library passes the code on, so it names no members.
        /// </summary>
        public enum GetOrSetPresureOrTemp : byte
        {
        }

        /// <summary>
        /// Temperature sensor type, as the box codes it.
        /// </summary>
        public enum AuxTempType : byte
        {
        }

        /// <summary>
        /// Sample rate code of the device config.
        /// </summary>
        public enum eSampRType : byte
        {
        }

        /// <summary>
        /// AD converter code of the connect reply.
        /// </summary>
        public enum eADtype : byte
        {
        }

        /// <summary>
        /// DA converter code of the connect reply.
        /// </summary>
        public enum eDAtype : byte
        {
        }

        /// <summary>
        /// Sampling code of the connect reply.
        /// </summary>
        public enum eSampleType : byte
        {
        }

        /// <summary>
        /// Discharge-voltage support byte of the connect reply ('S' = supported).
        /// </summary>
        public enum eIsAupportVolDischarge : byte
        {
        }
    }
}
