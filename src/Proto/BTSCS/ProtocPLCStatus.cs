using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Push 32970: the state of a device's PLC. The WCell fields are at the top level; the other
    /// PLC kinds each fill their own block.
    /// </summary>
    public sealed class ProtocPLCStatus : GeneratedMessage<ProtocPLCStatus, ProtocPLCStatus.Builder>
    {
        private int _plcDeviceType;
        private readonly PopsicleList<int> _plcStatus = new PopsicleList<int>();
        private readonly PopsicleList<int> _barcodeComeFrom = new PopsicleList<int>();
        private int _fixtureScreen;
        private int _fixtureTemp;
        private int _pressureChange;
        private int _stepFinish;
        private int _withOrWithoutBattery2;
        private int _move12;
        private int _icOrAg;
        private int _move22;
        private int _allNG;
        private int _barcodeValid;
        private int _capFinish;
        private int _chl5VErr;
        private int _pressureErr;
        private int _tempHeatingSwitch;
        private int _polarity;
        private int _param1;
        private int _param2;
        private int _param3;
        private int _param4;
        private int _param5;
        private int _param6;
        private int _param7;
        private int _param8;
        private int _param9;
        private int _param10;
        private int _param11;
        private PLCStatusMiniCellInfo _plcStatusMiniCell;
        private PLCStatus10PPMInfo _plcStatus10PPM;
        private PLCStatusM2AUInfo _plcStatusM2AU;
        private PlcStatus3PTInfo _plcStatus3PT;
        private PLCStatusTFEInfo _plcStatusTFE;
        private PlcStatusJNInfo _plcStatusJN;
        private readonly PopsicleList<int> _plcStatus432 = new PopsicleList<int>();
        private int _connectStatus;
        private readonly PopsicleList<PlcStatusMTWInfo> _plcStatusMTW = new PopsicleList<PlcStatusMTWInfo>();

        /// <summary>PLC kind, numbered as Device.PlcType.</summary>
        public int PLCDeviceType => _plcDeviceType;

        /// <summary>WCell 112 status words.</summary>
        public IList<int> PLCStatusList => _plcStatus;

        /// <summary>Number of entries in <see cref="PLCStatusList"/>.</summary>
        public int PLCStatusCount => _plcStatus.Count;

        /// <summary>Where each WCell 112 barcode came from.</summary>
        public IList<int> BarcodeComeFromList => _barcodeComeFrom;

        /// <summary>Number of entries in <see cref="BarcodeComeFromList"/>.</summary>
        public int BarcodeComeFromCount => _barcodeComeFrom.Count;

        /// <summary>Fixture shield flag.</summary>
        public int FixtureScreen => _fixtureScreen;

        /// <summary>Fixture temperature flag.</summary>
        public int FixtureTemp => _fixtureTemp;

        /// <summary>Pressure-change flag.</summary>
        public int PressureChange => _pressureChange;

        /// <summary>Step-finished flag.</summary>
        public int StepFinish => _stepFinish;

        /// <summary>Battery present at position 2.</summary>
        public int WithOrWithoutBattery2 => _withOrWithoutBattery2;

        /// <summary>Move 1-2 flag.</summary>
        public int Move12 => _move12;

        /// <summary>IC or AG flag.</summary>
        public int IcOrAg => _icOrAg;

        /// <summary>Move 2-2 flag.</summary>
        public int Move22 => _move22;

        /// <summary>All-NG flag.</summary>
        public int AllNG => _allNG;

        /// <summary>Barcode validity flag.</summary>
        public int BarcodeValid => _barcodeValid;

        /// <summary>Pre-charge finished flag.</summary>
        public int CapFinish => _capFinish;

        /// <summary>Channel 5 V error flag.</summary>
        public int Chl5VErr => _chl5VErr;

        /// <summary>Pressure error flag.</summary>
        public int PressureErr => _pressureErr;

        /// <summary>Temperature heating switch.</summary>
        public int TempHeatingSwitch => _tempHeatingSwitch;

        /// <summary>Polarity flag.</summary>
        public int Polarity => _polarity;

        /// <summary>WCell 112 flag 1 (automatic mode).</summary>
        public int Param1 => _param1;

        /// <summary>WCell 112 flag 2 (check start).</summary>
        public int Param2 => _param2;

        /// <summary>WCell 112 flag 3 (check result).</summary>
        public int Param3 => _param3;

        /// <summary>WCell 112 flag 4 (check running).</summary>
        public int Param4 => _param4;

        /// <summary>WCell 112 flag 5 (barcode bind).</summary>
        public int Param5 => _param5;

        /// <summary>WCell 112 flag 6 (emergency stop).</summary>
        public int Param6 => _param6;

        /// <summary>WCell 112 flag 7 (pause request).</summary>
        public int Param7 => _param7;

        /// <summary>WCell 112 flag 8 (bind finished).</summary>
        public int Param8 => _param8;

        /// <summary>WCell 112 flag 9 (polarity error).</summary>
        public int Param9 => _param9;

        /// <summary>WCell 112 flag 10 (pause finished).</summary>
        public int Param10 => _param10;

        /// <summary>WCell 112 flag 11 (on/off test).</summary>
        public int Param11 => _param11;

        /// <summary>Small-cell PLC block.</summary>
        public PLCStatusMiniCellInfo PLCStatusMiniCell => _plcStatusMiniCell ?? PLCStatusMiniCellInfo.DefaultInstance;

        /// <summary>True if <see cref="PLCStatusMiniCell"/> was sent.</summary>
        public bool HasPLCStatusMiniCell => Has(30);

        /// <summary>10PPM PLC block.</summary>
        public PLCStatus10PPMInfo PLCStatus10PPM => _plcStatus10PPM ?? PLCStatus10PPMInfo.DefaultInstance;

        /// <summary>True if <see cref="PLCStatus10PPM"/> was sent.</summary>
        public bool HasPLCStatus10PPM => Has(31);

        /// <summary>M2AU PLC block.</summary>
        public PLCStatusM2AUInfo PLCStatusM2AU => _plcStatusM2AU ?? PLCStatusM2AUInfo.DefaultInstance;

        /// <summary>True if <see cref="PLCStatusM2AU"/> was sent.</summary>
        public bool HasPLCStatusM2AU => Has(32);

        /// <summary>LY3PT PLC block.</summary>
        public PlcStatus3PTInfo PlcStatus3PT => _plcStatus3PT ?? PlcStatus3PTInfo.DefaultInstance;

        /// <summary>True if <see cref="PlcStatus3PT"/> was sent.</summary>
        public bool HasPlcStatus3PT => Has(33);

        /// <summary>TFE press-bed block.</summary>
        public PLCStatusTFEInfo PLCStatusTFE => _plcStatusTFE ?? PLCStatusTFEInfo.DefaultInstance;

        /// <summary>True if <see cref="PLCStatusTFE"/> was sent.</summary>
        public bool HasPLCStatusTFE => Has(34);

        /// <summary>JN PLC block.</summary>
        public PlcStatusJNInfo PlcStatusJN => _plcStatusJN ?? PlcStatusJNInfo.DefaultInstance;

        /// <summary>True if <see cref="PlcStatusJN"/> was sent.</summary>
        public bool HasPlcStatusJN => Has(35);

        /// <summary>WCell 432/384 status words; for the short-circuit tester, entries 0 and 1 are the low and high halves of its 64 status bits.</summary>
        public IList<int> PLCStatus432List => _plcStatus432;

        /// <summary>Number of entries in <see cref="PLCStatus432List"/>.</summary>
        public int PLCStatus432Count => _plcStatus432.Count;

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType), for the kinds without a block of their own.</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>True if <see cref="ConnectStatus"/> was sent.</summary>
        public bool HasConnectStatus => Has(37);

        /// <summary>MTW PLC levels.</summary>
        public IList<PlcStatusMTWInfo> PlcStatusMTWList => _plcStatusMTW;

        /// <summary>Number of entries in <see cref="PlcStatusMTWList"/>.</summary>
        public int PlcStatusMTWCount => _plcStatusMTW.Count;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _plcDeviceType);
            w.Int32(2, _plcStatus);
            w.Int32(3, _barcodeComeFrom);
            w.Int32(4, ref _fixtureScreen);
            w.Int32(5, ref _fixtureTemp);
            w.Int32(6, ref _pressureChange);
            w.Int32(7, ref _stepFinish);
            w.Int32(8, ref _withOrWithoutBattery2);
            w.Int32(9, ref _move12);
            w.Int32(10, ref _icOrAg);
            w.Int32(11, ref _move22);
            w.Int32(12, ref _allNG);
            w.Int32(13, ref _barcodeValid);
            w.Int32(14, ref _capFinish);
            w.Int32(15, ref _chl5VErr);
            w.Int32(16, ref _pressureErr);
            w.Int32(17, ref _tempHeatingSwitch);
            w.Int32(18, ref _polarity);
            w.Int32(19, ref _param1);
            w.Int32(20, ref _param2);
            w.Int32(21, ref _param3);
            w.Int32(22, ref _param4);
            w.Int32(23, ref _param5);
            w.Int32(24, ref _param6);
            w.Int32(25, ref _param7);
            w.Int32(26, ref _param8);
            w.Int32(27, ref _param9);
            w.Int32(28, ref _param10);
            w.Int32(29, ref _param11);
            w.Message(30, ref _plcStatusMiniCell);
            w.Message(31, ref _plcStatus10PPM);
            w.Message(32, ref _plcStatusM2AU);
            w.Message(33, ref _plcStatus3PT);
            w.Message(34, ref _plcStatusTFE);
            w.Message(35, ref _plcStatusJN);
            w.Int32(36, _plcStatus432);
            w.Int32(37, ref _connectStatus);
            w.Message(38, _plcStatusMTW);
        }

        /// <summary>Builds a <see cref="ProtocPLCStatus"/>.</summary>
        public sealed class Builder : GeneratedBuilder<ProtocPLCStatus, Builder>
        {
            /// <summary>Sets <see cref="ProtocPLCStatus.PLCDeviceType"/>.</summary>
            public Builder SetPLCDeviceType(int value)
            {
                return Set(1, ref Edit()._plcDeviceType, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocPLCStatus.PLCStatusList"/>.</summary>
            public Builder AddPLCStatus(int value)
            {
                return Add(Edit()._plcStatus, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocPLCStatus.BarcodeComeFromList"/>.</summary>
            public Builder AddBarcodeComeFrom(int value)
            {
                return Add(Edit()._barcodeComeFrom, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.FixtureScreen"/>.</summary>
            public Builder SetFixtureScreen(int value)
            {
                return Set(4, ref Edit()._fixtureScreen, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.FixtureTemp"/>.</summary>
            public Builder SetFixtureTemp(int value)
            {
                return Set(5, ref Edit()._fixtureTemp, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PressureChange"/>.</summary>
            public Builder SetPressureChange(int value)
            {
                return Set(6, ref Edit()._pressureChange, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.StepFinish"/>.</summary>
            public Builder SetStepFinish(int value)
            {
                return Set(7, ref Edit()._stepFinish, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.WithOrWithoutBattery2"/>.</summary>
            public Builder SetWithOrWithoutBattery2(int value)
            {
                return Set(8, ref Edit()._withOrWithoutBattery2, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Move12"/>.</summary>
            public Builder SetMove12(int value)
            {
                return Set(9, ref Edit()._move12, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.IcOrAg"/>.</summary>
            public Builder SetIcOrAg(int value)
            {
                return Set(10, ref Edit()._icOrAg, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Move22"/>.</summary>
            public Builder SetMove22(int value)
            {
                return Set(11, ref Edit()._move22, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.AllNG"/>.</summary>
            public Builder SetAllNG(int value)
            {
                return Set(12, ref Edit()._allNG, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.BarcodeValid"/>.</summary>
            public Builder SetBarcodeValid(int value)
            {
                return Set(13, ref Edit()._barcodeValid, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.CapFinish"/>.</summary>
            public Builder SetCapFinish(int value)
            {
                return Set(14, ref Edit()._capFinish, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Chl5VErr"/>.</summary>
            public Builder SetChl5VErr(int value)
            {
                return Set(15, ref Edit()._chl5VErr, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PressureErr"/>.</summary>
            public Builder SetPressureErr(int value)
            {
                return Set(16, ref Edit()._pressureErr, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.TempHeatingSwitch"/>.</summary>
            public Builder SetTempHeatingSwitch(int value)
            {
                return Set(17, ref Edit()._tempHeatingSwitch, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Polarity"/>.</summary>
            public Builder SetPolarity(int value)
            {
                return Set(18, ref Edit()._polarity, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param1"/>.</summary>
            public Builder SetParam1(int value)
            {
                return Set(19, ref Edit()._param1, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param2"/>.</summary>
            public Builder SetParam2(int value)
            {
                return Set(20, ref Edit()._param2, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param3"/>.</summary>
            public Builder SetParam3(int value)
            {
                return Set(21, ref Edit()._param3, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param4"/>.</summary>
            public Builder SetParam4(int value)
            {
                return Set(22, ref Edit()._param4, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param5"/>.</summary>
            public Builder SetParam5(int value)
            {
                return Set(23, ref Edit()._param5, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param6"/>.</summary>
            public Builder SetParam6(int value)
            {
                return Set(24, ref Edit()._param6, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param7"/>.</summary>
            public Builder SetParam7(int value)
            {
                return Set(25, ref Edit()._param7, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param8"/>.</summary>
            public Builder SetParam8(int value)
            {
                return Set(26, ref Edit()._param8, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param9"/>.</summary>
            public Builder SetParam9(int value)
            {
                return Set(27, ref Edit()._param9, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param10"/>.</summary>
            public Builder SetParam10(int value)
            {
                return Set(28, ref Edit()._param10, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.Param11"/>.</summary>
            public Builder SetParam11(int value)
            {
                return Set(29, ref Edit()._param11, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PLCStatusMiniCell"/>.</summary>
            public Builder SetPLCStatusMiniCell(PLCStatusMiniCellInfo value)
            {
                return Set(30, ref Edit()._plcStatusMiniCell, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PLCStatus10PPM"/>.</summary>
            public Builder SetPLCStatus10PPM(PLCStatus10PPMInfo value)
            {
                return Set(31, ref Edit()._plcStatus10PPM, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PLCStatusM2AU"/>.</summary>
            public Builder SetPLCStatusM2AU(PLCStatusM2AUInfo value)
            {
                return Set(32, ref Edit()._plcStatusM2AU, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PlcStatus3PT"/>.</summary>
            public Builder SetPlcStatus3PT(PlcStatus3PTInfo value)
            {
                return Set(33, ref Edit()._plcStatus3PT, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PLCStatusTFE"/>.</summary>
            public Builder SetPLCStatusTFE(PLCStatusTFEInfo value)
            {
                return Set(34, ref Edit()._plcStatusTFE, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.PlcStatusJN"/>.</summary>
            public Builder SetPlcStatusJN(PlcStatusJNInfo value)
            {
                return Set(35, ref Edit()._plcStatusJN, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocPLCStatus.PLCStatus432List"/>.</summary>
            public Builder AddPLCStatus432(int value)
            {
                return Add(Edit()._plcStatus432, value);
            }

            /// <summary>Sets <see cref="ProtocPLCStatus.ConnectStatus"/>.</summary>
            public Builder SetConnectStatus(int value)
            {
                return Set(37, ref Edit()._connectStatus, value);
            }

            /// <summary>Appends an entry to <see cref="ProtocPLCStatus.PlcStatusMTWList"/>.</summary>
            public Builder AddPlcStatusMTW(PlcStatusMTWInfo value)
            {
                return Add(Edit()._plcStatusMTW, value);
            }
        }
    }
}
