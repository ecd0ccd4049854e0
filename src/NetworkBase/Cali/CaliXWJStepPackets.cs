using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Drive a channel with one step in a range chosen by the user; the four step packets share
    /// this layout, so one reply class reads the replies of all four.
    /// </summary>
    public abstract class CaliXWJSetStep : CaliXWJPacket
    {
        protected CaliXWJSetStep(byte xwjCmdID)
            : base(xwjCmdID)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte CurRangeType { get; set; }

        public uint SetValue { get; set; }

        /// <summary>
        /// 1 when the range is the user's choice, 0 to let the box choose.
        /// </summary>
        public byte SelectRangeByUser { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CurRangeType = io.Walk(CurRangeType);
            SetValue = io.Walk(SetValue);
            SelectRangeByUser = io.Walk(SelectRangeByUser);
        }
    }

    /// <summary>
    /// Constant-voltage charge step.
    /// </summary>
    public class CaliXWJSetStepCV : CaliXWJSetStep
    {
        public CaliXWJSetStepCV()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CV)
        {
        }
    }

    /// <summary>
    /// Reply to any of the four step packets.
    /// </summary>
    public class CaliXWJSetStepCVResp : CaliXWJSetStepCV
    {
    }

    /// <summary>
    /// Constant-voltage discharge step.
    /// </summary>
    public class CaliXWJSetStepDV : CaliXWJSetStep
    {
        public CaliXWJSetStepDV()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DV)
        {
        }
    }

    /// <summary>
    /// Constant-current charge step.
    /// </summary>
    public class CaliXWJSetStepCC : CaliXWJSetStep
    {
        public CaliXWJSetStepCC()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_CC)
        {
        }
    }

    /// <summary>
    /// Constant-current discharge step.
    /// </summary>
    public class CaliXWJSetStepDC : CaliXWJSetStep
    {
        public CaliXWJSetStepDC()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_STEP_DC)
        {
        }
    }

    /// <summary>
    /// Voltage and current a channel samples.
    /// </summary>
    public class CaliXWJGetSampleInfo : CaliXWJPacket
    {
        public CaliXWJGetSampleInfo()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SAMPLE_INFO)
        {
        }

        public byte SampleType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            SampleType = io.Walk(SampleType);
        }
    }

    public class CaliXWJGetSampleInfoResp : CaliXWJGetSampleInfo
    {
        /// <summary>
        /// Voltage, in 0.1 mV.
        /// </summary>
        public int VolValue { get; set; }

        /// <summary>
        /// Current, in the box's current unit.
        /// </summary>
        public int CurValue { get; set; }

        /// <summary>
        /// Result 0 or 6.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(6);
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            VolValue = io.Walk(VolValue);
            CurValue = io.Walk(CurValue);
        }
    }

    /// <summary>
    /// Raw calibration voltage and current of a channel.
    /// </summary>
    public class CaliXWJGetVoltCurr : CaliXWJPacket
    {
        public CaliXWJGetVoltCurr()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_VOLT_CURR)
        {
        }

        public byte SampleType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            SampleType = io.Walk(SampleType);
        }
    }

    public class CaliXWJGetVoltCurrResp : CaliXWJGetVoltCurr
    {
        /// <summary>
        /// Voltage, in 0.1 mV.
        /// </summary>
        public int VolValue { get; set; }

        /// <summary>
        /// Current, in the box's current unit.
        /// </summary>
        public int CurrValue { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            VolValue = io.Walk(VolValue);
            CurrValue = io.Walk(CurrValue);
        }
    }

    /// <summary>
    /// Start zero-point calibration of a channel in the given ranges.
    /// </summary>
    public class CaliXWJStartZeroPoint : CaliXWJPacket
    {
        public CaliXWJStartZeroPoint()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_START_ZERO_POINT)
        {
        }

        public byte ZeroCaliType { get; set; }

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
            ZeroCaliType = io.Walk(ZeroCaliType);
            CurRangeType = io.Walk(CurRangeType);
            VolRangeType = io.Walk(VolRangeType);
        }
    }

    public class CaliXWJGetStartZeroPointResp : CaliXWJStartZeroPoint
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
    /// Shut a channel off.
    /// </summary>
    public class CaliXWJSetChannelShutResp : CaliXWJPacket
    {
        public CaliXWJSetChannelShutResp()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_CHNL_SHUT)
        {
        }
    }

    /// <summary>
    /// Voltage and temperature of an aux channel.
    /// </summary>
    public class CaliXWJGetAucChannelValueResp : CaliXWJPacket
    {
        public CaliXWJGetAucChannelValueResp()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_CHNL_VALUE)
        {
        }

        /// <summary>
        /// Voltage, in 0.1 mV.
        /// </summary>
        public int VolValue { get; set; }

        public int TempValue { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            VolValue = io.Walk(VolValue);
            TempValue = io.Walk(TempValue);
        }
    }

    /// <summary>
    /// Temperature limits, precision and sensor type of a box.
    /// </summary>
    public class CaliXWJGetTemperatureValueResp : CaliXWJPacket
    {
        public CaliXWJGetTemperatureValueResp()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_AUX_TPRTURE_RESIST)
        {
        }

        /// <summary>
        /// Upper limit, in 0.1 degree Celsius.
        /// </summary>
        public short MaxTemperatureLimit { get; set; }

        /// <summary>
        /// Lower limit, in 0.1 degree Celsius.
        /// </summary>
        public short MinTemperatureLimit { get; set; }

        public byte TemperaturePrecision { get; set; }

        public byte TemperatureType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            MaxTemperatureLimit = io.Walk(MaxTemperatureLimit);
            MinTemperatureLimit = io.Walk(MinTemperatureLimit);
            TemperaturePrecision = io.Walk(TemperaturePrecision);
            TemperatureType = io.Walk(TemperatureType);
        }
    }

    /// <summary>
    /// One package of a sensor's resistance table: the table header (limits and step) or seven
    /// table values, whichever the sender fills.
    /// </summary>
    public class CaliXWJSetTresistorTable : CaliXWJPacket
    {
        public CaliXWJSetTresistorTable()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TPRTURE_RESIST)
        {
        }

        public byte PackageNo { get; set; }

        public byte SensorType { get; set; }

        public int Data0 { get; set; }

        public int Data1 { get; set; }

        public int Data2 { get; set; }

        public int Data3 { get; set; }

        public int Data4 { get; set; }

        public int Data5 { get; set; }

        public int Data6 { get; set; }

        public short MaxTemprature { get; set; }

        public short MinTemprature { get; set; }

        /// <summary>
        /// Temperature step between table values.
        /// </summary>
        public byte TempratuACKace { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            PackageNo = io.Walk(PackageNo);
            SensorType = io.Walk(SensorType);
            Data0 = io.Walk(Data0);
            Data1 = io.Walk(Data1);
            Data2 = io.Walk(Data2);
            Data3 = io.Walk(Data3);
            Data4 = io.Walk(Data4);
            Data5 = io.Walk(Data5);
            Data6 = io.Walk(Data6);
            MaxTemprature = io.Walk(MaxTemprature);
            MinTemprature = io.Walk(MinTemprature);
            TempratuACKace = io.Walk(TempratuACKace);
        }
    }

    public class CaliXWJSetTresistorTableResp : CaliXWJSetTresistorTable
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
    /// Ask for the result of the last operation.
    /// </summary>
    public class CaliXWJCheckOperaResult : CaliXWJPacket
    {
        public CaliXWJCheckOperaResult()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_CHECK_OPERA_RESULT)
        {
        }

        public byte CheckType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CheckType = io.Walk(CheckType);
        }
    }

    public class CaliXWJCheckOperaResultResp : CaliXWJCheckOperaResult
    {
    }

    /// <summary>
    /// Begin or end the calibration of a channel (the type tells which).
    /// </summary>
    public class CaliXWJBeginCaliResp : CaliXWJPacket
    {
        public CaliXWJBeginCaliResp()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_BEGIN_CALI)
        {
        }

        /// <summary>
        /// Result 0 or 3.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(3);
        }
    }

    /// <summary>
    /// Number of valid voltage and current ranges.
    /// </summary>
    public class CaliXWJSetValidRangeNum : CaliXWJPacket
    {
        public CaliXWJSetValidRangeNum()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_VALID_RANGE_NUM)
        {
        }

        public byte VolRangeNum { get; set; }

        public byte CurRangeNum { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            VolRangeNum = io.Walk(VolRangeNum);
            CurRangeNum = io.Walk(CurRangeNum);
        }
    }

    public class CaliXWJSetValidRangeNumResp : CaliXWJSetValidRangeNum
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
    /// Temperature sensor type of the aux channels.
    /// </summary>
    public class CaliXWJSetTempType : CaliXWJPacket
    {
        public CaliXWJSetTempType()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_SET_TEMP_TYPE)
        {
        }

        public byte TempType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            TempType = io.Walk(TempType);
        }
    }

    public class CaliXWJSetTempTypeResp : CaliXWJSetTempType
    {
        /// <summary>
        /// Result 0 or 3.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(3);
        }
    }
}
