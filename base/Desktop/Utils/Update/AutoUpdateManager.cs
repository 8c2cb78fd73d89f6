/*
 * Base for the update manager. On a timer it runs background checks through the application
 * updater, retrying a failed check after waits the derived class supplies, and passes update
 * events to the derived class's handlers. Offline, a background check only hands over an update
 * that is already downloaded. Online, it checks and, if an update is available, downloads and
 * installs it, calling HandleUpdateDownloaded and HandleUpdateInstalled as the events arrive.
 * Manual updates are left to the derived class, which can use PublishUpdateProgress to start an
 * event stream at once and share it. Background work uses the token of the coordinator obtained
 * for CancellationReason.AppClosing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// Checks for updates on a schedule while online, retrying a failed check, and at the user's request; hands
    /// each downloaded update to the derived class.
    /// </summary>
    public abstract class AutoUpdateManager<TUpdateInfo> : IAutoUpdateManager, IDisposable where TUpdateInfo : UpdateInfo
    {
        private readonly IApplicationUpdater<TUpdateInfo> applicationUpdater;
        private readonly ILocalCancellationCoordinator cancellationCoordinator;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        /// <summary>
        /// Stays null until StartScheduledUpdateChecks runs; a non-null value marks the checks as
        /// started.
        /// </summary>
        private IDisposable scheduledUpdateChecks;

        protected AutoUpdateManager(IApplicationUpdater<TUpdateInfo> applicationUpdater, ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
                                    ISchedulerHelper schedulerHelper, IConnectionHealthChecker connectionHealthChecker, ISyncManager syncManager)
        {
            this.applicationUpdater = applicationUpdater;
            // Background checks and the updates started from PublishUpdateProgress all use this
            // coordinator's token.
            this.cancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.AppClosing);
            this.schedulerHelper = schedulerHelper;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        public abstract TimeSpan ScheduleInterval { get; }

        public abstract bool IsBackgroundUpdateEnabled { get; }

        /// <summary>
        /// True once the updater has recorded a downloaded update; it depends on the updater
        /// setting LatestDownloadedUpdateInfo.
        /// </summary>
        public bool IsUpdateDownloaded => this.applicationUpdater.LatestDownloadedUpdateInfo != null;

        public IObservable<ApplicationUpdateProgress> UpdateProgress => this.applicationUpdater.UpdateProgress;

        public abstract Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken);

        public abstract Task StartManualUpdateProcessWithDownloadedUpdateAsync(TUpdateInfo updateInfo, CancellationToken cancellationToken);

        /// <summary>
        /// The waits before the retries of a failed background check; after the last one the check waits for the
        /// next scheduled time.
        /// </summary>
        public abstract IEnumerable<TimeSpan> GetRetryIntervals();

        public abstract void HandleUpdateError(Exception error);

        /// <summary>
        /// A background check has found an update and it is downloaded (or was already).
        /// </summary>
        public abstract void HandleUpdateDownloaded(TUpdateInfo updateInfo);

        public abstract void HandleUpdateInstalled(TUpdateInfo updateInfo);

        /// <summary>
        /// Runs once the program has exited for the update.
        /// </summary>
        public abstract void ScheduleUpdateActionAfterShutdown();

        public void StartScheduledUpdateChecks()
        {
            // Returns early when background updates are off or the checks are already running, so
            // a second call starts no second timer.
            if (!this.IsBackgroundUpdateEnabled || this.scheduledUpdateChecks != null)
            {
                return;
            }

            // Timer(Zero, interval) starts the first check at once and then one per interval.
            // Concat runs the checks in turn, so a tick that arrives while a check and its retries
            // are still running waits rather than overlapping. An error, such as one thrown after
            // cancellation, ends the whole schedule, and the empty error handler ignores it.
            this.scheduledUpdateChecks = Observable.Timer(TimeSpan.Zero, this.ScheduleInterval, this.schedulerHelper.TimerScheduler)
                .Select(_ => Observable.FromAsync(() => this.CheckForUpdatesInBackgroundAsync(this.cancellationCoordinator.Token)))
                .Concat()
                .Subscribe(_ => { }, _ => { });
        }

        public Task InstallDownloadedUpdateAsync(CancellationToken cancellationToken)
        {
            // Passes null when nothing has been downloaded; the derived class receives the value
            // unchanged.
            return this.StartManualUpdateProcessWithDownloadedUpdateAsync(this.applicationUpdater.LatestDownloadedUpdateInfo, cancellationToken);
        }

        public virtual void Dispose()
        {
            // Stops the timer and the queue of checks; the null check covers a manager whose
            // checks never started.
            this.scheduledUpdateChecks?.Dispose();
        }

        /// <summary>
        /// Starts the download and installation at once and replays their events to each subscriber; the update
        /// downloaded is offered to the user straight away.
        /// </summary>
        protected IObservable<ApplicationUpdateEvent> PublishUpdateProgress(IObservable<ApplicationUpdateEvent> updateEvents)
        {
            // Do runs once for the shared stream, not once per subscriber. A downloaded update
            // starts the manual update process with the app-closing token.
            var publishedEvents = updateEvents
                .Do(updateEvent => this.HandleUpdateEvent(updateEvent, updateInfo =>
                    this.StartManualUpdateProcessWithDownloadedUpdateAsync(updateInfo, this.cancellationCoordinator.Token)))
                .Replay();
            // Connect subscribes to the source now, so the work begins even with no subscriber.
            // Replay keeps every event, so late subscribers still see the whole sequence.
            publishedEvents.Connect();

            return publishedEvents;
        }

        /// <summary>
        /// Closes the program; the update action runs once it has exited.
        /// </summary>
        protected virtual void InitiateApplicationShutdown()
        {
            // The handler is attached before Shutdown so that it runs when the Exit event fires.
            Application.Current.Exit += (sender, e) => this.ScheduleUpdateActionAfterShutdown();
            Application.Current.Shutdown();
        }

        private async Task CheckForUpdatesInBackgroundAsync(CancellationToken cancellationToken)
        {
            // A leading zero makes the first try immediate. Example: intervals of 10 s and 60 s
            // mean a retry 10 s after the first failure and another 60 s after the second. After
            // the third failure the method returns, and the next scheduled tick tries again.
            foreach (TimeSpan retryInterval in new[] { TimeSpan.Zero }.Concat(this.GetRetryIntervals()))
            {
                try
                {
                    // The wait runs on the timer scheduler; cancellation ends it by throwing.
                    await Observable.Timer(retryInterval, this.schedulerHelper.TimerScheduler).ToTask(cancellationToken);
                    await this.UpdateInBackgroundAsync(cancellationToken);
                    return;
                }
                catch (Exception error) when (!cancellationToken.IsCancellationRequested)
                {
                    // When cancellation is requested the filter is false, so the exception leaves
                    // the method and ends the schedule; otherwise the error is handled here and
                    // the loop moves to the next wait.
                    this.HandleUpdateError(error);
                }
            }
        }

        private async Task UpdateInBackgroundAsync(CancellationToken cancellationToken)
        {
            if (!this.connectionHealthChecker.IsOnline)
            {
                // While offline, every check hands the downloaded update over again, so the
                // derived class can offer it without a network.
                if (this.IsUpdateDownloaded)
                {
                    this.HandleUpdateDownloaded(this.applicationUpdater.LatestDownloadedUpdateInfo);
                }

                return;
            }

            // The downloader is disposed once the download and install complete or fail.
            using (var updateDownloader = await this.applicationUpdater.CheckForUpdatesAsync(UpdateStartedFrom.Background, cancellationToken))
            {
                if (updateDownloader.CheckForUpdateResult.IsUpdateAvailable)
                {
                    // Awaiting the observable subscribes to it, which starts the download and
                    // install, and waits for the last event. DefaultIfEmpty keeps the await from
                    // throwing when no event is produced, and errors surface here for the retry
                    // loop.
                    await updateDownloader.DownloadAndInstallUpdateAsync()
                                          .Do(updateEvent => this.HandleUpdateEvent(updateEvent, this.HandleUpdateDownloaded))
                                          .DefaultIfEmpty();
                }
            }
        }

        private void HandleUpdateEvent(ApplicationUpdateEvent updateEvent, Action<TUpdateInfo> handleUpdateDownloaded)
        {
            switch (updateEvent)
            {
                // Only events typed with this manager's TUpdateInfo match; all other events are
                // ignored.
                case UpdateDownloaded<TUpdateInfo> updateDownloaded:
                    handleUpdateDownloaded(updateDownloaded.UpdateInfo);
                    break;
                case UpdateInstalled<TUpdateInfo> updateInstalled:
                    this.HandleUpdateInstalled(updateInstalled.UpdateInfo);
                    break;
            }
        }
    }
}
