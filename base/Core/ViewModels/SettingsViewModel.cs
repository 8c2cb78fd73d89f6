/*
 * Keeps the settings page's update state in step with the auto update manager. The constructor
 * reads the current download state and subscribes to the manager's progress stream; each progress
 * event sets the in-progress and downloaded flags and then passes the event on to the product's
 * own handler. The licence name is read from the stored account each time it is asked for, and the
 * page asks the view to re-read it on every activation. Products supply the licence naming, the
 * help links and the progress display; Dispose ends the subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The settings page: the program's version, the account's licence, the help links and the update check with
    /// its progress.
    /// </summary>
    public abstract class SettingsViewModel : ScreenBase, ISettingsViewModel, IDisposable
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        /// <summary>
        /// Taken in the constructor and released only in Dispose; until then every progress event
        /// reaches this page.
        /// </summary>
        private readonly IDisposable updateProgressSubscription;
        private bool isUpdateInProgress;
        private bool isUpdateDownloaded;
        private ApplicationUpdateEventType updateCurrentStep;
        private double updateCurrentProgressValue;

        protected SettingsViewModel(IPreferencesDataStorage preferencesDataStorage, IUriNavigator uriNavigator, IEnvironmentInfoProvider environmentInfoProvider,
                                    IAutoUpdateManager autoUpdateManager, ILocalizationManager localizationManager, IConnectionHealthChecker connectionHealthChecker,
                                    ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.autoUpdateManager = autoUpdateManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.AppVersion = environmentInfoProvider.AppVersion;
            // Read once here so the page is right before the first progress event; later values
            // come from OnUpdateProgress.
            this.isUpdateDownloaded = autoUpdateManager.IsUpdateDownloaded;
            this.updateProgressSubscription = autoUpdateManager.UpdateProgress.Subscribe(this.OnUpdateProgress);
        }

        public string AppVersion { get; }

        public string LicenseName => this.GetLicenseName(this.preferencesDataStorage.UserAccount);

        public virtual bool IsCheckForUpdatesEnabled => !this.IsUpdateInProgress;

        /// <summary>
        /// Raises a change notification on every set, even when the value does not change.
        /// </summary>
        public bool IsUpdateInProgress
        {
            get => this.isUpdateInProgress;
            private set
            {
                this.isUpdateInProgress = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsUpdateDownloaded
        {
            get => this.isUpdateDownloaded;
            private set
            {
                this.isUpdateDownloaded = value;
                NotifyOfPropertyChange();
            }
        }

        public ApplicationUpdateEventType UpdateCurrentStep
        {
            get => this.updateCurrentStep;
            protected set
            {
                this.updateCurrentStep = value;
                NotifyOfPropertyChange();
            }
        }

        public double UpdateCurrentProgressValue
        {
            get => this.updateCurrentProgressValue;
            protected set
            {
                this.updateCurrentProgressValue = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Each product turns the stored account into the name the page shows.
        /// </summary>
        public abstract string GetLicenseName(UserAccount userAccount);

        public abstract void NavigateToApplicationKnowledgebase();

        public abstract void NavigateToLearnCenterForLorvino();

        public abstract void NavigateToContactSupport();

        public abstract void NavigateToSyncedPrezis();

        /// <summary>
        /// Offline, an update already downloaded is offered as it is; otherwise the check runs.
        /// </summary>
        public Task CheckForUpdates()
        {
            // Downloaded and offline: the stored update is installed. Online, or nothing
            // downloaded: the full manual process starts, marked as started from the settings
            // page.
            return this.IsUpdateDownloaded && !this.connectionHealthChecker.IsOnline
                ? this.autoUpdateManager.InstallDownloadedUpdateAsync(CancellationToken.None)
                : this.autoUpdateManager.StartManualUpdateProcessAsync(UpdateStartedFrom.Settings, CancellationToken.None);
        }

        public virtual void Dispose()
        {
            // After this, progress events no longer change the page's properties.
            this.updateProgressSubscription.Dispose();
        }

        protected abstract void HandleUpdateProgress(ApplicationUpdateProgress progress);

        protected override Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The name is computed on each read, so this makes the view read it again after the
            // account may have changed while the page was not shown.
            NotifyOfPropertyChange(nameof(this.LicenseName));

            return base.OnActivatedAsync(cancellationToken);
        }

        private void OnUpdateProgress(ApplicationUpdateProgress progress)
        {
            // The base flags are set before the product's handler runs, so that handler sees the
            // values for this same event.
            this.IsUpdateInProgress = progress.IsInProgress;
            this.IsUpdateDownloaded = this.autoUpdateManager.IsUpdateDownloaded;
            this.HandleUpdateProgress(progress);
        }
    }
}
