/*
 * Converts replies from the lower-level calibration unit into results on the CaliCmdReplyMsg that
 * issued the request, covering calibration data, base info, steps, sampling, temperature, device
 * configuration and fixed identity info. Every handler decodes the buffer from GetXwjMsgBuffer
 * into its own response type and reports IsSuccess and Result through SetReplyType. Handlers that
 * only acknowledge stop there; the rest either copy measured values into the reply, converted with
 * SystemUnit.ToBaseValue, or update the CaliXwjBox found by device type, device id and unit id. A
 * failed result returns early without touching the box, while a missing box or any exception marks
 * the reply with SetRespException and logs the three ids.
 */
using System;
using NetworkBase;
using System.Text;
using Common;
using Common.NewCali;

namespace Network
{
    /// <summary>
    /// <c>Client_CaliXwjSetCaliInfo</c> 校准下位机信息的功能函数
    /// </summary>
    public partial class Client
    {
        /// <summary>
        /// 响应设置当前量程档位通道校准数据
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetCaliDataResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetCaliDataResp cali = new CaliXWJSetCaliDataResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Acknowledgement only: the unit's success flag and result code pass straight
                // through and no cached box data changes.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 设置当前量程档位通道校准数据回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置下位机校准信息
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetCaliBaseInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetCaliBaseInfoResp cali = new CaliXWJSetCaliBaseInfoResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Writing base info does not refresh the box's cached CaliTime or CaliPerson;
                // those fields change only when a read reply is handled by OnGetCaliBaseInfoResp.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 设置校准信息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应获取下位机校准信息
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetCaliBaseInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetCaliBaseInfoResp cali = new CaliXWJGetCaliBaseInfoResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // On failure the box keeps its previous base info.
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }

                //若下位机在线，修改相应的状态
                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                // The unit answered but no box is held for these ids, so the reply is marked as an
                // exception and the miss is logged.
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // The calibration date, both software versions and the change count are copied as
                // decoded, with no unit conversion.
                box.CaliTime = cali.CaliDateTime;
                box.CaliSoftVer = cali.CaliSoftVer;
                box.ToolSoftVer = cali.CaliToolSoftVer;
                // The name bytes are decoded with the system default code page and every NUL
                // character is removed, so a zero-padded fixed-length field becomes a plain
                // string, e.g. the bytes for AB followed by zeros give AB.
                box.CaliPerson = Encoding.Default.GetString(cali.CaliPersion).Replace("\0", "");

                //eeprom中无校准人信息
                if(resp.GetXwjMsgBuffer()[5] == 0)
                {
                    // When byte 5 of the raw reply buffer is zero, the decoded name is replaced by
                    // UNKNOWN; this test reads the raw buffer again rather than the decoded
                    // object, and a buffer shorter than six bytes throws into the catch below.
                    box.CaliPerson = "UNKNOWN";
                }

                // The change count is cast to int before being stored on the box.
                box.ChangeCountKB = (int)cali.kbChangeTime;

                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2}  获取校准信息回应异常：{3}",reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置工步
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetStepResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetStepCVResp cali = new CaliXWJSetStepCVResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // The step reply is parsed with the CV step response type, and only its success
                // flag and result code are used.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 设置工步回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应获取通道采样信息
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetSampleInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetSampleInfoResp cali = new CaliXWJGetSampleInfoResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // A failed reply leaves the reply's VoltValue and CurrValue as they were.
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }
                // Voltage is converted with the ToBaseValue overload that takes no unit index, and
                // current with Idx_Current, so both readings reach the caller in base units.
                reply.VoltValue = SystemUnit.ToBaseValue((int)cali.VolValue);
                reply.CurrValue = SystemUnit.ToBaseValue((int)cali.CurValue, Unit.UnitIndex.Idx_Current);
                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 获取通道采样信息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应获取通道校准原始电压或电流值
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetVoltCurrResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetVoltCurrResp cali = new CaliXWJGetVoltCurrResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }
                // Same conversion as the sample-info reply, with the current read from this
                // response type's CurrValue field.
                reply.VoltValue = SystemUnit.ToBaseValue((int)cali.VolValue);
                reply.CurrValue = SystemUnit.ToBaseValue((int)cali.CurrValue, Unit.UnitIndex.Idx_Current);
                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2}  获取通道校准原始电压或电流值回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置通道关闭命令
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetChannelShutResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetChannelShutResp cali = new CaliXWJSetChannelShutResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Acknowledgement only; the channel state on the box is not changed here.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 设置通道关闭命令回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应获取辅助通道值
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetAucChannelValueResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetAucChannelValueResp cali = new CaliXWJGetAucChannelValueResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }
                // Only the voltage is converted to base units; the temperature is copied as
                // decoded.
                reply.VoltValue = SystemUnit.ToBaseValue((int)cali.VolValue);
                reply.TempValue = cali.TempValue;
                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 获取辅助通道电压温度值回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应获取温度基本信息
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetTemperatureValueResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetTemperatureValueResp cali = new CaliXWJGetTemperatureValueResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }
                //若下位机在线，修改相应的状态
                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                // No box for these ids: reported as an exception, and the temperature data is
                // dropped.
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // TempRange is created on first use so the setters below always have a target.
                if (box.TempRange == null)
                {
                    box.TempRange = new CaliTempRange();
                }
                // Both limits are converted with Idx_Temperature before being stored, while the
                // precision is kept as its raw integer and the sensor type is cast straight to
                // TempComponentTypes, so a raw value with no named member is kept as an unnamed
                // enum value.
                box.TempRange.SetUpper(SystemUnit.ToBaseValue((int)cali.MaxTemperatureLimit, Unit.UnitIndex.Idx_Temperature));
                box.TempRange.SetLower(SystemUnit.ToBaseValue((int)cali.MinTemperatureLimit, Unit.UnitIndex.Idx_Temperature));
                box.TempRange.SetPrecision((int)cali.TemperaturePrecision);
                box.TempRange.TempType = (CaliEnum.TempComponentTypes)cali.TemperatureType;

                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 获取温度基本信息回应异常：{3}",reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置热电偶、热敏电阻对照表
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnCaliXwjSetTresistorTableResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetTresistorTableResp cali = new CaliXWJSetTresistorTableResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Acknowledgement only; the table contents are not cached on the box.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 设置热电偶、热敏电阻对照表回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应查询设置操作结果
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnCheckOperaResultResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJCheckOperaResultResp cali = new CaliXWJCheckOperaResultResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Only the decoded success flag and result code reach the reply.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 查询设置操作结果回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应通知下位机开始或停止校准
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnStartOrEndCaliResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                // Start and stop replies share one response type, so both are decoded the same
                // way.
                CaliXWJBeginCaliResp cali = new CaliXWJBeginCaliResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 开始或停止校准回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应通知模块初始化NVRAM
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnInitEEPROMResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                // The NVRAM initialisation reply is parsed with CaliSetCartonNoResp, and its
                // success flag and result code are all that is used.
                CaliSetCartonNoResp cali = new CaliSetCartonNoResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 通知初始NVRAM中的内容回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置有效量程数
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetValidRangeNumResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetValidRangeNumResp cali = new CaliXWJSetValidRangeNumResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Acknowledgement only; the box's range data is not changed here.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 设置有效量程数回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置温度类型
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetCaliXwjSetTempTypeResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetTempTypeResp cali = new CaliXWJSetTempTypeResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // Does not update box.TempRange.TempType; within this code that field is written
                // only from OnGetTemperatureValueResp.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 设置温度类型回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应设置下位机配置信息回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnSetDevConfigResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetDevConfigResp cali = new CaliXWJSetDevConfigResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                if (!cali.IsSuccess())
                {
                    // On failure nothing on the box changes, including any multimeter data.
                    reply.SetReplyType(false, cali.Result);
                    return;
                }
                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // Multimeter fields are copied only when readOrSet is 0 and the box is an Xwj_V7
                // unit; any other combination leaves XwjMultimeter and SplitFlow untouched.
                if (cali.readOrSet == 0)
                {
                    if (box.XwjType == CaliEnum.XwjTypes.Xwj_V7)
                    {
                        if (box.XwjMultimeter == null)
                        {
                            // Created on first use so the field assignments below always have a
                            // target.
                            box.XwjMultimeter = new Common.NewCali.XwjMultimeterInfo();
                        }
                        box.XwjMultimeter.MeterVoltRange = cali.MultimeterVoltRange;
                        box.XwjMultimeter.MeterVoltPrecision = cali.MultimeterVoltPrecision;
                        box.XwjMultimeter.MeterCurrRange = cali.MultimeterCurrRange;
                        box.XwjMultimeter.MeterCurrPrecision = cali.MultimeterCurrPrecision;
                        
                        // The shunt resistance is stored as SplitFlow.
                        box.SplitFlow = SystemUnit.ToBaseValue(cali.ResistanceValue, Unit.UnitIndex.Unit_Resistance);
                        box.XwjMultimeter.MeterSampleType = cali.XWJSampleType;
                    }
                }
                // This block runs whatever readOrSet holds. Local units store their channel counts
                // in ChlCount and DesignChlNum, local tools in ToolLogicChlNum and
                // ToolDesignChlNum, and remote and V7 units get no sample rate or channel data
                // from this reply.
                if (box.XwjType == CaliEnum.XwjTypes.Local_Xwj)
                {
                    // SampleRate is cast straight from the raw value to SampRateTypes, and
                    // LogicStart to int.
                    box.SampleRate = (Common.NewCali.CaliEnum.SampRateTypes)cali.SampleRate;
                    box.DvSupport = cali.CVDSupport;
                    box.LogicStart = (int)cali.LogicStart;
                    box.ChlCount = cali.LogicChlNum;
                    box.DesignChlNum = cali.DesignChlNum;

                }
                else if (box.XwjType == CaliEnum.XwjTypes.Local_Tool)
                {
                    box.SampleRate = (Common.NewCali.CaliEnum.SampRateTypes)cali.SampleRate;
                    box.DvSupport = cali.CVDSupport;
                    box.LogicStart = (int)cali.LogicStart;
                    box.ToolLogicChlNum = cali.ToolLogicChlNum;
                    box.ToolDesignChlNum = cali.ToolDesignChlNum;
                }

                // Success is reported only after the box fields above have been stored.
                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 配置下位机回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        /// <summary>
        /// 响应下位机获取固定信息
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetFixInfoResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetFixInfoResp cali = new CaliXWJGetFixInfoResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }

                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                // No box for these ids: reported as an exception, and the decoded identity data is
                // dropped.
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // FixedInfo is created once and then reused, so each reply fills only its own
                // group of fields and groups filled by earlier replies stay in place.
                if (box.FixedInfo == null)
                {
                    box.FixedInfo = new Common.NewCali.XwjFixedInfo();
                }
                // The raw infoType picks which group is filled; a value that matches none of the
                // five cases changes nothing, yet the reply is still marked successful.
                switch ((CaliEnum.GetXwjFixInfoTypes)cali.infoType)
                {
                    case CaliEnum.GetXwjFixInfoTypes.SN_READ:
                        box.FixedInfo.Guid = cali.GuidCode;
                        box.FixedInfo.GuidDate = cali.GUIDDate;
                        break;
                    case CaliEnum.GetXwjFixInfoTypes.PSN_CHECK:
                        box.FixedInfo.Psn = cali.PSN;
                        box.FixedInfo.PsnDate = cali.PSNDate;
                        box.FixedInfo.EfectiveDate = cali.efectiveDate;
                        box.FixedInfo.Never = cali.Never;
                        box.FixedInfo.FuncSet = cali.funcSet;
                        break;
                    case CaliEnum.GetXwjFixInfoTypes.CPN_READ:
                        box.FixedInfo.Cpn = cali.CPN;
                        box.FixedInfo.CpnDate = cali.CPN_PSN_Date;
                        box.FixedInfo.FirstCaliTime = cali.firstCaliTime;
                        break;
                    case CaliEnum.GetXwjFixInfoTypes.BindMultimeterSn:
                        box.FixedInfo.BindMultimeterSn = cali.BindMutiMeterSn;
                        box.FixedInfo.BindMultimeterDate = cali.BindTime;
                        break;
                    case CaliEnum.GetXwjFixInfoTypes.Borrow_Name:
                        // The borrower name is decoded with the system default code page and
                        // stripped of NUL characters, in the same way as the calibrator name in
                        // OnGetCaliBaseInfoResp.
                        box.FixedInfo.Borrower = Encoding.Default.GetString(cali.BorrowPerson).Replace("\0", "");
                        box.FixedInfo.BorrowTime = cali.BorrowTime;
                        break;
                }

                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 获取固定信息回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }
    }
}
