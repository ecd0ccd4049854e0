using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// PLC (press bed / fixture) state of a device, one section per PLC kind. The reply handlers
    /// fill the section of the PLC kind they decode.
    /// </summary>
    public partial class Device
    {
        /// <summary>
        /// PLC kind; the wire numbers it the same way (0 from old PLCs means CLY).
        /// </summary>
        public enum PlcType
        {
            CLY = 1,
            IMCS0033 = 2,
            M2AU = 3,
            LY3PT = 4,
        }

        /// <summary>
        /// Base of the PLC sections that carry the PLC link state.
        /// </summary>
        public class PlcBase
        {
            /// <summary>
            /// Link between the ZWJ and the PLC (wire number).
            /// </summary>
            public enum ConnectType
            {
                Disconnected = 0,
                Connected = 1,
            }

            /// <summary>
            /// Link between the ZWJ and the PLC.
            /// </summary>
            public ConnectType ConnectStatus { get; set; }
        }

        /// <summary>
        /// Nitrogen press bed (status 81): four stations.
        /// </summary>
        public class PlcN2Status
        {
            public ulong Status { get; set; }

            /// <summary>
            /// Positive-pressure control of each station.
            /// </summary>
            public int[] CtrlType { get; } = new int[4];

            /// <summary>
            /// Negative pressure of each station.
            /// </summary>
            public short[] Press { get; } = new short[4];

            /// <summary>
            /// Fire-alarm temperature of each station.
            /// </summary>
            public int[] FireTemp { get; } = new int[4];
        }

        /// <summary>
        /// WCell 432/384 PLC: the raw status words.
        /// </summary>
        public class Plc432Status : PlcBase
        {
            public int[] PlcStatuss { get; set; }
        }

        /// <summary>
        /// WCell 112 PLC: status words, barcode sources and flags.
        /// </summary>
        public class Plc112Status
        {
            public ushort[] PlcStatuss { get; } = new ushort[16];

            /// <summary>
            /// Where each barcode came from.
            /// </summary>
            public ushort[] BarcodeIndex { get; } = new ushort[16];

            public ushort FixtureShield { get; set; }
            public ushort FixtureTemp { get; set; }
            public ushort PressureChange { get; set; }
            public ushort StepFinish { get; set; }
            public ushort Material2 { get; set; }
            public ushort Move1_2 { get; set; }
            public ushort IcOrAg { get; set; }
            public ushort Move2_2 { get; set; }
            public ushort AllNg { get; set; }
            public ushort BarcodeInvalid { get; set; }
            public ushort PreFinish { get; set; }
            public ushort PreChl5VErr { get; set; }
            public ushort PrePressErr { get; set; }
            public ushort PreTempHeatingSwitch { get; set; }
            public ushort Polarity { get; set; }
            public ushort Auto { get; set; }
            public ushort CheckStart { get; set; }
            public ushort CheckResult { get; set; }
            public ushort CheckRuning { get; set; }
            public ushort BarcodeBind { get; set; }
            public ushort EmeStop { get; set; }
            public ushort ReqPause { get; set; }
            public ushort BindFinish { get; set; }
            public ushort PolarityErr { get; set; }
            public ushort PauseFinish { get; set; }
            public ushort OnOffTest { get; set; }
        }

        /// <summary>
        /// Small-cell PLC: pressures, six pressure settings of 16 stations, and 158 status words.
        /// </summary>
        public class PlcMiniCell : PlcBase
        {
            public List<short> ListPressure { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting1 { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting2 { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting3 { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting4 { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting5 { get; } = new List<short>(new short[16]);
            public List<short> ListPressSetting6 { get; } = new List<short>(new short[16]);
            public List<short> ListStatus { get; } = new List<short>(new short[158]);
        }

        /// <summary>
        /// One cooling station of the 10PPM PLC.
        /// </summary>
        public class Plc10PPMCool
        {
            public int Status { get; set; }
            public int TempIn { get; set; }
            public int TempOut1 { get; set; }
            public int TempOut2 { get; set; }
            public int Press { get; set; }
            public int PressSet { get; set; }
            public int ComeFrom { get; set; }
        }

        /// <summary>
        /// 10PPM PLC: hot and cooling stations.
        /// </summary>
        public class Plc10PPM : PlcBase
        {
            public List<int> ListHotStatus { get; } = new List<int>();
            public List<Plc10PPMCool> ListCoolStatus { get; } = new List<Plc10PPMCool>();
        }

        /// <summary>
        /// One cooling station of the M2AU PLC.
        /// </summary>
        public class PlcM2AUCool
        {
            /// <summary>
            /// Status bits, numbered by <see cref="PlcM2AU.type"/>.
            /// </summary>
            public int Status { get; set; }
            public int Press { get; set; }
            public int PressSet { get; set; }
            public int ComeFrom { get; set; }
            public List<int> ListTemp { get; } = new List<int>();
        }

        /// <summary>
        /// M2AU PLC: hot stations (status bits, barcodes, battery locations) and cooling stations.
        /// </summary>
        public class PlcM2AU : PlcBase
        {
            /// <summary>
            /// Bit numbers of a station's status word.
            /// </summary>
            public enum type
            {
                runStaus = 0,
                request,
                finsh,
                reqStop,
                move2,
                smokeAlarm1,
                material,
                fixTempRange,
                pressAlarm,
                allNG,
                pressChange,
                autoStatus,
                powerCali,
                testingAddr,
                barCodeBind,
                fixShield,
                smokeAlarmOpp,
                fixStatus,
                fixTempRangeOpp,
                heart,
                form5Verr,
                fireAlarm,
                fixDoorClose,
                fixOpen,
                wholeError,
                smokeAlarm2,
                mesFireAlarm,
                fixReqSpray,
                turnCap,
                fanStatus,
            }

            public List<int> ListHotStatus { get; } = new List<int>();
            /// <summary>
            /// Barcodes of each hot station.
            /// </summary>
            public List<List<string>> ListBarcode { get; } = new List<List<string>>();
            public List<int> listBatteryLoc { get; } = new List<int>();
            public List<PlcM2AUCool> ListCoolStatus { get; } = new List<PlcM2AUCool>();
        }

        /// <summary>
        /// One hot station of the M2AU PLC, Plus view.
        /// </summary>
        public class PlcM2AUHeat_Plus
        {
            public int Status { get; set; }
            public List<string> listBarcode { get; } = new List<string>();
            public int BatterySerialNumber { get; set; }
            /// <summary>
            /// Hot status reported by the other ZWJs.
            /// </summary>
            public List<int> listStatus { get; } = new List<int>();
            public int LocationAddress { get; set; }
        }

        /// <summary>
        /// One cooling station of the M2AU PLC, Plus view.
        /// </summary>
        public class PlcM2AUCool_Plus
        {
            public int Status { get; set; }
            public int Press { get; set; }
            public int PressSet { get; set; }
            public int ComeFrom { get; set; }
            public int BatterySerialNumber { get; set; }
        }

        /// <summary>
        /// M2AU PLC, Plus view: stations with battery serial numbers.
        /// </summary>
        public class PlcM2AU_Plus : PlcBase
        {
            public bool IsBatterySerialNumber { get; set; }
            public List<PlcM2AUHeat_Plus> ListHotStatus { get; } = new List<PlcM2AUHeat_Plus>();
            public List<PlcM2AUCool_Plus> ListCoolStatus { get; } = new List<PlcM2AUCool_Plus>();
        }

        /// <summary>
        /// One level of the LY3PT PLC.
        /// </summary>
        public class PlcLY3PTItem
        {
            /// <summary>
            /// Bit numbers of a level's status word.
            /// </summary>
            public enum type
            {
                InTrayCnt1 = 0,
                InTrayCnt2,
                InTrayCnt3,
                InTrayCnt4,
                HasTray1,
                HasTray2,
                HasTray3,
                HasTray4,
                ForeInCylinder,
                BackInCylinder,
                SmokeParticls,
                SmokeScope,
                TrayDoorState,
                CylinderPressure,
                WzyAirState,
                LowAirState,
                HighAirState,
                IsTrayTop,
                AutoState,
                LightState,
                SprayRequest,
            }

            public int Status { get; set; }
            public int AirPressure { get; set; }
            public int EvnTempLeft { get; set; }
            public int EvnTempRight { get; set; }
            public int EvnTemp3 { get; set; }
            public int EvnTemp4 { get; set; }
            public int EvnTemp5 { get; set; }
            public int EvnTemp6 { get; set; }
            public int EvnTemp7 { get; set; }
            public int EvnTemp8 { get; set; }
            public int CtrlType { get; set; }
            public int ErrCode { get; set; }
        }

        /// <summary>
        /// LY3PT PLC: general and whole-machine status bits, and the levels.
        /// </summary>
        public class PlcLY3PT : PlcBase
        {
            /// <summary>
            /// Bit numbers of <see cref="GeneralStatus"/>.
            /// </summary>
            public enum GeneralStatusType
            {
                NearFireAlarm = 0,
                FixAbnormal,
                WholeDoorStatus,
                WholeHeart,
                WholeAutoState,
            }

            /// <summary>
            /// Bit numbers of <see cref="WholeStatus"/>.
            /// </summary>
            public enum WholeStatusType
            {
                WholeReset = 0,
                SystemRun,
                Mode,
                AlarmReset,
                OnlineDetection,
            }

            public int GeneralStatus { get; set; }
            public int WholeStatus { get; set; }
            public List<PlcLY3PTItem> ListStatus { get; } = new List<PlcLY3PTItem>();
        }

        /// <summary>
        /// TFE press bed: three levels (upper, middle, lower) of four trays.
        /// </summary>
        public class PlcTFE
        {
            public enum ConnectType
            {
                Disconnected = 0,
                Connected = 1,
            }

            /// <summary>
            /// State of a level's bed (wire number).
            /// </summary>
            public enum BedStatusType
            {
            }

            public enum AutoType
            {
                Manual = 0,
                Auto = 1,
            }

            public enum SafeDoorType
            {
                Closed = 0,
                Open = 1,
            }

            public enum SmokeType
            {
                Normal = 0,
                Alarm = 1,
            }

            /// <summary>
            /// State of a tray (wire number).
            /// </summary>
            public enum TrayStatusType
            {
            }

            /// <summary>
            /// Link between the ZWJ and the PLC.
            /// </summary>
            public ConnectType ConnectStatus { get; set; }
            public BedStatusType[] BedSttus { get; } = new BedStatusType[3];
            public AutoType Auto { get; set; }
            public SafeDoorType SafeDoor { get; set; }
            public SmokeType SmokeAny { get; set; }
            public SmokeType[] Smoke { get; } = new SmokeType[3];
            public TrayStatusType[,] TrayStatus { get; } = new TrayStatusType[3, 4];
            public int[,] Pressure { get; } = new int[3, 4];
            public int TempAlarm { get; set; }
            public int[] HighVacuum { get; } = new int[3];
            public int[] LowVacuum { get; } = new int[3];
        }

        /// <summary>
        /// One DCR tester position of the JN PLC.
        /// </summary>
        public class JNDcrItem
        {
            public int Status { get; set; }
            public int CurrTestChlPosition { get; set; }
            public int nAutoType { get; set; }
            public int nTrayStatuType { get; set; }
            public int nRollerLineStatus { get; set; }
            public int nProcessStatus { get; set; }
        }

        /// <summary>
        /// JN PLC: the DCR tester positions.
        /// </summary>
        public class PlcJNStatus : PlcBase
        {
            public List<JNDcrItem> ListStatus { get; } = new List<JNDcrItem>();
        }

        /// <summary>
        /// Short-circuit tester: 64 status bits.
        /// </summary>
        public class PlcShortingM : PlcBase
        {
            public ulong Status { get; set; }
        }

        /// <summary>
        /// MTW PLC: the status values of each level (key = level - 1).
        /// </summary>
        public class PlcMTW : PlcBase
        {
            /// <summary>
            /// Status values of each level, keyed by level - 1.
            /// </summary>
            public Dictionary<int, List<int>> PlcStatuss { get; } = new Dictionary<int, List<int>>();
        }

        /// <summary>
        /// 200Ah needle bed (BTS78): status bits, six pressures and a parameter word.
        /// </summary>
        public class Plc200Ah
        {
            public uint Status { get; set; }
            public int[] Press { get; } = new int[6];
            public uint Param { get; set; }
        }

        /// <summary>
        /// Whole-machine fans: one status per fan (2 = fault) and per blower.
        /// </summary>
        public class PlcWhole
        {
            public int[] PanStatuss { get; set; }
            public int[] PlcBlowerStatus { get; set; }
        }

        /// <summary>
        /// Kind of PLC the device reported last.
        /// </summary>
        public PlcType PlcTypee { get; set; }

        /// <summary>
        /// Nitrogen press bed (status 81).
        /// </summary>
        public PlcN2Status PlcStatusN2 { get; } = new PlcN2Status();

        /// <summary>
        /// WCell 432/384 PLC.
        /// </summary>
        public Plc432Status PlcTSC432 { get; } = new Plc432Status();

        /// <summary>
        /// WCell 112 PLC.
        /// </summary>
        public Plc112Status PlcStatuss { get; } = new Plc112Status();

        public PlcMiniCell PlcMiniCellStatus { get; } = new PlcMiniCell();

        public Plc10PPM Plc10PPMStatus { get; } = new Plc10PPM();

        public PlcM2AU PlcM2AUStatus { get; } = new PlcM2AU();

        public PlcM2AU_Plus PlcM2AUStatus_Plus { get; } = new PlcM2AU_Plus();

        public PlcLY3PT Plc3PT { get; } = new PlcLY3PT();

        public PlcTFE PlcStatusTFE { get; } = new PlcTFE();

        public PlcJNStatus PlcJN { get; } = new PlcJNStatus();

        /// <summary>
        /// Short-circuit tester.
        /// </summary>
        public PlcShortingM PlcStatus_shortingM { get; } = new PlcShortingM();

        public PlcMTW PlcStatusMTWs { get; } = new PlcMTW();

        public Plc200Ah PlcStatus200Ah { get; } = new Plc200Ah();

        public PlcWhole PlcWholeStatus { get; } = new PlcWhole();

        /// <summary>
        /// Stores the 200Ah needle-bed state of a BTS78 status packet.
        /// </summary>
        public void SetPlcStatus200Ah(uint bonStatus, int press1, int press2, int press3, int press4,
            int press5, int press6, uint param)
        {
            PlcStatus200Ah.Status = bonStatus;
            PlcStatus200Ah.Press[0] = press1;
            PlcStatus200Ah.Press[1] = press2;
            PlcStatus200Ah.Press[2] = press3;
            PlcStatus200Ah.Press[3] = press4;
            PlcStatus200Ah.Press[4] = press5;
            PlcStatus200Ah.Press[5] = press6;
            PlcStatus200Ah.Param = param;
        }
    }
}
