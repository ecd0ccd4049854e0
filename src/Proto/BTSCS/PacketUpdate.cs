using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Base of the firmware upgrade requests: the firmware travels in numbered parts, the last
    /// one marked <see cref="type.end"/>.
    /// </summary>
    public abstract class PacketUpdate : Packet
    {
        private byte _updateCmdType;
        private ushort _packetIndex;
        private ushort _packetCount;
        private byte[] _data = new byte[0];

        protected PacketUpdate(ushort code)
            : base(code)
        {
        }

        /// <summary>Whether this is the last part.</summary>
        public type UpdateCmdType { get { return (type)_updateCmdType; } set { _updateCmdType = (byte)value; } }
        /// <summary>Number of this part, from 0.</summary>
        public ushort PacketIndex { get { return _packetIndex; } set { _packetIndex = value; } }
        public ushort PacketCount { get { return _packetCount; } set { _packetCount = value; } }
        /// <summary>This part of the firmware.</summary>
        public byte[] Data { get { return _data; } set { _data = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _updateCmdType);
            io.U16(ref _packetIndex);
            io.U16(ref _packetCount);
            io.Blob(ref _data);
        }

        /// <summary>
        /// Kinds of part.
        /// </summary>
        public enum type : byte
        {
            /// <summary>A part with more to follow.</summary>
            normal = 0,
            /// <summary>The last part.</summary>
            end = 1
        }
    }

    /// <summary>
    /// Base of the replies to one part of a firmware upgrade.
    /// </summary>
    public abstract class PacketUpdateResp : PacketResult
    {
        private byte _updateCmdType;

        protected PacketUpdateResp(ushort code)
            : base(code)
        {
        }

        /// <summary>Kind of the part answered.</summary>
        public PacketUpdate.type UpdateCmdType
        {
            get { return (PacketUpdate.type)_updateCmdType; }
            set { _updateCmdType = (byte)value; }
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _updateCmdType);
        }
    }

    /// <summary>
    /// Request 78: one part of the main unit's firmware.
    /// </summary>
    public class PacketUpdateZwj : PacketUpdate
    {
        public PacketUpdateZwj()
            : base(78)
        {
        }
    }

    /// <summary>
    /// Reply 32846 to <see cref="PacketUpdateZwj"/>.
    /// </summary>
    public class PacketUpdateZwjResp : PacketUpdateResp
    {
        public PacketUpdateZwjResp()
            : base(0x8000 + 78)
        {
        }
    }

    /// <summary>
    /// Request 150: one part of the firmware of the sub units in XwjID.
    /// </summary>
    public class PacketUpdateXwj : PacketUpdate
    {
        private List<byte> _xwjID = new List<byte>();

        public PacketUpdateXwj()
            : base(150)
        {
        }

        /// <summary>The sub units to upgrade.</summary>
        public List<byte> XwjID { get { return _xwjID; } set { _xwjID = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            PacketWalk.ByteList(io, _xwjID);
        }
    }

    /// <summary>
    /// Reply 32918 to <see cref="PacketUpdateXwj"/>.
    /// </summary>
    public class PacketUpdateXwjResp : PacketUpdateResp
    {
        public PacketUpdateXwjResp()
            : base(0x8000 + 150)
        {
        }
    }

    /// <summary>
    /// Push 32960: progress of a sub-unit upgrade.
    /// </summary>
    public class PacketUpdateXwjProgressResp : Packet
    {
        private byte _xwjCount;
        private byte _currXwjIndex;
        private byte _progress;

        public PacketUpdateXwjProgressResp()
            : base(32960)
        {
        }

        /// <summary>Number of sub units being upgraded.</summary>
        public byte XwjCount { get { return _xwjCount; } set { _xwjCount = value; } }
        /// <summary>Index of the sub unit being written.</summary>
        public byte CurrXwjIndex { get { return _currXwjIndex; } set { _currXwjIndex = value; } }
        /// <summary>Its progress in percent.</summary>
        public byte Progress { get { return _progress; } set { _progress = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _xwjCount);
            io.U8(ref _currXwjIndex);
            io.U8(ref _progress);
        }
    }
}
