/*
 * Carries the 10PPM PLC's link state, one status integer per hot station, and one nested message
 * per cooling station. Fields visits the scalar at tag 1, the integer list at tag 2 and the
 * message list at tag 3, and that walk is the one place the layout is defined. Both lists are
 * handed out as the stored PopsicleList objects themselves, not as copies.
 */
using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// 10PPM PLC block of <see cref="ProtocPLCStatus"/>: hot and cooling stations.
    /// </summary>
    public sealed class PLCStatus10PPMInfo : GeneratedMessage<PLCStatus10PPMInfo, PLCStatus10PPMInfo.Builder>
    {
        private int _connectStatus;
        /// <summary>
        /// Both lists are created once with the message and are readonly, so they are never null.
        /// When a list's field was not sent, the list is empty and its count is zero.
        /// </summary>
        private readonly PopsicleList<int> _hotStatus = new PopsicleList<int>();
        private readonly PopsicleList<Types.CoolStation> _coolStatus = new PopsicleList<Types.CoolStation>();

        /// <summary>Link between the ZWJ and the PLC (Device.PlcBase.ConnectType).</summary>
        public int ConnectStatus => _connectStatus;

        /// <summary>Status of each hot station.</summary>
        public IList<int> HotStatusList => _hotStatus;

        /// <summary>
        /// Mirrors the list's Count, so it is 0 when no hot station was sent.
        /// </summary>
        public int HotStatusCount => _hotStatus.Count;

        public IList<Types.CoolStation> CoolStatusList => _coolStatus;

        public int CoolStatusCount => _coolStatus.Count;

        /// <summary>
        /// Visits follow tag order. The tag, not the field name, identifies each value, so renaming
        /// a property is harmless but changing a number here is not.
        /// </summary>
        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _connectStatus);
            w.Int32(2, _hotStatus);
            w.Message(3, _coolStatus);
        }

        public static class Types
        {
            /// <summary>
            /// One cooling station of the 10PPM PLC.
            /// </summary>
            public sealed class CoolStation : GeneratedMessage<CoolStation, CoolStation.Builder>
            {
                private int _status;
                private int _tempIn;
                private int _tempOut1;
                private int _tempOut2;
                private int _press;
                private int _pressSet;
                private int _comeFrom;

                public int Status => _status;

                public int TempIn => _tempIn;

                public int TempOut1 => _tempOut1;

                public int TempOut2 => _tempOut2;

                public int Press => _press;

                public int PressSet => _pressSet;

                /// <summary>Hot station the battery came from.</summary>
                public int ComeFrom => _comeFrom;

                /// <summary>
                /// Walks seven integer fields at tags 1 to 7. No Has flag is exposed for them, so a
                /// field that was not sent reads 0, the same as an explicit zero.
                /// </summary>
                protected override void Fields(FieldWalker w)
                {
                    w.Int32(1, ref _status);
                    w.Int32(2, ref _tempIn);
                    w.Int32(3, ref _tempOut1);
                    w.Int32(4, ref _tempOut2);
                    w.Int32(5, ref _press);
                    w.Int32(6, ref _pressSet);
                    w.Int32(7, ref _comeFrom);
                }

                public sealed class Builder : GeneratedBuilder<CoolStation, Builder>
                {
                }
            }
        }

        public sealed class Builder : GeneratedBuilder<PLCStatus10PPMInfo, Builder>
        {
        }
    }
}
