namespace Common
{
    /// <summary>
    /// Kind of an aux row of real-time data; other values are plain aux readings.
    /// </summary>
    public enum DATAFLAG : byte
    {
        /// <summary>A reused row of a virtual aux channel.</summary>
        DATAFLAG_REUSE = 1,
        /// <summary>A timing-stack row of a virtual aux channel.</summary>
        DATAFLAG_TIMINGSTACK = 2,
        /// <summary>A row of a coil-lab virtual aux channel.</summary>
        DATAFLAG_COILLAB = 3,
    }
}
