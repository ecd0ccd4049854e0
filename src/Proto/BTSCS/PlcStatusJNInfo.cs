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

        public int StatusCount => _status.Count;

        /// <summary>Status of the position at index.</summary>
        public int GetStatus(int index)
        {
            return _status[index];
        }

        public int LocationCount => _location.Count;

        /// <summary>Channel position under test at the position at index.</summary>
        public int GetLocation(int index)
        {
            return _location[index];
        }

        public int AutoCount => _auto.Count;

        /// <summary>Manual or automatic, at the position at index.</summary>
        public int GetAuto(int index)
        {
            return _auto[index];
        }

        public int TrayStatusCount => _trayStatus.Count;

        /// <summary>Tray state of the position at index.</summary>
        public int GetTrayStatus(int index)
        {
            return _trayStatus[index];
        }

        public int RotateStatusCount => _rotateStatus.Count;

        /// <summary>Roller-line state of the position at index.</summary>
        public int GetRotateStatus(int index)
        {
            return _rotateStatus[index];
        }

        public int ProcessStatusCount => _processStatus.Count;

        /// <summary>Process state of the position at index.</summary>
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

        public sealed class Builder : GeneratedBuilder<PlcStatusJNInfo, Builder>
        {
        }
    }
}
