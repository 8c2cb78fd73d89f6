/*
 * Drives application updates: manual update checks with a progress view, reminder prompts for
 * downloaded updates, and launching the updater after shutdown. Background updating is enabled
 * only when an appcast URL is configured and auto update is on. When an update has been
 * downloaded, the user is prompted only if the reminder interval for its type has elapsed. The
 * prompt waits until no child window is open, using a single subscription that is replaced or
 * disposed before each new prompt attempt. Choosing Update starts application shutdown, and
 * ScheduleUpdateActionAfterShutdown then launches the updater executable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Models.Update;
using Lorvino.Desktop.ViewModels.Update;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Desktop.Utils.Update
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreAutoUpdaterManager : AutoUpdateManager<CoreUpdateInfo>
    {
        /// <summary>
        /// Minimum time between reminders for a downloaded update, by update type. Critical updates
        /// are repeated sooner than normal ones.
        /// </summary>
        private static readonly Dictionary<UpdateType, TimeSpan> ReminderIntervals = new Dictionary<UpdateType, TimeSpan>
        {
            { UpdateType.Critical, TimeSpan.FromDays(2) },
            { UpdateType.Normal, TimeSpan.FromDays(7) },
        };

        public override TimeSpan ScheduleInterval { get; } = TimeSpan.FromDays(1);

        /// <summary>
        /// Delays used between retries of a failed update attempt, handed out in this order.
        /// </summary>
        private static readonly TimeSpan[] RetryIntervals =
        {
            TimeSpan.FromMinutes(1),
            TimeSpan.FromMinutes(10),
            TimeSpan.FromHours(1),
        };

        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly IStructuredLogging structuredLogging;
        private readonly ICoreApplicationUpdater autoUpdater;
        private readonly ICoreViewManager viewManager;
        /// <summary>
        /// Pending wait for a child window to close before prompting. At most one is kept, and it
        /// is null when nothing is waiting.
        /// </summary>
        private IDisposable editorCloseSubscription;

        public CoreAutoUpdaterManager(ICoreApplicationSettingsManager applicationSettingsManager, ISchedulerHelper schedulerHelper, IChildWindowStatusMonitor childWindowStatusMonitor, IStructuredLogging structuredLogging, ICoreApplicationUpdater autoUpdater, ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, ICoreViewManager viewManager, IConnectionHealthChecker connectionHealthChecker, ISyncManager syncManager) : base(autoUpdater, localCancellationCoordinatorFactory, schedulerHelper, connectionHealthChecker, syncManager)
        {
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.structuredLogging = structuredLogging;
            this.autoUpdater = autoUpdater;
            this.viewManager = viewManager;

            var updaterSettings = applicationSettingsManager.GetUpdaterConfiguration();

            // Without an appcast URL the updater is given no URL and background updates stay
            // disabled, whatever IsAutoUpdate says.
            if (string.IsNullOrWhiteSpace(updaterSettings?.AppcastUrl))
            {
                this.IsBackgroundUpdateEnabled = false;
            }
            else
            {
                autoUpdater.AppCastUrl = updaterSettings.AppcastUrl;
                this.IsBackgroundUpdateEnabled = updaterSettings.IsAutoUpdate;           
            }
        }

        public override bool IsBackgroundUpdateEnabled { get; }

        public override void Dispose()
        {
            base.Dispose();
            this.DisposeEditorCloseSubscription();
        }

        /// <summary>
        /// The progress view is shown before the check, so the user gets feedback even if the check
        /// fails. Any failure, whether in checking or in downloading and installing, only sets the
        /// view's status to DownloadFailed and is not rethrown.
        /// </summary>
        public override async Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken)
        {
            var downloadUpdaterViewModel = this.CreateDownloadUpdaterViewModel();
            this.viewManager.ShowDownloadUpdateView(downloadUpdaterViewModel);
            
            try
            {
                // The downloader is disposed when this block ends, after the install has been
                // awaited.
                using var updateDownloader = await this.autoUpdater.CheckForUpdatesAsync(startedFrom, cancellationToken);

                if (updateDownloader.CheckForUpdateResult.IsUpdateAvailable)
                {
                    var updateProgress = this.PublishUpdateProgress(updateDownloader.DownloadAndInstallUpdateAsync());
                    // The view model observes the published progress before it is awaited, so it
                    // receives updates from the start.
                    updateProgress.Subscribe(downloadUpdaterViewModel);
                    await updateProgress;
                }
                else
                {
                    downloadUpdaterViewModel.Status = CheckForUpdateStatus.NoUpdateFound;
                }  
            }
            catch
            {
                downloadUpdaterViewModel.Status = CheckForUpdateStatus.DownloadFailed;
            }
        }

        public override IEnumerable<TimeSpan> GetRetryIntervals()
        {
            return RetryIntervals;
        }

        public virtual IDownloadUpdaterViewModel CreateDownloadUpdaterViewModel()
        {
            return new DownloadUpdaterViewModel();
        }

        public override void HandleUpdateError(Exception error)
        {
        }

        public override void HandleUpdateDownloaded(CoreUpdateInfo updateInfo)
        {
            // A last notification time of DateTime.MinValue means the user was never notified
            // about this update.
            var lastNotificationTime = this.autoUpdater.GetLastNotificationTime(updateInfo);
            
            // For example, a Critical update last shown 3 days ago is prompted again because 2
            // days have passed. A Normal update shown 3 days ago is skipped because 7 days have
            // not yet passed.
            if (lastNotificationTime == DateTime.MinValue || lastNotificationTime + ReminderIntervals[updateInfo.UpdateType] < DateTime.UtcNow)
            {
                this.NotifyUserAboutUpdateDownloadedIfNoEditorIsOpened(updateInfo);
            }
        }

        public override void HandleUpdateInstalled(CoreUpdateInfo updateInfo)
        {
        }

        /// <summary>
        /// Clearing any earlier subscription first keeps at most one pending wait. While a child
        /// window is open, the check repeats each time one closes, and the prompt appears only once
        /// none are left open.
        /// </summary>
        public virtual void NotifyUserAboutUpdateDownloadedIfNoEditorIsOpened(CoreUpdateInfo updateInfo)
        {
            this.DisposeEditorCloseSubscription();
            
            if (!this.childWindowStatusMonitor.IsAnyChildWindowOpened)
            {
                this.NotifyUserAboutUpdateDownloaded(updateInfo);
            }
            else
            {
                this.ShowUpdateNotificationIfEditorClosed(updateInfo);
            }
        }

        /// <summary>
        /// Shows the prompt at once, without checking open child windows or reminder intervals, and
        /// returns an already completed task.
        /// </summary>
        public override Task StartManualUpdateProcessWithDownloadedUpdateAsync(CoreUpdateInfo updateInfo, CancellationToken cancellationToken)
        {
            this.NotifyUserAboutUpdateDownloaded(updateInfo);

            return Task.Delay(0);
        }

        public virtual void NotifyUserAboutUpdateDownloaded(CoreUpdateInfo updateInfo)
        {
            // Disposing the wait first keeps a later child window close from showing the same
            // prompt a second time.
            this.DisposeEditorCloseSubscription();

            this.structuredLogging.Create(ActionLogFieldValues.DisplayUpdateGui, ObjectLogFieldValues.Updater, TriggerLogFieldValues.Timer)
                .WithNextVersion(updateInfo.UpdateVersion)
                .Log();
            
            var releaseNotesHtml = this.autoUpdater.ReadOrGetCachedReleaseNotesHtml();
            var updateViewModel = new UpdateViewModel(updateInfo, releaseNotesHtml);

            // The outcome of the prompt is handled asynchronously when the view reports a result.
            this.viewManager.ShowApplicationUpdaterView(updateViewModel)
                .Subscribe(result => this.HandleUpdaterWindowResult(updateInfo, result));
        }

        public virtual void HandleUpdaterWindowResult(CoreUpdateInfo updateInfo, UpdateViewResult result)
        {
            switch (result)
            {
                // Only RemindMeLater stores a notification time, which starts the reminder
                // interval. Any other result stores nothing, so the next downloaded-update check
                // prompts again.
                case UpdateViewResult.RemindMeLater:
                    this.structuredLogging.Create(ActionLogFieldValues.RemindMeLater, ObjectLogFieldValues.Updater, TriggerLogFieldValues.Click)
                        .WithNextVersion(updateInfo.UpdateVersion)
                        .Log();
                    this.autoUpdater.SaveNotificationTimeUtc(updateInfo, DateTime.UtcNow);
                    break;
                
                case UpdateViewResult.Update:
                    this.structuredLogging.Create(ActionLogFieldValues.ChangeSoftware, ObjectLogFieldValues.Updater, TriggerLogFieldValues.Click)                        
                        .WithNextVersion(updateInfo.UpdateVersion)
                        .Log();
                    // Choosing Update only begins shutdown. The updater itself is launched later
                    // by ScheduleUpdateActionAfterShutdown.
                    this.InitiateApplicationShutdown();
                    break;
            }
        }

        public override void ScheduleUpdateActionAfterShutdown()
        {
            // Without a downloaded update there is nothing to launch.
            if (this.autoUpdater.LatestDownloadedUpdateInfo == null)
            {
                return;
            }

            var updaterProcess = new ProcessStartInfo { FileName = this.autoUpdater.LatestDownloadedUpdateInfo.UpdaterPath, UseShellExecute = true };
            // Waits up to 10 seconds for the started updater to become idle. The null check covers
            // Process.Start returning no process.
            Process.Start(updaterProcess)?.WaitForInputIdle((int)TimeSpan.FromSeconds(10).TotalMilliseconds);
        }

        private void DisposeEditorCloseSubscription()
        {
            this.editorCloseSubscription?.Dispose();
            this.editorCloseSubscription = null;
        }

        private void ShowUpdateNotificationIfEditorClosed(CoreUpdateInfo updateInfo)
        {
            this.editorCloseSubscription = this.childWindowStatusMonitor.ChildWindowClosed.Subscribe(_ => this.NotifyUserAboutUpdateDownloadedIfNoEditorIsOpened(updateInfo));
        }       
    }
}
