/*
 * Creates empty calibration packet objects by type for two protocol layers: ZWJ frames and the XWJ
 * commands they carry. CreateXWJPrtclMsg checks the board and channel addresses, obtains an
 * instance from NewXwjPacket, and stamps it with the command id, board and channel, ready to fill
 * and encode. CreatePackageInfo only creates the object. Both return null for a type they do not
 * list, so every caller must check the result before use.
 */
using System;
using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Maps a calibration packet type to its class. Each type has one class that carries the
    /// request's fields and the reply's: the reply class where there is one (it extends the
    /// request class), else the request class, so a sender fills the request and the stand-in
    /// server decodes it, fills the reply fields and sends it back with the same type.
    /// </summary>
    public static class CaliPacketFactory
    {
        /// <summary>
        /// A new ZWJ frame of the type; null for an unknown type.
        /// </summary>
        public static CaliZWJPacket CreatePackageInfo(CailEnum.CaliPacketZWJType type)
        {
            // Only four frame types are known, and each maps to its reply class, so one object
            // serves both directions.
            switch (type)
            {
                case CailEnum.CaliPacketZWJType.zwjtpMsgTransmit:
                    return new CaliPacketZWJMsgTransmitResp();
                case CailEnum.CaliPacketZWJType.zwjtpCaliWorkCheck:
                    return new CaliPacketZWJCheckWorkResp();
                case CailEnum.CaliPacketZWJType.zwjtpOccupyCheck:
                    return new CaliPacketZWJCheckOccupyResp();
                case CailEnum.CaliPacketZWJType.zwjtpOccupyCfg:
                    return new CaliPacketZWJOccupyResp();
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new XWJ packet of the type for a box and channel (both 0-based); null for a type
        /// nothing sends.
        /// </summary>
        public static CaliXWJPacket CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType type, int box0, int chl0 = 0)
        {
            // Each address travels as one byte. Out-of-range values throw rather than wrap; for
            // example, 256 would otherwise become 0 after the cast.
            if (box0 < 0 || box0 > byte.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(box0), box0, "boxes count from 1");
            }
            if (chl0 < 0 || chl0 > byte.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(chl0), chl0, "channels count from 1");
            }
            // Validation runs first, so a bad address throws even for a type that would return
            // null.
            CaliXWJPacket packet = NewXwjPacket(type);
            if (packet == null)
            {
                // An unknown type gets no fields stamped; the caller receives null.
                return null;
            }
            // The command id sent is the enum member's numeric value cast to one byte, so the enum
            // values serve as the wire ids.
            packet.XwjCmdID = (byte)type;
            packet.BoardAddr = (byte)box0;
            packet.ChannelAddr = (byte)chl0;
            return packet;
        }

        /// <summary>
        /// Returns only the bare instance; the command id, board and channel are left for
        /// CreateXWJPrtclMsg to set.
        /// </summary>
        private static CaliXWJPacket NewXwjPacket(CailEnum.CaliXWJPacketType type)
        {
            switch (type)
            {
                case CailEnum.CaliXWJPacketType.ptConnect:
                    return new CaliXWJConnectResp();
                case CailEnum.CaliXWJPacketType.ptSetCartonNo:
                    return new CaliSetCartonNoResp();
                case CailEnum.CaliXWJPacketType.ptGetBasInfo:
                    return new CaliXWJGetBaseInfoResp();
                case CailEnum.CaliXWJPacketType.ptGetVoltBasInfo:
                    return new CaliXWJGetVoltBaseInfoResp();
                case CailEnum.CaliXWJPacketType.ptSetVoltMaxMinLimit:
                    return new CaliXWJSetVoltMaxMinLimitResp();
                case CailEnum.CaliXWJPacketType.GetChgCurrBaseInfoResp:
                    return new CaliXWJGetChgCurrBaseInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_DISCHGCURR_BASEINFO:
                    return new CaliXWJGetDisChgCurrBaseInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT:
                    return new CaliXWJSetChgCurrMaxMinLimit();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT:
                    return new CaliXWJSetDisChgCurrMaxMinLimit();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SEGMENT:
                    return new CaliXWJGetCaliSegmentResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_SEGMENT:
                    return new CaliXWJSetCaliSegmentResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_DATA:
                    return new CaliXWJGetCaliDataResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_DATA:
                    return new CaliXWJSetCaliDataResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_BASEINFO:
                    return new CaliXWJSetCaliBaseInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_BASEINFO:
                    return new CaliXWJGetCaliBaseInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SAMPLE_INFO:
                    return new CaliXWJGetSampleInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CV:
                    return new CaliXWJSetStepCVResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DV:
                    return new CaliXWJSetStepDV();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CC:
                    return new CaliXWJSetStepCC();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DC:
                    return new CaliXWJSetStepDC();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_VOLT_CURR:
                    return new CaliXWJGetVoltCurrResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHNL_SHUT:
                    return new CaliXWJSetChannelShutResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_CHNL_VALUE:
                    return new CaliXWJGetAucChannelValueResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_TPRTURE_RESIST:
                    return new CaliXWJGetTemperatureValueResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TPRTURE_RESIST:
                    return new CaliXWJSetTresistorTableResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_CHECK_OPERA_RESULT:
                    return new CaliXWJCheckOperaResultResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_BEGIN_CALI:
                // Begin and end share one class; after creation only XwjCmdID, set from the type,
                // tells them apart.
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_END_CALI:
                    return new CaliXWJBeginCaliResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_INIT_EEPROM:
                    // The EEPROM command uses the base packet built with its type byte, so it
                    // carries no command-specific fields.
                    return new CaliXWJPacket((byte)type);
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_VALID_RANGE_NUM:
                    return new CaliXWJSetValidRangeNumResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TEMP_TYPE:
                    return new CaliXWJSetTempTypeResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SET_DEVICE_INFO:
                    return new CaliXWJSetDevConfigResp();
                case CailEnum.CaliXWJPacketType.ECaliXWJPacketType_SetEffectiveFunc:
                    return new CaliXWJSetEffectiveFunc();
                case CailEnum.CaliXWJPacketType.ECaliXWJPacketType_GetFixInfo:
                    return new CaliXWJGetFixInfoResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_CTRL_POWER:
                    return new CaliXWJCtrlPowerResp();
                case CailEnum.CaliXWJPacketType.PeculiarFunction:
                    return new CaliXWJPeculiarFunctionResp();
                case CailEnum.CaliXWJPacketType.SetToolMode:
                    return new CaliXWJSetToolModeResp();
                case CailEnum.CaliXWJPacketType.SetToolOutPutVoltage:
                    return new CaliXWJSetToolOutPutVoltageResp();
                case CailEnum.CaliXWJPacketType.GetMeterValue:
                    return new CaliXWJGetMeterValueResp();
                case CailEnum.CaliXWJPacketType.CaliGetResisValueReq:
                    return new CaliXWJGetResisValueResp();
                case CailEnum.CaliXWJPacketType.CaliSetResisValueReq:
                    return new CaliXWJSetResisValueResp();
                case CailEnum.CaliXWJPacketType.PresureOrTempSet:
                    return new CaliXWJPresureOrTempSetResp();
                case CailEnum.CaliXWJPacketType.PRTCL_CALI_START_ZERO_POINT:
                    return new CaliXWJGetStartZeroPointResp();
                case CailEnum.CaliXWJPacketType.GetToolRT:
                    return new CaliXWJGetToolRTInfoResp();
                case CailEnum.CaliXWJPacketType.SetResetValue:
                    return new CaliXWJSetResetValueResp();
                case CailEnum.CaliXWJPacketType.CheckDevStatus:
                    return new CaliXWJCheckDevStatusResp();
                // Any type not listed yields null, which CreateXWJPrtclMsg passes on to its
                // caller.
                default:
                    return null;
            }
        }
    }
}
