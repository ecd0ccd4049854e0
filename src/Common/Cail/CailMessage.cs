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

        /// <summary>
        /// Type of the ZWJ frame sent.
        /// </summary>
        public CailEnum.CaliPacketZWJType zwjPackType { get; set; }

        /// <summary>
        /// Type of the XWJ packet sent inside it.
        /// </summary>
        public CailEnum.CaliXWJPacketType xwjPackType { get; set; }

        /// <summary>
        /// Range the request is about (0-based).
        /// </summary>
        public int nRangeIndex { get; set; }

        /// <summary>
        /// Calibration segment the request is about (0-based).
        /// </summary>
        public int nSegIndex { get; set; }

        /// <summary>
        /// Calibration step the request is about.
        /// </summary>
        public CailEnum.StepADType stepADType { get; set; }

        /// <summary>
        /// Result code of the box's reply (0 = OK).
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Green lamp of the fixture.
        /// </summary>
        public byte GreenStatus { get; set; }

        /// <summary>
        /// Red lamp of the fixture.
        /// </summary>
        public byte RedStatus { get; set; }

        /// <summary>
        /// Power state of the fixture.
        /// </summary>
        public byte pwrStatus { get; set; }

        /// <summary>
        /// Voltage read, in V.
        /// </summary>
        public double VolValue { get; set; }

        /// <summary>
        /// Current read, in A.
        /// </summary>
        public double CurrValue { get; set; }

        /// <summary>
        /// Temperature read, as the box sent it.
        /// </summary>
        public double TempValue { get; set; }

        /// <summary>
        /// The box the reply updated.
        /// </summary>
        public CailBox box { get; set; }
    }
}
