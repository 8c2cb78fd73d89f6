using System;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Helpers for raw byte data.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Returns a copy with the bytes in reverse order, turning a little-endian number into its
        /// big-endian form and back.
        /// </summary>
        public static byte[] ChangeEndianness(this byte[] bytes)
        {
            var result = (byte[])bytes.Clone();
            Array.Reverse(result);
            return result;
        }

        public static bool IsNullOrEmpty(this byte[] bytes)
        {
            return bytes == null || bytes.Length == 0;
        }
    }
}
