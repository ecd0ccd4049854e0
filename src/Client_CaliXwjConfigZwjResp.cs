/*
 * Builds and sends calibration command packets for the Xwj boards behind a device, and handles the
 * responses relayed back through the Zwj unit. Each Send method asks CaliCmdPacketFactory for a
 * packet of one command type. The packet is addressed by a zero-based box index and, where used, a
 * zero-based channel index. The method fills the packet from its arguments or from a CaliXwjBox
 * and passes it with the caller's CaliCmdReplyMsg to SendCaliXwjPacket. On the receive side,
 * OnCailZwjResp routes by CmdIDEx2 to handlers that update shared box and channel state and mark
 * the reply as success, fail or exception, while GetXwjIdAndCmdType reads the board number and
 * command type out of a relayed buffer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Common;
using NetworkBase;
using Google.ProtocolBuffers;
using BTSCS;
using Common.NewCali;

namespace Network
{ 
	public partial class Client : OnLineEx, IClient
	{
		/// <summary>
		/// Sends one package of a resistor table to a box. Data must hold at least seven values:
		/// indexes 0 through 6 are copied in order into Data0 to Data6, and later entries are
		/// ignored. A shorter array throws IndexOutOfRangeException inside the try, so the
		/// exception is logged and nothing is sent.
		/// </summary>
		public void SendCaliXwjSetTresistorTable(DevType.type devType, ushort sDevID, int boxID,
            byte PackageNo, byte SensorType, short Res, int[] Data, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Callers pass one-based box IDs and the factory takes a zero-based index, so
                // boxID 3 becomes 2. The channel argument is fixed at 0 for this command.
                CaliXWJSetTresistorTable xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetResistorTable, boxID - 1, 0) as CaliXWJSetTresistorTable;

                // The as cast gives null if the factory returns any other packet class for this
                // type. In that case nothing is sent, nothing is logged and the reply is not
                // touched.
                if (xwjPacket != null)
                {
                    xwjPacket.PackageNo = PackageNo;
                    xwjPacket.SensorType = SensorType;
                    xwjPacket.Data0 = Data[0];
                    xwjPacket.Data1 = Data[1];
                    xwjPacket.Data2 = Data[2];
                    xwjPacket.Data3 = Data[3];
                    xwjPacket.Data4 = Data[4];
                    xwjPacket.Data5 = Data[5];
                    xwjPacket.Data6 = Data[6];
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);

                }
            }
            catch (Exception ex)
            {
                // Exceptions from filling or sending the packet are only logged here. caliCmdReply
                // is not changed on this path, so the caller learns nothing of the failure from
                // this method.
                LogNC.LogErr(ex.ToString());
            }
        }

		/// <summary>
		/// 请求查看操作结果
		/// </summary>
		public void SendCaliXwjCheckOperaResult(DevType.type devType, ushort sDevID, int boxID,
            int chlID, CaliCmdReplyMsg caliCmdReply, byte checktype = 0)
		{
			// Same shape as the other packet senders: build with the factory, set fields, send,
			// and log any exception.
			try {
                // Unlike most box-level commands, the channel is passed too, converted from
                // one-based to zero-based, so chlID 1 becomes index 0.
                CaliXWJCheckOperaResult xwjPacket =CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_CheckOperaResult ,boxID - 1, chlID - 1) as CaliXWJCheckOperaResult ;
                if (xwjPacket != null)
                {
                    // checktype defaults to 0 when the caller omits it, and it is sent as given.
                    xwjPacket.CheckType = checktype;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);

                }
			}
			catch (Exception ex) {
                LogNC.LogErr(ex.ToString());
			}
		}
        /// <summary>
        /// 开始校正
        /// </summary>
        public void SendCaliXwjBeginCali(DevType.type devType, ushort sDevID, int boxID, int chlID, CaliCmdReplyMsg caliCmdReply)
        {
            // Only the command type, one-based box and channel are handed to the SendCaliXwjPacket
            // overload. No packet fields are set in this method.
            SendCaliXwjPacket(devType, sDevID, boxID, chlID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_BeginCali, caliCmdReply);
        }

        /// <summary>
        /// 结束校正
        /// </summary>
        public void SendCaliXwjEndCali(DevType.type devType, ushort sDevID, int boxID, int chlID, CaliCmdReplyMsg caliCmdReply)
        {
            // Mirrors SendCaliXwjBeginCali with the end-calibration command type.
            SendCaliXwjPacket(devType, sDevID, boxID, chlID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_EndCali, caliCmdReply);
        }
        /// <summary>
        /// 初始化EERPOM
        /// </summary>
        public void SendCaliXwjInitEEPROM(DevType.type devType, ushort sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Uses the overload without a channel, so only the box is addressed.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_InitEeprom, caliCmdReply);
        }

        /// <summary>
        /// 发送辅助通道设置 
        /// </summary>
        public void SendCaliXwjSetTempType(DevType.type devType, ushort sDevID, int boxID, CaliEnum.TempComponentTypes auxTempType, 
            CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetTempType xwjPacket =CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetAuxType ,boxID - 1, 0) as CaliXWJSetTempType;
                if (xwjPacket != null)
                {                  
                    // The enum is cast to byte, so its numeric value is what goes on the wire, and
                    // it must fit in one byte.
                    xwjPacket.TempType = (byte)auxTempType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 设置量程个数
        /// </summary>
        public void SendCaliXwjSetValidRangeNum(DevType.type devType, ushort sDevID, int boxID,byte VolRangeNum,byte CurRangeNum,
            CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetValidRangeNum xwjPacket =CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetValidRangeNum ,boxID - 1, 0) as CaliXWJSetValidRangeNum;
                if (xwjPacket != null)
                {                  
                    // Both counts are copied unchecked, and no range validation is done before
                    // sending.
                    xwjPacket.VolRangeNum = VolRangeNum;
                    xwjPacket.CurRangeNum = CurRangeNum;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 修改设备板参数
        /// </summary>
        public void SendCaliXwjSetDevConfig(DevType.type devType, ushort sDevID, int boxID,byte readOrSet,CaliXwjBox xwjBox,CaliCmdReplyMsg caliCmdReply,
            byte btSampleRate=0, byte btCVDSupport=0, byte btLogicChlNum=0,  byte btLogicStart=0,  byte btDesignChlNum=0)
        {
            try
            {
                CaliXWJSetDevConfig xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetDevConfig ,boxID - 1, 0) as CaliXWJSetDevConfig;
                if (xwjPacket != null)
                {
                    // readOrSet is copied for every box type, so a read request still carries the
                    // device type below.
                    xwjPacket.readOrSet = readOrSet;
                    // Type is set only for HKC2020 and multimeter boxes. For any other XwjType the
                    // field keeps the factory's value and the packet is still sent.
                    if(xwjBox.XwjType == CaliEnum.XwjTypes.CaliHKC2020)
                    {
                        xwjPacket.Type = (byte)CaliEnum.XwjTypes.CaliHKC2020;
                    }
                    else if(xwjBox.XwjType == CaliEnum.XwjTypes.CaliMutiMeter)
                    {
                        // isMeterDev is raised only on the multimeter branch, and it is left
                        // untouched for HKC2020.
                        xwjPacket.isMeterDev = true;
                        xwjPacket.Type = (byte)CaliEnum.XwjTypes.CaliMutiMeter;
                    }
                    // Only readOrSet == 1 fills the configuration fields. Any other value sends
                    // just readOrSet, Type and isMeterDev.
                    if(readOrSet == 1)
                    {
                        if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliHKC2020)
                        {
                            // The byte parameters apply only to HKC2020. If the caller omits them,
                            // their defaults of 0 are sent.
                            xwjPacket.SampleRate = btSampleRate;
                            xwjPacket.CVDSupport = btCVDSupport;
                            xwjPacket.LogicChlNum = btLogicChlNum;
                            xwjPacket.LogicStart = btLogicStart;
                            xwjPacket.DesignChlNum = btDesignChlNum;
                        }
                        else if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliMutiMeter)
                        {
                            // For multimeter boxes the values come from xwjBox.XwjMultimeter, and
                            // the btXxx parameters are not used on this branch.
                            xwjPacket.MultimeterVoltRange = xwjBox.XwjMultimeter.MeterVoltRange;
                            xwjPacket.MultimeterVoltPrecision = xwjBox.XwjMultimeter.MeterVoltPrecision;
                            xwjPacket.MultimeterCurrRange = xwjBox.XwjMultimeter.MeterCurrRange;
                            xwjPacket.MultimeterCurrPrecision = xwjBox.XwjMultimeter.MeterCurrPrecision;
                            // The converted resistance is scaled by 10000 and truncated by the
                            // uint cast. For example, a converted value of 0.12345 gives 1234.5,
                            // which becomes 1234.
                            xwjPacket.ResistanceValue = (uint)(SystemUnit.ToDisplayValue(xwjBox.SplitFlow, Unit.UnitIndex.Unit_Resistance)*10000);
                            xwjPacket.XWJSampleType = xwjBox.XwjMultimeter.MeterSampleType;
                        }
                    }
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 修改设备板参数
        /// </summary>
        public void SendCaliToolSetDevConfig(DevType.type devType, ushort sDevID, int boxID, byte readOrSet, CaliXwjBox xwjBox, CaliCmdReplyMsg caliCmdReply,
            byte btSampleRate = 0, byte btCVDSupport = 0,ushort ToolLogicChlNum = 0, byte btLogicStart = 0, ushort ToolDesignChlNum = 0)
        {
            try
            {
                CaliXWJSetDevConfig xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetDevConfig, boxID - 1, 0) as CaliXWJSetDevConfig;
                if (xwjPacket != null)
                {
                    // Same flow as SendCaliXwjSetDevConfig, but the non-multimeter case is
                    // CaliTool instead of HKC2020.
                    xwjPacket.readOrSet = readOrSet;
                    // Boxes that are neither CaliTool nor multimeter leave Type at the factory
                    // value.
                    if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliTool)
                    {
                        xwjPacket.Type = (byte)CaliEnum.XwjTypes.CaliTool;
                    }
                    else if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliMutiMeter)
                    {
                        xwjPacket.isMeterDev = true;
                        xwjPacket.Type = (byte)CaliEnum.XwjTypes.CaliMutiMeter;
                    }
                    if (readOrSet == 1)
                    {
                        if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliTool)
                        {
                            xwjPacket.SampleRate = btSampleRate;
                            xwjPacket.CVDSupport = btCVDSupport;
                            // Channel counts here are ushort and go into the Tool* fields, so
                            // values above 255 can be sent, unlike the byte fields used for
                            // HKC2020.
                            xwjPacket.ToolLogicChlNum = ToolLogicChlNum;
                            xwjPacket.LogicStart = btLogicStart;
                            xwjPacket.ToolDesignChlNum = ToolDesignChlNum;
                        }
                        else if (xwjBox.XwjType == CaliEnum.XwjTypes.CaliMutiMeter)
                        {
                            xwjPacket.MultimeterVoltRange = xwjBox.XwjMultimeter.MeterVoltRange;
                            xwjPacket.MultimeterVoltPrecision = xwjBox.XwjMultimeter.MeterVoltPrecision;
                            xwjPacket.MultimeterCurrRange = xwjBox.XwjMultimeter.MeterCurrRange;
                            xwjPacket.MultimeterCurrPrecision = xwjBox.XwjMultimeter.MeterCurrPrecision;
                            // Same scaling as in SendCaliXwjSetDevConfig, truncating after
                            // multiplying by 10000.
                            xwjPacket.ResistanceValue = (uint)(SystemUnit.ToDisplayValue(xwjBox.SplitFlow, Unit.UnitIndex.Unit_Resistance) * 10000);
                            xwjPacket.XWJSampleType = xwjBox.XwjMultimeter.MeterSampleType;
                        }
                    }
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
       
		/// <summary>
		///      修改语言
		/// </summary>
		public void SendCaliXwjModifyLanguage(DevType.type devType,ushort sDevID, int boxID, byte[] funcSet, CaliXwjBox xwjBox, 
            CaliCmdReplyMsg caliCmdReply)
		{
			// Reuses the SetEffectiveFunc packet with setType fixed to Lanaguage.
			try {
				CaliXWJSetEffectiveFunc xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
				    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetEffectiveFunc , boxID - 1, 0) as CaliXWJSetEffectiveFunc;
				if (xwjPacket != null) {
				    xwjPacket.setType = (byte)CaliEnum.XwjInfoSetTypes.Lanaguage;
				    // never and effective are copied from the box's FixedInfo, so the device
				    // receives the stored values again alongside the new funcSet.
				    xwjPacket.never= xwjBox.FixedInfo.Never;
				    xwjPacket.effective= xwjBox.FixedInfo.EfectiveDate;
				    // The funcSet array is assigned by reference. Changing it before the packet is
				    // serialized changes what is sent.
				    xwjPacket.funcSet = funcSet;
					SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
				}
			} catch (Exception ex) {
								LogNC.LogErr(ex.ToString());
			}
		}
        /// <summary>
        /// 设置工具信息
        /// </summary>
        public void SendCaliToolInfo(DevType.type devType, ushort sDevID, int boxID, CaliXwjBox xwjBox, 
            CaliEnum.XwjInfoSetTypes setType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetEffectiveFunc xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetEffectiveFunc, boxID - 1, 0) as CaliXWJSetEffectiveFunc;
                if (xwjPacket != null)
                {
                    // setType comes from the caller. Only MultimeterBins and BorrowInfo fill extra
                    // fields; any other type sends just setType.
                    xwjPacket.setType = (byte)setType;
                    if (xwjPacket.setType == (byte)CaliEnum.XwjInfoSetTypes.MultimeterBins)
                    {
                        // The serial field is a fixed 24 bytes. Unused trailing bytes stay zero.
                        xwjPacket.MutiMeterSN = new byte[24];
                        byte[] bindSN = xwjBox.FixedInfo.BindMultimeterSn;
                        // At most 24 bytes are copied. A 10-byte serial fills the first 10 bytes
                        // and leaves 14 zeros, while a 30-byte serial keeps only its first 24
                        // bytes.
                        int len = 24;
                        if (bindSN.Length < 24)
                        {
                            len = bindSN.Length;
                        }
                        Array.Copy(bindSN, xwjPacket.MutiMeterSN, len);
                        xwjPacket.BindSNTime = xwjBox.FixedInfo.BindMultimeterDate;
                    }
                    else if (xwjPacket.setType == (byte)CaliEnum.XwjInfoSetTypes.BorrowInfo)
                    {
                        xwjPacket.BorrowPerson = new byte[8];
                        // Encoding.Default is the system ANSI code page on .NET Framework and
                        // UTF-8 on .NET Core, so the byte count depends on the runtime and locale.
                        byte[] borrower = System.Text.Encoding.Default.GetBytes(xwjBox.FixedInfo.Borrower);
                        // The name is cut to 8 bytes. A 12-byte encoding keeps its first 8 bytes,
                        // which can split a multibyte character, and a 5-byte one leaves 3
                        // trailing zeros.
                        int len = 8;
                        if (borrower.Length < 8)
                        {
                            len = borrower.Length;
                        }
                        Array.Copy(borrower, xwjPacket.BorrowPerson, len);
                        xwjPacket.BorrowTime = xwjBox.FixedInfo.BorrowTime;
                    }
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 查询工具信息
        /// </summary>
        public void SendCaliXwjGetFixInfo(DevType.type devType, ushort sDevID, int boxID,
            CaliEnum.GetXwjFixInfoTypes infoType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJGetFixInfo xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_GetFixInfo , boxID - 1, 0) as CaliXWJGetFixInfo;
                if (xwjPacket != null)
                {
                    // The requested info kind is sent as its byte value.
                    xwjPacket.infoType = (byte)infoType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
   
        /// <summary>
        /// 分层控制电源
        /// </summary>
        public void SendCaliXwjCtrlPower(DevType.type devType, ushort sDevID, int boxID, byte LayerID,byte plantPos, bool bPower, 
            CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJCtrlPower xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_CtrlPower, boxID - 1, 0 ) as CaliXWJCtrlPower;
                if (xwjPacket != null)
                {
                    // LayerID goes into Floor and plantPos into PlantPlace unchanged.
                    xwjPacket.Floor = LayerID;
                    // Status is the inverse of bPower: true sends 0 and false sends 1.
                    xwjPacket.Status = bPower ? (byte)0 : (byte)1;
                    xwjPacket.PlantPlace = plantPos;
                    // The board address is a fixed 0x20 for every call and is not taken from any
                    // argument.
                    xwjPacket.BoardAddr = 0x20;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
       	
		/// <summary>
		///      工装设备特设功能
		/// </summary>
		public void SendCaliXwjPeculiarFunction(DevType.type devType,ushort sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
		{
			// Only the command type and box are sent, with no extra fields.
			SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_PeculiarFunction, caliCmdReply);
		}

        /// <summary>
        /// 获取辅助通道数据
        /// </summary>
        public void SendCaliXwjGetAuxTempOffsetOrPresure(DevType.type devType, ushort sDevID, 
            int boxID, CaliEnum.CaliXwjPressTempCmdTypes cmdType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Both overloads use the SetPresOrTemp packet. cmdType decides the operation, and
                // this overload sends no offsets.
                CaliXWJPresureOrTempSet xwjPacket =CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetPresOrTemp, boxID - 1 , 0) as CaliXWJPresureOrTempSet;

                if (xwjPacket != null)
                {
                    // cmdType is converted by numeric value into a different enum type, so the two
                    // enums must keep matching numbers for each command.
                    xwjPacket.CmdType = (Common.Cail.CailEnum.GetOrSetPresureOrTemp)cmdType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }


        /// <summary>
        /// 设置辅助温度的偏移
        /// </summary>
        public void SendCaliXwjGetAuxTempOffsetOrPresure(DevType.type devType, ushort sDevID,
            int boxID, CaliEnum.CaliXwjPressTempCmdTypes cmdType,short[] arraryChnl,CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // This overload also carries eight per-channel temperature offsets.
                CaliXWJPresureOrTempSet xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetPresOrTemp, boxID - 1, 0) as CaliXWJPresureOrTempSet;

                if (xwjPacket != null)
                {
                    xwjPacket.CmdType = (Common.Cail.CailEnum.GetOrSetPresureOrTemp)cmdType;
                    // arraryChnl must hold at least eight values: index i goes into
                    // tempOffset(i+1), so arraryChnl[0] becomes tempOffset1. A shorter array
                    // throws, and the exception is logged with nothing sent.
                    xwjPacket.tempOffset1 = arraryChnl[0];
                    xwjPacket.tempOffset2 = arraryChnl[1];
                    xwjPacket.tempOffset3 = arraryChnl[2];
                    xwjPacket.tempOffset4 = arraryChnl[3];
                    xwjPacket.tempOffset5 = arraryChnl[4];
                    xwjPacket.tempOffset6 = arraryChnl[5];
                    xwjPacket.tempOffset7 = arraryChnl[6];
                    xwjPacket.tempOffset8 = arraryChnl[7];
                    
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 校准工具输出 单一通道输出功能
        /// </summary>
        public void SendCaliXwjSetToolMode(DevType.type devType, ushort sDevID, int boxID, int chlID,
            CaliEnum.ToolCaliModes toolCalimode,byte nRangeIndex,double Voltage,byte PwrSrcType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // The factory gets channel 0 here. The target channel travels in the Chl field
                // instead, set below.
                CaliXWJSetToolMode xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetToolMode,
                    boxID - 1, 0) as CaliXWJSetToolMode;
                if (xwjPacket != null)
                {
                    
                    //通道内阻功能
                    if (toolCalimode == CaliEnum.ToolCaliModes.InnerResistanceParamter_50R ||
                        toolCalimode == CaliEnum.ToolCaliModes.InnerResistanceParamter_non50R ||
                        toolCalimode == CaliEnum.ToolCaliModes.InnerResistanceParamter_Reset
                        )
                    {
                        // Inner-resistance modes send only mode, range and zero-based channel.
                        // VolRef, Voltage and PwrSrcType keep the factory's values.
                        xwjPacket.CalMode = (byte)toolCalimode;
                        xwjPacket.range = nRangeIndex;
                        xwjPacket.Chl = (short)(chlID-1);
                    }
                    else
                    {
                        // All other modes force VolRef to 0 and add the voltage and power-source
                        // type.
                        xwjPacket.VolRef = 0;
                        xwjPacket.CalMode = (byte)toolCalimode;
                        xwjPacket.range = nRangeIndex;
                        // chlID is one-based, so channel 1 is sent as Chl 0.
                        xwjPacket.Chl = (short)(chlID - 1);
                        // The converted voltage is cast to int, which drops any fraction by
                        // truncating toward zero.
                        xwjPacket.Voltage = (int)SystemUnit.ToDisplayValue(Voltage, Unit.UnitIndex.Unit_Volatge);
                        xwjPacket.PwrSrcType = PwrSrcType;
                    }
                   
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }

            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 开关工装输出 单一通道输出功能 
        /// </summary>
        public void SendCaliXwjSetToolOutPutVoltage(DevType.type devType, ushort sDevID, int boxID, int chlID,
            double Voltage, byte PwrSrcType, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // Unlike SendCaliXwjSetToolMode, the channel is given to the factory as chlID - 1
                // rather than written to a packet field.
                CaliXWJSetToolOutPutVoltage xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetToolOutputVoltage,
                    boxID - 1, chlID - 1) as CaliXWJSetToolOutPutVoltage;
                if (xwjPacket != null)
                {
                    // The converted voltage is cast to uint here, not int, which also drops any
                    // fraction.
                    xwjPacket.Voltage = (uint)SystemUnit.ToDisplayValue(Voltage, Unit.UnitIndex.Unit_Volatge);
                    xwjPacket.PwrSrcType = PwrSrcType;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }

            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }

        /// <summary>
        /// 获取数字表数据
        /// </summary>
        public void SendCaliXwjGetMeterValue(DevType.type devType, ushort sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Only the command type and box are sent.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_GetMeterValue, caliCmdReply);
        }


        /// <summary>
        /// 获取当前档位阻值
        /// </summary>
        public void SendCaliXwjGetResisValue(DevType.type devType, ushort sDevID, int boxID, int chlID,
            byte iRangeIndex, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                // The box and channel are both converted to zero-based indexes for the factory.
                CaliXWJGetResisValue xwjPacket =CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_GetResisValue,
                    boxID - 1, chlID - 1 ) as CaliXWJGetResisValue;
                if (xwjPacket != null)
                {
                    xwjPacket.rangeIndexNum = iRangeIndex;
                    // The range index is also stored on caliCmdReply, so the reply object records
                    // which range was requested.
                    caliCmdReply.RangeIndex = iRangeIndex;
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }


        /// <summary>
        /// 设置当前档位阻值
        /// </summary>
        public void SendCaliXwjSetResisValue(DevType.type devType, ushort sDevID, int boxID, 
            int chlID, byte iRangeIndex, double dImpedance, CaliCmdReplyMsg caliCmdReply)
        {
            try
            {
                CaliXWJSetResisValue xwjPacket = CaliCmdPacketFactory.CreateXwjPacketInfo(
                    CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_SetResisValue,
                    boxID - 1, chlID - 1) as CaliXWJSetResisValue;
                if (xwjPacket != null)
                {
                    xwjPacket.rangeIndexNum = iRangeIndex;
                    // The converted resistance is narrowed from double to float before encoding,
                    // so digits beyond float precision are lost.
                    float newValue = Convert.ToSingle(SystemUnit.ToDisplayValue(dImpedance, Unit.UnitIndex.Unit_Resistance));
                    // BitConverter.GetBytes yields the four IEEE 754 bytes of the float in the
                    // machine's byte order, which is little-endian on x86 and x64.
                    xwjPacket.NewValue = System.BitConverter.GetBytes(newValue);
                    SendCaliXwjPacket(devType, sDevID, boxID, xwjPacket, caliCmdReply);
                }
            }
            catch (Exception ex)
            {
                LogNC.LogErr(ex.ToString());
            }
        }
        /// <summary>
        /// 工装获取当前输出的值
        /// </summary>
        public void SendToolGetRTInfo(DevType.type devType, ushort sDevID, int boxID, int chlID, CaliCmdReplyMsg caliCmdReply)
        {
            // Passes the one-based channel to the overload together with the running-parameter
            // command type.
            SendCaliXwjPacket(devType, sDevID, boxID, chlID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_GetRunningParam, caliCmdReply);
        }

        /// <summary>
        /// 复位设备板
        /// </summary>
        public void SendCaliXwjSetResetValue(DevType.type devType, ushort sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Sends the reset command type for the whole box, with no channel.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacketReset, caliCmdReply);
        }

        /// <summary>
        /// 检查设备板心跳包
        /// </summary>
        public void SendCaliXwjCheckDevStatus(DevType.type devType, ushort sDevID, int boxID, CaliCmdReplyMsg caliCmdReply)
        {
            // Sends the device-status command type for the whole box.
            SendCaliXwjPacket(devType, sDevID, boxID, CaliEnum.CaliXwjPacketTypes.CaliXwjPacket_GetDevStatus, caliCmdReply);
        }

 
        /// <summary>
        /// 处理校正仪转发
        /// </summary>
        private void OnCailZwjResp(CaliZWJPacket pack, CaliCmdReplyMsg reply)
        {
            try
            {
                // Routing is by CmdIDEx2 cast to CaliZwjPacketTypes. Unknown values hit the
                // default branch and leave reply unchanged.
                switch ((CaliEnum.CaliZwjPacketTypes)pack.CmdIDEx2)
                {
                    case CaliEnum.CaliZwjPacketTypes.CaliZwjPacket_CheckWork:
                        OnRespCaliZwjPacketCheckWork(pack, reply);
                        break;
                    case CaliEnum.CaliZwjPacketTypes.CaliZwjPacket_Occupy:
                        OnRespCaliZwjPacketOccupy(pack, reply);
                        break;
                    case CaliEnum.CaliZwjPacketTypes.CaliZwjPacket_QueryOccupy:
                        OnRespCaliZwjPacketQueryOccupy(pack, reply);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Each handler catches its own errors, so this catch mainly covers failures
                // outside them. The reply is still marked as an exception so it does not stay
                // pending.
                reply.SetRespException();
                LogNC.LogErr("OnCailZwjResp Exception"+ ex.ToString());
            }
        }
        /// <summary>
        /// 校正仪 查询小工具是否工作 回应
        /// </summary>
        private void OnRespCaliZwjPacketCheckWork(CaliZWJPacket pack, CaliCmdReplyMsg reply)
        {
            try
            {
                // A null from the as cast means the packet object is not the check-work response
                // class. This is reported as an exception, not as a device failure.
                CaliPacketZWJCheckWorkResp respZwj = pack as CaliPacketZWJCheckWorkResp;
                if (respZwj == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("{0}-{1} OnRespCaliZwjPacketCheckWork respZwj null", reply.DevType, reply.DevID));
                    return;
                }
                // Each entry pairs a zero-based box index with a status byte. The index is
                // converted back to a one-based box ID, so key 0 updates box 1.
                for(int i = 0; i < respZwj.DevWorkStatusList.Count; i++)
                {
                    KeyValuePair<int, byte> kvp = respZwj.DevWorkStatusList[i];
                    CaliXwjBox xwjBox = LookForCaliXwjBox(reply.DevType, reply.DevID, kvp.Key + 1);
                    // Any non-zero status byte counts as working, and only 0 means idle.
                    xwjBox.IsWorking = kvp.Value != 0;
                }
                

                // Box states are updated before Result is checked, so they are applied even when
                // the response reports failure.
                reply.Result = respZwj.Result;
                // Result 0 means success, and any other value marks the reply as failed while
                // keeping the code in reply.Result.
                if(respZwj.Result == 0)
                {
                    reply.SetRespSuccess();
                }
                else
                {
                    reply.SetRespFail();
                }
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr("OnRespCaliZwjPacketCheckWork Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// 处理校正仪 设置或清空 占用
        /// </summary>
        private void OnRespCaliZwjPacketOccupy(CaliZWJPacket pack, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliPacketZWJOccupyResp respZwj = pack as CaliPacketZWJOccupyResp;
                if (respZwj == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("{0}-{1} OnRespCaliZwjPacketOccupy zwjResp null", reply.DevType, reply.DevID));
                    return;
                }

                // Unlike the other handlers, this one changes no box or channel state. It only
                // records the result code.
                reply.Result = respZwj.Result;
                if (respZwj.Result == 0)
                {
                    reply.SetRespSuccess();
                }
                else
                {
                    reply.SetRespFail();
                }
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr("OnRespCaliZwjPacketOccupy Exception:" + ex.ToString());
            }
        }
        /// <summary>
        /// 处理校正仪 查询占用通道
        /// </summary>
        private void OnRespCaliZwjPacketQueryOccupy(CaliZWJPacket pack, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliPacketZWJCheckOccupyResp respZwj = pack as CaliPacketZWJCheckOccupyResp;
                if (respZwj == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("{0}-{1} OnRespCaliZwjPacketQueryOccupy zwjResp null", reply.DevType, reply.DevID));
                    return;
                }
                // A non-zero result returns before any channel is touched. On this path
                // reply.Result is not assigned; the code appears only in the log.
                if (respZwj.Result != 0)
                {
                    reply.SetRespFail();
                    LogNC.LogErr(string.Format("{0}-{1} 查询被占用下位机回应 失败：{2}",
                        reply.DevType, reply.DevID,respZwj.Result));
                    return;
                }

                // Each entry pairs a group index with an 8-bit mask, and bit j marks channel
                // group*8+j. For example, key 2 with value 0x05 marks channels 16 and 18 as
                // occupied and clears 17 and 19 through 23.
                for(int i=0; i < respZwj.SubDevChlID.Count; i++)
                {
                    KeyValuePair<int, byte> kvp = respZwj.SubDevChlID[i];
                    // All eight bits are visited, so channels whose bit is 0 are actively set to
                    // not occupied rather than left alone.
                    for(int j = 0; j < 8; ++j)
                    {
                        bool bOccupy = (kvp.Value & (1 << j)) != 0;
                        int chlGlobalID = kvp.Key * 8 + j;
                        CaliXwjChannel xwjChannel = LookForCaliChl(reply.DevType, reply.DevID, chlGlobalID);
                        xwjChannel.IsOccupy = bOccupy;
                    }
                }

                // Success is set before Result is stored. Code reacting to the success state at
                // that moment may still see the previous Result.
                reply.SetRespSuccess();
                reply.Result = respZwj.Result;
            }
            catch (Exception ex)
            {
                reply.SetRespException();
                LogNC.LogErr("OnRespCaliZwjPacketQueryOccupy Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 字节数组 解析得到设备板编号
        /// </summary>
        private bool GetXwjIdAndCmdType(BTSCS.PacketProtoResp resp, CaliZWJPacket pack, out int nXwjId,
            out CaliEnum.CaliXwjPacketTypes xwjCmdType)
        {
            // The out values are preset so that every false return leaves ID 0 and
            // CaliXwjPacketInvalid.
            nXwjId = 0;
            xwjCmdType = CaliEnum.CaliXwjPacketTypes.CaliXwjPacketInvalid;
            try
            {       
                //这里应该传入准确的分发消息结构体 不然得不到
                CaliPacketZWJMsgTransmitResp respZwj = pack as CaliPacketZWJMsgTransmitResp;
                // Only the message-transmit response class carries a relayed board buffer. Any
                // other packet class fails here.
                if (respZwj == null)
                {
                    LogNC.LogErr(string.Format("{0}-{1} GetXwjID respZwj null", (DevType.type)resp.DevType, resp.DevID));
                    return false;
                }
                byte[] pBuffer =respZwj.GetXwjMsgBuffer();   
               
                // The buffer must be at least CaliXWJPacket.MaxMsgSize bytes long. Shorter or
                // missing buffers are logged and rejected before any byte is read.
                if (pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize)
                {
                    LogNC.LogErr(string.Format("{0}-{1} GetXwjID pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize", (DevType.type)resp.DevType, resp.DevID));
                    return false;
                }
                // Byte 0 holds the zero-based board index, converted to the one-based ID used
                // elsewhere, so 0x04 gives board 5.
                nXwjId = pBuffer[0] +1;
                // Byte 2 holds the command type, and byte 1 is not read here.
                xwjCmdType = (CaliEnum.CaliXwjPacketTypes)pBuffer[2];

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false. The out values may still hold
                // whatever was assigned before the failure.
                LogNC.LogErr(ex.ToString());
                return false;
            }
        }
	}
}
