namespace Common.Cail
{
    /// <summary>
    /// K/B coefficients of one calibration segment of the old stack: AD (sampling) and DA (output),
    /// as integers and floats, the two calibration points, and the values last read back from the
    /// box.
    /// </summary>
    public class KBValue
    {
        /// <summary>
        /// AD slope.
        /// </summary>
        public int lAD_K { get; set; }

        /// <summary>
        /// AD offset.
        /// </summary>
        public int lAD_B { get; set; }

        /// <summary>
        /// High calibration point of the AD fit.
        /// </summary>
        public int lADHighPoint { get; set; }

        /// <summary>
        /// Low calibration point of the AD fit.
        /// </summary>
        public int lADLowPoint { get; set; }

        /// <summary>
        /// DA slope.
        /// </summary>
        public int lDA_K { get; set; }

        /// <summary>
        /// DA offset.
        /// </summary>
        public int lDA_B { get; set; }

        /// <summary>
        /// High calibration point of the DA fit.
        /// </summary>
        public int lDAHighPoint { get; set; }

        /// <summary>
        /// Low calibration point of the DA fit.
        /// </summary>
        public int lDALowPoint { get; set; }

        /// <summary>
        /// AD slope read back from the box.
        /// </summary>
        public int lAD_K_Save { get; set; }

        /// <summary>
        /// AD offset read back from the box.
        /// </summary>
        public int lAD_B_Save { get; set; }

        /// <summary>
        /// DA slope read back from the box.
        /// </summary>
        public int lDA_K_Save { get; set; }

        /// <summary>
        /// DA offset read back from the box.
        /// </summary>
        public int lDA_B_Save { get; set; }

        /// <summary>
        /// AD slope as a float.
        /// </summary>
        public float fAD_K { get; set; }

        /// <summary>
        /// AD offset as a float.
        /// </summary>
        public float fAD_B { get; set; }

        /// <summary>
        /// DA slope as a float.
        /// </summary>
        public float fDA_K { get; set; }

        /// <summary>
        /// DA offset as a float.
        /// </summary>
        public float fDA_B { get; set; }
    }
}
