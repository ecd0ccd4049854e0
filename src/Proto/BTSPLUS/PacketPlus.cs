using System;
using NetworkBase;

namespace BTSPLUS
{
    /// <summary>
    /// A packet of the Plus protocol. After the base header (DevType, DevID) come the unit, the
    /// part number and the part flag, then the message's bytes up to the frame's end. The frame's
    /// code is the command (<see cref="CmdEx"/>, a <see cref="Cmd.CmdPlus"/> value).
    /// A message too long for one packet travels in parts: SubIndex 0, 1, 2, ... in order, each
    /// part but the last flagged NEXT and the last one END (a reply flags its last part with its
    /// own flag, such as Resp or GetDeviceInfo). So a packet holds a whole message when its
    /// SubIndex is 0 and its flag is not NEXT, and only then is the message parsed on decoding;
    /// the parts' <see cref="ProtoBuf"/> are joined by the receiver in SubIndex order.
    /// </summary>
    public class PacketPlus : NetworkBase.Packet
    {
        private byte _unitID;
        private ushort _subIndex;
        private SubFlag _subFlag;
        private byte[] _protoBuf;
        private ProtoInterface _proto;

        /// <summary>
        /// An empty packet, to decode into.
        /// </summary>
        public PacketPlus()
            : this(0, null)
        {
        }

        /// <summary>
        /// A packet of the command carrying the message (or none).
        /// </summary>
        public PacketPlus(ushort cmd, ProtoInterface proto)
            : base(cmd)
        {
            _proto = proto;
        }

        /// <summary>
        /// Part flag: where a packet stands in a message sent in parts, and for a reply which kind
        /// of reply it is. Every flag but NEXT marks the last (or only) part.
        /// </summary>
        public enum SubFlag : byte
        {
            /// <summary>The last part of a message.</summary>
            END = 0,

            /// <summary>More parts follow.</summary>
            NEXT = 1,

            /// <summary>The final reply to a request.</summary>
            Resp = 2,

            /// <summary>The final reply to a request (the same flag as <see cref="Resp"/>).</summary>
            ePacketPlusRespResult = Resp,

            /// <summary>The reply to a query (a start info that only asks).</summary>
            Query = 3,

            /// <summary>The last part of a device-info reply.</summary>
            GetDeviceInfo = 4,
        }

        /// <summary>
        /// Request codes of the packets built by their purpose.
        /// </summary>
        public static class Packet
        {
            /// <summary>Global protection settings.</summary>
            public const ushort RequestPrtSett = (ushort)Cmd.CmdPlus.SEND_GLOBAL_PRT;

            /// <summary>Stop the test.</summary>
            public const ushort StopWork = (ushort)Cmd.CmdPlus.STOP;

            /// <summary>Resume the test.</summary>
            public const ushort ContineWork = (ushort)Cmd.CmdPlus.CTNUE;
        }

        /// <summary>
        /// Reply codes of the packets read by their purpose.
        /// </summary>
        public enum CommandPlus : ushort
        {
            /// <summary>Reply to the device-info request.</summary>
            RespGetDeviceInfo = (ushort)Cmd.CmdPlus.RESP_GET_DEVICE_INFO,
        }

        /// <summary>
        /// Parses the message's bytes when a whole message is decoded.
        /// </summary>
        public event Func<byte[], ProtoInterface> ParseProto;

        /// <summary>
        /// The command: the frame's code.
        /// </summary>
        public ushort CmdEx
        {
            get { return Code; }
            set { Code = value; }
        }

        /// <summary>
        /// Unit of the device.
        /// </summary>
        public byte UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        /// <summary>
        /// Number of the part, from 0.
        /// </summary>
        public ushort SubIndex
        {
            get { return _subIndex; }
            set { _subIndex = value; }
        }

        /// <summary>
        /// Part flag.
        /// </summary>
        public SubFlag SubFlagg
        {
            get { return _subFlag; }
            set { _subFlag = value; }
        }

        /// <summary>
        /// The message; after decoding, null unless the packet held a whole message and a parser
        /// was attached.
        /// </summary>
        public ProtoInterface Proto
        {
            get { return _proto; }
            set { _proto = value; }
        }

        /// <summary>
        /// The bytes the packet carries: the encoding of <see cref="Proto"/> when a message is
        /// set, otherwise the raw bytes (one part of a message).
        /// </summary>
        public byte[] ProtoBuf
        {
            get { return _proto != null ? _proto.ToByteArray() : _protoBuf; }
            set { _protoBuf = value; }
        }

        /// <summary>
        /// True when the packet holds a whole message rather than one part of it.
        /// </summary>
        private bool IsWhole
        {
            get { return _subIndex == 0 && _subFlag != SubFlag.NEXT; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            HeaderFields(io);
            byte[] body = ProtoBuf;
            io.Rest(ref body);
            if (io.IsReading)
            {
                _protoBuf = body;
                _proto = IsWhole && ParseProto != null ? ParseProto(body) : null;
            }
        }

        /// <summary>
        /// The fields between the base header and the message; overrides call the base first.
        /// </summary>
        protected virtual void HeaderFields(PacketIO io)
        {
            byte flag = (byte)_subFlag;
            io.U8(ref _unitID);
            io.U16(ref _subIndex);
            io.U8(ref flag);
            _subFlag = (SubFlag)flag;
        }
    }

    /// <summary>
    /// A reply of the Plus protocol (code 0x8000 + the request's code) or a push that carries a
    /// result: the <see cref="PacketPlus"/> header, then the result, then the message. A reply is
    /// flagged <see cref="PacketPlus.SubFlag.Resp"/> unless it is given another flag.
    /// </summary>
    public class PacketPlusResp : PacketPlus
    {
        private uint _result;
        private uint _resultEx;
        private string _resultStr = string.Empty;

        /// <summary>
        /// An empty reply, to decode into.
        /// </summary>
        public PacketPlusResp()
            : this(0)
        {
        }

        /// <summary>
        /// A reply with the code carrying the message (or none).
        /// </summary>
        public PacketPlusResp(ushort cmd, ProtoInterface proto = null)
            : base(cmd, proto)
        {
            SubFlagg = SubFlag.Resp;
        }

        /// <summary>
        /// Result of the request (PacketResp.ResultType; Success is 0).
        /// </summary>
        public uint Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// Detailed result code (Success is 0).
        /// </summary>
        public uint ResultEx
        {
            get { return _resultEx; }
            set { _resultEx = value; }
        }

        /// <summary>
        /// The result as text.
        /// </summary>
        public string ResultStr
        {
            get { return _resultStr; }
            set { _resultStr = value; }
        }

        protected override void HeaderFields(PacketIO io)
        {
            base.HeaderFields(io);
            io.U32(ref _result);
            io.U32(ref _resultEx);
            io.Text(ref _resultStr);
        }
    }
}
