using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    /// <summary>
    /// Packs folders into archives.
    /// </summary>
    [InheritedExport]
    public interface ISevenZipManager
    {
        /// <summary>
        /// Packs everything in the folder, keeping its layout, into the archive file, replacing a file there.
        /// </summary>
        void CompressFolder(string folderPath, string archiveFilePath);
    }
}
