/*
 * Makes its folder as soon as it is constructed and removes it with its contents on the first
 * Dispose; if deletion hits an I/O or access error, the folder is left behind.
 */
using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces.IO;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// A newly made folder with a unique name under a parent folder, deleted with its content when disposed.
    /// </summary>
    public class TemporaryDirectory : ITemporaryDirectory
    {
        private bool disposed;

        public TemporaryDirectory(string parentFolderPath)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each instance gets a fresh
            // folder name.
            this.Path = System.IO.Path.Combine(parentFolderPath, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            // The flag is set before the delete is tried, so a second Dispose does not retry a
            // delete that failed.
            this.disposed = true;
            try
            {
                if (Directory.Exists(this.Path))
                {
                    Directory.Delete(this.Path, true);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
