using System;
using System.Collections.Generic;
using System.Linq;
using BTSPLUS;
using Common;
using Google.ProtocolBuffers;

namespace Network
{
    /// <summary>
    /// Start of a test on a Plus device, and the base of the Plus commands that send a step
    /// file. SetCmds builds the stages: the start info (answered in Recover), the step file and
    /// the DBC file as PUT_FILE blocks (SendStep; the step file is left out when the start-info
    /// reply says the device holds it), the start and its confirmation (Recover).
    /// </summary>
    public class CmdStart85 : CmdToSvr
    {
        public CmdStart85(OnLineEx owner, byte devType, ushort devID)
            : base(owner)
        {
            DevType = devType;
            DevID = devID;
            ListBarcode = new List<BarcodeDefine>();
            StartInfo = TPacketStartInfo.DefaultInstance;
        }

        public byte DevType { get; set; }

        public ushort DevID { get; set; }

        /// <summary>
        /// The test's GUID, 16 bytes; SetCmds makes one when none is set.
        /// </summary>
        public byte[] Guid { get; set; }

        public Step Step { get; set; }

        public StepStartXmlInfo XmlInfo { get; set; }


        public List<BarcodeDefine> ListBarcode { get; set; }

        public SysConfigParam sysConfig { get; set; }

        public TPacketStartInfo StartInfo { get; set; }

        /// <summary>
        /// True when the start-info reply said the device already holds the step file.
        /// </summary>
        public bool IsStepExistInZwj { get; set; }

        /// <summary>
        /// Test ID the start reply gave; the confirmation carries it.
        /// </summary>
        public uint ConfirmTestID { get; set; }

        public void SetCmds()
        {
            if (Guid == null)
            {
                Guid = System.Guid.NewGuid().ToByteArray();
            }
            RebuildStages();
        }

        protected PacketPlus PlusPacket(Cmd.CmdPlus code, ProtoInterface proto)
        {
            PacketPlus packet = new PacketPlus((ushort)code, proto);
            packet.DevType = DevType;
            packet.DevID = DevID;
            return packet;
        }

        protected IEnumerable<uint> StartChNos()
        {
            return StartInfo.ChAndStepList.SelectMany(p => p.ChsList).Select(p => p.ChNo);
        }

        /// <summary>
        /// Adds the step file and, when the steps read DBCs, the DBC file, for the channels
        /// chNo; skip says at send time whether the step file is left out. When the steps cannot
        /// be encoded, EncodeStepFailed goes to the parent and false comes back: the command then
        /// adds no stage at all.
        /// </summary>
        protected bool AddStepFileStages(CmdType type, IEnumerable<uint> chNo, Func<bool> skip)
        {
            List<NetworkBase.Packet> stepFile;
            List<NetworkBase.Packet> dbcFile;
            try
            {
                byte[] stream = StepCoder.EncodeDef(Step, null).Concat(StepCoder.EncodeItems(Step)).ToArray();
                stepFile = CmdBlocks.PutFile(DevType, DevID, TPacketPutFile.Kind.Step, Guid,
                    CmdBlocks.Split(stream, CmdBlocks.BlockSize), chNo, null, 0);
                dbcFile = Step.ListDbc.Count == 0 ? new List<NetworkBase.Packet>() : CmdBlocks.PutFile(DevType, DevID, TPacketPutFile.Kind.Dbc, Guid,
                    CmdBlocks.Split(StepCoder.EncodeDbc(Step.ListDbc), CmdBlocks.BlockSize), chNo, null, 0);
            }
            catch (Exception ex)
            {
                Owner.LogErr(string.Format("Device {0}-{1}: {2}", DevType, DevID, ex.Message));
                Owner.SendMsgToParent(NetEvent.type.EncodeStepFailed, DevType, DevID, 0, ex.Message);
                return false;
            }
            foreach (NetworkBase.Packet block in stepFile)
            {
                NetworkBase.Packet one = block;
                AddStage(type, () => skip() ? null : one);
            }
            AddPacketStages(type, dbcFile);
            return true;
        }

        protected NetworkBase.Packet ResumePacket(uint chNo)
        {
            TPacketResume.Builder b = TPacketResume.CreateBuilder();
            b.ChNoList.Add(chNo);
            return PlusPacket(Cmd.CmdPlus.CTNUE, b.Build());
        }

        protected override void AddStages()
        {
            AddStage(CmdType.Recover, () => PlusPacket(Cmd.CmdPlus.START_INFO, StartInfo));
            if (!AddStepFileStages(CmdType.SendStep, StartChNos(), () => IsStepExistInZwj))
            {
                // Nothing of the start goes out without its steps.
                RemoveStages();
                return;
            }
            AddStage(CmdType.Recover, () =>
            {
                TPacketStart.Builder b = TPacketStart.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid);
                foreach (uint ch in StartChNos())
                {
                    b.ChNoList.Add(ch);
                }
                return PlusPacket(Cmd.CmdPlus.START, b.Build());
            });
            AddStage(CmdType.Recover, () =>
            {
                TPacketStartConfirm.Builder b = TPacketStartConfirm.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid);
                b.TestId = ConfirmTestID;
                return PlusPacket(Cmd.CmdPlus.START_CONFIRM, b.Build());
            });
        }
    }

    /// <summary>
    /// Step reset of a channel of a Plus device: the new step file, the reset and the channel's
    /// resume, all answered in ResetStep85 (模块隔离).
    /// </summary>
    public class CmdResetStep85 : CmdStart85
    {
        public CmdResetStep85(OnLineEx owner, byte devType, ushort devID)
            : base(owner, devType, devID)
        {
        }

        public uint ChlID { get; set; }

        protected override void AddStages()
        {
            if (!AddStepFileStages(CmdType.ResetStep85, new[] { ChlID }, () => false))
            {
                return;
            }
            AddStage(CmdType.ResetStep85, () =>
            {
                TPacketStepReset.Builder b = TPacketStepReset.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid);
                b.ChNo = ChlID;
                b.StartStepID = Step.StartStepID;
                return PlusPacket(Cmd.CmdPlus.RESET_STEP, b.Build());
            });
            AddStage(CmdType.模块隔离, () => ResumePacket(ChlID));
        }
    }

    /// <summary>
    /// History continue on a channel of a Plus device: the flag clear when asked for
    /// (ClearStepFlag), the step file and the ES file (SendStep), the history (TF_CTNUE,
    /// answered in HisContinue) and the channel's resume (历史接续).
    /// </summary>
    public class CmdHisContinue : CmdStart85
    {
        private bool _clearFlag;

        public CmdHisContinue(OnLineEx owner, byte devType, ushort devID)
            : base(owner, devType, devID)
        {
        }

        /// <summary>
        /// State of the channel after the continue.
        /// </summary>
        public TResumType ContinueType { get; set; }

        public BackupParam BackupTask { get; set; }

        public uint ChlID { get; set; }

        public Channel HisContinueChl { get; set; }

        public uint HisContinueTestID { get; set; }

        public byte[] EsBuf { get; set; }

        public TProtoOneDf.Builder LastDf { get; set; }

        public uint TestID { get; set; }

        /// <summary>
        /// The channel's flags are cleared before the continue.
        /// </summary>
        public void SetClearFlag()
        {
            _clearFlag = true;
        }

        protected override void AddStages()
        {
            if (_clearFlag)
            {
                AddStage(CmdType.ClearStepFlag, () =>
                {
                    TPacketClear.Builder b = TPacketClear.CreateBuilder();
                    b.ChNoList.Add(ChlID);
                    return PlusPacket(Cmd.CmdPlus.CLEAR, b.Build());
                });
            }
            if (!AddStepFileStages(CmdType.SendStep, new[] { ChlID }, () => false))
            {
                RemoveStages();
                return;
            }
            if (EsBuf != null && EsBuf.Length > 0)
            {
                AddPacketStages(CmdType.SendStep, CmdBlocks.PutFile(DevType, DevID, TPacketPutFile.Kind.EsFile, Guid,
                    CmdBlocks.Split(EsBuf, CmdBlocks.BlockSize), new[] { ChlID }, null, 0));
            }
            AddStage(CmdType.HisContinue, () =>
            {
                TPacketESFileInfo.Builder b = TPacketESFileInfo.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid);
                b.ChNo = ChlID;
                if (HisContinueChl != null)
                {
                    b.HisDevType = (uint)HisContinueChl.DevType;
                    b.HisDevID = HisContinueChl.DevID;
                    b.HisChNo = (uint)HisContinueChl.ChlID;
                }
                b.HisTestID = HisContinueTestID;
                b.TestID = TestID;
                b.ResumType = ContinueType;
                if (LastDf != null)
                {
                    b.LastDf = LastDf.Build();
                }
                return PlusPacket(Cmd.CmdPlus.TF_CTNUE, b.Build());
            });
            AddStage(CmdType.历史接续, () => ResumePacket(ChlID));
        }
    }

    /// <summary>
    /// Move of a running test to a channel of an upgraded Plus device: the step file for the
    /// target, the move and the target's resume, all answered in UpgradeMove (模块升级).
    /// </summary>
    public class CmdUpgradeMovePlus : CmdStart85
    {
        public CmdUpgradeMovePlus(OnLineEx owner, Channel from, Channel to, byte devType, ushort devID)
            : base(owner, devType, devID)
        {
            MoveFromChl = from;
            MoveToChl = to;
        }

        public Channel MoveFromChl { get; set; }

        public Channel MoveToChl { get; set; }

        /// <summary>
        /// The caller's index of the channel pair.
        /// </summary>
        public int ChlIndex { get; set; }

        protected override void AddStages()
        {
            if (!AddStepFileStages(CmdType.UpgradeMove, new[] { (uint)MoveToChl.ChlID }, () => false))
            {
                return;
            }
            AddStage(CmdType.UpgradeMove, () =>
            {
                TPacketMove.Builder b = TPacketMove.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid);
                b.FromDevType = (uint)MoveFromChl.DevType;
                b.FromDevID = MoveFromChl.DevID;
                b.FromChNo = (uint)MoveFromChl.ChlID;
                b.ToChNo = (uint)MoveToChl.ChlID;
                return PlusPacket(Cmd.CmdPlus.MOVE, b.Build());
            });
            AddStage(CmdType.模块升级, () => ResumePacket((uint)MoveToChl.ChlID));
        }
    }

    /// <summary>
    /// Move of a running test to another channel of a Plus device: the source stops and the
    /// target resumes (模块接续), between them the move (FormatEs) and a new read of the
    /// device's info, after which the caller sets MoveToChl again (CopyMove).
    /// </summary>
    public class CmdMovePlus : CmdToSvr
    {
        private readonly byte _devType;
        private readonly ushort _devID;

        public CmdMovePlus(OnLineEx owner, Channel from, Channel to, byte devType, ushort devID)
            : base(owner)
        {
            MoveFromChl = from;
            MoveToChl = to;
            _devType = devType;
            _devID = devID;
        }

        public Channel MoveFromChl { get; set; }

        public Channel MoveToChl { get; set; }

        /// <summary>
        /// The move's GUID, 16 bytes.
        /// </summary>
        public byte[] Guid { get; set; }

        public bool IsMoveAux { get; set; }

        public StepStartXmlInfo XmlInfo { get; set; }

        public SysConfigParam sysConfig { get; set; }

        private PacketPlus PlusPacket(Cmd.CmdPlus code, ProtoInterface proto)
        {
            PacketPlus packet = new PacketPlus((ushort)code, proto);
            packet.DevType = _devType;
            packet.DevID = _devID;
            return packet;
        }

        protected override void AddStages()
        {
            AddStage(CmdType.模块接续, () =>
            {
                TPacketStop.Builder b = TPacketStop.CreateBuilder();
                b.ChNoList.Add((uint)MoveFromChl.ChlID);
                return PlusPacket(Cmd.CmdPlus.STOP, b.Build());
            });
            AddStage(CmdType.FormatEs, () =>
            {
                TPacketMove.Builder b = TPacketMove.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid ?? new byte[0]);
                b.FromDevType = (uint)MoveFromChl.DevType;
                b.FromDevID = MoveFromChl.DevID;
                b.FromChNo = (uint)MoveFromChl.ChlID;
                b.ToChNo = (uint)MoveToChl.ChlID;
                b.IsMoveAux = IsMoveAux;
                return PlusPacket(Cmd.CmdPlus.MOVE, b.Build());
            });
            AddStage(CmdType.CopyMove, () => PlusPacket(Cmd.CmdPlus.GET_DEVICE_INFO, TPacketGetDeviceInfo.DefaultInstance));
            AddStage(CmdType.模块接续, () =>
            {
                TPacketResume.Builder b = TPacketResume.CreateBuilder();
                b.ChNoList.Add((uint)MoveToChl.ChlID);
                return PlusPacket(Cmd.CmdPlus.CTNUE, b.Build());
            });
        }
    }

    /// <summary>
    /// What a stop of the DBC and BMS frames stops.
    /// </summary>
    public static class CmdSendDBC
    {
        public enum StopType : uint
        {
            Dbc = 1,
            Bms = 2,
            All = 3,
        }
    }

    /// <summary>
    /// DBC and BMS frames the channels of a Plus device send to their batteries, or the stop
    /// of them (request DBC, answered as CmdType 27).
    /// </summary>
    public class CmdSendDBCPlus : CmdToSvr
    {
        private readonly PacketPlus _cmd;

        public CmdSendDBCPlus(OnLineEx owner, List<Channel> listChl, List<DBC> listDbc, SMBUS smbus, string svrIP, byte devType, ushort devID)
            : base(owner)
        {
            TPacketSetDbc.Builder b = Channels(listChl);
            b.DbcBuf = ByteString.CopyFrom(StepCoder.EncodeDbc(listDbc ?? new List<DBC>()));
            b.HasSmbus = smbus != null;
            b.SvrIP = svrIP ?? string.Empty;
            _cmd = NewPacket(b, devType, devID);
        }

        public CmdSendDBCPlus(OnLineEx owner, List<Channel> listChl, CmdSendDBC.StopType t, byte devType, ushort devID)
            : base(owner)
        {
            TPacketSetDbc.Builder b = Channels(listChl);
            b.StopType = (uint)t;
            _cmd = NewPacket(b, devType, devID);
        }

        private static TPacketSetDbc.Builder Channels(List<Channel> listChl)
        {
            TPacketSetDbc.Builder b = TPacketSetDbc.CreateBuilder();
            foreach (Channel chl in listChl)
            {
                b.ChNoList.Add((uint)chl.ChlID);
            }
            return b;
        }

        private static PacketPlus NewPacket(TPacketSetDbc.Builder b, byte devType, ushort devID)
        {
            PacketPlus packet = new PacketPlus((ushort)Cmd.CmdPlus.DBC, b.Build());
            packet.DevType = devType;
            packet.DevID = devID;
            return packet;
        }

        protected override void AddStages()
        {
            AddStage(CmdType.SetDbcPlus, () => _cmd);
        }
    }

    /// <summary>
    /// Search for the IDs of the batteries' BMS on channels of a Plus device (request
    /// SEARCH_BMS, answered in SEARCH_BMSID); a queued command despite its name.
    /// </summary>
    public class PacketSearchBmsId : CmdToSvr
    {
        private readonly PacketPlus _cmd;

        public PacketSearchBmsId(OnLineEx owner, List<Channel> listChl, List<SearchBmsID> listItem, byte devType, ushort devID)
            : base(owner)
        {
            TPacketBmsSearch.Builder b = TPacketBmsSearch.CreateBuilder();
            foreach (Channel chl in listChl)
            {
                b.ChNoList.Add((uint)chl.ChlID);
            }
            b.ItemCount = (uint)(listItem == null ? 0 : listItem.Count);
            _cmd = new PacketPlus((ushort)Cmd.CmdPlus.SEARCH_BMS, b.Build());
            _cmd.DevType = devType;
            _cmd.DevID = devID;
        }

        protected override void AddStages()
        {
            AddStage(CmdType.SEARCH_BMSID, () => _cmd);
        }
    }

    /// <summary>
    /// The reply to a BMS ID search, as the parent gets it with SearchBmsIdSuccess.
    /// </summary>
    public class PacketSearchBmsIdResp
    {
        public PacketSearchBmsIdResp(DevType.type devType, ushort devID, byte unitID)
        {
            DeviceType = devType;
            DevID = devID;
            UnitID = unitID;
        }

        public DevType.type DeviceType { get; private set; }

        public ushort DevID { get; private set; }

        public byte UnitID { get; private set; }

        public uint SearchType { get; private set; }

        /// <summary>
        /// Takes the reply's message; false when there is none.
        /// </summary>
        public bool DecodeProbuf(TRespGetBmsSearch proto)
        {
            if (proto == null)
            {
                return false;
            }
            SearchType = proto.SearchType;
            return true;
        }
    }
}
