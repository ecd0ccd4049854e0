namespace Common
{
    /// <summary>
    /// Device types that name no real device.
    /// </summary>
    public static class RealDevType
    {
        /// <summary>
        /// Pseudo type under which combined (super-map) devices are reported.
        /// </summary>
        public const byte COMBIN = 254;
    }
}
