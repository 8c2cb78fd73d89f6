/*
 * Resolves migration folders under the user profile and tells which item folders still need
 * migration. A folder is marked as handled by renaming it with the Migrated- or Corrupted- prefix.
 * GetNonMigratedOrCorruptedFolders leaves out folders with either prefix, so those are skipped
 * later. GetIfSynced treats an item as synced when its descriptor JSON has a non-empty oid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Utils;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Utils.IO;

namespace Lorvino.Desktop.Utils.Migration
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MigrationPathProvider : IMigrationPathProvider
    {
        /// <summary>
        /// Read once per process from the user profile special folder; all the roots below are
        /// built on it.
        /// </summary>
        private static readonly string RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public const string PrezisFolderName = "prezis";
        public const string MigrationPrefix = "Migrated-";
        public const string CorruptionPrefix = "Corrupted-";

        private readonly IFileManager fileManager;

        public MigrationPathProvider(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public string ProfileFolder
        {
            get { return RootFolder; }
        }

        public string LorvinoStorageRoot
        {
            get { return Path.Combine(ProfileFolder, "Lorvino"); }
        }

        public string LorvinoWorkspaceRoot
        {
            get { return Path.Combine(LorvinoStorageRoot, "workspace"); }
        }

        public bool GetIfSynced(string directory)
        {
            try
            {
                var jsonLorvino = JObject.Parse(fileManager.ReadTextFile(Path.Combine(directory, PezConstants.LorvinoDescriptorPath)));
                // A missing or unreadable file or invalid JSON lands in the catch and returns
                // false, the same as an empty oid.
                return !String.IsNullOrEmpty((string)jsonLorvino["oid"]);
            }
            catch
            {
                return false;
            }
        }

        public string GetLastDirectory(string folder)
        {
            // Backslashes are trimmed from both ends so that a trailing separator does not give an
            // empty name: "C:\a\b\" becomes "C:\a\b", which gives "b".
            return Path.GetFileName(folder.Trim('\\'));
        }

        public IEnumerable<string> GetNonMigratedOrCorruptedFolders(string userFolder)
        {
            // Keeps only subfolders whose own name starts with neither prefix, so folders already
            // renamed by an earlier run are left out.
            return fileManager.GetSubFolders(userFolder).Where(t => !GetLastDirectory(t).StartsWith(MigrationPrefix) && !GetLastDirectory(t).StartsWith(CorruptionPrefix));
        }
    }
}
