using System.Collections.Generic;
using BTSCS;
using Common;

namespace Network
{
    /// <summary>
    /// A command of one request packet, Cmd, answered by one reply.
    /// </summary>
    public abstract class CmdPacket<T> : CmdToSvr where T : NetworkBase.Packet
    {
        private readonly CmdType _type;

        protected CmdPacket(OnLineEx owner, CmdType type, T cmd)
            : base(owner)
        {
            _type = type;
            Cmd = cmd;
        }

        public T Cmd { get; set; }

        protected override void AddStages()
        {
            AddStage(_type, () => Cmd);
        }
    }

    /// <summary>
    /// Login of the client (reply 128 through OnResp).
    /// </summary>
    public class CmdLogin : CmdPacket<PacketConnect>
    {
        public CmdLogin(OnLineEx owner)
            : base(owner, CmdType.CMD_LOGIN, new PacketConnect())
        {
        }
    }

    /// <summary>
    /// Reads the view of a device's channels (reply 32857).
    /// </summary>
    public class CmdGetChlView : CmdPacket<PacketGetChlView>
    {
        public CmdGetChlView(OnLineEx owner, object parent)
            : base(owner, CmdType.CMD_GETVIEW, new PacketGetChlView())
        {
            Parent = parent;
        }

    }

    /// <summary>
    /// Reads the user groups and users (reply 32884, in fragments).
    /// </summary>
    public class CmdGetPopedom : CmdPacket<PacketGetPopedom>
    {
        public CmdGetPopedom(OnLineEx owner)
            : base(owner, CmdType.GetPopedom, new PacketGetPopedom())
        {
            ListRespBuf = new List<byte>();
        }

        public object ParentWnd { get; set; }

        /// <summary>
        /// Fragment flag of the last reply.
        /// </summary>
        public PacketGetPopedomResp.endFlag RespEndFlag { get; set; }

        /// <summary>
        /// The fragments received so far, joined.
        /// </summary>
        public List<byte> ListRespBuf { get; private set; }

        /// <summary>
        /// Stays in place (true) until the last fragment has arrived; each fragment restarts the
        /// wait for the next one.
        /// </summary>
        public override bool SendNextCmd()
        {
            if (RespEndFlag != PacketGetPopedomResp.endFlag.MaxOnePacket)
            {
                RestartWait();
                return true;
            }
            return base.SendNextCmd();
        }
    }

    /// <summary>
    /// Writes the user groups and users (reply 32883).
    /// </summary>
    public class CmdSetPopedom : CmdPacket<PacketSetPopedom>
    {
        public CmdSetPopedom(OnLineEx owner)
            : base(owner, CmdType.SetPopedom, new PacketSetPopedom())
        {
        }

        public object ParentWnd { get; set; }
    }

    /// <summary>
    /// Reads versions of a device for a channel's test (reply 32948).
    /// </summary>
    public class CmdGetVersionInfo : CmdPacket<PacketGetVersionInfo>
    {
        public CmdGetVersionInfo(OnLineEx owner)
            : base(owner, CmdType.GetVersionInfo, new PacketGetVersionInfo())
        {
        }

    }

    /// <summary>
    /// Reads the main unit's serial number (reply 32962).
    /// </summary>
    public class CmdGetZwjSnEx : CmdPacket<PacketGetZwjSnEx>
    {
        public CmdGetZwjSnEx(OnLineEx owner)
            : base(owner, CmdType.GetZwjSnEx, new PacketGetZwjSnEx())
        {
        }

    }

    /// <summary>
    /// Reads the sub units' serial numbers (reply 32963).
    /// </summary>
    public class CmdGetXwjSn : CmdPacket<PacketGetXwjSn>
    {
        public CmdGetXwjSn(OnLineEx owner)
            : base(owner, CmdType.GetXwjSn, new PacketGetXwjSn())
        {
        }

    }

    /// <summary>
    /// Reads the main unit's IP (reply 32851).
    /// </summary>
    public class CmdGetIP : CmdPacket<PacketGetIP>
    {
        public CmdGetIP(OnLineEx owner)
            : base(owner, CmdType.GetZwjIP, new PacketGetIP())
        {
        }

    }

    /// <summary>
    /// Reads the main unit's serial number, old form (reply 32784).
    /// </summary>
    public class CmdGetZwjSn : CmdPacket<PacketGetZwjSn>
    {
        public CmdGetZwjSn(OnLineEx owner)
            : base(owner, CmdType.GetZwjSn, new PacketGetZwjSn())
        {
        }

    }

    /// <summary>
    /// Reads the main unit's version (reply 32852).
    /// </summary>
    public class CmdGetZwjVer : CmdPacket<PacketGetZwjVer>
    {
        public CmdGetZwjVer(OnLineEx owner)
            : base(owner, CmdType.GetZwjVer, new PacketGetZwjVer())
        {
        }

    }

    /// <summary>
    /// Reads a sub unit's version; the sub unit is Cmd.UnitID (reply 32901).
    /// </summary>
    public class CmdGetXwjVer : CmdPacket<PacketGetXwjVer>
    {
        public CmdGetXwjVer(OnLineEx owner)
            : base(owner, CmdType.GetXwjVer, new PacketGetXwjVer())
        {
        }

    }

    /// <summary>
    /// Reads the sound-and-light alarms of a device (reply 32887).
    /// </summary>
    public class CmdGetAlarm : CmdPacket<PacketGetAlarm>
    {
        public CmdGetAlarm(OnLineEx owner)
            : base(owner, CmdType.getAlarm, new PacketGetAlarm())
        {
        }

        /// <summary>
        /// Clear every alarm of the device once they are read.
        /// </summary>
        public bool IsClearAllAlarm { get; set; }

        /// <summary>
        /// Channels whose alarms are cleared.
        /// </summary>
        public List<Channel> ListChl { get; set; }
    }

    /// <summary>
    /// Resumes the channels of Cmd.ChannelID (reply 32781).
    /// </summary>
    public class CmdContinue : CmdPacket<PacketContinue>
    {
        public CmdContinue(OnLineEx owner)
            : base(owner, CmdType.Continue, new PacketContinue())
        {
        }
    }

    /// <summary>
    /// Clears the flags and status of the channels of Cmd.ChannelID (reply 32919).
    /// </summary>
    public class CmdResetChlStatus : CmdPacket<PacketResetChlStatus>
    {
        public CmdResetChlStatus(OnLineEx owner)
            : base(owner, CmdType.ResetChlStatus, new PacketResetChlStatus())
        {
        }
    }

    /// <summary>
    /// Makes the channels of Cmd.ChannelID jump to Cmd.StepID (reply 32880).
    /// </summary>
    public class CmdJump : CmdPacket<PacketJump>
    {
        public CmdJump(OnLineEx owner)
            : base(owner, CmdType.Jump, new PacketJump())
        {
        }
    }

    /// <summary>
    /// Reads a channel's reserved pause (request 211, reply 32979); Cmd.Proto is the
    /// ProtocGetReserveStop82.
    /// </summary>
    public class CmdGetReservePause : CmdPacket<PacketProto>
    {
        public CmdGetReservePause(OnLineEx owner)
            : base(owner, CmdType.getReservePause, new PacketProto((ushort)ProtoType.ProtocGetReserveStop82, ProtocGetReserveStop82.DefaultInstance))
        {
        }


        protected override void AddStages()
        {
            AddStage(CmdType.getReservePause, () =>
            {
                // The frame goes to the device the message names.
                ProtocGetReserveStop82 proto = (ProtocGetReserveStop82)Cmd.Proto;
                Cmd.DevType = (byte)proto.DevType;
                Cmd.DevID = (ushort)proto.DevID;
                Cmd.UnitID = (byte)proto.UnitID;
                return Cmd;
            });
        }
    }

    /// <summary>
    /// Hands a press bed's formation results to the device (request 203, reply 32971);
    /// Cmd.Proto is the ProtocPLCFormationResult.
    /// </summary>
    public class CmdSendFormResult : CmdPacket<PacketProto>
    {
        public CmdSendFormResult(OnLineEx owner)
            : base(owner, CmdType.SendFormationResult, new PacketProto((ushort)ProtoType.ProtocPLCFormationResult, ProtocPLCFormationResult.DefaultInstance))
        {
        }

        protected override void AddStages()
        {
            AddStage(CmdType.SendFormationResult, () =>
            {
                ProtocPLCFormationResult proto = (ProtocPLCFormationResult)Cmd.Proto;
                Cmd.DevType = (byte)proto.DevType;
                Cmd.DevID = (ushort)proto.DevID;
                return Cmd;
            });
        }
    }

    /// <summary>
    /// Reads versions and serial numbers of a Plus device (GET_VERSION_INFO).
    /// </summary>
    public class CmdGetVersionInfoPlus : CmdToSvr
    {
        public CmdGetVersionInfoPlus(OnLineEx owner)
            : base(owner)
        {
            Cmd = BTSPLUS.TPacketGetVersionInfo.DefaultInstance;
        }

        public DevType.type DeviceType { get; set; }

        public ushort DevID { get; set; }


        public BTSPLUS.TPacketGetVersionInfo Cmd { get; set; }

        protected override void AddStages()
        {
            AddStage(CmdType.GetVersionInfo, () =>
            {
                BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_VERSION_INFO, Cmd);
                packet.DevType = (byte)DeviceType;
                packet.DevID = DevID;
                return packet;
            });
        }
    }

    /// <summary>
    /// Rewrites a device's channel map in the server's database: the old rows are deleted
    /// first (reply 32875), then the new ones set (reply 32874).
    /// </summary>
    public class CmdSetMapToDb : CmdToSvr
    {
        public CmdSetMapToDb(OnLineEx owner)
            : base(owner)
        {
            CmdDelMap = new PacketDelChlMap();
            CmdSetMap = new PacketSetChlMapDb();
        }

        public PacketDelChlMap CmdDelMap { get; private set; }

        public PacketSetChlMapDb CmdSetMap { get; private set; }

        protected override void AddStages()
        {
            AddStage(CmdType.CMD_SETMAPTODB, () => CmdDelMap);
            AddStage(CmdType.CMD_SETMAPTODB, () => CmdSetMap);
        }
    }
}
