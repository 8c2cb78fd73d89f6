/*
 * Counts the items migrated in one run and writes structured log entries for the data-migration
 * feature. LogMigrationStarted stores the previous version and resets both counters.
 * SetMigrationProgress adds one to the synced or the local count. LogMigrationEnded reports both
 * counts with the stored version. Calls must start with LogMigrationStarted, or counts from an
 * earlier run carry over and the version stays empty.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Utils;
using Lorvino.Desktop.Interfaces.Migration;

namespace Lorvino.Desktop.Utils.Migration
{
    public class MigrationLoggingHelper : IMigrationLoggingHelper
    {
        /// <summary>
        /// Per-run counters, zeroed only by LogMigrationStarted.
        /// </summary>
        private int loggedUserSynchedPrezis;
        private int loggedUserLocalPrezis;
        /// <summary>
        /// Empty until LogMigrationStarted runs; the ended entry repeats whatever value it holds.
        /// </summary>
        private string version = "";
        private readonly IStructuredLogging structuredLogging;

        public MigrationLoggingHelper(IStructuredLogging structuredLogging)
        {
            this.structuredLogging = structuredLogging;
        }

        public void SetMigrationProgress(bool isSynced)
        {
            // For example, two synced calls and one local call make the ended entry report
            // num_synced_lorvino_own 2 and num_local_lorvino_own 1.
            if (isSynced)
            {
                loggedUserSynchedPrezis++;
            }
            else
            {
                loggedUserLocalPrezis++;
            }
        }

        public void LogMigrationEnded()
        {
            CreateLogEntry(ActionLogFieldValues.Completed)
                .WithField("num_local_lorvino_own", loggedUserLocalPrezis)
                .WithField("num_synced_lorvino_own", loggedUserSynchedPrezis)
                .WithField("previous_desktop_version", version)
                .Log();
        }

        public void LogMigrationError(string errorMessage)
        {
            // Errors use the LocalLorvino trigger, while started and ended entries use System
            // through CreateLogEntry.
            structuredLogging.Create(ActionLogFieldValues.Error,
                ObjectLogFieldValues.AllPrezis, TriggerLogFieldValues.LocalLorvino)
                .WithFeature(FeatureLogFieldValues.DataMigration)
                .WithErrorMessage(errorMessage)
                .LogError();
        }

        public void LogMigrationStarted(string previous_desktop_version)
        {
            version = previous_desktop_version;
            loggedUserSynchedPrezis = 0;
            loggedUserLocalPrezis = 0;

            CreateLogEntry(ActionLogFieldValues.Initiated)
                .WithField("previous_desktop_version", version)
                .Log();
        }

        /// <summary>
        /// Shared builder for the started and ended entries: the all-items object, the System
        /// trigger and the DataMigration feature. Callers add their fields and must call Log
        /// themselves.
        /// </summary>
        private IStructuredLogEntry CreateLogEntry(ActionLogFieldValues action)
        {
            return structuredLogging.Create(action, ObjectLogFieldValues.AllPrezis, TriggerLogFieldValues.System)
                .WithFeature(FeatureLogFieldValues.DataMigration);
        }
    }
}
