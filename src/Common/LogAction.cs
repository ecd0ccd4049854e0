namespace Common
{
    /// <summary>
    /// Log of what users do, written into the program's log.
    /// </summary>
    public static class LogAction
    {
        public enum LogType
        {
            USER_LOGIN,
        }

        public static void WriteLine(LogType type, string msg)
        {
            LogFile.LogHit(string.Format("[Action {0}] {1}", type, msg));
        }
    }
}
