/*
 * Imports a packaged presentation file into local storage while driving an import status view
 * model's progress and success animation. ImportPezFile extracts the archive into a temporary
 * directory and has the structure importer convert and load it. It then settles any clash with a
 * stored presentation through CheckForConflictWithExistingLorvino, finalizes the import and plays
 * ShowSuccess. The progress methods share the timeMeasure and fakeProgress fields, and
 * StartProgress must run first because the others use timeMeasure without a null check. Caught
 * failures are not rethrown; each becomes a PezFileImportResult carrying an error kind, and the
 * conflict dialog ends an import by throwing OperationCanceledException.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.IO;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace Lorvino.Desktop.Utils.IO
{
    public class PezImportSession : IPezImportSession
    {
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IProductCapabilities productCapabilities;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly ISyncManager syncManager;
        private readonly ICoreDialogDisplayer dialogDisplayer;
        private readonly IStructuredLogging structuredLogging;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly IImportStatusViewModel importStatusViewModel;
        private readonly IPezStructureImporter pezStructureImporter;
        private readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;
        private readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IFakeProgressCreator fakeProgressCreator;
        private readonly string filePath;
        /// <summary>
        /// Process id stamped on every structured log entry this class writes, tying the conflict,
        /// open and import entries of one import together.
        /// </summary>
        private readonly string session;
        /// <summary>
        /// Chooses the trigger recorded in import log entries: DragAndDrop when true, User
        /// otherwise.
        /// </summary>
        private readonly bool isDragAndDrop;

        /// <summary>
        /// Set by StartProgress; StopProgress later clears fakeProgress but leaves timeMeasure
        /// assigned.
        /// </summary>
        private ITimeMeasure timeMeasure;
        private IFakeProgress fakeProgress;

        public PezImportSession(
            IUserStoragePathProvider userStoragePathProvider,
            ILorvinoStore lorvinoStore,
            IProductCapabilities productCapabilities,
            IThumbnailImageCache thumbnailImageCache,
            ICompressionLibrary compressionLibrary,
            ISyncManager syncManager,
            ICoreDialogDisplayer dialogDisplayer,
            IStructuredLogging structuredLogging,
            ILorvinoOpener lorvinoOpener,
            IImportStatusViewModel importStatusViewModel,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ILorvinoCountDisplayer lorvinoCountDisplayer,
            IPezStructureImporter pezStructureImporter,
            ISchedulerHelper schedulerHelper,
            IFakeProgressCreator fakeProgressCreator,
            string filePath,
            string session,
            bool isDragAndDrop)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.lorvinoStore = lorvinoStore;
            this.productCapabilities = productCapabilities;
            this.thumbnailImageCache = thumbnailImageCache;
            this.compressionLibrary = compressionLibrary;
            this.syncManager = syncManager;
            this.dialogDisplayer = dialogDisplayer;
            this.structuredLogging = structuredLogging;
            this.lorvinoOpener = lorvinoOpener;
            this.importStatusViewModel = importStatusViewModel;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.pezStructureImporter = pezStructureImporter;
            this.schedulerHelper = schedulerHelper;
            this.fakeProgressCreator = fakeProgressCreator;
            this.filePath = filePath;
            this.session = session;
            this.isDragAndDrop = isDragAndDrop;
        }

        /// <summary>
        /// Returns a success result only after finalizing and scheduling the success animation.
        /// Every caught failure pauses progress and maps to an error kind, and only the general
        /// catch writes a Fail log entry. ignoreMissingMedia passes straight into the finalize
        /// settings.
        /// </summary>
        public async Task<PezFileImportResult> ImportPezFile(bool ignoreMissingMedia)
        {
            StartProgress();
            // Declared outside the try so the failure log can include it; it is still null when
            // extraction or XML conversion fails.
            LorvinoDescriptor lorvinoDescriptor = null;
            // The temporary directory is disposed when control leaves this block, including the
            // returns from each catch, so the extracted files last only for this import.
            using (ITemporaryDirectory temporaryDirectory = userStoragePathProvider.GetTemporaryDirectory())
            {
                var temporaryPath = temporaryDirectory.Path;
                try
                {
                    using (IZipFile zipFile = compressionLibrary.OpenZipFile(filePath))
                    {
                        // A false return becomes a plain Exception, which lands in the general
                        // catch below and yields Unknown.
                        if (!zipFile.ExtractAll(temporaryPath))
                        {
                            throw new Exception($"Could not extract pez fie to {temporaryPath}.");
                        }
                    }

                    var xmlConvertResult = pezStructureImporter.LoadAndConvertLorvinoXml(temporaryPath);
                    // The package file name, without extension, is the title given when the
                    // package's descriptor has none; the descriptor always gets a new unique lid,
                    // so the conflict check finds a presentation here by its oid.
                    var title = System.IO.Path.GetFileNameWithoutExtension(filePath);
                    lorvinoDescriptor = pezStructureImporter.LoadAndUpdateLorvinoDescriptor(temporaryPath, xmlConvertResult, title, false);
                    // May throw OperationCanceledException when the user cancels or opens the
                    // stored presentation, and may replace the descriptor's Lid before it is
                    // finalized.
                    await CheckForConflictWithExistingLorvino(temporaryPath, xmlConvertResult, lorvinoDescriptor);
                    
                    var settings = new PezStructureImporterSettings
                    {
                        AsNew = true,
                        CheckForMissingFonts = true,
                        IgnoreMissingMedia = ignoreMissingMedia,
                    };
                    await pezStructureImporter.FinalizeImport(temporaryPath, xmlConvertResult, lorvinoDescriptor, settings);

                    CreateLogEntry(lorvinoDescriptor).LogWithStatus(StatusLogFieldValues.Success);
                    // Must be set before ShowSuccess, whose delayed sync reads the descriptor from
                    // the view model, not from this local.
                    importStatusViewModel.LorvinoDescriptor = lorvinoDescriptor;
                    // Both counters rise only on this success path; no failure path touches them.
                    localLorvinoCountDisplayer.LocalLorvinoCount++;
                    lorvinoCountDisplayer.NumberOfPrezis++;
                    await ShowSuccess();
                    return new PezFileImportResult(true);
                }
                catch (MissingAssetException)
                {
                    PauseProgress();
                    return new PezFileImportResult(PezFileImportError.AssetNotFoundInRepo);
                }
                catch (OperationCanceledException)
                {
                    PauseProgress();
                    return new PezFileImportResult(PezFileImportError.Cancel);
                }
                catch (Exception exception)
                {
                    CreateLogEntry(lorvinoDescriptor).WithErrorMessage(exception.Message).LogWithStatus(StatusLogFieldValues.Fail);
                    PauseProgress();
                    return new PezFileImportResult(PezFileImportError.Unknown);
                }
            }
        }

        /// <summary>
        /// Looks up a stored presentation by lid, and also by oid unless uploads are blocked. With
        /// no match, it returns without changes. With uploads blocked and a match that is not
        /// currently local, the import silently gets a new lid. Otherwise the user picks in a
        /// dialog: OpenRemote and Cancel both throw OperationCanceledException, and any other
        /// choice resumes progress and imports under a new lid.
        /// </summary>
        public virtual async Task CheckForConflictWithExistingLorvino(string rootPath, ConvertFromPezCompatibleResult xmlConvertResult, LorvinoDescriptor lorvinoDescriptor)
        {
            var conflictedLorvinoDescriptor = lorvinoStore.GetByLidOrOid(lorvinoDescriptor.Lid, productCapabilities.IsUploadBlocked ? null : lorvinoDescriptor.Oid);
            if (conflictedLorvinoDescriptor is null)
                return;

            if (productCapabilities.IsUploadBlocked && !conflictedLorvinoDescriptor.IsCurrentlyLocal())
            {
                lorvinoDescriptor.Lid = lorvinoStore.GenerateNewUniqueLid();
                return;
            }

            structuredLogging
                .Create(ActionLogFieldValues.Compare, ObjectLogFieldValues.Conflict, TriggerLogFieldValues.SystemAlertTrigger)
                .WithLorvinoIds(lorvinoDescriptor)
                .WithDetailedLorvinoInfo(lorvinoDescriptor)
                .WithProcessId(session)
                .Log();

            // Pausing stops the time measure and the simulated progress while the dialog waits for
            // the user.
            PauseProgress();
            // The thumbnail shown belongs to the stored presentation, looked up by its own lid,
            // not to the package being imported.
            var thumbnailUri = thumbnailImageCache.GetLatestCachedPreviewThumbnail(conflictedLorvinoDescriptor.Lid);
            var conflictDialogResult = await dialogDisplayer.ShowPezImportConflictAsync(thumbnailUri);
            switch (conflictDialogResult.SelectedAction)
            {
                case PezImportConflictAction.OpenRemote:
                    // The import is logged as cancelled before the stored presentation is opened.
                    CreateLogEntry(lorvinoDescriptor).LogWithStatus(StatusLogFieldValues.Cancel);

                    structuredLogging
                        .Create(ActionLogFieldValues.Open, ObjectLogFieldValues.LorvinoConflict, TriggerLogFieldValues.User)
                        .WithLorvinoIds(conflictedLorvinoDescriptor)
                        .WithDetailedLorvinoInfo(conflictedLorvinoDescriptor)
                        .WithProcessId(session)
                        .Log();

                    lorvinoOpener.OpenLorvinoDescriptor(conflictedLorvinoDescriptor);
                    // Thrown so that ImportPezFile abandons the import and returns a Cancel
                    // result.
                    throw new OperationCanceledException();

                case PezImportConflictAction.Cancel:
                    CreateLogEntry(lorvinoDescriptor).LogWithStatus(StatusLogFieldValues.Cancel);
                    throw new OperationCanceledException();

                // Any action other than the two above keeps both presentations: the import
                // continues under a freshly generated lid.
                default:
                    ResumeProgress();
                    lorvinoDescriptor.Lid = lorvinoStore.GenerateNewUniqueLid();
                    break;
            }
        }

        public virtual void StartProgress()
        {
            timeMeasure = schedulerHelper.StartTimeMeasure();
            // Clearing the success flag keeps a previous import's success animation from showing
            // while this one runs.
            importStatusViewModel.ImportState = FunctionalityProgressState.InProgress;
            importStatusViewModel.IsDisplayingSuccessAnimation = false;
            fakeProgress = fakeProgressCreator.Create(importStatusViewModel, 90, 9);
            importStatusViewModel.IsSelected = true;
        }

        public virtual void PauseProgress()
        {
            // timeMeasure is dereferenced directly, so StartProgress must have run; fakeProgress
            // may be null after StopProgress.
            timeMeasure.Pause();
            fakeProgress?.Pause();
        }

        public virtual void ResumeProgress()
        {
            timeMeasure.Resume();
            fakeProgress?.Resume();
        }

        public virtual void StopProgress()
        {
            timeMeasure.Dispose();
            fakeProgress?.Dispose();
            // Clearing the field makes any later pause or resume skip the simulated progress.
            fakeProgress = null;
        }

        public virtual async Task ShowSuccess()
        {
            // Holds the progress display until the measured import time reaches the minimum, so a
            // fast import still shows progress for that long.
            await timeMeasure.EnsureTimePassed(LorvinoCardViewModel.MinimumImportElapsedTime);
            StopProgress();

            const long progressBarEvent = 0;
            const long successStartEvent = 1;

            // Integer division truncates. With, say, a 2000 ms success animation and 500 ms
            // progress step, startSyncAt is 4, so Take keeps ticks 0 to 4 and Where passes 0, 1
            // and 4. If the ratio is below 2, startSyncAt is 0 or 1, that tick falls into one of
            // the first two cases, and the sync never starts.
            var startSyncAt = (int)(LorvinoCardViewModel.SuccessAnimationDuration.TotalMilliseconds / LorvinoCardViewModel.ProgressAnimationDuration.TotalMilliseconds);

            // Ticks 0 and 1 drive the two switch cases; tick startSyncAt, when the success
            // animation has played, starts the sync of the imported presentation.
            Observable
                .Interval(LorvinoCardViewModel.ProgressAnimationDuration, schedulerHelper.TimerScheduler).Take(startSyncAt + 1)
                .Where(t => t == progressBarEvent || t == successStartEvent || t == startSyncAt)
                .Subscribe(step =>
                {
                    switch (step)
                    {
                        // Interval's first tick arrives one ProgressAnimationDuration after
                        // subscribing, so the bar reaches 100 one step after progress stops.
                        case progressBarEvent:
                            importStatusViewModel.ImportState = FunctionalityProgressState.Success;
                            importStatusViewModel.ProgressPercentage = 100;
                            break;
                        case successStartEvent:
                            importStatusViewModel.IsDisplayingSuccessAnimation = true;
                            importStatusViewModel.ImportState = FunctionalityProgressState.None;
                            break;
                        default:
                            // ShowSuccess has already returned by this tick, since it does not
                            // await the subscription; the sync task is also left unawaited.
                            syncManager.AddPrioritySynchronizationAsync(importStatusViewModel.LorvinoDescriptor).Forget();
                            break;
                    }
                });
        }

        /// <summary>
        /// lorvinoDescriptor may be null when the failure came before the descriptor was loaded.
        /// </summary>
        private IStructuredLogEntry CreateLogEntry(LorvinoDescriptor lorvinoDescriptor)
        {
            return structuredLogging
                .Create(ActionLogFieldValues.Import, ObjectLogFieldValues.PezFile, isDragAndDrop ? TriggerLogFieldValues.DragAndDrop : TriggerLogFieldValues.User)
                .WithProcessId(session)
                .WithLorvinoIds(lorvinoDescriptor);
        }
    }
}
