using System;

namespace Common
{
    /// <summary>
    /// Converts values between the units of <see cref="Unit.UnitIndex"/> and the base units the
    /// client keeps (V, A, Ah, Wh, ohm, degree Celsius, kPa, s).
    /// </summary>
    public static class SystemUnit
    {
        /// <summary>
        /// Size of one unit in the base unit of its quantity, as a power of ten.
        /// </summary>
        private static int Exponent(Unit.UnitIndex unit)
        {
            switch (unit)
            {
                // Devices and fixtures send voltage as whole 0.1 mV; the global protection sends V.
                case Unit.UnitIndex.V:
                case Unit.UnitIndex.Vol:
                case Unit.UnitIndex.Volt:
                case Unit.UnitIndex.voltV:
                case Unit.UnitIndex.Unit_Volatge:
                case Unit.UnitIndex.Idx_Voltage:
                case Unit.UnitIndex.eUnitIndex_Volt:
                case Unit.UnitIndex.伏特:
                    return -4;
                case Unit.UnitIndex.电压:
                    return 0;

                // Real-time data and the old calibration stack use mA, the new calibration stack
                // 0.1 uA (0.0001 mA).
                case Unit.UnitIndex.mA:
                case Unit.UnitIndex.E_CURR_UNIT_MA:
                case Unit.UnitIndex.eUnitIndex_Current:
                case Unit.UnitIndex.安培:
                    return -3;
                case Unit.UnitIndex.Ampere:
                case Unit.UnitIndex.Current:
                case Unit.UnitIndex.Idx_Current:
                case Unit.UnitIndex.curr0_0001ToUA:
                    return -7;

                case Unit.UnitIndex.mAh:
                case Unit.UnitIndex.eUnitIndex_Capacity:
                    return -3;
                case Unit.UnitIndex.WH:
                case Unit.UnitIndex.eUnitIndex_Energy:
                    return 0;

                // Fixtures give resistance in milliohm.
                case Unit.UnitIndex.Ohm:
                case Unit.UnitIndex.Impedance:
                case Unit.UnitIndex.Unit_Resistance:
                case Unit.UnitIndex.E_RESIST_UNIT_MOHM:
                case Unit.UnitIndex.Resistance_mΩ:
                    return -3;

                case Unit.UnitIndex.Idx_Temperature:
                case Unit.UnitIndex.摄氏度:
                    return -1;
                case Unit.UnitIndex.温度:
                    return 0;

                case Unit.UnitIndex.气压:
                case Unit.UnitIndex.压力:
                    return 0;

                // Time-outs in ms, fan times in s.
                case Unit.UnitIndex.时间:
                    return -3;
                case Unit.UnitIndex.时长:
                    return 0;

                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "unknown unit");
            }
        }

        /// <summary>
        /// A value given in unit (voltage in 0.1 mV by default) in the base unit.
        /// </summary>
        public static double ToBaseValue(double value, Unit.UnitIndex unit = Unit.UnitIndex.Volt)
        {
            return Unit.Scale(value, Exponent(unit));
        }

        /// <summary>
        /// A value in the base unit expressed in unit; the inverse of <see cref="ToBaseValue"/>.
        /// </summary>
        public static double ToDisplayValue(double value, Unit.UnitIndex unit)
        {
            return Unit.Scale(value, -Exponent(unit));
        }

        /// <summary>
        /// The 24-bit range code of a current limit (at least 0) for 24-bit and FG2000 boxes:
        /// the top byte holds the decimal exponent plus 128 and the low 24 bits the digits, as
        /// many as fit. <see cref="Unit.GetCurrRange"/> reads it back.
        /// </summary>
        public static int GetZwjCurrRange(double value)
        {
            if (value < 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, "a current limit is at least 0");
            }
            if (value == 0)
            {
                return 0;
            }
            // The finest exponent whose digits still fit in 24 bits.
            int exponent = -7;
            double digits = Math.Round(Unit.Scale(value, -exponent));
            while (digits >= Unit.PlainCodeLimit)
            {
                exponent++;
                digits = Math.Round(Unit.Scale(value, -exponent));
            }
            uint code = ((uint)(exponent + Unit.ExponentBias) << 24) | (uint)digits;
            return unchecked((int)code);
        }
    }
}
