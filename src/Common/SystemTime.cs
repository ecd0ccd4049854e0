using Common.Nda;

namespace Common
{
    /// <summary>
    /// Text of the times that units report.
    /// </summary>
    public static class SystemTime
    {
        /// <summary>
        /// The time as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string ToString(NdaDefine.SYSTEMTIME time)
        {
            return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                time.wYear, time.wMonth, time.wDay, time.wHour, time.wMinute, time.wSecond);
        }
    }
}
