namespace Common.Cail
{
    /// <summary>
    /// Context of one old-stack calibration request: what was asked, and what its reply brought
    /// back. It travels with the queued command and is handed to the parent with CaliOk.
    /// </summary>
    public class CailMessage
    {
        /// <summary>
        /// Session ID of the ZWJ frame that carried the request; a reply must carry the same.
        /// </summary>
        public uint SessionID { get; set; }

        public CailEnum.CaliPacketZWJType zwjPackType { get; set; }

        public CailEnum.CaliXWJPacketType xwjPackType { get; set; }

        /// <summary>
        /// Range the request is about (0-based).
        /// </summary>
        public int nRangeIndex { get; set; }

        /// <summary>
        /// Calibration segment the request is about (0-based).
        /// </summary>
        public int nSegIndex { get; set; }

        public CailEnum.StepADType stepADType { get; set; }

        /// <summary>
        /// Result code of the box's reply (0 = OK).
        /// </summary>
        public int Result { get; set; }

        public byte GreenStatus { get; set; }

        public byte RedStatus { get; set; }

        public byte pwrStatus { get; set; }

        /// <summary>
        /// Voltage read, in V.
        /// </summary>
        public double VolValue { get; set; }

        /// <summary>
        /// Current read, in A.
        /// </summary>
        public double CurrValue { get; set; }

        public double TempValue { get; set; }

        public CailBox box { get; set; }
    }
}
