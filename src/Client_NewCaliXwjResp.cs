/*
 * Handles calibration responses from the lower-level device (下位机) that arrive wrapped in a
 * transmit-response packet. OnCailXwjResp checks the wrapper and its inner message buffer, reads
 * the command byte at index 2, and hands the packet to one handler per command. Each handler
 * decodes the same inner buffer into a typed response and records the outcome on the
 * CaliCmdReplyMsg: success, fail with the device's result code, or exception. Query handlers also
 * look up the CaliXwjBox keyed by DevType, DevID and XwjID, and write the decoded values into it.
 * They read RangeIndex and StepADType from the reply, so these must be set before the response
 * arrives. The connect handler builds VerStr and the base-info handler prepends to it, and the
 * segment handler loops over the ChlCount that base info stores, so the box's contents depend on
 * which responses came first.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Common;
using NetworkBase;

namespace Network
{
    /// <summary>
    /// 校正协议：下位机回应（处理校正协议响应）
    /// </summary>
    public partial class Client : OnLineEx
    {
        /// <summary>
        /// 处理校正协议响应
        /// </summary>
        /// <param name="pack"></param>
        /// <param name="reply"></param>
        private void OnCailXwjResp(CaliZWJPacket pack,Common.NewCali.CaliCmdReplyMsg reply)
        {
            // Any exception from the checks or from a handler without its own catch ends up in the
            // catch below, which marks the reply as an exception instead of letting the error
            // escape to the receive path.
            try
            {
                // Only the transmit-response form carries an inner device message, so any other
                // packet type casts to null and is rejected with an exception reply.
                CaliPacketZWJMsgTransmitResp respZwj = pack as CaliPacketZWJMsgTransmitResp;
                if (respZwj == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("{0}-{1}-{2} OnCailXwjResp respZwj null", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }

                byte[] pBuffer = respZwj.GetXwjMsgBuffer();
                // The length check is the only bound check before byte 2 is read here. The connect
                // and base-info handlers also index fixed offsets into this same buffer (up to 17
                // and 11) without checking its length themselves.
                if ( pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("{0}-{1}-{2} OnCailXwjResp pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // Byte 2 of the inner message is the command id, and zero is treated as an invalid
                // command.
                if (pBuffer[2] == 0)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("{0}-{1}-{2} OnCailXwjResp CmdID == 0", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // The id byte is cast straight to the enum. A byte with no matching case reaches
                // default, which only logs it in hex (for example 0x3C) and leaves the reply's
                // state unchanged.
                switch ((Common.NewCali.CaliEnum.CaliXwjPacketTypes)pBuffer[2])
                {
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJConnectResp:
                        this.OnCaliXwjConnectResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetCartonNoResp:
                        this.OnSetCartonNoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetBaseInfoResp:
                        this.OnGetBaseInfoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetVoltBaseInfoResp:
                        this.OnGetVoltBaseInfoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetVoltMaxMinLimitResp:
                        this.OnSetVoltMaxMinLimitResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetChgCurrBaseInfoResp:
                        this.OnGetChgCurrBaseInfoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetDisChgCurrBaseInfoResp:
                        this.OnGetDisChgCurrBaseInfoResp(respZwj, reply);//已实现.
                        break;

                    // The charge and discharge set-limit acknowledgements share one handler
                    // because only their result code is used.
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChgCurrMaxMinLimitResp:
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetDisChgCurrMaxMinLimitResp:
                        this.OnSetMaxMinAck(respZwj, reply);//已实现.
                        break;

                    // 校准段数
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetCaliSegmentResp:
                        this.OnGetCaliSegmentResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetCaliSegmentResp:
                        this.OnSetCaliSegmentResp(respZwj, reply);//已实现.
                        break;


                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetStepDataResp:
                        this.OnGetCaliXwjGetCaliDataResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetCaliDataResp:
                        this.OnSetCaliDataResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSaveCaliDataResp:
                        this.OnSetCaliBaseInfoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetCaliBaseInfoResp:
                        this.OnGetCaliBaseInfoResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetSampleInfoResp:
                        this.OnGetSampleInfoResp(respZwj, reply);//已实现.
                        break;
                        
                    // All four output-setting responses, constant and normal, for current and
                    // voltage, go to the same step-response handler.
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChStCurrResp://设置电流输出
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChStVoltResp://设置电压输出
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChCurrResp://设置电流输出
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChVoltResp://设置电压输出
                        this.OnSetStepResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetVoltCurrResp://获取电压电流采集
                        this.OnGetVoltCurrResp(respZwj, reply);//已实现.
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetChShutResp://通道开关机
                        this.OnSetChannelShutResp(respZwj, reply);
                        break;

                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetAuxChResp://获取辅助通道值
                        this.OnGetAucChannelValueResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetThermistorResp://获取温度电阻值
                        this.OnGetTemperatureValueResp(respZwj, reply);
                        break;
                        
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetTresistorTable:
                        this.OnCaliXwjSetTresistorTableResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJCheckOperaResult:
                        this.OnCheckOperaResultResp(respZwj, reply);
                        break;

                    // Start and end of calibration are handled alike; the handler is not told
                    // which of the two came in.
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJStartCali:
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJEndCali:
                        this.OnStartOrEndCaliResp(respZwj, reply);
                        break;
                        
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJInitEEPROM:
                        this.OnInitEEPROMResp(respZwj, reply);
                        break;
                        
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetValidRangeNum:
                        this.OnSetValidRangeNumResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetTempType:
                        this.OnSetCaliXwjSetTempTypeResp(respZwj, reply);
                        break;
                        
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetDevConfig: //设置其他功能-设备配置.
                        this.OnSetDevConfigResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetDevPsn:
                        throw new Exception("未实现CaliXWJSetDevPsnResp");
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetEffectiveFunc:
                        // Language and fixture info: an acknowledgement like the carton number.
                        this.OnSetCartonNoResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetFixInfo:
                        this.OnGetFixInfoResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJCtrlPower:
                        this.OnCtrlPowerResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXwjPeculiarFunction:
                        this.OnPeculiarFunctionResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_SetToolMode:
                        this.OnSetToolModeResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_SetToolOutPutVoltage:
                        this.OnSetToolOutPutVoltageResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJGetMeterValue:
                        this.OnGetMeterValueResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_GetResisValue:
                        this.OnGetResisValueResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_SetResisValue:
                        this.OnSetResisValueResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_SetGetPresureOrTemp:
                        this.OnSetGetPresureOrTemp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_GetStartZeroPoint:
                        this.OnGetStartZeroPointResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.Cali_SetToolRTInfo:
                        this.OnGetToolRTInfoResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJSetResetValue:
                        this.OnSetResetValueResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXWJCheckDevStatus:
                        this.OnCheckDevStatusResp(respZwj, reply);
                        break;
                    case Common.NewCali.CaliEnum.CaliXwjPacketTypes.CaliXwjUnSupResp:
                        this.OnCaliXwjUnSupResp(respZwj, reply);
                        break;
                    // An unknown id is logged through this.LogErr rather than Common.LogNC, and
                    // the reply is not marked.
                    default:
                        this.LogErr(string.Format("Unrecognize CaliXwjPacketTypes: 0x{0:X}", (int)pBuffer[2]));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors not caught inside a handler. Each handler shown below
                // catches its own exceptions and logs them with the device key.
                reply.SetRespException();
                Common.LogNC.LogErr("OnCailXwjResp Exception" + ex.ToString());
            }
        }

        /// <summary>
        /// The device said it does not support the command it was sent. This is reported as a fail,
        /// not an exception, so callers can tell a device refusal from a local decode or lookup
        /// error.
        /// </summary>
        private void OnCaliXwjUnSupResp(CaliPacketZWJMsgTransmitResp respZwj, Common.NewCali.CaliCmdReplyMsg reply)
        {
            reply.SetRespFail();
            Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 受控端对不支持的协议", reply.DevType, reply.DevID, reply.XwjID));
        }
        /// <summary>
        /// 【连接请求】请求（CaliXWJConnectResp）
        /// </summary>
        /// <param name="resp"></param>
        private void OnCaliXwjConnectResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            // Copies the connect response's identity fields into the box and builds the first part
            // of VerStr from raw bytes of the message.
            try
            {
                CaliXWJConnectResp respPack = new CaliXWJConnectResp();
                // Decode parses the inner message buffer into the typed fields read below; a
                // malformed buffer throws and is turned into an exception reply.
                respPack.Decode(resp.GetXwjMsgBuffer());

                // The box is found by the device key carried on the reply, not by anything in the
                // response. A response for an unknown box is reported as an exception and changes
                // nothing.
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                box.protocolVer = respPack.protocolVer;
                // XwjType set here decides below whether the chassis name is appended.
                // OnGetBaseInfoResp later overwrites it with the board type.
                box.XwjType = (Common.NewCali.CaliEnum.XwjTypes)respPack.ClientType;
                box.SoftwareDateTime = respPack.CaliDateTime;
                box.AD = (Common.NewCali.CaliEnum.ADTypes)respPack.ADtype;
                box.DA = (Common.NewCali.CaliEnum.DATypes)respPack.DAtype;

                // Range and sample types go through CaliEnum converters instead of plain casts, so
                // the device's byte codes are mapped rather than used as enum values directly.
                box.ToolOrRangType = Common.NewCali.CaliEnum.ConvertToolOrRangeTypes(respPack.RangeType);
                box.SampleType = Common.NewCali.CaliEnum.ConvertSampleTypes(respPack.SampleType);
                // Only the byte value of the character 'S' marks support for discharge voltage;
                // any other byte, including zero, gives false.
                box.IsSupportDischargeVolt = respPack.VolDischarge == (byte)'S';

                //【16进制格式说明】校正软件【3字节】+箱通道状态【3字节】+机箱类型名称【5字节】
                //校正软件【3字节】：年/月/日。
                //箱通道状态【3字节】：高/低/置位。
                //机箱类型名称【5字节】：ASCII码.
                string s = "";
                // The raw buffer is read again here because these bytes are formatted directly
                // rather than taken from the decoded packet.
                byte[] state = resp.GetXwjMsgBuffer();
                // Bytes 7 to 9 are each written as a decimal number of at least two digits, so a
                // byte of 5 gives "05".
                for (int i = 7; i < 10; i++)
                {
                    s = s + string.Format("{0:D2}", state[i]);//年月日.
                }
                s = s + "_";
                // Bytes 10 to 12 are formatted the same way. For example, bytes 1, 0 and 255 give
                // "010255", since values above 99 keep all three digits.
                for (int i = 10; i < 13; i++)
                {
                    s = s + string.Format("{0:D2}", state[i]);//HIGHT LOW STATUS.
                }
                // Only a main device appends the five name bytes. Each byte becomes one char
                // through Convert.ToChar, giving a string shaped like "xxxxxx_yyyyyy_NAME5"; other
                // device types stop after the status part.
                if (box.XwjType == Common.NewCali.CaliEnum.XwjTypes.MainXwj)
                {
                    s = s + "_";
                    for (int i = 13; i < 18; i++)
                    {
                        s = s + string.Format("{0}", Convert.ToChar(state[i]));//name.
                    }
                }
                // VerStr is assigned rather than appended, so a repeated connect response replaces
                // the whole string, including any prefix added by the base-info handler.
                box.VerStr = s;

                reply.SetRespSuccess();
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 联机消息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【设置从机箱号】请求（CaliXWJSetCartonNoResp）
        private void OnSetCartonNoResp(CaliPacketZWJMsgTransmitResp respZwj, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                // The SetEffectiveFunc acknowledgement is routed here too, so this decoder must
                // fit both responses.
                CaliSetCartonNoResp respPack = new CaliSetCartonNoResp();
                respPack.Decode(respZwj.GetXwjMsgBuffer());

                // The reply takes the success flag together with the device's raw result code, so
                // a failure keeps the code for the caller to read.
                reply.SetReplyType(respPack.IsSuccess(), respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 设置箱号回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【获得基本信息】请求（CaliXWJGetBaseInfoResp）
        private void OnGetBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetBaseInfoResp respPack = new CaliXWJGetBaseInfoResp();
                respPack.Decode(respZwj.GetXwjMsgBuffer());
                // A failed query returns before the box lookup, so the box keeps its previous
                // values and a missing box is not reported.
                if (!respPack.IsSuccess())
                {
                    reply.SetReplyType(false, respPack.Result);
                    return;
                }
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                box.XwjType = (Common.NewCali.CaliEnum.XwjTypes)respPack.BoardType;
                // BoardNo is stored as the box index, and the following loop runs over the channel
                // count taken from the same response.
                box.XwjIndex = respPack.BoardNo;
                box.ChlCount = respPack.LogicChannelNum;
                // LookForCaliChl is called for each channel index from 0 to ChlCount - 1. Its
                // return value is discarded, so the call matters only for its effect on the box;
                // with a count of zero nothing is called.
                for (int i = 0; i < box.ChlCount; i++)
                {
                    this.LookForCaliChl(box, i);
                }

                // BitConverter reads the first four bytes in the machine's byte order, which is
                // little-endian on common hardware.
                box.SoftwareVer = BitConverter.ToUInt32(respPack.SoftWareVer, 0);
                box.MaxSampleFrequency = BitConverter.ToUInt32(respPack.MaxSampleRate, 0);
                // A new list replaces the previous supported step types, so a repeated query does
                // not accumulate duplicates.
                box.ListSupportStepType = new List<byte>();
                box.ListSupportStepType.AddRange(respPack.SupportStepType);

                box.VoltRangeNum = respPack.VoltRangeNum;
                box.CurrRangeNum = respPack.CurrRangeNum;

                string s = "";
                byte[] state = respZwj.GetXwjMsgBuffer();
                // The prefix is "M" for a main device and "A" for any other type, including a sub
                // device.
                if (box.XwjType == Common.NewCali.CaliEnum.XwjTypes.MainXwj)
                {
                    s = s + "M";
                }
                else
                {
                    s = s + "A";
                }
                // Bytes 8 to 11 are written in reverse as two-digit hex. For example, bytes 04 03
                // 02 01 give "01020304", and a main device's VerStr becomes "M01020304_" plus the
                // connect-time string.
                for (int i = 11; i >= 8; i--)
                {
                    s = s + string.Format("{0:X2}", state[i]);
                }
                // The result is prepended to whatever VerStr holds, so its final form depends on
                // the connect response having been handled first and on how many times this
                // response has been processed.
                box.VerStr = s + "_" + box.VerStr;
                
                reply.SetReplyType(true, respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 获取基本信息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【获得电压基本信息】请求（CaliXWJGetVoltBaseInfoResp）
        private void OnGetVoltBaseInfoResp(CaliPacketZWJMsgTransmitResp respZwj, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetVoltBaseInfoResp respPack = new CaliXWJGetVoltBaseInfoResp();
                respPack.Decode(respZwj.GetXwjMsgBuffer());
                if (!respPack.IsSuccess())
                {
                    reply.SetReplyType(false, respPack.Result);
                    return;
                }
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // The voltage range holder is created on first use, so the first range query for a
                // box allocates it and later queries fill further slots.
                if (box.VoltRange == null)
                {
                    box.VoltRange = new Common.NewCali.CaliVoltRange();
                }
                // RangeIndex comes from the request's reply object and selects which range slot
                // receives the limits. Upper and lower are converted to base units through
                // SystemUnit with the Volt unit; precision is stored unconverted.
                box.VoltRange.SetUpper(reply.RangeIndex, Common.SystemUnit.ToBaseValue(respPack.maxLimit, Common.Unit.UnitIndex.Volt));
                box.VoltRange.SetLower(reply.RangeIndex, Common.SystemUnit.ToBaseValue(respPack.minLimit, Common.Unit.UnitIndex.Volt));
                box.VoltRange.SetPrecision(reply.RangeIndex, respPack.precision);

                reply.SetReplyType(true, respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 获取电压基本信息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【设置电压输出上下限（指定量程）】请求（CaliXWJSetVoltMaxMinLimitResp）
        private void OnSetVoltMaxMinLimitResp(CaliPacketZWJMsgTransmitResp respZwj, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetVoltMaxMinLimitResp respPack = new CaliXWJSetVoltMaxMinLimitResp();
                respPack.Decode(respZwj.GetXwjMsgBuffer());

                reply.SetReplyType(respPack.IsSuccess(), respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 设置电压输出上下限（指定量程）回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【获得充电电流基本信息（指定量程）】请求（CaliXWJGetChgCurrBaseInfoResp）
        private void OnGetChgCurrBaseInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetChgCurrBaseInfoResp respPack = new CaliXWJGetChgCurrBaseInfoResp();
                respPack.Decode(resp.GetXwjMsgBuffer());
                if (!respPack.IsSuccess())
                {
                    reply.SetReplyType(false, respPack.Result);
                    return;
                }
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                if (box.CurrRange == null)
                {
                    box.CurrRange = new Common.NewCali.CaliCurrRange();
                }
                // Current limits first pass through Unit.GetCurrRange and then are converted to
                // base units; precision is again stored as received.
                box.CurrRange.SetChargeUpper(reply.RangeIndex, Common.SystemUnit.ToBaseValue(Common.Unit.GetCurrRange(respPack.maxLimit), Common.Unit.UnitIndex.Current));
                // Charge and discharge limits are kept in separate setters of the same
                // CaliCurrRange, so both queries may share one holder created by whichever runs
                // first.
                box.CurrRange.SetChargeLower(reply.RangeIndex, Common.SystemUnit.ToBaseValue(Common.Unit.GetCurrRange(respPack.minLimit), Common.Unit.UnitIndex.Current));
                box.CurrRange.SetChargePrecision(reply.RangeIndex, respPack.precision);
                
                reply.SetReplyType(true, respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 获取充电电流基本信息（指定量程）回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【获得放电电流基本信息（指定量程）】请求（CaliXWJGetDisChgCurrBaseInfoResp）
        private void OnGetDisChgCurrBaseInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetDisChgCurrBaseInfoResp respPack = new CaliXWJGetDisChgCurrBaseInfoResp();
                respPack.Decode(resp.GetXwjMsgBuffer());
                if (!respPack.IsSuccess())
                {
                    reply.SetReplyType(false, respPack.Result);
                    return;
                }
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                if (box.CurrRange == null)
                {
                    box.CurrRange = new Common.NewCali.CaliCurrRange();
                }
                // The same holder as the charge case is reused, so this handler fills only the
                // discharge side of the slot chosen by RangeIndex.
                box.CurrRange.SetDischargeUpper(reply.RangeIndex, Common.SystemUnit.ToBaseValue(Common.Unit.GetCurrRange(respPack.maxLimit), Common.Unit.UnitIndex.Current));
                box.CurrRange.SetDischargeLower(reply.RangeIndex, Common.SystemUnit.ToBaseValue(Common.Unit.GetCurrRange(respPack.minLimit), Common.Unit.UnitIndex.Current));
                box.CurrRange.SetDischargePrecision(reply.RangeIndex, respPack.precision);
                
                reply.SetReplyType(true, respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 获取放电电流基本信息（指定量程）回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 【设置充电电流/放电电流上下限（指定量程）】请求（CaliXWJSetChgCurrMaxMinLimitResp/CaliXWJSetDisChgCurrMaxMinLimitResp）
        /// </summary>
        /// <param name="resp"></param>
        private void OnSetMaxMinAck(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                // The acknowledgement is decoded with the voltage set-limit packet type and only
                // its success flag and result code are read.
                CaliXWJSetVoltMaxMinLimitResp respPack = new CaliXWJSetVoltMaxMinLimitResp();
                respPack.Decode(resp.GetXwjMsgBuffer());

                reply.SetReplyType(respPack.IsSuccess(), respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 设置充/放电电流上下限（指定量程）回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【获取校准段数】请求（CaliXWJGetCaliSegmentResp）
        private void OnGetCaliSegmentResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetCaliSegmentResp respPack = new CaliXWJGetCaliSegmentResp();
                respPack.Decode(resp.GetXwjMsgBuffer());
                if (!respPack.IsSuccess())
                {
                    reply.SetReplyType(false, respPack.Result);
                    return;
                }
                Common.NewCali.CaliXwjBox box = this.LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    Common.LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // StepADType is taken from the reply, not from the response, so the value set when
                // the request was made decides which segment table is written.
                Common.NewCali.CaliEnum.StepADTypes stepADType = reply.StepADType;
                // Segment counts are stored only for main and sub devices. For any other type the
                // loop is skipped but the reply is still marked successful.
                if (box.XwjType == Common.NewCali.CaliEnum.XwjTypes.MainXwj || box.XwjType == Common.NewCali.CaliEnum.XwjTypes.SubXwj)
                {
                    // Every channel of the box gets the same segment count for this range, and the
                    // loop relies on ChlCount set by an earlier base-info response; with a count
                    // of zero nothing is stored.
                    for (int i = 0; i < box.ChlCount; i++)
                    {
                        // Channels are numbered from 1 here, so index 0 writes channel 1, whereas
                        // the base-info handler passes 0-based indexes to LookForCaliChl.
                        int chl = i + 1;

                        switch (stepADType)
                        {
                            case Common.NewCali.CaliEnum.StepADTypes.VoltIn:
                            case Common.NewCali.CaliEnum.StepADTypes.VoltOut:
                                box.SetChlVoltSeg(chl, reply.RangeIndex, respPack.CaliSegment);
                                break;
                            case Common.NewCali.CaliEnum.StepADTypes.CurrChgIn:
                            case Common.NewCali.CaliEnum.StepADTypes.CurrDisChgIn:
                            case Common.NewCali.CaliEnum.StepADTypes.CurrChgOut:
                            case Common.NewCali.CaliEnum.StepADTypes.CurrDisChgOut:
                            case Common.NewCali.CaliEnum.StepADTypes.CurrChgInCaliSource:
                            case Common.NewCali.CaliEnum.StepADTypes.CurrDisChgInCaliSource:
                                box.SetChlCurrSeg(chl, reply.RangeIndex, respPack.CaliSegment);
                                break;
                            // Resistance output, temperature-resistance input and the two 01v
                            // types use the voltage segment table, like the voltage types.
                            case Common.NewCali.CaliEnum.StepADTypes.ResOut:
                            case Common.NewCali.CaliEnum.StepADTypes.TempResIn:
                            case Common.NewCali.CaliEnum.StepADTypes.Out01v:
                            case Common.NewCali.CaliEnum.StepADTypes.dnIN01v:
                                box.SetChlVoltSeg(chl, reply.RangeIndex, respPack.CaliSegment);
                                break;                              
                            // Any other AD type stores nothing, yet the reply below still reports
                            // success.
                            default:
                                break;
                        }

                    }
                }
                reply.SetReplyType(true, respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 获取校准段数回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        //【设置当前量程档位通道校准段数】请求（CaliXWJSetCaliSegmentResp）
        private void OnSetCaliSegmentResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetCaliSegmentResp respPack = new CaliXWJSetCaliSegmentResp();
                respPack.Decode(resp.GetXwjMsgBuffer());
                // Only the device's success flag and result code are kept; the segment count
                // cached on the box is not updated here.
                reply.SetReplyType(respPack.IsSuccess(), respPack.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                Common.LogNC.LogErr(string.Format("{0}-{1}-{2} 设置当前量程档位通道校准段数回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }
    }
}
