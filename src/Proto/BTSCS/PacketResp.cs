using System.Collections.Generic;
using Common.Nda;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Result codes of the classic protocol's replies.
    /// </summary>
    public static class PacketResp
    {
        /// <summary>
        /// The code that marks a successful reply.
        /// </summary>
        public enum ResultType : uint
        {
            Success = 0
        }

        /// <summary>
        /// Named result codes, so that a reply's result logs by name.
        /// </summary>
        public enum Result : uint
        {
            Success = 0,
            Failed = 1
        }
    }

    /// <summary>
    /// A classic reply that carries the result of its request (0 = success).
    /// </summary>
    public interface IPacketResult
    {
        uint Result { get; }
    }

    /// <summary>
    /// Base of the replies to requests: the request's device and unit, then the result
    /// (<see cref="PacketResp.ResultType.Success"/> = 0), then each reply's own fields.
    /// </summary>
    public abstract class PacketResult : Packet, IPacketResult
    {
        private uint _result;

        protected PacketResult(ushort code)
            : base(code)
        {
        }

        /// <summary>
        /// Result of the request; 0 = success.
        /// </summary>
        public uint Result
        {
            get { return _result; }
            set { _result = value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U32(ref _result);
        }
    }

    /// <summary>
    /// Field walks that <see cref="PacketIO"/> has no call for.
    /// </summary>
    internal static class PacketWalk
    {
        /// <summary>
        /// A byte list behind its ushort count.
        /// </summary>
        public static void ByteList(PacketIO io, List<byte> list)
        {
            byte[] buf = list.ToArray();
            io.Blob(ref buf);
            if (io.IsReading)
            {
                list.Clear();
                list.AddRange(buf);
            }
        }

        /// <summary>
        /// A ushort list behind its ushort count.
        /// </summary>
        public static void U16List(PacketIO io, List<ushort> list)
        {
            ushort n = (ushort)list.Count;
            io.U16(ref n);
            for (int i = 0; i < n; i++)
            {
                ushort value = io.IsReading ? (ushort)0 : list[i];
                io.U16(ref value);
                if (io.IsReading)
                {
                    list.Add(value);
                }
            }
        }

        /// <summary>
        /// A calendar time, eight ushorts.
        /// </summary>
        public static void Time(PacketIO io, ref NdaDefine.SYSTEMTIME t)
        {
            io.U16(ref t.wYear);
            io.U16(ref t.wMonth);
            io.U16(ref t.wDayOfWeek);
            io.U16(ref t.wDay);
            io.U16(ref t.wHour);
            io.U16(ref t.wMinute);
            io.U16(ref t.wSecond);
            io.U16(ref t.wMilliseconds);
        }
    }

    /// <summary>
    /// Codes of the protobuf requests sent as <see cref="PacketProto"/>; each reply's code is
    /// 0x8000 + the request's.
    /// </summary>
    public enum ProtoType : ushort
    {
        ProtocSetStep81 = 196,
        ProtocPLCFormationResult = 203,
        ProtocSetStep82 = 209,
        ProtocReserveStop82 = 210,
        ProtocGetReserveStop82 = 211,
        ProtocSetDevInfo = 224,
        ProtocGetDevInfo = 225,
        ProtocFlushDf = 226,
        ProtocStartConfirm = 227,
        ProtocSetDBC = 230,
        ProtocCali = 231,
        ProtocStart83 = 235,
        ProtocModify83 = 237,
        ProtocHisContinueMap = 238,
        ProtocSetStepGlobal = 240
    }

    /// <summary>
    /// Codes of the protobuf requests the client sends directly.
    /// </summary>
    public static class PacketProtoSend
    {
        /// <summary>
        /// Request codes.
        /// </summary>
        public enum type : ushort
        {
            /// <summary>Versions of the unusual sub units (ProtocXwjVerEx); reply 33000.</summary>
            XwjVerEx = 232
        }
    }

    /// <summary>
    /// Results of a server file-info request.
    /// </summary>
    public static class PacketGetZwjFileInfoResp
    {
        /// <summary>
        /// Result codes; the log-info reply's result is logged by these names.
        /// </summary>
        public enum ResultType : uint
        {
            Success = 0,
            Failed = 1
        }
    }
}
