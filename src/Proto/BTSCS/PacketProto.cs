using System;
using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// A protobuf message of the classic protocol: the result, then the message's bytes up to the
    /// frame's end. A decoder attaches the message's ParseFrom to <see cref="ParseProto"/>.
    /// </summary>
    public class PacketProto : Packet, IPacketResult
    {
        private uint _result;
        private byte[] _body;
        private IMessage _proto;

        public PacketProto(ushort code, IMessage proto)
            : base(code)
        {
            _proto = proto;
        }

        /// <summary>
        /// Parses the message's bytes when a frame is decoded.
        /// </summary>
        public event Func<byte[], IMessage> ParseProto;

        public IMessage Proto
        {
            get { return _proto; }
            set { _proto = value; }
        }

        public uint Result
        {
            get { return _result; }
            set { _result = value; }
        }

        protected override void Fields(NetworkBase.PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _result);
            _body = _proto == null ? null : _proto.ToByteArray();
            io.Rest(ref _body);
            if (io.IsReading && ParseProto != null)
            {
                _proto = ParseProto(_body);
            }
        }
    }

    /// <summary>
    /// The reply to a <see cref="PacketProto"/>; its code is 0x8000 + the request's code.
    /// </summary>
    public class PacketProtoResp : PacketProto
    {
        public PacketProtoResp()
            : this(0, null)
        {
        }

        public PacketProtoResp(int cmd)
            : this(cmd, null)
        {
        }

        public PacketProtoResp(int cmd, object proto)
            : base((ushort)cmd, (IMessage)proto)
        {
        }
    }
}
