using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The sign-in page of the start screen: e-mail address and password, the message of a failed sign-in, and
    /// the link to the page for joining a remote presentation. A sign-in's end comes from the authenticator's
    /// results, which the page follows once Initialize has run.
    /// </summary>
    public abstract class LoginViewModel : ConductorItemBase, ILoginViewModel, IDisposable
    {
        private readonly ILoginLoggingHelper loginLoggingHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly IUserAuthenticator userAuthenticator;
        private readonly I18n i18n;
        private IDisposable authenticationResultsSubscription;

        private string userName;
        private string password;
        private string alertMessage;
        private bool isLoggingIn;

        /// <summary>
        /// The uri navigator and product capabilities are taken for the products' sign-in pages.
        /// </summary>
        protected LoginViewModel(ILoginLoggingHelper loginLoggingHelper, IConnectionHealthChecker connectionHealthChecker, IUriNavigator uriNavigator,
                                 IUserAuthenticator userAuthenticator, IProductCapabilities productCapabilities, I18n i18n)
        {
            this.loginLoggingHelper = loginLoggingHelper;
            this.connectionHealthChecker = connectionHealthChecker;
            this.userAuthenticator = userAuthenticator;
            this.i18n = i18n;
        }

        /// <summary>
        /// The e-mail address.
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
            set
            {
                this.userName = value;
                NotifyOfPropertyChange(() => UserName);
            }
        }

        public string Password
        {
            get { return this.password; }
            set
            {
                this.password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }

        /// <summary>
        /// Why the last sign-in failed; null when there is nothing to tell.
        /// </summary>
        public string AlertMessage
        {
            get { return this.alertMessage; }
            private set
            {
                this.alertMessage = value;
                NotifyOfPropertyChange(() => AlertMessage);
                NotifyOfPropertyChange(() => IsAlertMessageVisible);
            }
        }

        public bool IsAlertMessageVisible => !string.IsNullOrEmpty(this.alertMessage);

        /// <summary>
        /// True from the start of a sign-in until it ends.
        /// </summary>
        public bool IsLoggingIn
        {
            get { return this.isLoggingIn; }
            private set
            {
                this.isLoggingIn = value;
                NotifyOfPropertyChange(() => IsLoggingIn);
                NotifyOfPropertyChange(() => CanLogin);
            }
        }

        public bool CanLogin => !this.isLoggingIn;

        /// <summary>
        /// Signs in with the e-mail address and password; an empty field or no connection fails at once.
        /// </summary>
        public async Task Login()
        {
            this.loginLoggingHelper.LogLoginButtonPress();
            ClearAlertMessage();

            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
            {
                SetUIForLoginFailed(this.i18n.LoginEmptyFields);
                return;
            }

            if (!this.connectionHealthChecker.IsOnline)
            {
                SetUIForOfflineLoginFailed();
                return;
            }

            SetUIForLoginStarted();
            await this.userAuthenticator.LoginAsync(UserName.Trim(), Password);
        }

        /// <summary>
        /// Shows the start screen's page for joining a remote presentation.
        /// </summary>
        public async Task ShowJoinRemotePresentationViewLink()
        {
            var startScreen = Parent as ConductorOneActivateBase<StartPages>;
            if (startScreen != null)
            {
                await startScreen.ShowViewModel(StartPages.JoinPresentation);
            }
        }

        public virtual void Dispose()
        {
            this.authenticationResultsSubscription?.Dispose();
            this.authenticationResultsSubscription = null;
        }

        /// <summary>
        /// Starts following the authenticator's results; the derived page calls it once it is built.
        /// </summary>
        protected void Initialize()
        {
            this.authenticationResultsSubscription?.Dispose();
            this.authenticationResultsSubscription = this.userAuthenticator.AuthenticationResults.Subscribe(HandleAuthenticationResult);
        }

        /// <summary>
        /// A sign-in that succeeded forgets the password; one that failed shows the authenticator's message, the
        /// offline message when the connection is gone, or else the message for wrong credentials.
        /// </summary>
        protected virtual void HandleAuthenticationResult(AuthenticationResult authenticationResult)
        {
            if (authenticationResult.AuthenticationEvent == AuthenticationEvent.LoggedIn)
            {
                IsLoggingIn = false;
                Password = string.Empty;
            }
            else if (!string.IsNullOrEmpty(authenticationResult.UserFriendlyErrorMessage))
            {
                SetUIForLoginFailed(authenticationResult.UserFriendlyErrorMessage);
            }
            else if (!this.connectionHealthChecker.IsOnline)
            {
                SetUIForOfflineLoginFailed();
            }
            else
            {
                SetUIForLoginFailed();
            }
        }

        protected void ClearAlertMessage()
        {
            AlertMessage = null;
        }

        protected void SetUIForLoginStarted()
        {
            IsLoggingIn = true;
        }

        protected void SetUIForLoginFailed()
        {
            SetUIForLoginFailed(this.i18n.LoginFailed);
        }

        protected void SetUIForLoginFailed(string message)
        {
            IsLoggingIn = false;
            AlertMessage = message;
        }

        protected void SetUIForOfflineLoginFailed()
        {
            SetUIForLoginFailed(this.i18n.LoginOffline);
        }
    }
}
