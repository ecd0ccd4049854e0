using System.Collections.Generic;
using Common.Nda;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Reply 32956 to a clock (RTC) setting of a classic device (request 188).
    /// </summary>
    public class PacketSetRtcResp : PacketResult
    {
        public PacketSetRtcResp()
            : base(0x8000 + 188)
        {
        }
    }

    /// <summary>
    /// Request 74: lights the channel indicators of one unit of a device of the 76 to 81
    /// generations. ChannelID is the whole lit state of the unit (bit i = channel i + 1).
    /// </summary>
    public class PacketLight76 : Packet
    {
        private ulong _channelID;

        public PacketLight76()
            : base(74)
        {
        }

        /// <summary>Channels whose indicator is lit after the request.</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
        }
    }

    /// <summary>
    /// Reply 32842 to <see cref="PacketLight76"/>.
    /// </summary>
    public class PacketLight76Resp : PacketResult
    {
        private ulong _channelID;

        public PacketLight76Resp()
            : base(0x8000 + 74)
        {
        }

        /// <summary>The request's channel mask.</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
        }
    }

    /// <summary>
    /// Request 199: lights (Light = 1) or puts out (Light = 0) the indicators of the channels in
    /// ChannelID, one unit of a device of the 82 generation or later.
    /// </summary>
    public class PacketLight82 : Packet
    {
        private ulong _channelID;
        private byte _light;

        public PacketLight82()
            : base(199)
        {
        }

        /// <summary>Channels to change (bit i = channel i + 1).</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }
        /// <summary>1 = light, 0 = put out.</summary>
        public byte Light { get { return _light; } set { _light = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
            io.U8(ref _light);
        }
    }

    /// <summary>
    /// Reply 32967 to <see cref="PacketLight82"/>.
    /// </summary>
    public class PacketLight82Resp : PacketResult
    {
        private ulong _channelID;
        private byte _light;

        public PacketLight82Resp()
            : base(0x8000 + 199)
        {
        }

        /// <summary>The request's channel mask.</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }
        public byte Light { get { return _light; } set { _light = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
            io.U8(ref _light);
        }
    }

    /// <summary>
    /// One channel of a temperature-chamber or sensor map: the kind of external device
    /// (a Common.OtherDev.type value), the channel, and the chamber and floor (for sensors the
    /// sensor's ID is in FloorID).
    /// </summary>
    public class TempMapItem
    {
        private byte _otherDevType;
        private byte _unitID;
        private ushort _chlID;
        private ushort _tempBoxID;
        private ushort _floorID;

        /// <summary>Kind of external device (Common.OtherDev.type; 0 = chamber).</summary>
        public byte OtherDevType { get { return _otherDevType; } set { _otherDevType = value; } }
        /// <summary>Unit of the channel.</summary>
        public byte UnitID { get { return _unitID; } set { _unitID = value; } }
        public ushort ChlID { get { return _chlID; } set { _chlID = value; } }
        /// <summary>Chamber ID.</summary>
        public ushort TempBoxID { get { return _tempBoxID; } set { _tempBoxID = value; } }
        /// <summary>Floor of the chamber, or the sensor's ID.</summary>
        public ushort FloorID { get { return _floorID; } set { _floorID = value; } }

        public void Fields(PacketIO io)
        {
            io.U8(ref _otherDevType);
            io.U8(ref _unitID);
            io.U16(ref _chlID);
            io.U16(ref _tempBoxID);
            io.U16(ref _floorID);
        }
    }

    /// <summary>
    /// Reply 32985 to a chamber or sensor map change of a classic device (request 217): Action
    /// 1 = set, 2 = removed; OtherDevType says which map (a Common.OtherDev.type value).
    /// </summary>
    public class PacketSendTempMapResp : PacketResult
    {
        private byte _action;
        private byte _otherDevType;
        private List<TempMapItem> _listMap = new List<TempMapItem>();

        public PacketSendTempMapResp()
            : base(0x8000 + 217)
        {
        }

        /// <summary>1 = set, 2 = removed.</summary>
        public byte Action { get { return _action; } set { _action = value; } }
        /// <summary>Which map (Common.OtherDev.type).</summary>
        public byte OtherDevType { get { return _otherDevType; } set { _otherDevType = value; } }

        /// <summary>The entries the request named.</summary>
        public List<TempMapItem> ListMap
        {
            get { return _listMap; }
            set { _listMap = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _action);
            io.U8(ref _otherDevType);
            io.Items(_listMap, () => new TempMapItem(), (w, m) => m.Fields(w));
        }
    }

    /// <summary>
    /// Request 218: the chamber and sensor maps of a classic device.
    /// </summary>
    public class PacketGetTempMap : Packet
    {
        public PacketGetTempMap()
            : base(218)
        {
        }
    }

    /// <summary>
    /// Reply 32986 to <see cref="PacketGetTempMap"/>: every map entry of the device.
    /// </summary>
    public class PacketGetTempMapResp : PacketResult
    {
        private List<TempMapItem> _listMap = new List<TempMapItem>();

        public PacketGetTempMapResp()
            : base(0x8000 + 218)
        {
        }

        /// <summary>The entries, of every kind of external device.</summary>
        public List<TempMapItem> ListMap
        {
            get { return _listMap; }
            set { _listMap = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listMap, () => new TempMapItem(), (w, m) => m.Fields(w));
        }
    }

    /// <summary>
    /// Reply 32997 to a TFTP command of a classic device (request 229); FileType is a
    /// Common.FtpUpgradeType.UpgradeType value.
    /// </summary>
    public class PacketSetTftpResp : PacketResult
    {
        private uint _fileType;

        public PacketSetTftpResp()
            : base(0x8000 + 229)
        {
        }

        /// <summary>Kind of file (1 = ZWJ, 2 = XWJ).</summary>
        public uint FileType { get { return _fileType; } set { _fileType = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _fileType);
        }
    }

    /// <summary>
    /// Reply 33002 (request 234): the time of the last data-file record the server saved for a
    /// channel.
    /// </summary>
    public class PacketGetLastRecDfTimeResp : PacketResult
    {
        private ushort _chlID;
        private NdaDefine.SYSTEMTIME _lastTime;

        public PacketGetLastRecDfTimeResp()
            : base(0x8000 + 234)
        {
        }

        public ushort ChlID { get { return _chlID; } set { _chlID = value; } }
        /// <summary>Time of the last record.</summary>
        public NdaDefine.SYSTEMTIME LastTime { get { return _lastTime; } set { _lastTime = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _chlID);
            PacketWalk.Time(io, ref _lastTime);
        }
    }

    /// <summary>
    /// Reply 33007 to a control command for an external device of a classic device
    /// (request 239): which device (OtherDevType, a Common.OtherDev.type value, and its ID).
    /// </summary>
    public class PacketSendOtherDevCtrlResp : PacketResult
    {
        private byte _otherDevType;
        private ushort _otherDevID;

        public PacketSendOtherDevCtrlResp()
            : base(0x8000 + 239)
        {
        }

        /// <summary>Kind of external device (Common.OtherDev.type).</summary>
        public byte OtherDevType { get { return _otherDevType; } set { _otherDevType = value; } }
        /// <summary>ID of the external device.</summary>
        public ushort OtherDevID { get { return _otherDevID; } set { _otherDevID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _otherDevType);
            io.U16(ref _otherDevID);
        }
    }
}
