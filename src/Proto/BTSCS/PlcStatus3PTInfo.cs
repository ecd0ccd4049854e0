/*
 * Reports the LY3PT PLC's link state, two whole-machine bit fields, and a list of per-level
 * readings. Each level is a nested message of twelve integers. The outer Fields visits tags 1 to 4
 * and Level's Fields visits tags 1 to 12, and those two walks define the whole wire layout.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// LY3PT PLC block of <see cref="ProtocPLCStatus"/>: general and whole-machine status bits and
    /// the levels. Pressures and temperatures are signed 16-bit values.
    /// </summary>
    public sealed class PlcStatus3PTInfo : GeneratedMessage<PlcStatus3PTInfo, PlcStatus3PTInfo.Builder>
    {
        private int _connectStatus;
        private int _generalStatus;
        private int _wholeStatus;
        /// <summary>
        /// The level list is created with the message and never replaced. StatusList is therefore
        /// empty rather than null when no level was sent, and it is the same list object rather
        /// than a copy.
        /// </summary>
        private readonly PopsicleList<Types.Level> _status = new PopsicleList<Types.Level>();

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>General status bits (Device.PlcLY3PT.GeneralStatusType).</summary>
        public int GeneralStatus => _generalStatus;

        /// <summary>Whole-machine status bits (Device.PlcLY3PT.WholeStatusType).</summary>
        public int WholeStatus => _wholeStatus;

        /// <summary>The levels.</summary>
        public IList<Types.Level> StatusList => _status;

        /// <summary>
        /// GeneralStatus and WholeStatus are whole bit fields read as plain ints, so test single
        /// bits with masks rather than comparing the whole value.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, ref _generalStatus);
            w.Int32(3, ref _wholeStatus);
            w.Message(4, _status);
        }

        public static class Types
        {
            /// <summary>
            /// One level of the LY3PT PLC.
            /// </summary>
            public sealed class Level : GeneratedMessage<Level, Level.Builder>
            {
                private int _status;
                /// <summary>
                /// Press and the temperatures are held as int, so a signed 16-bit reading such as
                /// -40 fits unchanged, since int covers the whole range -32768 to 32767.
                /// </summary>
                private int _press;
                private int _evnTemp;
                private int _ctrlType;
                private int _errCode;
                private int _evnTempRight;
                private int _evnTemp3;
                private int _evnTemp4;
                private int _evnTemp5;
                private int _evnTemp6;
                private int _evnTemp7;
                private int _evnTemp8;

                /// <summary>Status bits (Device.PlcLY3PTItem.type).</summary>
                public int Status => _status;

                /// <summary>Air pressure.</summary>
                public int Press => _press;

                /// <summary>Ambient temperature, left.</summary>
                public int EvnTemp => _evnTemp;

                public int CtrlType => _ctrlType;

                public int ErrCode => _errCode;

                public int EvnTempRight => _evnTempRight;

                public int EvnTemp3 => _evnTemp3;

                public int EvnTemp4 => _evnTemp4;

                public int EvnTemp5 => _evnTemp5;

                public int EvnTemp6 => _evnTemp6;

                public int EvnTemp7 => _evnTemp7;

                public int EvnTemp8 => _evnTemp8;

                /// <summary>
                /// The tags do not follow the names. EvnTempRight is tag 6 and EvnTemp3 through
                /// EvnTemp8 are tags 7 to 12, so the tag for EvnTempN is N + 4 (EvnTemp5 is tag 9).
                /// Keep this in mind before adding or renumbering a field.
                /// </summary>
                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _status);
                    w.Int32(2, ref _press);
                    w.Int32(3, ref _evnTemp);
                    w.Int32(4, ref _ctrlType);
                    w.Int32(5, ref _errCode);
                    w.Int32(6, ref _evnTempRight);
                    w.Int32(7, ref _evnTemp3);
                    w.Int32(8, ref _evnTemp4);
                    w.Int32(9, ref _evnTemp5);
                    w.Int32(10, ref _evnTemp6);
                    w.Int32(11, ref _evnTemp7);
                    w.Int32(12, ref _evnTemp8);
                }

                public sealed class Builder : GeneratedBuilder<Level, Builder>
                {
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<PlcStatus3PTInfo, Builder>
        {
        }
    }
}
