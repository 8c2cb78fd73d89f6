using System;
using System.Text;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Helpers for text.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text as UTF-8 bytes; null for null.
        /// </summary>
        public static byte[] ToByteArray(this string text)
        {
            return text == null ? null : Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// The text cut to at most the length, with "..." where it was cut.
        /// </summary>
        public static string Truncate(this string text, int length)
        {
            return text == null || text.Length <= length ? text : text.Substring(0, length) + "...";
        }

        /// <summary>
        /// The URL with "http://" at its start made "https://".
        /// </summary>
        public static string ToHttps(this string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? "https://" + url.Substring(7) : url;
        }

        /// <summary>
        /// The path with the extension (".pez") added when it does not end with it already.
        /// </summary>
        public static string EnsureExtension(this string path, string extension)
        {
            return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? path : path + extension;
        }
    }
}
