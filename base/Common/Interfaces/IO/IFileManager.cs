/*
 * Declares the file and folder operations the program's code uses, as an interface that
 * [InheritedExport] exports under this contract for each implementing type. Most members return
 * bool or Task<bool> to carry success; the void members have no result that could carry it.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces.IO
{
    /// <summary>
    /// File system access; the non-throwing members report failure through their result.
    /// </summary>
    [InheritedExport]
    public interface IFileManager
    {
        bool FileExists(string path);

        bool DirectoryExists(string path);

        string GetFileName(string path);

        long GetFileSize(string path);

        string[] GetFiles(string folderPath, string searchPattern);

        string[] GetSubFolders(string folderPath);

        string ReadTextFile(string path);

        byte[] ReadAllBytes(string path);

        /// <summary>
        /// A stream that reads the file; null when the file is missing or cannot be opened.
        /// </summary>
        Stream OpenFileRead(string path);

        bool WriteFile(string path, byte[] content);

        /// <summary>
        /// The Task-based variants give their bool only once awaited.
        /// </summary>
        Task<bool> WriteFileAsync(string path, byte[] content);

        bool WriteTextFile(string path, string content);

        /// <summary>
        /// These overloads take the folder and the file name as separate arguments.
        /// </summary>
        bool WriteTextFile(string folderPath, string fileName, string content);

        Task<bool> WriteTextFileAsync(string path, string content);

        Task<bool> WriteTextFileAsync(string folderPath, string fileName, string content);

        /// <summary>
        /// Returns nothing, so a caller learns of a failed write only if it throws.
        /// </summary>
        void WriteTextFileWithExceptions(string folderPath, string fileName, string content);

        bool CopyFile(string sourcePath, string destinationPath, bool overwrite);

        bool MoveFile(string sourcePath, string destinationPath);

        bool DeleteFile(string path);

        bool MoveFolder(string sourcePath, string destinationPath);

        bool MoveFolderContent(string sourcePath, string destinationPath);

        /// <summary>
        /// Like WriteTextFileWithExceptions, this has no result to report failure.
        /// </summary>
        void CopyFolderContentWithExceptions(string sourcePath, string destinationPath);

        bool DeleteFolder(string path, bool recursive);

        bool AddPrefixToFolderName(string folderPath, string prefix);
    }
}
