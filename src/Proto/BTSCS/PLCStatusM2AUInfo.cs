using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// M2AU PLC block of <see cref="ProtocPLCStatus"/>: hot stations with their barcodes, cooling
    /// stations, battery locations and, when BarcodeIndex is sent, the battery serial numbers of
    /// the stations.
    /// </summary>
    public sealed class PLCStatusM2AUInfo : GeneratedMessage<PLCStatusM2AUInfo, PLCStatusM2AUInfo.Builder>
    {
        private int _connectStatus;
        private readonly PopsicleList<int> _hotStatus = new PopsicleList<int>();
        private readonly PopsicleList<Types.BarcodeInfo> _barcodeInfo = new PopsicleList<Types.BarcodeInfo>();
        private readonly PopsicleList<Types.CoolStation> _coolStatus = new PopsicleList<Types.CoolStation>();
        private readonly PopsicleList<int> _batteryLoc = new PopsicleList<int>();
        private bool _barcodeIndex;
        private readonly PopsicleList<int> _hotBarcodeIndex = new PopsicleList<int>();
        private readonly PopsicleList<int> _coolBarcodeIndex = new PopsicleList<int>();
        private int _otherZwj;
        private readonly PopsicleList<int> _otherZwjHotStatus = new PopsicleList<int>();

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>Status bits of each hot station (Device.PlcM2AU.type).</summary>
        public IList<int> HotStatusList => _hotStatus;

        public int HotStatusCount => _hotStatus.Count;

        /// <summary>Barcodes of each hot station.</summary>
        public IList<Types.BarcodeInfo> BarcodeInfoList => _barcodeInfo;

        public int BarcodeInfoCount => _barcodeInfo.Count;

        public IList<Types.CoolStation> CoolStatusList => _coolStatus;

        public int CoolStatusCount => _coolStatus.Count;

        /// <summary>Location address of the battery at each hot station.</summary>
        public IList<int> BatteryLocList => _batteryLoc;

        public int BatteryLocCount => _batteryLoc.Count;

        /// <summary>True if HotBarcodeIndex and CoolBarcodeIndex carry battery serial numbers.</summary>
        public bool HasBarcodeIndex => Has(6);

        /// <summary>Battery serial number at each hot station.</summary>
        public IList<int> HotBarcodeIndexList => _hotBarcodeIndex;

        /// <summary>Battery serial number at each cooling station.</summary>
        public IList<int> CoolBarcodeIndexList => _coolBarcodeIndex;

        /// <summary>Number of other ZWJs whose hot status is reported.</summary>
        public int OtherZwj => _otherZwj;

        /// <summary>Hot status reported by the other ZWJs.</summary>
        public IList<int> OtherZwjHotStatusList => _otherZwjHotStatus;

        public int OtherZwjHotStatusCount => _otherZwjHotStatus.Count;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, _hotStatus);
            w.Message(3, _barcodeInfo);
            w.Message(4, _coolStatus);
            w.Int32(5, _batteryLoc);
            w.Bool(6, ref _barcodeIndex);
            w.Int32(7, _hotBarcodeIndex);
            w.Int32(8, _coolBarcodeIndex);
            w.Int32(9, ref _otherZwj);
            w.Int32(10, _otherZwjHotStatus);
        }

        public static class Types
        {
            /// <summary>
            /// The barcodes of one hot station.
            /// </summary>
            public sealed class BarcodeInfo : GeneratedMessage<BarcodeInfo, BarcodeInfo.Builder>
            {
                private readonly PopsicleList<string> _barcode = new PopsicleList<string>();

                /// <summary>Barcodes, in battery order.</summary>
                public IList<string> BarcodeList => _barcode;

                public int BarcodeCount => _barcode.Count;

                protected override void Fields(FieldWalker w)
                {
                    w.String(1, _barcode);
                }

                public sealed class Builder : GeneratedBuilder<BarcodeInfo, Builder>
                {
                }
            }

            /// <summary>
            /// One cooling station of the M2AU PLC.
            /// </summary>
            public sealed class CoolStation : GeneratedMessage<CoolStation, CoolStation.Builder>
            {
                private int _status;
                private int _press;
                private int _pressSet;
                private int _comeFrom;
                private readonly PopsicleList<int> _temp = new PopsicleList<int>();

                /// <summary>Status bits (Device.PlcM2AU.type).</summary>
                public int Status => _status;

                public int Press => _press;

                public int PressSet => _pressSet;

                /// <summary>Hot station the battery came from.</summary>
                public int ComeFrom => _comeFrom;

                public IList<int> TempList => _temp;

                public int TempCount => _temp.Count;

                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _status);
                    w.Int32(2, ref _press);
                    w.Int32(3, ref _pressSet);
                    w.Int32(4, ref _comeFrom);
                    w.Int32(5, _temp);
                }

                public sealed class Builder : GeneratedBuilder<CoolStation, Builder>
                {
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<PLCStatusM2AUInfo, Builder>
        {
            public Builder AddHotStatus(int value)
            {
                return Add(Edit()._hotStatus, value);
            }

            public Builder SetOtherZwj(int value)
            {
                return Set(9, ref Edit()._otherZwj, value);
            }

            public Builder AddOtherZwjHotStatus(int value)
            {
                return Add(Edit()._otherZwjHotStatus, value);
            }
        }
    }
}
