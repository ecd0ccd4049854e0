using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// Debug switches read from TestSimu.ini under the base folder, lines of "key=value" (1 or
    /// true switches on; "[section]" and ";" comment lines are skipped). Without the file or the
    /// key a switch is off.
    /// </summary>
    public static class TestSimuIni
    {
        private const string FileName = "TestSimu.ini";

        /// <summary>
        /// The client debugs without a server: it acts as logged in as an administrator.
        /// </summary>
        public static bool IsBTSClientDebug()
        {
            return ReadSwitch("BTSClientDebug");
        }

        /// <summary>
        /// The client runs in simulation mode, also logged in as an administrator.
        /// </summary>
        public static bool IsDeBugMode()
        {
            return ReadSwitch("DeBugMode");
        }

        private static bool ReadSwitch(string key)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (!File.Exists(path))
            {
                return false;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith(";") || line.StartsWith("["))
                {
                    continue;
                }
                if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(eq + 1).Trim();
                    return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }
    }
}
