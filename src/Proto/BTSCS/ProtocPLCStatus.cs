/*
 * Holds the status message a server pushes about a device's PLC: scalar flags, repeated status
 * words and one optional block per PLC kind. Every field is declared once in Fields, which pairs
 * each protobuf field number with the private storage the walker reads into or writes from.
 * Readers use the getters: block getters fall back to each type's DefaultInstance, so they never
 * return null, and the Has properties check presence by the same field numbers used in Fields. The
 * nested Builder can set only the PLC kind, append WCell status words and set the M2AU block, each
 * by editing those same private fields.
 */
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
        /// <summary>
        /// The repeated fields are readonly lists created once per message; parsing and the
        /// Builder's Add calls fill the same list instead of replacing it, which is why Fields
        /// passes these lists without ref.
        /// </summary>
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
        /// <summary>
        /// The block fields stay null until a value is set or parsed, so code that needs to know
        /// whether a PLC kind sent its block should test the matching Has property rather than
        /// compare the getter's result with a default.
        /// </summary>
        private PLCStatusMiniCellInfo _plcStatusMiniCell;
        private PLCStatus10PPMInfo _plcStatus10PPM;
        private PLCStatusM2AUInfo _plcStatusM2AU;
        private PlcStatus3PTInfo _plcStatus3PT;
        private PLCStatusTFEInfo _plcStatusTFE;
        private PlcStatusJNInfo _plcStatusJN;
        private readonly PopsicleList<int> _plcStatus432 = new PopsicleList<int>();
        private int _connectStatus;
        /// <summary>
        /// The only repeated field of message type, field 38; each entry is one MTW level.
        /// </summary>
        private readonly PopsicleList<PlcStatusMTWInfo> _plcStatusMTW = new PopsicleList<PlcStatusMTWInfo>();

        /// <summary>PLC kind, numbered as Device.PlcType.</summary>
        public int PLCDeviceType => _plcDeviceType;

        /// <summary>WCell 112 status words.</summary>
        public IList<int> PLCStatusList => _plcStatus;

        /// <summary>
        /// Counts are the lists' current lengths and are not sent as separate fields.
        /// </summary>
        public int PLCStatusCount => _plcStatus.Count;

        /// <summary>Where each WCell 112 barcode came from.</summary>
        public IList<int> BarcodeComeFromList => _barcodeComeFrom;

        public int BarcodeComeFromCount => _barcodeComeFrom.Count;

        /// <summary>Fixture shield flag.</summary>
        public int FixtureScreen => _fixtureScreen;

        public int FixtureTemp => _fixtureTemp;

        public int PressureChange => _pressureChange;

        public int StepFinish => _stepFinish;

        /// <summary>Battery present at position 2.</summary>
        public int WithOrWithoutBattery2 => _withOrWithoutBattery2;

        public int Move12 => _move12;

        public int IcOrAg => _icOrAg;

        public int Move22 => _move22;

        public int AllNG => _allNG;

        public int BarcodeValid => _barcodeValid;

        /// <summary>Pre-charge finished flag.</summary>
        public int CapFinish => _capFinish;

        public int Chl5VErr => _chl5VErr;

        public int PressureErr => _pressureErr;

        public int TempHeatingSwitch => _tempHeatingSwitch;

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

        /// <summary>
        /// The numbers passed to Has must match the numbers used for the same fields in Fields (30
        /// to 35 for the blocks, 37 for ConnectStatus); renumbering one without the other makes the
        /// presence check test the wrong field.
        /// </summary>
        public bool HasPLCStatusMiniCell => Has(30);

        /// <summary>10PPM PLC block.</summary>
        public PLCStatus10PPMInfo PLCStatus10PPM => _plcStatus10PPM ?? PLCStatus10PPMInfo.DefaultInstance;

        public bool HasPLCStatus10PPM => Has(31);

        /// <summary>M2AU PLC block.</summary>
        public PLCStatusM2AUInfo PLCStatusM2AU => _plcStatusM2AU ?? PLCStatusM2AUInfo.DefaultInstance;

        public bool HasPLCStatusM2AU => Has(32);

        /// <summary>LY3PT PLC block.</summary>
        public PlcStatus3PTInfo PlcStatus3PT => _plcStatus3PT ?? PlcStatus3PTInfo.DefaultInstance;

        public bool HasPlcStatus3PT => Has(33);

        /// <summary>TFE press-bed block.</summary>
        public PLCStatusTFEInfo PLCStatusTFE => _plcStatusTFE ?? PLCStatusTFEInfo.DefaultInstance;

        public bool HasPLCStatusTFE => Has(34);

        /// <summary>JN PLC block.</summary>
        public PlcStatusJNInfo PlcStatusJN => _plcStatusJN ?? PlcStatusJNInfo.DefaultInstance;

        public bool HasPlcStatusJN => Has(35);

        /// <summary>WCell 432/384 status words; for the short-circuit tester, entries 0 and 1 are the low and high halves of its 64 status bits.</summary>
        public IList<int> PLCStatus432List => _plcStatus432;

        public int PLCStatus432Count => _plcStatus432.Count;

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType), for the kinds without a block of their own.</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>
        /// ConnectStatus is the only scalar here with a presence check, so a reader can tell a link
        /// state of 0 that was sent from a field that was left out.
        /// </summary>
        public bool HasConnectStatus => Has(37);

        /// <summary>MTW PLC levels.</summary>
        public IList<PlcStatusMTWInfo> PlcStatusMTWList => _plcStatusMTW;

        public int PlcStatusMTWCount => _plcStatusMTW.Count;

        /// <summary>
        /// The numbers here are the wire contract with the peer and must not change. Scalars and
        /// blocks are passed by ref so the walker can store a parsed value, while repeated fields
        /// are passed as the list objects it fills in place. For example, three status words in
        /// field 2 end up as three entries in PLCStatusList.
        /// </summary>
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

        /// <summary>
        /// Any field without a setter here keeps its default when a message is built, so senders
        /// can fill only the PLC kind, the WCell status words and the M2AU block.
        /// </summary>
        public sealed class Builder : GeneratedBuilder<ProtocPLCStatus, Builder>
        {
            public Builder SetPLCDeviceType(int value)
            {
                return Set(1, ref Edit()._plcDeviceType, value);
            }

            public Builder AddPLCStatus(int value)
            {
                // Each call appends one word at the end, so calling it three times gives
                // PLCStatusList three entries in call order; no call removes or replaces an
                // existing word.
                return Add(Edit()._plcStatus, value);
            }

            public Builder SetPLCStatusM2AU(PLCStatusM2AUInfo value)
            {
                // Field 32 must stay in step with w.Message(32, ...) in Fields and with
                // HasPLCStatusM2AU, or the block is written under one number and checked under
                // another.
                return Set(32, ref Edit()._plcStatusM2AU, value);
            }
        }
    }
}
