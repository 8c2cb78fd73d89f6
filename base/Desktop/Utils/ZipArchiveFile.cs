using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// A zip archive through System.IO.Compression: a new one keeps its entries until saved, an opened one is read
    /// from its file. Entry names use forward slashes whatever separator the paths given have.
    /// </summary>
    public class ZipArchiveFile : IZipFile
    {
        private readonly bool withFolderEntries;
        private readonly string openedFilePath;
        /// <summary>
        /// Entries hold factories. A file added with AddFile is read only at Save, so a change to
        /// it before then shows in the archive. AddContent keeps the given array itself, not a
        /// copy.
        /// </summary>
        private readonly List<KeyValuePair<string, Func<byte[]>>> entries = new List<KeyValuePair<string, Func<byte[]>>>();

        public ZipArchiveFile(bool withFolderEntries)
        {
            this.withFolderEntries = withFolderEntries;
        }

        public ZipArchiveFile(string zipFilePath)
        {
            this.openedFilePath = zipFilePath;
        }

        public void AddContent(string entryPath, string content, Encoding encoding)
        {
            AddContent(entryPath, encoding.GetBytes(content));
        }

        public void AddContent(string entryPath, byte[] content)
        {
            this.entries.Add(new KeyValuePair<string, Func<byte[]>>(ToEntryName(entryPath), () => content));
        }

        public void AddFile(string entryPath, string filePath)
        {
            if (!File.Exists(filePath))
            {
                // This is checked now so a missing file fails at the call, although the file is
                // only read at Save.
                throw new FileNotFoundException("Cannot add a missing file to the archive.", filePath);
            }

            this.entries.Add(new KeyValuePair<string, Func<byte[]>>(ToEntryName(entryPath), () => File.ReadAllBytes(filePath)));
        }

        public void Save(string zipFilePath)
        {
            // FileMode.Create overwrites an existing file, and disposing the archive also closes
            // the stream.
            using (var archive = new ZipArchive(new FileStream(zipFilePath, FileMode.Create, FileAccess.Write), ZipArchiveMode.Create))
            {
                var folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in this.entries)
                {
                    // For "a/b/c.txt" this adds "a/" and "a/b/" before the file entry, and each
                    // folder is added once, ignoring case. A leading slash is at index 0, which
                    // ends the loop, so "/x/y" gets no folder entries.
                    for (int slash = entry.Key.IndexOf('/'); this.withFolderEntries && slash > 0; slash = entry.Key.IndexOf('/', slash + 1))
                    {
                        if (folders.Add(entry.Key.Substring(0, slash + 1)))
                        {
                            archive.CreateEntry(entry.Key.Substring(0, slash + 1));
                        }
                    }

                    using (var stream = archive.CreateEntry(entry.Key).Open())
                    {
                        var content = entry.Value();
                        stream.Write(content, 0, content.Length);
                    }
                }
            }
        }

        public bool ExtractAll(string folderPath)
        {
            try
            {
                // Files already in the folder are overwritten. Only IO, invalid-data and access
                // failures give false; other exceptions propagate.
                ZipFile.ExtractToDirectory(this.openedFilePath, folderPath, true);
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is InvalidDataException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // This only drops pending entries; no file is held open between calls.
            this.entries.Clear();
        }

        private static string ToEntryName(string entryPath)
        {
            return entryPath.Replace('\\', '/');
        }
    }
}
