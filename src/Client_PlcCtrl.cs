/*
 * Sends PLC and press-bed control commands and formation results to a device, and handles the
 * replies and status reports that come back. Each public sender branches on Common.DevType.IsPlus.
 * Plus devices get a BTSPLUS.PacketPlus (PLC_CTRL or PLC_RESULT) sent at once through SendCmd.
 * Other devices either get a CmdSendFormResult carrying a ProtocPLCFormationResult, handed to
 * SaveCmd for that device, or get a packet sent directly. OnRespFormationResult later calls
 * SendNextCmd for the same device type and ID and forwards the outcome to the parent. The other
 * handlers decode and log replies, or copy whole-machine and Plus PLC status into the matching
 * Device before raising events.
 */
using Google.ProtocolBuffers;
using Common;
using System.Collections.Generic;
using System.Linq;
using System;
using static Common.ZwjStatus;

namespace Network
{
    // 客户端类
    public partial class Client : OnLineEx, IClient
    {
        #region 发送
        /// <summary>
        /// Plus devices: btPlcType selects the control type or the N112 result packet. Other
        /// devices: btPlcType selects how btResults is packed into the proto's 100-word
        /// FormationResult list, or into FormationResultEx, before the command is saved.
        /// </summary>
        public void SendFormationResult(Common.DevType.type devType, ushort sDevID,
            byte btFixID, byte btPlcType, bool bAllNG, int[] btResults)
        {
            if (Common.DevType.IsPlus(devType))
            {
                if (PlcDeviceType.type.VAC_Pressure == (PlcDeviceType.type)btPlcType)
                {
                    // Only the floor and control type are sent; Process is fixed at 0, and neither
                    // bAllNG nor btResults is used.
                    SendBedCtrl80(devType, sDevID, btFixID, false, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_ACTUAL_PRESSURE);
                }
                else if (PlcDeviceType.type.JudgmentResultCommand == (PlcDeviceType.type)btPlcType)
                {
                    // The results travel as raw bytes, with bAllNG carried in Process.
                    SendBedCtrl80(devType, sDevID, btFixID, bAllNG,  BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_JUDGMENT_PRESSURE, btResults);
                }
                else if (PlcDeviceType.type.OCVActualTemperature == (PlcDeviceType.type)btPlcType)
                {
                    SendBedCtrl80(devType, sDevID, btFixID, false, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_ACTUAL_TEMPERATURE);
                }
                else
                {
                    // Any other PLC type on a Plus device becomes an N112 formation-result packet
                    // rather than a control packet.
                    SendResult80(devType, sDevID, btFixID, bAllNG, btResults, BTSPLUS.TPlcResultType.PLC_TYPE_RESULT_N112);
                }
            }
            else
            {
                CmdSendFormResult cmd = new CmdSendFormResult(this);
                BTSCS.ProtocPLCFormationResult.Builder b = ((BTSCS.ProtocPLCFormationResult)cmd.Cmd.Proto).ToBuilder();
                b.DevType = (int)devType;
                b.DevID = sDevID;
                b.PLCDeviceType = btPlcType;
                b.ZWJInteralJigID = btFixID;
                b.AllNg = bAllNG ? 1 : 0;
                // Types 0–4 always produce exactly 100 words. Each result goes into the high 16
                // bits, missing entries are padded with 0, and results past 100 are dropped. For
                // example, {3, 5} gives 0x00030000, 0x00050000, then 98 zeros.
                if (btPlcType < 5)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (i >= btResults.Count())
                        {
                            b.AddFormationResult(0);
                            continue;
                        }

                        // The shift is done on int, so bits of a result above 0xFFFF fall off. For
                        // example, 0x12345 becomes 0x23450000.
                        uint data = (uint)(btResults[i] << 16);
                        b.AddFormationResult((int)data);
                    }
                }
                else if (btPlcType < 10)
                {
                    // The bAllNG flag is reused as the "has new data" flag here. The count is cast
                    // to byte, so it wraps past 255 results.
                    byte bAllHaveNewData = (byte)(bAllNG ? 1 : 0);
                    byte btHaveNewDataCount = (byte)btResults.Count();

                    uint[] result = new uint[100];  // 0结果集高16位对应层-1，低16位是其他参数
                    result[0] = ValueValidate.MakeUint16(bAllHaveNewData, btHaveNewDataCount);

                    // Result i goes into word (i+1)/2: the high half when i is even, the low half
                    // when i is odd. So {a, b, c} gives word0 = header | a<<16 and word1 = b |
                    // c<<16. The loop stops once the word index reaches 100, so at most 199
                    // results are used.
                    for (int i = 0; i < btResults.Count(); i++)
                    {
                        int index_result = (i + 1) / 2;
                        int remain = (i + 1) % 2;

                        if (index_result >= 100)
                            break;

                        // Results are ORed in without masking, so each must fit in 16 bits to keep
                        // the two halves apart.
                        if (remain == 0)
                            result[index_result] |= (uint)(btResults[i]);
                        else
                            result[index_result] |= (uint)(btResults[i] << 16);
                    }

                    // All 100 words are always sent, including unused zero words.
                    for (int i = 0; i < 100; i++)
                    {
                        b.AddFormationResult((int)(result[i]));
                    }
                }
                else if (btPlcType == 251)
                {
                }
                else if (btPlcType == 250)
                {
                    // Type 250 sends the first result as AllNg in place of bAllNG, so btResults
                    // must hold at least one element. Type 251 above adds nothing beyond the
                    // header fields.
                    b.AllNg = btResults[0];
                }
                else if (btPlcType == 249)
                {
                    // Type 249 forces AllNg to 0 whatever bAllNG says.
                    b.AllNg = 0;
                }
                else
                {
                    // All remaining types (10–248 and 252–255) send one byte per result in
                    // FormationResultEx and leave FormationResult empty. Each value keeps only its
                    // low 8 bits, so 300 is sent as 44.
                    byte[] arr = new byte[btResults.Count()];
                    for (int i = 0; i < btResults.Count(); i++ )
                    {
                        arr[i] = (byte)btResults[i];
                    }
                    b.FormationResultEx = Google.ProtocolBuffers.ByteString.CopyFrom(arr);
                }

                // The built proto is stored back into the command before saving, because
                // OnRespFormationResult later reads ZWJInteralJigID and PLCDeviceType from it.
                cmd.Cmd.Proto = b.Build();
                SaveCmd(devType, sDevID, cmd);
            }

            // Logged on both paths, even when a branch sent nothing.
            LogHit("发送化成结果");
        }

        /// <summary>
        /// Plus devices send bFinish as Process. Others save a formation-result command with no
        /// result words and bFinish in AllNg.
        /// </summary>
        public void SendPutTrayStatus(Common.DevType.type devType, ushort sDevID,
            byte btFixID, byte btPlcType, bool bFinish)
        {
            if (Common.DevType.IsPlus(devType))
            {
                SendBedCtrl80(devType, sDevID, btFixID, bFinish, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_PUT_STATUS);
            }
            else
            {
                CmdSendFormResult cmd = new CmdSendFormResult(this);
                BTSCS.ProtocPLCFormationResult.Builder b = ((BTSCS.ProtocPLCFormationResult)cmd.Cmd.Proto).ToBuilder();
                b.DevType = (int)devType;
                b.DevID = sDevID;
                b.PLCDeviceType = btPlcType;
                b.ZWJInteralJigID = btFixID;
                b.AllNg = bFinish ? 1 : 0;
                cmd.Cmd.Proto = b.Build();
                SaveCmd(devType, sDevID, cmd);
            }
            LogHit(string.Format("设备{0}, 夹具{1}发送放货完成状态", sDevID, btFixID));
        }

        /// <summary>
        /// Decodes the formation-result reply and passes its Result to SendNextCmd for the replying
        /// device. The parent is notified only when a CmdSendFormResult comes back; the jig ID and
        /// PLC type then come from that command's stored proto, not from the reply.
        /// </summary>
        private void OnRespFormationResult(List<byte> data)
        {
            BTSCS.PacketProtoResp packet = new BTSCS.PacketProtoResp(0, null);
            packet.ParseProto += BTSCS.ProtocPLCFormationResultResp.ParseFrom;
            // A negative return from Decode marks a malformed reply. It is logged and dropped
            // without calling SendNextCmd.
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("化成结果回应解包失败"));
                return;
            }

            LogDebug(string.Format("化成结果回应，{0}-{1}-{2}，result:{3}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.Result));
            CmdToSvr cmd = SendNextCmd((DevType.type)packet.DevType, packet.DevID,
                CmdToSvr.CmdType.SendFormationResult, (uint)packet.Result);            
            if (cmd is CmdSendFormResult)
            {
                BTSCS.ProtocPLCFormationResult proto = (BTSCS.ProtocPLCFormationResult)((CmdSendFormResult)cmd).Cmd.Proto;
                SendMsgToParent(cmd, packet, NetEvent.type.FormationResult,
                    packet.Result, proto.ZWJInteralJigID, proto.PLCDeviceType);
            }
        }

        /// <summary>
        /// On non-Plus devices LayerNumCtrl carries the floor in the high nibble and the open flag
        /// in bit 0, so floor 3 open gives 0x31. The int is cast to byte, so floors above 15 lose
        /// bits. The packet goes straight to SendCmd instead of SaveCmd.
        /// </summary>
        public void SendBedOpenClose(Common.DevType.type devType, ushort sDevID,
            byte btFloorID, bool bOpen)
        {
            if (Common.DevType.IsPlus(devType))
            {
                SendBedCtrl80(devType, sDevID, btFloorID, bOpen, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_OPEN_CLOSE_BED);
            }
            else
            {
                BTSCS.PacketBonCtrl74 packet = new BTSCS.PacketBonCtrl74();
                packet.DevType = (byte)devType;
                packet.DevID = sDevID;
                packet.LayerNumCtrl = (byte)(btFloorID << 4);
                if (bOpen)
                    packet.LayerNumCtrl |= 0x1;

                SendCmd(packet);
            }
            LogHit(string.Format("设备{0}, 层号{1}发送压床打开:{2}", 
                sDevID, btFloorID, bOpen ? "打开" : "闭合"));
        }

        /// <summary>
        /// Sends one PLC_CTRL packet for a single level, with Process set to 1 when bOpen is true
        /// and 0 otherwise. Most Plus branches in this file use this overload.
        /// </summary>
        private void SendBedCtrl80(Common.DevType.type devType, ushort sDevID, byte btFloorID, 
            bool bOpen, BTSPLUS.TPlcCtrlType plcCtrlType)
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PLC_CTRL,
                BTSPLUS.TPacketPlcCtrl.DefaultInstance);
            // The packet's default proto is turned into a builder, then replaced by the built
            // message before sending.
            BTSPLUS.TPacketPlcCtrl.Builder b = ((BTSPLUS.TPacketPlcCtrl)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;

            b.CtrlType = plcCtrlType;
            b.Process = (uint)(bOpen ? 1 : 0);
            b.AddLevel(btFloorID);
            packet.Proto = (BTSPLUS.ProtoInterface)b.Build();
            SendCmd(packet);
        }

        /// <summary>
        /// Like the int overload, but it also appends the float list. A negative nData wraps when
        /// cast to uint.
        /// </summary>
        private void SendBedCtrl80(Common.DevType.type devType, ushort sDevID,
            byte btFloorID, int nData, BTSPLUS.TPlcCtrlType plcCtrlType, List<float> listValue)
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PLC_CTRL,
                BTSPLUS.TPacketPlcCtrl.DefaultInstance);
            BTSPLUS.TPacketPlcCtrl.Builder b = ((BTSPLUS.TPacketPlcCtrl)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            b.CtrlType = plcCtrlType;
            b.Process = (uint)nData;
            b.AddLevel(btFloorID);
            b.AddRangeFloatValues(listValue);
            packet.Proto = (BTSPLUS.ProtoInterface)b.Build();
            SendCmd(packet);
        }

        /// <summary>
        /// Each int becomes 4 bytes in the process's native byte order. On a little-endian machine,
        /// {1} is sent as 01 00 00 00.
        /// </summary>
        private void SendBedCtrl80(Common.DevType.type devType, ushort sDevID,
            byte btFloorID, bool bAllNg, BTSPLUS.TPlcCtrlType plcCtrlType, int[] nResult)
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PLC_CTRL,
                BTSPLUS.TPacketPlcCtrl.DefaultInstance);
            BTSPLUS.TPacketPlcCtrl.Builder b = ((BTSPLUS.TPacketPlcCtrl)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            b.CtrlType = plcCtrlType;
            b.Process = (uint)(bAllNg ? 1 : 0);
            b.AddLevel(btFloorID);
            
            byte[] bytes = new byte[nResult.Length*4];
            Buffer.BlockCopy(nResult, 0, bytes, 0, bytes.Length);
            b.SetByteValues(Google.ProtocolBuffers.ByteString.Unsafe.FromBytes(bytes));
               
            packet.Proto = (BTSPLUS.ProtoInterface)b.Build();
            SendCmd(packet);
        }

        /// <summary>
        /// Same as the bool overload, except Process carries an arbitrary value such as a preset
        /// pressure or press value.
        /// </summary>
        private void SendBedCtrl80(Common.DevType.type devType, ushort sDevID, 
            byte btFloorID, int nData, BTSPLUS.TPlcCtrlType plcCtrlType)
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PLC_CTRL,
                BTSPLUS.TPacketPlcCtrl.DefaultInstance);
            BTSPLUS.TPacketPlcCtrl.Builder b = ((BTSPLUS.TPacketPlcCtrl)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;
            b.CtrlType = plcCtrlType;
            b.Process = (uint)nData;
            b.AddLevel(btFloorID);
            packet.Proto = (BTSPLUS.ProtoInterface)b.Build();
            SendCmd(packet);
        }

        /// <summary>
        /// Wraps the level, AllNG flag and raw result bytes (4 bytes per int, native order) in an
        /// N112 sub-message inside a PLC_RESULT packet.
        /// </summary>
        private void SendResult80(Common.DevType.type devType, ushort sDevID, byte btFloorID,
            bool bAllNG, int[] nResults, BTSPLUS.TPlcResultType plcResultType)
        {
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PLC_RESULT,
                BTSPLUS.TPacketPlcFormatResult.DefaultInstance);
            BTSPLUS.TPacketPlcFormatResult.Builder b = ((BTSPLUS.TPacketPlcFormatResult)packet.Proto).ToBuilder();
            packet.DevType = (byte)devType;
            packet.DevID = sDevID;

            var n112result = new BTSPLUS.TProtoPlcResult_N112.Builder();
            n112result.LevelNo = btFloorID;
            n112result.AllNG = (uint)(bAllNG ? 1 : 0);     

            byte[] bytes = new byte[nResults.Length * 4];
            Buffer.BlockCopy(nResults, 0, bytes, 0, bytes.Length);
            n112result.SetResult(ByteString.Unsafe.FromBytes(bytes));

            b.SetN112Result(n112result);
            b.PlcType = (uint)BTSPLUS.TPlcResultType.PLC_TYPE_RESULT_N112;
            packet.Proto = (BTSPLUS.ProtoInterface)b.Build();
            SendCmd(packet);
        }


        /// <summary>
        /// Plus devices send btResults[0] as Process, so the list must not be empty. A PLC type
        /// other than the three handled sends nothing but is still logged. Non-Plus devices save
        /// every value unchanged, with AllNg 0.
        /// </summary>
        public void SendPreValue(Common.DevType.type devType, ushort sDevID, byte btFixID,
                byte btPlcType, List<int> btResults, List<float> listValue80)
        {
            if (Common.DevType.IsPlus(devType))
            {
                if (PlcDeviceType.type.PlaceJudgmentCommand == (PlcDeviceType.type)btPlcType)
                {
                    SendBedCtrl80(devType, sDevID, btFixID, btResults[0], 
                        BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_PRESET_PRESSURE);
                }
                else if (PlcDeviceType.type.PlacementJudgmentTemperatureCommand == (PlcDeviceType.type)btPlcType)
                {
                    SendBedCtrl80(devType, sDevID, btFixID, btResults[0], 
                        BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_PRESET_TEMPERATURE);

                }
                else if (PlcDeviceType.type.PreValue80 == (PlcDeviceType.type)btPlcType)
                {
                    // Only this preset type also carries the float values.
                    SendBedCtrl80(devType, sDevID, btFixID, btResults[0],
                        BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_SEND_PRESET_VALUE, listValue80);
                }
            }
            else
            {
                CmdSendFormResult cmd = new CmdSendFormResult(this);
                BTSCS.ProtocPLCFormationResult.Builder b = ((BTSCS.ProtocPLCFormationResult)cmd.Cmd.Proto).ToBuilder();
                b.DevType = (int)devType;
                b.DevID = sDevID;
                b.ZWJInteralJigID = btFixID;
                b.PLCDeviceType = btPlcType;
                b.AllNg = 0;

                foreach (int i in btResults)
                {
                    b.AddFormationResult(i);
                }

                cmd.Cmd.Proto = b.Build();
                SaveCmd(devType, sDevID, cmd);

            }
            LogHit("发送预测压力、预测温度、压力公差、温度公差值");
        }

        public void SendControlPressValue(Common.DevType.type devType, ushort sDevID,
            byte btFixID, byte btPlcType, List<int> btResults, int nControlType)
        {
            if (Common.DevType.IsPlus(devType))
            {
                // nControlType is a 1-based offset from PLC_TYPE_CTRL_BED_PRESS1: 1 maps to
                // PRESS1, and 2 to the enum value after it.
                var bonCtrlType = (BTSPLUS.TPlcCtrlType)(nControlType - 1 + (int)BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_BED_PRESS1);
                SendBedCtrl80(devType, sDevID, btFixID, btResults[0], bonCtrlType);
            }
            else
            {
                CmdSendFormResult cmd = new CmdSendFormResult(this);
                BTSCS.ProtocPLCFormationResult.Builder b = ((BTSCS.ProtocPLCFormationResult)cmd.Cmd.Proto).ToBuilder();
                b.DevType = (int)devType;
                b.DevID = sDevID;
                b.ZWJInteralJigID = btFixID;
                b.PLCDeviceType = btPlcType;
                // On non-Plus devices the control number travels in AllNg instead.
                b.AllNg = nControlType;

                foreach (int i in btResults)
                {
                    b.AddFormationResult(i);
                }
                cmd.Cmd.Proto = b.Build();
                SaveCmd(devType, sDevID, cmd);
            }
            Common.LogFile.LogHit("下发右键控制压床命令");
        }

        /// <summary>
        /// Decodes the open/close reply for logging only; no device state or event is touched.
        /// </summary>
        private void OnRespBedOpenClose(List<byte> data)
        {
            BTSCS.PacketBonCtrl74Resp packet = new BTSCS.PacketBonCtrl74Resp();
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("打开或者闭合压床回应解包失败"));
                return;
            }

            LogDebug(string.Format("打开或者闭合压床回应，{0}-{1}-{2}，result:{3}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.Result));
        }

        /// <summary>
        /// Plus devices map the three control kinds to their own control types; any other kind
        /// sends nothing but is still logged. Non-Plus devices get a ProtocBonCtrl81 in which
        /// exactly one field holds (floor &lt;&lt; 4) | open bit and the other two are 0. For
        /// example, floor 2 closed on LowVacuum gives LowVacuumCtrl = 0x20.
        /// </summary>
        public void SendBedCtrl(Common.DevType.type devType, ushort sDevID,
            byte btFloorID, PlcStatus.CtrlType t, bool bOpen)
        {
            if (Common.DevType.IsPlus(devType))
            {
                if (PlcStatus.CtrlType.HighVacuum == t)
                {
                    SendBedCtrl80(devType, sDevID, btFloorID, bOpen, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_BON_HIGH_VACUOUM);
                }
                else if (PlcStatus.CtrlType.LowVacuum == t)
                {
                    SendBedCtrl80(devType, sDevID, btFloorID, bOpen, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_BON_LOW_VACUOUM);
                }
                else if (PlcStatus.CtrlType.MocorPositivePressure == t)
                {
                    SendBedCtrl80(devType, sDevID, btFloorID, bOpen, BTSPLUS.TPlcCtrlType.PLC_TYPE_CTRL_POSITIVE_PRESS);
                }
            }
            else
            {
                BTSCS.PacketProto packet = new BTSCS.PacketProto(200, BTSCS.ProtocBonCtrl81.DefaultInstance);
                BTSCS.ProtocBonCtrl81.Builder b = ((BTSCS.ProtocBonCtrl81)packet.Proto).ToBuilder();
                b.DevType = (int)devType;
                b.DevID = (int)sDevID;
                if (PlcStatus.CtrlType.HighVacuum == t)
                {
                    b.HighVacuumCtrl = (int)(btFloorID << 4);
                    if (bOpen)
                        b.HighVacuumCtrl |= 0x1;

                    b.LowVacuumCtrl = 0;
                    b.MocorPositivePressureCtrl = 0;
                }
                else if (PlcStatus.CtrlType.LowVacuum == t)
                {
                    b.HighVacuumCtrl = 0;
                    b.LowVacuumCtrl = (int)(btFloorID << 4);
                    if (bOpen)
                        b.LowVacuumCtrl |= 0x1;

                    b.MocorPositivePressureCtrl = 0;

                }
                else if (PlcStatus.CtrlType.MocorPositivePressure == t)
                {
                    b.HighVacuumCtrl = 0;
                    b.LowVacuumCtrl = 0;
                    b.MocorPositivePressureCtrl = (int)(btFloorID << 4);
                    if (bOpen)
                        b.MocorPositivePressureCtrl |= 0x1;
                }
                else
                {
                    // An unknown control kind returns before sending and before the log line.
                    return;
                }

                packet.Proto = b.Build();
                SendCmd(packet);
            }
            LogHit(string.Format("设备{0}, 层号{1}发送压床控制{2}：{3}", sDevID, btFloorID, 
                t, bOpen?"打开":"闭合"));
        }

        /// <summary>
        /// Decodes the press-control reply for logging only.
        /// </summary>
        private void OnRespBedCtrl(List<byte> data)
        {
            BTSCS.PacketProtoResp packet = new BTSCS.PacketProtoResp(0, null);
            packet.ParseProto += BTSCS.ProtocBonCtrl81Resp.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("压床控制回应解包失败"));
                return;
            }

            LogDebug(string.Format("压床控制回应，{0}-{1}-{2}，result:{3}",
                (DevType.type)packet.DevType, packet.DevID, packet.UnitID, packet.Result));
        }
        /// <summary>
        /// Updates a device's fan, blower, CPU, memory and disk data from a whole-machine status
        /// reply, then raises events. A fan with status 2 counts as a new fault only when no
        /// earlier array exists, the earlier array is shorter, or the earlier value at that index
        /// differs. A fan stuck in the fault state is therefore reported once, not on every reply.
        /// </summary>
        private void OnRespGetWholeMap(List<byte> data)
        {
            BTSCS.PacketProtoResp packet = new BTSCS.PacketProtoResp(0, null);
            packet.ParseProto += BTSCS.ProtocZwjTotalRT.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("获取整机状态信息解包失败"));
                return;
            }

            bool hasPanEr = false;
            BTSCS.ProtocZwjTotalRT proto = (BTSCS.ProtocZwjTotalRT)packet.Proto;
            Device dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
            if (dev != null)
            {             
                // 风扇
                for (int i = 0; i < proto.PanStatusList.Count; i++)
                {
                    if (proto.PanStatusList[i] == 2) // 异常
                    {
                        if (dev.PlcWholeStatus.PanStatuss == null
                            || dev.PlcWholeStatus.PanStatuss.Count() <= i
                            || dev.PlcWholeStatus.PanStatuss[i] != proto.PanStatusList[i])
                        {
                            LogErr(string.Format("设备{0}-{1},风扇{2}异常", 
                                packet.DevType, packet.DevID, i+1));
                            hasPanEr = true;
                        }
                    }
                }
                // The arrays are replaced only after the comparison loop. Overwriting them first
                // would make every fault look already known.
                dev.PlcWholeStatus.PanStatuss = proto.PanStatusList.ToArray();
                dev.PlcWholeStatus.PlcBlowerStatus = proto.DraughtFanList.ToArray();                

                // Temperature entries are only logged, numbered from 1.
                int nIndex = 1;
                foreach (var temp in proto.TemperatureList)
                {
                    Common.LogFile.LogDebug(string.Format("{0} type:{1} status:{2} errcode:{3}", 
                        nIndex++, temp.Type, temp.Status, temp.ErrCode));
                }
            }

            if (dev != null)
            {
                // CPU
                if (proto.HasCpu)
                {
                    dev.ZwjStatuss.CpuInfoo.Rate 
                        = proto.Cpu.Rate;
                }
                // 内存
                if (proto.HasMemory)
                {
                    dev.ZwjStatuss.MemoryInfoo.Total 
                        = proto.Memory.Total;
                    dev.ZwjStatuss.MemoryInfoo.Used 
                        = proto.Memory.Used;
                }
                // 硬盘
                List<DiskInfo> listinfo = new List<DiskInfo>();
                // The disk list is rebuilt from scratch on each reply, so disks missing from a
                // reply disappear.
                for (int i = 0; i < proto.DiskList.Count; i++)
                {
                    DiskInfo info = new DiskInfo();
                    info.Total 
                        = proto.DiskList[i].Total;
                    info.Used 
                        = proto.DiskList[i].Used;

                    listinfo.Add(info);
                }
                dev.ZwjStatuss.ListDiskInfo = listinfo;
                // RefreshZwjStatus is raised only when at least one disk was reported.
                if (listinfo.Count > 0)
                {
                    SendMsgToParent(null, packet, NetEvent.type.RefreshZwjStatus, null);
                }
            }                

            // RecRtData is raised even when no matching device was found. PanException follows
            // only if a new fan fault was seen.
            SendMsgToParent(null, packet, NetEvent.type.RecRtData, null);
            if(hasPanEr)
            SendMsgToParent(null, packet, NetEvent.type.PanException, null);
        }

        #endregion

        #region PLUS监视PLC状态
        /// <summary>
        /// Ignores the report entirely, with no decode and no event, when Version is 0x2002.
        /// Otherwise it decodes the PLC status, applies the MTW, AU and 3PT setters in that order
        /// to the matching device, and raises RecPlcData even if no device matched.
        /// </summary>
        private void OnPlcStatusPlus(List<byte> data)
        {
            if ((int)Version == 0x2002) // 0x2002未定制
                return;
            BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus(0x0,null);
            packet.ParseProto += BTSPLUS.TPacketPlcStatus.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("PLC数据解包失败"));
                return;
            }

            BTSPLUS.TPacketPlcStatus proto = (BTSPLUS.TPacketPlcStatus)packet.Proto;
            Device dev = LookForDev((DevType.type)packet.DevType, packet.DevID);
            if (dev != null)
            {
                SetPlcStatusMTW80(dev, proto);
                SetPlcStatusAU80(dev, proto);
                SetPlcStatus3PT80(dev, proto);
            }
            SendMsgToParent(null, packet, NetEvent.type.RecPlcData, null);
        }
        #endregion
    }
}
