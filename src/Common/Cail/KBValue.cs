namespace Common.Cail
{
    /// <summary>
    /// K/B coefficients of one calibration segment of the old stack: AD (sampling) and DA (output),
    /// as integers and floats, the two calibration points, and the values last read back from the
    /// box.
    /// </summary>
    public class KBValue
    {
        public int lAD_K { get; set; }

        public int lAD_B { get; set; }

        public int lADHighPoint { get; set; }

        public int lADLowPoint { get; set; }

        public int lDA_K { get; set; }

        public int lDA_B { get; set; }

        public int lDAHighPoint { get; set; }

        public int lDALowPoint { get; set; }

        public int lAD_K_Save { get; set; }

        public int lAD_B_Save { get; set; }

        public int lDA_K_Save { get; set; }

        public int lDA_B_Save { get; set; }

        public float fAD_K { get; set; }

        public float fAD_B { get; set; }

        public float fDA_K { get; set; }

        public float fDA_B { get; set; }
    }
}
