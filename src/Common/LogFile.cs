using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// The program's log: one file a day, logData/yyyyMMdd.log under the base folder.
    /// </summary>
    public static class LogFile
    {
        private static readonly object _sync = new object();

        public static string LogFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logData"); }
        }

        public static void LogErr(string msg)
        {
            Write("ERR", msg);
        }

        public static void LogHit(string msg)
        {
            Write("HIT", msg);
        }

        public static void LogDebug(string msg)
        {
            Write("DBG", msg);
        }

        private static void Write(string level, string msg)
        {
            DateTime now = DateTime.Now;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", now, level, msg, Environment.NewLine);
            lock (_sync)
            {
                try
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, now.ToString("yyyyMMdd") + ".log"), line);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is lost rather than failing the caller.
                    Console.Error.Write(line);
                }
            }
        }
    }
}
