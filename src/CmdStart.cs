using System;
using System.Collections.Generic;
using System.Linq;
using BTSCS;
using Common;
using Common.Ndc;
using Google.ProtocolBuffers;
using NetworkBase;
using StartChl = BTSCS.PacketSendStep80.StartChl;

namespace Network
{
    internal static class StepCoder
    {
        /// <summary>
        /// The settings of the whole program: start step, number of steps, serial number, and
        /// the global protection when dev is of the 82 series or later. Throws with the reason
        /// when the program cannot be encoded.
        /// </summary>
        public static byte[] EncodeDef(Step step, Device dev)
        {
            if (step == null || step.ListStep.Count == 0)
            {
                throw new InvalidOperationException("The step program has no steps");
            }
            if (step.StartStepID != 0 && !step.ListStep.Exists(p => p.StepID == step.StartStepID))
            {
                throw new InvalidOperationException(string.Format("Start step {0} is not in the step program", step.StartStepID));
            }
            List<byte> prt = new List<byte>();
            if (step.GlobalPrt != null && dev != null && (int)dev.DevType >= 24)
            {
                step.GlobalPrt.Encode(prt, dev);
            }
            return EncodedBlock.Write(io =>
            {
                ushort startStepID = step.StartStepID;
                ushort count = (ushort)step.ListStep.Count;
                string sn = step.SN ?? string.Empty;
                byte[] prtBuf = prt.ToArray();
                io.U16(ref startStepID);
                io.U16(ref count);
                io.Text(ref sn);
                io.Blob(ref prtBuf);
            });
        }

        /// <summary>
        /// The steps, each an encoded block after its conditions were encoded
        /// (StepItem.EncodeCnd).
        /// </summary>
        public static byte[] EncodeItems(Step step)
        {
            List<byte> buf = new List<byte>();
            foreach (StepItem item in step.ListStep)
            {
                item.EncodeCnd();
                buf.AddRange(EncodedBlock.Write(item.Fields));
            }
            return buf.ToArray();
        }

        /// <summary>
        /// The DBCs the steps read, as one block.
        /// </summary>
        public static byte[] EncodeDbc(List<DBC> listDbc)
        {
            return EncodedBlock.Write(io =>
            {
                ushort count = (ushort)listDbc.Count;
                io.U16(ref count);
                foreach (DBC dbc in listDbc)
                {
                    byte busType = (byte)dbc.BusType;
                    uint busIndex = dbc.RealBusIndex;
                    byte msgChl = dbc.MsgChl;
                    int samplingIndex = dbc.SamplingIndex;
                    io.U8(ref busType);
                    io.U32(ref busIndex);
                    io.U8(ref msgChl);
                    io.I32(ref samplingIndex);
                    ushort signals = (ushort)dbc.ListSignal.Count;
                    io.U16(ref signals);
                    foreach (DbcSignal signal in dbc.ListSignal)
                    {
                        int customVarID = signal.CustomVarID;
                        io.I32(ref customVarID);
                    }
                }
            });
        }

        /// <summary>
        /// The channel's bit in its unit's channel mask.
        /// </summary>
        public static ulong ChlMask(int chlID)
        {
            return chlID > 0 && chlID <= 64 ? 1UL << (chlID - 1) : 0;
        }
    }

    /// <summary>
    /// Start of a test on channels of a 76-series unit, and the base of every classic command
    /// that sends steps. The stages, all answered in lowStartStep: barcodes (SetBarcodeCmd),
    /// channel map, the steps in parts (SetStep), the test's GUID file, the start.
    /// </summary>
    public class CmdStart76 : CmdToSvr
    {
        private sealed class StepGroup
        {
            public List<StartChl> Chls;
            public byte[] Items;
        }

        private readonly List<StepGroup> _stepGroups = new List<StepGroup>();
        private byte[] _stepDef;
        private byte[] _dbcBuf = new byte[0];
        private Device _dev;
        private PacketSendBarcode _barcodeCmd;

        public CmdStart76(OnLineEx owner)
            : base(owner)
        {
            ListBarcode = new List<BarcodeDefine>();
            ListChl = new List<Channel>();
            ListParalChl = new List<List<Channel>>();
            ListMap = new List<PacketSendChlMap70.ChlMap>();
            ListStartChl = new List<StartChl>();
            ListTempBoxMap = new List<List<TempBoxMapItem>>();
            ListWaterMap = new List<TempBoxMapItem>();
            ListPressureMap = new List<TempBoxMapItem>();
            ListTempModeMap = new List<TempBoxMapItem>();
            ListHeightGuageMap = new List<TempBoxMapItem>();
        }

        public byte DevType { get; set; }

        public byte DevID { get; set; }

        public byte UnitID { get; set; }

        /// <summary>
        /// Channel mask of the unit (bit n-1 = channel n); 0 when ListStartChl names the channels.
        /// </summary>
        public ulong ChannelID { get; set; }

        /// <summary>
        /// The test's GUID, 16 bytes.
        /// </summary>
        public byte[] Guid { get; set; }

        /// <summary>
        /// Current range of the channels, A.
        /// </summary>
        public float CurrRange { get; set; }

        public string StepFileName { get; set; }

        public string TestName { get; set; }

        public string SN { get; set; }

        /// <summary>
        /// The step program (SetStep, or the first channel's in SetStepDefSetting).
        /// </summary>
        public Step Step { get; set; }


        public StepStartXmlInfo XmlInfo { get; set; }

        public SysConfigParam sysConfig { get; set; }

        /// <summary>
        /// Why the steps could not be encoded.
        /// </summary>
        public string ErrCode { get; set; }

        public List<BarcodeDefine> ListBarcode { get; set; }

        public List<Channel> ListChl { get; set; }

        /// <summary>
        /// Parallel groups, each the main channel and then its partners.
        /// </summary>
        public List<List<Channel>> ListParalChl { get; set; }

        public List<PacketSendChlMap70.ChlMap> ListMap { get; set; }

        /// <summary>
        /// Channels per unit, for the requests that name several units.
        /// </summary>
        public List<StartChl> ListStartChl { get; set; }

        /// <summary>
        /// Chamber maps of the channels, one list per chamber.
        /// </summary>
        public List<List<TempBoxMapItem>> ListTempBoxMap { get; set; }

        public List<TempBoxMapItem> ListWaterMap { get; set; }

        public List<TempBoxMapItem> ListPressureMap { get; set; }

        public List<TempBoxMapItem> ListTempModeMap { get; set; }

        public List<TempBoxMapItem> ListHeightGuageMap { get; set; }

        /// <summary>
        /// Encodes the step program for every channel of the command; false (and ErrCode) when it
        /// cannot be encoded.
        /// </summary>
        public bool SetStep(Step step, Device dev)
        {
            _dev = dev;
            if (!SetStepDefSetting(step))
            {
                return false;
            }
            Step = step;
            return AddStepGroup(step, StartChannels());
        }

        /// <summary>
        /// Encodes one channel's own step program; a failure is logged and left in ErrCode.
        /// </summary>
        public void SetChlStep(Step step, Channel chl, Device dev)
        {
            _dev = dev;
            StartChl one = new StartChl();
            one.btUnitID = chl.UnitID;
            one.nChlID = (uint)StepCoder.ChlMask(chl.ChlID);
            if (!AddStepGroup(step, new List<StartChl> { one }))
            {
                Owner.LogErr(string.Format("{0}: {1}", chl, ErrCode));
            }
        }

        /// <summary>
        /// Encodes the settings of the whole program (start step, serial number, global
        /// protection) from step; false (and ErrCode) when they cannot be encoded.
        /// </summary>
        public bool SetStepDefSetting(Step step)
        {
            try
            {
                _stepDef = StepCoder.EncodeDef(step, _dev);
            }
            catch (Exception ex)
            {
                ErrCode = ex.Message;
                return false;
            }
            if (Step == null)
            {
                Step = step;
            }
            return true;
        }

        public void SetBarcodeCmd()
        {
            _barcodeCmd = null;
            if (ListBarcode.Count == 0)
            {
                return;
            }
            _barcodeCmd = NewBarcodePacket();
            SetHeader(_barcodeCmd);
            foreach (BarcodeDefine bc in ListBarcode)
            {
                _barcodeCmd.ListRow.Add(new PacketSendBarcode.Row(bc));
            }
        }

        /// <summary>
        /// Takes the DBCs the steps read into the command (the SMBus carries no settings of its
        /// own).
        /// </summary>
        public void SetSmbusAndDBC(Step step)
        {
            _dbcBuf = step == null ? new byte[0] : StepCoder.EncodeDbc(step.ListDbc);
        }

        private bool AddStepGroup(Step step, List<StartChl> chls)
        {
            try
            {
                _stepGroups.Add(new StepGroup { Chls = chls, Items = StepCoder.EncodeItems(step) });
                return true;
            }
            catch (Exception ex)
            {
                ErrCode = string.Format("Encoding the steps failed: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The channels the steps and the start are for, one entry per unit.
        /// </summary>
        protected virtual List<StartChl> StartChannels()
        {
            if (ListStartChl.Count > 0)
            {
                return new List<StartChl>(ListStartChl);
            }
            StartChl one = new StartChl();
            one.btUnitID = UnitID;
            one.nChlID = (uint)ChannelID;
            return new List<StartChl> { one };
        }

        /// <summary>
        /// The barcode request of the device's generation.
        /// </summary>
        protected virtual PacketSendBarcode NewBarcodePacket()
        {
            return new PacketSendBarcode();
        }

        /// <summary>
        /// Addresses a request to the command's device and unit.
        /// </summary>
        protected void SetHeader(BTSCS.Packet packet)
        {
            packet.DevType = DevType;
            packet.DevID = DevID;
            packet.UnitID = UnitID;
        }

        protected StartNames Names()
        {
            StartNames names = new StartNames();
            names.Guid = Guid;
            names.CurrRange = CurrRange;
            names.StepFileName = StepFileName;
            names.TestName = TestName;
            names.SN = SN;
            return names;
        }

        /// <summary>
        /// A protobuf request to the command's device and unit.
        /// </summary>
        protected PacketProto ProtoPacket(ProtoType code, IMessage proto)
        {
            PacketProto packet = new PacketProto((ushort)code, proto);
            SetHeader(packet);
            return packet;
        }

        protected void AddBarcodeStage(CmdType type)
        {
            AddStage(type, () => _barcodeCmd);
        }

        protected void AddMapStage(CmdType type)
        {
            AddStage(type, () =>
            {
                if (ListMap.Count == 0)
                {
                    return null;
                }
                PacketSendChlMap70 map = new PacketSendChlMap70();
                SetHeader(map);
                map.ListChlMap = ListMap;
                return map;
            });
        }

        /// <summary>
        /// Adds the steps in parts: per step group the program's settings and then its steps.
        /// </summary>
        protected void AddStepStages(CmdType type)
        {
            foreach (StepGroup group in _stepGroups)
            {
                byte[] stream = (_stepDef ?? new byte[0]).Concat(group.Items).ToArray();
                List<byte[]> parts = CmdBlocks.Split(stream, CmdBlocks.BlockSize);
                for (int i = 0; i < parts.Count; i++)
                {
                    PacketSendStep80 packet = new PacketSendStep80();
                    SetHeader(packet);
                    packet.Index = (ushort)i;
                    packet.ListStartChl = group.Chls;
                    packet.StepBuf = parts[i];
                    AddStage(type, () => packet);
                }
            }
        }

        /// <summary>
        /// Adds the test's GUID file: names, parallel groups, the chamber and sensor maps, the
        /// DBCs and the adapter data the test records.
        /// </summary>
        protected void AddGuidFileStage(CmdType type)
        {
            AddStage(type, () =>
            {
                PacketSendZwjFile file = new PacketSendZwjFile();
                SetHeader(file);
                file.CmdTypee = PacketSendZwjFile.CmdType.sendGuidFile;
                file.FileBuf = GuidFile();
                return file;
            });
        }

        private byte[] GuidFile()
        {
            PacketIO io = new PacketIO();
            Names().Fields(io);
            ushort groups = (ushort)ListParalChl.Count;
            io.U16(ref groups);
            foreach (List<Channel> group in ListParalChl)
            {
                ushort count = (ushort)group.Count;
                io.U16(ref count);
                foreach (Channel chl in group)
                {
                    byte unitID = chl.UnitID;
                    ushort chlID = (ushort)chl.ChlID;
                    io.U8(ref unitID);
                    io.U16(ref chlID);
                }
            }
            ushort boxes = (ushort)ListTempBoxMap.Count;
            io.U16(ref boxes);
            foreach (List<TempBoxMapItem> box in ListTempBoxMap)
            {
                MapItems(io, box);
            }
            MapItems(io, ListWaterMap);
            MapItems(io, ListPressureMap);
            MapItems(io, ListTempModeMap);
            MapItems(io, ListHeightGuageMap);
            io.Blob(ref _dbcBuf);
            AdapterRtDf adapter = Step != null && Step.StepGlobalPrt != null ? Step.StepGlobalPrt.AdapterRtDf : null;
            uint adapterID = adapter == null ? 0 : adapter.AdapterID;
            io.U32(ref adapterID);
            ushort signals = (ushort)(adapter == null ? 0 : adapter.ListSignal.Count);
            io.U16(ref signals);
            for (int i = 0; i < signals; i++)
            {
                int plc = adapter.ListSignal[i].PlcIndex;
                int level = adapter.ListSignal[i].Level;
                int glo = adapter.ListSignal[i].GloIndex;
                io.I32(ref plc);
                io.I32(ref level);
                io.I32(ref glo);
            }
            return io.ToArray();
        }

        private static void MapItems(PacketIO io, List<TempBoxMapItem> items)
        {
            ushort count = (ushort)items.Count;
            io.U16(ref count);
            foreach (TempBoxMapItem item in items)
            {
                int unitID = item.UnitID;
                int chlID = item.ChlID;
                int thermostatID = item.ThermostatID;
                int floorID = item.FloorID;
                int otherDevType = (int)item.OtherDevType;
                io.I32(ref unitID);
                io.I32(ref chlID);
                io.I32(ref thermostatID);
                io.I32(ref floorID);
                io.I32(ref otherDevType);
            }
        }

        /// <summary>
        /// Adds the confirmation of the started channels (reply 32995, matched as SetDBC).
        /// </summary>
        protected void AddConfirmStage(Func<IEnumerable<StartChlInfo>> chls)
        {
            AddStage(CmdType.SetDBC, () =>
            {
                ProtocStartConfirm.Builder b = ProtocStartConfirm.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid ?? new byte[0]);
                foreach (StartChlInfo info in chls())
                {
                    b.ChlsList.Add(info);
                }
                return ProtoPacket(ProtoType.ProtocStartConfirm, b.Build());
            });
        }

        /// <summary>
        /// The start channels as protobuf entries (ChlID holds the unit's mask).
        /// </summary>
        protected IEnumerable<StartChlInfo> StartChlInfos()
        {
            return StartChannels().Select(c => StartChlInfo.CreateBuilder().SetUnitID(c.btUnitID).SetChlID((int)c.nChlID).Build());
        }

        /// <summary>
        /// The start request of the device's generation.
        /// </summary>
        protected virtual NetworkBase.Packet StartPacket()
        {
            PacketSendStart70 start = new PacketSendStart70();
            SetHeader(start);
            start.ChannelID = ChannelID;
            start.Names = Names();
            return start;
        }

        /// <summary>
        /// The start request of the 80 series and later.
        /// </summary>
        protected NetworkBase.Packet StartPacket80()
        {
            PacketSendStart80 start = new PacketSendStart80();
            SetHeader(start);
            start.ListStartChl = StartChannels();
            start.Names = Names();
            return start;
        }

        protected override void AddStages()
        {
            AddBarcodeStage(CmdType.lowStartStep);
            AddMapStage(CmdType.lowStartStep);
            AddStepStages(CmdType.lowStartStep);
            AddGuidFileStage(CmdType.lowStartStep);
            AddStage(CmdType.lowStartStep, StartPacket);
        }
    }

    public class CmdStart78 : CmdStart76
    {
        public CmdStart78(OnLineEx owner)
            : base(owner)
        {
        }
    }

    public class CmdStart79 : CmdStart76
    {
        public CmdStart79(OnLineEx owner)
            : base(owner)
        {
        }
    }

    /// <summary>
    /// Start of a test on channels of an 80-series unit (start request 189).
    /// </summary>
    public class CmdStart80 : CmdStart76
    {
        public CmdStart80(OnLineEx owner)
            : base(owner)
        {
        }

        protected override NetworkBase.Packet StartPacket()
        {
            return StartPacket80();
        }
    }

    /// <summary>
    /// Start of a test on channels of an 81-series unit (start request 189).
    /// </summary>
    public class CmdStart81 : CmdStart76
    {
        public CmdStart81(OnLineEx owner)
            : base(owner)
        {
        }

        protected override NetworkBase.Packet StartPacket()
        {
            return StartPacket80();
        }
    }

    /// <summary>
    /// Start of a test on channels of several units of an 82-series device: barcodes (760
    /// form), map, steps, GUID file and start, then the confirmation when the server asks for
    /// one.
    /// </summary>
    public class CmdStart82 : CmdStart76
    {
        public CmdStart82(OnLineEx owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The start is confirmed (request 227) after the start reply.
        /// </summary>
        public bool AllowStartConfirm82 { get; set; }

        protected override PacketSendBarcode NewBarcodePacket()
        {
            return new PacketSendBarcode760();
        }

        protected override NetworkBase.Packet StartPacket()
        {
            return StartPacket80();
        }

        protected override void AddStages()
        {
            base.AddStages();
            if (AllowStartConfirm82)
            {
                AddConfirmStage(StartChlInfos);
            }
        }
    }

    /// <summary>
    /// Start of a test on channels of several units of an 83-series device: barcodes, map,
    /// steps and GUID file, the start (request 235, answered in Start), then the confirmation of
    /// the test IDs the start reply gave (ListConfirmTest).
    /// </summary>
    public class CmdStart83 : CmdStart76
    {
        public CmdStart83(OnLineEx owner)
            : base(owner)
        {
            ListConfirmTest = new List<Tuple<int, int, uint>>();
        }

        /// <summary>
        /// Unit, channel and test ID of each started channel, from the start reply.
        /// </summary>
        public List<Tuple<int, int, uint>> ListConfirmTest { get; private set; }

        protected override PacketSendBarcode NewBarcodePacket()
        {
            return new PacketSendBarcode760();
        }

        protected override void AddStages()
        {
            AddBarcodeStage(CmdType.lowStartStep);
            AddMapStage(CmdType.lowStartStep);
            AddStepStages(CmdType.lowStartStep);
            AddGuidFileStage(CmdType.lowStartStep);
            AddStage(CmdType.Start, () =>
            {
                ProtocStart83.Builder b = ProtocStart83.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid ?? new byte[0]);
                foreach (StartChlInfo info in StartChlInfos())
                {
                    b.StartChlInfoList.Add(info);
                }
                b.StepFileName = StepFileName ?? string.Empty;
                b.TestName = TestName ?? string.Empty;
                return ProtoPacket(ProtoType.ProtocStart83, b.Build());
            });
            AddConfirmStage(() => ListConfirmTest.Select(t => StartChlInfo.CreateBuilder().SetUnitID(t.Item1).SetChlID(t.Item2).SetTestID(t.Item3).Build()));
        }
    }

    /// <summary>
    /// Base of the classic step resets of one running channel: the new steps in parts, the GUID
    /// file, the reset (request 183, answered in resetStep), then the channel's continue with
    /// the new steps (request 179, answered in resetStep).
    /// </summary>
    public abstract class CmdResetStep : CmdStart76
    {
        protected CmdResetStep(OnLineEx owner)
            : base(owner)
        {
        }

        public byte ChlID { get; set; }

        protected override List<StartChl> StartChannels()
        {
            if (ListStartChl.Count > 0)
            {
                return new List<StartChl>(ListStartChl);
            }
            StartChl one = new StartChl();
            one.btUnitID = UnitID;
            one.nChlID = (uint)StepCoder.ChlMask(ChlID);
            return new List<StartChl> { one };
        }

        protected override void AddStages()
        {
            ulong mask = StartChannels()[0].nChlID;
            AddStepStages(CmdType.lowSendStep);
            AddGuidFileStage(CmdType.lowSendStep);
            AddStage(CmdType.resetStep, () =>
            {
                PacketSendStepModify modify = new PacketSendStepModify();
                SetHeader(modify);
                modify.ChannelID = mask;
                modify.Names = Names();
                return modify;
            });
            AddStage(CmdType.resetStep, () =>
            {
                PacketSpecialContinue go = new PacketSpecialContinue();
                SetHeader(go);
                go.ChannelID = mask;
                go.ContinueType = PacketSpecialContinue.Type.RunOutFirstStep;
                go.Guid = Guid;
                return go;
            });
        }
    }

    public class CmdResetStep80 : CmdResetStep
    {
        public CmdResetStep80(OnLineEx owner)
            : base(owner)
        {
        }
    }

    public class CmdResetStep81 : CmdResetStep
    {
        public CmdResetStep81(OnLineEx owner)
            : base(owner)
        {
        }
    }

    public class CmdResetStep82 : CmdResetStep
    {
        public CmdResetStep82(OnLineEx owner)
            : base(owner)
        {
        }
    }

    public class CmdResetStep83 : CmdResetStep
    {
        public CmdResetStep83(OnLineEx owner)
            : base(owner)
        {
        }
    }

    /// <summary>
    /// History continue on a channel of an 83-series device: the steps, the GUID file, the
    /// history (request 238, answered in hisContinue) and the channel's continue (request 179,
    /// answered in HisContinue).
    /// </summary>
    public class CmdHisContinue83 : CmdStart76
    {
        private readonly NdcFile _lastDf;
        private readonly uint _maxSeq;
        private byte[] _esBuf = new byte[0];

        public CmdHisContinue83(OnLineEx owner, Channel chl, Channel hisChl, NdcFile lastDf, uint maxSeq)
            : base(owner)
        {
            Chl = chl;
            HisChl = hisChl;
            _lastDf = lastDf;
            _maxSeq = maxSeq;
            ContinueType = PacketSpecialContinue.Type.RecoverStopStatus;
        }

        public Channel Chl { get; private set; }

        /// <summary>
        /// The channel whose history goes on; it carries the history's test ID.
        /// </summary>
        public Channel HisChl { get; private set; }

        /// <summary>
        /// How the channel goes on; stopped unless set.
        /// </summary>
        public PacketSpecialContinue.Type ContinueType { get; set; }

        public uint RunIndex { get; set; }

        public uint LogCount { get; set; }

        public uint FreeCount { get; set; }

        public BackupParam BackupTask { get; set; }

        public uint TestID { get; set; }

        public void SetEsFile(byte[] esBuf)
        {
            _esBuf = esBuf ?? new byte[0];
        }

        protected override void AddStages()
        {
            AddBarcodeStage(CmdType.lowStartStep);
            AddStepStages(CmdType.lowSendStep);
            AddGuidFileStage(CmdType.lowSendStep);
            AddStage(CmdType.hisContinue, () =>
            {
                ProtocHisContinueMap.Builder b = ProtocHisContinueMap.CreateBuilder();
                b.Guid = ByteString.CopyFrom(Guid ?? new byte[0]);
                b.ChlID = (uint)Chl.ChlID;
                b.HisDevType = (uint)HisChl.DevType;
                b.HisDevID = HisChl.DevID;
                b.HisUnitID = HisChl.UnitID;
                b.HisChlID = (uint)HisChl.ChlID;
                b.HisTestID = HisChl.TestID;
                b.ContinueType = (uint)ContinueType;
                b.MaxSeqID = _maxSeq;
                b.RunIndex = RunIndex;
                b.LogCount = LogCount;
                b.FreeCount = FreeCount;
                b.LastDf = ByteString.CopyFrom(LastDfBuf());
                b.EsBuf = ByteString.CopyFrom(_esBuf);
                return ProtoPacket(ProtoType.ProtocHisContinueMap, b.Build());
            });
            AddStage(CmdType.HisContinue, () =>
            {
                PacketSpecialContinue go = new PacketSpecialContinue();
                SetHeader(go);
                go.ChannelID = ChannelID;
                go.ContinueType = ContinueType;
                go.Guid = Guid;
                return go;
            });
        }

        // Where the history's last record stands: record, step, cycle and times.
        private byte[] LastDfBuf()
        {
            if (_lastDf == null)
            {
                return new byte[0];
            }
            return EncodedBlock.Write(io =>
            {
                uint seqID = _lastDf.SeqID(false);
                uint stepIndex = _lastDf.StepIndex();
                uint cycleID = _lastDf.CycleID();
                byte stepType = (byte)_lastDf.StepType();
                ulong totalTime = _lastDf.TotalTime();
                ulong testTime = _lastDf.TestTime();
                io.U32(ref seqID);
                io.U32(ref stepIndex);
                io.U32(ref cycleID);
                io.U8(ref stepType);
                io.U64(ref totalTime);
                io.U64(ref testTime);
            });
        }
    }

    /// <summary>
    /// Move of a running test to a channel of an upgraded 83-series device: barcodes, map,
    /// steps and GUID file for the target, the move (request 178) and the target's continue
    /// (request 179), the last two answered in UpgradeMove.
    /// </summary>
    public class CmdUpgradeMove83 : CmdStart76
    {
        public CmdUpgradeMove83(OnLineEx owner, Channel from, Channel to)
            : base(owner)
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

        protected override PacketSendBarcode NewBarcodePacket()
        {
            return new PacketSendBarcode760();
        }

        protected override void AddStages()
        {
            AddBarcodeStage(CmdType.chgDataFileName);
            AddMapStage(CmdType.lowSendMap);
            AddStepStages(CmdType.lowSendStep);
            AddGuidFileStage(CmdType.chgDataFileName);
            AddStage(CmdType.UpgradeMove, () =>
            {
                PacketSendMoveMap move = new PacketSendMoveMap();
                move.SetChls(MoveFromChl, MoveToChl, MoveToChl);
                move.Guid = Guid;
                return move;
            });
            AddStage(CmdType.UpgradeMove, () =>
            {
                PacketSpecialContinue go = new PacketSpecialContinue();
                SetHeader(go);
                go.ChannelID = StepCoder.ChlMask(MoveToChl.ChlID);
                go.ContinueType = PacketSpecialContinue.Type.AdapterUpdateConfig;
                go.Guid = Guid;
                return go;
            });
        }
    }

    /// <summary>
    /// Move of a running test to another channel of a classic device: the source stops
    /// (MaintainPosi), its map is copied to the target (Move), the device's map is read again
    /// (GETMAP, or SyncDevChl for the 83 series), the test moves and the old map goes (Move),
    /// and the target continues (Move).
    /// </summary>
    public class CmdMove : CmdToSvr
    {
        public CmdMove(OnLineEx owner, Channel from, Channel to)
            : base(owner)
        {
            MoveFromChl = from;
            MoveToChl = to;
        }

        public Channel MoveFromChl { get; set; }

        /// <summary>
        /// The target; set again when the device's map was rebuilt.
        /// </summary>
        public Channel MoveToChl { get; set; }

        public StepStartXmlInfo XmlInfo { get; set; }

        public bool IsMoveAux { get; set; }

        /// <summary>
        /// The move's GUID, 16 bytes.
        /// </summary>
        public byte[] Guid { get; set; }

        public SysConfigParam sysConfig { get; set; }

        private T MovePacket<T>() where T : PacketMoveChl, new()
        {
            T packet = new T();
            packet.SetChls(MoveFromChl, MoveToChl, MoveFromChl);
            packet.Guid = Guid;
            packet.IsMoveAux = IsMoveAux;
            return packet;
        }

        protected override void AddStages()
        {
            AddStage(CmdType.MaintainPosi, () =>
            {
                PacketStop stop = new PacketStop();
                stop.DevType = (byte)MoveFromChl.DevType;
                stop.DevID = MoveFromChl.DevID;
                stop.UnitID = MoveFromChl.UnitID;
                stop.ChannelID = StepCoder.ChlMask(MoveFromChl.ChlID);
                return stop;
            });
            AddStage(CmdType.Move, MovePacket<PacketSendCopyMoveMap>);
            if (DevType.Is4SNormal(MoveFromChl.DevType))
            {
                AddStage(CmdType.SyncDevChl, () =>
                {
                    BTSPLUS.PacketPlus info = new BTSPLUS.PacketPlus((ushort)BTSPLUS.Cmd.CmdPlus.GET_DEVICE_INFO, BTSPLUS.TPacketGetDeviceInfo.DefaultInstance);
                    info.DevType = (byte)MoveFromChl.DevType;
                    info.DevID = MoveFromChl.DevID;
                    return info;
                });
            }
            else
            {
                AddStage(CmdType.GETMAP, () =>
                {
                    PacketGetMap612 map = new PacketGetMap612();
                    map.DevType = (byte)MoveFromChl.DevType;
                    map.DevID = MoveFromChl.DevID;
                    return map;
                });
            }
            AddStage(CmdType.Move, MovePacket<PacketSendMoveMap>);
            AddStage(CmdType.Move, MovePacket<PacketSendDelMoveMap>);
            AddStage(CmdType.Move, () =>
            {
                // Addressed to the source's device, whose queue waits for the reply.
                PacketSpecialContinue go = new PacketSpecialContinue();
                go.DevType = (byte)MoveFromChl.DevType;
                go.DevID = MoveFromChl.DevID;
                go.UnitID = MoveToChl.UnitID;
                go.ChannelID = StepCoder.ChlMask(MoveToChl.ChlID);
                go.ContinueType = PacketSpecialContinue.Type.Step;
                go.Guid = Guid;
                return go;
            });
        }
    }
}
