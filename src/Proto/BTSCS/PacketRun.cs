using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Base of the requests addressed to channels of one unit: ChannelID holds one bit per
    /// channel (bit n = channel n).
    /// </summary>
    public abstract class PacketChannel : Packet
    {
        private ulong _channelID;

        protected PacketChannel(ushort code)
            : base(code)
        {
        }

        /// <summary>Channel mask of the unit.</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
        }
    }

    /// <summary>
    /// Base of the replies that name the channel mask of their request.
    /// </summary>
    public abstract class PacketChannelResp : PacketResult
    {
        private ulong _channelID;

        protected PacketChannelResp(ushort code)
            : base(code)
        {
        }

        /// <summary>Channel mask of the unit.</summary>
        public ulong ChannelID { get { return _channelID; } set { _channelID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channelID);
        }
    }

    /// <summary>
    /// Request 10: stops the channels. Mask 0 with unit 0 stops the whole cabinet, with unit
    /// 0xFD all but the paused channels.
    /// </summary>
    public class PacketStop : PacketChannel
    {
        public PacketStop()
            : base(10)
        {
        }
    }

    /// <summary>
    /// Reply 32778 to <see cref="PacketStop"/>.
    /// </summary>
    public class PacketStopResp : PacketChannelResp
    {
        public PacketStopResp()
            : base(0x8000 + 10)
        {
        }
    }

    /// <summary>
    /// Request 13: continues the channels.
    /// </summary>
    public class PacketContinue : PacketChannel
    {
        public PacketContinue()
            : base(13)
        {
        }
    }

    /// <summary>
    /// Reply 32781 to <see cref="PacketContinue"/>.
    /// </summary>
    public class PacketContinueResp : PacketChannelResp
    {
        public PacketContinueResp()
            : base(0x8000 + 13)
        {
        }
    }

    /// <summary>
    /// Request 112: makes the channels jump to step StepID.
    /// </summary>
    public class PacketJump : PacketChannel
    {
        private ushort _stepID;

        public PacketJump()
            : base(112)
        {
        }

        /// <summary>The step to go on with.</summary>
        public ushort StepID { get { return _stepID; } set { _stepID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U16(ref _stepID);
        }
    }

    /// <summary>
    /// Reply 32880 to <see cref="PacketJump"/>.
    /// </summary>
    public class PacketJumpResp : PacketChannelResp
    {
        public PacketJumpResp()
            : base(0x8000 + 112)
        {
        }
    }

    /// <summary>
    /// Request 151: clears the channels' step flag and status.
    /// </summary>
    public class PacketResetChlStatus : PacketChannel
    {
        public PacketResetChlStatus()
            : base(151)
        {
        }
    }

    /// <summary>
    /// Reply 32919 to <see cref="PacketResetChlStatus"/>.
    /// </summary>
    public class PacketResetChlStatusResp : PacketChannelResp
    {
        public PacketResetChlStatusResp()
            : base(0x8000 + 151)
        {
        }
    }

    /// <summary>
    /// Request 179: continues the channels' test in a special way (recovery, move, reset), for
    /// the test of Guid.
    /// </summary>
    public class PacketSpecialContinue : PacketChannel
    {
        private byte _continueType;
        private byte[] _guid;

        public PacketSpecialContinue()
            : base(179)
        {
        }

        /// <summary>How the test is continued.</summary>
        public Type ContinueType { get { return (Type)_continueType; } set { _continueType = (byte)value; } }
        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _continueType);
            io.Bytes(ref _guid, 16);
        }

        /// <summary>
        /// Kinds of continue.
        /// </summary>
        public enum Type : byte
        {
            /// <summary>History continue that recovers the test (run index, log and free counts).</summary>
            RecoverTest = 0,
            /// <summary>History continue; the channel goes back to its former work state.</summary>
            RecoverWorkStatus = 1,
            /// <summary>History continue; the channel stays stopped.</summary>
            RecoverStopStatus = 2,
            /// <summary>Continue of a reset step.</summary>
            RunOutFirstStep = 3,
            /// <summary>Continue of a reset step.</summary>
            RunOutLastStep = 4,
            /// <summary>Continue of a moved channel.</summary>
            AdapterConfig = 5,
            /// <summary>Continue of a moved channel.</summary>
            Step = 6,
            /// <summary>Continue of an upgrade-moved channel.</summary>
            AdapterUpdateConfig = 7
        }
    }

    /// <summary>
    /// Reply 32947 to <see cref="PacketSpecialContinue"/>.
    /// </summary>
    public class PacketSpecialContinueResp : PacketResult
    {
        private ulong _channel;
        private byte _continueType;
        private byte[] _guid;

        public PacketSpecialContinueResp()
            : base(0x8000 + 179)
        {
        }

        /// <summary>Channel mask of the unit.</summary>
        public ulong Channel { get { return _channel; } set { _channel = value; } }
        /// <summary>How the test was continued.</summary>
        public PacketSpecialContinue.Type ContinueType
        {
            get { return (PacketSpecialContinue.Type)_continueType; }
            set { _continueType = (byte)value; }
        }
        /// <summary>The test's GUID, 16 bytes.</summary>
        public byte[] Guid { get { return _guid; } set { _guid = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U64(ref _channel);
            io.U8(ref _continueType);
            io.Bytes(ref _guid, 16);
        }
    }
}
