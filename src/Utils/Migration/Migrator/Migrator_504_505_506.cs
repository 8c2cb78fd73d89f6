/*
 * Migrates presentations listed in one shared prezis.json descriptor array. It selects the entries
 * owned by the given account, copies each listed folder to the target, and writes the entry, with
 * extra fields, as lorvino/descriptor.json. GetLorvinoFoldersToMigrate and
 * ConvertLorvinoFolderToPezFormat share the descriptor map, so they must run in that order on the
 * same instance. MarkUserFolderAsMigrated does nothing here, so the shared folder stays in place
 * for other accounts.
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
    /// <summary>
    /// Migrates the oldest layout: one "prezis" folder for all users directly under the workspace
    /// root. Order 0: the manager runs the highest Order first, so this step comes last.
    /// </summary>
    public class Migrator_504_505_506 : ILorvinoMigrator
    {
        protected readonly IMigrationPathProvider migrationPathProvider;
        protected readonly IFileManager fileManager;
        protected readonly IMigrationLoggingHelper migrationLoggingHelper;

        /// <summary>
        /// Keys are the full source folder paths built from the prezis folder and each entry's
        /// "dir". The map is never cleared.
        /// </summary>
        private readonly Dictionary<string, JObject> prezDescriptorsByPath;

        public Migrator_504_505_506(IMigrationPathProvider migrationPathProvider, IFileManager fileManager, IMigrationLoggingHelper migrationLoggingHelper)
        {
            this.migrationPathProvider = migrationPathProvider;
            this.fileManager = fileManager;
            this.migrationLoggingHelper = migrationLoggingHelper;

            prezDescriptorsByPath = new Dictionary<string, JObject>();
        }

        public string MigrationType => "5.0.4";

        public int Order => 0;

        public bool IsMigrationNeeded(UserAccount userAccount)
        {
            // Looks for any folder named "prezis", compared case-insensitively, directly
            // under the root. The check does not depend on the user, so it is true for every
            // account while the shared folder exists.
            return fileManager.GetSubFolders(migrationPathProvider.LorvinoWorkspaceRoot).Any(t => migrationPathProvider.GetLastDirectory(t).ToLower() == MigrationPathProvider.PrezisFolderName);
        }

        public string[] GetLorvinoFoldersToMigrate(UserAccount userAccount)
        {
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, MigrationPathProvider.PrezisFolderName);

            var descriptors = GetDescriptorList(lorvinoFolderPath);
            // Null means reading or parsing failed and has already been logged. Null and an empty
            // array both yield no folders.
            if (descriptors == null || descriptors.Count == 0)
            {
                return new string[] { };
            }

            var userId = userAccount.UserId;
            var userName = userAccount.UserName;

            var lorvinoFoldersToMigrate = new List<string>();
            foreach (var descriptor in descriptors)
            {
                var owner = descriptor.GetString("owner");
                var dir = descriptor.GetString("dir");

                // An entry matches when its owner equals the account's user name, or when
                // UserId.Create(owner) equals the account's UserId. Entries without owner or dir
                // are skipped.
                if (owner != null && dir != null && (owner == userName || UserId.Create(owner) == userId))
                {
                    var lorvinoFolderToMigrate = Path.Combine(lorvinoFolderPath, dir);
                    // Folders missing on disk are skipped. When two entries name the same dir,
                    // only the first entry's descriptor is kept.
                    if (fileManager.DirectoryExists(lorvinoFolderToMigrate) && !lorvinoFoldersToMigrate.Contains(lorvinoFolderToMigrate))
                    {
                        // Fills the map that ConvertLorvinoFolderToPezFormat reads, so this
                        // method must be called first.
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
                // A parse failure becomes an exception so it takes the same log-and-return-null
                // path as a read failure.
                if (!json.TryParseJArray(ref descriptors))
                {
                    throw new Exception("descriptors file corrupted!");
                }

                // Cast throws if any element is not a JSON object, and then the whole list is
                // dropped through the catch below.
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
            // The path must equal, string for string, one built in GetLorvinoFoldersToMigrate, or
            // nothing is copied.
            if (!prezDescriptorsByPath.TryGetValue(sourceLorvinoFolderPath, out descriptor))
            {
                return false;
            }

            // JObject.Add throws if the property already exists. The stored descriptor is changed
            // in place, so converting the same path twice on one instance throws here.
            descriptor.Add("canEdit", true);
            descriptor.Add("ownerFirstName", "");
            descriptor.Add("ownerLastName", "");

            var lorvinoDescriptor = descriptor.ToString();

            // The folder content is copied first, and the descriptor is then written into the
            // target's "lorvino" subfolder.
            fileManager.CopyFolderContentWithExceptions(sourceLorvinoFolderPath, targetFolderPath);

            var lorvinoDescriptorFolderPath = Path.Combine(targetFolderPath, "lorvino");
            fileManager.WriteTextFileWithExceptions(lorvinoDescriptorFolderPath, "descriptor.json", lorvinoDescriptor);

            return true;
        }

        /// <summary>
        /// Left empty, so IsMigrationNeeded keeps returning true for every account while the shared
        /// folder exists.
        /// </summary>
        public void MarkUserFolderAsMigrated(UserId userId)
        {
        }
    }
}
