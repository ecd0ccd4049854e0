using System.Collections.Generic;
using NetworkBase;

namespace BTSCS
{
    /// <summary>
    /// The sound and light alarm flags of one channel.
    /// </summary>
    public class AlarmChl
    {
        private byte _unitID;
        private byte _chlID;
        private byte _alarm;

        public byte UnitID { get { return _unitID; } set { _unitID = value; } }
        public byte ChlID { get { return _chlID; } set { _chlID = value; } }
        /// <summary>Alarm flags, one bit per alarm; 0 = no alarm.</summary>
        public byte Alarm { get { return _alarm; } set { _alarm = value; } }

        /// <summary>
        /// Clears every alarm flag, so that writing the entry back silences the channel.
        /// </summary>
        public void FreeAlarm()
        {
            _alarm = 0;
        }

        public void Fields(PacketIO io)
        {
            io.U8(ref _unitID);
            io.U8(ref _chlID);
            io.U8(ref _alarm);
        }
    }

    /// <summary>
    /// A channel of a parallel group.
    /// </summary>
    public class UnitChl
    {
        private byte _unitID;
        private byte _chlID;

        public byte UnitID { get { return _unitID; } set { _unitID = value; } }
        public byte ChlID { get { return _chlID; } set { _chlID = value; } }

        public void Fields(PacketIO io)
        {
            io.U8(ref _unitID);
            io.U8(ref _chlID);
        }
    }

    /// <summary>
    /// Request 119: the alarm flags of a device's channels.
    /// </summary>
    public class PacketGetAlarm : Packet
    {
        public PacketGetAlarm()
            : base(119)
        {
        }
    }

    /// <summary>
    /// Reply 32887 to <see cref="PacketGetAlarm"/>.
    /// </summary>
    public class PacketGetAlarmResp : PacketResult
    {
        private List<AlarmChl> _listChl = new List<AlarmChl>();

        public PacketGetAlarmResp()
            : base(0x8000 + 119)
        {
        }

        /// <summary>The channels with their flags.</summary>
        public List<AlarmChl> ListChl { get { return _listChl; } set { _listChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listChl, () => new AlarmChl(), (w, a) => a.Fields(w));
        }
    }

    /// <summary>
    /// Request 120: writes the alarm flags of these channels.
    /// </summary>
    public class PacketSetAlarm : Packet
    {
        private List<AlarmChl> _listChl = new List<AlarmChl>();

        public PacketSetAlarm()
            : base(120)
        {
        }

        /// <summary>The channels with their flags.</summary>
        public List<AlarmChl> ListChl { get { return _listChl; } set { _listChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listChl, () => new AlarmChl(), (w, a) => a.Fields(w));
        }
    }

    /// <summary>
    /// Reply 32888 to <see cref="PacketSetAlarm"/>.
    /// </summary>
    public class PacketSetAlarmResp : PacketResult
    {
        public PacketSetAlarmResp()
            : base(0x8000 + 120)
        {
        }
    }

    /// <summary>
    /// Request 137: the parallel groups stored for a device.
    /// </summary>
    public class PacketGetParal : Packet
    {
        public PacketGetParal()
            : base(137)
        {
        }
    }

    /// <summary>
    /// Reply 32905 to <see cref="PacketGetParal"/>: the channels of every group; the channels
    /// of one group share InsetTime, and the first of them is the main channel.
    /// </summary>
    public class PacketGetParalResp : PacketResult
    {
        private List<ParalUnitChl> _listParalChl = new List<ParalUnitChl>();

        public PacketGetParalResp()
            : base(0x8000 + 137)
        {
        }

        public List<ParalUnitChl> ListParalChl { get { return _listParalChl; } set { _listParalChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listParalChl, () => new ParalUnitChl(), (w, p) => p.Fields(w));
        }

        /// <summary>
        /// A channel and the time its group was stored.
        /// </summary>
        public class ParalUnitChl
        {
            private uint _insetTime;
            private byte _unitID;
            private byte _chlID;

            /// <summary>When the group was stored; the same for every channel of a group.</summary>
            public uint InsetTime { get { return _insetTime; } set { _insetTime = value; } }
            public byte UnitID { get { return _unitID; } set { _unitID = value; } }
            public byte ChlID { get { return _chlID; } set { _chlID = value; } }

            public void Fields(PacketIO io)
            {
                io.U32(ref _insetTime);
                io.U8(ref _unitID);
                io.U8(ref _chlID);
            }
        }
    }

    /// <summary>
    /// Base of the requests that carry the channels of one parallel group, the main one first.
    /// </summary>
    public abstract class PacketParalList : Packet
    {
        private List<UnitChl> _listParalChl = new List<UnitChl>();

        protected PacketParalList(ushort code)
            : base(code)
        {
        }

        /// <summary>The channels, the main one first.</summary>
        public List<UnitChl> ListParalChl { get { return _listParalChl; } set { _listParalChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listParalChl, () => new UnitChl(), (w, u) => u.Fields(w));
        }
    }

    /// <summary>
    /// Base of the replies that carry the channels of one parallel group, the main one first.
    /// </summary>
    public abstract class PacketParalListResp : PacketResult
    {
        private List<UnitChl> _listParalChl = new List<UnitChl>();

        protected PacketParalListResp(ushort code)
            : base(code)
        {
        }

        /// <summary>The channels, the main one first.</summary>
        public List<UnitChl> ListParalChl { get { return _listParalChl; } set { _listParalChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Items(_listParalChl, () => new UnitChl(), (w, u) => u.Fields(w));
        }
    }

    /// <summary>
    /// Request 134: stores a parallel group in the server's database (the units are not told).
    /// </summary>
    public class PacketSetParalDB : PacketParalList
    {
        private byte _paralMainUnit;
        private byte _paralMainChl;

        public PacketSetParalDB()
            : base(134)
        {
        }

        public byte ParalMainUnit { get { return _paralMainUnit; } set { _paralMainUnit = value; } }
        public byte ParalMainChl { get { return _paralMainChl; } set { _paralMainChl = value; } }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.U8(ref _paralMainUnit);
            io.U8(ref _paralMainChl);
        }
    }

    /// <summary>
    /// Reply 32902 to <see cref="PacketSetParalDB"/>: the group as stored.
    /// </summary>
    public class PacketSetParalDBResp : PacketParalListResp
    {
        public PacketSetParalDBResp()
            : base(0x8000 + 134)
        {
        }
    }

    /// <summary>
    /// Request 136: deletes a parallel group.
    /// </summary>
    public class PacketDelParal : PacketParalList
    {
        public PacketDelParal()
            : base(136)
        {
        }
    }

    /// <summary>
    /// Reply 32904 to <see cref="PacketDelParal"/>: the channels no longer in a group.
    /// </summary>
    public class PacketDelParalResp : PacketParalListResp
    {
        public PacketDelParalResp()
            : base(0x8000 + 136)
        {
        }
    }

    /// <summary>
    /// Reply 32903 to sending a parallel group to the units (request 135).
    /// </summary>
    public class PacketSetParalResp : PacketResult
    {
        public PacketSetParalResp()
            : base(0x8000 + 135)
        {
        }
    }
}
