using System;

namespace Common
{
    /// <summary>
    /// One point of a channel's real-time curve.
    /// </summary>
    public class RtCurveItem
    {
        /// <summary>
        /// Voltage in V.
        /// </summary>
        public double Volt { get; set; }

        /// <summary>
        /// Current in A.
        /// </summary>
        public double Curr { get; set; }

        public float Range { get; set; }

        /// <summary>
        /// When the reading arrived.
        /// </summary>
        public DateTime AbsTime { get; set; }
    }
}
