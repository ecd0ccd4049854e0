using System.Collections.Generic;
using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Passes an XWJ packet through the ZWJ to a box, and its reply back.
    /// </summary>
    public class CaliPacketZWJMsgTransmitResp : CaliBasePacketResp
    {
        public CaliPacketZWJMsgTransmitResp()
            : base((ushort)CailEnum.CaliPacketZWJType.zwjtpMsgTransmit)
        {
        }

        /// <summary>
        /// The XWJ packet the frame carries: byte 0 is the 0-based box, byte 2 the XWJ type.
        /// </summary>
        public byte[] GetXwjMsgBuffer()
        {
            return XwjMsg;
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            byte[] msg = XwjMsg;
            io.Rest(ref msg);
            XwjMsg = msg;
        }
    }

    /// <summary>
    /// Which boxes have work running; the request has no fields.
    /// </summary>
    public class CaliPacketZWJCheckWorkResp : CaliBasePacketResp
    {
        public CaliPacketZWJCheckWorkResp()
            : base((ushort)CailEnum.CaliPacketZWJType.zwjtpCaliWorkCheck)
        {
        }

        /// <summary>
        /// 0-based box and a nonzero flag while work runs on it.
        /// </summary>
        public List<KeyValuePair<int, byte>> DevWorkStatusList { get; } = new List<KeyValuePair<int, byte>>();

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            WalkPairs(io, DevWorkStatusList);
        }
    }

    /// <summary>
    /// Which channels are occupied; the request has no fields.
    /// </summary>
    public class CaliPacketZWJCheckOccupyResp : CaliBasePacketResp
    {
        public CaliPacketZWJCheckOccupyResp()
            : base((ushort)CailEnum.CaliPacketZWJType.zwjtpOccupyCheck)
        {
        }

        /// <summary>
        /// Group of eight channels (0-based) and its bit mask: bit i set = channel group * 8 + i
        /// occupied.
        /// </summary>
        public List<KeyValuePair<int, byte>> SubDevChlID { get; } = new List<KeyValuePair<int, byte>>();

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            WalkPairs(io, SubDevChlID);
        }
    }

    /// <summary>
    /// Occupy or release channels.
    /// </summary>
    public class CaliPacketZWJOccupy : CaliBasePacketResp
    {
        public CaliPacketZWJOccupy()
            : base((ushort)CailEnum.CaliPacketZWJType.zwjtpOccupyCfg)
        {
        }

        /// <summary>
        /// 1 = occupy, 0 = release.
        /// </summary>
        public byte Occupy { get; set; }

        /// <summary>
        /// Group of eight channels (0-based) and the bit mask of the channels meant.
        /// </summary>
        public Dictionary<int, byte> SubDevChlID { get; set; } = new Dictionary<int, byte>();

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            Occupy = io.Walk(Occupy);
            if (io.IsReading || SubDevChlID == null)
            {
                SubDevChlID = new Dictionary<int, byte>();
            }
            WalkPairs(io, SubDevChlID);
        }
    }

    /// <summary>
    /// Reply to <see cref="CaliPacketZWJOccupy"/>; it carries the request's channels back.
    /// </summary>
    public class CaliPacketZWJOccupyResp : CaliPacketZWJOccupy
    {
    }
}
