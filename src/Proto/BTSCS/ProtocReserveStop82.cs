using System.Collections.Generic;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Collections;

namespace BTSCS
{
    /// <summary>
    /// Request 210: sets, changes or clears a reserved pause (at a step or cycle, with a time-out)
    /// on channels of one device.
    /// </summary>
    public sealed class ProtocReserveStop82 : GeneratedMessage<ProtocReserveStop82, ProtocReserveStop82.Builder>
    {
        private int _devType;
        private int _devID;
        private ByteString _guid = ByteString.Empty;
        private readonly PopsicleList<UnitChl64Info> _unitChl = new PopsicleList<UnitChl64Info>();
        private int _unitCount;
        private int _reserveStopOpType;
        private int _reserveStopBufLen;
        private ByteString _reserveStopBuf = ByteString.Empty;

        /// <summary>Device type (a DevType.type value).</summary>
        public int DevType => _devType;

        public int DevID => _devID;

        /// <summary>GUID of the command (16 bytes).</summary>
        public ByteString Guid => _guid;

        public IList<UnitChl64Info> UnitChlList => _unitChl;

        /// <summary>Number of UnitChl entries.</summary>
        public int UnitCount => _unitCount;

        /// <summary>What to do (ReservePause.Action).</summary>
        public int ReserveStopOpType => _reserveStopOpType;

        /// <summary>Length of ReserveStopBuf in bytes.</summary>
        public int ReserveStopBufLen => _reserveStopBufLen;

        /// <summary>The encoded ReservePause.</summary>
        public ByteString ReserveStopBuf => _reserveStopBuf;

        protected override void Fields(FieldWalker w)
        {
            w.Int32(1, ref _devType);
            w.Int32(2, ref _devID);
            w.Bytes(3, ref _guid);
            w.Message(4, _unitChl);
            w.Int32(5, ref _unitCount);
            w.Int32(6, ref _reserveStopOpType);
            w.Int32(7, ref _reserveStopBufLen);
            w.Bytes(8, ref _reserveStopBuf);
        }

        public sealed class Builder : GeneratedBuilder<ProtocReserveStop82, Builder>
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

            /// <summary>GUID of the command (16 bytes).</summary>
            public ByteString Guid
            {
                get { return Peek().Guid; }
                set { Set(3, ref Edit()._guid, value); }
            }

            public Builder AddUnitChl(UnitChl64Info value)
            {
                return Add(Edit()._unitChl, value);
            }

            public int UnitChlCount => Peek()._unitChl.Count;

            /// <summary>Number of UnitChl entries.</summary>
            public int UnitCount
            {
                get { return Peek().UnitCount; }
                set { Set(5, ref Edit()._unitCount, value); }
            }

            /// <summary>What to do (ReservePause.Action).</summary>
            public int ReserveStopOpType
            {
                get { return Peek().ReserveStopOpType; }
                set { Set(6, ref Edit()._reserveStopOpType, value); }
            }

            /// <summary>Length of ReserveStopBuf in bytes.</summary>
            public int ReserveStopBufLen
            {
                get { return Peek().ReserveStopBufLen; }
                set { Set(7, ref Edit()._reserveStopBufLen, value); }
            }

            /// <summary>The encoded ReservePause.</summary>
            public ByteString ReserveStopBuf
            {
                get { return Peek().ReserveStopBuf; }
                set { Set(8, ref Edit()._reserveStopBuf, value); }
            }
        }
    }

    /// <summary>
    /// Reply 32978 to <see cref="ProtocReserveStop82"/>.
    /// </summary>
    public sealed class ProtocReserveStop82Resp : GeneratedMessage<ProtocReserveStop82Resp, ProtocReserveStop82Resp.Builder>
    {
        public sealed class Builder : GeneratedBuilder<ProtocReserveStop82Resp, Builder>
        {
            // The message has no fields to set.
        }
    }
}
