using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// Request 77: asks for information about the server's logs. The time range is given by StartTime and EndTime; an unset or
    /// empty bound (Year 0) means no time filter.
    /// </summary>
    public sealed class ProtocGetLogInfo : GeneratedMessage<ProtocGetLogInfo, ProtocGetLogInfo.Builder>
    {
        private ProtocTime _startTime;
        private ProtocTime _endTime;

        /// <summary>First day of the range.</summary>
        public ProtocTime StartTime => _startTime ?? ProtocTime.DefaultInstance;

        /// <summary>Last day of the range.</summary>
        public ProtocTime EndTime => _endTime ?? ProtocTime.DefaultInstance;

        protected override void Fields(FieldWalker w)
        {
            w.Message(1, ref _startTime);
            w.Message(2, ref _endTime);
        }

        public sealed class Builder : GeneratedBuilder<ProtocGetLogInfo, Builder>
        {
            /// <summary>First day of the range.</summary>
            public ProtocTime StartTime
            {
                get { return Peek().StartTime; }
                set { Set(1, ref Edit()._startTime, value); }
            }

            /// <summary>Last day of the range.</summary>
            public ProtocTime EndTime
            {
                get { return Peek().EndTime; }
                set { Set(2, ref Edit()._endTime, value); }
            }
        }
    }
}
