/*
 * Text file I/O for files that other code may be using at the same time. Reads open the file with
 * sharing that lets others keep writing to or deleting it, and decode it as UTF-8 unless a byte
 * order mark says otherwise. Writes take the file for themselves and, when opening or writing
 * throws an IOException, wait and try again up to a fixed count.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Reads files other processes hold open, and writes files exclusively, retrying while they are busy.
    /// </summary>
    public class RobustFileManager : IRobustFileManager
    {
        /// <summary>
        /// This counts all tries, the first included; with 100 ms between them, a busy file gets
        /// about 400 ms before the fifth failure is thrown.
        /// </summary>
        private const int WriteAttempts = 5;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(100);

        public async Task<string> ReadTextWithoutLockingAsync(string path)
        {
            // ReadWrite | Delete lets other processes keep the file open for writing, or delete
            // it, during the read; the final true requests asynchronous I/O.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 4096, true))
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        public async Task WriteTextFileExclusivelyAsync(string path, string content)
        {
            string folderPath = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folderPath))
            {
                // Creates missing parent folders; a bare file name has no folder and skips this
                // step.
                Directory.CreateDirectory(folderPath);
            }

            // UTF-8 without a byte order mark; null content writes an empty file.
            byte[] bytes = new UTF8Encoding(false).GetBytes(content ?? string.Empty);
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    // FileMode.Create truncates an existing file, and FileShare.None keeps others
                    // out while writing.
                    using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                    {
                        await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                        await stream.FlushAsync().ConfigureAwait(false);
                    }

                    return;
                }
                catch (IOException) when (attempt < WriteAttempts)
                {
                    // Retries follow attempts 1 to 4; on attempt 5 the filter is false and the
                    // IOException reaches the caller. Other exceptions are never retried.
                    await Task.Delay(RetryDelay).ConfigureAwait(false);
                }
            }
        }
    }
}
