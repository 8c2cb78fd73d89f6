using System.IO;
using System.IO.Compression;
using JalleRio.Windows.Core.Interfaces.IO;

namespace JalleRio.Windows.Desktop.Utils.IO
{
    /// <summary>
    /// Packs folders into zip archives through System.IO.Compression; the entries are named with forward
    /// slashes whatever separators the folder's paths have.
    /// </summary>
    public class SevenZipManager : ISevenZipManager
    {
        public void CompressFolder(string folderPath, string archiveFilePath)
        {
            using (var archive = new ZipArchive(new FileStream(archiveFilePath, FileMode.Create), ZipArchiveMode.Create))
            {
                foreach (var filePath in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    var entryName = Path.GetRelativePath(folderPath, filePath).Replace('\\', '/');
                    archive.CreateEntryFromFile(filePath, entryName);
                }
            }
        }
    }
}
