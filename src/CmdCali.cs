using BTSCS;
using Common;

namespace Network
{
    /// <summary>
    /// Base of the calibration commands: a ZWJ packet that carries an XWJ packet through the
    /// server, in Cmd (ProtocCali, reply 32999) or for Plus devices in CmdPlus (TPacketCali,
    /// reply 33312).
    /// </summary>
    public abstract class CmdSendCali : CmdToSvr
    {
        private readonly DevType.type _devType;

        protected CmdSendCali(OnLineEx owner, DevType.type devType)
            : base(owner)
        {
            _devType = devType;
            Cmd = new PacketProto((ushort)ProtoType.ProtocCali, ProtocCali.DefaultInstance);
            CmdPlus = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.CALI, BTSPLUS.TPacketCali.DefaultInstance);
        }

        /// <summary>
        /// The classic request; Proto is the ProtocCali.
        /// </summary>
        public PacketProto Cmd { get; private set; }

        /// <summary>
        /// The Plus request; Proto is the TPacketCali.
        /// </summary>
        public BTSPLUS.PacketPlus CmdPlus { get; private set; }

        protected override void AddStages()
        {
            AddStage(CmdType.FixTask, () =>
            {
                if (DevType.IsPlus(_devType))
                {
                    // Cmd names the device as well: the time-out event reads it from there.
                    Cmd.DevType = CmdPlus.DevType;
                    Cmd.DevID = CmdPlus.DevID;
                    return CmdPlus;
                }
                // The frame goes to the device the message names.
                ProtocCali proto = (ProtocCali)Cmd.Proto;
                Cmd.DevType = (byte)proto.DevType;
                Cmd.DevID = (ushort)proto.DevID;
                return Cmd;
            });
        }
    }

    /// <summary>
    /// A packet of the old calibration stack, queued on the device; its results go into
    /// cailMessage.
    /// </summary>
    public class CmdSendCailMsg : CmdSendCali
    {
        public CmdSendCailMsg(OnLineEx owner, DevType.type devType)
            : base(owner, devType)
        {
        }

        /// <summary>
        /// What was asked, and the reply's values.
        /// </summary>
        public Common.Cail.CailMessage cailMessage { get; set; }
    }

    /// <summary>
    /// A packet of the new calibration stack for the ZWJ fixture, queued on the device.
    /// </summary>
    public class CmdSendCaliZwjMsg : CmdSendCali
    {
        public CmdSendCaliZwjMsg(OnLineEx owner, DevType.type devType)
            : base(owner, devType)
        {
        }

        /// <summary>
        /// What was asked; the reply's values are written into it.
        /// </summary>
        public Common.NewCali.CaliCmdReplyMsg CaliCmdReply { get; set; }
    }

    /// <summary>
    /// A packet of the new calibration stack for one XWJ box, queued on that box; the box
    /// travels as the unit of the frame.
    /// </summary>
    public class CmdSendCaliXwjMsg : CmdSendCali
    {
        public CmdSendCaliXwjMsg(OnLineEx owner, DevType.type devType, ushort devID, int xwjID)
            : base(owner, devType)
        {
            Cmd.DevType = (byte)devType;
            Cmd.DevID = devID;
            Cmd.UnitID = (byte)xwjID;
            CmdPlus.DevType = (byte)devType;
            CmdPlus.DevID = devID;
            CmdPlus.UnitID = (byte)xwjID;
        }

        /// <summary>
        /// What was asked; the reply's values are written into it.
        /// </summary>
        public Common.NewCali.CaliCmdReplyMsg CaliCmdReply { get; set; }
    }
}
