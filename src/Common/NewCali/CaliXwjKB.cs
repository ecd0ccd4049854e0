namespace Common.NewCali
{
    /// <summary>
    /// K/B coefficients of one calibration segment of the new stack: the integer pairs as the box
    /// last reported them (before) and as calculated (after), the calculated float pairs, and the
    /// two calibration points of each fit.
    /// </summary>
    public class CaliXwjKB
    {
        /// <summary>
        /// Integer coefficients the box reported.
        /// </summary>
        public CaliXwjIntKB IntBeforKB { get; set; } = new CaliXwjIntKB();

        /// <summary>
        /// Integer coefficients calculated for the box.
        /// </summary>
        public CaliXwjIntKB IntAfterKB { get; set; } = new CaliXwjIntKB();

        /// <summary>
        /// Float coefficients calculated for the box.
        /// </summary>
        public CaliXwjFloatKB FloatAfterKB { get; set; } = new CaliXwjFloatKB();

        /// <summary>
        /// High calibration point of the AD fit.
        /// </summary>
        public int AdHighPoint { get; set; }

        /// <summary>
        /// Low calibration point of the AD fit.
        /// </summary>
        public int AdLowPoint { get; set; }

        /// <summary>
        /// High calibration point of the DA fit.
        /// </summary>
        public int DaHighPoint { get; set; }

        /// <summary>
        /// Low calibration point of the DA fit.
        /// </summary>
        public int DaLowPoint { get; set; }
    }

    /// <summary>
    /// Integer K/B of the AD (sampling) and DA (output) fits.
    /// </summary>
    public class CaliXwjIntKB
    {
        /// <summary>
        /// AD slope.
        /// </summary>
        public int AD_K { get; set; }

        /// <summary>
        /// AD offset.
        /// </summary>
        public int AD_B { get; set; }

        /// <summary>
        /// DA slope.
        /// </summary>
        public int DA_K { get; set; }

        /// <summary>
        /// DA offset.
        /// </summary>
        public int DA_B { get; set; }
    }

    /// <summary>
    /// Float K/B of the AD (sampling) and DA (output) fits.
    /// </summary>
    public class CaliXwjFloatKB
    {
        /// <summary>
        /// AD slope.
        /// </summary>
        public float AD_K { get; set; }

        /// <summary>
        /// AD offset.
        /// </summary>
        public float AD_B { get; set; }

        /// <summary>
        /// DA slope.
        /// </summary>
        public float DA_K { get; set; }

        /// <summary>
        /// DA offset.
        /// </summary>
        public float DA_B { get; set; }
    }
}
