namespace Common.NewCali
{
    /// <summary>
    /// K/B coefficients of one calibration segment of the new stack: the integer pairs as the box
    /// last reported them (before) and as calculated (after), the calculated float pairs, and the
    /// two calibration points of each fit.
    /// </summary>
    public class CaliXwjKB
    {
        public CaliXwjIntKB IntBeforKB { get; set; } = new CaliXwjIntKB();

        public CaliXwjIntKB IntAfterKB { get; set; } = new CaliXwjIntKB();

        public CaliXwjFloatKB FloatAfterKB { get; set; } = new CaliXwjFloatKB();

        public int AdHighPoint { get; set; }

        public int AdLowPoint { get; set; }

        public int DaHighPoint { get; set; }

        public int DaLowPoint { get; set; }
    }

    /// <summary>
    /// Integer K/B of the AD (sampling) and DA (output) fits.
    /// </summary>
    public class CaliXwjIntKB
    {
        public int AD_K { get; set; }

        public int AD_B { get; set; }

        public int DA_K { get; set; }

        public int DA_B { get; set; }
    }

    /// <summary>
    /// Float K/B of the AD (sampling) and DA (output) fits.
    /// </summary>
    public class CaliXwjFloatKB
    {
        public float AD_K { get; set; }

        public float AD_B { get; set; }

        public float DA_K { get; set; }

        public float DA_B { get; set; }
    }
}
