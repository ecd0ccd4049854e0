namespace Common
{
    /// <summary>
    /// Trace of the calibration packets, written into the program's log.
    /// </summary>
    public static class LogCaliPacket
    {
        public static void LogHit(string msg)
        {
            LogFile.LogHit("[CaliPacket] " + msg);
        }
    }
}
