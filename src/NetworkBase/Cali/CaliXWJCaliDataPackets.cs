using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Number of calibration segments of a channel, range and step.
    /// </summary>
    public class CaliXWJGetCaliSegment : CaliXWJPacket
    {
        public CaliXWJGetCaliSegment()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SEGMENT)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        public byte CaliType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndex = io.Walk(rangeIndex);
            CaliType = io.Walk(CaliType);
        }
    }

    public class CaliXWJGetCaliSegmentResp : CaliXWJGetCaliSegment
    {
        public byte CaliSegment { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CaliSegment = io.Walk(CaliSegment);
        }
    }

    /// <summary>
    /// Calculate the coefficients of one segment from the points measured.
    /// </summary>
    public class CaliXWJSetCaliSegment : CaliXWJPacket
    {
        public CaliXWJSetCaliSegment()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_SEGMENT)
        {
        }

        public byte CaliType { get; set; }

        /// <summary>
        /// 0-based segment.
        /// </summary>
        public byte CaliSegment { get; set; }

        /// <summary>
        /// 0-based current range.
        /// </summary>
        public byte CurRangeType { get; set; }

        /// <summary>
        /// 0-based voltage range.
        /// </summary>
        public byte VolRangeType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CaliType = io.Walk(CaliType);
            CaliSegment = io.Walk(CaliSegment);
            CurRangeType = io.Walk(CurRangeType);
            VolRangeType = io.Walk(VolRangeType);
        }
    }

    public class CaliXWJSetCaliSegmentResp : CaliXWJSetCaliSegment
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
    /// The coefficients of one segment, as the box holds them.
    /// </summary>
    public class CaliXWJGetCaliData : CaliXWJPacket
    {
        public CaliXWJGetCaliData()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_DATA)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndex { get; set; }

        public byte CaliType { get; set; }

        /// <summary>
        /// 0-based segment.
        /// </summary>
        public byte CaliSegmentIndex { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndex = io.Walk(rangeIndex);
            CaliType = io.Walk(CaliType);
            CaliSegmentIndex = io.Walk(CaliSegmentIndex);
        }
    }

    public class CaliXWJGetCaliDataResp : CaliXWJGetCaliData
    {
        public uint KValue { get; set; }

        public int BValue { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            KValue = io.Walk(KValue);
            BValue = io.Walk(BValue);
        }
    }

    /// <summary>
    /// Write the coefficients of one segment into the box.
    /// </summary>
    public class CaliXWJSetCaliData : CaliXWJPacket
    {
        public CaliXWJSetCaliData()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_DATA)
        {
        }

        /// <summary>
        /// True when the box is to use the float pair.
        /// </summary>
        public bool IsfloatKB { get; set; }

        public uint KValue { get; set; }

        public int BValue { get; set; }

        public float fKValue { get; set; }

        public float fBValue { get; set; }

        public uint HighPoint { get; set; }

        public uint LowPoint { get; set; }

        /// <summary>
        /// 0-based segment.
        /// </summary>
        public byte CaliPlace1 { get; set; }

        public byte CaliPoints { get; set; }

        public byte CaliType { get; set; }

        /// <summary>
        /// 0-based current range (0 for a voltage segment).
        /// </summary>
        public byte CurRangeType { get; set; }

        /// <summary>
        /// 0-based voltage range (0 for a current segment).
        /// </summary>
        public byte VolRangeType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            IsfloatKB = io.Walk(IsfloatKB);
            KValue = io.Walk(KValue);
            BValue = io.Walk(BValue);
            fKValue = io.Walk(fKValue);
            fBValue = io.Walk(fBValue);
            HighPoint = io.Walk(HighPoint);
            LowPoint = io.Walk(LowPoint);
            CaliPlace1 = io.Walk(CaliPlace1);
            CaliPoints = io.Walk(CaliPoints);
            CaliType = io.Walk(CaliType);
            CurRangeType = io.Walk(CurRangeType);
            VolRangeType = io.Walk(VolRangeType);
        }
    }

    public class CaliXWJSetCaliDataResp : CaliXWJSetCaliData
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
    /// Store the calibration record: operator, time and software versions.
    /// </summary>
    public class CaliXWJSetCaliBaseInfo : CaliXWJPacket
    {
        /// <summary>
        /// Bytes of the operator name.
        /// </summary>
        internal const int PersonLen = 8;

        public CaliXWJSetCaliBaseInfo()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CALI_BASEINFO)
        {
        }

        /// <summary>
        /// Operator name, eight bytes, zero-padded.
        /// </summary>
        public byte[] CaliPersion { get; set; }

        /// <summary>
        /// Time of the calibration, as the desktop program codes it.
        /// </summary>
        public byte[] CaliDateTime { get; set; }

        public uint CaliSoftVer { get; set; }

        public uint CaliToolSoftVer { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CaliPersion = io.Walk(CaliPersion, PersonLen);
            CaliDateTime = io.WalkBlob(CaliDateTime);
            CaliSoftVer = io.Walk(CaliSoftVer);
            CaliToolSoftVer = io.Walk(CaliToolSoftVer);
        }
    }

    public class CaliXWJSetCaliBaseInfoResp : CaliXWJSetCaliBaseInfo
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
    /// The calibration record of a box. Byte 5 is the first byte of the operator name, also read
    /// directly (0 = no operator stored).
    /// </summary>
    public class CaliXWJGetCaliBaseInfoResp : CaliXWJPacket
    {
        public CaliXWJGetCaliBaseInfoResp()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_CALI_BASEINFO)
        {
        }

        /// <summary>
        /// Operator name, eight bytes, zero-padded.
        /// </summary>
        public byte[] CaliPersion { get; set; }

        public byte[] CaliDateTime { get; set; }

        public uint CaliSoftVer { get; set; }

        public uint CaliToolSoftVer { get; set; }

        /// <summary>
        /// How often the coefficients were changed.
        /// </summary>
        public uint kbChangeTime { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CaliPersion = io.Walk(CaliPersion, CaliXWJSetCaliBaseInfo.PersonLen);
            CaliDateTime = io.WalkBlob(CaliDateTime);
            CaliSoftVer = io.Walk(CaliSoftVer);
            CaliToolSoftVer = io.Walk(CaliToolSoftVer);
            kbChangeTime = io.Walk(kbChangeTime);
        }
    }
}
