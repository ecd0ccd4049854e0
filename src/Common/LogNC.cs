namespace Common
{
    /// <summary>
    /// Log of the new calibration stack, written into the program's log.
    /// </summary>
    public static class LogNC
    {
        public static void LogErr(string msg)
        {
            LogFile.LogErr("[NewCali] " + msg);
        }
    }
}
