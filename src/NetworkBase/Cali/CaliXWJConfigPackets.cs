using Common.Cail;

namespace NetworkBase
{
    /// <summary>
    /// Read (readOrSet 0) or set (1) the configuration of a board, a fixture or a multimeter box.
    /// </summary>
    public class CaliXWJSetDevConfig : CaliXWJPacket
    {
        public CaliXWJSetDevConfig()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_GET_SET_DEVICE_INFO)
        {
        }

        /// <summary>
        /// 0 = read, 1 = set.
        /// </summary>
        public byte readOrSet { get; set; }

        /// <summary>
        /// Device kind (CailEnum.DevKindType).
        /// </summary>
        public byte Type { get; set; }

        public bool isMeterDev { get; set; }

        public byte SampleRate { get; set; }

        public byte CVDSupport { get; set; }

        public byte LogicChlNum { get; set; }

        public byte LogicStart { get; set; }

        public byte DesignChlNum { get; set; }

        public ushort ToolLogicChlNum { get; set; }

        public ushort ToolDesignChlNum { get; set; }

        public uint MultimeterVoltRange { get; set; }

        public byte MultimeterVoltPrecision { get; set; }

        public uint MultimeterCurrRange { get; set; }

        public byte MultimeterCurrPrecision { get; set; }

        /// <summary>
        /// Shunt of the multimeter, in 0.0001 milliohm.
        /// </summary>
        public uint ResistanceValue { get; set; }

        /// <summary>
        /// Sampling of the multimeter.
        /// </summary>
        public byte XWJSampleType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            readOrSet = io.Walk(readOrSet);
            Type = io.Walk(Type);
            isMeterDev = io.Walk(isMeterDev);
            SampleRate = io.Walk(SampleRate);
            CVDSupport = io.Walk(CVDSupport);
            LogicChlNum = io.Walk(LogicChlNum);
            LogicStart = io.Walk(LogicStart);
            DesignChlNum = io.Walk(DesignChlNum);
            ToolLogicChlNum = io.Walk(ToolLogicChlNum);
            ToolDesignChlNum = io.Walk(ToolDesignChlNum);
            MultimeterVoltRange = io.Walk(MultimeterVoltRange);
            MultimeterVoltPrecision = io.Walk(MultimeterVoltPrecision);
            MultimeterCurrRange = io.Walk(MultimeterCurrRange);
            MultimeterCurrPrecision = io.Walk(MultimeterCurrPrecision);
            ResistanceValue = io.Walk(ResistanceValue);
            XWJSampleType = io.Walk(XWJSampleType);
        }
    }

    /// <summary>
    /// Reply to <see cref="CaliXWJSetDevConfig"/>: the configuration the box holds.
    /// </summary>
    public class CaliXWJSetDevConfigResp : CaliXWJSetDevConfig
    {
        /// <summary>
        /// Result 0, or 3 for a set.
        /// </summary>
        public override bool IsSuccess()
        {
            return Result == 0 || (Result == 3 && readOrSet == 1);
        }
    }

    /// <summary>
    /// Set the function rights (language), the bound multimeter or the borrower of a box;
    /// <see cref="setType"/> (CailEnum.eSetToolInfo) says which, and only that part is sent.
    /// </summary>
    public class CaliXWJSetEffectiveFunc : CaliXWJPacket
    {
        /// <summary>
        /// Bytes of a multimeter serial number.
        /// </summary>
        internal const int MeterSnLen = 24;

        /// <summary>
        /// Bytes of a borrower's name.
        /// </summary>
        internal const int PersonLen = 8;

        public CaliXWJSetEffectiveFunc()
            : base((byte)CailEnum.CaliXWJPacketType.ECaliXWJPacketType_SetEffectiveFunc)
        {
        }

        public byte setType { get; set; }

        /// <summary>
        /// Nonzero when the rights never expire.
        /// </summary>
        public byte never { get; set; }

        /// <summary>
        /// Date until which the rights hold (yyyyMMdd).
        /// </summary>
        public uint effective { get; set; }

        /// <summary>
        /// Function rights (language and options).
        /// </summary>
        public byte[] funcSet { get; set; }

        /// <summary>
        /// Serial number of the multimeter to bind, 24 bytes, zero-padded.
        /// </summary>
        public byte[] MutiMeterSN { get; set; }

        /// <summary>
        /// Date of the binding (yyyyMMdd).
        /// </summary>
        public uint BindSNTime { get; set; }

        /// <summary>
        /// Borrower's name, eight bytes, zero-padded.
        /// </summary>
        public byte[] BorrowPerson { get; set; }

        /// <summary>
        /// Date of the borrowing (yyyyMMdd).
        /// </summary>
        public uint BorrowTime { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            setType = io.Walk(setType);
            switch ((CailEnum.eSetToolInfo)setType)
            {
                case CailEnum.eSetToolInfo.ESetToolInfo_SetOptionalFunction:
                    never = io.Walk(never);
                    effective = io.Walk(effective);
                    funcSet = io.WalkBlob(funcSet);
                    break;
                case CailEnum.eSetToolInfo.ESetToolInfo_BindDevice:
                    MutiMeterSN = io.Walk(MutiMeterSN, MeterSnLen);
                    BindSNTime = io.Walk(BindSNTime);
                    break;
                case CailEnum.eSetToolInfo.ESetToolInfo_BindDate:
                    BorrowPerson = io.Walk(BorrowPerson, PersonLen);
                    BorrowTime = io.Walk(BorrowTime);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Read one kind of fixed information; <see cref="infoType"/> (CailEnum.eGetFixInfo) says
    /// which.
    /// </summary>
    public class CaliXWJGetFixInfo : CaliXWJPacket
    {
        public CaliXWJGetFixInfo()
            : base((byte)CailEnum.CaliXWJPacketType.ECaliXWJPacketType_GetFixInfo)
        {
        }

        public byte infoType { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            infoType = io.Walk(infoType);
        }
    }

    /// <summary>
    /// Reply to <see cref="CaliXWJGetFixInfo"/>: only the fields of the kind asked for are sent.
    /// Dates are yyyyMMdd.
    /// </summary>
    public class CaliXWJGetFixInfoResp : CaliXWJGetFixInfo
    {
        public string GuidCode { get; set; }

        public uint GUIDDate { get; set; }

        /// <summary>
        /// Product serial number.
        /// </summary>
        public string PSN { get; set; }

        public uint PSNDate { get; set; }

        /// <summary>
        /// Date until which the function rights hold.
        /// </summary>
        public uint efectiveDate { get; set; }

        /// <summary>
        /// Nonzero when the rights never expire.
        /// </summary>
        public byte Never { get; set; }

        /// <summary>
        /// Function rights.
        /// </summary>
        public byte[] funcSet { get; set; }

        /// <summary>
        /// Customer part number.
        /// </summary>
        public string CPN { get; set; }

        public uint CPN_PSN_Date { get; set; }

        public uint firstCaliTime { get; set; }

        /// <summary>
        /// Serial number of the bound multimeter, 24 bytes.
        /// </summary>
        public byte[] BindMutiMeterSn { get; set; }

        public uint BindTime { get; set; }

        /// <summary>
        /// Borrower's name, eight bytes.
        /// </summary>
        public byte[] BorrowPerson { get; set; }

        public uint BorrowTime { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            switch ((CailEnum.eGetFixInfo)infoType)
            {
                case CailEnum.eGetFixInfo.guid:
                    GuidCode = io.WalkText(GuidCode);
                    GUIDDate = io.Walk(GUIDDate);
                    break;
                case CailEnum.eGetFixInfo.psn:
                    PSN = io.WalkText(PSN);
                    PSNDate = io.Walk(PSNDate);
                    efectiveDate = io.Walk(efectiveDate);
                    Never = io.Walk(Never);
                    funcSet = io.WalkBlob(funcSet);
                    break;
                case CailEnum.eGetFixInfo.cpn:
                    CPN = io.WalkText(CPN);
                    CPN_PSN_Date = io.Walk(CPN_PSN_Date);
                    firstCaliTime = io.Walk(firstCaliTime);
                    break;
                case CailEnum.eGetFixInfo.deviceBind:
                    BindMutiMeterSn = io.Walk(BindMutiMeterSn, CaliXWJSetEffectiveFunc.MeterSnLen);
                    BindTime = io.Walk(BindTime);
                    break;
                case CailEnum.eGetFixInfo.deviceBorrow:
                    BorrowPerson = io.Walk(BorrowPerson, CaliXWJSetEffectiveFunc.PersonLen);
                    BorrowTime = io.Walk(BorrowTime);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The special functions a box supports.
    /// </summary>
    public class CaliXWJPeculiarFunctionResp : CaliXWJPacket
    {
        public CaliXWJPeculiarFunctionResp()
            : base((byte)CailEnum.CaliXWJPacketType.PeculiarFunction)
        {
        }

        /// <summary>
        /// High-precision grade (16-bit boards).
        /// </summary>
        public bool HighPrecision { get; set; }

        /// <summary>
        /// 24-bit high precision.
        /// </summary>
        public bool HighPrecision_24 { get; set; }

        /// <summary>
        /// 24-bit high precision in compatibility mode.
        /// </summary>
        public bool HighPrecision_24_CompatibilityPrecision { get; set; }

        /// <summary>
        /// The fixture drives several channels.
        /// </summary>
        public bool MutiChlTool { get; set; }

        /// <summary>
        /// The fixture has a special voltage source.
        /// </summary>
        public bool SpecVoltSource { get; set; }

        /// <summary>
        /// Discharge-voltage coefficients are copied from the charge-voltage ones.
        /// </summary>
        public bool DVCopyCV { get; set; }

        /// <summary>
        /// Discharge-current coefficients are copied from the charge-current ones.
        /// </summary>
        public bool DCCopyCC { get; set; }

        /// <summary>
        /// The box sends reduced data.
        /// </summary>
        public bool ReducedXwjDateContent { get; set; }

        public bool SupportReverseCalibration { get; set; }

        /// <summary>
        /// Reverse-voltage calibration is on.
        /// </summary>
        public bool ReverseCalibrationStatus { get; set; }

        /// <summary>
        /// State of the coefficient EEPROM.
        /// </summary>
        public bool EEStatus { get; set; }

        public bool SupportEECheck { get; set; }

        public bool SupportZeroPointCali { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            HighPrecision = io.Walk(HighPrecision);
            HighPrecision_24 = io.Walk(HighPrecision_24);
            HighPrecision_24_CompatibilityPrecision = io.Walk(HighPrecision_24_CompatibilityPrecision);
            MutiChlTool = io.Walk(MutiChlTool);
            SpecVoltSource = io.Walk(SpecVoltSource);
            DVCopyCV = io.Walk(DVCopyCV);
            DCCopyCC = io.Walk(DCCopyCC);
            ReducedXwjDateContent = io.Walk(ReducedXwjDateContent);
            SupportReverseCalibration = io.Walk(SupportReverseCalibration);
            ReverseCalibrationStatus = io.Walk(ReverseCalibrationStatus);
            EEStatus = io.Walk(EEStatus);
            SupportEECheck = io.Walk(SupportEECheck);
            SupportZeroPointCali = io.Walk(SupportZeroPointCali);
        }
    }

    /// <summary>
    /// Switch the DC power of one position of a press-bed layer.
    /// </summary>
    public class CaliXWJCtrlPower : CaliXWJPacket
    {
        public CaliXWJCtrlPower()
            : base((byte)CailEnum.CaliXWJPacketType.PRTCL_CALI_CTRL_POWER)
        {
        }

        /// <summary>
        /// Layer.
        /// </summary>
        public byte Floor { get; set; }

        /// <summary>
        /// 0 = power on, 1 = power off.
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// Position on the layer.
        /// </summary>
        public byte PlantPlace { get; set; }

        /// <summary>
        /// Bus address of the power board (in the body; the header keeps the box index).
        /// </summary>
        public new byte BoardAddr { get; set; }

        protected override void Fields(PacketIO io)
        {
            base.Fields(io);
            Floor = io.Walk(Floor);
            Status = io.Walk(Status);
            PlantPlace = io.Walk(PlantPlace);
            BoardAddr = io.Walk(BoardAddr);
        }
    }

    public class CaliXWJCtrlPowerResp : CaliXWJCtrlPower
    {
    }
}
