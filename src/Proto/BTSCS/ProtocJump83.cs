using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 236: makes the channels of one unit jump to a step.
    /// </summary>
    public sealed class ProtocJump83 : GeneratedMessage<ProtocJump83, ProtocJump83.Builder>
    {
        private int _devType;
        private int _devID;
        private int _unitID;
        private long _channel;
        private int _stepID;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        public int UnitID => _unitID;

        /// <summary>Channel bit mask (bit n = channel n + 1), all 64 bits.</summary>
        public long Channel => _channel;

        /// <summary>Step to jump to.</summary>
        public int StepID => _stepID;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Int32(3, ref _unitID);
            w.Int64(4, ref _channel);
            w.Int32(5, ref _stepID);
        }

        public sealed class Builder : GeneratedBuilder<ProtocJump83, Builder>
        {
            /// <summary>Device type (a DevType.type value).</summary>
            public int DevType
            {
                get { return Peek().DevType; }
                set { Set(1, ref Edit()._devType, value); }
            }

            public int DevID
            {
                get { return Peek().DevID; }
                set { Set(2, ref Edit()._devID, value); }
            }

            public int UnitID
            {
                get { return Peek().UnitID; }
                set { Set(3, ref Edit()._unitID, value); }
            }

            /// <summary>Channel bit mask (bit n = channel n + 1), all 64 bits.</summary>
            public long Channel
            {
                get { return Peek().Channel; }
                set { Set(4, ref Edit()._channel, value); }
            }

            /// <summary>Step to jump to.</summary>
            public int StepID
            {
                get { return Peek().StepID; }
                set { Set(5, ref Edit()._stepID, value); }
            }
        }
    }

    /// <summary>
    /// Reply 33004 to <see cref="ProtocJump83"/>.
    /// </summary>
    public sealed class ProtocJump83Resp : GeneratedMessage<ProtocJump83Resp, ProtocJump83Resp.Builder>
    {
        private long _channel;

        /// <summary>Channel bit mask of the request.</summary>
        public long Channel => _channel;

        protected override void Fields(FieldWalker w)
        {
            w.Int64(1, ref _channel);
        }

        public sealed class Builder : GeneratedBuilder<ProtocJump83Resp, Builder>
        {
            public Builder SetChannel(long value)
            {
                return Set(1, ref Edit()._channel, value);
            }
        }
    }
}
