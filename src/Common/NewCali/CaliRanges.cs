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

        /// <summary>
        /// Precision per range.
        /// </summary>
        public Dictionary<int, int> Precision { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Sets the upper limit of a range.
        /// </summary>
        public void SetUpper(int range, double value)
        {
            Upper[range] = value;
        }

        /// <summary>
        /// Sets the lower limit of a range.
        /// </summary>
        public void SetLower(int range, double value)
        {
            Lower[range] = value;
        }

        /// <summary>
        /// Sets the precision of a range.
        /// </summary>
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

        /// <summary>
        /// Charge precision per range.
        /// </summary>
        public Dictionary<int, int> ChargePrecision { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Upper discharge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> DischargeUpper { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Lower discharge limit per range, in A.
        /// </summary>
        public Dictionary<int, double> DischargeLower { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Discharge precision per range.
        /// </summary>
        public Dictionary<int, int> DischargePrecision { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Sets the upper charge limit of a range.
        /// </summary>
        public void SetChargeUpper(int range, double value)
        {
            ChargeUpper[range] = value;
        }

        /// <summary>
        /// Sets the lower charge limit of a range.
        /// </summary>
        public void SetChargeLower(int range, double value)
        {
            ChargeLower[range] = value;
        }

        /// <summary>
        /// Sets the charge precision of a range.
        /// </summary>
        public void SetChargePrecision(int range, int precision)
        {
            ChargePrecision[range] = precision;
        }

        /// <summary>
        /// Sets the upper discharge limit of a range.
        /// </summary>
        public void SetDischargeUpper(int range, double value)
        {
            DischargeUpper[range] = value;
        }

        /// <summary>
        /// Sets the lower discharge limit of a range.
        /// </summary>
        public void SetDischargeLower(int range, double value)
        {
            DischargeLower[range] = value;
        }

        /// <summary>
        /// Sets the discharge precision of a range.
        /// </summary>
        public void SetDischargePrecision(int range, int precision)
        {
            DischargePrecision[range] = precision;
        }
    }

    /// <summary>
    /// Temperature limits, precision and sensor type of a box.
    /// </summary>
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

        /// <summary>
        /// Precision.
        /// </summary>
        public int Precision { get; private set; }

        /// <summary>
        /// Sensor type.
        /// </summary>
        public CaliEnum.TempComponentTypes TempType { get; set; }

        /// <summary>
        /// Sets the upper limit.
        /// </summary>
        public void SetUpper(double value)
        {
            Upper = value;
        }

        /// <summary>
        /// Sets the lower limit.
        /// </summary>
        public void SetLower(double value)
        {
            Lower = value;
        }

        /// <summary>
        /// Sets the precision.
        /// </summary>
        public void SetPrecision(int precision)
        {
            Precision = precision;
        }
    }
}
