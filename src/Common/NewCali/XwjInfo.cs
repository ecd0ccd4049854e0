using System;

namespace Common.NewCali
{
    public class XwjSpecialFun
    {
        public bool IsHighPrecVer16 { get; set; }

        public bool IsHighPrecVer24 { get; set; }

        public bool IsCompatibilityHighPrecVer24 { get; set; }

        public bool IsMutiChlTool { get; set; }

        public bool IsSupportSpecPower { get; set; }

        public bool IsDVCopyCV { get; set; }

        public bool IsDCCopyCC { get; set; }

        public bool IsReducedXwjDateContent { get; set; }

        public bool IsSupportReverseCaliVolt { get; set; }

        public bool ReverseStatus { get; set; }

        public bool EEStatus { get; set; }

        public bool IsSupportEECheck { get; set; }

        public bool IsSupportZeroPointCali { get; set; }
    }

    /// <summary>
    /// The multimeter of a multimeter box, as read from or written to its device config.
    /// </summary>
    public class XwjMultimeterInfo
    {
        public uint MeterVoltRange { get; set; }

        public byte MeterVoltPrecision { get; set; }

        public uint MeterCurrRange { get; set; }

        public byte MeterCurrPrecision { get; set; }

        public byte MeterSampleType { get; set; }
    }

    /// <summary>
    /// Fixed information of a box: IDs, rights, multimeter binding and borrower. Dates are
    /// yyyyMMdd.
    /// </summary>
    public class XwjFixedInfo
    {
        public string Guid { get; set; } = string.Empty;

        public uint GuidDate { get; set; }

        /// <summary>
        /// Product serial number.
        /// </summary>
        public string Psn { get; set; } = string.Empty;

        public uint PsnDate { get; set; }

        /// <summary>
        /// Date until which the function rights hold.
        /// </summary>
        public uint EfectiveDate { get; set; }

        /// <summary>
        /// Nonzero when the function rights never expire.
        /// </summary>
        public byte Never { get; set; }

        /// <summary>
        /// Function rights (language and options).
        /// </summary>
        public byte[] FuncSet { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Customer part number.
        /// </summary>
        public string Cpn { get; set; } = string.Empty;

        public uint CpnDate { get; set; }

        public uint FirstCaliTime { get; set; }

        /// <summary>
        /// Serial number of the bound multimeter (up to 24 bytes).
        /// </summary>
        public byte[] BindMultimeterSn { get; set; } = Array.Empty<byte>();

        public uint BindMultimeterDate { get; set; }

        public string Borrower { get; set; } = string.Empty;

        public uint BorrowTime { get; set; }
    }
}
