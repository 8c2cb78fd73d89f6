/*
 * Migrators are exported with AllowMultipleExport metadata, so that several can exist side by
 * side. Each has an Order and a MigrationType, decides whether an account needs it, lists the
 * folders to migrate, converts each folder to pez format, and marks the user folder as migrated.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces.Migration
{
    [InheritedExport]
    [ExportMetadata("AllowMultipleExport", true)]
    public interface ILorvinoMigrator
    {
        int Order { get; }

        string MigrationType { get; }

        bool IsMigrationNeeded(UserAccount userAccount);

        string[] GetLorvinoFoldersToMigrate(UserAccount userAccount);

        bool ConvertLorvinoFolderToPezFormat(string sourceLorvinoFolderPath, string targetFolderPath);

        void MarkUserFolderAsMigrated(UserId userId);
    }
}
