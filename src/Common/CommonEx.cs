namespace Common
{
    /// <summary>
    /// Texts of device values for log lines.
    /// </summary>
    public static class CommonEx
    {
        /// <summary>
        /// Name of a device type, or its number when the type is unknown.
        /// </summary>
        public static string GetDevTypeStr(byte devType)
        {
            return ((DevType.type)devType).ToString();
        }
    }
}
