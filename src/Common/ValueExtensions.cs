using System;
using System.Globalization;
using System.Text;

namespace Common
{
    /// <summary>
    /// Unit and text conversions written as extension methods on the values they convert.
    /// </summary>
    public static class ValueExtensions
    {
        /// <summary>
        /// A setting held as text in the base unit, expressed in unit; blank text is 0.
        /// </summary>
        public static double ToDisplayValue(this string text, Unit.UnitIndex unit)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            return SystemUnit.ToDisplayValue(double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture), unit);
        }

        public static double ToBaseValue(this float value, Unit.UnitIndex unit)
        {
            return SystemUnit.ToBaseValue(value, unit);
        }

        /// <summary>
        /// The value rounded to the nearest uint (see <see cref="BTS.ToUInt32"/>).
        /// </summary>
        public static uint ToUInt32(this double value)
        {
            return BTS.ToUInt32(value);
        }

        public static byte[] UnicodeToUtf8(this string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }
    }
}
