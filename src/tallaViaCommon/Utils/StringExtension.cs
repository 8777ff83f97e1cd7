/*
 * Extension method that turns any string into a fixed-length hex digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace tallaViaCommon.Utils
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// UTF-8文本的MD5，小写十六进制
        /// </summary>
        public static string ParseMd5(this string text)
        {
            // ToHexString returns uppercase, so ToLower makes the result lowercase; the 16 hash
            // bytes give 32 characters, and null text throws.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
        }
    }
}
