using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// Request 116: the user groups and users of the server.
    /// </summary>
    public class PacketGetPopedom : Packet
    {
        public PacketGetPopedom()
            : base(116)
        {
        }
    }

    /// <summary>
    /// Reply 32884 to <see cref="PacketGetPopedom"/>, in fragments: each carries a part of the
    /// data in DataBuf, and the last one has EndFlag <see cref="endFlag.MaxOnePacket"/>. The
    /// joined data is the group list then the user list (see <see cref="EncodeBuf"/>).
    /// </summary>
    public class PacketGetPopedomResp : PacketResult
    {
        private byte _endFlag;
        private byte[] _dataBuf = new byte[0];

        public PacketGetPopedomResp()
            : base(0x8000 + 116)
        {
        }

        /// <summary>Whether more fragments follow.</summary>
        public endFlag EndFlag { get { return (endFlag)_endFlag; } set { _endFlag = (byte)value; } }
        /// <summary>This fragment's part of the data.</summary>
        public byte[] DataBuf { get { return _dataBuf; } set { _dataBuf = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _endFlag);
            io.Rest(ref _dataBuf);
        }

        /// <summary>
        /// Reads the joined data of all fragments into the two lists.
        /// </summary>
        public static void DecodeBuf(byte[] buf, ref List<UGroupInfo> listGroup, ref List<UserInfo> listUser)
        {
            WalkBuf(new PacketIO(buf, buf.Length), listGroup, listUser);
        }

        /// <summary>
        /// The data of the two lists, as <see cref="DecodeBuf"/> reads it; also the data of a
        /// <see cref="PacketSetPopedom"/>.
        /// </summary>
        public static byte[] EncodeBuf(List<UGroupInfo> listGroup, List<UserInfo> listUser)
        {
            PacketIO io = new PacketIO();
            WalkBuf(io, listGroup, listUser);
            return io.ToArray();
        }

        private static void WalkBuf(PacketIO io, List<UGroupInfo> listGroup, List<UserInfo> listUser)
        {
            io.Items(listGroup, () => new UGroupInfo(), (w, g) => g.Fields(w));
            io.Items(listUser, () => new UserInfo(), (w, u) => u.Fields(w));
        }

        /// <summary>
        /// Fragment flags.
        /// </summary>
        public enum endFlag : byte
        {
            /// <summary>More fragments follow.</summary>
            MorePacket = 0,
            /// <summary>The last fragment.</summary>
            MaxOnePacket = 1
        }

        /// <summary>
        /// A user group.
        /// </summary>
        public class UGroupInfo
        {
            private bool _isAdmin;
            private byte[] _userGroup = new byte[0];

            /// <summary>True for the administrators' group.</summary>
            public bool IsAdmin { get { return _isAdmin; } set { _isAdmin = value; } }
            /// <summary>Name of the group, UTF-8.</summary>
            public byte[] UserGroup { get { return _userGroup; } set { _userGroup = value; } }

            public void Fields(PacketIO io)
            {
                io.Bool(ref _isAdmin);
                io.Blob(ref _userGroup);
            }
        }

        public class UserInfo
        {
            private byte[] _user = new byte[0];
            private byte[] _pwd = new byte[0];
            private byte[] _userGroup = new byte[0];

            /// <summary>User name, UTF-8.</summary>
            public byte[] User { get { return _user; } set { _user = value; } }
            /// <summary>Password, UTF-8.</summary>
            public byte[] Pwd { get { return _pwd; } set { _pwd = value; } }
            /// <summary>Name of the user's group, UTF-8.</summary>
            public byte[] UserGroup { get { return _userGroup; } set { _userGroup = value; } }
            /// <summary>User name as text.</summary>
            public string UserStr { get { return Common.StrChg.ByteToStr(_user); } }

            public void Fields(PacketIO io)
            {
                io.Blob(ref _user);
                io.Blob(ref _pwd);
                io.Blob(ref _userGroup);
            }
        }
    }

    /// <summary>
    /// Request 115: replaces the user groups and users; DataBuf is
    /// <see cref="PacketGetPopedomResp.EncodeBuf"/> of the new lists.
    /// </summary>
    public class PacketSetPopedom : Packet
    {
        private byte[] _dataBuf = new byte[0];

        public PacketSetPopedom()
            : base(115)
        {
        }

        /// <summary>The groups and users.</summary>
        public byte[] DataBuf { get { return _dataBuf; } set { _dataBuf = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Rest(ref _dataBuf);
        }
    }

    /// <summary>
    /// Reply 32883 to <see cref="PacketSetPopedom"/>.
    /// </summary>
    public class PacketSetPopedomResp : PacketResult
    {
        public PacketSetPopedomResp()
            : base(0x8000 + 115)
        {
        }
    }
}
