/*
 * Migrates a per-user layout, where each account has its own prezis.json under the workspace root,
 * the user id and PrezisFolderName. Every entry with a "dir" is taken without an owner check,
 * because the file already belongs to that user. GetLorvinoFoldersToMigrate records each entry by
 * folder path, and ConvertLorvinoFolderToPezFormat reads it back to copy the folder and write
 * lorvino/descriptor.json. Finally, MarkUserFolderAsMigrated renames the user's folder with the
 * migration prefix, which also makes IsMigrationNeeded false afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Desktop.Helpers;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces.Migration;

namespace Lorvino.Desktop.Utils.Migration.Migrator
{
    public class Migrator_507_508 : ILorvinoMigrator
    {
        protected readonly IMigrationPathProvider migrationPathProvider;
        protected readonly IFileManager fileManager;
        protected readonly IMigrationLoggingHelper migrationLoggingHelper;

        private readonly Dictionary<string, JObject> prezDescriptorsByPath;

        public Migrator_507_508(IMigrationPathProvider migrationPathProvider, IFileManager fileManager, IMigrationLoggingHelper migrationLoggingHelper)
        {
            this.migrationPathProvider = migrationPathProvider;
            this.fileManager = fileManager;
            this.migrationLoggingHelper = migrationLoggingHelper;

            prezDescriptorsByPath = new Dictionary<string, JObject>();
        }

        public string MigrationType => "5.0.7";

        public int Order => 1;

        public bool IsMigrationNeeded(UserAccount userAccount)
        {
            var userId = userAccount.UserId;
            // For user id "u1", the check is for the workspace root, then "u1", then
            // PrezisFolderName, then "prezis.json".
            var prezDescriptorPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userId.Value, MigrationPathProvider.PrezisFolderName, "prezis.json");
            return fileManager.FileExists(prezDescriptorPath);
        }

        public string[] GetLorvinoFoldersToMigrate(UserAccount userAccount)
        {
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userAccount.UserId.Value, MigrationPathProvider.PrezisFolderName);

            var descriptors = GetDescriptorList(lorvinoFolderPath);
            // A read or parse failure has already been logged as null. Null and an empty list both
            // mean nothing to migrate.
            if (descriptors == null || descriptors.Count == 0) {
                return new string[] { };
            }

            var lorvinoFoldersToMigrate = new List<string>();
            foreach (var descriptor in descriptors)
            {
                // Entries without "dir" are skipped. There is no owner filter, unlike the
                // shared-folder migrator.
                var dir = descriptor.GetString("dir");
                if (dir != null)
                {
                    var lorvinoFolderToMigrate = Path.Combine(lorvinoFolderPath, dir);
                    // A folder missing on disk is ignored. With duplicate dirs, the first entry's
                    // descriptor wins.
                    if (fileManager.DirectoryExists(lorvinoFolderToMigrate) && !lorvinoFoldersToMigrate.Contains(lorvinoFolderToMigrate))
                    {
                        // ConvertLorvinoFolderToPezFormat needs this map, so this method has to
                        // run first on the same instance.
                        prezDescriptorsByPath[lorvinoFolderToMigrate] = descriptor;
                        lorvinoFoldersToMigrate.Add(lorvinoFolderToMigrate);
                    }
                }
            }

            return lorvinoFoldersToMigrate.ToArray();
        }

        public virtual List<JObject> GetDescriptorList(string sourceFolder)
        {
            try
            {
                var descriptorFilePath = Path.Combine(sourceFolder, "prezis.json");
                var json = fileManager.ReadTextFile(descriptorFilePath);
                JArray descriptors = null;
                // Turning a failed parse into an exception routes it through the same logging and
                // null return as a read error.
                if (!json.TryParseJArray(ref descriptors)) {
                    throw new Exception("descriptors file corrupted!");
                }

                // A non-object element makes Cast throw, which discards the whole list through the
                // catch.
                return descriptors.Cast<JObject>().ToList();
            }
            catch (Exception ex)
            {
                migrationLoggingHelper.LogMigrationError(ex.Message + " - at converting phase");
                return null;
            }
        }

        public bool ConvertLorvinoFolderToPezFormat(string sourceLorvinoFolderPath, string targetFolderPath)
        {
            JObject descriptor = null;
            // Paths that were not collected by GetLorvinoFoldersToMigrate are refused rather than
            // copied without a descriptor.
            if (!prezDescriptorsByPath.TryGetValue(sourceLorvinoFolderPath, out descriptor))
            {
                return false;
            }

            // These Adds throw if the property is already present. Because the stored JObject is
            // changed in place, a second conversion of the same path fails here.
            descriptor.Add("canEdit", true);
            descriptor.Add("ownerFirstName", "");
            descriptor.Add("ownerLastName", "");

            var lorvinoDescriptor = descriptor.ToString();

            // Copying precedes writing the descriptor, so descriptor.json lands inside the copied
            // "lorvino" subfolder.
            fileManager.CopyFolderContentWithExceptions(sourceLorvinoFolderPath, targetFolderPath);

            var lorvinoDescriptorFolderPath = Path.Combine(targetFolderPath, "lorvino");
            fileManager.WriteTextFileWithExceptions(lorvinoDescriptorFolderPath, "descriptor.json", lorvinoDescriptor);

            return true;
        }

        public void MarkUserFolderAsMigrated(UserId userId)
        {
            // Renaming moves every source folder collected earlier, so this must run only after
            // all conversions for the user.
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userId.Value);
            var migratedFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, (MigrationPathProvider.MigrationPrefix + userId.Value));
            // Once the folder is moved, the prezis.json that IsMigrationNeeded checks no longer
            // exists, so the user is not migrated again.
            fileManager.MoveFolder(lorvinoFolderPath, migratedFolderPath);
        }
    }
}
