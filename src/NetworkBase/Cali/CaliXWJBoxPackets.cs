using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Connect to a box; its reply identifies the box. The reply's bytes 7-9 (software date),
    /// 10-12 (channel state) and 13-17 (box name) are also read directly.
    /// </summary>
    public class CaliXWJConnectResp : CaliXWJPacket
    {
        public CaliXWJConnectResp()
            : base((byte)CailEnum.CaliXWJPacketType.ptConnect)
        {
        }

        public byte protocolVer { get; set; }

        public byte ClientType { get; set; }

        /// <summary>
        /// Date of the box's calibration software: year (two digits), month, day.
        /// </summary>
        public byte[] CaliDateTime { get; set; }

        /// <summary>
        /// Channel state: high, low and set flags.
        /// </summary>
        public byte[] ChlState { get; set; }

        /// <summary>
        /// Name of the chassis, five ASCII characters.
        /// </summary>
        public byte[] BoxName { get; set; }

        public byte ADtype { get; set; }

        public byte DAtype { get; set; }

        /// <summary>
        /// Shunt arrangement code.
        /// </summary>
        public byte RangeType { get; set; }

        public byte SampleType { get; set; }

        /// <summary>
        /// 'S' when the box can discharge below zero volt.
        /// </summary>
        public byte VolDischarge { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            protocolVer = io.Walk(protocolVer);
            ClientType = io.Walk(ClientType);
            CaliDateTime = io.Walk(CaliDateTime, 3);
            ChlState = io.Walk(ChlState, 3);
            BoxName = io.Walk(BoxName, 5);
            ADtype = io.Walk(ADtype);
            DAtype = io.Walk(DAtype);
            RangeType = io.Walk(RangeType);
            SampleType = io.Walk(SampleType);
            VolDischarge = io.Walk(VolDischarge);
        }
    }

    /// <summary>
    /// Set the carton (box) number used during verification.
    /// </summary>
    public class CaliSetCartonNo : CaliXWJPacket
    {
        public CaliSetCartonNo()
            : base((byte)CailEnum.CaliXWJPacketType.ptSetCartonNo)
        {
        }

        /// <summary>
        /// 0-based carton number.
        /// </summary>
        public byte byCartonIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            byCartonIndex = io.Walk(byCartonIndex);
        }
    }

    public class CaliSetCartonNoResp : CaliSetCartonNo
    {
        /// <summary>
        /// Result 0 or 3.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(3);
        }
    }

    /// <summary>
    /// Base information of a box; bytes 8-11 (software version) are also read directly.
    /// </summary>
    public class CaliXWJGetBaseInfoResp : CaliXWJPacket
    {
        public CaliXWJGetBaseInfoResp()
            : base((byte)CailEnum.CaliXWJPacketType.ptGetBasInfo)
        {
        }

        public byte BoardType { get; set; }

        /// <summary>
        /// 0-based number of the board.
        /// </summary>
        public byte BoardNo { get; set; }

        public byte LogicChannelNum { get; set; }

        /// <summary>
        /// Software version, four bytes, least significant first.
        /// </summary>
        public byte[] SoftWareVer { get; set; }

        /// <summary>
        /// Highest sample rate, four bytes, least significant first.
        /// </summary>
        public byte[] MaxSampleRate { get; set; }

        public byte VoltRangeNum { get; set; }

        public byte CurrRangeNum { get; set; }

        /// <summary>
        /// Unique ID of the board, 16 bytes.
        /// </summary>
        public byte[] BoardGUID { get; set; }

        public byte[] SupportStepType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            BoardType = io.Walk(BoardType);
            BoardNo = io.Walk(BoardNo);
            LogicChannelNum = io.Walk(LogicChannelNum);
            SoftWareVer = io.Walk(SoftWareVer, 4);
            MaxSampleRate = io.Walk(MaxSampleRate, 4);
            VoltRangeNum = io.Walk(VoltRangeNum);
            CurrRangeNum = io.Walk(CurrRangeNum);
            BoardGUID = io.Walk(BoardGUID, 16);
            SupportStepType = io.WalkBlob(SupportStepType);
        }
    }

    /// <summary>
    /// Voltage limits of one range.
    /// </summary>
    public class CaliXWJGetVoltBaseInfo : CaliXWJPacket
    {
        public CaliXWJGetVoltBaseInfo()
            : base((byte)CailEnum.CaliXWJPacketType.ptGetVoltBasInfo)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndex = io.Walk(rangeIndex);
        }
    }

    public class CaliXWJGetVoltBaseInfoResp : CaliXWJGetVoltBaseInfo
    {
        /// <summary>
        /// Upper limit, in 0.1 mV.
        /// </summary>
        public int maxLimit { get; set; }

        /// <summary>
        /// Lower limit, in 0.1 mV.
        /// </summary>
        public int minLimit { get; set; }

        public byte precision { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            maxLimit = io.Walk(maxLimit);
            minLimit = io.Walk(minLimit);
            precision = io.Walk(precision);
        }
    }

    /// <summary>
    /// Charge-current limits of one range.
    /// </summary>
    public class CaliXWJGetChgCurrBaseInfo : CaliXWJPacket
    {
        public CaliXWJGetChgCurrBaseInfo()
            : base((byte)CailEnum.CaliXWJPacketType.GetChgCurrBaseInfoResp)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndex = io.Walk(rangeIndex);
        }
    }

    public class CaliXWJGetChgCurrBaseInfoResp : CaliXWJGetChgCurrBaseInfo
    {
        /// <summary>
        /// Upper limit as a current range code (see Common.Unit.GetCurrRange).
        /// </summary>
        public int maxLimit { get; set; }

        /// <summary>
        /// Lower limit as a current range code.
        /// </summary>
        public int minLimit { get; set; }

        public byte precision { get; set; }

        /// <summary>
        /// Result 0 or 3, as the old stack's handler takes it.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(3);
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            maxLimit = io.Walk(maxLimit);
            minLimit = io.Walk(minLimit);
            precision = io.Walk(precision);
        }
    }

    /// <summary>
    /// Discharge-current limits of one range.
    /// </summary>
    public class CaliXWJGetDisChgCurrBaseInfo : CaliXWJPacket
    {
        public CaliXWJGetDisChgCurrBaseInfo()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_DISCHGCURR_BASEINFO)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndex = io.Walk(rangeIndex);
        }
    }

    public class CaliXWJGetDisChgCurrBaseInfoResp : CaliXWJGetDisChgCurrBaseInfo
    {
        /// <summary>
        /// Upper limit as a current range code (see Common.Unit.GetCurrRange).
        /// </summary>
        public int maxLimit { get; set; }

        /// <summary>
        /// Lower limit as a current range code.
        /// </summary>
        public int minLimit { get; set; }

        public byte precision { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            maxLimit = io.Walk(maxLimit);
            minLimit = io.Walk(minLimit);
            precision = io.Walk(precision);
        }
    }

    /// <summary>
    /// Upper and lower limit of one range; the three limit packets share this layout, so one
    /// reply class reads the replies of all three.
    /// </summary>
    public abstract class CaliXWJMaxMinLimit : CaliXWJPacket
    {
        protected CaliXWJMaxMinLimit(byte xwjCmdID)
            : base(xwjCmdID)
        {
        }

        public int maxLimit { get; set; }

        public int minLimit { get; set; }

        /// <summary>
        /// Nonzero to store the limits in the box.
        /// </summary>
        public byte setOrNot { get; set; }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            maxLimit = io.Walk(maxLimit);
            minLimit = io.Walk(minLimit);
            setOrNot = io.Walk(setOrNot);
            rangeIndex = io.Walk(rangeIndex);
        }
    }

    /// <summary>
    /// Voltage limits of one range, in 0.1 mV.
    /// </summary>
    public class CaliXWJSetVoltMaxMinLimit : CaliXWJMaxMinLimit
    {
        public CaliXWJSetVoltMaxMinLimit()
            : base((byte)CailEnum.CaliXWJPacketType.ptSetVoltMaxMinLimit)
        {
        }
    }

    /// <summary>
    /// Reply to any of the three limit packets.
    /// </summary>
    public class CaliXWJSetVoltMaxMinLimitResp : CaliXWJSetVoltMaxMinLimit
    {
        /// <summary>
        /// Result 0 or 3.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(3);
        }
    }

    /// <summary>
    /// Charge-current limits of one range, plain or as current range codes.
    /// </summary>
    public class CaliXWJSetChgCurrMaxMinLimit : CaliXWJMaxMinLimit
    {
        public CaliXWJSetChgCurrMaxMinLimit()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHGCURR_MAXMIN_POINT)
        {
        }
    }

    /// <summary>
    /// Discharge-current limits of one range, plain or as current range codes.
    /// </summary>
    public class CaliXWJSetDisChgCurrMaxMinLimit : CaliXWJMaxMinLimit
    {
        public CaliXWJSetDisChgCurrMaxMinLimit()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_DISCHGCURR_MAXMIN_POINT)
        {
        }
    }
}
