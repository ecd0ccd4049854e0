using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Common;
using Common.Version;

namespace Network
{
    /// <summary>
    /// Base of the server client: the login state the server reports, and the device operations
    /// every client offers.
    /// </summary>
    public abstract class OnLineEx : OnLine
    {
        private readonly DevType.type _clientType;
        private ServerVersion _svrVersion;
        private string _svrVerStr = string.Empty;

        protected OnLineEx(string svrIP, DevType.type clientType, object parent, ushort version, bool bStart)
            : base(svrIP, parent, bStart)
        {
            _clientType = clientType;
            _version = version;
        }

        /// <summary>
        /// The kind of client this is (BTSClient for the desktop program).
        /// </summary>
        public DevType.type ClientType
        {
            get { return _clientType; }
        }

        /// <summary>
        /// Version number the server reported (code 129).
        /// </summary>
        public ServerVersion SvrVersion
        {
            get { return _svrVersion; }
            set { _svrVersion = value; }
        }

        /// <summary>
        /// Version text the server reported; it ends with the server's build date, yyyy.MM.dd.
        /// </summary>
        public string SvrVerStr
        {
            get { return _svrVerStr; }
            set { _svrVerStr = value; }
        }

        /// <summary>
        /// The server's build date, read from the last yyyy.MM.dd in <see cref="SvrVerStr"/>;
        /// DateTime.MinValue when it has none.
        /// </summary>
        public DateTime SvrData
        {
            get
            {
                MatchCollection dates = Regex.Matches(_svrVerStr ?? string.Empty, @"\d{4}\.\d{2}\.\d{2}");
                DateTime date;
                if (dates.Count > 0 && DateTime.TryParseExact(dates[dates.Count - 1].Value, "yyyy.MM.dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// True when the client type is one of the device types.
        /// </summary>
        public bool IsDevTypeType
        {
            get { return Enum.IsDefined(typeof(DevType.type), _clientType); }
        }

        /// <summary>
        /// The client type as its number, for types that are not device types.
        /// </summary>
        public byte ClientSpecialType
        {
            get { return (byte)_clientType; }
        }

        private bool SvrFrom(ServerVersion first)
        {
            return (int)_svrVersion >= (int)first;
        }

        /// <summary>
        /// Device IDs past 255: selection and deletion go through the Plus protocol.
        /// </summary>
        public bool Allow256Zwj
        {
            get { return SvrFrom(ServerVersion.PlusHeartBeat); }
        }

        /// <summary>
        /// The server lists devices of every type through the Plus device list.
        /// </summary>
        public bool AllowUndefinedDev
        {
            get { return SvrFrom(ServerVersion.PlusHeartBeat); }
        }

        /// <summary>
        /// Global protection goes through the Plus protocol.
        /// </summary>
        public bool AllowGlobalPrtPlus
        {
            get { return SvrFrom(ServerVersion.PlusHeartBeat); }
        }

        /// <summary>
        /// History continue may choose to recover or stop the channel.
        /// </summary>
        public bool AllowHisContinueCustom
        {
            get { return SvrFrom(ServerVersion.HisContinueCustom); }
        }

        /// <summary>
        /// The 82 start ends with a confirmation.
        /// </summary>
        public bool AllowStartConfirm82
        {
            get { return SvrFrom(ServerVersion.StartConfirm); }
        }

        /// <summary>
        /// A start counts as sent only when the server confirms it.
        /// </summary>
        public bool HasConfirm
        {
            get { return SvrFrom(ServerVersion.StartConfirm); }
        }

        /// <summary>
        /// The server reads and writes device info and flushes the DF buffer.
        /// </summary>
        public bool AllowFlushDf
        {
            get { return SvrFrom(ServerVersion.DevInfo); }
        }

        /// <summary>
        /// Raises a NetEvent for a reply: device, unit and result come from pkt, the parent and the
        /// command index from cmd; either may be null.
        /// </summary>
        public void SendMsgToParent(CmdToSvr cmd, NetworkBase.Packet pkt, NetEvent.type t,
            object m1 = null, object m2 = null, object m3 = null, object m4 = null, object m5 = null)
        {
            NetEvent e = new NetEvent() { MsgType = t, Msg1 = m1, Msg2 = m2, Msg3 = m3, Msg4 = m4, Msg5 = m5 };
            if (pkt != null)
            {
                e.DevType = pkt.DevType;
                e.DevID = pkt.DevID;
                if (pkt is BTSCS.Packet classic)
                {
                    e.UnitID = classic.UnitID;
                }
                else if (pkt is BTSPLUS.PacketPlus plus)
                {
                    e.UnitID = plus.UnitID;
                }
                if (pkt is BTSCS.IPacketResult result)
                {
                    e.Result = result.Result;
                }
                else if (pkt is BTSPLUS.PacketPlusResp plusResp)
                {
                    e.Result = plusResp.ResultEx;
                }
            }
            if (cmd != null)
            {
                e.Parent = cmd.Parent;
                e.GlobalCmdIndex = cmd.GlobalPacketIndex;
            }
            RaiseMsg(e);
        }

        /// <summary>
        /// Raises a NetEvent at once, on the thread that handles the reply.
        /// </summary>
        public void SendMsgToParent_Fastest(NetEvent.type t, byte devType, ushort devID, int unit, object m1, object m2 = null, object m3 = null)
        {
            SendMsgToParent(t, devType, devID, (byte)unit, m1, m2, m3);
        }

        public abstract void UpdateDevice(byte devType, ushort devID);

        public abstract void SendStop(List<Channel> chls, bool bAllowStopWhenPause);

        public abstract void SendClearFlag(List<Channel> chls);
    }
}
