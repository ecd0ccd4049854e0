namespace Common
{
    /// <summary>
    /// Log of what users do, written into the program's log.
    /// </summary>
    public static class LogAction
    {
        /// <summary>
        /// Kind of a user action.
        /// </summary>
        public enum LogType
        {
            USER_LOGIN,
        }

        /// <summary>
        /// One action with its text.
        /// </summary>
        public static void WriteLine(LogType type, string msg)
        {
            LogFile.LogHit(string.Format("[Action {0}] {1}", type, msg));
        }
    }
}
