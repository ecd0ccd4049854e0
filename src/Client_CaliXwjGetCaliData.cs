/*
 * Handles the reply that carries one calibration K/B pair and writes it into the matching slot of
 * the unit's cached coefficients. The raw buffer is decoded; on failure the unit's result code is
 * returned, otherwise the CaliXwjBox is found by the reply's device type, device id and unit id.
 * The step type, range index and segment index come from the reply message that issued the
 * request, while the channel comes from the decoded packet. Three switches over the same step type
 * then run in order: fetch the current CV, CC, DV or DC coefficient object, patch its AD or DA
 * half, and store it back.
 */
using Common;
using Common.NewCali;
using NetworkBase;
using System;

namespace Network
{
    public partial class Client
    {
        /// <summary>
        /// 响应获取新校准下位机校准系数的数据包
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        private void OnGetCaliXwjGetCaliDataResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetCaliDataResp cali = new CaliXWJGetCaliDataResp();
                cali.Decode(resp.GetXwjMsgBuffer());
                // On failure the cached coefficients are left untouched.
                if (!cali.IsSuccess())
                {
                    reply.SetReplyType(false, cali.Result);
                    return;
                }

                //若下位机在线，修改相应的状态
                CaliXwjBox box = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (box == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(String.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // The packet's channel address is shifted by one before indexing the box, so
                // address 0 is read and stored as channel 1, and address 3 as channel 4.
                int chlIdx = cali.ChannelAddr + 1;
                CaliEnum.StepADTypes stepADType = reply.StepADType;
                int rangeIndex = reply.RangeIndex;
                int segIndex = reply.SegIndex;
                // Only local and remote units have their coefficients updated; for any other unit
                // type nothing is written, yet the reply is still marked successful below.
                if (box.XwjType == CaliEnum.XwjTypes.Local_Xwj || box.XwjType == CaliEnum.XwjTypes.Remote_Xwj)
                {
                    CaliXwjKB xwjCali = null;

                    //获取新的校准系数
                    switch (stepADType)
                    {
                        // CV and DV have both precision and common step types, CC and DC only
                        // precision ones. A step type listed in none of these twelve cases leaves
                        // xwjCali null, and the next two switches then skip it as well, because
                        // they list the same twelve cases.
                        case CaliEnum.StepADTypes.PrecCVStepUp_1:
                        case CaliEnum.StepADTypes.PrecCVStepDown_1:
                        case CaliEnum.StepADTypes.ComCVStepUp_1:
                        case CaliEnum.StepADTypes.ComCVStepDown_1:
                            xwjCali = box.GetChlCVKBVal(chlIdx, rangeIndex, segIndex);
                            break;
                        case CaliEnum.StepADTypes.PrecCCStepUp_1:
                        case CaliEnum.StepADTypes.PrecCCStepDown_1:
                            xwjCali = box.GetChlCCKBVal(chlIdx, rangeIndex, segIndex);
                            break;
                        case CaliEnum.StepADTypes.PrecDVStepUp_1:
                        case CaliEnum.StepADTypes.PrecDVStepDown_1:
                        case CaliEnum.StepADTypes.ComDVStepUp_1:
                        case CaliEnum.StepADTypes.ComDVStepDown_1:
                            xwjCali = box.GetChlDVKBVal(chlIdx, rangeIndex, segIndex);
                            break;
                        case CaliEnum.StepADTypes.PrecDCStepUp_1:
                        case CaliEnum.StepADTypes.PrecDCStepDown_1:
                            xwjCali = box.GetChlDCKBVal(chlIdx, rangeIndex, segIndex);
                            break;
                    }
                    switch (stepADType)
                    {
                        // Up step types write the received pair into AD_K and AD_B, Down step
                        // types into DA_K and DA_B, so one reply fills only half of the entry and
                        // the other half keeps the values the getter returned.
                        case CaliEnum.StepADTypes.PrecCVStepUp_1:
                        case CaliEnum.StepADTypes.ComCVStepUp_1:
                        case CaliEnum.StepADTypes.PrecCCStepUp_1:
                        case CaliEnum.StepADTypes.PrecDVStepUp_1:
                        case CaliEnum.StepADTypes.ComDVStepUp_1:
                        case CaliEnum.StepADTypes.PrecDCStepUp_1:
                            xwjCali.IntBeforKB.AD_K = (int)cali.KValue;
                            xwjCali.IntBeforKB.AD_B = (int)cali.BValue;
                            break;
                        case CaliEnum.StepADTypes.PrecCVStepDown_1:
                        case CaliEnum.StepADTypes.ComCVStepDown_1:
                        case CaliEnum.StepADTypes.PrecCCStepDown_1:
                        case CaliEnum.StepADTypes.PrecDVStepDown_1:
                        case CaliEnum.StepADTypes.ComDVStepDown_1:
                        case CaliEnum.StepADTypes.PrecDCStepDown_1:
                            xwjCali.IntBeforKB.DA_K = (int)cali.KValue;
                            xwjCali.IntBeforKB.DA_B = (int)cali.BValue;
                            break;
                    }

                    // The patched object is written back to the same channel, range and segment it
                    // was read from, through the setter matching the getter used above.
                    switch (stepADType)
                    {
                        case CaliEnum.StepADTypes.PrecCVStepUp_1:
                        case CaliEnum.StepADTypes.PrecCVStepDown_1:
                        case CaliEnum.StepADTypes.ComCVStepUp_1:
                        case CaliEnum.StepADTypes.ComCVStepDown_1:
                            box.SetChlCVKBVal(chlIdx, rangeIndex, segIndex, xwjCali);
                            break;
                        case CaliEnum.StepADTypes.PrecCCStepUp_1:
                        case CaliEnum.StepADTypes.PrecCCStepDown_1:
                            box.SetChlCCKBVal(chlIdx, rangeIndex, segIndex, xwjCali);
                            break;
                        case CaliEnum.StepADTypes.PrecDVStepUp_1:
                        case CaliEnum.StepADTypes.PrecDVStepDown_1:
                        case CaliEnum.StepADTypes.ComDVStepUp_1:
                        case CaliEnum.StepADTypes.ComDVStepDown_1:
                            box.SetChlDVKBVal(chlIdx, rangeIndex, segIndex, xwjCali);
                            break;
                        case CaliEnum.StepADTypes.PrecDCStepUp_1:
                        case CaliEnum.StepADTypes.PrecDCStepDown_1:
                            box.SetChlDCKBVal(chlIdx, rangeIndex, segIndex, xwjCali);
                            break;
                    }
                }

                reply.SetReplyType(true, cali.Result);
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} 获取校准数据回应异常：{3}", reply.DevType, reply.DevID, reply.XwjID, ex.ToString()));
            }
        }
    }
}
