/*
 * Runs the first migrator that applies over the user's item folders and imports each one into the
 * store. For each folder, the migrator converts it into a temporary directory in pez format. A new
 * session then imports that directory, and the source folder is renamed with the Migrated- or
 * Corrupted- prefix. The run goes through a local cancellation coordinator. The outcome is kept in
 * LastMigrationResult, and the store is initialized again unless the run was cancelled. Progress
 * text is shown for each folder and cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Common.Utils.IO;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Migration;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Desktop.Interfaces.IO;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Models;
using IOExceptionExtensions = JalleRio.Windows.Common.Utils.IOExceptionExtensions;

namespace Lorvino.Desktop.Utils.Migration
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PD5LorvinoMigrationManager : ILorvinoMigrationManager
    {
        private readonly IMigrationPathProvider migrationPathProvider;
        private readonly IFileManager fileManager;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IMigrationLoggingHelper migrationLoggingHelper;
        private readonly IPezStructureImporter pezStructureImporter;
        private readonly IEnumerable<ILorvinoMigrator> migrators;
        private readonly IUserLorvinoFirstLoadingStatus userLorvinoFirstLoadingStatus;
        private readonly I18n i18n;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly ILocalCancellationCoordinator localCancellationCoordinator;

        public PD5LorvinoMigrationManager(
            IMigrationPathProvider migrationPathProvider,
            IFileManager fileManager,
            IPreferencesDataStorage preferencesDataStorage,
            ILorvinoStore lorvinoStore,
            IMigrationLoggingHelper migrationLoggingHelper,
            IPezStructureImporter pezStructureImporter,
            IEnumerable<ILorvinoMigrator> migrators,
            IUserLorvinoFirstLoadingStatus userLorvinoFirstLoadingStatus,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            I18n i18n,
            IUserStoragePathProvider userStoragePathProvider)
        {
            this.migrationPathProvider = migrationPathProvider;
            this.fileManager = fileManager;
            this.preferencesDataStorage = preferencesDataStorage;
            this.lorvinoStore = lorvinoStore;
            this.migrationLoggingHelper = migrationLoggingHelper;
            this.pezStructureImporter = pezStructureImporter;
            // Highest Order first. OrderByDescending is lazy, so the ordering is worked out again
            // on each enumeration.
            this.migrators = migrators.OrderByDescending(t => t.Order);
            this.userLorvinoFirstLoadingStatus = userLorvinoFirstLoadingStatus;
            this.i18n = i18n;
            this.userStoragePathProvider = userStoragePathProvider;

            // The coordinator is created with the MigrationFailed reason, and the parameterless
            // MigrateAsync runs through it.
            localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(JalleRio.Windows.Core.Utils.CancellationReason.MigrationFailed);
        }

        public MigrationResult LastMigrationResult { get; private set; }

        public async Task MigrateAsync()
        {
            // The coordinator supplies the cancellation token to the overload passed in as a
            // delegate.
            await localCancellationCoordinator.ExecuteUntilCompletionOrCancellationAsync(MigrateAsync).ConfigureAwait(true);
        }

        public async Task MigrateAsync(CancellationToken cancellationToken)
        {
            // Only the first migrator that needs migration runs, and the method returns after it.
            // If migrators with Order 2 and Order 1 both apply, only the Order 2 migrator runs in
            // this call.
            foreach (var migrator in migrators)
            {
                if (migrator.IsMigrationNeeded(preferencesDataStorage.UserAccount))
                {
                    LastMigrationResult = await PerformMigrationAsync(migrator, cancellationToken).ConfigureAwait(true);
                    
                    // The store is initialized again after Finished or NoDiskSpace, but not after
                    // Cancelled.
                    if (LastMigrationResult != MigrationResult.Cancelled)
                    {
                        await lorvinoStore.Initialize().ConfigureAwait(true);
                    }

                    return;
                }
            }

            // Reached only when no migrator needs to run.
            LastMigrationResult = MigrationResult.NoMigrationNeeded;
        }

        public bool IsMigrationNeeded(UserAccount userAccount)
        {
            // A null account returns false without asking any migrator.
            if (userAccount == null)
            {
                return false;
            }

            return migrators.Any(p => p.IsMigrationNeeded(userAccount));
        }

        /// <summary>
        /// MarkUserFolderAsMigrated runs only when every folder has been processed. Running out of
        /// disk space, cancellation or an unexpected exception leaves the user unmarked. An
        /// unexpected exception is logged and still reported as Finished.
        /// </summary>
        public virtual async Task<MigrationResult> PerformMigrationAsync(ILorvinoMigrator migrator, CancellationToken cancellationToken)
        {
            try
            {
                migrationLoggingHelper.LogMigrationStarted(migrator.MigrationType);
                var userId = preferencesDataStorage.UserAccount.UserId;
                var allPrezisFolders = migrator.GetLorvinoFoldersToMigrate(preferencesDataStorage.UserAccount);

                int indexProcessing = 0;
                foreach (var prezisFolder in allPrezisFolders)
                {
                    // Cancellation is checked once before each folder. A folder that has already
                    // started converting and importing runs to completion.
                    cancellationToken.ThrowIfCancellationRequested();

                    // The pre-increment makes the index 1-based: with three folders the message
                    // gets 1, 2 and 3, each with a total of 3.
                    userLorvinoFirstLoadingStatus.ProgressText = i18n.MigrationInProgress(++indexProcessing, allPrezisFolders.Length).Value;

                    // The temporary directory is disposed at the end of each iteration, whatever
                    // the import result; a null result skips disposal inside using.
                    using (var tempGenPezFolder = ConvertLorvinoFolderToPezFormatInCache(migrator, prezisFolder))
                    {
                        if (tempGenPezFolder == null)
                        {
                            // A failed conversion renames the source folder with Corrupted-, which
                            // marks it as handled, and moves on to the next folder.
                            fileManager.AddPrefixToFolderName(prezisFolder, MigrationPathProvider.CorruptionPrefix);
                            continue;
                        }

                        // The source folder is renamed only after the import attempt: Migrated- on
                        // success, Corrupted- on failure.
                        fileManager.AddPrefixToFolderName(prezisFolder, (await MigrateLorvinoFolder(tempGenPezFolder.Path)) ? MigrationPathProvider.MigrationPrefix : MigrationPathProvider.CorruptionPrefix);
                    }
                }

                migrator.MarkUserFolderAsMigrated(userId);
                migrationLoggingHelper.LogMigrationEnded();
                return MigrationResult.Finished;
            }
            catch (NotEnoughSpaceForMigrationException)
            {
                // Raised only by conversion when the disk is full, and it ends the whole run.
                return MigrationResult.NoDiskSpace;
            }
            catch (OperationCanceledException)
            {
                return MigrationResult.Cancelled;
            }
            catch (Exception ex)
            {
                migrationLoggingHelper.LogMigrationError(ex.Message);
                return MigrationResult.Finished;
            }
            finally
            {
                // Runs on every exit path, including cancellation, so the progress text never
                // stays on screen.
                userLorvinoFirstLoadingStatus.ProgressText = null;
            }
        }

        /// <summary>
        /// Returns a temporary directory that the caller owns, or null after logging a failure.
        /// Only an IOException caused by a full disk is turned into
        /// NotEnoughSpaceForMigrationException.
        /// </summary>
        public virtual ITemporaryDirectory ConvertLorvinoFolderToPezFormatInCache(ILorvinoMigrator migrator, string sourceLorvinoFolder)
        {
            ITemporaryDirectory destinationLorvinoFolder = null;
            try
            {
                destinationLorvinoFolder = userStoragePathProvider.GetTemporaryDirectory();
                migrator.ConvertLorvinoFolderToPezFormat(sourceLorvinoFolder, destinationLorvinoFolder.Path);
                return destinationLorvinoFolder;
            }
            catch (IOException ex)
            {
                migrationLoggingHelper.LogMigrationError(String.Format("{0} - at {1}", ex.Message, sourceLorvinoFolder));
                // The null-conditional handles the case where GetTemporaryDirectory itself threw
                // before anything was assigned.
                destinationLorvinoFolder?.Dispose();
                if (IOExceptionExtensions.IsNoAvailableSpace(ex))
                {
                    throw new NotEnoughSpaceForMigrationException();
                }

                return null;
            }
            catch (Exception ex)
            {
                migrationLoggingHelper.LogMigrationError(String.Format("{0} - at {1}", ex.Message, sourceLorvinoFolder));
                destinationLorvinoFolder?.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Reads the title from the descriptor, defaulting to "Migrated" when it is missing or
        /// null, and imports through a new session. The synced or local count goes up only after
        /// the import succeeds. Any exception is logged with the folder and gives false.
        /// </summary>
        public virtual async Task<bool> MigrateLorvinoFolder(string tempLorvinoFolder)
        {
            try
            {
                var jprezi = JObject.Parse(fileManager.ReadTextFile(Path.Combine(tempLorvinoFolder, "lorvino", "descriptor.json")));

                // GetIfSynced swallows its own errors and reports false, so a bad oid never fails
                // the import.
                bool isSynced = migrationPathProvider.GetIfSynced(tempLorvinoFolder);

                string title = (string)jprezi["title"] ?? "Migrated";

                await CreateNewSession(tempLorvinoFolder).Import(title);
                migrationLoggingHelper.SetMigrationProgress(isSynced);

                return true;
            }
            catch (Exception ex)
            {
                migrationLoggingHelper.LogMigrationError(ex.Message + " - at " + tempLorvinoFolder);
                return false;
            }
        }

        /// <summary>
        /// Virtual factory: each folder gets a new session bound to its own temporary path.
        /// </summary>
        public virtual IPezStructureMigrationSession CreateNewSession(string temporaryPath)
        {
            return new PezStructureMigrationSession(lorvinoStore, pezStructureImporter, temporaryPath);
        }
    }
}
