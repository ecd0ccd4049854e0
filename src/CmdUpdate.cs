using System;
using System.Collections.Generic;
using System.Text;
using BTSCS;
using BTSPLUS;
using Common;
using Google.ProtocolBuffers;

namespace Network
{
    /// <summary>
    /// Splitting of data into the blocks the requests carry.
    /// </summary>
    internal static class CmdBlocks
    {
        /// <summary>
        /// Bytes per block: a classic firmware part, a step part or a Plus file block.
        /// </summary>
        public const int BlockSize = 2048;

        /// <summary>
        /// The data in blocks of size bytes; empty data gives one empty block.
        /// </summary>
        public static List<byte[]> Split(byte[] data, int size)
        {
            List<byte[]> blocks = new List<byte[]>();
            data = data ?? new byte[0];
            for (int offset = 0; offset < data.Length || blocks.Count == 0; offset += size)
            {
                byte[] block = new byte[Math.Min(size, data.Length - offset)];
                Array.Copy(data, offset, block, 0, block.Length);
                blocks.Add(block);
            }
            return blocks;
        }

        /// <summary>
        /// A file as Plus PUT_FILE requests, one per block, numbered from 1.
        /// </summary>
        public static List<NetworkBase.Packet> PutFile(byte devType, ushort devID, TPacketPutFile.Kind kind, byte[] guid,
            List<byte[]> blocks, IEnumerable<uint> chNo, IEnumerable<uint> xwjNo, uint chlType)
        {
            List<NetworkBase.Packet> packets = new List<NetworkBase.Packet>();
            for (int i = 0; i < blocks.Count; i++)
            {
                TPacketPutFile.Builder b = TPacketPutFile.CreateBuilder();
                b.FileType = (uint)kind;
                b.BlockIndex = (uint)(i + 1);
                b.BlockCount = (uint)blocks.Count;
                b.Guid = ByteString.CopyFrom(guid ?? new byte[0]);
                b.Data = ByteString.CopyFrom(blocks[i]);
                if (chNo != null)
                {
                    foreach (uint ch in chNo)
                    {
                        b.ChNoList.Add(ch);
                    }
                }
                if (xwjNo != null)
                {
                    foreach (uint xwj in xwjNo)
                    {
                        b.XwjNoList.Add(xwj);
                    }
                }
                b.ChlType = chlType;
                BTSPLUS.PacketPlus packet = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.PUT_FILE, b.Build());
                packet.DevType = devType;
                packet.DevID = devID;
                packets.Add(packet);
            }
            return packets;
        }
    }

    /// <summary>
    /// Base of the classic firmware upgrades: ListData goes out in parts, one reply each;
    /// PacketIndex parts of PacketCount are answered.
    /// </summary>
    public abstract class CmdUpdate : CmdToSvr
    {
        private readonly CmdType _type;

        protected CmdUpdate(OnLineEx owner, CmdType type)
            : base(owner)
        {
            _type = type;
            ListData = new List<byte>();
        }

        public byte DevType { get; set; }

        public byte DevID { get; set; }

        /// <summary>
        /// The firmware.
        /// </summary>
        public List<byte> ListData { get; private set; }

        /// <summary>
        /// Parts answered so far.
        /// </summary>
        public int PacketIndex { get; private set; }

        public int PacketCount { get; private set; }

        protected abstract PacketUpdate NewPart();

        protected override void AddStages()
        {
            List<byte[]> blocks = CmdBlocks.Split(ListData.ToArray(), CmdBlocks.BlockSize);
            PacketCount = blocks.Count;
            for (int i = 0; i < blocks.Count; i++)
            {
                PacketUpdate part = NewPart();
                part.DevType = DevType;
                part.DevID = DevID;
                part.UpdateCmdType = i == blocks.Count - 1 ? PacketUpdate.type.end : PacketUpdate.type.normal;
                part.PacketIndex = (ushort)i;
                part.PacketCount = (ushort)blocks.Count;
                part.Data = blocks[i];
                AddStage(_type, () => part);
            }
        }

        /// <summary>
        /// Counts the answered part and sends the next one.
        /// </summary>
        public override bool SendNextCmd()
        {
            PacketIndex++;
            return base.SendNextCmd();
        }
    }

    /// <summary>
    /// Upgrades the main unit (request 78, reply 32846).
    /// </summary>
    public class CmdUpdateZwj : CmdUpdate
    {
        public CmdUpdateZwj(OnLineEx owner)
            : base(owner, CmdType.updateZwj)
        {
        }

        protected override PacketUpdate NewPart()
        {
            return new PacketUpdateZwj();
        }
    }

    /// <summary>
    /// Upgrades the sub units of XwjID (request 150, reply 32918).
    /// </summary>
    public class CmdUpdateXwj : CmdUpdate
    {
        public CmdUpdateXwj(OnLineEx owner)
            : base(owner, CmdType.updateXwj)
        {
            XwjID = new List<byte>();
        }

        /// <summary>
        /// Sub units to upgrade, one bit each.
        /// </summary>
        public List<byte> XwjID { get; set; }

        protected override PacketUpdate NewPart()
        {
            PacketUpdateXwj part = new PacketUpdateXwj();
            part.XwjID = XwjID;
            return part;
        }
    }

    /// <summary>
    /// Upgrades sub units of a Plus device: the firmware goes out as PUT_FILE blocks.
    /// </summary>
    public class CmdUpdateXwjPlus : CmdToSvr
    {
        private List<byte[]> _blocks = new List<byte[]>();
        private ChlType.type _chlType;

        public CmdUpdateXwjPlus(OnLineEx owner, byte devType, ushort devID)
            : base(owner)
        {
            DevType = devType;
            DevID = devID;
            ListXwjID = new List<uint>();
        }

        public byte DevType { get; set; }

        public ushort DevID { get; set; }

        public List<uint> ListXwjID { get; private set; }

        /// <summary>
        /// Blocks answered so far.
        /// </summary>
        public int PacketIndex { get; private set; }

        public int PacketCount { get; private set; }

        /// <summary>
        /// Splits the firmware of channel kind t into blocks.
        /// </summary>
        public void SetBuf(byte[] firmware, ChlType.type t)
        {
            _blocks = CmdBlocks.Split(firmware, CmdBlocks.BlockSize);
            _chlType = t;
            PacketCount = _blocks.Count;
        }

        protected override void AddStages()
        {
            AddPacketStages(CmdType.UpdateXwj, CmdBlocks.PutFile(DevType, DevID, TPacketPutFile.Kind.Firmware, null,
                _blocks, null, ListXwjID, (uint)_chlType));
        }

        /// <summary>
        /// Counts the answered block and sends the next one.
        /// </summary>
        public override bool SendNextCmd()
        {
            PacketIndex++;
            return base.SendNextCmd();
        }
    }

    /// <summary>
    /// Hands the whole press-bed configuration (JSON) to a Plus device as PUT_FILE blocks of
    /// the adapter-configuration kind.
    /// </summary>
    public class CmdSendAllPlcConfigJsonPlus : CmdToSvr
    {
        private readonly byte _devType;
        private readonly ushort _devID;
        private readonly string _json;

        public CmdSendAllPlcConfigJsonPlus(OnLineEx owner, byte devType, ushort devID, string json)
            : base(owner)
        {
            _devType = devType;
            _devID = devID;
            _json = json ?? string.Empty;
        }

        protected override void AddStages()
        {
            List<byte[]> blocks = CmdBlocks.Split(Encoding.UTF8.GetBytes(_json), CmdBlocks.BlockSize);
            AddPacketStages(CmdType.SendAdapterConfig, CmdBlocks.PutFile(_devType, _devID, TPacketPutFile.Kind.AdapterConfig, null,
                blocks, null, null, 0));
        }
    }
}
