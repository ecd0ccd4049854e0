/*
 * Handles calibration traffic between this client and its lower-level boxes. Outgoing requests go
 * through SendCaliZWJPacket or CailZWJOccupy, which bump the shared _cailSessionID, encode a zwj
 * packet (optionally carrying an xwj sub-message), and stamp the same session ID and packet types
 * onto a CailMessage. SendCailMsg then wraps the bytes in a protobuf command for the device
 * family, saves it and logs it as hex. The response handlers decode the xwj payload from a
 * transmit response, copy values into the CaliCmdReplyMsg and sometimes into a cached box, then
 * set the reply outcome. Channel and box objects live in two nested caches keyed by device uid and
 * index; they are created on demand and cleared together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Common.Cail;
using NetworkBase;
using static Common.Unit;
using CaliChannel = Common.Cail.CaliChannel;
using Common.NewCali;
using BTSCS;
using BTSPLUS;
using Google.ProtocolBuffers;

namespace Network
{
    /// <summary>
    /// 校准的包定义。CaliPacketFactory，CaliPacketBodyFactory
    /// zwjCail包使用回应或者请求的对象
    /// </summary>
    public partial class Client : OnLineEx, IClient
    {
        #region 对下位机回应的数据处理

        /// <summary>
        /// 设置工装校准模式回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnSetToolModeResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            // All the handlers follow one pattern: decode the xwj reply from the transmit
            // response's inner buffer, then pass its success flag and Result code to the reply.
            // Any exception, including a decode failure, marks the reply as an exception and logs
            // it tagged with DevType-DevID-XwjID, so nothing propagates to the dispatcher.
            try
            {
                CaliXWJSetToolModeResp xwjResp = new CaliXWJSetToolModeResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());
                // Only success or failure and the raw result code are reported; this reply carries
                // no data.
                reply.SetReplyType(xwjResp.IsSuccess(), xwjResp.Result);
            }
            catch (Exception e)
            {
                // Marks the reply as failed by exception rather than by a device result code, so
                // callers can tell a bad packet apart from a device refusal.
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "设置工装校准模式回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 设置工装输出电压回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnSetToolOutPutVoltageResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetToolOutPutVoltageResp xwjResp = new CaliXWJSetToolOutPutVoltageResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());
                // As with the tool-mode reply, only the outcome is passed on.
                reply.SetReplyType(xwjResp.IsSuccess(), xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "设置工装输出电压回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 获取万用表实测值回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnGetMeterValueResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetMeterValueResp xwjResp = new CaliXWJGetMeterValueResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                // On a device-reported failure the reply gets the result code and no measured
                // value is written.
                if (!xwjResp.IsSuccess())
                {
                    reply.SetReplyType(false, xwjResp.Result);
                    return;
                }

                // The same RealValue is converted twice, once as volts and once as amperes, so the
                // caller reads whichever quantity it asked for. The (int) cast truncates toward
                // zero before conversion.
                reply.VoltValue = SystemUnit.ToBaseValue((int)xwjResp.RealValue, UnitIndex.Volt);
                reply.CurrValue = SystemUnit.ToBaseValue((int)xwjResp.RealValue, UnitIndex.Ampere);

                // Success is set only after both values are written, so a reader that sees success
                // also sees the values.
                reply.SetReplyType(true, xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "获取万用表实测值回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 获取使用的分流器值回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnGetResisValueResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetResisValueResp xwjResp = new CaliXWJGetResisValueResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());
                // Failure returns before the box lookup, so no stored resistance is touched.
                if (!xwjResp.IsSuccess())
                {
                    reply.SetReplyType(false, xwjResp.Result);
                    return;
                }

                // The box is resolved from the reply's device type, device ID and xwj ID. Its tool
                // or range type decides where the resistance value is stored.
                CaliXwjBox caliBox = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (caliBox == null)
                {
                    // A missing box is reported as an exception-type reply even though the device
                    // itself answered successfully.
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }

                // Reinterprets the raw bytes of ResisValue as a single-precision float rather than
                // converting it numerically. This reading is used by the multi-range and fallback
                // branches below.
                double tempResval = SystemUnit.ToBaseValue(BitConverter.ToSingle(BitConverter.GetBytes(xwjResp.ResisValue), 0),
                    UnitIndex.Ohm);
                if (CaliEnum.IsCheckTool(caliBox.ToolOrRangType))             //稳压型及其他工装
                {
                    // For this tool type the bit reinterpretation is discarded and ResisValue is
                    // converted numerically instead.
                    tempResval = SystemUnit.ToBaseValue(xwjResp.ResisValue, UnitIndex.Ohm);
                    // An index outside 0..5 returns early: nothing is stored and no reply type is
                    // set.
                    if ((reply.RangeIndex < 0) || (reply.RangeIndex > 5)) { return; }            //目前只支持6量程
                    // Stores one value per range index. A later reply for the same range replaces
                    // the earlier value.
                    caliBox.DicSplitFlow[reply.RangeIndex] = tempResval;
                }
                else if (CaliEnum.IsMultRangeTool(caliBox.ToolOrRangType))    //对应多量程工装的下发实现
                {
                    // The same 0..5 range check applies here, again returning without a reply
                    // type.
                    if ((reply.RangeIndex < 0) || (reply.RangeIndex > 5)) { return; }            //目前只支持6量程
                    // Values are kept per channel address and then per range. An existing channel
                    // entry is updated or extended; a channel seen for the first time gets a new
                    // inner dictionary holding just this range.
                    if (caliBox.DicChlSplitFlowList.ContainsKey(xwjResp.ChannelAddr))
                    {
                        if (caliBox.DicChlSplitFlowList[xwjResp.ChannelAddr].ContainsKey(reply.RangeIndex))
                            caliBox.DicChlSplitFlowList[xwjResp.ChannelAddr][reply.RangeIndex] = tempResval;
                        else
                            caliBox.DicChlSplitFlowList[xwjResp.ChannelAddr].Add(reply.RangeIndex, tempResval);
                    }
                    else
                    {
                        Dictionary<int, double> dicSplitFlow = new Dictionary<int, double>();
                        dicSplitFlow[reply.RangeIndex] = tempResval;
                        caliBox.DicChlSplitFlowList.Add(xwjResp.ChannelAddr, dicSplitFlow);
                    }
                }
                else  //旧的多量程工装的实现
                {
                    // The fallback branch keeps a single value with no range or channel key,
                    // scaled down by 100000; for example, a reinterpreted value of 250000 is
                    // stored as 2.5.
                    tempResval /= 100000;
                    caliBox.SplitFlow = tempResval;
                }

                // Reached only when a value was stored; the out-of-range early returns skip it.
                reply.SetReplyType(true, xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "获取使用的分流器值回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 设置使用的分流器值回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnSetResisValueResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetResisValueResp xwjResp = new CaliXWJSetResisValueResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                reply.SetReplyType(xwjResp.IsSuccess(), xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "设置使用的分流器值回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 压力传感器参数、温度补尝偏移回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnSetGetPresureOrTemp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                // Despite the pressure and temperature naming, only the eight temperature offsets
                // are copied into the box here.
                CaliXWJPresureOrTempSetResp xwjResp = new CaliXWJPresureOrTempSetResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                if (!xwjResp.IsSuccess())
                {
                    reply.SetReplyType(false, xwjResp.Result);
                    return;
                }

                CaliXwjBox caliBox = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (caliBox == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // Offsets 1..8 fill TempOffset[0..7]. The box's array must have at least eight
                // slots; a shorter one throws and is reported through the catch as an exception
                // reply.
                caliBox.TempOffset[0] = xwjResp.tempOffset1;
                caliBox.TempOffset[1] = xwjResp.tempOffset2;
                caliBox.TempOffset[2] = xwjResp.tempOffset3;
                caliBox.TempOffset[3] = xwjResp.tempOffset4;
                caliBox.TempOffset[4] = xwjResp.tempOffset5;
                caliBox.TempOffset[5] = xwjResp.tempOffset6;
                caliBox.TempOffset[6] = xwjResp.tempOffset7;
                caliBox.TempOffset[7] = xwjResp.tempOffset8;

                reply.SetReplyType(true, xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "压力传感器参数、温度补尝偏移回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 设置设备复位回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnSetResetValueResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJSetResetValueResp xwjResp = new CaliXWJSetResetValueResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                // Only the outcome of the reset command is recorded.
                reply.SetReplyType(xwjResp.IsSuccess(), xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "设置设备复位回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 查询设备状态回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnCheckDevStatusResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJCheckDevStatusResp xwjResp = new CaliXWJCheckDevStatusResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                if (!xwjResp.IsSuccess())
                {
                    reply.SetReplyType(false, xwjResp.Result);
                    return;
                }
                CaliXwjBox caliBox = LookForCaliXwjBox(reply.DevType, reply.DevID, reply.XwjID);
                if (caliBox == null)
                {
                    reply.SetRespException();
                    LogNC.LogErr(string.Format("未找到下位机:{0}-{1}-{2}", reply.DevType, reply.DevID, reply.XwjID));
                    return;
                }
                // A fresh 32-element array replaces any earlier status, so stale flags never
                // survive a new query. Bit i of the code becomes element i; for example, a code of
                // 0x5 sets elements 0 and 2 to true and all others to false.
                caliBox.DevStatusErrCode = new bool[32];
                caliBox.DevStatusErrCode[0] = (xwjResp.DevStatusErrCode & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[1] = ((xwjResp.DevStatusErrCode >> 1) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[2] = ((xwjResp.DevStatusErrCode >> 2) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[3] = ((xwjResp.DevStatusErrCode >> 3) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[4] = ((xwjResp.DevStatusErrCode >> 4) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[5] = ((xwjResp.DevStatusErrCode >> 5) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[6] = ((xwjResp.DevStatusErrCode >> 6) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[7] = ((xwjResp.DevStatusErrCode >> 7) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[8] = ((xwjResp.DevStatusErrCode >> 8) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[9] = ((xwjResp.DevStatusErrCode >> 9) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[10] = ((xwjResp.DevStatusErrCode >> 10) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[11] = ((xwjResp.DevStatusErrCode >> 11) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[12] = ((xwjResp.DevStatusErrCode >> 12) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[13] = ((xwjResp.DevStatusErrCode >> 13) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[14] = ((xwjResp.DevStatusErrCode >> 14) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[15] = ((xwjResp.DevStatusErrCode >> 15) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[16] = ((xwjResp.DevStatusErrCode >> 16) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[17] = ((xwjResp.DevStatusErrCode >> 17) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[18] = ((xwjResp.DevStatusErrCode >> 18) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[19] = ((xwjResp.DevStatusErrCode >> 19) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[20] = ((xwjResp.DevStatusErrCode >> 20) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[21] = ((xwjResp.DevStatusErrCode >> 21) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[22] = ((xwjResp.DevStatusErrCode >> 22) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[23] = ((xwjResp.DevStatusErrCode >> 23) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[24] = ((xwjResp.DevStatusErrCode >> 24) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[25] = ((xwjResp.DevStatusErrCode >> 25) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[26] = ((xwjResp.DevStatusErrCode >> 26) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[27] = ((xwjResp.DevStatusErrCode >> 27) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[28] = ((xwjResp.DevStatusErrCode >> 28) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[29] = ((xwjResp.DevStatusErrCode >> 29) & 0x00000001) == 0x00000001;
                caliBox.DevStatusErrCode[30] = ((xwjResp.DevStatusErrCode >> 30) & 0x00000001) == 0x00000001;
                // Bit 31 is tested the same way as the others, so the highest bit maps to the last
                // element.
                caliBox.DevStatusErrCode[31] = ((xwjResp.DevStatusErrCode >> 31) & 0x00000001) == 0x00000001;

                reply.SetReplyType(true, xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "查询设备状态回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 获取启动当前量程通道零点校准的回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnGetStartZeroPointResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetStartZeroPointResp xwjResp = new CaliXWJGetStartZeroPointResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                // Only the acknowledgement of the zero-point start is recorded; no calibration
                // values arrive in this reply.
                reply.SetReplyType(xwjResp.IsSuccess(), xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "获取启动当前量程通道零点校准回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }

        /// <summary>
        /// 获取工装实时状态回应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reply"></param>
        void OnGetToolRTInfoResp(CaliPacketZWJMsgTransmitResp resp, CaliCmdReplyMsg reply)
        {
            try
            {
                CaliXWJGetVoltCurrResp xwjResp = new CaliXWJGetVoltCurrResp();
                xwjResp.Decode(resp.GetXwjMsgBuffer());

                if (!xwjResp.IsSuccess())
                {
                    reply.SetReplyType(false, xwjResp.Result);
                    return;
                }

                #region 反馈数据处理
                // Voltage and current come from separate fields here, unlike the meter reply,
                // which reuses one field for both. Each is truncated to int before conversion to
                // base units.
                reply.VoltValue = SystemUnit.ToBaseValue((int)xwjResp.VolValue, UnitIndex.Volt);
                reply.CurrValue = SystemUnit.ToBaseValue((int)xwjResp.CurrValue, UnitIndex.Ampere);

                #endregion

                reply.SetReplyType(true, xwjResp.Result);
            }
            catch (Exception e)
            {
                reply.SetRespException();
                LogNC.LogErr(string.Format("{0}-{1}-{2} " + "获取工装实时状态回应异常：{3}", reply.DevType, reply.DevID,
                    reply.XwjID, e.ToString()));
            }
        }
        #endregion

        /// <summary>
        /// 移除CaliChannel缓存、移除Box缓存
        /// </summary>
        public void RemoveCaliBoxChlInfo()
        {
            // Both caches are emptied together. Later GetCailChannel and GetCailBox calls build
            // fresh objects, and any references held elsewhere become detached from the cache.
            _dicChlRealCail.Clear();
            _dicXwjCailBox.Clear();
        }

        /// <summary>
        /// 获得校准通道对象
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nChlRealIndex"></param>
        /// <returns></returns>
        public CaliChannel GetCailChannel(DevType.type devType, UInt16 sDevID, int nChlRealIndex)
        {
            // The outer key combines device type and device ID, so devices of different types that
            // share an ID stay separate.
            UInt32 uDevID = ValueValidate.MakeDevUid((byte)devType, sDevID);
            // Missing levels are created on demand, so this never fails for an unknown device or
            // channel; every lookup adds entries.
            if (!_dicChlRealCail.ContainsKey(uDevID))
            {
                _dicChlRealCail[uDevID] = new Dictionary<int, CaliChannel>();
            }

            if (!_dicChlRealCail[uDevID].ContainsKey(nChlRealIndex))
            {
                // The channel is created once per device and real index and reused on later calls.
                _dicChlRealCail[uDevID][nChlRealIndex] = new CaliChannel(devType, sDevID, nChlRealIndex);
            }

            CaliChannel caliChl = _dicChlRealCail[uDevID][nChlRealIndex];
            // The box is re-resolved on every call from the channel's own xwjIndex, which may also
            // create a box entry as a side effect.
            caliChl.Box = this.GetCailBox(devType, sDevID, caliChl.xwjIndex);
            return caliChl;
        }

        /// <summary>
        /// 获取校准通道对象
        /// </summary>
        /// <param name="box"></param>
        /// <param name="nChlIndex"></param>
        /// <returns></returns>
        public CaliChannel GetCailChannel(CailBox box, int nChlIndex)
        {
            UInt32 uDevID = ValueValidate.MakeDevUid((byte)box.DevType, box.DevID);
            if (!_dicChlRealCail.ContainsKey(uDevID))
            {
                _dicChlRealCail[uDevID] = new Dictionary<int, CaliChannel>();
            }
            // Channels are addressed by a flat real index of eight slots per xwj box; for example,
            // XwjIndex 2 with nChlIndex 3 gives 19. This is the same cache used by the other
            // overload, so both return the same object for matching indices.
            int chlRealIndex = box.XwjIndex * 8 + nChlIndex;
            if (!_dicChlRealCail[uDevID].ContainsKey(chlRealIndex))
            {
                _dicChlRealCail[uDevID][chlRealIndex] = new CaliChannel(box.DevType,
                    box.DevID, chlRealIndex);
            }

            CaliChannel caliChl = _dicChlRealCail[uDevID][chlRealIndex];
            // Unlike the other overload, the box passed in is attached directly instead of being
            // looked up.
            caliChl.Box = box;
            return caliChl;
        }

        /// <summary>
        /// 获取校准箱对象
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="nXwjIndex"></param>
        /// <returns></returns>
        public CailBox GetCailBox(DevType.type devType, UInt16 sDevID, int nXwjIndex)
        {
            UInt32 uDevID = ValueValidate.MakeDevUid((byte)devType, sDevID);
            if (!_dicXwjCailBox.ContainsKey(uDevID))
            {
                _dicXwjCailBox[uDevID] = new Dictionary<int, CailBox>();
            }

            // A new box is built with the device found by LookForDev at creation time; later calls
            // return the cached box and do not look up the device again.
            if (!_dicXwjCailBox[uDevID].ContainsKey(nXwjIndex))
            {
                Device dev = LookForDev(devType, sDevID);
                _dicXwjCailBox[uDevID][nXwjIndex] = new CailBox(devType, sDevID, nXwjIndex, dev);
            }
            return _dicXwjCailBox[uDevID][nXwjIndex];
        }


        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="respMain"></param>
        /// <returns></returns>
        Common.Cail.CailMessage GetCailMessage(BTSCS.PacketProtoResp respMain)
        {
            // Recovers the CailMessage attached to the last command saved for this device. It
            // yields null if there is no saved command or if that command is not a CmdSendCailMsg.
            // A response can therefore only be matched while the command it answers is still the
            // latest one saved.
            return (GetLastCmd((DevType.type)respMain.DevType, respMain.DevID)
                as CmdSendCailMsg)?.cailMessage;
        }

        /// <summary>
        /// 获取校准信息
        /// </summary>
        /// <param name="respMain"></param>
        /// <returns></returns>
        Common.Cail.CailMessage GetCailMessage(Client.CaliResult respMain)
        {
            // Same lookup as the proto-response overload, keyed by the result's device type and
            // ID.
            return (GetLastCmd((DevType.type)respMain.DevType, respMain.DevID) as CmdSendCailMsg)?.cailMessage;
        }

        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="respMain"></param>
        /// <returns></returns>
        Common.Cail.CailMessage GetCailMessage(BTSPLUS.PacketPlusResp respMain)
        {
            // Same lookup for Plus-family responses.
            return (GetLastCmd((DevType.type)respMain.DevType, respMain.DevID)
                as CmdSendCailMsg)?.cailMessage;
        }

        /// <summary>
        /// 查找所有的下位机箱
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <returns></returns>
        public List<CailBox> LookForBox(DevType.type devType, ushort sDevID)
        {
            // Returns a new list, so callers can iterate it while the cache changes; an unknown
            // device yields an empty list.
            List<CailBox> boxList = new List<CailBox>();

            try
            {
                UInt32 uDevID = ValueValidate.MakeDevUid((byte)devType, sDevID);
                if (!_dicXwjCailBox.ContainsKey(uDevID))
                {
                    return boxList;
                }

                // The enumeration can be interrupted. In that case, or on any other exception, the
                // boxes collected so far are returned.
                foreach (KeyValuePair<int, CailBox> kvp in _dicXwjCailBox[uDevID])
                {
                    boxList.Add(kvp.Value);
                }
            }
            catch (InvalidOperationException)
            {
                //不进行任何处理。这里发生了多线程冲突异常
            }
            catch (Exception e)
            {
                LogErr(string.Format("查找所有下位机箱异常:{0}", e.ToString()));
            }

            return boxList;
        }
        #region 校准信息交互处理
        private void CaliRemoveInfo(CmdToSvr cmd)
        {
            // Only calibration send commands that carry a message produce a removal notice;
            // anything else is ignored.
            CmdSendCailMsg cmdSnd = cmd as CmdSendCailMsg;
            if (cmdSnd == null)
                return;
            if (cmdSnd.cailMessage == null)
                return;

            // Notifies the parent that this message's calibration info should be dropped, using
            // the device type and ID from the command's Cmd.
            SendMsgToParent_Fastest(NetEvent.type.CaliInfoRemove,
                cmdSnd.Cmd.DevType, cmdSnd.Cmd.DevID,
                0, cmdSnd.cailMessage, null, null);
        }


        private string GetstrPacket(List<byte> listBuf, int nzwjPackType, int nxwjPackType, byte sendAndRec)
        {
            // Turns the bytes into one uppercase hex string with no separators. The rest of the
            // line appends the time, both packet types padded to at least three digits, and the
            // direction flag. For example, bytes 0A FF, types 5 and 12, and flag 0 at 12:30:45.000
            // give "0AFF#*#1230450000050120".
            string str = string.Join("", BitConverter.ToString(listBuf.ToArray()).Split('-'));
            return string.Format("{0}#*#{1}{2:D3}{3:D3}{4}", str,
                System.DateTime.Now.ToString("HHmmssfff"), nzwjPackType, nxwjPackType, sendAndRec);
        }

        /// <summary>
        /// 发送校准包
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="cailMessage"></param>
        /// <param name="listBuf"></param>
        private void SendCailMsg(DevType.type devType, UInt16 sDevID, CailMessage cailMessage, List<byte> listBuf)
        {
            try
            {
                // One command object carries both the message and the encoded bytes, so a later
                // GetCailMessage can recover the message from the saved command.
                CmdSendCailMsg cmdSend = new CmdSendCailMsg(this, devType);
                cmdSend.cailMessage = cailMessage;
                // Plus devices take the bytes in a TPacketCali Buf field, with type and ID on the
                // outer command. Other devices put bytes, type and ID inside the ProtocCali
                // message itself.
                if (DevType.IsPlus(devType))
                {
                    // Protobuf messages are immutable, so the payload is set through a builder and
                    // the rebuilt message must be assigned back to the command.
                    TPacketCali.Builder pBuilder = ((TPacketCali)cmdSend.CmdPlus.Proto).ToBuilder();
                    pBuilder.Buf = ByteString.CopyFrom(listBuf.ToArray());
                    cmdSend.CmdPlus.Proto = pBuilder.Build();
                    cmdSend.CmdPlus.DevType = (Byte)devType;
                    cmdSend.CmdPlus.DevID = sDevID;
                }
                else
                {
                    ProtocCali.Builder pBuilder = ((ProtocCali)cmdSend.Cmd.Proto).ToBuilder();
                    pBuilder.CaliValue = ByteString.CopyFrom(listBuf.ToArray());
                    pBuilder.DevType = (int)devType;
                    pBuilder.DevID = sDevID;
                    cmdSend.Cmd.Proto = pBuilder.Build();
                }
                // Saving makes this the last command for the device, which is what the
                // GetCailMessage overloads read back.
                SaveCmd(devType, sDevID, cmdSend);

                // Logged with direction flag 0 for outgoing packets.
                Common.LogCaliPacket.LogHit(GetstrPacket(listBuf, (int)cailMessage.zwjPackType, (int)cailMessage.xwjPackType, 0));
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed; the caller gets no sign that nothing was
                // saved.
                LogErr("SendCailMsg Exception" + e.ToString());
            }
        }

        /// <summary>
        /// 发送对下位机的整个校准包
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="type"></param>
        /// <param name="xwjPack"></param>
        /// <param name="cailMessage"></param>
        void SendCaliZWJPacket(DevType.type devType, UInt16 sDevID, CailEnum.CaliPacketZWJType type,
            CaliXWJPacket xwjPack = null, CailMessage cailMessage = null)
        {
            // The counter is bumped before encoding so the packet and the CailMessage carry the
            // same new session ID.
            _cailSessionID++;

            List<byte> listBuf = new List<byte>();
            CaliZWJPacket zwjPack = CaliPacketFactory.CreatePackageInfo(type);            //下发报文
            zwjPack.SessionID = _cailSessionID;
            // A null xwjPack is passed through for zwj-only commands such as the work and occupy
            // checks.
            zwjPack.SetXWJMsg(xwjPack);
            zwjPack.Encode(listBuf);

            if (cailMessage == null)
            {
                // Callers may omit the message; a new one is created so the session and type can
                // still be recorded and logged.
                cailMessage = new CailMessage();
            }
            cailMessage.SessionID = _cailSessionID;
            cailMessage.zwjPackType = type;
            // Without an xwj sub-message, xwjPackType keeps whatever value the message already
            // had.
            if (xwjPack != null)
                cailMessage.xwjPackType = (CailEnum.CaliXWJPacketType)xwjPack.XwjCmdID;
            SendCailMsg(devType, sDevID, cailMessage, listBuf);
        }
        #endregion

        #region 主程序对整个校准包的调用
        /// <summary>
        /// 工装工作检查,设置当前工装状态为坲装工作
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="cailMessage"></param>
        public void CailZWJCheckWork(DevType.type devType, UInt16 sDevID, CailMessage cailMessage)
        {
            // Sends a zwj-only packet with no xwj sub-message.
            SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpCaliWorkCheck, null, cailMessage);
        }

        /// <summary>
        /// 查询当前工装状态
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="cailMessage"></param>
        public void CailZWJCheckOccupy(DevType.type devType, UInt16 sDevID, CailMessage cailMessage)
        {
            // Also zwj-only; this reuses the shared send path rather than building the packet by
            // hand.
            SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpOccupyCheck, null, cailMessage);
        }

        /// <summary>
        /// 向校准箱发出通道占用命令， 占用或释放
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="byOccupy"></param>
        /// <param name="subDevChlID"></param>
        /// <param name="cailMessage"></param>
        public void CailZWJOccupy(DevType.type devType, UInt16 sDevID,
            Byte byOccupy, Dictionary<int, Byte> subDevChlID, CailMessage cailMessage)
        {
            // Builds the packet directly because occupy fields must be set before encoding.
            // cailMessage must not be null here, since it is written without a check.
            _cailSessionID++;
            List<byte> listBuf = new List<byte>();
            CaliZWJPacket zwjPack = CaliPacketFactory.CreatePackageInfo(CailEnum.CaliPacketZWJType.zwjtpOccupyCfg);            //下发报文
            zwjPack.SessionID = _cailSessionID;

            CaliPacketZWJOccupy zwjOc = zwjPack as CaliPacketZWJOccupy;
            // If the factory does not return an occupy packet, nothing is sent, but the session
            // counter has already advanced.
            if (zwjOc == null)
            {
                return;
            }

            zwjOc.Occupy = byOccupy;
            // The channel map is assigned as is, not copied, so it should not be changed until
            // encoding below has run.
            zwjOc.SubDevChlID = subDevChlID;

            zwjOc.Encode(listBuf);
            cailMessage.SessionID = _cailSessionID;
            // xwjPackType is not set here, so the message keeps its previous value, which then
            // appears in the log.
            cailMessage.zwjPackType = CailEnum.CaliPacketZWJType.zwjtpOccupyCfg;
            SendCailMsg(devType, sDevID, cailMessage, listBuf);
        }

        /// <summary>
        /// 建立工装与 WT2608X 之间的连接
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliXWJConnect(DevType.type devType, UInt16 sDevID, int boxID, CailMessage cailMessage)
        {
            // boxID is one-based for callers and is passed to the factory zero-based; box 1
            // becomes 0.
            CaliXWJPacket xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.ptConnect, boxID - 1);

            SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
        }

        /// <summary>
        /// 下发下位机检定时的编号
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="byCartonID"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliSetCartonNo(DevType.type devType, UInt16 sDevID, int boxID, int byCartonID, CailMessage cailMessage)
        {
            CaliSetCartonNo xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.ptSetCartonNo, boxID - 1) as CaliSetCartonNo;

            if (xwjPack != null)
            {
                // The carton number is also shifted to zero-based and narrowed to a byte. In the
                // default unchecked context, 0 wraps to 255 and 257 becomes 0.
                xwjPack.byCartonIndex = (byte)(byCartonID - 1);
                SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
            }
        }

        /// <summary>
        /// 获取校准箱的信息，是否已经开启了电源，规格和基本操作状态、通道继电器状态等
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliXWJGetBaseInfo(DevType.type devType, UInt16 sDevID, int boxID, CailMessage cailMessage)
        {
            // Zero-based box index as in the other xwj requests; the request has no extra fields.
            CaliXWJPacket xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.ptGetBasInfo, boxID - 1);

            SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
        }

        /// <summary>
        /// 获得校准箱规格中与电压相关的基准信息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="iRangeIndex"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliXWJGetVoltBaseInfo(DevType.type devType, UInt16 sDevID, int boxID,
            byte iRangeIndex, CailMessage cailMessage)
        {
            CaliXWJGetVoltBaseInfo xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.ptGetVoltBasInfo, boxID - 1) as CaliXWJGetVoltBaseInfo;
            if (xwjPack != null)
            {
                // The range index is written both into the request and into the message, so the
                // range is available again when the message is recovered for the response.
                // cailMessage must therefore not be null.
                xwjPack.rangeIndex = iRangeIndex;
                cailMessage.nRangeIndex = iRangeIndex;
                SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
            }
        }

        /// <summary>
        /// 设置电压有关的全局和单个通道的最大最小值
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="maxVal"></param>
        /// <param name="minVal"></param>
        /// <param name="setOrNot"></param>
        /// <param name="iRangeIndex"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliXWJSetVoltMaxMinLimit(DevType.type devType, UInt16 sDevID, int boxID,
            double maxVal, double minVal, byte setOrNot, byte iRangeIndex,
            CailMessage cailMessage)
        {
            CaliXWJSetVoltMaxMinLimit xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.ptSetVoltMaxMinLimit, boxID - 1) as CaliXWJSetVoltMaxMinLimit;
            if (xwjPack != null)
            {
                // Limits are converted from base values to display units and then truncated toward
                // zero to int, so fractional display values are lost; for example, 3.9 becomes 3.
                xwjPack.maxLimit = (int)SystemUnit.ToDisplayValue(maxVal, UnitIndex.Volt);
                xwjPack.minLimit = (int)SystemUnit.ToDisplayValue(minVal, UnitIndex.Volt);
                // setOrNot and rangeIndex are copied through unchanged. Unlike the volt base-info
                // request, the range is not recorded on the message.
                xwjPack.setOrNot = setOrNot;
                xwjPack.rangeIndex = iRangeIndex;

                SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
            }
        }

        /// <summary>
        /// 获得校准箱规格中与充电电流相关的基准信息
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="sDevID"></param>
        /// <param name="boxID"></param>
        /// <param name="iRangeIndex"></param>
        /// <param name="cailMessage"></param>
        public void SendCaliXWJGetChgCurrBaseInfo(DevType.type devType, UInt16 sDevID, int boxID,
            byte iRangeIndex, CailMessage cailMessage)
        {
            // The factory is asked for the GetChgCurrBaseInfoResp packet type, and the result is
            // used only if it is a CaliXWJGetChgCurrBaseInfo; otherwise nothing is sent.
            CaliXWJPacket xwjPack = CaliPacketFactory.CreateXWJPrtclMsg(CailEnum.
                CaliXWJPacketType.GetChgCurrBaseInfoResp, boxID - 1);
            CaliXWJGetChgCurrBaseInfo pack = xwjPack as CaliXWJGetChgCurrBaseInfo;
            if (pack != null)
            {
                pack.rangeIndex = iRangeIndex;
                // As with the volt request, the range is recorded on the message, which therefore
                // must not be null.
                cailMessage.nRangeIndex = iRangeIndex;

                SendCaliZWJPacket(devType, sDevID, CailEnum.CaliPacketZWJType.zwjtpMsgTransmit, xwjPack, cailMessage);
            }

        }
        #endregion
    }
}
