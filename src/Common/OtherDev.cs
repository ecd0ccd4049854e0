namespace Common
{
    /// <summary>
    /// External devices a ZWJ maps to channels.
    /// </summary>
    public class OtherDev
    {
        /// <summary>
        /// External device kind, as the wire numbers it (device info, temperature-box map).
        /// Wire code 0 is the temperature chamber, which the code names three ways.
        /// </summary>
        public enum type
        {
            TempBox = 0,
            ZWJ_NONE = 0,
            None = 0,
            /// <summary>Water probe (water level meter).</summary>
            WaterProbe = 1,
            WaterTempbox = 1,
            /// <summary>Pressure box.</summary>
            PressuerTempbox = 2,
            HeightGuageChl = 3,
            /// <summary>Insulation / ambient temperature box.</summary>
            IRTempbox = 4,
        }
    }
}
