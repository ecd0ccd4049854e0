/*
 * Builds calibration command packets and sends them to a device's boxes and channels. Every public
 * method follows the same path: it asks CaliPacketFactory.CreateXWJPrtclMsg for a packet of one
 * command type, addressed by zero-based box (and often channel) indexes. Most methods then
 * downcast the packet with `as`, fill its fields from the arguments or from the box's CailBox
 * settings, and pass it to SendCaliZWJPacket wrapped as PRTCL_ZWJCALI_PACKET. Some methods also
 * write the range, segment or AD type onto the caller's CailMessage, so that message carries the
 * request's parameters along with the packet. Callers pass 1-based box and channel IDs, and each
 * method subtracts one before building the packet.
 */
using System;
using System.Text;
using Common;
using static Common.Unit;
using Common.Cail;
using Common.Cail.Calculate;
using NetworkBase;


namespace Network
{
    public partial class Client
    {
        #region 标定操作（通讯）

        /// <summary>
        /// 获取放电（电流）满量程
        /// </summary>
        public void SendCaliXWJGetDisChgCurrBaseInfo(DevType.type devType, ushort sDevID, int boxID, byte iRangeIndex, CailMessage cailMessage)
        {
            // Callers number boxes from 1 while the factory takes a zero-based index, so box 1
            // becomes index 0; the packet type argument decides which concrete packet class the
            // factory builds.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_DISCHGCURR_BASEINFO, boxID - 1);
            // If the factory returns a packet of another class, `as` yields null and the method
            // returns without sending anything or reporting an error.
            CaliXWJGetDisChgCurrBaseInfo msg = xwjPacket as CaliXWJGetDisChgCurrBaseInfo;

            if (null != msg)
            {

                msg.rangeIndex = iRangeIndex;
                // The range index is also recorded on the caller's CailMessage, so the message
                // handed to SendCaliZWJPacket carries which range this request asked about.
                cailMessage.nRangeIndex = iRangeIndex;
                // The assembled packet is sent inside the outer PRTCL_ZWJCALI_PACKET wrapper, as
                // in every method here.
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// 设置充电（电流）的最大值和最小值限制
        /// </summary>
        public void SendCaliXWJSetChgCurrMaxMinLimit(DevType.type devType, ushort sDevID, int boxID, double maxVal,
            double minVal, byte setOrNot, byte iRangeIndex, CailMessage cailMessage)
        {
            // Same packet-building pattern as the getter above; only the box index is encoded
            // because the limit applies to the whole box, not one channel.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT, boxID - 1);
            CaliXWJSetChgCurrMaxMinLimit xwjSetChgCurrMaxMinLimit = xwjPacket as CaliXWJSetChgCurrMaxMinLimit;

            if (null != xwjSetChgCurrMaxMinLimit)
            {
                // The box is resolved with the same zero-based index, and its precision flags and
                // board type decide how the limits are encoded; the lookup has to succeed, since
                // the box's fields are read straight away.
                CailBox box = GetCailBox(devType, sDevID, boxID - 1);
                #region 分辨率为64K取档位，增加fg2000板通过24位取档位范围
                // Boxes flagged HighPrecision_24 or HighPrecision_24_Compatibility, and FG2000
                // boards, take their limits through GetZwjCurrRange rather than as plain milliamp
                // integers.
                if (box.HighPrecision_24 || box.HighPrecision_24_Compatibility || box.boxType == CailEnum.BoxType.BoxType_FG2000)
                {
                    // Each limit is first converted to the milliamp display unit, and that value
                    // is then passed through GetZwjCurrRange to get the integer stored in the
                    // packet.
                    xwjSetChgCurrMaxMinLimit.maxLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(maxVal, UnitIndex.E_CURR_UNIT_MA));
                    xwjSetChgCurrMaxMinLimit.minLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(minVal, UnitIndex.E_CURR_UNIT_MA));
                }
                else
                #endregion
                {
                    // Other boxes get the milliamp value cast straight to int, which truncates
                    // toward zero: a converted value of 1500.7 is stored as 1500, and -0.9 becomes
                    // 0.
                    xwjSetChgCurrMaxMinLimit.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, UnitIndex.E_CURR_UNIT_MA);
                    xwjSetChgCurrMaxMinLimit.minLimit = (int)SystemUnit.ToDisplayValue(minVal, UnitIndex.E_CURR_UNIT_MA);
                }

                // setOrNot and rangeIndex are copied unchanged in both branches; only the limit
                // encoding depends on the box type.
                xwjSetChgCurrMaxMinLimit.setOrNot = setOrNot;
                xwjSetChgCurrMaxMinLimit.rangeIndex = iRangeIndex;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// 设置放电电流的最大值和最小值限制
        /// </summary>
        public void SendCaliXWJSetDisChgCurrMaxMinLimit(DevType.type devType, ushort sDevID, int boxID, double maxVal,
            double minVal, byte setOrNot, byte iRangeIndex, CailMessage cailMessage)
        {
            // Discharge counterpart of the charge-limit sender; apart from the packet type, the
            // encoding and the box checks are the same.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT, boxID - 1);
            CaliXWJSetDisChgCurrMaxMinLimit xwjSetDisChgCurrMaxMinLimit = xwjPacket as CaliXWJSetDisChgCurrMaxMinLimit;

            if (null != xwjSetDisChgCurrMaxMinLimit)
            {
                CailBox box = GetCailBox(devType, sDevID, boxID - 1);
                #region 分辨率为64K取档位，增加fg2000板通过24位取档位范围
                // The same three conditions as the charge case select the GetZwjCurrRange
                // encoding, so the two methods have to be changed together to stay consistent.
                if (box.HighPrecision_24 || box.HighPrecision_24_Compatibility || box.boxType == CailEnum.BoxType.BoxType_FG2000)
                {
                    xwjSetDisChgCurrMaxMinLimit.maxLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(maxVal, UnitIndex.E_CURR_UNIT_MA));
                    xwjSetDisChgCurrMaxMinLimit.minLimit = SystemUnit.GetZwjCurrRange(SystemUnit.ToDisplayValue(minVal, UnitIndex.E_CURR_UNIT_MA));
                }
                else
                #endregion
                {
                    // Plain truncating int conversion of the milliamp value, as in the charge
                    // method.
                    xwjSetDisChgCurrMaxMinLimit.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, UnitIndex.E_CURR_UNIT_MA);
                    xwjSetDisChgCurrMaxMinLimit.minLimit = (int)SystemUnit.ToDisplayValue(minVal, UnitIndex.E_CURR_UNIT_MA);
                }
                xwjSetDisChgCurrMaxMinLimit.setOrNot = setOrNot;
                xwjSetDisChgCurrMaxMinLimit.rangeIndex = iRangeIndex;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }


        /// <summary>
        /// SendCaliXWJGetSegment,根据ADType来确定获取充电还是放电的标定段
        /// </summary>
        public void SendCaliXWJGetCaliSegment(DevType.type devType, ushort sDevID, int boxID, int chlID, CailEnum.StepADType type,
                                                    byte iRangeIndex, CailMessage cailMessage)
        {
            // Channel-addressed commands also convert the 1-based channel ID, so channel 1 of box
            // 1 becomes box index 0, channel index 0.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SEGMENT, boxID - 1, chlID - 1);
            CaliXWJGetCaliSegment msg = xwjPacket as CaliXWJGetCaliSegment;
            if (null != msg)
            {
                msg.rangeIndex = iRangeIndex;
                // The StepADType enum value is sent as a single byte, so it has to fit in 0–255.
                msg.CaliType = (byte)type;
                // The AD type and range index are stored on the message so the request's charge or
                // discharge selection travels with it.
                cailMessage.stepADType = type;
                cailMessage.nRangeIndex = iRangeIndex;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetCaliData
        /// </summary>
        public void SendSendCaliXWJSetCaliData(DevType.type devType, ushort sDevID, int boxID, int chlID, KBValue kbTemp, bool IsAD,
                                                     byte segIndex, byte type, bool isCurrentInfo, byte iRangeIndex, CailMessage cailMessage, bool IsfloatKB)
        {
            // Writes one calibration segment's coefficients for a single channel.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_DATA, boxID - 1, chlID - 1);
            CaliXWJSetCaliData msg = xwjPacket as CaliXWJSetCaliData;
            if (null != msg)
            {
                // IsfloatKB is passed through with the packet, and both the integer and the float
                // K/B values are filled in whatever its setting.
                msg.IsfloatKB = IsfloatKB;
                // IsAD chooses between the AD (sampling) coefficient set and the DA (output) set
                // of kbTemp; exactly one set is copied.
                if (IsAD)
                {
                    // The integer K and the high and low points are cast to uint for the packet,
                    // while B keeps its own type.
                    msg.KValue = (uint)kbTemp.lAD_K;
                    msg.BValue = kbTemp.lAD_B;
                    msg.fKValue = kbTemp.fAD_K;
                    msg.fBValue = kbTemp.fAD_B;
                    msg.HighPoint = (uint)kbTemp.lADHighPoint;
                    msg.LowPoint = (uint)kbTemp.lADLowPoint;
                }
                else
                {
                    // DA branch: same field mapping as the AD branch, using the lDA_, fDA_ and DA
                    // point members.
                    msg.KValue = (uint)kbTemp.lDA_K;
                    msg.BValue = kbTemp.lDA_B;
                    msg.fKValue = kbTemp.fDA_K;
                    msg.fBValue = kbTemp.fDA_B;
                    msg.HighPoint = (uint)kbTemp.lDAHighPoint;
                    msg.LowPoint = (uint)kbTemp.lDALowPoint;
                }

                // segIndex selects which calibration segment on the channel these coefficients are
                // written to.
                msg.CaliPlace1 = segIndex;
                // The point count is fixed at 2, matching the single high point and low point
                // copied above.
                msg.CaliPoints = 2;
                msg.CaliType = (byte)type;

                // The range index goes into either the current or the voltage range field, and the
                // other field is set to 0.
                if (isCurrentInfo)
                {
                    msg.CurRangeType = iRangeIndex;
                    msg.VolRangeType = 0;
                }
                else
                {
                    msg.CurRangeType = 0;
                    msg.VolRangeType = iRangeIndex;
                }

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetCaliBaseInfo
        /// </summary>
        public void SendCaliXWJSetCaliBaseInfo(DevType.type devType, ushort sDevID, int boxID, byte[] CaliTime,
                                                        uint CaliSoftVer, uint ToolSoftVer, string strCaliPersion,CailMessage cailMessage)
        {
            // Calibration metadata is stored per box, so no channel index is encoded.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_BASEINFO, boxID - 1);
            CaliXWJSetCaliBaseInfo msg = xwjPacket as CaliXWJSetCaliBaseInfo;
            if (null != msg)
            {
                // The time bytes and the version numbers are copied to the packet unchanged.
                msg.CaliDateTime = CaliTime;
                msg.CaliSoftVer = CaliSoftVer;
                msg.CaliToolSoftVer = ToolSoftVer;
                // The person field is a fixed 8-byte buffer that starts zero-filled, so names
                // shorter than 8 bytes are padded with zeros.
                msg.CaliPersion = new byte[8];
                // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                // .NET Core, so the byte length of a given name depends on the runtime.
                byte[] temp = Encoding.Default.GetBytes(strCaliPersion);
                // At most 8 bytes are copied. For example, a 5-byte encoding copies 5 bytes and
                // leaves 3 zeros, and a 12-byte encoding keeps only its first 8 bytes, which can
                // split a multi-byte character.
                int copyNum = 8;
                if (temp.Length < 8)
                {
                    copyNum = temp.Length;
                }
                Array.Copy(temp, msg.CaliPersion, copyNum);
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// A parameterless request: the packet from the factory is sent as built, without a
        /// downcast or a null check.
        /// </summary>
        public void SendCaliXWJGetCaliBaseInfo(DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_BASEINFO, boxID - 1);
            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }

        /// <summary>
        /// SendCaliXWJSetStepCV
        /// </summary>
        public void SendCaliXWJSetStepCV(DevType.type devType, ushort sDevID, int boxID, int chlID, byte nRangeIndex, uint SetValue, CailMessage cailMessage)
        {
            // Sets a constant-voltage step value on one channel in the given current range.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CV, boxID - 1, chlID - 1);
            CaliXWJSetStepCV msg = xwjPacket as CaliXWJSetStepCV;
            if (null != msg)
            {
                // The range index and the raw set value are copied as given, with no unit
                // conversion here, unlike the limit setters above.
                msg.CurRangeType = nRangeIndex;
                msg.SetValue = SetValue;
                // SelectRangeByUser is set to 1 in all four step setters, so the supplied range
                // index goes out together with the value.
                msg.SelectRangeByUser = 1;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetStepDV
        /// </summary>
        public void SendCaliXWJSetStepDV(DevType.type devType, ushort sDevID, int boxID, int chlID, byte nRangeIndex, uint SetValue, CailMessage cailMessage)
        {
            // Same field layout as the CV setter; only the packet type differs.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DV, boxID - 1, chlID - 1);
            CaliXWJSetStepDV msg = xwjPacket as CaliXWJSetStepDV;
            if (null != msg)
            {
                msg.CurRangeType = nRangeIndex;
                msg.SetValue = SetValue;
                msg.SelectRangeByUser = 1;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetStepCC
        /// </summary>
        public void SendCaliXWJSetStepCC(DevType.type devType, ushort sDevID, int boxID, int chlID, byte nRangeIndex, 
                                                    uint SetValue, CailMessage cailMessage)
        {
            // Same field layout as the CV setter, sent as the CC step type.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CC, boxID - 1, chlID - 1);
            CaliXWJSetStepCC msg = xwjPacket as CaliXWJSetStepCC;
            if (null != msg)
            {
                msg.CurRangeType = nRangeIndex;
                msg.SetValue = SetValue;
                msg.SelectRangeByUser = 1;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetStepDC
        /// </summary>
        public void SendCaliXWJSetStepDC(DevType.type devType, ushort sDevID, int boxID, int chlID, byte nRangeIndex, uint SetValue, CailMessage cailMessage)
        {
            // Same field layout as the CV setter, sent as the DC step type.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DC, boxID - 1, chlID - 1);
            CaliXWJSetStepDC msg = xwjPacket as CaliXWJSetStepDC;
            if (null != msg)
            {
                msg.CurRangeType = nRangeIndex;
                msg.SetValue = SetValue;
                msg.SelectRangeByUser = 1;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJGetSampleInfo
        /// </summary>
        public void SendCaliXWJGetSampleInfo(DevType.type devType, ushort sDevID, int boxID, int chlID, byte sampleType, CailMessage cailMessage)
        {
            // Requests sample information for one channel; sampleType is the only payload field.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SAMPLE_INFO, boxID - 1, chlID - 1);
            CaliXWJGetSampleInfo msg = xwjPacket as CaliXWJGetSampleInfo;
            if (null != msg)
            {
                // sampleType is passed through as a raw byte, with no check on its range.
                msg.SampleType = sampleType;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }


        }
        /// <summary>
        /// SendCaliXWJStartZeroPoint
        /// </summary>
        public void SendCaliXWJStartZeroPoint(DevType.type devType, ushort sDevID, int boxID, int chlID, byte ZeroCaliType, byte CurRangeType, byte VolRangeType,CailMessage cailMessage)
        {
            // Starts zero-point calibration on one channel; all three selectors are copied
            // unchanged.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_START_ZERO_POINT, boxID - 1, chlID - 1);
            CaliXWJStartZeroPoint msg = xwjPacket as CaliXWJStartZeroPoint;
            if (null != msg)
            {
                msg.ZeroCaliType = ZeroCaliType;
                msg.CurRangeType = CurRangeType;
                msg.VolRangeType = VolRangeType;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJGetVoltCurr
        /// </summary>
        public void SendCaliXWJGetVoltCurr(DevType.type devType, ushort sDevID, int boxID, int chlID, byte sampleType, CailMessage cailMessage)
        {
            // Same payload shape as the sample-info request, under the voltage/current read packet
            // type.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_VOLT_CURR, boxID - 1, chlID - 1);
            CaliXWJGetVoltCurr msg = xwjPacket as CaliXWJGetVoltCurr;
            if (null != msg)
            {
                msg.SampleType = sampleType;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetCaliSegment
        /// </summary>
        public void SendCaliXWJSetCaliSegment(DevType.type devType, ushort sDevID, int boxID, int chlID, CailEnum.StepADType stCaliType,
                                    byte CaliSegmentID, byte CurRangeIndex, byte VolRangeIndex, CailMessage cailMessage)
        {
            // Selects the calibration segment for one channel, carrying both the current and the
            // voltage range indexes.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_SEGMENT, boxID - 1, chlID - 1);
            CaliXWJSetCaliSegment msg = xwjPacket as CaliXWJSetCaliSegment;
            if (null != msg)
            {
                // The AD type enum is narrowed to a byte, as in the other segment methods.
                msg.CaliType = (byte)stCaliType;
                msg.CaliSegment = CaliSegmentID;
                msg.CurRangeType = CurRangeIndex;
                msg.VolRangeType = VolRangeIndex;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJGetCaliData
        /// </summary>
        public void SendCaliXWJGetCaliData(DevType.type devType, ushort sDevID, int boxID, int chlID, CailEnum.StepADType stCaliType,
                                                byte CaliSegmentIndex, byte rangeIndex, CailMessage cailMessage)
        {
            // Reads back one segment's calibration data for one channel.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_DATA, boxID - 1, chlID - 1);
            CaliXWJGetCaliData msg = xwjPacket as CaliXWJGetCaliData;
            if (null != msg)
            {
                msg.rangeIndex = rangeIndex;
                msg.CaliType = (byte)stCaliType;
                msg.CaliSegmentIndex = CaliSegmentIndex;
                // The AD type, range and segment index are all recorded on the message, unlike the
                // other getters, so the message fully identifies which segment was requested.
                cailMessage.stepADType = stCaliType;
                cailMessage.nRangeIndex = rangeIndex;
                cailMessage.nSegIndex = CaliSegmentIndex;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }

        }
        /// <summary>
        /// SendCaliXWJSetChannelShut
        /// </summary>
        public void SendCaliXWJSetChannelShut(DevType.type devType, ushort sDevID, int boxID, int chlID, CailMessage cailMessage)
        {
            // Channel-addressed command with no payload, sent without a downcast or a null check.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHNL_SHUT, boxID - 1, chlID - 1);
            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }
        /// <summary>
        /// SendCaliXWJGetAucChannelValue,获取辅助通道的值
        /// </summary>
        public void SendCaliXWJGetAucChannelValue(DevType.type devType, ushort sDevID, int boxID, int chlID,CailMessage cailMessage)
        {
            // Auxiliary-channel read for one channel; the factory packet is sent as built.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_CHNL_VALUE, boxID - 1, chlID - 1);

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }
        /// <summary>
        /// SendCaliXWJGetTemperatureValue，获取温度查表值
        /// </summary>
        public void SendCaliXWJGetTemperatureValue(DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            // Box-level request with no channel index and no payload fields.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_TPRTURE_RESIST, boxID - 1);

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }
        /// <summary>
        /// SendCaliXWJSetTresistorTable
        /// </summary>
        public void SendCaliXWJSetTresistorTable(DevType.type devType, ushort sDevID, int boxID, byte PackageNo, byte SensorType, short MaxTemprature, short MinTemprature, byte TempratuACKace, CailMessage cailMessage)
        {
            // Sends the temperature-table header fields: package number, sensor type, maximum and
            // minimum temperature, and TempratuACKace.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TPRTURE_RESIST, boxID - 1);
            CaliXWJSetTresistorTable msg = xwjPacket as CaliXWJSetTresistorTable;
            if (null != msg)
            {
                msg.PackageNo = PackageNo;
                msg.SensorType = SensorType;
                // The temperature bounds are copied as signed 16-bit values, so sub-zero
                // temperatures can be expressed.
                msg.MaxTemprature = MaxTemprature;
                msg.MinTemprature = MinTemprature;
                msg.TempratuACKace = TempratuACKace;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetTresistorTable，设置温度表
        /// </summary>
        public void SendCaliXWJSetTresistorTable(DevType.type devType, ushort sDevID, int boxID, byte PackageNo, byte SensorType, short Res, int[] Data, 
                                                    CailMessage cailMessage)
        {
            // This overload shares its packet type with the header overload above but fills the
            // seven data slots instead of the bounds.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TPRTURE_RESIST, boxID - 1);
            CaliXWJSetTresistorTable msg = xwjPacket as CaliXWJSetTresistorTable;
            if (null != msg)
            {
                msg.PackageNo = PackageNo;
                msg.SensorType = SensorType;
                // Data must hold at least seven elements, or an IndexOutOfRangeException is thrown
                // before anything is sent; elements past index 6 are ignored.
                msg.Data0 = Data[0];
                msg.Data1 = Data[1];
                msg.Data2 = Data[2];
                msg.Data3 = Data[3];
                msg.Data4 = Data[4];
                msg.Data5 = Data[5];
                msg.Data6 = Data[6];
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }

        /// <summary>
        /// SendCaliXWJCheckOperaResult
        /// </summary>
        public void SendCaliXWJCheckOperaResult(DevType.type devType, ushort sDevID, int boxID, int chlID, CailMessage cailMessage, byte checktype = 0)
        {
            // The check type defaults to 0 when the caller leaves it out.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_CHECK_OPERA_RESULT, boxID - 1, chlID - 1);
            CaliXWJCheckOperaResult msg = xwjPacket as CaliXWJCheckOperaResult;
            if (null != msg)
            {
                msg.CheckType = checktype;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJBeginCali
        /// </summary>
        public void SendCaliXWJBeginCali(DevType.type devType, ushort sDevID, int boxID, int chlID, CailMessage cailMessage)
        {
            // Begin and end calibration are payload-free commands addressed to one channel, and
            // the two are expected to bracket the calibration steps.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_BEGIN_CALI, boxID - 1, chlID - 1);

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }

        /// <summary>
        /// SendCaliXWJEndCali
        /// </summary>
        public void SendCaliXWJEndCali(DevType.type devType, ushort sDevID, int boxID, int chlID, CailMessage cailMessage)
        {
            // Counterpart of the begin command, built and sent the same way.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_END_CALI, boxID - 1, chlID - 1);

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }

        /// <summary>
        /// SendCaliXWJInitEEPROM
        /// </summary>
        public void SendCaliXWJInitEEPROM(DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            // Box-level command with no payload; the factory packet is sent as built.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_INIT_EEPROM, boxID - 1);

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
        }

        /// <summary>
        /// SendCaliXWJSetTempType
        /// </summary>
        public void SendCaliXWJSetTempType(DevType.type devType, ushort sDevID, int boxID, CailEnum.AuxTempType auxTempType, CailMessage cailMessage)
        {
            // The auxiliary temperature type is narrowed to a byte and is the only payload field.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TEMP_TYPE, boxID - 1);
            CaliXWJSetTempType msg = xwjPacket as CaliXWJSetTempType;
            if (null != msg)
            {
                msg.TempType = (byte)auxTempType;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetValidRangeNum
        /// </summary>
        public void SendCaliXWJSetValidRangeNum(DevType.type devType, ushort sDevID, int boxID, byte VolRangeNum, byte CurRangeNum, CailMessage cailMessage)
        {
            // Sends how many voltage and current ranges the box treats as valid; both counts are
            // copied unchanged.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_VALID_RANGE_NUM, boxID - 1);
            CaliXWJSetValidRangeNum msg = xwjPacket as CaliXWJSetValidRangeNum;
            if (null != msg)
            {
                msg.VolRangeNum = VolRangeNum;
                msg.CurRangeNum = CurRangeNum;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        /// <summary>
        /// SendCaliXWJSetDevConfig
        /// </summary>
        public void SendCaliXWJSetDevConfig(DevType.type devType, ushort sDevID, int boxID, byte readOrSet, CailBox box, CailMessage cailMessage, byte btSampleRate = 0, byte btCVDSupport = 0,
                                                byte btLogicChlNum = 0, byte btLogicStart = 0, byte btDesignChlNum = 0)
        {
            // Reads or writes device configuration for XWJ and 1128 meter boxes through the shared
            // get/set device-info packet.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SET_DEVICE_INFO, boxID - 1);
            CaliXWJSetDevConfig msg = xwjPacket as CaliXWJSetDevConfig;
            if (null != msg)
            {
                msg.readOrSet = readOrSet;
                // The device kind comes from the box type; for any other box type Type keeps
                // whatever value the packet was created with.
                if (box.boxType == CailEnum.BoxType.BoxType_XWJ)
                {
                    msg.Type = (byte)CailEnum.DevKindType.Dev_Type_XWJ;
                }
                else if (box.boxType == CailEnum.BoxType.BoxType_MeterModular_1128)
                {
                    // Meter boxes also set isMeterDev, which XWJ boxes leave untouched.
                    msg.isMeterDev = true;
                    msg.Type = (byte)CailEnum.DevKindType.Dev_Type_Vector1128;
                }

                // Configuration fields are filled only when readOrSet is 1; any other value sends
                // just the type and the flag, and the optional byte arguments are then ignored.
                if (1 == readOrSet)
                {
                    if (box.boxType == CailEnum.BoxType.BoxType_XWJ)
                    {
                        // XWJ boxes take sample rate, CVD support and channel layout from the
                        // arguments, while meter boxes take their settings from the CailBox.
                        msg.SampleRate = btSampleRate;
                        msg.CVDSupport = btCVDSupport;
                        msg.LogicChlNum = btLogicChlNum;
                        msg.LogicStart = btLogicStart;
                        msg.DesignChlNum = btDesignChlNum;
                    }
                    else if (box.boxType == CailEnum.BoxType.BoxType_MeterModular_1128)
                    {
                        msg.MultimeterVoltRange = box.MeterVoltRange;
                        msg.MultimeterVoltPrecision = box.MeterVoltPrecision;
                        msg.MultimeterCurrRange = box.MeterCurrRange;
                        msg.MultimeterCurrPrecision = box.MeterCurrPrecision;
                        // SplitFlow is converted to milliohms and scaled by 10000 before the uint
                        // cast. For example, 2.5 mΩ becomes 25000, and digits past the fourth
                        // decimal are dropped.
                        msg.ResistanceValue = (uint)(SystemUnit.ToDisplayValue(box.SplitFlow, UnitIndex.E_RESIST_UNIT_MOHM) * 10000);
                        msg.XWJSampleType = box.MeterSampleType;
                    }
                }
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }

        }

        /// <summary>
        /// SendCaliToolSetDevConfig
        /// </summary>
        public void SendCaliToolSetDevConfig(DevType.type devType, ushort sDevID, int boxID, byte readOrSet, CailBox box, CailMessage cailMessage,
            byte btSampleRate = 0, byte btCVDSupport = 0, ushort ToolLogicChlNum = 0, byte btLogicStart = 0,ushort ToolDesignChlNum = 0)
        {
            // Uses the same device-info packet as the XWJ sender but fills the tool-specific
            // fields, with 16-bit channel counts.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SET_DEVICE_INFO, boxID - 1);
            CaliXWJSetDevConfig msg = xwjPacket as CaliXWJSetDevConfig;
            if (null != msg)
            {
                msg.readOrSet = readOrSet;
                // Only Tool boxes get a device type here; for others Type is left as the factory
                // set it.
                if (box.boxType == CailEnum.BoxType.BoxType_Tool)
                {
                    msg.Type = (byte)CailEnum.DevKindType.Dev_Type_Tool;
                }
                // The writable fields are filled only for a set request on a Tool box; every other
                // combination sends the packet with just readOrSet (and Type if it was set).
                if (1 == readOrSet && box.boxType == CailEnum.BoxType.BoxType_Tool)
                {

                    msg.SampleRate = btSampleRate;
                    msg.CVDSupport = btCVDSupport;
                    // The logical and design channel counts are written to the ushort Tool fields
                    // rather than the byte fields used for XWJ boxes.
                    msg.ToolLogicChlNum = ToolLogicChlNum;
                    msg.LogicStart = btLogicStart;
                    msg.ToolDesignChlNum = ToolDesignChlNum;
                }
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }


        /// <summary>
        /// 语言版本信息设置
        /// </summary>
        public void SendCaliXWJModifyLanguage(DevType.type devType, ushort sDevID, int boxID, byte[] funcSet, CailBox box, CailMessage cailMessage)
        {
            // Uses the same effective-function packet type as SendCaliToolInfo; the setType byte
            // tells the two uses apart.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.ECaliXWJPacketType_SetEffectiveFunc, boxID - 1);
            CaliXWJSetEffectiveFunc msg = xwjPacket as CaliXWJSetEffectiveFunc;
            if (null != msg)
            {
                // The optional-function set type marks this packet as carrying the function list
                // and its validity.
                msg.setType = (byte)CailEnum.eSetToolInfo.ESetToolInfo_SetOptionalFunction;

                //设置权限
                msg.never = box.Never;
                // The validity settings are taken from the box, while the function list comes from
                // the caller.
                msg.effective = box.EfectiveDate;
                // The caller's array is assigned to the packet, not copied.
                msg.funcSet = funcSet;

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }

        /// <summary>
        /// 绑定SN
        /// </summary>
        public void SendCaliToolInfo(DevType.type devType, ushort sDevID, int boxID, CailBox box, CailEnum.eSetToolInfo eSetToolInfo, CailMessage cailMessage)
        {
            // The setType byte picks which fields are filled: device binding, borrow details, or
            // neither.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.ECaliXWJPacketType_SetEffectiveFunc, boxID - 1);
            CaliXWJSetEffectiveFunc msg = xwjPacket as CaliXWJSetEffectiveFunc;
            if (null != msg)
            {
                msg.setType = (byte)eSetToolInfo;

                int copyNum = 0;
                // For a device binding, the bound meter serial and the bind time are sent.
                if ((byte)CailEnum.eSetToolInfo.ESetToolInfo_BindDevice == msg.setType)
                {
                    //用户设置的SN
                    msg.MutiMeterSN = new byte[24];

                    // The serial is copied into a zero-filled 24-byte buffer: a 10-byte serial
                    // leaves 14 trailing zeros, and a 30-byte one keeps only its first 24 bytes.
                    byte[] temp = box.BindMutiMeterSn;
                    copyNum = 24;
                    if (temp.Length < 24)
                    {
                        copyNum = temp.Length;
                    }
                    Array.Copy(temp, msg.MutiMeterSN, copyNum);
                    msg.BindSNTime = box.BindTime;
                }
                else if ((byte)CailEnum.eSetToolInfo.ESetToolInfo_BindDate == msg.setType)
                {
                    // For the borrow-date case, the borrower name is encoded with Encoding.Default
                    // into a zero-filled 8-byte field, using the same truncate-or-pad rule as the
                    // calibration person name.
                    msg.BorrowPerson = new byte[8];
                    byte[] temp = Encoding.Default.GetBytes(box.BorrowPerson);
                    copyNum = 8;
                    if (temp.Length < 8)
                    {
                        copyNum = temp.Length;
                    }
                    Array.Copy(temp, msg.BorrowPerson, copyNum);
                    // Any other setType value sends the packet with only setType filled.
                    msg.BorrowTime = box.BorrowTime;

                }

                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }

        /// <summary>
        /// SendCaliXWJGetFixInfo
        /// </summary>
        public void SendCaliXWJGetFixInfo(DevType.type devType, ushort sDevID, int boxID, CailEnum.eGetFixInfo InfoType, CailMessage cailMessage)
        {
            // The requested info type is narrowed to a byte and is the only payload field.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.ECaliXWJPacketType_GetFixInfo, boxID - 1);
            CaliXWJGetFixInfo msg = xwjPacket as CaliXWJGetFixInfo;
            if (null != msg)
            {
                msg.infoType = (byte)InfoType;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }

        /// <summary>
        /// 控制BMS直流电源开关
        /// </summary>
        public void SendSendCaliXWJCtrlPower(DevType.type devType, ushort sDevID, int boxID, byte LayerID, byte plantPos, bool bPower, CailMessage cailMessage)
        {
            // Switches the BMS DC power for one board position, identified by floor and plant
            // position within the box.
            CaliXWJPacket xwjPacket = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PRTCL_CALI_CTRL_POWER, boxID - 1);
            CaliXWJCtrlPower msg = xwjPacket as CaliXWJCtrlPower;
            if (null != msg)
            {
                msg.Floor = LayerID;
                // The status byte is inverted relative to the flag: bPower true sends 0, and false
                // sends 1.
                msg.Status = bPower ? (byte)0 : (byte)1;
                msg.PlantPlace = plantPos;
                // The board address is the fixed value 0x20 for every call, independent of the
                // arguments.
                msg.BoardAddr = 0x20;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.PRTCL_ZWJCALI_PACKET, xwjPacket, cailMessage);
            }
        }
        #endregion

    }



}
