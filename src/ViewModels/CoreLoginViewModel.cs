/*
 * Extends the shared login view model with Facebook sign-in. A button handler logs the press,
 * clears the alert and, when online, opens the Facebook dialog, while this class observes the
 * dialog's FacebookLoginEvent stream. Each event is routed by the connection state at arrival:
 * when online, to a token login with the app version, a logged cancel or a failure UI, and when
 * offline, to an offline-failure UI. The dialog subscription lives in a CompositeDisposable that
 * Dispose releases.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLoginViewModel : LoginViewModel, ICoreLoginViewModel, IObserver<FacebookLoginEvent>
    {
        private readonly ILoginLoggingHelper loginLoggingHelper;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ICoreUserAuthenticator userAuthenticator;
        private readonly ICoreViewManager viewManager;
        private readonly IFacebookLoginViewModel facebookLoginDialogViewModel;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        /// <summary>
        /// Holds the subscription to the Facebook dialog's events; it is disposed after the base in
        /// Dispose.
        /// </summary>
        private readonly CompositeDisposable subscriptions;

        public CoreLoginViewModel(
            ILoginLoggingHelper loginLoggingHelper,
            IConnectionHealthChecker connectionHealthChecker,
            IUriNavigator uriNavigator,
            ICoreUserAuthenticator userAuthenticator,
            ICoreViewManager viewManager,
            IFacebookLoginViewModel facebookLoginDialogViewModel,
            IEnvironmentInfoProvider environmentInfoProvider,
            IProductCapabilities productCapabilities,
            I18n i18n)
            : base(loginLoggingHelper, connectionHealthChecker, uriNavigator, userAuthenticator, productCapabilities, i18n)
        {
            this.loginLoggingHelper = loginLoggingHelper;
            this.connectionHealthChecker = connectionHealthChecker;
            this.userAuthenticator = userAuthenticator;
            this.viewManager = viewManager;
            this.facebookLoginDialogViewModel = facebookLoginDialogViewModel;
            this.environmentInfoProvider = environmentInfoProvider;
            Initialize();
            // Subscribes this instance as the observer of the dialog's events, so each login
            // result arrives through OnNext.
            subscriptions = new CompositeDisposable
            {
                facebookLoginDialogViewModel.Subscribe(this)
            };
        }

        public override void Dispose()
        {
            base.Dispose();
            subscriptions.Dispose();
        }
        
        public void LoginWithFacebook()
        {
            loginLoggingHelper.LogFacebookLoginButtonPress();
            ClearAlertMessage();
            // When offline, the dialog is never opened; the offline-failure UI is shown and the
            // method returns.
            if (!connectionHealthChecker.IsOnline)
            {
                SetUIForOfflineLoginFailed();
                return;
            }
            loginLoggingHelper.LogLoginProcess(AuthTypeLogFieldValues.Facebook, StatusLogFieldValues.Cancelled);
            viewManager.ShowLoginWithFacebookDialog(facebookLoginDialogViewModel);
        }

        private async Task HandleFacebookLoginEvent(FacebookLoginEvent facebookLoginEvent)
        {
            // The connection state is read when the event arrives, not when the dialog was opened.
            if (connectionHealthChecker.IsOnline)
            {
                await HandleFacebookLoginEventOnline(facebookLoginEvent);
            }
            else
            {
                HandleFacebookLoginEventOffline(facebookLoginEvent);
            }
        }

        private async Task HandleFacebookLoginEventOnline(FacebookLoginEvent facebookLoginEvent)
        {
            // Success is tested before Cancelled, so an event with both set is treated as a
            // successful login, and its access token is sent together with the app version.
            if (facebookLoginEvent.Success)
            {
                SetUIForLoginStarted();
                await userAuthenticator.LoginWithFacebookAccessTokenAsync(facebookLoginEvent.AccessToken, environmentInfoProvider.AppVersion);
            }
            else if (facebookLoginEvent.Cancelled)
            {
                loginLoggingHelper.LogLoginProcess(AuthTypeLogFieldValues.Facebook, StatusLogFieldValues.OutFacebook);
            }
            else
            {
                SetUIForLoginFailed();
                loginLoggingHelper.LogLoginProcess(AuthTypeLogFieldValues.Facebook, StatusLogFieldValues.Fail);
            }
        }

        private void HandleFacebookLoginEventOffline(FacebookLoginEvent facebookLoginEvent)
        {
            // Offline, only a pure cancel stays silent: Success false with Cancelled true shows
            // nothing, while Success true, or neither flag set, shows the offline-failure UI.
            if (facebookLoginEvent.Success || !facebookLoginEvent.Cancelled)
            {
                SetUIForOfflineLoginFailed();
            }
        }

        /// <summary>
        /// Completion and error notices from the dialog stream are ignored.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Declared async void to match the IObserver signature; any exception from handling the
        /// event is caught and dropped here rather than escaping this callback.
        /// </summary>
        public async void OnNext(FacebookLoginEvent value)
        {
            try
            {
                await HandleFacebookLoginEvent(value);
            }
            catch
            {
            }
        }
    }
}
