using System;
using System.Text;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// A zip archive being built (written when saved) or opened from a file.
    /// </summary>
    public interface IZipFile : IDisposable
    {
        void AddContent(string entryPath, string content, Encoding encoding);

        void AddContent(string entryPath, byte[] content);

        /// <summary>
        /// Throws FileNotFoundException when there is no file at the path.
        /// </summary>
        void AddFile(string entryPath, string filePath);

        /// <summary>
        /// Writes the archive with every entry added, replacing a file at the path.
        /// </summary>
        void Save(string zipFilePath);

        /// <summary>
        /// False when the archive could not be read or its content not written to the folder.
        /// </summary>
        bool ExtractAll(string folderPath);
    }
}
