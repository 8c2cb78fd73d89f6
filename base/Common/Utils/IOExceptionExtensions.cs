using System.IO;

namespace JalleRio.Windows.Common.Utils
{
    /// <summary>
    /// Tells the kind of an I/O failure.
    /// </summary>
    public static class IOExceptionExtensions
    {
        private const int ErrorHandleDiskFull = 0x27;
        private const int ErrorDiskFull = 0x70;
        private const int UnixNoSpaceLeftOnDevice = 28;

        /// <summary>
        /// True when the disk was full: Windows' disk-full errors, or ENOSPC elsewhere.
        /// </summary>
        public static bool IsNoAvailableSpace(this IOException exception)
        {
            var code = exception.HResult & 0xFFFF;
            return code == ErrorHandleDiskFull || code == ErrorDiskFull || exception.HResult == UnixNoSpaceLeftOnDevice;
        }
    }
}
