/*
 * Runs one SQL statement on its own connection, built from BTS_DB_* environment variables or local
 * defaults.
 */
using System;
using MySqlConnector;

namespace Network.Tests
{
    /// <summary>
    /// SQL against the database the client reads, with the settings of Common.MySql.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>
        /// Runs one statement; values are bound to @p0, @p1, ...
        /// </summary>
        public static void Exec(string sql, params object[] values)
        {
            // An unset or empty port falls back to 3306; a non-numeric value makes uint.Parse
            // throw.
            string port = Environment.GetEnvironmentVariable("BTS_DB_PORT");
            // User, password and database fall back to "bts" only when unset; an empty value is
            // used as it is.
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = "127.0.0.1",
                Port = uint.Parse(string.IsNullOrEmpty(port) ? "3306" : port),
                UserID = Environment.GetEnvironmentVariable("BTS_DB_USER") ?? "bts",
                Password = Environment.GetEnvironmentVariable("BTS_DB_PASSWORD") ?? "bts",
                Database = Environment.GetEnvironmentVariable("BTS_DB_NAME") ?? "bts",
            };
            using (MySqlConnection conn = new MySqlConnection(builder.ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind by position: values[0] to @p0, and so on.
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                // The affected-row count is ignored.
                cmd.ExecuteNonQuery();
            }
        }
    }
}
