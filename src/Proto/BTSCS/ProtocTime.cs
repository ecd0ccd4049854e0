using Google.ProtocolBuffers;

namespace BTSCS
{
    /// <summary>
    /// A calendar date, the bound of a log request's time range.
    /// </summary>
    public sealed class ProtocTime : GeneratedMessage<ProtocTime, ProtocTime.Builder>
    {
        private int _year;
        private int _month;
        private int _day;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _year);
            w.Int32(2, ref _month);
            w.Int32(3, ref _day);
        }

        public sealed class Builder : GeneratedBuilder<ProtocTime, Builder>
        {
            /// <summary>Year, e.g. 2024.</summary>
            public Builder SetYear(int value)
            {
                return Set(1, ref Edit()._year, value);
            }

            /// <summary>Month, 1 to 12.</summary>
            public Builder SetMonth(int value)
            {
                return Set(2, ref Edit()._month, value);
            }

            /// <summary>Day of the month, 1 to 31.</summary>
            public Builder SetDay(int value)
            {
                return Set(3, ref Edit()._day, value);
            }
        }
    }
}
