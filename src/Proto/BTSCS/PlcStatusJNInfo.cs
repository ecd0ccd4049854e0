using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// JN PLC block of <see cref="ProtocPLCStatus"/>: one entry per DCR tester position in each
    /// list; the link state is the packet's ConnectStatus.
    /// </summary>
    public sealed class PlcStatusJNInfo : GeneratedMessage<PlcStatusJNInfo, PlcStatusJNInfo.Builder>
    {
        private readonly PopsicleList<int> _status = new PopsicleList<int>();
        private readonly PopsicleList<int> _location = new PopsicleList<int>();
        private readonly PopsicleList<int> _auto = new PopsicleList<int>();
        private readonly PopsicleList<int> _trayStatus = new PopsicleList<int>();
        private readonly PopsicleList<int> _rotateStatus = new PopsicleList<int>();
        private readonly PopsicleList<int> _processStatus = new PopsicleList<int>();

        /// <summary>Number of entries in <see cref="StatusList"/>.</summary>
        public int StatusCount => _status.Count;

        /// <summary>The entry of <see cref="StatusList"/> at index.</summary>
        public int GetStatus(int index)
        {
            return _status[index];
        }

        /// <summary>Number of entries in <see cref="LocationList"/>.</summary>
        public int LocationCount => _location.Count;

        /// <summary>The entry of <see cref="LocationList"/> at index.</summary>
        public int GetLocation(int index)
        {
            return _location[index];
        }

        /// <summary>Number of entries in <see cref="AutoList"/>.</summary>
        public int AutoCount => _auto.Count;

        /// <summary>The entry of <see cref="AutoList"/> at index.</summary>
        public int GetAuto(int index)
        {
            return _auto[index];
        }

        /// <summary>Number of entries in <see cref="TrayStatusList"/>.</summary>
        public int TrayStatusCount => _trayStatus.Count;

        /// <summary>The entry of <see cref="TrayStatusList"/> at index.</summary>
        public int GetTrayStatus(int index)
        {
            return _trayStatus[index];
        }

        /// <summary>Number of entries in <see cref="RotateStatusList"/>.</summary>
        public int RotateStatusCount => _rotateStatus.Count;

        /// <summary>The entry of <see cref="RotateStatusList"/> at index.</summary>
        public int GetRotateStatus(int index)
        {
            return _rotateStatus[index];
        }

        /// <summary>Number of entries in <see cref="ProcessStatusList"/>.</summary>
        public int ProcessStatusCount => _processStatus.Count;

        /// <summary>The entry of <see cref="ProcessStatusList"/> at index.</summary>
        public int GetProcessStatus(int index)
        {
            return _processStatus[index];
        }

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, _status);
            w.Int32(2, _location);
            w.Int32(3, _auto);
            w.Int32(4, _trayStatus);
            w.Int32(5, _rotateStatus);
            w.Int32(6, _processStatus);
        }

        /// <summary>Builds a <see cref="PlcStatusJNInfo"/>.</summary>
        public sealed class Builder : GeneratedBuilder<PlcStatusJNInfo, Builder>
        {
        }
    }
}
