using System;

namespace Common.NewCali
{
    /// <summary>
    /// Special functions a box reports.
    /// </summary>
    public class XwjSpecialFun
    {
        /// <summary>
        /// High-precision grade (16-bit boards).
        /// </summary>
        public bool IsHighPrecVer16 { get; set; }

        /// <summary>
        /// 24-bit high precision.
        /// </summary>
        public bool IsHighPrecVer24 { get; set; }

        /// <summary>
        /// 24-bit high precision in compatibility mode.
        /// </summary>
        public bool IsCompatibilityHighPrecVer24 { get; set; }

        /// <summary>
        /// The fixture drives several channels.
        /// </summary>
        public bool IsMutiChlTool { get; set; }

        /// <summary>
        /// The fixture has a special voltage source.
        /// </summary>
        public bool IsSupportSpecPower { get; set; }

        /// <summary>
        /// Discharge-voltage coefficients are copied from the charge-voltage ones.
        /// </summary>
        public bool IsDVCopyCV { get; set; }

        /// <summary>
        /// Discharge-current coefficients are copied from the charge-current ones.
        /// </summary>
        public bool IsDCCopyCC { get; set; }

        /// <summary>
        /// The box sends reduced data.
        /// </summary>
        public bool IsReducedXwjDateContent { get; set; }

        /// <summary>
        /// The box supports reverse-voltage calibration.
        /// </summary>
        public bool IsSupportReverseCaliVolt { get; set; }

        /// <summary>
        /// Reverse-voltage calibration is on.
        /// </summary>
        public bool ReverseStatus { get; set; }

        /// <summary>
        /// State of the coefficient EEPROM.
        /// </summary>
        public bool EEStatus { get; set; }

        /// <summary>
        /// The box can check its EEPROM.
        /// </summary>
        public bool IsSupportEECheck { get; set; }

        /// <summary>
        /// The box supports zero-point calibration.
        /// </summary>
        public bool IsSupportZeroPointCali { get; set; }
    }

    /// <summary>
    /// The multimeter of a multimeter box, as read from or written to its device config.
    /// </summary>
    public class XwjMultimeterInfo
    {
        /// <summary>
        /// Voltage range.
        /// </summary>
        public uint MeterVoltRange { get; set; }

        /// <summary>
        /// Voltage precision.
        /// </summary>
        public byte MeterVoltPrecision { get; set; }

        /// <summary>
        /// Current range.
        /// </summary>
        public uint MeterCurrRange { get; set; }

        /// <summary>
        /// Current precision.
        /// </summary>
        public byte MeterCurrPrecision { get; set; }

        /// <summary>
        /// Sampling of the multimeter.
        /// </summary>
        public byte MeterSampleType { get; set; }
    }

    /// <summary>
    /// Fixed information of a box: IDs, rights, multimeter binding and borrower. Dates are
    /// yyyyMMdd.
    /// </summary>
    public class XwjFixedInfo
    {
        /// <summary>
        /// Unique ID.
        /// </summary>
        public string Guid { get; set; } = string.Empty;

        /// <summary>
        /// Date the ID was written.
        /// </summary>
        public uint GuidDate { get; set; }

        /// <summary>
        /// Product serial number.
        /// </summary>
        public string Psn { get; set; } = string.Empty;

        /// <summary>
        /// Date the serial number was written.
        /// </summary>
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

        /// <summary>
        /// Date the part number was written.
        /// </summary>
        public uint CpnDate { get; set; }

        /// <summary>
        /// Date of the first calibration.
        /// </summary>
        public uint FirstCaliTime { get; set; }

        /// <summary>
        /// Serial number of the bound multimeter (up to 24 bytes).
        /// </summary>
        public byte[] BindMultimeterSn { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Date the multimeter was bound.
        /// </summary>
        public uint BindMultimeterDate { get; set; }

        /// <summary>
        /// Who borrowed the box.
        /// </summary>
        public string Borrower { get; set; } = string.Empty;

        /// <summary>
        /// Date of the borrowing.
        /// </summary>
        public uint BorrowTime { get; set; }
    }
}
