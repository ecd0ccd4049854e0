namespace Common
{
    /// <summary>
    /// Log of the new calibration stack, written into the program's log.
    /// </summary>
    public static class LogNC
    {
        /// <summary>
        /// An error of the new calibration stack.
        /// </summary>
        public static void LogErr(string msg)
        {
            LogFile.LogErr("[NewCali] " + msg);
        }
    }
}
