/*
 * Turns a PLC status packet into fields on a Device, with one method for each PLC kind. Each of
 * the three Set methods checks the packet's PlcType (2, 3 or 4) and returns at once on any other
 * value, so all three can be called on the same packet. The MTW path flattens each fixture level
 * into a fixed-order integer row. The AU path spreads per-slot lists into device lists that grow
 * as needed, and packs flags into masks through GetAUStatus. The 3PT path packs line-wide and
 * per-level flags into masks and copies readings per level. In every path FixLevel 1 maps to list
 * index 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using BTSPLUS;
using Google.ProtocolBuffers;
using System.Collections.Concurrent;
using System.Data;

namespace Network
{
    public partial class Client : OnLineEx, IClient
    {

        /// <summary>
        /// Fills dev.PlcStatusMTWs from the packet's MTW section, storing one integer row per
        /// fixture level.
        /// </summary>
        private void SetPlcStatusMTW80(Device dev, TPacketPlcStatus proto)
        {
            // Only packets of type 2 are handled here; the device is left untouched for any other
            // type.
            if (2 != proto.PlcType)
                return;

            dev.PlcTypee = Device.PlcType.IMCS0033;
            foreach (var item in proto.MTW.FixList)
            {
                // FixLevel counts from 1 and the row index from 0, so FixLevel 3 is stored at
                // index 2.
                int nType = (int)item.FixLevel - 1;
                // Readers of PlcStatuss find each value by its position, so the order of entries
                // below is the layout they rely on; inserting or moving an entry shifts every
                // value after it.
                List<string> li = new List<string>();
                // Scalar flags are cast straight to int. Array-backed values each take one element
                // through GetArrData, called with the list, the element position and a last
                // argument of 10 for float lists and 1 for uint lists. For example, the set
                // pressure of position 0 comes first and positions 1 to 5 follow much later in the
                // row.
                li = new List<int>()
                {
                   GetArrData<float>(item.SetPressList.ToList(),0,10),
                   GetArrData<float>(item.RealPressList.ToList(),0,10),
                   (int)item.AutoStatus.Value,
                   (int)item.FixShield.Value,
                   (int)item.SmokeAlarm.Value,
                   (int)item.FixStatus.Value,
                   (int)item.Material.Value,
                   (int)item.FixTempRange.Value,
                   (int)item.Request.Value,
                   GetArrData<uint>(item.PressChangeList.ToList(),0,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),0,1),
                   GetArrData<uint>(item.HeartList.ToList(),0,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),0,1),
                   (int)item.CaliTrigger.Value,
                   (int)item.CaliFinish.Value,
                   (int)item.PressErrStop.Value,
                   GetArrData<float>(item.SetPressList.ToList(),1,10),
                   GetArrData<float>(item.SetPressList.ToList(),2,10),
                   GetArrData<float>(item.SetPressList.ToList(),3,10),
                   GetArrData<float>(item.SetPressList.ToList(),4,10),
                   GetArrData<float>(item.SetPressList.ToList(),5,10),
                   GetArrData<uint>(item.HeartList.ToList(),1,1),
                   GetArrData<uint>(item.HeartList.ToList(),2,1),
                   GetArrData<uint>(item.HeartList.ToList(),3,1),
                   GetArrData<uint>(item.HeartList.ToList(),4,1),
                   GetArrData<uint>(item.HeartList.ToList(),5,1),
                   GetArrData<uint>(item.PressChangeList.ToList(),1,1),
                   GetArrData<uint>(item.PressChangeList.ToList(),2,1),
                   GetArrData<uint>(item.PressChangeList.ToList(),3,1),
                   GetArrData<uint>(item.PressChangeList.ToList(),4,1),
                   GetArrData<uint>(item.PressChangeList.ToList(),5,1),
                   GetArrData<uint>(item.Move2List.ToList(),0,1),
                   GetArrData<uint>(item.Move2List.ToList(),1,1),
                   GetArrData<uint>(item.Move2List.ToList(),2,1),
                   GetArrData<uint>(item.Move2List.ToList(),3,1),
                   GetArrData<uint>(item.Move2List.ToList(),4,1),
                   GetArrData<uint>(item.Move2List.ToList(),5,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),1,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),2,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),3,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),4,1),
                   GetArrData<uint>(item.WorkFinishList.ToList(),5,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),1,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),2,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),3,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),4,1),
                   GetArrData<uint>(item.RunStatusList.ToList(),5,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),0,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),1,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),2,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),3,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),4,1),
                   GetArrData<uint>(item.FanStatusList.ToList(),5,1),
                   (int)item.Forecast.Value,
                   (int)item.SpotCheckStart.Value,
                   (int)item.SpotCheckResult.Value,
                   (int)item.SpotCheckDoing.Value,
                   (int)item.TempHeartStop.Value,
                   (int)item.FixPolarity.Value,
                   (int)item.FixAbnormalAlarm.Value,
                   (int)item.ParticleSmokeAlarm.Value,
                   (int)item.COSmokeAlarm.Value,
                   (int)item.AllowFeed.Value,
                   (int)item.VolCurCheck.Value,
                   (int)item.Fire1230.Value,
                   (int)item.FireSprayStart.Value,

                   GetArrData<float>(item.EnvTempList.ToList(),0,10),
                   GetArrData<float>(item.EnvTempList.ToList(),1,10),

                   (int)item.SysAirPressStatus.Value,
                   (int)item.SmokeExhaustFanStatus.Value,
                   (int)item.LightActivatStatus.Value,
                   (int)item.UrgentPoweroff.Value,
                   (int)item.NeedleBedStatus.Value,
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),0,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),1,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),2,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),3,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),4,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),5,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),6,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),7,1),
                   GetArrData<uint>(item.NeedleBedEventList.ToList(),8,1),
                   (int)item.TrayStatus.Value,
                   (int)item.FireSpary.Value,
                   (int)item.FireSparyFault.Value,
                   (int)item.ComStatus.Value,
                   (int)item.NeedleBedClose.Value,
                   (int)item.FireLevel.Value,
                   (int)item.VolSuddenly.Value,
                   (int)item.SingleCellTempAlarm.Value,
                   (int)item.MultiCellTempAlarm.Value,
                   (int)item.SingleCellEarlyTempAlarm.Value,
                   (int)item.FixAbnorStop.Value,
                   (int)item.Move1.Value,
                   (int)item.TurnCap.Value,
                   (int)item.GlobalVolUp.Value,
                   (int)item.AccessDoor.Value,
                   (int)item.TempChangeOK.Value,
                   (int)item.PressChangeOK.Value,
                   (int)item.PushPollInPlace.Value,
                   (int)item.PushPollReset.Value,
                }.ConvertAll(x => x.ToString());

                // The string round trip gives back the same integers, and the result is stored
                // under this level's index, replacing any earlier row there.
                dev.PlcStatusMTWs.PlcStatuss[nType] = li.ConvertAll(x => Convert.ToInt32(x));
            }
            // Set after the loop, so the connection status is updated even when the packet has no
            // fixture entries.
            dev.PlcStatusMTWs.ConnectStatus = (Device.PlcBase.ConnectType)proto.CommStatus;
        }

        /// <summary>
        /// Fills dev.PlcM2AUStatus from the AU section of a type-3 packet: hot fixtures go into
        /// flat per-slot lists, and cold fixtures go into PlcM2AUCool entries.
        /// </summary>
        private void SetPlcStatusAU80(Device dev, TPacketPlcStatus proto)
        {

            if (3 != proto.PlcType)
                return;

            // The PLC kind and connection status are set before any list is touched, so they
            // change even if FixList and ColdFixList are empty.
            dev.PlcTypee = Device.PlcType.M2AU;
            dev.PlcM2AUStatus.ConnectStatus = (Device.PlcBase.ConnectType)proto.CommStatus;
            foreach (var item in proto.AU.FixList)
            {
                // Starting slot for this level's entries: FixLevel 1 writes from index 0 upward.
                int nLevelBatteryIndex = (int)item.FixLevel - 1;
                // Keeps the starting slot so the location loop below can restart from it and the
                // barcode list can use it as its key.
                int nLevelSlot = nLevelBatteryIndex;
                // Each status goes to the next slot, so FixLevel 3 with two statuses writes
                // indexes 2 and 3.
                foreach (var status in item.StatusList)
                {
                    // Packs the item's flags into one bit mask before storing it.
                    int nStatus = GetAUStatus(status);

                    // Pads with zeros until the target slot exists, so slots no packet has
                    // reported read as 0.
                    while (dev.PlcM2AUStatus.ListHotStatus.Count <= nLevelBatteryIndex)
                    {
                        dev.PlcM2AUStatus.ListHotStatus.Add(0);
                    }
                    dev.PlcM2AUStatus.ListHotStatus[nLevelBatteryIndex] = nStatus;

                    nLevelBatteryIndex++;

                }

                // Barcodes are kept per level, not per slot: every barcode of this item goes into
                // the one inner list at the level's starting slot, by its position in the packet.
                int nBarCodeIndex = 0;
                foreach (ByteString bs in item.BarCodeList)
                {
                    // Adds empty inner lists until the level's slot exists.
                    while (dev.PlcM2AUStatus.ListBarcode.Count <= nLevelSlot)
                    {
                        dev.PlcM2AUStatus.ListBarcode.Add(new List<string>());
                    }

                    // Appends when the barcode position is new and overwrites when it already
                    // exists, so a shorter list in a later packet leaves older trailing barcodes
                    // in place.
                    if (dev.PlcM2AUStatus.ListBarcode[nLevelSlot].Count <= nBarCodeIndex)
                    {
                        // The raw bytes are decoded with the platform default encoding.
                        dev.PlcM2AUStatus.ListBarcode[nLevelSlot].Add(Encoding.Default.GetString(ByteString.Unsafe.GetBuffer(bs)));
                    }
                    else
                    {
                        dev.PlcM2AUStatus.ListBarcode[nLevelSlot][nBarCodeIndex] = Encoding.Default.GetString(ByteString.Unsafe.GetBuffer(bs));
                    }
                    nBarCodeIndex++;
                }


                // Restarts at the level's first slot so locations line up with the statuses
                // written above.
                nLevelBatteryIndex = nLevelSlot;
                foreach (var addr in item.LocationAddrList)
                {
                    // Same zero padding as the status list, here for battery location addresses.
                    while (dev.PlcM2AUStatus.listBatteryLoc.Count <= nLevelBatteryIndex)
                    {
                        dev.PlcM2AUStatus.listBatteryLoc.Add(0);
                    }
                    dev.PlcM2AUStatus.listBatteryLoc[nLevelBatteryIndex] = (int)addr;
                    nLevelBatteryIndex++;
                }
            }

            // Cold fixtures use the same slot scheme, with several parallel lists each written
            // from the level's starting slot.
            foreach (var item in proto.AU.ColdFixList)
            {

                int nLevelColdIndex = (int)item.FixLevel - 1;
                // Saved so each of the parallel loops below can restart at the same slot.
                int nColdSlot = nLevelColdIndex;
                foreach (var status in item.StatusList)
                {
                    // A missing slot gets a fresh PlcM2AUCool, so whichever list reaches a slot
                    // first creates the entry and the later lists fill in its other fields.
                    while (dev.PlcM2AUStatus.ListCoolStatus.Count <= nLevelColdIndex)
                    {
                        dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                    }
                    dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].Status = GetAUStatus(status);
                    nLevelColdIndex++;
                }
                nLevelColdIndex = nColdSlot;
                foreach (var pressSet in item.SetPressList)
                {
                    while (dev.PlcM2AUStatus.ListCoolStatus.Count <= nLevelColdIndex)
                    {
                        dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                    }
                    // Pressures are stored as tenths truncated toward zero: 1.27 becomes 12.
                    dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].PressSet = (int)(pressSet * 10);
                    nLevelColdIndex++;
                }

                nLevelColdIndex = nColdSlot;
                // Measured pressure uses the same tenths scaling as the set pressure above it.
                foreach (var realPress in item.RealPressList)
                {
                    while (dev.PlcM2AUStatus.ListCoolStatus.Count <= nLevelColdIndex)
                    {
                        dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                    }
                    dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].Press = (int)(realPress * 10);
                    nLevelColdIndex++;
                }

                nLevelColdIndex = nColdSlot;
                // The come-from values are cast to int, one per slot.
                foreach (var comeFrom in item.FixComeFromList)
                {
                    while (dev.PlcM2AUStatus.ListCoolStatus.Count <= nLevelColdIndex)
                    {
                        dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                    }
                    dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].ComeFrom = (int)comeFrom;
                    nLevelColdIndex++;
                }

                {
                    // Unlike the loops above, this index is never advanced, so every temperature
                    // of the item lands in the ListTemp of the level's first slot, by its
                    // position.
                    nLevelColdIndex = nColdSlot;
                    int nTemp = 0;
                    foreach (var temp in item.TempList)
                    {
                        while (dev.PlcM2AUStatus.ListCoolStatus.Count <= nLevelColdIndex)
                        {
                            dev.PlcM2AUStatus.ListCoolStatus.Add(new Device.PlcM2AUCool());
                        }
                        // Appends a new position and overwrites a known one, like the barcode
                        // list; 25.68 is stored as 256.
                        if (dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].ListTemp.Count <= nTemp)
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].ListTemp.Add((int)(temp * 10));
                        }
                        else
                        {
                            dev.PlcM2AUStatus.ListCoolStatus[nLevelColdIndex].ListTemp[nTemp] = (int)(temp * 10);
                        }

                        nTemp++;
                    }

                }
            }
        }

        /// <summary>
        /// Builds a bit mask from one AU status item. Each flag that equals 1 sets the bit numbered
        /// by its Device.PlcM2AU.type value, and all other bits stay clear.
        /// </summary>
        private int GetAUStatus(TProtoAUStatusItem fixStatus)
        {
            // Starts from zero, so the mask holds only this item's flags and nothing from earlier
            // calls.
            int nHot = 0;
            // Every call picks the SetStatusBit overload for Device.PlcM2AU.type. If two flags
            // shared an enum value they would set the same bit and could not be told apart.
            SetStatusBit(fixStatus.RunStatus.Value, Device.PlcM2AU.type.runStaus, ref nHot);
            SetStatusBit(fixStatus.Request.Value, Device.PlcM2AU.type.request, ref nHot);
            SetStatusBit(fixStatus.WorkFinish.Value, Device.PlcM2AU.type.finsh, ref nHot);
            SetStatusBit(fixStatus.ReqStop.Value, Device.PlcM2AU.type.reqStop, ref nHot);
            SetStatusBit(fixStatus.Move2.Value, Device.PlcM2AU.type.move2, ref nHot);
            SetStatusBit(fixStatus.SmokeAlarm1.Value, Device.PlcM2AU.type.smokeAlarm1, ref nHot);
            SetStatusBit(fixStatus.Material.Value, Device.PlcM2AU.type.material, ref nHot);
            SetStatusBit(fixStatus.FixTempRange.Value, Device.PlcM2AU.type.fixTempRange, ref nHot);
            SetStatusBit(fixStatus.PressAlarm.Value, Device.PlcM2AU.type.pressAlarm, ref nHot);
            SetStatusBit(fixStatus.AllNG.Value, Device.PlcM2AU.type.allNG, ref nHot);
            SetStatusBit(fixStatus.PressChange.Value, Device.PlcM2AU.type.pressChange, ref nHot);
            SetStatusBit(fixStatus.AutoStatus.Value, Device.PlcM2AU.type.autoStatus, ref nHot);
            SetStatusBit(fixStatus.PowerCali.Value, Device.PlcM2AU.type.powerCali, ref nHot);
            SetStatusBit(fixStatus.TestingAddr.Value, Device.PlcM2AU.type.testingAddr, ref nHot);
            SetStatusBit(fixStatus.BarCodeBind.Value, Device.PlcM2AU.type.barCodeBind, ref nHot);
            SetStatusBit(fixStatus.FixShield.Value, Device.PlcM2AU.type.fixShield, ref nHot);
            SetStatusBit(fixStatus.SmokeAlarmOpp.Value, Device.PlcM2AU.type.smokeAlarmOpp, ref nHot);
            SetStatusBit(fixStatus.FixStatus.Value, Device.PlcM2AU.type.fixStatus, ref nHot);
            SetStatusBit(fixStatus.FixTempRangeOpp.Value, Device.PlcM2AU.type.fixTempRangeOpp, ref nHot);
            SetStatusBit(fixStatus.Heart.Value, Device.PlcM2AU.type.heart, ref nHot);
            SetStatusBit(fixStatus.Form5Verr.Value, Device.PlcM2AU.type.form5Verr, ref nHot);
            SetStatusBit(fixStatus.FireAlarm.Value, Device.PlcM2AU.type.fireAlarm, ref nHot);
            SetStatusBit(fixStatus.FixDoorClose.Value, Device.PlcM2AU.type.fixDoorClose, ref nHot);
            SetStatusBit(fixStatus.FixOpen.Value, Device.PlcM2AU.type.fixOpen, ref nHot);
            SetStatusBit(fixStatus.WholeError.Value, Device.PlcM2AU.type.wholeError, ref nHot);
            SetStatusBit(fixStatus.SmokeAlarm2.Value, Device.PlcM2AU.type.smokeAlarm2, ref nHot);
            SetStatusBit(fixStatus.MESFireAlarm.Value, Device.PlcM2AU.type.mesFireAlarm, ref nHot);
            SetStatusBit(fixStatus.FixReqSpray.Value, Device.PlcM2AU.type.fixReqSpray, ref nHot);
            SetStatusBit(fixStatus.TurnCap.Value, Device.PlcM2AU.type.turnCap, ref nHot);
            SetStatusBit(fixStatus.FanStatus.Value, Device.PlcM2AU.type.fanStatus, ref nHot);
            // For example, if only the flags with enum values 0 and 2 equal 1, the result is 5.
            return nHot;
        }

        /// <summary>
        /// Fills dev.Plc3PT from the Air section of a type-4 packet: two line-wide masks, then a
        /// status mask and readings for each fixture level.
        /// </summary>
        private void SetPlcStatus3PT80(Device dev, TPacketPlcStatus proto)
        {
            // Any exception is logged and swallowed, so a bad packet leaves the device partly
            // updated and the caller sees no error.
            try
            {
                if (4 != proto.PlcType)
                    return;

                dev.PlcTypee = Device.PlcType.LY3PT;
                // The connection status is written before the masks, so it is kept even if a later
                // step throws.
                dev.Plc3PT.ConnectStatus = (Device.PlcBase.ConnectType)proto.CommStatus;
                // General flags go into their own mask, with bits numbered by GeneralStatusType.
                int nData = 0;
                SetStatusBit(proto.Air.Whole.NearFireAlarm.Value, Device.PlcLY3PT.GeneralStatusType.NearFireAlarm, ref nData);
                SetStatusBit(proto.Air.Whole.FixAbnormal.Value, Device.PlcLY3PT.GeneralStatusType.FixAbnormal, ref nData);
                SetStatusBit(proto.Air.Whole.WholeDoorStatus.Value, Device.PlcLY3PT.GeneralStatusType.WholeDoorStatus, ref nData);
                SetStatusBit(proto.Air.Whole.WholeHeart.Value, Device.PlcLY3PT.GeneralStatusType.WholeHeart, ref nData);
                SetStatusBit(proto.Air.Whole.WholeAutoState.Value, Device.PlcLY3PT.GeneralStatusType.WholeAutoState, ref nData);
                dev.Plc3PT.GeneralStatus = nData;

                // Cleared so the whole-line mask does not carry over the general flags.
                nData = 0;
                // The WholeProtect flag is stored in the WholeReset bit.
                SetStatusBit(proto.Air.Whole.WholeProtect.Value, Device.PlcLY3PT.WholeStatusType.WholeReset, ref nData);
                SetStatusBit(proto.Air.Whole.SystemRun.Value, Device.PlcLY3PT.WholeStatusType.SystemRun, ref nData);
                SetStatusBit(proto.Air.Whole.Mode.Value, Device.PlcLY3PT.WholeStatusType.Mode, ref nData);
                SetStatusBit(proto.Air.Whole.AlarmReset.Value, Device.PlcLY3PT.WholeStatusType.AlarmReset, ref nData);
                SetStatusBit(proto.Air.Whole.OnlineDetection.Value, Device.PlcLY3PT.WholeStatusType.OnlineDetection, ref nData);
                dev.Plc3PT.WholeStatus = nData;
                // Each fixture level produces a mask and a set of readings stored at FixLevel
                // minus one.
                foreach (var item in proto.Air.FixList)
                {
                    int nLevelIndex = (int)item.FixLevel - 1;
                    // Cleared for each level so flags from the previous level do not leak in.
                    nData = 0;
                    // Tray counts and has-tray flags come from lists: positions 0 and 1 here,
                    // positions 2 and 3 further down, each mapped to its own bit.
                    SetStatusBit(GetArrData<uint>(item.InTrayList.ToList(), 0, 1), Device.PlcLY3PTItem.type.InTrayCnt1, ref nData);
                    SetStatusBit(GetArrData<uint>(item.InTrayList.ToList(), 1, 1), Device.PlcLY3PTItem.type.InTrayCnt2, ref nData);
                    SetStatusBit(GetArrData<uint>(item.HasTrayList.ToList(), 0, 1), Device.PlcLY3PTItem.type.HasTray1, ref nData);
                    SetStatusBit(GetArrData<uint>(item.HasTrayList.ToList(), 1, 1), Device.PlcLY3PTItem.type.HasTray2, ref nData);
                    // Scalar flags are cast to int to pick the PlcLY3PTItem.type overload.
                    SetStatusBit((int)item.CylinderForeIn.Value, Device.PlcLY3PTItem.type.ForeInCylinder, ref nData);
                    SetStatusBit((int)item.CylinderBackIn.Value, Device.PlcLY3PTItem.type.BackInCylinder, ref nData);
                    SetStatusBit((int)item.SmokeParticls.Value, Device.PlcLY3PTItem.type.SmokeParticls, ref nData);
                    SetStatusBit((int)item.SmokeScope.Value, Device.PlcLY3PTItem.type.SmokeScope, ref nData);
                    SetStatusBit((int)item.DoorState.Value, Device.PlcLY3PTItem.type.TrayDoorState, ref nData);
                    SetStatusBit((int)item.CylinderPowerState.Value, Device.PlcLY3PTItem.type.CylinderPressure, ref nData);
                    SetStatusBit((int)item.WzyAirState.Value, Device.PlcLY3PTItem.type.WzyAirState, ref nData);
                    SetStatusBit((int)item.LowAirState.Value, Device.PlcLY3PTItem.type.LowAirState, ref nData);
                    SetStatusBit((int)item.HighAirState.Value, Device.PlcLY3PTItem.type.HighAirState, ref nData);
                    SetStatusBit((int)item.IsTrayTop.Value, Device.PlcLY3PTItem.type.IsTrayTop, ref nData);
                    SetStatusBit((int)item.AutoState.Value, Device.PlcLY3PTItem.type.AutoState, ref nData);
                    SetStatusBit(GetArrData<uint>(item.InTrayList.ToList(), 2, 1), Device.PlcLY3PTItem.type.InTrayCnt3, ref nData);
                    SetStatusBit(GetArrData<uint>(item.InTrayList.ToList(), 3, 1), Device.PlcLY3PTItem.type.InTrayCnt4, ref nData);
                    SetStatusBit(GetArrData<uint>(item.HasTrayList.ToList(), 2, 1), Device.PlcLY3PTItem.type.HasTray3, ref nData);
                    SetStatusBit(GetArrData<uint>(item.HasTrayList.ToList(), 3, 1), Device.PlcLY3PTItem.type.HasTray4, ref nData);
                    SetStatusBit((int)item.LightState.Value, Device.PlcLY3PTItem.type.LightState, ref nData);
                    SetStatusBit((int)item.SprayRequest.Value, Device.PlcLY3PTItem.type.SprayRequest, ref nData);
                    // At most one entry is added per item, so levels must arrive in order from 1
                    // with no gaps. A gap makes the indexer below go out of range, and the catch
                    // then logs it.
                    if (dev.Plc3PT.ListStatus.Count <= nLevelIndex)
                    {
                        dev.Plc3PT.ListStatus.Add(new Device.PlcLY3PTItem());
                    }
                    dev.Plc3PT.ListStatus[nLevelIndex].Status = nData;
                    // Readings are taken one element at a time through GetArrData. The float lists
                    // use a last argument of 10 and the uint lists use 1.
                    dev.Plc3PT.ListStatus[nLevelIndex].AirPressure = GetArrData<float>(item.NegAirValueList.ToList(), 0, 10);
                    // EnvTempList positions 0 and 1 become the left and right temperatures, and
                    // positions 2 to 7 become EvnTemp3 to EvnTemp8.
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTempLeft = GetArrData<float>(item.EnvTempList.ToList(), 0, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].CtrlType = GetArrData<uint>(item.OptionTypeList.ToList(), 0, 1);
                    dev.Plc3PT.ListStatus[nLevelIndex].ErrCode = GetArrData<uint>(item.ErrCodeList.ToList(), 0, 1);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTempRight = GetArrData<float>(item.EnvTempList.ToList(), 1, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp3 = GetArrData<float>(item.EnvTempList.ToList(), 2, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp4 = GetArrData<float>(item.EnvTempList.ToList(), 3, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp5 = GetArrData<float>(item.EnvTempList.ToList(), 4, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp6 = GetArrData<float>(item.EnvTempList.ToList(), 5, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp7 = GetArrData<float>(item.EnvTempList.ToList(), 6, 10);
                    dev.Plc3PT.ListStatus[nLevelIndex].EvnTemp8 = GetArrData<float>(item.EnvTempList.ToList(), 7, 10);
                }
            }
            catch (Exception e)
            {
                // The full exception text goes to the error log under the method name.
                LogFile.LogErr(string.Format("SetPlcStatus3PT80() Exception:{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Sets one bit in nData when the flag equals 1. The bit number is the enum value. The
        /// shift binds tighter than the OR, so t equal to 3 ORs in 8.
        /// </summary>
        private void SetStatusBit(int uStatus, Device.PlcLY3PTItem.type t, ref int nData)
        {
            // Only exactly 1 counts: a value of 2 leaves the bit clear. Bits that are already set
            // are never cleared here.
            if (uStatus == 1)
            {
                // C# masks an int shift count to its low five bits, so enum values must stay
                // within 0 to 31. A value of 32 would set bit 0.
                nData = nData | 1 << (int)t;
            }
        }

        /// <summary>
        /// Same rule for the whole-line mask, taking uint flags straight from the packet.
        /// </summary>
        private void SetStatusBit(uint uStatus, Device.PlcLY3PT.WholeStatusType t, ref int nData)
        {
            if (uStatus == 1)
            {
                nData = nData | 1 << (int)t;
            }
        }

        /// <summary>
        /// Same rule for the general-status mask.
        /// </summary>
        private void SetStatusBit(uint uStatus, Device.PlcLY3PT.GeneralStatusType t, ref int nData)
        {
            if (uStatus == 1)
            {
                nData = nData | 1 << (int)t;
            }
        }

        /// <summary>
        /// Same rule for the AU fixture masks built by GetAUStatus.
        /// </summary>
        private void SetStatusBit(uint uStatus, Device.PlcM2AU.type t, ref int nData)
        {
            if (uStatus == 1)
            {
                nData = nData | 1 << (int)t;
            }
        }

    }


}
