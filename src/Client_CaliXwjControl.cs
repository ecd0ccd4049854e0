/*
 * Turns replies from the lower-level calibration unit into results on a CaliCmdReplyMsg, for
 * power-port control and for the special-function query. Each handler builds a response object,
 * decodes the raw buffer taken from the transmit response, and reports the success flag and result
 * code through SetReplyType. The special-function handler also finds the unit's CaliXwjBox by
 * device type, device id and unit id and stores the reported capability flags on it, where later
 * code can read them. Any exception during decoding or updating marks the reply with
 * SetRespException and logs the three ids with the exception text.
 */
using System;
using System.Net.Sockets;
using NetworkBase;
using Common;
using Common.NewCali;

namespace Network
{
    /// <summary>
    /// <c>Client_CaliXwjControl</c> 校准下位机控制的功能函数
    /// </summary>
    public partial class Client
    {
        // <summary>
        // 响应压床取电口控制
        // </summary>
        // <param name="resp"></param>
        // <param name="reply"></param>
        private void OnCtrlPowerResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJCtrlPowerResp cali = new CaliXWJCtrlPowerResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // The decoded success flag and result code go straight to the reply, and no box
                // state changes for this command.
                reply.SetReplyType(cali.IsSuccess(), cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 压床取电口控制回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }

        // <summary>
        // 响应设置-获取下位机特殊功能
        // </summary>
        // <param name="resp"></param>
        // <param name="reply"></param>
        private void OnPeculiarFunctionResp(CaliPacketZWJMsgTransmitResp resp, Common.NewCali.CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJPeculiarFunctionResp cali = new CaliXWJPeculiarFunctionResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // A failed reply returns here, so the box keeps whatever special-function flags it
                // held before.
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }

                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                // The unit answered but no matching box is held locally, so the reply is marked as
                // an exception instead of carrying the unit's result code.
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }

                // Created on first use so the assignments below always have a target.
                if (box.SpecialFun == null)
                    box.SpecialFun = new Common.NewCali.XwjSpecialFun();

                // Remote units report only three flags and the rest of SpecialFun keeps its
                // earlier values; every other unit type takes the full set of thirteen flags.
                if(box.XwjType == Common.NewCali.CaliEnum.XwjTypes.Remote_Xwj)
                {
                    box.SpecialFun.IsCompatibilityHighPrecVer24 = cali.HighPrecision_24_CompatibilityPrecision;
                    box.SpecialFun.EEStatus = cali.EEStatus;
                    box.SpecialFun.IsSupportEECheck = cali.SupportEECheck;
                }
                else
                {
                    box.SpecialFun.IsHighPrecVer16 = cali.HighPrecision;
                    box.SpecialFun.IsMutiChlTool = cali.MutiChlTool;
                    box.SpecialFun.IsSupportSpecPower = cali.SpecVoltSource;
                    box.SpecialFun.IsHighPrecVer24 = cali.HighPrecision_24;
                    box.SpecialFun.IsDVCopyCV = cali.DVCopyCV;
                    box.SpecialFun.IsDCCopyCC = cali.DCCopyCC;
                    box.SpecialFun.IsReducedXwjDateContent = cali.ReducedXwjDateContent;
                    box.SpecialFun.IsCompatibilityHighPrecVer24 = cali.HighPrecision_24_CompatibilityPrecision;
                    box.SpecialFun.IsSupportReverseCaliVolt = cali.SupportReverseCalibration;
                    box.SpecialFun.ReverseStatus = cali.ReverseCalibrationStatus;
                    box.SpecialFun.EEStatus = cali.EEStatus;
                    box.SpecialFun.IsSupportEECheck = cali.SupportEECheck;
                    box.SpecialFun.IsSupportZeroPointCali = cali.SupportZeroPointCali;
                }
                // Success is reported only after the flags have been stored on the box.
                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(String.Format("{0}-{1}-{2} 获取下位机特殊功能回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }
    }
}
