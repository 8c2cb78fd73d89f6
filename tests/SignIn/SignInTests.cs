/*
 * Tests sign-in end to end through SignInWorld's CoreUserAuthenticator: email and Facebook-token
 * login, the licence gate, logout, and the next program start through CoreApplicationInitializer.
 * Outcomes are read from the world's Results and LicenseUpdates lists, which the authenticator's
 * streams fill. Persistence is checked by building a new CorePreferencesDataStorage over the same
 * in-memory storages and reading the account back. The NextStart tests log in first and then
 * create a second world that shares the first one's storage and service folder, so the initializer
 * finds what the first run stored. Any change made to the folder or storage between the two runs
 * sets up the case under test.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Preferences;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.App;
using OnlineService;
using Xunit;
using Lorvino.Desktop.Tests.Store;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class SignInTests
    {
        [Fact]
        public async Task GoodCredentials_EndLoggedInWithTheAccountStored()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);

                Assert.Equal(AuthenticationEvent.LoggedIn, world.Results.Single().AuthenticationEvent);
                Assert.Equal(SignInWorld.Email, world.PreferencesDataStorage.UserAccount.UserName);

                // A new CorePreferencesDataStorage over the same storages reads the account back,
                // showing it was written to storage and not only held by the world's instance.
                var storedUserAccount = new CorePreferencesDataStorage(world.PreferencesStorage, world.RegistryStorage).InitializeUserAccount();
                Assert.Equal(SignInWorld.Email, storedUserAccount.UserName);
                // "1815" is the UserId written into the world's account record.
                Assert.Equal(UserId.Create("1815"), storedUserAccount.UserId);
                // Assert.Same checks reference identity: without another licence,
                // EffectiveLicenseInformation is the Core object itself.
                Assert.Same(storedUserAccount.Core, storedUserAccount.EffectiveLicenseInformation);
                // Logging in stored a session token through ServiceTokenStore.
                Assert.NotNull(world.ServiceTokenStore.SessionToken);
            }
        }

        [Fact]
        public async Task WrongPassword_GivesAnErrorResultAndStoresNothing()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, "wrong");

                var result = world.Results.Single();
                Assert.Equal(AuthenticationEvent.Error, result.AuthenticationEvent);
                // A login with email and password reports the Email auth type.
                Assert.Equal(AuthTypeLogFieldValues.Email, result.AuthType);
                // A wrong password carries no user-friendly message. The login view model shows
                // its own LoginFailed text in that case.
                Assert.Null(result.UserFriendlyErrorMessage);
                Assert.Null(world.PreferencesDataStorage.UserAccount);
                Assert.Null(new CorePreferencesDataStorage(world.PreferencesStorage, world.RegistryStorage).InitializeUserAccount());
            }
        }

        [Fact]
        public async Task FacebookTokenTiedToNoAccount_GivesTheAssociationMessage()
        {
            using (var world = new SignInWorld())
            {
                // This token is not in the account record's FacebookTokens, and "6.0.0" is passed
                // as the application version.
                await world.Authenticator.LoginWithFacebookAccessTokenAsync("token-of-nobody", "6.0.0");

                var result = world.Results.Single();
                Assert.Equal(AuthenticationEvent.Error, result.AuthenticationEvent);
                // A Facebook token login reports the Connect auth type, even when it fails.
                Assert.Equal(AuthTypeLogFieldValues.Connect, result.AuthType);
                Assert.Equal(world.I18n.FacebookUserAssociationErrorErrorMessage.Value, result.UserFriendlyErrorMessage);
                Assert.Null(world.PreferencesDataStorage.UserAccount);
            }
        }

        [Fact]
        public async Task FacebookTokenTiedToAnAccount_LogsIntoThatAccount()
        {
            using (var world = new SignInWorld())
            {
                // The token is listed in the account record's FacebookTokens, so it resolves to
                // that account and its email.
                await world.Authenticator.LoginWithFacebookAccessTokenAsync(SignInWorld.TiedFacebookToken, "6.0.0");

                Assert.Equal(AuthenticationEvent.LoggedIn, world.Results.Single().AuthenticationEvent);
                Assert.Equal(SignInWorld.Email, world.PreferencesDataStorage.UserAccount.UserName);
            }
        }

        [Fact]
        public async Task LicenceGate_AnAccountWithTheOtherAppsLicenceHoldsOnlyThat()
        {
            // The flag sets HasOtherAppLicense on the account record written to the service
            // folder.
            using (var world = new SignInWorld(hasOtherAppLicense: true))
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);

                // Logging in publishes exactly one licence update, and its account is the one
                // checked below.
                var userAccount = world.LicenseUpdates.Single();
                Assert.True(world.Authenticator.GetLicenseData(userAccount.Pitch).HasLicense);
                Assert.False(world.Authenticator.GetLicenseData(userAccount.Core).HasLicense);
                // The account holds a Pitch licence but no Core licence, so the desktop app is not
                // allowed to run.
                Assert.False(world.Authenticator.IsUserAllowedToRunDesktop);
            }
        }

        [Fact]
        public async Task Logout_ForgetsTheStoredAccountAndEndsTheSession()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);
                // The token is kept before logout so it can be offered to the service afterwards.
                string sessionToken = world.ServiceTokenStore.SessionToken;

                await world.Authenticator.LogoutAsync();

                Assert.Null(world.PreferencesDataStorage.UserAccount);
                Assert.Null(world.ServiceTokenStore.SessionToken);
                Assert.Null(new CorePreferencesDataStorage(world.PreferencesStorage, world.RegistryStorage).InitializeUserAccount());
                // The service refuses to refresh the old token, so logout ended the session on the
                // service side as well as locally.
                Assert.False((await world.UserService.RefreshSessionAsync(sessionToken)).Success);
            }
        }

        [Fact]
        public async Task NextStart_RenewsTheStoredSessionAndTheLicenceGateStillRefuses()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);

                // The next-start world shares storage and folder but does not own the folder, so
                // disposing it leaves the service data for the outer world.
                using (var nextStart = world.NextStart())
                {
                    // InitializeUser returns false even though the account is restored below, so
                    // the false result comes from the licence check and not from the session
                    // renewal.
                    bool isValidUser = await CreateInitializer(nextStart).InitializeUser();

                    Assert.False(isValidUser);
                    Assert.Equal(SignInWorld.Email, nextStart.PreferencesDataStorage.UserAccount.UserName);
                    // Starting again publishes exactly one licence update in the new world.
                    Assert.Single(nextStart.LicenseUpdates);
                }
            }
        }

        [Fact]
        public async Task NextStart_WithASessionTheServiceNoLongerKnows_SignsOut()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);
                // Deleting the service's sessions file leaves the stored session token unknown to
                // the service.
                File.Delete(Path.Combine(world.ServiceRoot, UserService.SessionsFileName));

                using (var nextStart = world.NextStart())
                {
                    Assert.False(await CreateInitializer(nextStart).InitializeUser());
                    Assert.Null(nextStart.PreferencesDataStorage.UserAccount);
                    // The refused session removes the account both from the new world's instance
                    // and from the shared storage.
                    Assert.Null(new CorePreferencesDataStorage(world.PreferencesStorage, world.RegistryStorage).InitializeUserAccount());
                }
            }
        }

        [Fact]
        public async Task OfflineStart_AnOldFormatLicenceRecordWithoutADateCountsAsExpired()
        {
            using (var world = new SignInWorld())
            {
                await world.Authenticator.LoginAsync(SignInWorld.Email, SignInWorld.Password);
                // Dropping LicenseInformation and storing IsCoreEnabled leaves an older-format
                // record: an enabled flag and no date.
                world.PreferencesStorage.Remove(PreferencesStorageKeys.LicenseInformation);
                world.PreferencesStorage.StoreSecure(PreferencesStorageKeys.IsCoreEnabled, true);
                // The service is taken offline before the next start, so the initializer cannot
                // renew from the service and has to use the stored record.
                world.TakeServiceOffline();

                using (var nextStart = world.NextStart())
                {
                    // The health check has to run so the new world's checker knows the service is
                    // offline before initialization.
                    await nextStart.ConnectionHealthChecker.CheckAsync();

                    Assert.False(await CreateInitializer(nextStart).InitializeUser());
                    // A record with no date is treated as expired, so the initializer refuses.
                    Assert.True(nextStart.PreferencesDataStorage.UserAccount.Core.IsExpired);
                }
            }
        }

        /// <summary>
        /// Only the connection checker, preferences data storage, authenticator and scheduler
        /// helper come from the world. Every other dependency is a plain StoreFake object.
        /// </summary>
        private static CoreApplicationInitializer CreateInitializer(SignInWorld world)
        {
            return new CoreApplicationInitializer(
                world.ConnectionHealthChecker,
                world.PreferencesDataStorage,
                StoreFake.Of<IHsLoggerHandler>(),
                StoreFake.Of<IEnvironmentInfoProvider>(),
                StoreFake.Of<ICefRuntime>(),
                StoreFake.Of<IEmbeddedResourceManager>(),
                StoreFake.Of<ILoggingManager>(),
                StoreFake.Of<ILogger>(),
                StoreFake.Of<IDeviceIdProvider>(),
                world.Authenticator,
                StoreFake.Of<IUserStoragePathProvider>(),
                StoreFake.Of<ILocalizationManager>(),
                StoreFake.Of<IApplicationDataUpdater>(),
                StoreFake.Of<ILorvinoMigrationManager>(),
                StoreFake.Of<IConnectionHealthCheckerManager>(),
                SignInWorld.SchedulerHelper,
                StoreFake.Of<IStructuredLogging>());
        }
    }
}
