/*
 * Main shell view model for the Core app that adds three things to the shared shell: a migration
 * and style download step after login, import of .pez files, and a license expiration dialog.
 * PreInitialization runs the base setup, then the migration and style download under a
 * cancellation coordinator, then a disk-full warning if the last migration ran out of space. Three
 * paths feed ImportPezFilesAsync: paths from the application at startup, a semicolon-separated
 * string and dropped files. It checks login and the creation capability before importing. A
 * subscription to the product capabilities keeps IsMultiLicenseUser current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.IO;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using MessageBoxImage = JalleRio.Windows.Core.Models.MessageBoxImage;

namespace Lorvino.Desktop.ViewModels
{
    /// <summary>
    /// Shared creation policy gives a single shell instance per container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreMainShellViewModel : MainShellViewModel
    {
        #region DI

        private readonly IFileManager fileManager;
        private readonly ILorvinoMigrationManager lorvinoMigrationManager;
        private readonly ICoreDialogDisplayer coreDialogDisplayer;
        private readonly IStyleUpdater styleUpdater;
        private readonly IPezFileImporter pezFileImporter;
        private readonly ISyncStatusViewModel syncStatusViewModel;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly IUriNavigator uriNavigator;
        private readonly IProductCapabilities productCapabilities;
        private readonly I18n i18n;
        private readonly IObjectFactory objectFactory;

        #endregion

        private bool isMultiLicenseUser;
        /// <summary>
        /// Obtained once for the Migration cancellation reason, and wraps the migration and style
        /// download work in PreInitialization.
        /// </summary>
        private readonly ILocalCancellationCoordinator localCancellationCoordinator;

        public CoreMainShellViewModel(ISplashScreenViewModel splashScreenViewModel, 
                                  IStartViewModel startViewModel,
                                  IFileManager fileManager, 
                                  IApplicationInitializer applicationInitializer, 
                                  IUserAuthenticator userAuthenticator,
                                  IViewManager viewManager, 
                                  IConnectionHealthChecker connectionHealthChecker, 
                                  IGlobalCancellationCoordinator globalCancellationCoordinator,
                                  IUriNavigator uriNavigator, 
                                  IHomeViewModel homeViewModel, 
                                  IAutoUpdateManager autoUpdateManager,
                                   ILorvinoMigrationManager lorvinoMigrationManager, 
                                   ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, 
                                   ICoreDialogDisplayer coreDialogDisplayer,
                                   IStyleUpdater styleUpdater,
                                   IPezFileImporter pezFileImporter,
                                   ISyncStatusViewModel syncStatusViewModel, 
                                   IDialogStackViewModel dialogStackViewModel,
                                   IEditorLoadingTimeMonitoring editorLoadingTimeMonitoring,
                                   IPreferencesDataStorage preferencesDataStorage,
                                   IStructuredLogging structuredLogging,
                                   ISchedulerHelper schedulerHelper, IProductCapabilities productCapabilities, I18n i18n,
                                   IObjectFactory objectFactory)
                                      : base(splashScreenViewModel,
                                             startViewModel,
                                             fileManager,
                                             applicationInitializer,
                                             userAuthenticator,
                                             viewManager,
                                             connectionHealthChecker,
                                             globalCancellationCoordinator,
                                             homeViewModel,
                                             coreDialogDisplayer,
                                             autoUpdateManager,
                                             dialogStackViewModel,
                                             editorLoadingTimeMonitoring,
                                             preferencesDataStorage,
                                             structuredLogging, schedulerHelper, objectFactory)
        {
            this.fileManager = fileManager;
            this.lorvinoMigrationManager = lorvinoMigrationManager;
            this.coreDialogDisplayer = coreDialogDisplayer;                     
            this.styleUpdater = styleUpdater;
            this.pezFileImporter = pezFileImporter;
            this.syncStatusViewModel = syncStatusViewModel;
            this.preferencesDataStorage = preferencesDataStorage;            
            this.userAuthenticator = userAuthenticator;
            this.uriNavigator = uriNavigator;
            this.productCapabilities = productCapabilities;
            this.i18n = i18n;
            this.objectFactory = objectFactory;

            this.localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.Migration);

            // Each value the observable pushes goes through the IsMultiLicenseUser setter, which
            // raises a notification only on a real change.
            productCapabilities.IsMultiLicenseStateChanged.Subscribe(multiLicense => IsMultiLicenseUser = multiLicense);
        }
        
        public bool IsMultiLicenseUser
        {
            get { return isMultiLicenseUser; }
            private set
            {
                // Skipping equal values keeps repeated pushes of the same license state from
                // raising redundant notifications.
                if (isMultiLicenseUser == value)
                {
                    return;
                }

                isMultiLicenseUser = value;
                NotifyOfPropertyChange(() => IsMultiLicenseUser);
            }
        }

        public ILorvinoMigrationManager LorvinoMigrationManager { get; set; }
        
        /// <summary>
        /// The base initialization is awaited first, so the migration only starts once the shared
        /// shell setup has finished.
        /// </summary>
        public override async Task PreInitialization(bool afterLogin)
        {
            await base.PreInitialization(afterLogin);
            
            if (afterLogin)
            {
                // Migration and style download only run when this call follows a login; the
                // coordinator runs the delegate to completion or until cancellation and supplies
                // the token.
                await localCancellationCoordinator.ExecuteUntilCompletionOrCancellationAsync(async (CancellationToken cancellationToken) =>
                                                                                             {
                                                                                                 await lorvinoMigrationManager.MigrateAsync(cancellationToken);
                                                                                                 // Styles are fetched only after MigrateAsync has
                                                                                                 // finished, and both calls share the same token.
                                                                                                 await styleUpdater.DownloadMissingStylesAsync(cancellationToken);
                                                                                             });
            }
            
            // This check runs on every call, not only after login, so it reports whatever result
            // the migration manager last recorded.
            if (lorvinoMigrationManager.LastMigrationResult == MigrationResult.NoDiskSpace)
            {
                await coreDialogDisplayer.ShowMessageBoxAsync(i18n.MigrationDiskFullDescription, i18n.MigrationDiskFullTitle)
                                         .WithParent(WindowId.MainWindow)
                                         .WithWarningImage()
                                         .WithCancelButton(i18n.Close);
            }
        }

        public override async Task AcceptStringDataAsync(string stringData)
        {
            if (!string.IsNullOrEmpty(stringData))
            {
                // Example: "a.pez;;b.txt" splits into "a.pez", "" and "b.txt"; the empty and
                // non-.pez entries are dropped later by the extension filter.
                string[] files = stringData.Split(';');

                await ImportPezFilesAsync(files);
            }
        }

        /// <summary>
        /// Guards run in order: null input returns quietly, a logged-out user gets the login
        /// dialog, and a user without creation capability gets the share hint; only then are files
        /// filtered and imported.
        /// </summary>
        public virtual async Task ImportPezFilesAsync(IEnumerable<string> files)
        {
            if (files == null)
            {
                return;
            }

            if (!IsLoggedIn)
            {
                await coreDialogDisplayer.ShowTryingToOpenOrImportPezFileWithoutHavingLoggedIn();
                return;
            }

            if (!productCapabilities.IsLorvinoCreationEnabled)
            {

                await coreDialogDisplayer.ShowMessageBoxAsync(i18n.UseShareInsteadOfPezImport, i18n.CannotOpenPezFile)
                                       .WithImage(new MessageBoxImage(CommonResources.DialogExportWarningIcon, 71d, 55d))
                                       .WithOkButton(i18n, true);

                return;
            }

            // The query is lazy, so the case-insensitive extension test and the existence check
            // run per file as the loop enumerates it; "X.PEZ" matches.
            IEnumerable<string> pezFilesToImport = files.Where(file => file.EndsWith(".pez", StringComparison.OrdinalIgnoreCase))
                                                        .Where(file => fileManager.FileExists(file));
            foreach (string pezFile in pezFilesToImport)
            {
                // Imports are awaited one at a time, so a file starts only after the previous
                // import has completed.
                await pezFileImporter.ImportDroppedPezFile(pezFile);
            }
        }

        public override void AfterStartup()
        {
            // The cast yields null when the running application is not an ICoreApplication, and
            // the null-conditional then leaves pezFilePaths null, so no import happens.
            ICoreApplication coreApplication = Application.Current as ICoreApplication;
            string[] pezFilePaths = coreApplication?.PezFilePaths;
            if (pezFilePaths != null && pezFilePaths.Length > 0)
            {
                // The paths are cleared before the import starts, so a later call to AfterStartup
                // does not import the same files again.
                coreApplication.PezFilePaths = null;
                // The import is started without awaiting, so AfterStartup returns at once while
                // the files import in the background.
                ImportPezFilesAsync(pezFilePaths).Forget();
            }
        }

        public override bool IsAnyFileDroppableCurrently(IEnumerable<string> files)
        {
            // Drops are refused while the user is logged out or a sync is running; otherwise any
            // path ending in .pez makes the drop acceptable, and file existence is only checked at
            // import.
            if (!IsLoggedIn || syncStatusViewModel.IsLorvinoSyncInProgress)
            {
                return false;
            }

            return files != null && files.Any(file => file.EndsWith(".pez", StringComparison.OrdinalIgnoreCase));
        }

        public override async Task FilesDroppedAsync(IEnumerable<string> files)
        {
            await ImportPezFilesAsync(files);
        }

        public override async Task HandleLicenseUpdatedAsync(UserAccount userAccount)
        {
            // The expiration dialog is only considered when the user is not logged in, is not
            // allowed to run the desktop app, and this is not the startup authentication.
            bool shouldCheckForExpiredLicence = IsLoggedIn == false && userAuthenticator.IsUserAllowedToRunDesktop == false && userAuthenticator.IsStartupAuthentication == false;
            if (shouldCheckForExpiredLicence)
            {
                bool hasPitchLicense = userAuthenticator.GetLicenseData(userAccount.Pitch).HasLicense;
                bool hasCoreLicense = userAuthenticator.GetLicenseData(userAccount.Core).HasLicense;
                // The flag passed is true only when the account has a Pitch license but no Core
                // license.
                await objectFactory.CreateLicenseExpirationDialogViewModel(userAccount, hasPitchLicense && !hasCoreLicense).ShowDialogAsync();
            }
        }

        public void TryPitchApp()
        {
            uriNavigator.TryNavigateToPitchDashboard();
        }
    }
}
