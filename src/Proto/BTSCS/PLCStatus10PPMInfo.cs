using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// 10PPM PLC block of <see cref="ProtocPLCStatus"/>: hot and cooling stations.
    /// </summary>
    public sealed class PLCStatus10PPMInfo : GeneratedMessage<PLCStatus10PPMInfo, PLCStatus10PPMInfo.Builder>
    {
        private int _connectStatus;
        private readonly PopsicleList<int> _hotStatus = new PopsicleList<int>();
        private readonly PopsicleList<Types.CoolStation> _coolStatus = new PopsicleList<Types.CoolStation>();

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>Status of each hot station.</summary>
        public IList<int> HotStatusList => _hotStatus;

        /// <summary>Number of entries in <see cref="HotStatusList"/>.</summary>
        public int HotStatusCount => _hotStatus.Count;

        /// <summary>The cooling stations.</summary>
        public IList<Types.CoolStation> CoolStatusList => _coolStatus;

        /// <summary>Number of entries in <see cref="CoolStatusList"/>.</summary>
        public int CoolStatusCount => _coolStatus.Count;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, _hotStatus);
            w.Message(3, _coolStatus);
        }

        /// <summary>Nested types.</summary>
        public static class Types
        {
            /// <summary>
            /// One cooling station of the 10PPM PLC.
            /// </summary>
            public sealed class CoolStation : GeneratedMessage<CoolStation, CoolStation.Builder>
            {
                private int _status;
                private int _tempIn;
                private int _tempOut1;
                private int _tempOut2;
                private int _press;
                private int _pressSet;
                private int _comeFrom;

                /// <summary>Status of the station.</summary>
                public int Status => _status;

                /// <summary>Inlet temperature.</summary>
                public int TempIn => _tempIn;

                /// <summary>Outlet temperature 1.</summary>
                public int TempOut1 => _tempOut1;

                /// <summary>Outlet temperature 2.</summary>
                public int TempOut2 => _tempOut2;

                /// <summary>Pressure.</summary>
                public int Press => _press;

                /// <summary>Pressure setting.</summary>
                public int PressSet => _pressSet;

                /// <summary>Hot station the battery came from.</summary>
                public int ComeFrom => _comeFrom;

                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _status);
                    w.Int32(2, ref _tempIn);
                    w.Int32(3, ref _tempOut1);
                    w.Int32(4, ref _tempOut2);
                    w.Int32(5, ref _press);
                    w.Int32(6, ref _pressSet);
                    w.Int32(7, ref _comeFrom);
                }

                /// <summary>Builds a <see cref="CoolStation"/>.</summary>
                public sealed class Builder : GeneratedBuilder<CoolStation, Builder>
                {
                }
            }
        }

        /// <summary>Builds a <see cref="PLCStatus10PPMInfo"/>.</summary>
        public sealed class Builder : GeneratedBuilder<PLCStatus10PPMInfo, Builder>
        {
        }
    }
}
