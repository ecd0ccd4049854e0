/*
 * Turns real-time data packets from test devices into updates on the matching channel and
 * auxiliary-channel objects, and sends start-step commands out per device. OnRespRtData80 decodes
 * a fixed binary packet. OnRespRtData82 decodes a protobuf response that carries two record lists,
 * RTDataList and RTData83List. Each record goes to a main channel, an auxiliary channel or a
 * virtual auxiliary channel; virtual ones get a packed byte list from one of the GetReuseRTData
 * methods. The updated channels are then reported to the parent through SendMsgToParent. The
 * SendStartStep overloads group channels or barcodes by device, or by unit for older types, and
 * call the numbered SendStart method for each group's device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Data;
using BTSCS;
using Common;
using NetworkBase;
using Google.ProtocolBuffers;
using System.Text;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {
        #region Onresp
        /// <summary>
        /// Handles a real-time data packet in the fixed binary layout: decodes it, applies every
        /// record to its channel, then reports the updated channels and any channels whose
        /// protection state changed.
        /// </summary>
        private void OnRespRtData80(List<byte> data)
        {
            PacketRtData80 packet = new PacketRtData80();

            // A negative Decode result means the bytes could not be parsed; the error is logged
            // and no channel is touched.
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(string.Format("BTS80实时数据解包失败"));
                return;
            }

            // One timestamp is taken for the whole packet, so every curve point added from this
            // packet carries the same receive time.
            DateTime reTime = DateTime.Now;
            
            // listChangeProtected only collects channels flagged by CheckChlProtected; it is sent
            // as a separate PrtChanged event after the main RecRtData event.
            List<Channel> listChangeProtected = new List<Channel>();
            List<Channel> listChl = new List<Channel>();
            List<AuxChl> listAuxChl = new List<AuxChl>();

            DevType.type devType = (DevType.type)packet.DevType;

            foreach (var item in packet.ListRtData)
            {
                // An auxiliary channel ID of 0 marks a record for the main channel itself; any
                // other value addresses an auxiliary channel under ChlID.
                if (item.AuxChlID == 0)
                {

                    Channel chl = LookForChl(devType, packet.DevID, packet.UnitID, item.ChlID);
                    // Records for channels this client does not know are skipped silently.
                    if (chl == null)
                        continue;

                    // The protection check must run before PrtCode is overwritten below, because
                    // CheckChlProtected compares the channel's stored PrtCode with the incoming
                    // one.
                    if (CheckChlProtected(chl, item.WorkType, item.PrtCode))
                    {
                        listChangeProtected.Add(chl);
                    }

                    chl.Cycle = item.Cycle;
                    chl.StepID = item.StepID;
                    chl.StepType = (StepType.type)item.StepType;
                    chl.WorkType = item.WorkType; 
                    chl.TestTime = item.TestTime;
                    chl.Volt = item.Volt;

                    chl.Curr = (double)item.Curr;
                    chl.IR = item.IR;
                    chl.Temp = item.Temp;

                    chl.CCap = (double)item.CCap;
                    chl.DCap = (double)item.DCap;
                    chl.CEng = (double)item.CEng;
                    chl.DEng = (double)item.DEng;
                    // nCEng and nDEng keep the raw integer energies next to the double copies.
                    chl.nCEng = item.CEng;
                    chl.nDEng = item.DEng;

                    chl.CurrStepRange = (float)item.CurrStepRange;
                    chl.PrtCode = item.PrtCode;


                    chl.RtTestID = item.TestID;
                    chl.TotalTime = item.TotalTime;
                    chl.SeqID = item.SeqID;
                    chl.CurrSeqID = item.DfCurrSeqID;

                    listChl.Add(chl);

                    // The curve point is added only after all fields are set, so it records this
                    // packet's values.
                    AddCurveData(chl, reTime);

                }
                else
                {
                    AuxChl auxChl = LookForAuxChl(devType, packet.DevID, packet.UnitID, item.ChlID, item.AuxChlID);
                    if (auxChl == null)
                        continue;

                    auxChl.DataFlag = item.DataFlag;
                    auxChl.Volt = item.Volt;
                    auxChl.Temp = item.Temp;
                    auxChl.Curr = item.Curr;
                    auxChl.CCap = item.CCap;
                    auxChl.DCap = item.DCap;
                    auxChl.CEng = item.CEng;
                    auxChl.DEng = item.DEng;
                    auxChl.CurrStepRange = item.CurrStepRange;
                    auxChl.PrtCode = item.PrtCode;

                    auxChl.TotalTime = item.TotalTime;
                    auxChl.NewSeqID = item.SeqID;
                    auxChl.CurrSeqID = item.DfCurrSeqID;

                    listAuxChl.Add(auxChl);

                }
            }

            // RecRtData is always sent, even when both lists are empty because no record matched a
            // known channel.
            SendMsgToParent(null, packet, NetEvent.type.RecRtData, listChl, listAuxChl);

            if (listChangeProtected.Count > 0)
                SendMsgToParent(null, packet, NetEvent.type.PrtChanged, listChangeProtected);
        }
        /// <summary>
        /// Handles the protobuf form of real-time data: Decode fills packet.Proto through the
        /// ParseProto handler, then records from RTDataList and RTData83List are applied the same
        /// way. The second list adds a coil-lab virtual channel case, float auxiliary values and
        /// optional totals.
        /// </summary>
        private void OnRespRtData82(List<byte> data)
        {
            PacketProtoResp packet = new PacketProtoResp();
            // The parser must be attached before Decode, since Decode uses it to build
            // packet.Proto, which is cast to ProtocSendRTData82Resp below.
            packet.ParseProto += ProtocSendRTData82Resp.ParseFrom;

            // Each stage runs inside a FuncTime scope with its own label, so decoding, field
            // setting and each send are measured separately.
            using (new FuncTime("OnRespRtData82 Decode"))
            {
                if (packet.Decode(data.ToArray()) < 0)
                {
                    LogErr(string.Format("BTS82实时数据解包失败"));
                    return;
                }
            }

            DateTime reTime = DateTime.Now;

            ProtocSendRTData82Resp protoc = (ProtocSendRTData82Resp)packet.Proto;

            List<Channel> listChangeProtected = new List<Channel>();
            List<Channel> listChl = new List<Channel>();
            List<AuxChl> listAuxChl = new List<AuxChl>();

            DevType.type devType = (DevType.type)packet.DevType;

            using (new FuncTime("OnRespRtData82 Set"))
            {
                foreach (var item in protoc.RTDataList)
                {
                    if (item.AuxChlID == 0)
                    {

                        // The protobuf message holds wider integer fields, so device and channel
                        // IDs are narrowed to bytes for the lookup.
                        Channel chl = LookForChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID);
                        if (chl == null)
                            continue;

                        if (CheckChlProtected(chl, item.WorkType, item.PrtCode))
                        {
                            listChangeProtected.Add(chl);
                        }

                        // A TestID different from the stored RtTestID means the channel has
                        // started a new test. Its DBC list, SMBUS and adapter data are replaced
                        // with empty objects, and bRequery and bTestIDChange are set. This
                        // comparison depends on RtTestID being updated only further down.
                        if (chl.RtTestID != item.TestID)
                        {
                            chl.ListDbc = new List<DBC>();
                            chl.Smbus = new SMBUS();
                            chl.AdapterRt = new AdapterRtDf();

                            chl.bRequery = true;
                            chl.bTestIDChange = true;
                        }

                        chl.Cycle = (uint)item.Cycle;
                        chl.StepID = (ushort)item.StepID;
                        chl.StepType = (StepType.type)item.StepType;
                        chl.WorkType = item.WorkType;
                        chl.TestTime = item.TestTime;
                        chl.Volt = item.Volt;

                        chl.Curr = (double)item.Curr;
                        chl.IR = (ushort)item.IR;
                        chl.Temp = (short)item.Temp;

                        chl.CCap = (double)item.CCap;
                        chl.DCap = (double)item.DCCap;
                        chl.CEng = (double)item.CEng;
                        chl.DEng = (double)item.DCEng;
                        chl.nCEng = item.CEng;
                        chl.nDEng = item.DCEng;

                        chl.CurrStepRange = (float)item.CurStepRange;
                        chl.PrtCode = item.PrtCode;


                        chl.RtTestID = item.TestID;
                        chl.TotalTime = item.TotalTime;
                        chl.SeqID = item.SeqID;
                        chl.CurrSeqID = item.DfSeqIDCurr;
                        chl.ReservePauseStep = (uint)item.ReserveStopStep;
                        chl.ReservePauseCycle = item.ReserveStopCycle;
                        // A reserve stop type of 255 is stored as 0; any other value is kept as
                        // is, for example 2 stays 2.
                        chl.ReservePauseType = item.ReserveStopType == 255 ? 0 : (uint)item.ReserveStopType;

                        listChl.Add(chl);

                        AddCurveData(chl, reTime);

                    }
                    else if ((byte)DATAFLAG.DATAFLAG_REUSE == (byte)item.DataFlag || (byte)DATAFLAG.DATAFLAG_TIMINGSTACK == (byte)item.DataFlag)
                    {
                        Common.VirtualAuxChl virtualChl = LookForVirtualAuxChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID, (byte)item.AuxChlID);
                        if (virtualChl != null)
                        {
                            virtualChl.ListData = GetReuseRTData(item);
                        }
                    }
                    else
                    {
                        AuxChl auxChl = LookForAuxChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID, (byte)item.AuxChlID);
                        if (auxChl == null)
                            continue;

                        auxChl.DataFlag = (byte)item.DataFlag;
                        auxChl.CycleID = item.Cycle;
                        // The step ID is cut to its low byte before the widening to short; for
                        // example 300 becomes 44.
                        auxChl.StepID = (short)(byte)item.StepID;
                        auxChl.StepType = (byte)item.StepType;
                        auxChl.WorkType = item.WorkType;
                        auxChl.TestTime = item.TestTime;
                        auxChl.Volt = item.Volt;
                        auxChl.Curr = item.Curr;
                        auxChl.Temp = (short)item.Temp;
                        auxChl.IR = (short)item.IR;
                        auxChl.CCap = item.CCap;
                        auxChl.DCap = item.DCCap;
                        auxChl.CEng = item.CEng;
                        auxChl.DEng = item.DCEng;
                        auxChl.CurrStepRange = (int)item.CurStepRange;
                        auxChl.PrtCode = item.PrtCode;

                        auxChl.TotalTime = item.TotalTime;
                        auxChl.NewSeqID = item.SeqID;
                        auxChl.CurrSeqID = item.DfSeqIDCurr;

                        listAuxChl.Add(auxChl);

                    }
                }

                // Records in RTData83List follow the same routing as RTDataList, but main-channel
                // capacity and energy are assigned without casts.
                foreach (var item in protoc.RTData83List)
                {
                    if (item.AuxChlID == 0)
                    {

                        Channel chl = LookForChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID);
                        if (chl == null)
                            continue;

                        if (CheckChlProtected(chl, item.WorkType, item.PrtCode))
                        {
                            listChangeProtected.Add(chl);
                        }

                        if (chl.RtTestID != item.TestID)
                        {
                            chl.ListDbc = new List<DBC>();
                            chl.Smbus = new SMBUS();
                            chl.AdapterRt = new AdapterRtDf();

                            chl.bRequery = true;
                            chl.bTestIDChange = true;
                        }

                        chl.Cycle = item.Cycle;
                        chl.StepID = (ushort)item.StepID;
                        chl.StepType = (StepType.type)item.StepType;
                        chl.WorkType = item.WorkType;
                        chl.TestTime = item.TestTime;
                        chl.Volt = item.Volt;

                        chl.Curr = (double)item.Curr;
                        chl.IR = (ushort)item.IR;
                        chl.Temp = (short)item.Temp;

                        chl.CCap = item.CCap;
                        chl.DCap = item.DCCap;
                        chl.CEng = item.CEng;
                        chl.DEng = item.DCEng;
                        // nCEng takes the bit pattern of CEng, read back as a 64-bit unsigned
                        // integer, rather than a numeric conversion; for a double 1.0 this gives
                        // 0x3FF0000000000000.
                        chl.nCEng = BitConverter.ToUInt64(BitConverter.GetBytes(item.CEng), 0);
                        chl.nDEng = BitConverter.ToUInt64(BitConverter.GetBytes(item.DCEng), 0);

                        chl.CurrStepRange = item.CurStepRange;
                        chl.PrtCode = item.PrtCode;


                        chl.RtTestID = item.TestID;
                        chl.TotalTime = item.TotalTime;
                        chl.SeqID = item.SeqID;
                        chl.CurrSeqID = item.DfSeqIDCurr;
                        chl.ReservePauseStep = (uint)item.ReserveStopStep;
                        chl.ReservePauseCycle = item.ReserveStopCycle;
                        chl.ReservePauseType = item.ReserveStopType == 255 ? 0 : (uint)item.ReserveStopType;

                        // TotalCap and TotalEng are optional fields and are written only when
                        // present, so a record without them leaves the previous totals in place.
                        if (item.HasTotalCap) //累积电量
                            chl.TotalCap = item.TotalCap;

                        if (item.HasTotalEng) //累积能量
                            chl.TotalEng = item.TotalEng;

                        listChl.Add(chl);

                        AddCurveData(chl, reTime);

                    }
                    else if ((byte)DATAFLAG.DATAFLAG_REUSE == (byte)item.DataFlag || (byte)DATAFLAG.DATAFLAG_TIMINGSTACK == (byte)item.DataFlag)
                    {
                        Common.VirtualAuxChl virtualChl = LookForVirtualAuxChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID, (byte)item.AuxChlID);
                        if (virtualChl != null)
                        {
                            virtualChl.ListData = GetReuseRTData(item);
                        }
                    }
                    else if ((byte)DATAFLAG.DATAFLAG_COILLAB == (byte)item.DataFlag)
                    {
                        Common.CLabVirtualAuxChl virtualChl = LookForCLabVirtualAuxChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID, (byte)item.AuxChlID);
                        if (virtualChl != null)
                        {
                            virtualChl.ListData = GetReuseRTData_CLab(item);
                        }
                    }
                    else
                    {
                        AuxChl auxChl = LookForAuxChl(devType, (byte)packet.DevID, packet.UnitID, (byte)item.ChlID, (byte)item.AuxChlID);
                        if (auxChl == null)
                            continue;

                        auxChl.DataFlag = (byte)item.DataFlag;
                        auxChl.CycleID = item.Cycle;
                        auxChl.StepID = (short)item.StepID;
                        auxChl.StepType = (byte)item.StepType;
                        auxChl.WorkType = item.WorkType;
                        auxChl.TestTime = item.TestTime;

                        //v1.44 模拟通道电压、电流、容量、能量使用浮点数
                        auxChl.VoltF = item.Volt;
                        auxChl.CurrF = item.Curr;

                        auxChl.CCapF = item.CCap;
                        auxChl.DCapF = item.DCCap;
                        auxChl.CEngF = item.CEng;
                        auxChl.DEngF = item.DCEng;

                        auxChl.Temp = (short)item.Temp;
                        auxChl.IR = (short)item.IR;
                        auxChl.CurrStepRangeF = item.CurStepRange;
                        auxChl.PrtCode = item.PrtCode;

                        auxChl.TotalTime = item.TotalTime;
                        auxChl.NewSeqID = item.SeqID;
                        auxChl.CurrSeqID = item.DfSeqIDCurr;

                        if (item.HasTotalCap)
                        {
                            auxChl.TotalCap = item.TotalCap;
                        }
                        if (item.HasTotalEng)
                        {
                            auxChl.TotalEng = item.TotalEng;
                        }

                        listAuxChl.Add(auxChl);

                    }
                }
            }

            using (new FuncTime("OnRespRtData82 Send RecRtData"))
            {
                SendMsgToParent(null, packet, NetEvent.type.RecRtData, listChl, listAuxChl);
            }

            // PrtChanged is sent after RecRtData and only when at least one channel was flagged.
            if (listChangeProtected.Count > 0)
            {
                using (new FuncTime("OnRespRtData82 Send PrtChanged"))
                {
                    SendMsgToParent(null, packet, NetEvent.type.PrtChanged, listChangeProtected);
                }
            }

        }
        /// <summary>
        /// Decides whether an incoming record changes a channel's protection state. A zero
        /// protection code always gives false. Otherwise the raw work type is mapped with the Plus
        /// or normal conversion by device type. The result is true only when that type is DCR, Wh
        /// or CoverWh and either the channel's WorkTypee is none of those or its stored PrtCode
        /// differs. A repeat of the same DCR record with the same code returns false, so it is not
        /// reported again.
        /// </summary>
        private bool CheckChlProtected(Channel chl, uint nWorkType, uint nPrtCode)
        {
            if (nPrtCode == 0)
            {
                return false;
            }

            WorkType.type type;

            if (DevType.IsPlus(chl.DevType))
            {
                type = WorkType.ToPlusType(nWorkType);
            }
            else
            {
                type = WorkType.ToType(nWorkType);
            }

            if (type == WorkType.type.DCR || type == WorkType.type.Wh || type == WorkType.type.CoverWh)
            {
                if (chl.WorkTypee != WorkType.type.DCR && chl.WorkTypee != WorkType.type.Wh && chl.WorkTypee != WorkType.type.CoverWh)
                    return true;

                if (chl.PrtCode != nPrtCode)
                    return true;
            }

            return false;
        }
        #endregion

        #region 复用口
        /// <summary>
        /// Packs an RTData82 record into bytes for a virtual auxiliary channel, in a fixed field
        /// order with BitConverter's machine byte order. StepID and StepType take one byte each, IR
        /// and Temp two bytes each, ReserveStopStep two bytes, and ReserveStopType ends the list as
        /// one byte. Readers of ListData depend on this exact order and these widths.
        /// </summary>
        private List<byte> GetReuseRTData(BTSCS.RTData82 rt)
        {
            List<byte> data = new List<byte>();

            try
            {
                data.AddRange(BitConverter.GetBytes(rt.Cycle));
                data.Add((byte)rt.StepID);
                data.Add((byte)rt.StepType);
                data.AddRange(BitConverter.GetBytes(rt.WorkType));

                data.AddRange(BitConverter.GetBytes(rt.TestTime));
                data.AddRange(BitConverter.GetBytes(rt.Volt));
                data.AddRange(BitConverter.GetBytes(rt.Curr));
                data.AddRange(BitConverter.GetBytes((UInt16)rt.IR));

                data.AddRange(BitConverter.GetBytes((UInt16)rt.Temp));
                data.AddRange(BitConverter.GetBytes(rt.CCap));
                data.AddRange(BitConverter.GetBytes(rt.DCCap));
                data.AddRange(BitConverter.GetBytes(rt.CEng));

                data.AddRange(BitConverter.GetBytes(rt.DCEng));
                data.AddRange(BitConverter.GetBytes(rt.CurStepRange));
                data.AddRange(BitConverter.GetBytes(rt.PrtCode));
                data.AddRange(BitConverter.GetBytes(rt.TotalTime));

                data.AddRange(BitConverter.GetBytes(rt.SeqID));
                data.AddRange(BitConverter.GetBytes(rt.DfSeqIDCurr));
                data.AddRange(BitConverter.GetBytes(rt.TestID));
                data.AddRange(BitConverter.GetBytes((ushort)rt.ReserveStopStep));

                data.AddRange(BitConverter.GetBytes(rt.ReserveStopCycle));
                data.Add((byte)rt.ReserveStopType);
                return data;
            }
            catch (Exception e)
            {
                LogFile.LogErr(string.Format("GetReuseRTData() Exception:{0}", e.ToString()));
                return data;
            }
        }

        /// <summary>
        /// Packs an RTData83 record for a coil-lab virtual channel. StepID takes two bytes here,
        /// and the layout stops after PrtCode, leaving out total time, sequence IDs, test ID and
        /// reserve-stop fields.
        /// </summary>
        private List<byte> GetReuseRTData_CLab(BTSCS.RTData83 rt)
        {
            List<byte> data = new List<byte>();

            try
            {
                data.AddRange(BitConverter.GetBytes(rt.Cycle));
                data.AddRange(BitConverter.GetBytes((Int16)rt.StepID));
                data.Add((byte)rt.StepType);
                data.AddRange(BitConverter.GetBytes(rt.WorkType));

                data.AddRange(BitConverter.GetBytes(rt.TestTime));
                data.AddRange(BitConverter.GetBytes(rt.Volt));
                data.AddRange(BitConverter.GetBytes(rt.Curr));
                data.AddRange(BitConverter.GetBytes((UInt16)rt.IR));

                data.AddRange(BitConverter.GetBytes((UInt16)rt.Temp));
                data.AddRange(BitConverter.GetBytes(rt.CCap));
                data.AddRange(BitConverter.GetBytes(rt.DCCap));
                data.AddRange(BitConverter.GetBytes(rt.CEng));

                data.AddRange(BitConverter.GetBytes(rt.DCEng));
                data.AddRange(BitConverter.GetBytes(rt.CurStepRange));
                data.AddRange(BitConverter.GetBytes(rt.PrtCode));
                return data;
            }
            catch (Exception e)
            {
                LogFile.LogErr(string.Format("GetReuseRTData_CLab() Exception:{0}", e.ToString()));
                return data;
            }

        }

        /// <summary>
        /// Overload for RTData83 records in the reuse and timing-stack case. It matches the
        /// RTData82 layout except that StepID takes two bytes instead of one, which moves every
        /// following field one byte later.
        /// </summary>
        private List<byte> GetReuseRTData(BTSCS.RTData83 rt)
        {
            List<byte> data = new List<byte>();

            try
            {
                data.AddRange(BitConverter.GetBytes(rt.Cycle));
                data.AddRange(BitConverter.GetBytes((Int16)rt.StepID));
                data.Add((byte)rt.StepType);
                data.AddRange(BitConverter.GetBytes(rt.WorkType));

                data.AddRange(BitConverter.GetBytes(rt.TestTime));
                data.AddRange(BitConverter.GetBytes(rt.Volt));
                data.AddRange(BitConverter.GetBytes(rt.Curr));
                data.AddRange(BitConverter.GetBytes((UInt16)rt.IR));

                data.AddRange(BitConverter.GetBytes((UInt16)rt.Temp));
                data.AddRange(BitConverter.GetBytes(rt.CCap));
                data.AddRange(BitConverter.GetBytes(rt.DCCap));
                data.AddRange(BitConverter.GetBytes(rt.CEng));

                data.AddRange(BitConverter.GetBytes(rt.DCEng));
                data.AddRange(BitConverter.GetBytes(rt.CurStepRange));
                data.AddRange(BitConverter.GetBytes(rt.PrtCode));
                data.AddRange(BitConverter.GetBytes(rt.TotalTime));

                data.AddRange(BitConverter.GetBytes(rt.SeqID));
                data.AddRange(BitConverter.GetBytes(rt.DfSeqIDCurr));
                data.AddRange(BitConverter.GetBytes(rt.TestID));

                data.AddRange(BitConverter.GetBytes((ushort)rt.ReserveStopStep));
                data.AddRange(BitConverter.GetBytes(rt.ReserveStopCycle));
                data.Add((byte)rt.ReserveStopType);
                return data;
            }
            catch (Exception e)
            {
                LogFile.LogErr(string.Format("GetReuseRTData() Exception:{0}", e.ToString()));
                return data;
            }

        }
        #endregion

        #region 外部接口

        /// <summary>
        /// Starts a step program on the given channels. Channels are split by device. Device types
        /// ordered before BTS8000 are split further by unit and get one start command per unit;
        /// other types get one command per device.
        /// </summary>
        public void SendStartStep(List<Channel> listChl, Step step, object parent = null, bool bIsBusIndexMap = false)
        {
            LogHit("单点启动");
            var listByDev = SplitByDev(listChl);

            foreach (var itemDev in listByDev)
            {
                // The check relies on the order of the DevType enum values, not on a list of named
                // types.
                if (itemDev[0].DevType < DevType.type.BTS8000)
                {
                    List<List<Channel>> listUnit = SplitByUnit(itemDev);

                    foreach (var itemUnit in listUnit)
                    {
                        // Each barcode entry copies the channel's unit, channel, barcodes, start
                        // remark and mass, so the start command carries per-channel
                        // identification.
                        List<BarcodeDefine> listBarcode = new List<BarcodeDefine>();
                        foreach (var item in itemUnit)
                        {
                            BarcodeDefine barcode = new BarcodeDefine();
                            barcode.UnitID = item.UnitID;
                            barcode.ChlID = Convert.ToInt32(item.ChlID);
                            barcode.Barcode = item.Barcode;
                            barcode.Remark = item.StartRemark;
                            barcode.BdmsBarcode = item.BdmsBarcode;
                            barcode.BatteryMass = item.BatteryMass;
                            listBarcode.Add(barcode);
                        }

                        // The encoded condition buffers of every step are cleared before each
                        // group is sent, so a group never reuses buffers left from encoding for
                        // the previous group.
                        foreach (var item in step.ListStep)
                        {
                            item.ListEncodeCndBuf.Clear();
                        }

                        // The send method is chosen from the first channel's device type in the
                        // group: BTS3000 uses 76, BTS3000_SPM 78, BTS4000 79, BTS5000 80, BTS7000
                        // 81, BTS8000 82, and the 5V6A and C variants 83.
                        if (itemUnit[0].DevType == DevType.type.BTS3000)
                        {
                            SendStart76(itemUnit, step, listBarcode);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS3000_SPM)
                        {
                            SendStart78(itemUnit, step, listBarcode);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS4000)
                        {
                            SendStart79(itemUnit, step, listBarcode);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS5000)
                        {
                            SendStart80(itemUnit, step, listBarcode, parent);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS7000)
                        {
                            SendStart81(itemUnit, step, listBarcode, parent);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS8000)
                        {
                            SendStart82(itemUnit, step, listBarcode, null, parent, bIsBusIndexMap);
                        }
                        else if (itemUnit[0].DevType == DevType.type.BTS8000_5V6A || itemUnit[0].DevType == DevType.type.BTS8000_C)
                        {
                            SendStart83(itemUnit, step, listBarcode, null, parent, bIsBusIndexMap);
                        }
                        else
                        {
                            // An unsupported device type is only logged; the other groups are
                            // still sent.
                            LogErr(string.Format("暂不支持设备类型{0}", itemUnit[0].DevType));
                        }
                    }
                }
                else
                {
                    List<BarcodeDefine> listBarcode = new List<BarcodeDefine>();
                    foreach (var item in itemDev)
                    {
                        BarcodeDefine barcode = new BarcodeDefine();
                        barcode.UnitID = item.UnitID;
                        barcode.ChlID = Convert.ToInt32(item.ChlID);
                        barcode.Barcode = item.Barcode;
                        barcode.Remark = item.StartRemark;
                        barcode.BdmsBarcode = item.BdmsBarcode;
                        barcode.BatteryMass = item.BatteryMass;
                        listBarcode.Add(barcode);
                    }

                    foreach (var item in step.ListStep)
                    {
                        item.ListEncodeCndBuf.Clear();
                    }

                    if (itemDev[0].DevType == DevType.type.BTS8000)
                    {
                        SendStart82(itemDev, step, listBarcode, null, parent, bIsBusIndexMap);
                    }
                    else if (itemDev[0].DevType == DevType.type.BTS8000_5V6A || itemDev[0].DevType == DevType.type.BTS8000_C)
                    {
                        SendStart83(itemDev, step, listBarcode, null, parent, bIsBusIndexMap);
                    }
                    else if (DevType.IsPlus(itemDev[0].DevType))
                    {
                        // Plus device types that are not BTS8000 or its variants use the 85
                        // command.
                        SendStart85(itemDev, step, listBarcode, null, parent, bIsBusIndexMap);
                    }
                    else
                    {
                        LogErr(string.Format("暂不支持设备类型{0}", itemDev[0].DevType));
                    }
                }
            }
        }

        /// <summary>
        /// Starts a step program from barcode definitions instead of channel objects. With devType
        /// ANY, the barcodes are grouped by DevID, and each group is sent with the DevType and
        /// DevID of its first entry. For any other devType the whole list goes to a single device.
        /// </summary>
        public void SendStartStep(DevType.type devType, UInt16 sDevID, Step step, List<BarcodeDefine> listBarcode, List<StepDefine> stepList = null, object parent = null, bool bIsBusIndexMap = false)
        {
            if (devType == DevType.type.ANY)
            {
                // Grouping uses DevID only. For example, barcodes with DevIDs 1, 1 and 2 produce
                // two calls, one with two entries and one with a single entry; an empty list
                // produces no call.
                var query =
                from barcodeTable in listBarcode
                group barcodeTable by barcodeTable.DevID into newTable
                select newTable;

                var listByDev = query.ToList();

                foreach(var item in listByDev)
                {
                    List<BarcodeDefine> listByDevBarcode = item.ToList();

                    SendSingleDevStartStep((DevType.type)listByDevBarcode[0].DevType, listByDevBarcode[0].DevID, step, listByDevBarcode, stepList, parent, bIsBusIndexMap);
                }
            }
            else
            {
                SendSingleDevStartStep(devType, sDevID, step, listBarcode, stepList, parent, bIsBusIndexMap);
            }
        }


        #endregion
    }

}
