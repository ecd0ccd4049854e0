using System;
using System.IO;
using System.Text.Json;

namespace Common
{
    /// <summary>
    /// Small JSON files of one device under a folder of the base folder, named
    /// "server_devType_devID.json".
    /// </summary>
    internal static class BaseFolderFile
    {
        private static readonly object _sync = new object();

        /// <summary>
        /// Path of the device's file in folder.
        /// </summary>
        public static string PathOf(string folder, string svrIP, byte devType, ushort devID)
        {
            string name = string.Format("{0}_{1}_{2}.json", svrIP, devType, devID);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, name);
        }

        /// <summary>
        /// The file's content, or null when there is no file or it cannot be read.
        /// </summary>
        public static T Read<T>(string path) where T : class
        {
            lock (_sync)
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                try
                {
                    return JsonSerializer.Deserialize<T>(File.ReadAllText(path));
                }
                catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
                {
                    LogFile.LogErr(string.Format("读取文件{0}失败: {1}", path, ex.Message));
                    return null;
                }
            }
        }

        public static void Write<T>(string path, T content)
        {
            lock (_sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, JsonSerializer.Serialize(content));
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    LogFile.LogErr(string.Format("写入文件{0}失败: {1}", path, ex.Message));
                }
            }
        }
    }
}
