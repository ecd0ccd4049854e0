/*
 * Sends calibration commands to lower-level devices wrapped in transmit requests, and decodes the
 * calibration replies the server forwards in two framings. Each send method asks CaliPacketFactory
 * for an inner packet, converts the one-based box and channel numbers to zero-based indices, fills
 * in its fields and passes it to SendCaliZWJPacket as a MsgTransmitReq. A reply goes through
 * envelope decoding, outer packet creation from a type byte, length, header and CRC checks, an
 * optional claim by OnRespCaliNewStack, and a session match. It is then dispatched on the outer
 * command id and, for transmit replies, on the inner type byte. _OnRespZwjPackType and
 * _OnRespXwjPackType are reset before each dispatch, set during it and read when the packet is
 * logged. A reply that succeeds raises CaliOk and triggers SendNextCmd.
 */
namespace Network
{
    using BTSCS;
    using BTSPLUS;
    using Common;
    using Common.Cail;
    using NetworkBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class Client : OnLineEx, IClient
    {
        #region 校准

        /// <summary>
        /// Asks for the box's special function. boxID is one-based, so boxID 1 becomes box index 0,
        /// and the channel index is fixed at 0.
        /// </summary>
        public void SendCaliXWJPeculiarFunction(Common.DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJPacket xwjPck = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PeculiarFunction, boxID - 1, 0);
            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwjPck, cailMessage);
        }

        /// <summary>
        /// This overload sets only CmdType, so any offset fields keep whatever values the factory
        /// gave them.
        /// </summary>
        public void SendCaliXWGetAuxTempOffsetOrPresure(Common.DevType.type devType, ushort sDevID, int boxID, Common.Cail.CailEnum.GetOrSetPresureOrTemp cmdType, CailMessage cailMessage)
        {
            // The factory result is cast with as, so the packet is used as a
            // CaliXWJPresureOrTempSet whose CmdType chooses between getting and setting.
            NetworkBase.CaliXWJPresureOrTempSet xwjPck = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PresureOrTempSet, boxID - 1, 0) as NetworkBase.CaliXWJPresureOrTempSet;
            xwjPck.CmdType = cmdType;
            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwjPck, cailMessage);
        }

        /// <summary>
        /// 采集探头
        /// </summary>
        public void SendCaliXWGetAuxTempOffsetOrPresure(Common.DevType.type devType, ushort sDevID, int boxID, Common.Cail.CailEnum.GetOrSetPresureOrTemp cmdType, short[] arraryChnl, CailMessage cailMessage)
        {
            // This overload also copies eight per-channel values into the packet, in the same way
            // as the overload above.
            NetworkBase.CaliXWJPresureOrTempSet xwjPck = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.PresureOrTempSet, boxID - 1, 0) as NetworkBase.CaliXWJPresureOrTempSet;
            xwjPck.CmdType = cmdType;

            // arraryChnl needs at least eight elements. Elements 0 to 7 go to tempOffset1 through
            // tempOffset8 in order, and any extra elements are ignored. A shorter array throws
            // IndexOutOfRangeException before anything is sent.
            xwjPck.tempOffset1 = arraryChnl[0];
            xwjPck.tempOffset2 = arraryChnl[1];
            xwjPck.tempOffset3 = arraryChnl[2];
            xwjPck.tempOffset4 = arraryChnl[3];
            xwjPck.tempOffset5 = arraryChnl[4];
            xwjPck.tempOffset6 = arraryChnl[5];
            xwjPck.tempOffset7 = arraryChnl[6];
            xwjPck.tempOffset8 = arraryChnl[7];

            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwjPck, cailMessage);
        }

        /// <summary>
        /// Sets the tool's calibration mode, range and channel. A voltage and power source type are
        /// also sent for every mode except the two internal-resistance modes.
        /// </summary>
        public void SendCaliXWJSetToolMode(Common.DevType.type devType, ushort sDevID, int boxID, int chlID, byte calmode, byte nRangeIndex, double Voltage, byte PwrSrcType, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJSetToolMode xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.SetToolMode, boxID - 1, chlID - 1) as NetworkBase.CaliXWJSetToolMode;
            // If the factory does not return a CaliXWJSetToolMode, nothing is sent and nothing is
            // logged.
            if (xwj != null)
            {
                // Both internal-resistance modes send only mode, range and channel, and leave
                // VolRef, Voltage and PwrSrcType as created.
                if (calmode == (byte)Common.NewCali.CaliEnum.ToolCaliModes.InnerResistanceParamter_50R ||
                    calmode == (byte)Common.NewCali.CaliEnum.ToolCaliModes.InnerResistanceParamter_non50R)
                {
                    xwj.CalMode = calmode;
                    xwj.range = nRangeIndex;
                    // The channel goes into the packet as zero-based, as in the factory call, so
                    // chlID 3 becomes Chl 2.
                    xwj.Chl = (short)(chlID - 1);
                }
                else
                {
                    // In every other mode VolRef is written as 0.
                    xwj.VolRef = 0;
                    xwj.CalMode = calmode;
                    xwj.range = nRangeIndex;
                    xwj.Chl = (short)(chlID - 1);
                    // The voltage is converted with SystemUnit.ToDisplayValue for the voltage unit
                    // and then truncated toward zero to an int, which drops any fraction left
                    // after conversion.
                    xwj.Voltage = (int)SystemUnit.ToDisplayValue(Voltage, Unit.UnitIndex.Vol);
                    xwj.PwrSrcType = PwrSrcType;
                }
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Sets the tool's output voltage and power source type for one channel. It is skipped
        /// silently when the factory returns another packet type.
        /// </summary>
        public void SendCaliXWJSetToolOutPutVoltage(Common.DevType.type devType, ushort sDevID, int boxID, int chlID, double Voltage, byte PwrSrcType, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJSetToolOutPutVoltage xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.SetToolOutPutVoltage, boxID - 1, chlID - 1) as NetworkBase.CaliXWJSetToolOutPutVoltage;
            if (xwj != null)
            {
                // Uses the same voltage conversion as SendCaliXWJSetToolMode, but the field here
                // is unsigned, so the result is cast to uint.
                xwj.Voltage = (uint)SystemUnit.ToDisplayValue(Voltage, Unit.UnitIndex.Vol);
                xwj.PwrSrcType = PwrSrcType;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Requests the meter reading for a box. The channel index is fixed at 0.
        /// </summary>
        public void SendCaliXWJGetMeterValue(Common.DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJPacket xwjPck = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.GetMeterValue, boxID - 1, 0);
            this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwjPck, cailMessage);
        }

        /// <summary>
        /// Requests the resistance value of one channel at the given range index.
        /// </summary>
        public void SendCaliXWJGetResisValue(Common.DevType.type devType, ushort sDevID, int boxID, int chlID, byte iRangeIndex, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJGetResisValue xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.CaliGetResisValueReq, boxID - 1, chlID - 1) as NetworkBase.CaliXWJGetResisValue;
            if (xwj != null)
            {
                xwj.rangeIndexNum = iRangeIndex;
                // The range index is also written into the caller's cailMessage, which goes to
                // SendCaliZWJPacket along with the packet.
                cailMessage.nRangeIndex = iRangeIndex;
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Writes a new resistance value for one channel and range.
        /// </summary>
        public void SendCaliXWJSetResisValue(Common.DevType.type devType, ushort sDevID, int boxID, int chlID, byte iRangeIndex, double dImpedance, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJSetResisValue xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.CaliSetResisValueReq, boxID - 1, chlID - 1) as NetworkBase.CaliXWJSetResisValue;
            if (xwj != null)
            {
                xwj.rangeIndexNum = iRangeIndex;
                // The impedance is converted with the impedance unit and narrowed to a 4-byte
                // float. This keeps about seven significant digits.
                double d = SystemUnit.ToDisplayValue(dImpedance, Unit.UnitIndex.Impedance);
                // BitConverter.GetBytes gives the float's bytes in the machine's byte order, which
                // is little-endian on common platforms.
                xwj.NewValue = BitConverter.GetBytes(Convert.ToSingle(d));
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Requests real-time tool information for one channel. Only box and channel are set.
        /// </summary>
        public void SendToolGetRTInfo(Common.DevType.type devType, ushort sDevID, int boxID, int chlID, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJGetToolRTInfo xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.GetToolRT, boxID - 1, chlID - 1) as NetworkBase.CaliXWJGetToolRTInfo;
            if (xwj != null)
            {
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Sends a box-level reset-value request with channel index 0. It is skipped when the
        /// factory returns another type.
        /// </summary>
        public void SendCaliXWJSetResetValue(Common.DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJSetResetValue xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.SetResetValue, boxID - 1, 0) as NetworkBase.CaliXWJSetResetValue;
            if (xwj != null)
            {
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// Sends a box-level device status check with channel index 0. It is skipped when the
        /// factory returns another type.
        /// </summary>
        public void SendCaliXWJCheckDevStatus(Common.DevType.type devType, ushort sDevID, int boxID, CailMessage cailMessage)
        {
            NetworkBase.CaliXWJCheckDevStatus xwj = NetworkBase.CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.CaliXWJPacketType.CheckDevStatus, boxID - 1, 0) as NetworkBase.CaliXWJCheckDevStatus;
            if (xwj != null)
            {
                this.SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.MsgTransmitReq, xwj, cailMessage);
            }
        }

        /// <summary>
        /// 新8路高精校准公司协议
        /// </summary>
        private void OnRespCailMsg(List<byte> data)
        {
            // Any exception from decoding, dispatching or the follow-up sends is caught at the end
            // and logged, and the reply is dropped.
            try
            {
                // The payload parser is attached before Decode so the envelope payload is read as
                // ProtocCaliResp. A negative Decode result means the envelope could not be parsed.
                PacketProtoResp protoResp = new PacketProtoResp(0);
                protoResp.ParseProto += ProtocCaliResp.ParseFrom;
                if (protoResp.Decode(data.ToArray()) < 0)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败"));
                    return;
                }

                // In this framing the outer packet type is at index 2, so at least 3 bytes are
                // needed. A buffer of 2 bytes or fewer is dropped without a log entry.
                byte[] buf = ((ProtocCaliResp)protoResp.Proto).CaliValue.ToArray();
                if (buf.Length <= 2)
                {
                    return;
                }

                // The factory picks the packet class from buf[2]. Null means the type byte has no
                // known class.
                CaliZWJPacket pack = CaliPacketFactory.CreatePackageInfo((CailEnum.CaliPacketZWJType)buf[2]);
                if (pack == null)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败packet == null"));
                    return;
                }
                // The packet is decoded before the header and CRC are checked. A failed check
                // after this still discards the decoded packet.
                if (pack.Decode(buf) < 0)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败packet Decode err"));
                    return;
                }
                // Checks the minimum length, the version-0 header and CRC32. Failures are logged
                // inside the check.
                if (!CheckMiddleRecvBuffer_V0(buf))
                {
                    return;
                }
                // OnRespCaliNewStack gets the reply first. When it returns true, the reply is
                // treated as fully handled and none of the steps below run.
                if (OnRespCaliNewStack(pack, buf, protoResp.DevType, protoResp.DevID, protoResp.Result))
                    return;
                //将session绑定的数据发给需要的客户端
                CailMessage cailMessage = GetCailMessage(protoResp);
                // A reply whose SessionID differs from the stored message's is dropped. When
                // GetCailMessage finds no message, the reply is still processed and cailMessage
                // stays null.
                if (cailMessage != null && cailMessage.SessionID != pack.SessionID)
                {
                    return;
                }
                // The type fields are reset so that the log line below shows Invalid for any level
                // the dispatch did not reach. For example, a transmit reply with a short inner
                // buffer leaves the inner type as Invalid.
                _OnRespZwjPackType = CailEnum.CaliPacketZWJType.Invalid;
                _OnRespXwjPackType = CailEnum.CaliXWJPacketType.Invalid;
                CaliResult respMain = new CaliResult();
                respMain.DevType = protoResp.DevType;
                respMain.DevID = protoResp.DevID;
                // The result starts as successful. Handlers only lower it, and outer types the
                // dispatcher does not handle leave it true.
                respMain.cailResult = true;

                this.OnRespCailMsgHandle(pack, respMain);
                // The log entry records both packet types and a status of 1 for success or 2 for
                // failure.
                LogCaliPacket.LogHit(GetstrPacket(buf.ToList(), (int)_OnRespZwjPackType, (int)_OnRespXwjPackType, (byte)(respMain.cailResult ? 1 : 2)));
                if (!respMain.cailResult)
                {
                    return;
                }
                // Only a successful reply gets this far. CaliOk carries the matched cailMessage,
                // and SendNextCmd is then asked for the next FixTask command with the envelope
                // result.
                SendMsgToParent_Fastest(NetEvent.type.CaliOk, respMain.DevType, respMain.DevID, 0, cailMessage);
                ///发下一个指令
                SendNextCmd((Common.DevType.type)protoResp.DevType, protoResp.DevID, CmdToSvr.CmdType.FixTask, protoResp.Result);
            }
            catch (Exception e1)
            {
                this.LogErr("OnRespCailMsg Exception" + e1.ToString());
            }
        }

        /// <summary>
        /// 新8路高精校准PLUS协议 
        /// </summary>
        private void OnRespCaliPlus(List<byte> data)
        {
            // Handles the PLUS framing. It follows the same steps as OnRespCailMsg, with a
            // different envelope and type byte position and a version-1 header check.
            try
            {
                // TRespCali is attached as the payload parser before Decode. A negative Decode
                // result drops the reply after logging.
                PacketPlusResp protoResp = new PacketPlusResp(0);
                protoResp.ParseProto += TRespCali.ParseFrom;
                if (protoResp.Decode(data.ToArray()) < 0)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败"));
                    return;
                }

                // In this framing the outer packet type is at index 1, so at least 2 bytes are
                // needed. Shorter buffers are dropped without logging.
                byte[] buf = ((TRespCali)protoResp.Proto).Buf.ToArray();
                if (buf.Length <= 1)
                {
                    return;
                }

                // If the factory returns null or a packet that is not a CaliBasePacketResp, the as
                // cast gives null and the reply is rejected below.
                CaliBasePacketResp pack = CaliPacketFactory.CreatePackageInfo((CailEnum.CaliPacketZWJType)buf[1]) as CaliBasePacketResp;
                if (pack == null)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败packet == null"));
                    return;
                }
                // The protocol version and the envelope's extended result are set before Decode
                // runs, so they are in place during decoding.
                pack.ProtocolVersion = 1;
                pack.resultVersion_1 = protoResp.ResultEx;
                if (pack.Decode(buf) < 0)
                {
                    this.LogErr(string.Format("服务器转发校准协议回应解包失败packet Decode err"));
                    return;
                }
                // Uses the version-1 header rule. Length and CRC are checked the same way as for
                // version 0.
                if (!CheckMiddleRecvBuffer_V1(buf))
                {
                    return;
                }
                if (OnRespCaliNewStack(pack, buf, protoResp.DevType, protoResp.DevID, protoResp.Result))
                    return;
                //将session绑定的数据发给需要的客户端
                CailMessage cailMessage = GetCailMessage(protoResp);
                // Same session rule as in OnRespCailMsg. Only a stored message with a different
                // SessionID blocks the reply.
                if (cailMessage != null && pack.SessionID != cailMessage.SessionID)
                {
                    return;
                }
                // Same reset of the logged packet types as in OnRespCailMsg, done before each
                // dispatch.
                _OnRespZwjPackType = CailEnum.CaliPacketZWJType.Invalid;
                _OnRespXwjPackType = CailEnum.CaliXWJPacketType.Invalid;
                CaliResult respMain = new CaliResult();
                respMain.DevType = protoResp.DevType;
                respMain.DevID = protoResp.DevID;
                respMain.cailResult = true;

                this.OnRespCailMsgHandle(pack, respMain);
                LogCaliPacket.LogHit(GetstrPacket(buf.ToList(), (int)_OnRespZwjPackType, (int)_OnRespXwjPackType, (byte)(respMain.cailResult ? 1 : 2)));
                if (!respMain.cailResult)
                {
                    return;
                }
                // Reached only on success. CaliOk is raised, and then the next FixTask command is
                // requested.
                SendMsgToParent_Fastest(NetEvent.type.CaliOk, respMain.DevType, respMain.DevID, 0, cailMessage);
                ///发下一个指令
                SendNextCmd((Common.DevType.type)respMain.DevType, respMain.DevID, CmdToSvr.CmdType.FixTask, protoResp.Result);
            }
            catch (Exception e1)
            {
                this.LogErr("OnRespCailMsg Exception" + e1.ToString());
            }
        }

        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="buf">校验的数据</param>
        /// <remarks>返回true：数据合法，否则不合法</remarks>
        private bool CheckMiddleRecvBuffer_V0(byte[] buf)
        {
            // Requires at least 6 bytes before the header and CRC are inspected. A 5-byte buffer
            // fails here.
            if (buf.Length < 6)
            {
                LogFile.LogErr(string.Format("packet length err: {0}", buf.Length));
                return false;
            }

            // A header failure logs the same length message as a length failure, so the log alone
            // cannot tell the two apart.
            if (!CaliZWJPacket.CheckHeader_V0(buf))
            {
                LogFile.LogErr(string.Format("packet length err: {0}", buf.Length));
                return false;
            }

            // On a CRC32 mismatch the whole buffer is logged as dash-separated hex pairs from
            // BitConverter.ToString.
            if (!CaliZWJPacket.CheckCRC32(buf))
            {
                LogFile.LogErr(string.Format("packet CRC Check err: {0}", BitConverter.ToString(buf)));
                return false;
            }
            return true;
        }
        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="buf">校验的数据</param>
        /// <remarks>返回true：数据合法，否则不合法</remarks>
        private bool CheckMiddleRecvBuffer_V1(byte[] buf)
        {
            // Same 6-byte minimum as the version-0 check.
            if (buf.Length < 6)
            {
                LogFile.LogErr(string.Format("packet length err: {0}", buf.Length));
                return false;
            }

            // The only difference from CheckMiddleRecvBuffer_V0 is that the header is checked
            // against the version-1 rule.
            if (!CaliZWJPacket.CheckHeader_V1(buf))
            {
                LogFile.LogErr(string.Format("packet length err: {0}", buf.Length));
                return false;
            }

            if (!CaliZWJPacket.CheckCRC32(buf))
            {
                LogFile.LogErr(string.Format("packet CRC Check err: {0}", BitConverter.ToString(buf)));
                return false;
            }
            return true;
        }
        private void OnRespCailMsgHandle(CaliZWJPacket pack, CaliResult respMain)
        {
            try
            {
                // The outer type is recorded before branching, so the log shows it even when a
                // handler fails.
                _OnRespZwjPackType = (CailEnum.CaliPacketZWJType)pack.CmdIDEx2;
                // CmdIDEx2 values not listed here are ignored and leave cailResult true.
                switch (pack.CmdIDEx2)
                {
                    case (ushort)CailEnum.CaliPacketZWJType.MsgTransmitResp: HandleXWJProtocol(pack, respMain); break;
                    case (ushort)CailEnum.CaliPacketZWJType.CheckWorkResp:
                        HandleQueryWorkStatusAck(pack, respMain);
                        break;
                    case (ushort)CailEnum.CaliPacketZWJType.OccupyResp:
                        HandleOccupiedDeviceChannelResponse(pack, respMain);
                        break;
                    case (ushort)CailEnum.CaliPacketZWJType.CheckOccupyResp:
                        HandleQueryOccupiedResponse(pack, respMain);
                        break;
                    default: break;
                }
            }
            catch (Exception e)
            {
                // An exception here is only logged. cailResult keeps whatever value it had when
                // the exception was thrown.
                LogErr("OnRespCailMsgHandle Exception" + e.ToString());
            }
        }
        private void HandleOccupiedDeviceChannelResponse(CaliZWJPacket pack, CaliResult respMain)
        {
            try
            {
                // If the packet is not an occupy reply, the error is logged and cailResult is left
                // unchanged.
                CaliPacketZWJOccupyResp respZwj = pack as CaliPacketZWJOccupyResp;
                if (respZwj == null)
                {
                    LogNC.LogErr("HandleOccupyDevChlAck zwjResp null");
                    return;
                }
                // The device channel counts as occupied successfully only when Result is 0.
                respMain.cailResult = (respZwj.Result == 0);
            }
            catch (Exception e1)
            {
                LogNC.LogErr("HandleOccupyDevChlAck Exception:" + e1.ToString());
            }
        }

        private void HandleQueryOccupiedResponse(CaliZWJPacket pack, CaliResult respMain)
        {
            try
            {
                // If the packet is not a check-occupy reply, the error is logged and cailResult is
                // left unchanged.
                CaliPacketZWJCheckOccupyResp respZwj = pack as CaliPacketZWJCheckOccupyResp;
                if (respZwj == null)
                {
                    LogErr("HandleQueryOccupyDevAck zwjResp null");
                    return;
                }
                // On a non-zero result the occupancy flags are left unchanged and the reply fails.
                if (respZwj.Result != 0)
                {
                    LogErr(string.Format("{0}", "查询被占用下位机回应 失败：" + respZwj.Result));
                    respMain.cailResult = false;
                    return;
                }
                // Each entry's Key is a group of eight channels, and the low eight bits of Value
                // mark occupied channels. For example, Key 1 with Value 0x05 marks channels 8 and
                // 10 occupied and channels 9 and 11 to 15 free. Higher bits are ignored.
                foreach (var item in respZwj.SubDevChlID)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        bool IsOccupy = (item.Value & (1 << i)) != 0;
                        int chlId = item.Key * 8 + i;
                        // The flag is written straight onto the channel object returned by
                        // GetCailChannel for this device.
                        GetCailChannel((Common.DevType.type)respMain.DevType, respMain.DevID, chlId).IsOccupy = IsOccupy;
                    }

                }
                // Result was checked as zero above, so this assignment always sets true.
                respMain.cailResult = (respZwj.Result == 0);
            }
            catch (Exception e)
            {
                LogErr("HandleQueryOccupyDevAck Exception:" + e.ToString());
            }

        }

        private void HandleQueryWorkStatusAck(CaliZWJPacket pack, CaliResult respMain)
        {
            try
            {
                // If the packet is not a check-work reply, the error is logged and cailResult is
                // left unchanged.
                CaliPacketZWJCheckWorkResp respZwj = pack as CaliPacketZWJCheckWorkResp;
                if (respZwj == null)
                {
                    LogErr("HandleQueryWorkStatusAck respZwj null");
                    return;
                }
                // Each entry maps a box key to a work flag, and any non-zero value means the box
                // has work. These flags are written before Result is examined, so they are updated
                // even when the reply reports failure.
                foreach (var item in respZwj.DevWorkStatusList)
                {
                    GetCailBox((Common.DevType.type)respMain.DevType, respMain.DevID, item.Key).haveDevWork = item.Value != 0;
                }
                // The reply succeeds only when Result is 0.
                respMain.cailResult = (respZwj.Result == 0);
            }
            catch (Exception e1)
            {
                LogErr("HandleQueryWorkStatusAck Exception:" + e1.ToString());
            }
        }

        private void HandleXWJProtocol(CaliZWJPacket pack, CaliResult respMain)
        {
            try
            {
                // Transmit replies carry an inner packet. Any problem reaching that inner packet
                // marks the reply as failed.
                CaliPacketZWJMsgTransmitResp respZwj = pack as CaliPacketZWJMsgTransmitResp;
                if (respZwj == null)
                {
                    LogErr("HandleXWJProtocol respZwj null");
                    respMain.cailResult = false;
                    return;
                }

                byte[] pBuffer = respZwj.GetXwjMsgBuffer();
                // The inner buffer must be at least CaliXWJPacket.MaxMsgSize bytes. Shorter or
                // missing buffers fail, and the inner type stays Invalid in the log.
                if (pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize)
                {
                    LogErr("HandleXWJProtocol pBuffer == null || pBuffer.Length < CaliXWJPacket.MaxMsgSize");
                    respMain.cailResult = false;
                    return;
                }
                // The inner type byte is at index 2. A value of 0 fails the reply without a log
                // entry.
                if (pBuffer[2] == 0)
                {
                    respMain.cailResult = false;
                    return;
                }
                CailEnum.CaliXWJPacketType packXWJType = (CailEnum.CaliXWJPacketType)pBuffer[2];
                // The inner type is recorded before dispatch so the log line shows it whatever the
                // handler does.
                _OnRespXwjPackType = packXWJType;
                switch (packXWJType)
                {
                    case CailEnum.CaliXWJPacketType.ToolCmdResp: OnConnectResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetCartonNoResp: OnSetCartonNoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetBaseInfoResp: OnGetBaseInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetVoltBaseInfoResp: OnGetVoltBaseInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetVoltMaxMinLimitResp: OnSetVoltMaxMinLimitResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetChgCurrBaseInfoResp: OnGetChgCurrBaseInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetDisChgCurrBaseInfoResp: OnGetDisChgCurrBaseInfoResp(respZwj, respMain); break;
                    // Several reply types share one handler, as with the max-min replies here and
                    // the step replies below.
                    case CailEnum.CaliXWJPacketType.SetMaxMinResp:
                    case CailEnum.CaliXWJPacketType.SetDisChgMaxMinResp: OnSetMaxMinAck(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetCaliSegmentResp: OnGetCaliSegmentResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetCaliSegmentResp: OnSetCaliSegmentResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CaliXWJGetCaliDataResp: OnGetCaliXWJGetCaliDataResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetCaliDataResp: OnSetCaliDataResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetCaliBaseInfoResp: OnSetCaliBaseInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetCaliBaseInfoResp: OnGetCaliBaseInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetStepResp:
                    case CailEnum.CaliXWJPacketType.SetStep_N_Resp:
                    case CailEnum.CaliXWJPacketType.SetOtherStepResp:
                    case CailEnum.CaliXWJPacketType.SetStepExResp: OnSetStepResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetSampleInfoResp: OnGetSampleInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetVoltCurrResp: OnGetVoltCurrResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetChannelShutResp: OnSetChannelShutResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetAucChannelValueResp: OnGetAucChannelValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetTemperatureValueResp: OnGetTemperatureValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CaliXWJSetTresistorTableResp: OnCaliXWJSetTresistorTableResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CheckOperaResultResp: OnCheckOperaResultResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.StartOrEndCaliResp:
                    case CailEnum.CaliXWJPacketType.StartOrEndStep_N_Resp: OnStartOrEndCaliResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.InitEEPROMResp: OnInitEEPROMResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetValidRangeNumResp: OnSetValidRangeNumResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetCaliXWJSetTempTypeResp: OnSetCaliXWJSetTempTypeResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetDevConfigResp: OnSetDevConfigResp(respZwj, respMain); break;
                    // This type throws, and the catch below logs the exception and marks the reply
                    // as failed.
                    case CailEnum.CaliXWJPacketType.SetDevPsnResp: throw new Exception("未实现CaliXWJSetDevPsnResp");
                    case CailEnum.CaliXWJPacketType.GetFixInfoResp: OnGetFixInfoResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CtrlPowerResp: OnCtrlPowerResp(respZwj, respMain); break;

                    case CailEnum.CaliXWJPacketType.PeculiarFunctionResp: OnPeculiarFunctionResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetToolModeResp: OnSetToolModeResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.SetToolOutPutVoltageResp: OnSetToolOutPutVoltageResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetMeterValueResp: OnGetMeterValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CaliGetResisValueResp: OnGetResisValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CaliSetResisValueResp: OnSetResisValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.PresureOrTempSetResp: OnSetGetPresureOrTemp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetStartZeroPointResp: OnGetStartZeroPointResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.GetToolRTResp: OnGetToolRTInfoResp(respZwj, respMain); break;

                    case CailEnum.CaliXWJPacketType.SetResetValueResp: OnSetResetValueResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CheckDevStatusResp: OnCheckDevStatusResp(respZwj, respMain); break;
                    case CailEnum.CaliXWJPacketType.CaliXWJUnSupResp: OnCaliXWJUnSupResp(respZwj, respMain); break;
                    // An unrecognized inner type is only logged. cailResult stays true, so CaliOk
                    // is still raised for it.
                    default: LogErr(string.Format("Unrecognize CaliXWJPacketType: 0x{0:X}", (int)packXWJType)); break;
                }
            }
            catch (Exception e1)
            {
                // Exceptions from an individual reply handler are logged here, and the reply fails.
                LogErr("HandleXWJProtocol Exception" + e1.ToString());
                // Any exception from an individual handler ends up here.
                respMain.cailResult = false;
            }
        }
        private void OnCaliXWJUnSupResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            // An unsupported-command reply always fails, so neither CaliOk nor the next command
            // follows.
            respMain.cailResult = false;
        }

        /// <summary>
        /// 设置电阻表
        /// </summary>
        private void OnCaliXWJSetTresistorTableResp(CaliPacketZWJMsgTransmitResp respZwj, CaliResult respMain)
        {
            // The inner packet is decoded again into a fresh reply object from the transmit
            // buffer.
            CaliXWJSetTresistorTableResp resp = new CaliXWJSetTresistorTableResp();
            resp.Decode(respZwj.GetXwjMsgBuffer());
            // Result codes 0 and 3 both count as success. Any other code fails the reply.
            respMain.cailResult = (resp.Result == 0 || resp.Result == 3);
        }
        #endregion
    }
}
