using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Calibration mode of a fixture channel: an inner-resistance mode (mode, range, channel) or
    /// an output mode (also the output voltage and its source).
    /// </summary>
    public class CaliXWJSetToolMode : CaliXWJPacket
    {
        public CaliXWJSetToolMode()
            : base((byte)CailEnum.CaliXWJPacketType.SetToolMode)
        {
        }

        public byte CalMode { get; set; }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte range { get; set; }

        /// <summary>
        /// 0-based channel.
        /// </summary>
        public short Chl { get; set; }

        public byte VolRef { get; set; }

        /// <summary>
        /// Output voltage, in 0.1 mV.
        /// </summary>
        public int Voltage { get; set; }

        public byte PwrSrcType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CalMode = io.Walk(CalMode);
            range = io.Walk(range);
            Chl = io.Walk(Chl);
            VolRef = io.Walk(VolRef);
            Voltage = io.Walk(Voltage);
            PwrSrcType = io.Walk(PwrSrcType);
        }
    }

    public class CaliXWJSetToolModeResp : CaliXWJSetToolMode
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
    /// Output voltage of a fixture channel.
    /// </summary>
    public class CaliXWJSetToolOutPutVoltage : CaliXWJPacket
    {
        public CaliXWJSetToolOutPutVoltage()
            : base((byte)CailEnum.CaliXWJPacketType.SetToolOutPutVoltage)
        {
        }

        /// <summary>
        /// Output voltage, in 0.1 mV.
        /// </summary>
        public uint Voltage { get; set; }

        public byte PwrSrcType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            Voltage = io.Walk(Voltage);
            PwrSrcType = io.Walk(PwrSrcType);
        }
    }

    public class CaliXWJSetToolOutPutVoltageResp : CaliXWJSetToolOutPutVoltage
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
    /// The reading of the box's multimeter.
    /// </summary>
    public class CaliXWJGetMeterValueResp : CaliXWJPacket
    {
        public CaliXWJGetMeterValueResp()
            : base((byte)CailEnum.CaliXWJPacketType.GetMeterValue)
        {
        }

        /// <summary>
        /// The reading, in 0.1 mV for a voltage and in the box's current unit for a current.
        /// </summary>
        public int RealValue { get; set; }

        /// <summary>
        /// Any result but 0xFE and 0xFF (no reading).
        /// </summary>
        public override bool IsSuccess()
        {
            return Result != 0xFE && Result != 0xFF;
        }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            RealValue = io.Walk(RealValue);
        }
    }

    /// <summary>
    /// The shunt a fixture uses in a range.
    /// </summary>
    public class CaliXWJGetResisValue : CaliXWJPacket
    {
        public CaliXWJGetResisValue()
            : base((byte)CailEnum.CaliXWJPacketType.CaliGetResisValueReq)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndexNum { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndexNum = io.Walk(rangeIndexNum);
        }
    }

    public class CaliXWJGetResisValueResp : CaliXWJGetResisValue
    {
        /// <summary>
        /// The shunt in milliohm: a plain number from check fixtures, the bits of a 32-bit float
        /// from the others.
        /// </summary>
        public uint ResisValue { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            ResisValue = io.Walk(ResisValue);
        }
    }

    /// <summary>
    /// Set the shunt a fixture uses in a range.
    /// </summary>
    public class CaliXWJSetResisValue : CaliXWJPacket
    {
        public CaliXWJSetResisValue()
            : base((byte)CailEnum.CaliXWJPacketType.CaliSetResisValueReq)
        {
        }

        /// <summary>
        /// 0-based range.
        /// </summary>
        public byte rangeIndexNum { get; set; }

        /// <summary>
        /// The shunt in milliohm, the four bytes of a 32-bit float.
        /// </summary>
        public byte[] NewValue { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            rangeIndexNum = io.Walk(rangeIndexNum);
            NewValue = io.Walk(NewValue, 4);
        }
    }

    public class CaliXWJSetResisValueResp : CaliXWJSetResisValue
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
    /// Read or set the pressure-sensor parameters or the temperature offsets of the eight aux
    /// channels; <see cref="CmdType"/> says which.
    /// </summary>
    public class CaliXWJPresureOrTempSet : CaliXWJPacket
    {
        public CaliXWJPresureOrTempSet()
            : base((byte)CailEnum.CaliXWJPacketType.PresureOrTempSet)
        {
        }

        public CailEnum.GetOrSetPresureOrTemp CmdType { get; set; }

        public short tempOffset1 { get; set; }

        public short tempOffset2 { get; set; }

        public short tempOffset3 { get; set; }

        public short tempOffset4 { get; set; }

        public short tempOffset5 { get; set; }

        public short tempOffset6 { get; set; }

        public short tempOffset7 { get; set; }

        public short tempOffset8 { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            CmdType = (CailEnum.GetOrSetPresureOrTemp)io.Walk((byte)CmdType);
            tempOffset1 = io.Walk(tempOffset1);
            tempOffset2 = io.Walk(tempOffset2);
            tempOffset3 = io.Walk(tempOffset3);
            tempOffset4 = io.Walk(tempOffset4);
            tempOffset5 = io.Walk(tempOffset5);
            tempOffset6 = io.Walk(tempOffset6);
            tempOffset7 = io.Walk(tempOffset7);
            tempOffset8 = io.Walk(tempOffset8);
        }
    }

    /// <summary>
    /// Reply to <see cref="CaliXWJPresureOrTempSet"/>: the values the box holds.
    /// </summary>
    public class CaliXWJPresureOrTempSetResp : CaliXWJPresureOrTempSet
    {
        /// <summary>
        /// Result 0 or 2.
        /// </summary>
        public override bool IsSuccess()
        {
            return IsResultOkOr(2);
        }
    }

    /// <summary>
    /// Run-time state of a fixture channel.
    /// </summary>
    public class CaliXWJGetToolRTInfo : CaliXWJPacket
    {
        public CaliXWJGetToolRTInfo()
            : base((byte)CailEnum.CaliXWJPacketType.GetToolRT)
        {
        }
    }

    /// <summary>
    /// Reply to <see cref="CaliXWJGetToolRTInfo"/>. The new stack reads it as a
    /// <see cref="CaliXWJGetVoltCurrResp"/>, so voltage and current come first, behind a byte
    /// where that reply has its sample type.
    /// </summary>
    public class CaliXWJGetToolRTInfoResp : CaliXWJGetToolRTInfo
    {
        /// <summary>
        /// Voltage of the fixture channel, in 0.1 mV.
        /// </summary>
        public int VolValue { get; set; }

        /// <summary>
        /// Current of the fixture channel, in the box's current unit.
        /// </summary>
        public int CurrValue { get; set; }

        public byte GreenStatus { get; set; }

        public byte RedStatus { get; set; }

        public byte pwrStatus { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            io.Walk((byte)0);
            VolValue = io.Walk(VolValue);
            CurrValue = io.Walk(CurrValue);
            GreenStatus = io.Walk(GreenStatus);
            RedStatus = io.Walk(RedStatus);
            pwrStatus = io.Walk(pwrStatus);
        }
    }

    /// <summary>
    /// Reset the board.
    /// </summary>
    public class CaliXWJSetResetValue : CaliXWJPacket
    {
        public CaliXWJSetResetValue()
            : base((byte)CailEnum.CaliXWJPacketType.SetResetValue)
        {
        }
    }

    public class CaliXWJSetResetValueResp : CaliXWJSetResetValue
    {
    }

    /// <summary>
    /// Status (heartbeat) of the board.
    /// </summary>
    public class CaliXWJCheckDevStatus : CaliXWJPacket
    {
        public CaliXWJCheckDevStatus()
            : base((byte)CailEnum.CaliXWJPacketType.CheckDevStatus)
        {
        }
    }

    public class CaliXWJCheckDevStatusResp : CaliXWJCheckDevStatus
    {
        /// <summary>
        /// Error flags, one per bit.
        /// </summary>
        public uint DevStatusErrCode { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            DevStatusErrCode = io.Walk(DevStatusErrCode);
        }
    }
}
