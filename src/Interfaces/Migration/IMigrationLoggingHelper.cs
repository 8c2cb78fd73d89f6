/*
 * A MEF-exported helper that logs the start, end and errors of a migration, and records whether
 * migration progress is synced.
 */
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces.Migration
{
    [InheritedExport]
    public interface IMigrationLoggingHelper
    {
        void SetMigrationProgress(bool isSynched);

        void LogMigrationStarted(string previous_desktop_version);

        void LogMigrationEnded();

        void LogMigrationError(string errorMessage);
    }
}
