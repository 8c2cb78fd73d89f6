/*
 * Wraps System.IO file and folder calls so most members report failure by return value: false, -1,
 * null or an empty array. Each such member catches only the exception kinds IsFileSystemError
 * accepts, so any other exception still reaches the caller. Writes, copies and moves first create
 * the destination's parent folder through CreateParentFolder. The members ending in WithExceptions
 * catch nothing and let every error through, and the catching members WriteTextFile and
 * MoveFolderContent call them inside their own try blocks.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// File system access through System.IO; the bool-returning members give false instead of throwing on IO errors.
    /// </summary>
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Passing false keeps the text writers from adding a UTF-8 byte order mark at the start of
        /// each file.
        /// </summary>
        private static readonly UTF8Encoding Utf8WithoutBom = new UTF8Encoding(false);

        public bool FileExists(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        public string GetFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Trailing separators are trimmed first, so a folder path such as C:\data\photos\
            // gives photos instead of an empty name.
            return Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        public long GetFileSize(string path)
        {
            try
            {
                var fileInfo = new FileInfo(path);
                // Gives -1 both for a missing file and, through the catch, for a null path.
                return fileInfo.Exists ? fileInfo.Length : -1;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return -1;
            }
        }

        public string[] GetFiles(string folderPath, string searchPattern)
        {
            try
            {
                // A missing folder gives an empty array, the same result as a folder that cannot
                // be read.
                return Directory.Exists(folderPath) ? Directory.GetFiles(folderPath, searchPattern) : new string[0];
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return new string[0];
            }
        }

        public string[] GetSubFolders(string folderPath)
        {
            try
            {
                return Directory.Exists(folderPath) ? Directory.GetDirectories(folderPath) : new string[0];
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return new string[0];
            }
        }

        public string ReadTextFile(string path)
        {
            try
            {
                // Null stands both for a missing file and for a read that failed.
                return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return null;
            }
        }

        public byte[] ReadAllBytes(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return null;
            }
        }

        public Stream OpenFileRead(string path)
        {
            try
            {
                return File.Exists(path) ? File.OpenRead(path) : null;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return null;
            }
        }

        public bool WriteFile(string path, byte[] content)
        {
            try
            {
                CreateParentFolder(path);
                // A null content writes an empty file, and an existing file is replaced.
                File.WriteAllBytes(path, content ?? new byte[0]);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public async Task<bool> WriteFileAsync(string path, byte[] content)
        {
            try
            {
                CreateParentFolder(path);
                // ConfigureAwait(false) lets the rest of the method run off the caller's
                // synchronization context.
                await File.WriteAllBytesAsync(path, content ?? new byte[0]).ConfigureAwait(false);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool WriteTextFile(string path, string content)
        {
            try
            {
                CreateParentFolder(path);
                File.WriteAllText(path, content ?? string.Empty, Utf8WithoutBom);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        /// <summary>
        /// Only folderPath is created, so a fileName holding its own subfolder gives false unless
        /// that subfolder already exists.
        /// </summary>
        public bool WriteTextFile(string folderPath, string fileName, string content)
        {
            try
            {
                WriteTextFileWithExceptions(folderPath, fileName, content);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public async Task<bool> WriteTextFileAsync(string path, string content)
        {
            try
            {
                CreateParentFolder(path);
                await File.WriteAllTextAsync(path, content ?? string.Empty, Utf8WithoutBom).ConfigureAwait(false);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public Task<bool> WriteTextFileAsync(string folderPath, string fileName, string content)
        {
            try
            {
                // Path.Combine runs outside the awaited write, so its ArgumentException for a null
                // part is caught here and turned into a finished false task; other errors are
                // handled inside WriteTextFileAsync.
                return WriteTextFileAsync(Path.Combine(folderPath, fileName), content);
            }
            catch (ArgumentException)
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Creates folderPath rather than the parent of the combined path, then writes null content
        /// as an empty file; every error reaches the caller.
        /// </summary>
        public void WriteTextFileWithExceptions(string folderPath, string fileName, string content)
        {
            Directory.CreateDirectory(folderPath);
            File.WriteAllText(Path.Combine(folderPath, fileName), content ?? string.Empty, Utf8WithoutBom);
        }

        public bool CopyFile(string sourcePath, string destinationPath, bool overwrite)
        {
            try
            {
                CreateParentFolder(destinationPath);
                // With overwrite false, an existing destination makes the copy fail and the method
                // give false.
                File.Copy(sourcePath, destinationPath, overwrite);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool MoveFile(string sourcePath, string destinationPath)
        {
            try
            {
                CreateParentFolder(destinationPath);
                // This File.Move does not overwrite, so an existing destination gives false; the
                // destination's folder, created just before, stays even then.
                File.Move(sourcePath, destinationPath);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // A file that is already absent counts as deleted, so repeated calls give true.
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool MoveFolder(string sourcePath, string destinationPath)
        {
            try
            {
                CreateParentFolder(destinationPath);
                Directory.Move(sourcePath, destinationPath);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool MoveFolderContent(string sourcePath, string destinationPath)
        {
            try
            {
                // Items moved before a failure stay at the destination, and the false result does
                // not undo them.
                MoveFolderContentWithExceptions(sourcePath, destinationPath);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        /// <summary>
        /// Copies recursively, overwriting same-named files and keeping destination items the
        /// source lacks; for example, source A holding x.txt and B\y.txt copied to D gives D\x.txt
        /// and D\B\y.txt.
        /// </summary>
        public void CopyFolderContentWithExceptions(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(destinationPath);

            foreach (string file in Directory.GetFiles(sourcePath))
            {
                File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                CopyFolderContentWithExceptions(folder, Path.Combine(destinationPath, Path.GetFileName(folder)));
            }
        }

        public bool DeleteFolder(string path, bool recursive)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // With recursive false, a folder that still holds anything makes
                    // Directory.Delete throw, and the method gives false.
                    Directory.Delete(path, recursive);
                }

                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        public bool AddPrefixToFolderName(string folderPath, string prefix)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return false;
            }

            try
            {
                string trimmedPath = folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parentPath = Path.GetDirectoryName(trimmedPath);
                // For example, C:\work\deck\ with prefix old_ is trimmed to C:\work\deck and moved
                // to C:\work\old_deck; a null parent becomes empty, leaving only the prefixed
                // name.
                string newPath = Path.Combine(parentPath ?? string.Empty, prefix + Path.GetFileName(trimmedPath));
                Directory.Move(trimmedPath, newPath);
                return true;
            }
            catch (Exception exception) when (IsFileSystemError(exception))
            {
                return false;
            }
        }

        /// <summary>
        /// Merges source into destination: files replace same-named targets, a subfolder missing at
        /// the destination is moved whole, and one that exists there is merged by recursion. The
        /// source folder itself is left in place, emptied.
        /// </summary>
        private static void MoveFolderContentWithExceptions(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(destinationPath);

            foreach (string file in Directory.GetFiles(sourcePath))
            {
                string targetFile = Path.Combine(destinationPath, Path.GetFileName(file));
                File.Move(file, targetFile, true);
            }

            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                string targetFolder = Path.Combine(destinationPath, Path.GetFileName(folder));
                if (Directory.Exists(targetFolder))
                {
                    MoveFolderContentWithExceptions(folder, targetFolder);
                    // The delete is not recursive, so it succeeds only when the recursion moved
                    // everything out; anything left makes it throw.
                    Directory.Delete(folder, false);
                }
                else
                {
                    Directory.Move(folder, targetFolder);
                }
            }
        }

        /// <summary>
        /// A bare file name has an empty folder part, so nothing is created and the file goes to
        /// the current directory.
        /// </summary>
        private static void CreateParentFolder(string path)
        {
            string folderPath = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        /// <summary>
        /// ArgumentException also covers ArgumentNullException, so null paths end in the failure
        /// result; DirectoryNotFoundException and PathTooLongException are IOExceptions and are
        /// covered too.
        /// </summary>
        private static bool IsFileSystemError(Exception exception)
        {
            return exception is IOException
                || exception is UnauthorizedAccessException
                || exception is SecurityException
                || exception is ArgumentException
                || exception is NotSupportedException;
        }
    }
}
