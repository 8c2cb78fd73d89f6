/*
 * Extends the shared login flow with a Facebook-token login and a 30-minute normal refresh
 * interval. The token login calls the user service and reports failures as Error events tagged
 * Connect on the base class's authenticationResultStream. On success it hands the session data to
 * the base AfterLoginWithCredentials, where the rest of login runs. The injected i18n supplies the
 * message for one specific error code.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces.Threading;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Services.Fluent;
using Lorvino.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreUserAuthenticator : UserAuthenticator, ICoreUserAuthenticator
    {
        private readonly IUserService userService;
        private readonly I18n i18n;

        public CoreUserAuthenticator(IUserService userService, IPreferencesDataStorage preferencesDataStorage,
          ILoginLoggingHelper loginLoggingHelper, ICsrfTokenProvider csrfTokenProvider, ILorvinoStore lorvinoStore,
          IEnvironmentInfoProvider environmentInfoProvider, IGlobalCancellationCoordinator globalCancellationCoordinator,
          IFolderStore folderStore, IServiceTokenStore serviceTokenStore, IConnectionHealthChecker connectionHealthChecker, ISchedulerHelper schedulerHelper,
          ISingleExecutor loginExecutor, I18n i18n)
          : base(userService, preferencesDataStorage, loginLoggingHelper, csrfTokenProvider, lorvinoStore, environmentInfoProvider,
                globalCancellationCoordinator, folderStore, serviceTokenStore, connectionHealthChecker, schedulerHelper, loginExecutor)
        {
            this.userService = userService;
            this.i18n = i18n;
        }

        /// <summary>
        /// TimeSpan(0, 30, 0) is hours, minutes and seconds, so this is thirty minutes, replacing
        /// the base class's interval.
        /// </summary>
        protected override TimeSpan NormalRefreshInterval => new TimeSpan(0, 30, 0);

        public async Task LoginWithFacebookAccessTokenAsync(string facebookAccessToken, string version)
        {
            var apiResult = await userService.LoginWithFacebookAsync(facebookAccessToken, version);
            // Both a null result and an unsuccessful one publish an Error and return without
            // reaching AfterLoginWithCredentials. Only the unsuccessful case can carry a friendly
            // message.
            if (apiResult == null)
            {
                authenticationResultStream.OnNext(new AuthenticationResult(AuthenticationEvent.Error, AuthTypeLogFieldValues.Connect));
                return;
            }
            else if (!apiResult.Success)
            {
                AuthenticationResult authResult = new AuthenticationResult(AuthenticationEvent.Error, AuthTypeLogFieldValues.Connect);
                // Only error code "1001" gets the association message; any other code leaves
                // UserFriendlyErrorMessage unassigned here.
                if (apiResult.ErrorCode == "1001")
                {
                    authResult.UserFriendlyErrorMessage = i18n.FacebookUserAssociationErrorErrorMessage;
                }

                authenticationResultStream.OnNext(authResult);
                return;
            }
            // Awaited, so exceptions from the base login steps reach this method's caller.
            await AfterLoginWithCredentials(apiResult.ValidLoggedInSessionData, AuthTypeLogFieldValues.Connect);
        }
    }
}
