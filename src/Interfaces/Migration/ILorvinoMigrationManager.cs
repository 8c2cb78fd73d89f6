/*
 * A MEF-exported coordinator for lorvino migration. It can be run with or without a cancellation
 * token, it reports whether a user account needs migration, and it keeps the last MigrationResult.
 */
using Lorvino.Desktop.Models;
using JalleRio.Windows.Common.Services.Models;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces.Migration
{
    [InheritedExport]
    public interface ILorvinoMigrationManager
    {
        MigrationResult LastMigrationResult { get; }

        Task MigrateAsync();

        Task MigrateAsync(CancellationToken cancellationToken);

        bool IsMigrationNeeded(UserAccount userAccount);
    }
}
