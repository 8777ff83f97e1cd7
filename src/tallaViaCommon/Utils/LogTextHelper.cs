/*
 * Plain text logging: one file per local day in the given directory, with each call adding one
 * timestamped line.
 */
using System;
using System.IO;

namespace tallaViaCommon.Utils
{
    /// <summary>
    /// 文本日志
    /// </summary>
    public static class LogTextHelper
    {
        /// <summary>
        /// 在dir下当天的日志文件中追加一行
        /// </summary>
        public static void WriteLog(string dir, string source, string method, string message)
        {
            // Has no effect when the directory already exists.
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {source} {method} {message}{Environment.NewLine}");
        }
    }
}
