namespace Common
{
    /// <summary>
    /// What a PLC value sent to the press bed means.
    /// </summary>
    public class PlcDeviceType
    {
        /// <summary>
        /// Kind of value (one byte on the wire). Any other number sends a formation result.
        /// </summary>
        public enum type : byte
        {
            /// <summary>Actual pressure.</summary>
            VAC_Pressure = 1,
            /// <summary>Pressure judgment result.</summary>
            JudgmentResultCommand = 2,
            /// <summary>Actual temperature (OCV).</summary>
            OCVActualTemperature = 3,
            /// <summary>Preset pressure.</summary>
            PlaceJudgmentCommand = 4,
            /// <summary>Preset temperature.</summary>
            PlacementJudgmentTemperatureCommand = 5,
            /// <summary>Preset values of the 80 bed.</summary>
            PreValue80 = 6,
        }
    }
}
