using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Small-cell PLC block of <see cref="ProtocPLCStatus"/>: pressures and pressure settings of 16
    /// stations, and the PLC's status words (entries 43 to 90 hold pressure settings 4 to 6).
    /// </summary>
    public sealed class PLCStatusMiniCellInfo : GeneratedMessage<PLCStatusMiniCellInfo, PLCStatusMiniCellInfo.Builder>
    {
        private int _connectStatus;
        private readonly PopsicleList<int> _pressure = new PopsicleList<int>();
        private readonly PopsicleList<int> _pressSetting1 = new PopsicleList<int>();
        private readonly PopsicleList<int> _pressSetting2 = new PopsicleList<int>();
        private readonly PopsicleList<int> _pressSetting3 = new PopsicleList<int>();
        private readonly PopsicleList<int> _status = new PopsicleList<int>();

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>Pressure of each station.</summary>
        public IList<int> PressureList => _pressure;

        public int PressureCount => _pressure.Count;

        /// <summary>Pressure setting 1 of each station.</summary>
        public IList<int> PressSetting1List => _pressSetting1;

        public int PressSetting1Count => _pressSetting1.Count;

        /// <summary>Pressure setting 2 of each station.</summary>
        public IList<int> PressSetting2List => _pressSetting2;

        public int PressSetting2Count => _pressSetting2.Count;

        /// <summary>Pressure setting 3 of each station.</summary>
        public IList<int> PressSetting3List => _pressSetting3;

        public int PressSetting3Count => _pressSetting3.Count;

        /// <summary>Status words.</summary>
        public IList<int> StatusList => _status;

        public int StatusCount => _status.Count;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, _pressure);
            w.Int32(3, _pressSetting1);
            w.Int32(4, _pressSetting2);
            w.Int32(5, _pressSetting3);
            w.Int32(6, _status);
        }

        public sealed class Builder : GeneratedBuilder<PLCStatusMiniCellInfo, Builder>
        {
        }
    }
}
