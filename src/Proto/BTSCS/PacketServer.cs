using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Heartbeat, request 18; sent only after login.
    /// </summary>
    public class PacketHeartBeat : Packet
    {
        public PacketHeartBeat()
            : base(18)
        {
        }
    }

    /// <summary>
    /// Reply 32786 to <see cref="PacketHeartBeat"/>.
    /// </summary>
    public class PacketHeartBeatResp : PacketResult
    {
        public PacketHeartBeatResp()
            : base(0x8000 + 18)
        {
        }
    }

    /// <summary>
    /// Push 129 after login: the server's version number and version text.
    /// </summary>
    public class PacketGetSvrVer : Packet
    {
        private ushort _version;
        private byte[] _svrVer;

        public PacketGetSvrVer()
            : base(129)
        {
        }

        /// <summary>
        /// Version number (a ServerVersion value).
        /// </summary>
        public ushort Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Version text, 50 bytes, zero-padded.
        /// </summary>
        public byte[] SvrVer
        {
            get { return _svrVer; }
            set { _svrVer = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _version);
            io.Bytes(ref _svrVer, 50);
        }
    }

    /// <summary>
    /// Push 155: the server's disk is nearly full. Sizes in MB.
    /// </summary>
    public class PacketDiskAlarm : Packet
    {
        private uint _currSpace;
        private uint _alarmSpace;

        public PacketDiskAlarm()
            : base(155)
        {
        }

        /// <summary>
        /// Free space now.
        /// </summary>
        public uint CurrSpace
        {
            get { return _currSpace; }
            set { _currSpace = value; }
        }

        /// <summary>
        /// Free space below which the server raises the alarm.
        /// </summary>
        public uint AlarmSpace
        {
            get { return _alarmSpace; }
            set { _alarmSpace = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _currSpace);
            io.U32(ref _alarmSpace);
        }
    }
}
