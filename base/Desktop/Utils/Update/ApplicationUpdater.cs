/*
 * Base for updaters: derived classes do the actual check, download and install and build the
 * per-session state, while this class runs each session around them.
 * CheckForUpdatesAsync(startedFrom, token) builds a state with a linked cancellation source and
 * runs the check through the single executor. It returns an UpdateDownloader holding the result, a
 * deferred download-and-install observable and a callback that cancels and disposes the session's
 * source. Download and install also go through the executor, so the steps of this updater run one
 * after another. Every step is mirrored on UpdateProgress, with failures logged and reported as
 * UpdateFailed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces.Threading;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// Runs update sessions one at a time: the check, then on demand the download and the installation, and
    /// reports the step each session is at.
    /// </summary>
    public abstract class ApplicationUpdater<TState, TUpdateInfo> : IApplicationUpdater<TUpdateInfo>
        where TState : UpdateSessionState
        where TUpdateInfo : UpdateInfo
    {
        private readonly ISingleExecutor singleExecutor;
        private readonly IStructuredLogging structuredLogging;
        private readonly IFileManager fileManager;
        /// <summary>
        /// A plain Subject: subscribers see only progress reported after they subscribe, and their
        /// handlers run on the reporting thread.
        /// </summary>
        private readonly Subject<ApplicationUpdateProgress> updateProgress = new Subject<ApplicationUpdateProgress>();

        protected ApplicationUpdater(ISingleExecutor singleExecutor, IStructuredLogging structuredLogging, IFileManager fileManager,
                                     IEmbeddedResourceManager embeddedResourceManager, IEnvironmentInfoProvider environmentInfoProvider)
        {
            this.singleExecutor = singleExecutor;
            this.structuredLogging = structuredLogging;
            this.fileManager = fileManager;
            // Construction throws if AppVersion is not a string Version.Parse accepts, such as
            // "1.2.3".
            this.InstalledVersion = Version.Parse(environmentInfoProvider.AppVersion);
        }

        public Version InstalledVersion { get; }

        public TUpdateInfo LatestDownloadedUpdateInfo { get; protected set; }

        /// <summary>
        /// The release notes file of the update found or downloaded last.
        /// </summary>
        public string ReleaseNotesHtmlFilePath { get; protected set; }

        public string CachedReleaseNotes { get; protected set; }

        public IObservable<ApplicationUpdateProgress> UpdateProgress => this.updateProgress;

        public abstract Task<CheckForUpdateResult> CheckForUpdatesAsync(TState state);

        public abstract Task DownloadUpdateAsync(TState state, IObserver<ApplicationUpdateEvent> observer);

        public abstract Task InstallUpdateAsync(TState state, IObserver<ApplicationUpdateEvent> observer);

        /// <summary>
        /// The newest complete download on this machine; null when there is none.
        /// </summary>
        public abstract TUpdateInfo GetLatestDownloadedUpdateInfo();

        public abstract TState CreateUpdateSessionState(UpdateStartedFrom? startedFrom, CancellationToken cancellationToken);

        public async Task<UpdateDownloader> CheckForUpdatesAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken)
        {
            // Linked, so the caller's token also cancels the session, while the downloader's
            // callback can cancel this session alone.
            var sessionCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            TState state = this.CreateUpdateSessionState(startedFrom, sessionCancellation.Token);
            // Reported before waiting on the executor, so CheckingForUpdate can show while an
            // earlier step is still running.
            this.Report(new CheckingForUpdate());

            try
            {
                // Calls the abstract overload that takes the state; the executor queues it behind
                // any download or install already running.
                var result = await this.singleExecutor.ExecuteAsync(() => this.CheckForUpdatesAsync(state));
                if (!result.IsUpdateAvailable)
                {
                    // Only the no-update case is reported here; an available update produces no
                    // progress until downloading starts.
                    this.Report(ApplicationUpdateEventType.NoUpdateFound, 0);
                }

                // Nothing is downloaded yet: the observable is built only when the factory is
                // called, and the token source stays alive for it until the last lambda cancels
                // and disposes it.
                return new UpdateDownloader(result, () => this.DownloadAndInstallUpdate(state, result), () =>
                {
                    sessionCancellation.Cancel();
                    sessionCancellation.Dispose();
                });
            }
            catch (Exception error)
            {
                this.Fail(error);
                // No downloader is returned on failure, so the source is disposed here; after
                // UpdateFailed is reported, the exception still reaches the caller.
                sessionCancellation.Dispose();
                throw;
            }
        }

        public string ReadOrGetCachedReleaseNotesHtml()
        {
            // Falls back to the cached notes when the file manager returns null for the file.
            return this.fileManager.ReadTextFile(this.ReleaseNotesHtmlFilePath) ?? this.CachedReleaseNotes;
        }

        private IObservable<ApplicationUpdateEvent> DownloadAndInstallUpdate(TState state, CheckForUpdateResult result)
        {
            // Observable.Create with a task-returning function: each subscription starts the work,
            // and the observable completes when the task finishes or errors when it faults.
            return Observable.Create<ApplicationUpdateEvent>(observer => this.singleExecutor.ExecuteAsync(async () =>
            {
                // Wraps the observer so every event the derived class reports goes both to the
                // subscriber and to UpdateProgress. Only OnNext is forwarded; completion and
                // errors come from the task.
                var reportingObserver = Observer.Create<ApplicationUpdateEvent>(updateEvent =>
                {
                    observer.OnNext(updateEvent);
                    this.Report(updateEvent);
                });

                try
                {
                    // An update already on disk skips the download and goes straight to
                    // installing.
                    if (!result.IsUpdateDownloaded)
                    {
                        // A start from Settings is logged as a user click; any other value,
                        // Background included, is logged as a timer trigger.
                        this.structuredLogging.Create(ActionLogFieldValues.DownloadStarted, ObjectLogFieldValues.Updater,
                                                      state.StartedFrom == UpdateStartedFrom.Settings ? TriggerLogFieldValues.UserClick : TriggerLogFieldValues.Timer)
                            .WithProcessId(state.SessionId)
                            .WithNextVersion(state.UpdateVersion)
                            .Log();
                        await this.DownloadUpdateAsync(state, reportingObserver);
                    }

                    await this.InstallUpdateAsync(state, reportingObserver);
                }
                catch (Exception error)
                {
                    this.Fail(error);
                    // Rethrown so that Observable.Create passes the error to the subscriber after
                    // UpdateFailed is reported.
                    throw;
                }
            }));
        }

        private void Fail(Exception error)
        {
            this.structuredLogging.LogException(error);
            this.Report(ApplicationUpdateEventType.UpdateFailed, 0);
        }

        private void Report(ApplicationUpdateEvent updateEvent)
        {
            // Other event types, UpdateInstalled among them, produce no progress entry.
            switch (updateEvent)
            {
                case CheckingForUpdate _:
                    this.Report(ApplicationUpdateEventType.CheckingForUpdate, 0);
                    break;
                case DownloadingUpdate downloadingUpdate:
                    this.Report(ApplicationUpdateEventType.DownloadingUpdate, downloadingUpdate.ProgressValue);
                    break;
                // Matches only UpdateDownloaded with this updater's TUpdateInfo; a finished
                // download is reported with progress 100.
                case UpdateDownloaded<TUpdateInfo> _:
                    this.Report(ApplicationUpdateEventType.UpdateDownloaded, 100);
                    break;
            }
        }

        private void Report(ApplicationUpdateEventType eventType, double progress)
        {
            this.updateProgress.OnNext(new ApplicationUpdateProgress(eventType, progress));
        }
    }
}
