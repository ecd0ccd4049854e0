using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Common;

namespace Network
{
    /// <summary>
    /// Base of every command the client queues: the client it sends through.
    /// </summary>
    public abstract class CmdBase
    {
        private readonly OnLineEx _owner;

        protected CmdBase(OnLineEx owner)
        {
            _owner = owner;
        }

        protected OnLineEx Owner
        {
            get { return _owner; }
        }
    }

    /// <summary>
    /// One queued command: a row of stages, each a packet and the CmdType its reply handler
    /// accepts. Only the current stage is on the wire; the queue moves to the next stage when the
    /// reply of the current one arrives (<see cref="SendNextCmd"/>).
    /// </summary>
    public abstract class CmdToSvr : CmdBase
    {
        /// <summary>
        /// The stage a command is in, as the reply handlers match it. Names that are one value
        /// are spellings of the same stage.
        /// </summary>
        public enum CmdType
        {
            /// <summary>Start of a test; every start command times out in this stage.</summary>
            CMD_START = 1,
            lowStartStep = CMD_START,
            Start = CMD_START,
            Recover = CMD_START,
            RecoverV2 = 2,
            SendSteps = 3,
            UpdgradeDevPlus = 4,
            lowSendMap = 5,
            lowSendStep = 6,
            chgCtrlLowGetReadyStatus = 7,
            chgDataFileName = 8,
            sendAdapterJsonConf = 9,
            SetDBC = 10,
            SetSMBUS = 11,
            SaveSimFile = 12,
            SendPrt = 13,
            SendStep = 14,
            SendAdapterConfig = 15,
            resetStep = 16,
            ResetStep85 = 17,
            模块隔离 = ResetStep85,
            Continue = 18,
            Jump = 19,
            MaintainPosi = 20,
            ResetChlStatus = 21,
            ResetChlStatusEx = 22,
            ClearStepFlag = 23,
            SetAuxMap = 24,
            FixTask = 25,
            SendFormationResult = 26,
            /// <summary>DBC and BMS frames of a Plus device (CmdSendDBCPlus).</summary>
            SetDbcPlus = 27,
            SEARCH_BMSID = 28,
            CMD_LOGIN = 29,
            CMD_GETVIEW = 30,
            CMD_SETMAPTODB = 31,
            GETMAP = 32,
            SyncDevChl = 33,
            Move = 34,
            CopyMove = 35,
            FormatEs = 36,
            模块接续 = 37,
            开始测试 = 38,
            CMD_UPGRADE_MOVEPLUS = 39,
            UpgradeMove = CMD_UPGRADE_MOVEPLUS,
            MoveUpgrade = CMD_UPGRADE_MOVEPLUS,
            模块升级 = CMD_UPGRADE_MOVEPLUS,
            HISCONTINUE = 40,
            HisContinue = HISCONTINUE,
            hisContinue = HISCONTINUE,
            历史接续 = HISCONTINUE,
            CMD_UPDATE_ZWJ = 41,
            updateZwj = CMD_UPDATE_ZWJ,
            CMD_UPDATE_XWJ = 42,
            updateXwj = CMD_UPDATE_XWJ,
            UpdateXwj = CMD_UPDATE_XWJ,
            GetPopedom = 43,
            SetPopedom = 44,
            GetVersionInfo = 45,
            GetZwjSnEx = 46,
            GetXwjSn = 47,
            GetZwjIP = 48,
            GetZwjSn = 49,
            GetZwjVer = 50,
            GetXwjVer = 51,
            getAlarm = 52,
            setParal = 53,
            setParalPlus = 54,
            getReservePause = 55,
        }

        private sealed class Stage
        {
            public CmdType Type;
            public Func<NetworkBase.Packet> Build;
        }

        private static int s_globalPacketIndex;

        private readonly List<Stage> _stages = new List<Stage>();
        private readonly uint _globalPacketIndex;
        private bool _stagesAdded;
        private int _index;
        private NetworkBase.Packet _packet;
        private DateTime _sendTime = DateTime.Now;
        private int _resendCount;

        protected CmdToSvr(OnLineEx owner)
            : base(owner)
        {
            _globalPacketIndex = (uint)Interlocked.Increment(ref s_globalPacketIndex);
        }

        /// <summary>
        /// Number of the command among all commands made in this program, from 1; a caller keeps
        /// it to match the command's later events.
        /// </summary>
        public uint GlobalPacketIndex
        {
            get { return _globalPacketIndex; }
        }

        /// <summary>
        /// Who asked; it comes back as the Parent of the command's events. Null when the client
        /// asked for itself.
        /// </summary>
        public object Parent { get; set; }

        /// <summary>
        /// The stage the command is in; after the last stage it stays there.
        /// </summary>
        public CmdType CurrCmdType
        {
            get
            {
                AddStagesOnce();
                return _stages.Count > 0 ? _stages[_index].Type : default(CmdType);
            }
        }

        /// <summary>
        /// Adds the command's stages in send order (see <see cref="AddStage"/>); called before
        /// the first send, when the caller has set every field.
        /// </summary>
        protected abstract void AddStages();

        /// <summary>
        /// Adds a stage. build makes its packet when the stage is reached and may return null to
        /// skip the stage.
        /// </summary>
        protected void AddStage(CmdType type, Func<NetworkBase.Packet> build)
        {
            _stages.Add(new Stage { Type = type, Build = build });
        }

        /// <summary>
        /// Adds one stage per packet.
        /// </summary>
        protected void AddPacketStages(CmdType type, IEnumerable<NetworkBase.Packet> packets)
        {
            foreach (NetworkBase.Packet packet in packets)
            {
                NetworkBase.Packet one = packet;
                AddStage(type, () => one);
            }
        }

        protected void RemoveStages()
        {
            _stages.Clear();
            _index = 0;
            _packet = null;
        }

        protected void RebuildStages()
        {
            RemoveStages();
            _stagesAdded = true;
            AddStages();
        }

        private void AddStagesOnce()
        {
            if (!_stagesAdded)
            {
                _stagesAdded = true;
                AddStages();
            }
        }

        // Makes the packet of the first stage from index on that has one.
        private bool Load(int index)
        {
            AddStagesOnce();
            for (int i = index; i < _stages.Count; i++)
            {
                NetworkBase.Packet packet = _stages[i].Build();
                if (packet != null)
                {
                    _index = i;
                    _packet = packet;
                    return true;
                }
            }
            return false;
        }

        private void Transmit()
        {
            _sendTime = DateTime.Now;
            _resendCount = 0;
            Owner.SendCmd(_packet);
        }

        public void SendCmd()
        {
            if (_packet == null && !Load(_index))
            {
                Owner.LogErr(string.Format("{0}: no packet to send", GetType().Name));
                return;
            }
            Transmit();
        }

        /// <summary>
        /// Moves to the next stage and sends it; false when no stage is left.
        /// </summary>
        public virtual bool SendNextCmd()
        {
            if (!Load(_index + 1))
            {
                return false;
            }
            Transmit();
            return true;
        }

        public void ResendCmd()
        {
            _resendCount++;
            _sendTime = DateTime.Now;
            if (_packet != null)
            {
                Owner.SendCmd(_packet);
            }
        }

        /// <summary>
        /// Restarts the wait for the current stage's reply without sending anything.
        /// </summary>
        protected void RestartWait()
        {
            _sendTime = DateTime.Now;
        }

        /// <summary>
        /// True when t milliseconds or more have passed since the current packet was (re)sent.
        /// </summary>
        public bool IsTimeOut(int t)
        {
            return (DateTime.Now - _sendTime).TotalMilliseconds >= t;
        }

        /// <summary>
        /// True while fewer than n resends of the current packet were made.
        /// </summary>
        public bool AllowResend(int n)
        {
            return _resendCount < n;
        }

        /// <summary>
        /// Log text for a resend; uid is the device (or the calibration box) whose queue holds the
        /// command.
        /// </summary>
        public string AllowResendLog(uint uid)
        {
            return string.Format("Queue {0}: {1} got no reply in stage {2}, resend {3}", uid, GetType().Name, CurrCmdType, _resendCount);
        }

        /// <summary>
        /// Log text for a command dropped after its resends.
        /// </summary>
        public string TimeOutLog(uint uid)
        {
            return string.Format("Queue {0}: {1} timed out in stage {2} after {3} resend(s), dropped", uid, GetType().Name, CurrCmdType, _resendCount);
        }
    }

    /// <summary>
    /// Codes of the Plus requests the client builds by purpose.
    /// </summary>
    public static class NetWorkClient
    {
        public static class PacketCmdPlus
        {
            public enum eCmdCode : ushort
            {
                JumpStep = (ushort)BTSPLUS.Cmd.CmdPlus.JUMP,
                ClearStepFlag = (ushort)BTSPLUS.Cmd.CmdPlus.CLEAR,
                SetMap = (ushort)BTSPLUS.Cmd.CmdPlus.SET_MAP,
            }
        }
    }

    /// <summary>
    /// Times a scope: <c>using (new FuncTime("label")) { ... }</c> logs how long it took.
    /// </summary>
    public sealed class FuncTime : IDisposable
    {
        private readonly string _label;
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public FuncTime(string label)
        {
            _label = label;
        }

        /// <summary>
        /// Logs the time since construction.
        /// </summary>
        public void Dispose()
        {
            _watch.Stop();
            LogFile.LogDebug(string.Format("{0}: {1} ms", _label, _watch.ElapsedMilliseconds));
        }
    }
}
