using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// One device (ZWJ) of the server. It sits in the channel lists as the whole-device entry,
    /// so it is a Channel whose ChlType is <see cref="ChlType.type.AllAllChl"/>.
    /// </summary>
    public partial class Device : Channel
    {
        private const int MaxXwj = 256;

        /// <summary>
        /// Bit of the ZWJ function set: the ZWJ lets a history continue choose between resuming
        /// and stopping the test.
        /// </summary>
        private const int FuncHisContinueCustom = 0;

        private readonly object _sync = new object();
        private readonly Dictionary<int, XwjInfo> _dicXwjInfo = new Dictionary<int, XwjInfo>();

        /// <summary>
        /// Identity and state of one XWJ (sub unit).
        /// </summary>
        public class XwjInfo
        {
            /// <summary>
            /// Serial (GUID) of the XWJ, hex.
            /// </summary>
            public string Guid { get; set; }

            public string GuidTime { get; set; }

            public string Ver { get; set; }

            /// <summary>
            /// Function bits; bit 31 set means the XWJ speaks English.
            /// </summary>
            public uint XwjFunction { get; set; }
        }

        public Device()
        {
            ChlType = Common.ChlType.type.AllAllChl;
        }

        public ushort Version { get; set; }

        /// <summary>
        /// Online state as the server reports it: 1 online, anything else offline.
        /// </summary>
        public byte DevStatus { get; set; }

        /// <summary>
        /// Follows <see cref="DevStatus"/>.
        /// </summary>
        public override bool IsOnline
        {
            get { return DevStatus == 1; }
            set { DevStatus = (byte)(value ? 1 : 0); }
        }

        public string IP { get; set; }

        public BTSPLUS.TRespGetDeviceInfo DevInfoPlus { get; set; }

        /// <summary>
        /// Serial (GUID) of the ZWJ, hex.
        /// </summary>
        public string ZwjGuid { get; set; }

        public string ZwjVer { get; set; }

        /// <summary>
        /// ZWJ function set, one bit per function, low byte first.
        /// </summary>
        public List<byte> ListZwjFunc { get; set; } = new List<byte>();

        /// <summary>
        /// The ZWJ lets a history continue choose between resuming and stopping (a function bit).
        /// </summary>
        public bool EnableHisContinueCustom
        {
            get
            {
                List<byte> funcs = ListZwjFunc;
                int index = FuncHisContinueCustom / 8;
                int mask = 1 << (FuncHisContinueCustom % 8);
                return funcs != null && funcs.Count > index && (funcs[index] & mask) != 0;
            }
        }

        /// <summary>
        /// Language of each XWJ, indexed by XWJ number - 1.
        /// </summary>
        public SysConfigParam.Language_Tpye[] XwjLanguage { get; } = new SysConfigParam.Language_Tpye[MaxXwj];

        /// <summary>
        /// The XWJ of this number; created on first use.
        /// </summary>
        public XwjInfo AddXwjInfo(int xwjNo)
        {
            lock (_sync)
            {
                XwjInfo info;
                if (!_dicXwjInfo.TryGetValue(xwjNo, out info))
                {
                    info = new XwjInfo();
                    _dicXwjInfo[xwjNo] = info;
                }
                return info;
            }
        }

        /// <summary>
        /// Which channels each temperature-chamber floor controls.
        /// </summary>
        public TempBoxMap TempMap { get; set; } = new TempBoxMap();

        /// <summary>
        /// Channels mapped to each other kind of external device.
        /// </summary>
        public Dictionary<OtherDev.type, List<TempBoxMapItem>> DicOtherDevMap { get; }
            = new Dictionary<OtherDev.type, List<TempBoxMapItem>>();

        public List<int> ListWater { get; set; } = new List<int>();

        public List<int> ListPressure { get; set; } = new List<int>();

        public List<int> ListHeightGuage { get; set; } = new List<int>();

        public List<int> ListTempMode { get; set; } = new List<int>();

        public DevType.AdapterTypes AdapterType { get; set; }

        /// <summary>
        /// Address of the ZWJ that holds the adapter.
        /// </summary>
        public string AdapterZwjIp { get; set; }

        /// <summary>
        /// GUID of the adapter configuration; empty when none.
        /// </summary>
        public List<byte> AdapterGuid { get; set; } = new List<byte>();

        /// <summary>
        /// Global protection parameters the device confirmed last; null while a send waits for
        /// its reply.
        /// </summary>
        public SysGlobalPrt GlobPrt { get; set; }

        /// <summary>
        /// CPU, memory, disk and battery state of the ZWJ.
        /// </summary>
        public ZwjStatus ZwjStatuss { get; } = new ZwjStatus();

        /// <summary>
        /// "DevType-DevID".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}", DevType, DevID);
        }
    }
}
