using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces.Threading;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Signs the user in with the online service, keeps the session and the account for the next run, renews the
    /// session on a timer, and signs out. Sign-ins, renewals and sign-outs run one at a time.
    /// </summary>
    public abstract class UserAuthenticator : IUserAuthenticator, IDisposable
    {
        protected readonly Subject<AuthenticationResult> authenticationResultStream;

        private readonly IUserService userService;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ILoginLoggingHelper loginLoggingHelper;
        private readonly ICsrfTokenProvider csrfTokenProvider;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        private readonly IGlobalCancellationCoordinator globalCancellationCoordinator;
        private readonly IServiceTokenStore serviceTokenStore;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly ISingleExecutor loginExecutor;
        private readonly Subject<bool> loginStateChanged;
        private readonly Subject<UserAccount> licenseUpdated;
        private IDisposable refreshTimer;

        /// <summary>
        /// The presentation and folder stores are taken for the products' authenticators; they follow the
        /// sign-in through LoginStateChanged.
        /// </summary>
        protected UserAuthenticator(IUserService userService, IPreferencesDataStorage preferencesDataStorage,
                                    ILoginLoggingHelper loginLoggingHelper, ICsrfTokenProvider csrfTokenProvider, ILorvinoStore lorvinoStore,
                                    IEnvironmentInfoProvider environmentInfoProvider, IGlobalCancellationCoordinator globalCancellationCoordinator,
                                    IFolderStore folderStore, IServiceTokenStore serviceTokenStore, IConnectionHealthChecker connectionHealthChecker,
                                    ISchedulerHelper schedulerHelper, ISingleExecutor loginExecutor)
        {
            this.userService = userService;
            this.preferencesDataStorage = preferencesDataStorage;
            this.loginLoggingHelper = loginLoggingHelper;
            this.csrfTokenProvider = csrfTokenProvider;
            this.environmentInfoProvider = environmentInfoProvider;
            this.globalCancellationCoordinator = globalCancellationCoordinator;
            this.serviceTokenStore = serviceTokenStore;
            this.connectionHealthChecker = connectionHealthChecker;
            this.schedulerHelper = schedulerHelper;
            this.loginExecutor = loginExecutor;

            this.authenticationResultStream = new Subject<AuthenticationResult>();
            this.loginStateChanged = new Subject<bool>();
            this.licenseUpdated = new Subject<UserAccount>();
        }

        /// <summary>
        /// How often the session is renewed, which also reads the account's licences again.
        /// </summary>
        protected abstract TimeSpan NormalRefreshInterval { get; }

        public bool IsUserAllowedToRunDesktop
        {
            get
            {
                var userAccount = this.preferencesDataStorage.UserAccount;
                return userAccount != null && GetLicenseData(this.preferencesDataStorage.GetEffectiveLicenseInformation(userAccount)).HasLicense;
            }
        }

        public bool IsStartupAuthentication { get; private set; }

        public IObservable<bool> LoginStateChanged => this.loginStateChanged;

        public IObservable<UserAccount> LicenseUpdated => this.licenseUpdated;

        public IObservable<AuthenticationResult> AuthenticationResults => this.authenticationResultStream;

        /// <summary>
        /// A licence is usable when it is enabled and has not expired; a trial counts.
        /// </summary>
        public LicenseData GetLicenseData(LicenseInformation licenseInformation)
        {
            return new LicenseData(licenseInformation != null && licenseInformation.IsEnabled && !licenseInformation.IsExpired);
        }

        /// <summary>
        /// Renews the stored session. A session the server refuses signs the user out; with no connection, or no
        /// answer, the stored account is used as it was saved.
        /// </summary>
        public Task<bool> AuthenticateAtStartupAsync(UserAccount storedUserAccount)
        {
            return this.loginExecutor.ExecuteAsync(async () =>
            {
                this.IsStartupAuthentication = true;
                try
                {
                    string sessionToken = this.serviceTokenStore.SessionToken;
                    if (storedUserAccount == null || string.IsNullOrEmpty(sessionToken))
                    {
                        await SignOutAsync();
                        return false;
                    }

                    this.preferencesDataStorage.UserAccount = storedUserAccount;
                    if (this.connectionHealthChecker.IsOnline)
                    {
                        var apiResult = await this.userService.RefreshSessionAsync(sessionToken);
                        if (apiResult != null && !apiResult.Success)
                        {
                            await SignOutAsync();
                            return false;
                        }

                        if (apiResult != null)
                        {
                            StoreSession(apiResult.ValidLoggedInSessionData);
                        }
                    }

                    StartRefreshTimer();
                    this.licenseUpdated.OnNext(this.preferencesDataStorage.UserAccount);
                    this.loginStateChanged.OnNext(true);

                    return IsUserAllowedToRunDesktop;
                }
                finally
                {
                    this.IsStartupAuthentication = false;
                }
            });
        }

        public Task LoginAsync(string email, string password)
        {
            return this.loginExecutor.ExecuteAsync(async () =>
            {
                LoginResult apiResult;
                try
                {
                    apiResult = await this.userService.LoginAsync(email, password, this.environmentInfoProvider.AppVersion);
                }
                catch (Exception)
                {
                    // A call that fails ends like one the server did not answer.
                    apiResult = null;
                }

                if (apiResult == null || !apiResult.Success)
                {
                    this.loginLoggingHelper.LogLoginProcess(AuthTypeLogFieldValues.Email, StatusLogFieldValues.Fail);
                    this.authenticationResultStream.OnNext(new AuthenticationResult(AuthenticationEvent.Error, AuthTypeLogFieldValues.Email));
                    return;
                }

                await AfterLoginWithCredentials(apiResult.ValidLoggedInSessionData, AuthTypeLogFieldValues.Email);
            });
        }

        public Task LogoutAsync()
        {
            return this.loginExecutor.ExecuteAsync(SignOutAsync);
        }

        public virtual void Dispose()
        {
            StopRefreshTimer();
            this.authenticationResultStream.Dispose();
            this.loginStateChanged.Dispose();
            this.licenseUpdated.Dispose();
        }

        /// <summary>
        /// Keeps the session the server opened, saves the account, and tells who follows the sign-in: the licences
        /// are read, the user is signed in, and the sign-in page learns that it succeeded.
        /// </summary>
        protected Task AfterLoginWithCredentials(LoggedInSessionData loggedInSessionData, AuthTypeLogFieldValues authType)
        {
            StoreSession(loggedInSessionData);
            StartRefreshTimer();

            this.loginLoggingHelper.LogLoginProcess(authType, StatusLogFieldValues.Success);
            this.licenseUpdated.OnNext(this.preferencesDataStorage.UserAccount);
            this.loginStateChanged.OnNext(true);
            this.authenticationResultStream.OnNext(new AuthenticationResult(AuthenticationEvent.LoggedIn, authType));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Renews the session; a session the server refuses signs the user out, and one it does not answer for is
        /// tried again at the next tick.
        /// </summary>
        protected virtual Task RefreshSessionAsync()
        {
            return this.loginExecutor.ExecuteAsync(async () =>
            {
                string sessionToken = this.serviceTokenStore.SessionToken;
                if (string.IsNullOrEmpty(sessionToken) || !this.connectionHealthChecker.IsOnline)
                {
                    return;
                }

                LoginResult apiResult;
                try
                {
                    apiResult = await this.userService.RefreshSessionAsync(sessionToken);
                }
                catch (Exception)
                {
                    return;
                }

                if (apiResult == null)
                {
                    return;
                }

                if (!apiResult.Success)
                {
                    await SignOutAsync();
                    return;
                }

                StoreSession(apiResult.ValidLoggedInSessionData);
                this.licenseUpdated.OnNext(this.preferencesDataStorage.UserAccount);
            });
        }

        private void StoreSession(LoggedInSessionData loggedInSessionData)
        {
            this.serviceTokenStore.StoreSessionToken(loggedInSessionData.SessionToken);
            this.csrfTokenProvider.CsrfToken = loggedInSessionData.CsrfToken;
            this.preferencesDataStorage.UserAccount = loggedInSessionData.UserAccount;
            this.preferencesDataStorage.SaveUserAccount();
        }

        /// <summary>
        /// Stops what runs for the user, forgets the session and the account, and ends the session on the server
        /// when it can be reached.
        /// </summary>
        private async Task SignOutAsync()
        {
            bool wasSignedIn = this.preferencesDataStorage.UserAccount != null;
            string sessionToken = this.serviceTokenStore.SessionToken;

            StopRefreshTimer();
            this.globalCancellationCoordinator.Cancel(CancellationReason.Logout);
            this.serviceTokenStore.Clear();
            this.csrfTokenProvider.CsrfToken = null;
            this.preferencesDataStorage.UserAccount = null;
            this.preferencesDataStorage.SaveUserAccount();

            if (!string.IsNullOrEmpty(sessionToken) && this.connectionHealthChecker.IsOnline)
            {
                try
                {
                    await this.userService.LogoutAsync(sessionToken);
                }
                catch (Exception)
                {
                    // The server ends a session it is not told about when the session expires.
                }
            }

            if (wasSignedIn)
            {
                this.loginStateChanged.OnNext(false);
            }
        }

        private void StartRefreshTimer()
        {
            StopRefreshTimer();
            // A renewal that fails keeps the timer going.
            this.refreshTimer = Observable.Interval(NormalRefreshInterval, this.schedulerHelper.TimerScheduler)
                                          .Select(_ => Observable.FromAsync(RefreshSessionAsync).Catch(Observable.Empty<Unit>()))
                                          .Concat()
                                          .Subscribe();
        }

        private void StopRefreshTimer()
        {
            this.refreshTimer?.Dispose();
            this.refreshTimer = null;
        }
    }
}
