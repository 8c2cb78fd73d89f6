/*
 * Finds per-user folders without the older prezis.json list and copies each presentation folder as
 * it is. The folders come from GetNonMigratedOrCorruptedFolders under the user's PrezisFolderName
 * folder. A folder is copied only if it holds a file at PezConstants.LorvinoDescriptorPath;
 * otherwise its name gets the corruption prefix and the step reports failure. After that,
 * MarkUserFolderAsMigrated renames the whole user folder with the migration prefix.
 */
using System.IO;
using System.Linq;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Utils.IO;

namespace Lorvino.Desktop.Utils.Migration.Migrator
{
    /// <summary>
    /// Handles per-user folders that already contain descriptors in the current package layout, and
    /// only copies them. It runs first (Order 2).
    /// </summary>
    public class Migrator_Latest : ILorvinoMigrator
    {
        protected readonly IMigrationPathProvider migrationPathProvider;
        protected readonly IFileManager fileManager;
        protected readonly IMigrationLoggingHelper migrationLoggingHelper;

        public Migrator_Latest(IMigrationPathProvider migrationPathProvider, IFileManager fileManager, IMigrationLoggingHelper migrationLoggingHelper)
        {
            this.migrationPathProvider = migrationPathProvider;
            this.fileManager = fileManager;
            this.migrationLoggingHelper = migrationLoggingHelper;
        }

        public string MigrationType => "5.2.8"; //we are actually migrating the latest supported format next is handled automatically

        public int Order => 2;

        public bool IsMigrationNeeded(UserAccount userAccount)
        {
            var userIdString = userAccount.UserId.Value;
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userIdString);
            var prezDescriptorPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot,
                userIdString, MigrationPathProvider.PrezisFolderName, "prezis.json");
            // The user folder must exist and prezis.json must be absent. A user with root/u1 plus
            // root/u1/PrezisFolderName/prezis.json gets false here and is handled by
            // Migrator_507_508.
            return fileManager.DirectoryExists(lorvinoFolderPath) && !fileManager.FileExists(prezDescriptorPath);
        }

        public string[] GetLorvinoFoldersToMigrate(UserAccount userAccount)
        {
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userAccount.UserId.Value, MigrationPathProvider.PrezisFolderName);
            return migrationPathProvider.GetNonMigratedOrCorruptedFolders(lorvinoFolderPath).ToArray();
        }

        public bool ConvertLorvinoFolderToPezFormat(string sourceLorvinoFolderPath, string targetFolderPath)
        {
            var descriptorFilePath = Path.Combine(sourceLorvinoFolderPath, PezConstants.LorvinoDescriptorPath);
            if (!fileManager.FileExists(descriptorFilePath))
            {
                // The source folder is renamed, so its original path no longer exists after this
                // call returns false.
                fileManager.AddPrefixToFolderName(sourceLorvinoFolderPath, MigrationPathProvider.CorruptionPrefix);
                return false;
            }

            // No descriptor is rewritten, because the folder already holds one in the expected
            // place.
            fileManager.CopyFolderContentWithExceptions(sourceLorvinoFolderPath, targetFolderPath);

            return true;
        }

        public void MarkUserFolderAsMigrated(UserId userId)
        {
            // The whole user folder is renamed, so this must run after every presentation folder
            // below it has been copied.
            var lorvinoFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, userId.Value);
            var migratedFolderPath = Path.Combine(migrationPathProvider.LorvinoWorkspaceRoot, MigrationPathProvider.MigrationPrefix + userId);
            fileManager.MoveFolder(lorvinoFolderPath, migratedFolderPath);
        }
    }
}
