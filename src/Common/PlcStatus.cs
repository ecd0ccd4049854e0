namespace Common
{
    /// <summary>
    /// Controls of a press bed.
    /// </summary>
    public class PlcStatus
    {
        /// <summary>
        /// Which pressure a bed control switches.
        /// </summary>
        public enum CtrlType
        {
            HighVacuum,
            LowVacuum,
            MocorPositivePressure,
        }
    }
}
