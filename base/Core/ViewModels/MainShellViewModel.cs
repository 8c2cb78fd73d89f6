using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The main window. On its first activation it shows the splash screen while the program starts,
    /// then the start screen while nobody is signed in, or the home screen while a user is.
    /// </summary>
    public abstract class MainShellViewModel : Conductor<IScreen>, IMainShellViewModel
    {
        private readonly ISplashScreenViewModel splashScreenViewModel;
        private readonly IStartViewModel startViewModel;
        private readonly IFileManager fileManager;
        private readonly IApplicationInitializer applicationInitializer;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly IViewManager viewManager;
        private readonly IGlobalCancellationCoordinator globalCancellationCoordinator;
        private readonly IHomeViewModel homeViewModel;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IObjectFactory objectFactory;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly CompositeDisposable subscriptions;

        private bool isLoggedIn;

        /// <summary>
        /// The connection checker, dialog displayer and editor loading time monitoring are taken for the
        /// products' shells; the framework's part of the main window needs none of them.
        /// </summary>
        protected MainShellViewModel(ISplashScreenViewModel splashScreenViewModel,
                                     IStartViewModel startViewModel,
                                     IFileManager fileManager,
                                     IApplicationInitializer applicationInitializer,
                                     IUserAuthenticator userAuthenticator,
                                     IViewManager viewManager,
                                     IConnectionHealthChecker connectionHealthChecker,
                                     IGlobalCancellationCoordinator globalCancellationCoordinator,
                                     IHomeViewModel homeViewModel,
                                     IDialogDisplayer dialogDisplayer,
                                     IAutoUpdateManager autoUpdateManager,
                                     IDialogStackViewModel dialogStackViewModel,
                                     IEditorLoadingTimeMonitoring editorLoadingTimeMonitoring,
                                     IPreferencesDataStorage preferencesDataStorage,
                                     IStructuredLogging structuredLogging,
                                     ISchedulerHelper schedulerHelper,
                                     IObjectFactory objectFactory)
        {
            this.splashScreenViewModel = splashScreenViewModel;
            this.startViewModel = startViewModel;
            this.fileManager = fileManager;
            this.applicationInitializer = applicationInitializer;
            this.userAuthenticator = userAuthenticator;
            this.viewManager = viewManager;
            this.globalCancellationCoordinator = globalCancellationCoordinator;
            this.homeViewModel = homeViewModel;
            this.autoUpdateManager = autoUpdateManager;
            this.DialogStack = dialogStackViewModel;
            this.structuredLogging = structuredLogging;
            this.schedulerHelper = schedulerHelper;
            this.objectFactory = objectFactory;
            this.preferencesDataStorage = preferencesDataStorage;
            this.subscriptions = new CompositeDisposable();
        }

        /// <summary>
        /// True while a user is signed in whose licence lets the program run, that is while the home
        /// screen shows.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return this.isLoggedIn; }
            private set
            {
                if (this.isLoggedIn == value)
                {
                    return;
                }

                this.isLoggedIn = value;
                NotifyOfPropertyChange(() => IsLoggedIn);
            }
        }

        /// <summary>
        /// The dialogs shown inside the main window.
        /// </summary>
        public IDialogStackViewModel DialogStack { get; }

        /// <summary>
        /// Runs before the window's content shows: at start, whoever is signed in (afterLogin false),
        /// and after each sign-in (afterLogin true). The framework has nothing to prepare here.
        /// </summary>
        public virtual Task PreInitialization(bool afterLogin)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the data a second copy of the program hands over: here the path of a file it was
        /// started with, handled as if the file had been dropped on the window.
        /// </summary>
        public virtual async Task AcceptStringDataAsync(string stringData)
        {
            if (string.IsNullOrEmpty(stringData) || !this.fileManager.FileExists(stringData))
            {
                return;
            }

            var files = new[] { stringData };
            if (IsAnyFileDroppableCurrently(files))
            {
                await FilesDroppedAsync(files);
            }
        }

        /// <summary>
        /// Called once the window shows its first content after the start.
        /// </summary>
        public virtual void AfterStartup()
        {
        }

        /// <summary>
        /// Whether a drop of these files is taken now; the framework takes no files.
        /// </summary>
        public virtual bool IsAnyFileDroppableCurrently(IEnumerable<string> files)
        {
            return false;
        }

        /// <summary>
        /// Handles files dropped on the window; only called for files IsAnyFileDroppableCurrently
        /// accepts, so the framework, which accepts none, has nothing to do.
        /// </summary>
        public virtual Task FilesDroppedAsync(IEnumerable<string> files)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The account's licences were read: when a sign-in (not the one at start) was refused
        /// because the licence does not let the program run, the licence dialog tells the user.
        /// </summary>
        public virtual async Task HandleLicenseUpdatedAsync(UserAccount userAccount)
        {
            bool shouldShowLicenseDialog = IsLoggedIn == false && this.userAuthenticator.IsUserAllowedToRunDesktop == false && this.userAuthenticator.IsStartupAuthentication == false;
            if (shouldShowLicenseDialog)
            {
                await this.objectFactory.CreateLicenseExpirationDialogViewModel(userAccount, false).ShowDialogAsync();
            }
        }

        protected override async Task OnInitializedAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializedAsync(cancellationToken);

            await StartAsync();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close)
            {
                this.subscriptions.Dispose();
                this.globalCancellationCoordinator.Cancel(CancellationReason.AppClosing);
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Shows the splash screen for the start's work, then the content for the user, then follows
        /// the user signing in and out.
        /// </summary>
        protected virtual async Task StartAsync()
        {
            // Lets the main window show first, so the splash screen comes up over it.
            await Task.Yield();

            this.viewManager.ShowSplashScreen(this.splashScreenViewModel);

            bool isUserValid;
            try
            {
                using (var timeMeasure = this.schedulerHelper.StartTimeMeasure())
                {
                    isUserValid = await this.applicationInitializer.InitializeAsync();
                    await PreInitialization(false);
                    await timeMeasure.EnsureMinimumLoadingTimePassed();
                }
            }
            finally
            {
                await this.splashScreenViewModel.TryCloseAsync();
            }

            await ShowTermsOfUseUntilAcceptedAsync();
            await ShowContentAsync(isUserValid);

            FollowAuthentication();
            this.autoUpdateManager.StartScheduledUpdateChecks();

            this.structuredLogging.Create(ActionLogFieldValues.Load, ObjectLogFieldValues.None, TriggerLogFieldValues.ApplicationStartup)
                                  .WithField("is_logged_in", IsLoggedIn ? "true" : "false")
                                  .LogWithStatus(StatusLogFieldValues.Success);

            AfterStartup();
        }

        /// <summary>
        /// Shows the home screen for a signed-in user, otherwise the start screen; the screen shown
        /// before is deactivated but kept, as both live as long as the program.
        /// </summary>
        protected async Task ShowContentAsync(bool loggedIn)
        {
            IsLoggedIn = loggedIn;

            IScreen content = loggedIn ? (IScreen)this.homeViewModel : this.startViewModel;
            if (!ReferenceEquals(ActiveItem, content))
            {
                await ChangeActiveItemAsync(content, false, CancellationToken.None);
            }
        }

        /// <summary>
        /// Asks for the terms of use at each start until the user has accepted them once.
        /// </summary>
        private async Task ShowTermsOfUseUntilAcceptedAsync()
        {
            if (this.preferencesDataStorage.IsTermsOfUseAccepted)
            {
                return;
            }

            if (await this.objectFactory.CreateTermsOfUseViewModel().ShowDialogAsync())
            {
                this.preferencesDataStorage.IsTermsOfUseAccepted = true;
            }
        }

        private void FollowAuthentication()
        {
            IObservable<Func<Task>> loginStateChanges = this.userAuthenticator.LoginStateChanged
                .Select(isUserLoggedIn => (Func<Task>)(() => HandleLoginStateChangedAsync(isUserLoggedIn)));
            IObservable<Func<Task>> licenseUpdates = this.userAuthenticator.LicenseUpdated
                .Select(userAccount => (Func<Task>)(() => HandleLicenseUpdatedAsync(userAccount)));

            // One change at a time, in the order they came, on the UI thread; a failure surfaces there.
            this.subscriptions.Add(loginStateChanges.Merge(licenseUpdates)
                                                    .Select(handle => Observable.FromAsync(handle).SubscribeOn(this.schedulerHelper.UIScheduler))
                                                    .Concat()
                                                    .ObserveOn(this.schedulerHelper.UIScheduler)
                                                    .Subscribe());
        }

        private async Task HandleLoginStateChangedAsync(bool isUserLoggedIn)
        {
            if (isUserLoggedIn)
            {
                // A user whose licence does not let the program run stays on the start screen; the
                // licence update tells them why.
                if (IsLoggedIn || this.userAuthenticator.IsUserAllowedToRunDesktop == false)
                {
                    return;
                }

                await PreInitialization(true);
                await ShowContentAsync(true);
            }
            else if (IsLoggedIn)
            {
                await ShowContentAsync(false);
            }
        }
    }
}
