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
    }
}
