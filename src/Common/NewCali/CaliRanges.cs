using System.Collections.Generic;

namespace Common.NewCali
{
    /// <summary>
    /// Voltage limits and precision of a box, per range (0-based).
    /// </summary>
    public class CaliVoltRange
    {
        /// <summary>
        /// Upper limit per range, in V.
        /// </summary>
        public Dictionary<int, double> Upper { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Lower limit per range, in V.
        /// </summary>
        public Dictionary<int, double> Lower { get; } = new Dictionary<int, double>();

        public Dictionary<int, int> Precision { get; } = new Dictionary<int, int>();

        public void SetUpper(int range, double value)
        {
            Upper[range] = value;
        }

        public void SetLower(int range, double value)
        {
            Lower[range] = value;
        }

        public void SetPrecision(int range, int precision)
        {
            Precision[range] = precision;
        }
    }

    /// <summary>
    /// Charge- and discharge-current limits and precision of a box, per range (0-based).
    /// </summary>
    public class CaliCurrRange
    {
        /// <summary>
        /// Upper charge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> ChargeUpper { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Lower charge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> ChargeLower { get; } = new Dictionary<int, double>();

        public Dictionary<int, int> ChargePrecision { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Upper discharge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> DischargeUpper { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Lower discharge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> DischargeLower { get; } = new Dictionary<int, double>();

        public Dictionary<int, int> DischargePrecision { get; } = new Dictionary<int, int>();

        public void SetChargeUpper(int range, double value)
        {
            ChargeUpper[range] = value;
        }

        public void SetChargeLower(int range, double value)
        {
            ChargeLower[range] = value;
        }

        public void SetChargePrecision(int range, int precision)
        {
            ChargePrecision[range] = precision;
        }

        public void SetDischargeUpper(int range, double value)
        {
            DischargeUpper[range] = value;
        }

        public void SetDischargeLower(int range, double value)
        {
            DischargeLower[range] = value;
        }

        public void SetDischargePrecision(int range, int precision)
        {
            DischargePrecision[range] = precision;
        }
    }

    public class CaliTempRange
    {
        /// <summary>
        /// Upper limit, in degrees Celsius.
        /// </summary>
        public double Upper { get; private set; }

        /// <summary>
        /// Lower limit, in degrees Celsius.
        /// </summary>
        public double Lower { get; private set; }

        public int Precision { get; private set; }

        public CaliEnum.TempComponentTypes TempType { get; set; }

        public void SetUpper(double value)
        {
            Upper = value;
        }

        public void SetLower(double value)
        {
            Lower = value;
        }

        public void SetPrecision(int precision)
        {
            Precision = precision;
        }
    }
}
