/*
 * Decodes PLC status packets received by the client and copies their values into the matching
 * Device's status objects, then passes each decoded packet to the parent as a RecPlcData event.
 * OnBonStatus81 and OnPlcStatus follow the same path: attach a parse delegate to a
 * PacketProtoResp, decode the raw bytes, look the device up by type and id, fill its fields, and
 * forward the packet. OnPlcStatus fans one ProtocPLCStatus message out to a chain of setters, each
 * writing a different Device member, so their call order does not matter. Device lists are grown
 * on demand and overwritten by index but never shrunk, so entries beyond a shorter later message
 * keep their old values. Fixed-size arrays are filled through Math.Min(16, count) caps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.CodeDom.Compiler;

using Google.ProtocolBuffers;

using Common;
using Common.Version;

namespace Network
{
    /// <summary>
    /// 客户端
    /// * 继承OnLine
    /// * 客户端分：登录、心跳、设备列表 三种协议
    /// </summary>
    public partial class Client : OnLineEx, IClient
    {
        /// <summary>
        /// Handles the press status message: decodes a ProtocBonStatus81 and copies its type,
        /// status word and four groups of four readings into device.PlcStatusN2.
        /// </summary>
        private void OnBonStatus81(List<Byte> data)
        {
            BTSCS.PacketProtoResp packet = new BTSCS.PacketProtoResp(0, null);
            // The parse delegate must be attached before Decode, because Decode uses it to build
            // the typed message that is read back from packet.Proto below.
            packet.ParseProto += BTSCS.ProtocBonStatus81.ParseFrom;
            // A negative result from Decode means the bytes could not be unpacked; the error is
            // logged and the method returns early, so the parent gets no RecPlcData event for this
            // packet.
            if (packet.Decode(data.ToArray()) < 0)
            {
                LogErr(String.Format("压床数据解包失败"));
                return;
            }
            // This cast holds because the only parser attached above is
            // ProtocBonStatus81.ParseFrom.
            BTSCS.ProtocBonStatus81 proto = (BTSCS.ProtocBonStatus81)packet.Proto;
            //加载数据
            Device device = LookForDev((DevType.type)packet.DevType, packet.DevID);
            // An unknown device only skips the field copy; the packet is still forwarded to the
            // parent below.
            if (device != null)
            {
                if (proto.BonType==0)
                {
                    device.PlcTypee = Device.PlcType.CLY;//兼容老的发0
                }
                else
                {
                    // Any non-zero BonType is cast straight to the PlcType enum without a range
                    // check.
                    device.PlcTypee = (Device.PlcType)proto.BonType;
                }
                // The status is widened to ulong, so the whole value is kept.
                device.PlcStatusN2.Status = (ulong)proto.BonStatus;
                // The four PositivePressure fields fill CtrlType slots 0 to 3 in order; field n
                // goes to slot n-1.
                device.PlcStatusN2.CtrlType[0] = proto.PositivePressure1;
                device.PlcStatusN2.CtrlType[1] = proto.PositivePressure2;
                device.PlcStatusN2.CtrlType[2] = proto.PositivePressure3;
                device.PlcStatusN2.CtrlType[3] = proto.PositivePressure4;
                // The NegativePressure values are cast to short. In the default unchecked context
                // only the low 16 bits are kept, so an incoming 65535 is stored as -1.
                device.PlcStatusN2.Press[0] = (short)proto.NegativePressure1;
                device.PlcStatusN2.Press[1] = (short)proto.NegativePressure2;
                device.PlcStatusN2.Press[2] = (short)proto.NegativePressure3;
                device.PlcStatusN2.Press[3] = (short)proto.NegativePressure4;
                // FireAlarmTemp fields 1 to 4 fill FireTemp slots 0 to 3 without conversion.
                device.PlcStatusN2.FireTemp[0] = proto.FireAlarmTemp1;
                device.PlcStatusN2.FireTemp[1] = proto.FireAlarmTemp2;
                device.PlcStatusN2.FireTemp[2] = proto.FireAlarmTemp3;
                device.PlcStatusN2.FireTemp[3] = proto.FireAlarmTemp4;
            }


            //外抛给上层
            SendMsgToParent(null, packet, NetEvent.type.RecPlcData);
        }
        /// <summary>
        /// Handles the general PLC status message and distributes one ProtocPLCStatus across every
        /// PLC family stored on the device.
        /// </summary>
        private void OnPlcStatus(List<Byte> data)
        {
            //此客户端不使用
            if (this.Version==ClientVersion.Test2112)
            {
                // Clients running version Test2112 return before decoding, so they log nothing and
                // raise no RecPlcData event for this message.
                return;
            }
            BTSCS.PacketProtoResp packet = new BTSCS.PacketProtoResp(0, null);
            // Same pattern as OnBonStatus81: the ProtocPLCStatus parser must be attached before
            // Decode runs.
            packet.ParseProto += BTSCS.ProtocPLCStatus.ParseFrom;
            if (packet.Decode(data.ToArray()) < 0)
            {
                // Decode failure logs and returns without notifying the parent.
                LogErr(String.Format("PLC数据解包失败"));
                return;
            }
            BTSCS.ProtocPLCStatus proto = (BTSCS.ProtocPLCStatus)packet.Proto;


            //加载数据

            Device device = LookForDev((DevType.type)packet.DevType, packet.DevID);
            // When no device matches, none of the setters run, but the packet is still forwarded.
            if (device!=null)
            {
                // Unlike OnBonStatus81, a device type of 0 is not remapped here; the value is cast
                // to PlcType as received.
                device.PlcTypee = (Device.PlcType)proto.PLCDeviceType;





                // SetPlcStatus112 and SetPlcStatusMTW run on every packet. The other setters each
                // return without changes when their optional part is absent, so one packet can
                // update several families at once.
                SetPlcStatus112(device, proto);

                SetPlcStatusMiniCell(device, proto);

                SetPlcStatus10PPM(device, proto);

                SetPlcStatusM2AU(device, proto);
                SetPlcStatusM2AU_Plus(device, proto);
                SetPlcStatus3PT(device, proto);
                SetPlcStatusTFE(device, proto);

                SetPlcStatusJN(device, proto);
                SetPlcStatusShortingM(device, proto);
                SetPlcStatusMTW(device, proto);

                //  Wcell384。 按照wcell432协议解析数据
                device.PlcTSC432.PlcStatuss = proto.PLCStatus432List.ToArray();
                // The 432-style status list is copied into a new array on each message, which
                // replaces the previous array rather than merging into it.
                device.PlcTSC432.ConnectStatus = (Device.PlcBase.ConnectType)proto.ConnectStatus;


            }

            //外抛给上层
            SendMsgToParent(null, packet, NetEvent.type.RecPlcData);
        }

        /// <summary>
        /// Wcell112流程plc协议
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="proto"></param>
        private void SetPlcStatus112(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            //赋值 plc 状态相关字段
            for (int i = 0; i < Math.Min(16, proto.PLCStatusCount); i++)
            {
                // At most the first 16 entries are copied. Extra entries are ignored, and when
                // fewer arrive the higher slots keep values from earlier messages.
                dev.PlcStatuss.PlcStatuss[i] = (UInt16)proto.PLCStatusList[i];
            }
            for (int i = 0; i < Math.Min(16, proto.BarcodeComeFromCount); i++)
            {
                // Barcode source indexes use the same 16-entry cap and partial-overwrite behaviour
                // as the status loop above.
                dev.PlcStatuss.BarcodeIndex[i] = (UInt16)proto.BarcodeComeFromList[i];
            }
            // Every scalar below is cast to UInt16, so only the low 16 bits of each incoming value
            // are stored.
            dev.PlcStatuss.FixtureShield = (UInt16)proto.FixtureScreen;
            dev.PlcStatuss.FixtureTemp = (UInt16)proto.FixtureTemp;
            dev.PlcStatuss.PressureChange = (UInt16)proto.PressureChange;
            dev.PlcStatuss.StepFinish = (UInt16)proto.StepFinish;
            dev.PlcStatuss.Material2 = (UInt16)proto.WithOrWithoutBattery2;
            dev.PlcStatuss.Move1_2 = (UInt16)proto.Move12;
            dev.PlcStatuss.IcOrAg = (UInt16)proto.IcOrAg;
            dev.PlcStatuss.Move2_2 = (UInt16)proto.Move22;
            dev.PlcStatuss.AllNg = (UInt16)proto.AllNG;
            dev.PlcStatuss.BarcodeInvalid = (UInt16)proto.BarcodeValid;
            dev.PlcStatuss.PreFinish = (UInt16)proto.CapFinish;
            dev.PlcStatuss.PreChl5VErr = (UInt16)proto.Chl5VErr;
            dev.PlcStatuss.PrePressErr = (UInt16)proto.PressureErr;
            dev.PlcStatuss.PreTempHeatingSwitch = (UInt16)proto.TempHeatingSwitch;
            dev.PlcStatuss.Polarity = (UInt16)proto.Polarity;
            // The generic Param1 to Param11 fields are mapped by position: 1 Auto, 2 CheckStart, 3
            // CheckResult, 4 CheckRuning, 5 BarcodeBind, 6 EmeStop, 7 ReqPause, 8 BindFinish, 9
            // PolarityErr, 10 PauseFinish, 11 OnOffTest. Changing this order changes what each
            // flag means.
            dev.PlcStatuss.Auto = (UInt16)proto.Param1;
            dev.PlcStatuss.CheckStart = (UInt16)proto.Param2;
            dev.PlcStatuss.CheckResult = (UInt16)proto.Param3;
            dev.PlcStatuss.CheckRuning = (UInt16)proto.Param4;
            dev.PlcStatuss.BarcodeBind = (UInt16)proto.Param5;
            dev.PlcStatuss.EmeStop = (UInt16)proto.Param6;
            dev.PlcStatuss.ReqPause = (UInt16)proto.Param7;
            dev.PlcStatuss.BindFinish = (UInt16)proto.Param8;
            dev.PlcStatuss.PolarityErr = (UInt16)proto.Param9;
            dev.PlcStatuss.PauseFinish = (UInt16)proto.Param10;
            dev.PlcStatuss.OnOffTest = (UInt16)proto.Param11;
        }

        /// <summary>
        /// Fills the small-cell PLC status from its optional part: pressures and three pressure
        /// settings come from their own lists, while settings 4 to 6 are cut out of the flat status
        /// list.
        /// </summary>
        private void SetPlcStatusMiniCell(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPLCStatusMiniCell)
            {
                dev.PlcMiniCellStatus.ConnectStatus = (Device.PlcBase.ConnectType)proto.PLCStatusMiniCell.ConnectStatus;
                // The pressure list and setting lists 1 to 3 each copy at most 16 values, cast to
                // short.
                for (int i = 0; i < Math.Min(16, proto.PLCStatusMiniCell.PressureCount); i++)
                {
                    dev.PlcMiniCellStatus.ListPressure[i] = (short)proto.PLCStatusMiniCell.PressureList[i];
                }
                for (int i = 0; i < Math.Min(16, proto.PLCStatusMiniCell.PressSetting1Count); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting1[i] = (short)proto.PLCStatusMiniCell.PressSetting1List[i];
                }
                for (int i = 0; i < Math.Min(16, proto.PLCStatusMiniCell.PressSetting2Count); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting2[i] = (short)proto.PLCStatusMiniCell.PressSetting2List[i];
                }
                for (int i = 0; i < Math.Min(16, proto.PLCStatusMiniCell.PressSetting3Count); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting3[i] = (short)proto.PLCStatusMiniCell.PressSetting3List[i];
                }
                // Setting 4 is read from status entries 43 to 58 and rebased to slots 0 to 15. For
                // example, i = 50 fills slot 7. If StatusCount is 50, only slots 0 to 6 are
                // written.
                for (int i = 43; i < Math.Min(16 + 43, proto.PLCStatusMiniCell.StatusCount); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting4[i - 43] = (short)proto.PLCStatusMiniCell.StatusList[i];
                }
                // Setting 5 comes from status entries 59 to 74. With StatusCount at 59 or less,
                // this loop does not run.
                for (int i = 59; i < Math.Min(16 + 59, proto.PLCStatusMiniCell.StatusCount); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting5[i - 59] = (short)proto.PLCStatusMiniCell.StatusList[i];
                }
                // Setting 6 comes from status entries 75 to 90, the last of the three 16-wide
                // windows.
                for (int i = 75; i < Math.Min(16 + 75, proto.PLCStatusMiniCell.StatusCount); i++)
                {
                    dev.PlcMiniCellStatus.ListPressSetting6[i - 75] = (short)proto.PLCStatusMiniCell.StatusList[i];
                }
                //解析小电芯全部状态
                for (int i = 0; i < Math.Min(158, proto.PLCStatusMiniCell.StatusCount); i++)
                {
                    // All status entries, up to 158, are also copied into ListStatus, so the
                    // values in the three windows appear there at their original indexes too.
                    dev.PlcMiniCellStatus.ListStatus[i] = (short)proto.PLCStatusMiniCell.StatusList[i];
                }
            }
        }

        /// <summary>
        /// Fills the 10PPM PLC status. Heating and cooling lists have no size cap and grow to match
        /// the longest message seen so far.
        /// </summary>
        private void SetPlcStatus10PPM(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPLCStatus10PPM)
            {
                dev.Plc10PPMStatus.ConnectStatus = (Device.PlcBase.ConnectType)proto.PLCStatus10PPM.ConnectStatus;
                for (int i = 0; i < proto.PLCStatus10PPM.HotStatusCount; i++)
                {
                    // An index past the current end is appended, and an existing index is
                    // overwritten in place. This keeps list positions aligned with message
                    // positions.
                    if (dev.Plc10PPMStatus.ListHotStatus.Count <= i)
                    {
                        dev.Plc10PPMStatus.ListHotStatus.Add(proto.PLCStatus10PPM.HotStatusList[i]);
                    }
                    else
                    {
                        dev.Plc10PPMStatus.ListHotStatus[i] = proto.PLCStatus10PPM.HotStatusList[i];
                    }
                }
                for (int i = 0; i < proto.PLCStatus10PPM.CoolStatusCount; i++)
                {
                    if (dev.Plc10PPMStatus.ListCoolStatus.Count <= i)
                    {
                        // A new cooling entry is created only when the list is too short, and
                        // every field is then written from the message. Existing objects are
                        // therefore updated rather than replaced.
                        dev.Plc10PPMStatus.ListCoolStatus.Add(new Device.Plc10PPMCool());
                    }
                    dev.Plc10PPMStatus.ListCoolStatus[i].Status = proto.PLCStatus10PPM.CoolStatusList[i].Status;
                    dev.Plc10PPMStatus.ListCoolStatus[i].TempIn = proto.PLCStatus10PPM.CoolStatusList[i].TempIn;
                    dev.Plc10PPMStatus.ListCoolStatus[i].TempOut1 = proto.PLCStatus10PPM.CoolStatusList[i].TempOut1;
                    dev.Plc10PPMStatus.ListCoolStatus[i].TempOut2 = proto.PLCStatus10PPM.CoolStatusList[i].TempOut2;
                    dev.Plc10PPMStatus.ListCoolStatus[i].Press = proto.PLCStatus10PPM.CoolStatusList[i].Press;
                    dev.Plc10PPMStatus.ListCoolStatus[i].PressSet = proto.PLCStatus10PPM.CoolStatusList[i].PressSet;
                    dev.Plc10PPMStatus.ListCoolStatus[i].ComeFrom = proto.PLCStatus10PPM.CoolStatusList[i].ComeFrom;
                }
            }
        }

        /// <summary>
        /// Fills the M2AU PLC status from its optional part: heating states, nested barcode lists,
        /// cooling entries with their temperature lists, and battery locations.
        /// </summary>
        private void SetPlcStatusM2AU(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPLCStatusM2AU)
            {
                dev.PlcM2AUStatus.ConnectStatus = (Device.PlcBase.ConnectType)proto.PLCStatusM2AU.ConnectStatus;
               
                //加热台
                for (int i = 0; i < proto.PLCStatusM2AU.HotStatusCount; i++)
                {
                    if (dev.PlcM2AUStatus.ListHotStatus.Count <= i)
                    {
                        // Heating states use the append-or-overwrite pattern, indexed the same as
                        // the message list.
                        dev.PlcM2AUStatus.ListHotStatus.Add(proto.PLCStatusM2AU.HotStatusList[i]);
                    }
                    else
                    {
                        dev.PlcM2AUStatus.ListHotStatus[i] = proto.PLCStatusM2AU.HotStatusList[i];
                    }
                }
                //锂子菜
                for(int i=0;i< proto.PLCStatusM2AU.BarcodeInfoCount; i++)
                {
                    if (dev.PlcM2AUStatus.ListBarcode.Count <= i)
                    {
                        // ListBarcode is a list of lists: outer index i follows BarcodeInfoList,
                        // and each inner list holds that entry's barcodes.
                        dev.PlcM2AUStatus.ListBarcode.Add(new List<String>());
                    }
                    for(int j=0;j< proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeCount;j++)
                    {
                        if (dev.PlcM2AUStatus.ListBarcode[i].Count<=j)
                        {
                            // Inner barcodes are appended or overwritten by index j. A shorter
                            // list in a later message leaves old trailing barcodes in place.
                            dev.PlcM2AUStatus.ListBarcode[i].Add(proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeList[j]);
                        }
                        else
                        {
                            dev.PlcM2AUStatus.ListBarcode[i][j] = proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeList[j];
                        }
                    }
                }

                for (int i = 0; i < proto.PLCStatusM2AU.CoolStatusCount; i++)
                {
                    if (dev.PlcM2AUStatus.ListCoolStatus.Count <= i)
                    {
                        dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                    }
                    dev.PlcM2AUStatus.ListCoolStatus[i].Status = proto.PLCStatusM2AU.CoolStatusList[i].Status;
                    // Scalar cooling fields are overwritten on each message. Temperatures are
                    // handled below, because their count varies per cooling entry.
                    dev.PlcM2AUStatus.ListCoolStatus[i].Press = proto.PLCStatusM2AU.CoolStatusList[i].Press;
                    dev.PlcM2AUStatus.ListCoolStatus[i].PressSet = proto.PLCStatusM2AU.CoolStatusList[i].PressSet;
                    dev.PlcM2AUStatus.ListCoolStatus[i].ComeFrom = proto.PLCStatusM2AU.CoolStatusList[i].ComeFrom;

                    // Each cooling entry's ListTemp grows to match its own TempCount,
                    // independently of the other entries.
                    for (int j = 0; j < proto.PLCStatusM2AU.CoolStatusList[i].TempCount; j++)
                    {
                        if (j>= dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp.Count)
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp.Add(proto.PLCStatusM2AU.CoolStatusList[i].TempList[j]);
                        }
                        else
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp[j] = proto.PLCStatusM2AU.CoolStatusList[i].TempList[j];
                        }
                    }
                }
                for (int i = 0; i < proto.PLCStatusM2AU.BatteryLocCount; i++)
                {
                    // Battery locations use the same append-or-overwrite pattern, indexed the same
                    // as BatteryLocList.
                    if (dev.PlcM2AUStatus.listBatteryLoc.Count <= i)
                    {
                        dev.PlcM2AUStatus.listBatteryLoc.Add(proto.PLCStatusM2AU.BatteryLocList[i]);
                    }
                    else
                    {
                        dev.PlcM2AUStatus.listBatteryLoc[i] = proto.PLCStatusM2AU.BatteryLocList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Reorganizes the same M2AU part into one object per heating station. It runs whenever
        /// SetPlcStatusM2AU runs, since both test HasPLCStatusM2AU.
        /// </summary>
        private void SetPlcStatusM2AU_Plus(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPLCStatusM2AU)
            {
                dev.PlcM2AUStatus_Plus.ConnectStatus = (Device.PlcBase.ConnectType)proto.PLCStatusM2AU.ConnectStatus;
                // IsBatterySerialNumber records only whether the optional BarcodeIndex field was
                // present in the message.
                dev.PlcM2AUStatus_Plus.IsBatterySerialNumber = proto.PLCStatusM2AU.HasBarcodeIndex;

                //加热台
                for (int i = 0; i < proto.PLCStatusM2AU.HotStatusCount; i++)
                {
                    // HotStatusCount sets how many stations are walked. Each parallel list below
                    // is checked with Count > i, so a shorter list leaves that station's field
                    // unchanged.
                    if (dev.PlcM2AUStatus_Plus.ListHotStatus.Count <= i)
                    {
                        dev.PlcM2AUStatus_Plus.ListHotStatus.Add(new Device.PlcM2AUHeat_Plus());                     
                    }
                    if (proto.PLCStatusM2AU.HotStatusList.Count > i)
                    {
                        // Only the status value changes here; the station object itself is kept
                        // from earlier messages.
                        dev.PlcM2AUStatus_Plus.ListHotStatus[i].Status = proto.PLCStatusM2AU.HotStatusList[i];
                    }
                    //锂子菜
                    if(proto.PLCStatusM2AU.BarcodeInfoList.Count>i)
                    {
                        // The station's barcodes come from BarcodeInfoList entry i, which must
                        // line up with the heating station order.
                        for (int j = 0; j < proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeCount; j++)
                        {
                            if (dev.PlcM2AUStatus_Plus.ListHotStatus[i].listBarcode.Count <= j)
                            {
                                // An empty string keeps the index in place and is replaced on the
                                // next line whenever the message has a barcode at j.
                                dev.PlcM2AUStatus_Plus.ListHotStatus[i].listBarcode.Add("");
                            }
                            if (proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeList.Count > j)
                            {
                                dev.PlcM2AUStatus_Plus.ListHotStatus[i].listBarcode[j] = proto.PLCStatusM2AU.BarcodeInfoList[i].BarcodeList[j];
                            }
                        }
                    }
                    if (proto.PLCStatusM2AU.HotBarcodeIndexList.Count > i)
                    {
                        // Each station's serial number is taken from HotBarcodeIndexList at the
                        // same position.
                        dev.PlcM2AUStatus_Plus.ListHotStatus[i].BatterySerialNumber = proto.PLCStatusM2AU.HotBarcodeIndexList[i];
                    }
                    // Each station has OtherZwj entries in the list, station after station, so
                    // station i starts at entry i * OtherZwj.
                    if (proto.PLCStatusM2AU.OtherZwjHotStatusList.Count > i)
                    {
                        for (int j = 0; j < proto.PLCStatusM2AU.OtherZwjHotStatusCount; j++)
                        {                       
                            // Worked example: with OtherZwj = 3, station i = 2 and j = 1 read
                            // entry 2 * 3 + 1 = 7.
                            int nEntry = i * proto.PLCStatusM2AU.OtherZwj + j;
                            // j < OtherZwj keeps one station from reading into the next one's
                            // block, and nEntry < count keeps the read inside the list. When
                            // OtherZwj is 0, nothing is copied.
                            if(j< proto.PLCStatusM2AU.OtherZwj && nEntry < proto.PLCStatusM2AU.OtherZwjHotStatusCount)
                            {
                                if (dev.PlcM2AUStatus_Plus.ListHotStatus[i].listStatus.Count <= j)
                                {
                                    // A 0 placeholder is appended only to create slot j, and is
                                    // overwritten at once on the next line.
                                    dev.PlcM2AUStatus_Plus.ListHotStatus[i].listStatus.Add(0);
                                }
                                dev.PlcM2AUStatus_Plus.ListHotStatus[i].listStatus[j] = proto.PLCStatusM2AU.OtherZwjHotStatusList[nEntry];
                            }                           
                        }
                    }
                    if (proto.PLCStatusM2AU.BatteryLocList.Count > i)
                    {
                        // The station's location address comes from BatteryLocList at the same
                        // index as the station.
                        dev.PlcM2AUStatus_Plus.ListHotStatus[i].LocationAddress = proto.PLCStatusM2AU.BatteryLocList[i];
                    }
                }

                for (int i = 0; i < proto.PLCStatusM2AU.CoolStatusCount; i++)
                {
                    if (dev.PlcM2AUStatus_Plus.ListCoolStatus.Count <= i)
                    {
                        // Cooling entries are created on demand, then their scalar fields are
                        // overwritten from the message.
                        dev.PlcM2AUStatus_Plus.ListCoolStatus.Add(new Device.PlcM2AUCool_Plus());
                    }
                    dev.PlcM2AUStatus_Plus.ListCoolStatus[i].Status = proto.PLCStatusM2AU.CoolStatusList[i].Status;
                    dev.PlcM2AUStatus_Plus.ListCoolStatus[i].Press = proto.PLCStatusM2AU.CoolStatusList[i].Press;
                    dev.PlcM2AUStatus_Plus.ListCoolStatus[i].PressSet = proto.PLCStatusM2AU.CoolStatusList[i].PressSet;
                    dev.PlcM2AUStatus_Plus.ListCoolStatus[i].ComeFrom = proto.PLCStatusM2AU.CoolStatusList[i].ComeFrom;

                    for (int j = 0; j < proto.PLCStatusM2AU.CoolStatusList[i].TempCount; j++)
                    {
                        if (j >= dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp.Count)
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp.Add(proto.PLCStatusM2AU.CoolStatusList[i].TempList[j]);
                        }
                        else
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[i].ListTemp[j] = proto.PLCStatusM2AU.CoolStatusList[i].TempList[j];
                        }
                    }
                    if (proto.PLCStatusM2AU.CoolBarcodeIndexList.Count > i)
                    {
                        // Each cooling entry's serial number comes from CoolBarcodeIndexList at
                        // the same position, and only when the list is long enough.
                        dev.PlcM2AUStatus_Plus.ListCoolStatus[i].BatterySerialNumber = proto.PLCStatusM2AU.CoolBarcodeIndexList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Fills the 3PT PLC status from its optional part: connection, two summary statuses and
        /// one item per status entry.
        /// </summary>
        private void SetPlcStatus3PT(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPlcStatus3PT)
            {
                dev.Plc3PT.ConnectStatus = (Device.PlcBase.ConnectType)proto.PlcStatus3PT.ConnectStatus;
                dev.Plc3PT.GeneralStatus = proto.PlcStatus3PT.GeneralStatus;
                dev.Plc3PT.WholeStatus = proto.PlcStatus3PT.WholeStatus;
                // The loop is bounded by the message list, so the device list grows to the longest
                // message seen and is never trimmed.
                for (int i=0; i<proto.PlcStatus3PT.StatusList.Count; i++)
                {
                    if (dev.Plc3PT.ListStatus.Count <= i)
                    {
                        dev.Plc3PT.ListStatus.Add(new Device.PlcLY3PTItem());
                    }
                    dev.Plc3PT.ListStatus[i].Status = proto.PlcStatus3PT.StatusList[i].Status;
                    // Casting to Int16 first keeps only the low 16 bits and reads them as signed,
                    // so the PLC's two's-complement readings become negative ints. For example,
                    // 65526 becomes -10.
                    dev.Plc3PT.ListStatus[i].AirPressure = (int)((Int16)proto.PlcStatus3PT.StatusList[i].Press);
                    dev.Plc3PT.ListStatus[i].EvnTempLeft = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp);
                    dev.Plc3PT.ListStatus[i].CtrlType = proto.PlcStatus3PT.StatusList[i].CtrlType;
                    dev.Plc3PT.ListStatus[i].ErrCode = proto.PlcStatus3PT.StatusList[i].ErrCode;
                    // The right, 3 to 8 temperatures get the same 16-bit signed reading as the
                    // pressure and left temperature above.
                    dev.Plc3PT.ListStatus[i].EvnTempRight = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTempRight);
                    dev.Plc3PT.ListStatus[i].EvnTemp3 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp3);
                    dev.Plc3PT.ListStatus[i].EvnTemp4 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp4);
                    dev.Plc3PT.ListStatus[i].EvnTemp5 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp5);
                    dev.Plc3PT.ListStatus[i].EvnTemp6 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp6);
                    dev.Plc3PT.ListStatus[i].EvnTemp7 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp7);
                    dev.Plc3PT.ListStatus[i].EvnTemp8 = (int)((Int16)proto.PlcStatus3PT.StatusList[i].EvnTemp8);
                }
            }
        }

        /// <summary>
        /// Fills the TFE PLC status from its optional part, which has fixed upper, middle and lower
        /// layers and four trays per layer.
        /// </summary>
        private void SetPlcStatusTFE(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPLCStatusTFE)
            {
                Device.PlcTFE plc = dev.PlcStatusTFE;
                BTSCS.PLCStatusTFEInfo protoPlc = proto.PLCStatusTFE;

                // The connect status is cast to PlcTFE's own ConnectType, not to
                // PlcBase.ConnectType as in the other setters.
                plc.ConnectStatus = (Device.PlcTFE.ConnectType)protoPlc.ConnectStatus;

                // Layer index convention used below: 0 is upper, 1 is middle, 2 is lower.
                plc.BedSttus[0] = (Device.PlcTFE.BedStatusType)protoPlc.StatusUpper;
                plc.BedSttus[1] = (Device.PlcTFE.BedStatusType)protoPlc.StatusMiddle;
                plc.BedSttus[2] = (Device.PlcTFE.BedStatusType)protoPlc.StatusLower;
                plc.Auto = (Device.PlcTFE.AutoType)protoPlc.Auto;
                plc.SafeDoor = (Device.PlcTFE.SafeDoorType)protoPlc.Door;
                // SmokeAny holds the overall smoke field, while Smoke[] holds one value per layer.
                plc.SmokeAny = (Device.PlcTFE.SmokeType)protoPlc.Smoke;
                plc.Smoke[0] = (Device.PlcTFE.SmokeType)protoPlc.SmokeUpper;
                plc.Smoke[1] = (Device.PlcTFE.SmokeType)protoPlc.SmokeMiddle;
                plc.Smoke[2] = (Device.PlcTFE.SmokeType)protoPlc.SmokeLower;

                // TrayStatus is indexed [layer, tray], with trays 1 to 4 at columns 0 to 3. For
                // example, Tray3Middle goes to [1, 2].
                plc.TrayStatus[0, 0] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray1Upper;
                plc.TrayStatus[0, 1] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray2Upper;
                plc.TrayStatus[0, 2] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray3Upper;
                plc.TrayStatus[0, 3] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray4Upper;
                plc.TrayStatus[1, 0] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray1Middle;
                plc.TrayStatus[1, 1] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray2Middle;
                plc.TrayStatus[1, 2] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray3Middle;
                plc.TrayStatus[1, 3] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray4Middle;
                plc.TrayStatus[2, 0] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray1Lower;
                plc.TrayStatus[2, 1] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray2Lower;
                plc.TrayStatus[2, 2] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray3Lower;
                plc.TrayStatus[2, 3] = (Device.PlcTFE.TrayStatusType)protoPlc.Tray4Lower;

                // Pressure uses the same [layer, tray] layout as TrayStatus.
                plc.Pressure[0, 0] = protoPlc.Pressure1Upper;
                plc.Pressure[0, 1] = protoPlc.Pressure2Upper;
                plc.Pressure[0, 2] = protoPlc.Pressure3Upper;
                plc.Pressure[0, 3] = protoPlc.Pressure4Upper;
                plc.Pressure[1, 0] = protoPlc.Pressure1Middle;
                plc.Pressure[1, 1] = protoPlc.Pressure2Middle;
                plc.Pressure[1, 2] = protoPlc.Pressure3Middle;
                plc.Pressure[1, 3] = protoPlc.Pressure4Middle;
                plc.Pressure[2, 0] = protoPlc.Pressure1Lower;
                plc.Pressure[2, 1] = protoPlc.Pressure2Lower;
                plc.Pressure[2, 2] = protoPlc.Pressure3Lower;
                plc.Pressure[2, 3] = protoPlc.Pressure4Lower;

                plc.TempAlarm = protoPlc.TempAlarm;

                // The high and low vacuum arrays are indexed by layer only.
                plc.HighVacuum[0] = protoPlc.HighVaccummUpper;
                plc.HighVacuum[1] = protoPlc.HighVaccummMiddle;
                plc.HighVacuum[2] = protoPlc.HighVaccummLower;

                plc.LowVacuum[0] = protoPlc.LowVacuumUpper;
                plc.LowVacuum[1] = protoPlc.LowVacuumMiddle;
                plc.LowVacuum[2] = protoPlc.LowVacuumLower;
            }
        }

        /// <summary>
        /// Fills the JN PLC status. Six separate per-item lists from the message are merged into
        /// one list of JNDcrItem objects.
        /// </summary>
        private void SetPlcStatusJN(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            if (proto.HasPlcStatusJN)
            {
                // The connect status is taken from the top-level message, not from the JN part.
                dev.PlcJN.ConnectStatus = (Device.PlcBase.ConnectType)proto.ConnectStatus;

                // Each of the six loops can grow ListStatus, so the item count ends up at the
                // longest of the lists. For example, with 3 statuses and 5 locations, items 3 and
                // 4 get a new location but keep their older status.
                for (int i = 0; i < proto.PlcStatusJN.StatusCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    // Each loop sets only its own field, so fields of an item not covered by a
                    // shorter list keep their previous values.
                    dev.PlcJN.ListStatus[i].Status = proto.PlcStatusJN.GetStatus(i);
                }
                for (int i = 0; i < proto.PlcStatusJN.LocationCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    dev.PlcJN.ListStatus[i].CurrTestChlPosition = proto.PlcStatusJN.GetLocation(i);
                }
                for (int i = 0; i < proto.PlcStatusJN.AutoCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    dev.PlcJN.ListStatus[i].nAutoType = proto.PlcStatusJN.GetAuto(i);
                }
                for (int i = 0; i < proto.PlcStatusJN.TrayStatusCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    dev.PlcJN.ListStatus[i].nTrayStatuType = proto.PlcStatusJN.GetTrayStatus(i);
                }
                for (int i = 0; i < proto.PlcStatusJN.RotateStatusCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    dev.PlcJN.ListStatus[i].nRollerLineStatus = proto.PlcStatusJN.GetRotateStatus(i);
                }
                for (int i = 0; i < proto.PlcStatusJN.ProcessStatusCount; i++)
                {
                    if (dev.PlcJN.ListStatus.Count <= i)
                    {
                        dev.PlcJN.ListStatus.Add(new Device.JNDcrItem());
                    }
                    dev.PlcJN.ListStatus[i].nProcessStatus = proto.PlcStatusJN.GetProcessStatus(i);
                }
            }
        }

        /// <summary>
        /// Fills the short-circuit tester status whenever the top-level connect status is present.
        /// </summary>
        private void SetPlcStatusShortingM(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            //短路测试仪状态
            if (proto.HasConnectStatus )
            {
                // Two 432-status entries are needed to build the 64-bit status word. With fewer,
                // Status keeps its previous value, but the connect status is still updated.
                if (proto.PLCStatus432Count >= 2)
                {
                    List<Byte> listTemp = new List<Byte>();
                    // The bytes of entry 0 are placed before those of entry 1, and the first eight
                    // are read as a ulong in machine byte order. On little-endian hosts, entry 0
                    // therefore forms the low-order part.
                    var bytes0 = BitConverter.GetBytes(proto.PLCStatus432List[0]);
                    var bytes1 = BitConverter.GetBytes(proto.PLCStatus432List[1]);            
                    listTemp.AddRange(bytes0);
                    listTemp.AddRange(bytes1);                
                    dev.PlcStatus_shortingM.Status = BitConverter.ToUInt64(listTemp.ToArray(), 0);
                }
                // The connect status comes from the top-level message field.
                dev.PlcStatus_shortingM.ConnectStatus = (Device.PlcBase.ConnectType)proto.ConnectStatus;
            }
        }
        /// <summary>
        /// Fills the MTW status. It has no presence check and runs on every packet, storing at most
        /// 16 status lists keyed by their index in the message.
        /// </summary>
        private void SetPlcStatusMTW(Common.Device dev, BTSCS.ProtocPLCStatus proto)
        {
            for (int i=0;i< Math.Min(16, proto.PlcStatusMTWCount);i++)
            {
                // A key missing from the dictionary is added and an existing one is replaced. Keys
                // beyond a later, shorter message stay with their old lists.
                if (!dev.PlcStatusMTWs.PlcStatuss.ContainsKey(i))
                {
                    // ToList makes a new List from the message's status entries, so each stored
                    // value is a separate list.
                    dev.PlcStatusMTWs.PlcStatuss.Add(i, proto.PlcStatusMTWList[i].StatusList.ToList());
                }
                else
                {
                    dev.PlcStatusMTWs.PlcStatuss[i] = proto.PlcStatusMTWList[i].StatusList.ToList();
                }
            }            
            // The connect status is written on every call, even when the message carries no MTW
            // entries.
            dev.PlcStatusMTWs.ConnectStatus = (Device.PlcBase.ConnectType)proto.ConnectStatus;
        }
    }
}
