/*
 * Settings view model for the Core app that keeps an upload-blocked flag in sync with the product
 * capabilities. It also re-raises the computed IsCheckForUpdatesEnabled whenever any of its inputs
 * changes and sends help and dashboard links to Core-specific destinations. All subscriptions are
 * held in a list and disposed together in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.Models.Platform;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Desktop.ViewModels
{
    public class CoreSettingsViewModel : SettingsViewModel
    {
        private readonly IUriNavigator uriNavigator;
        private readonly ILocalizationManager localizationManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        /// <summary>
        /// Holds every subscription made in the constructor so Dispose can release them in one
        /// pass.
        /// </summary>
        private readonly List<IDisposable> subscriptions;
        private bool isUploadBlocked;

        public CoreSettingsViewModel(IPreferencesDataStorage preferencesDataStorage,
            IUriNavigator uriNavigator,
            IEnvironmentInfoProvider environmentInfoProvider,
            IAutoUpdateManager autoUpdaterManager,
            ILocalizationManager localizationManager,
            IConnectionHealthChecker connectionHealthChecker, 
            IProductCapabilities productCapabilities,
            ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n)
            : base(preferencesDataStorage, uriNavigator, environmentInfoProvider, autoUpdaterManager, localizationManager, connectionHealthChecker, localizableViewModelHelper, i18n)
        {
            this.uriNavigator = uriNavigator;
            this.localizationManager = localizationManager;
            this.connectionHealthChecker = connectionHealthChecker;

            // IsCheckForUpdatesEnabled has no backing field, so each input to it (the connection
            // status, IsUpdateInProgress and IsUpdateDownloaded) gets a subscription that
            // re-raises its notification.
            subscriptions = new List<IDisposable>
            {
                productCapabilities.IsUploadBlockedChanged.Subscribe(isUploadBlocked => IsUploadBlocked = isUploadBlocked),
                connectionHealthChecker.StatusChanged
                                       .NotifyPropertyChanges(this, () => IsCheckForUpdatesEnabled),
                this.OnPropertyChanges(x => x.IsUpdateInProgress)
                    .NotifyPropertyChanges(this, () => IsCheckForUpdatesEnabled),
                this.OnPropertyChanges(x => x.IsUpdateDownloaded)
                    .NotifyPropertyChanges(this, () => IsCheckForUpdatesEnabled)
            };
        }

        public override bool IsCheckForUpdatesEnabled
        {
            // Example: offline with an update already downloaded and none in progress gives true;
            // online with an update in progress gives false.
            get { return !IsUpdateInProgress && (connectionHealthChecker.IsOnline || IsUpdateDownloaded); }
        }

        public bool IsUploadBlocked
        {
            get { return isUploadBlocked; }
            set
            {
                // Equal values return early, so subscribers are only notified on an actual change.
                if (value == isUploadBlocked)
                {
                    return;
                }

                isUploadBlocked = value;
                NotifyOfPropertyChange(() => IsUploadBlocked);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The subscriptions are disposed after the base cleanup and the list is then cleared,
            // so a second Dispose finds nothing left to dispose.
            subscriptions.DisposeAll();
            subscriptions.Clear();
        }

		public override string GetLicenseName(UserAccount userAccount)
		{
	        // A null account, or a null, empty or whitespace-only Core license name, falls through
	        // to the "-" placeholder.
	        if (!string.IsNullOrWhiteSpace(userAccount?.CoreLicenseName))
	        {
		        return userAccount.CoreLicenseName;
	        }

			return "-";
		}

        public override void NavigateToApplicationKnowledgebase()
        {
            uriNavigator.TryNavigateToLorvinoForWindowsHelp();
        }

        public override void NavigateToLearnCenterForLorvino()
        {
            uriNavigator.TryNavigateToLearnCenterForLorvino();
        }

        public override void NavigateToContactSupport()
        {
            uriNavigator.TryNavigateToContactSupport();
        }

        protected override void HandleUpdateProgress(ApplicationUpdateProgress progress)
        {
            // The event type and the progress value are copied straight from the report onto the
            // two bound update properties.
            UpdateCurrentStep = progress.EventType;
            UpdateCurrentProgressValue = progress.Progress;
        }

        public override void NavigateToSyncedPrezis()
        {
            uriNavigator.TryNavigateToCoreDashboard();
        }
    }
}
