using System;

namespace Common
{
    /// <summary>
    /// The units that values travel in, and the range code of current limits.
    /// </summary>
    public static class Unit
    {
        /// <summary>
        /// One unit each: the unit a value has on the wire or in a setting. The members are
        /// distinct; <see cref="SystemUnit"/> gives each its size in the base units (V, A, Ah, Wh,
        /// ohm, degree Celsius, kPa, s), and several share one size.
        /// </summary>
        public enum UnitIndex
        {
            // Voltage.
            V,
            Vol,
            Volt,
            voltV,
            Unit_Volatge,
            Idx_Voltage,
            eUnitIndex_Volt,
            伏特,
            电压,

            // Current.
            mA,
            Ampere,
            Current,
            E_CURR_UNIT_MA,
            Idx_Current,
            curr0_0001ToUA,
            eUnitIndex_Current,
            安培,

            // Capacity and energy.
            mAh,
            eUnitIndex_Capacity,
            WH,
            eUnitIndex_Energy,

            // Resistance.
            Ohm,
            Impedance,
            Unit_Resistance,
            E_RESIST_UNIT_MOHM,
            Resistance_mΩ,

            // Temperature.
            Idx_Temperature,
            摄氏度,
            温度,

            // Pressure and time.
            气压,
            压力,
            时间,
            时长,
        }

        /// <summary>
        /// Values below this travel as they are in a current range code.
        /// </summary>
        internal const int PlainCodeLimit = 1 << 24;

        /// <summary>
        /// Offset of the decimal exponent in the top byte of a current range code.
        /// </summary>
        internal const int ExponentBias = 128;

        /// <summary>
        /// The current limit that a range code stands for, in the unit it was coded in: a code
        /// below 2^24 is the value itself; otherwise the low 24 bits hold the digits and the top
        /// byte the decimal exponent plus 128 (see <see cref="SystemUnit.GetZwjCurrRange"/>).
        /// </summary>
        public static double GetCurrRange(int code)
        {
            if (code >= 0 && code < PlainCodeLimit)
            {
                return code;
            }
            uint raw = unchecked((uint)code);
            int exponent = (int)(raw >> 24) - ExponentBias;
            return Scale(raw & 0xFFFFFF, exponent);
        }

        /// <summary>
        /// value * 10^exponent, dividing for negative exponents so that decimals come out exact.
        /// </summary>
        internal static double Scale(double value, int exponent)
        {
            return exponent < 0 ? value / Math.Pow(10, -exponent) : value * Math.Pow(10, exponent);
        }
    }
}
