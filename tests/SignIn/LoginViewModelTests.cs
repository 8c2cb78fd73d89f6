/*
 * Drives CoreLoginViewModel against a SignInWorld and checks the alert it shows for empty fields,
 * a wrong password, no connection and a good login, and what Facebook login does offline and
 * online. Each test builds a fresh world and a view model wired to the world's authenticator,
 * connection health checker and I18n. Every other dependency is a StoreFake object. Offline tests
 * write the offline flag and then run a health check before acting, because the checker only
 * learns the service state from that check. The using blocks dispose the view model and the world
 * at the end of each test.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.ViewModels;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xunit;
using Lorvino.Desktop.Tests.Store;

namespace Lorvino.Desktop.Tests.SignIn
{
    public class LoginViewModelTests
    {
        [Fact]
        public async Task EmptyField_AsksForEmailAndPassword()
        {
            using (var world = new SignInWorld())
            using (var login = CreateLoginViewModel(world, StoreFake.Of<ICoreViewManager>()))
            {
                // Only the user name is set and the password keeps its initial value, which the
                // view model counts as an empty field.
                login.UserName = SignInWorld.Email;

                await login.Login();

                Assert.Equal(world.I18n.LoginEmptyFields.Value, login.AlertMessage);
                // No authentication result was published, so validation stopped the login before
                // any sign-in could produce one.
                Assert.Empty(world.Results);
            }
        }

        [Fact]
        public async Task WrongPassword_ShowsTheLoginFailedMessage()
        {
            using (var world = new SignInWorld())
            using (var login = CreateLoginViewModel(world, StoreFake.Of<ICoreViewManager>()))
            {
                login.UserName = SignInWorld.Email;
                // This password differs from SignInWorld.Password, so the service rejects the
                // credentials.
                login.Password = "wrong";

                await login.Login();

                Assert.Equal(world.I18n.LoginFailed.Value, login.AlertMessage);
                // After the failed attempt, IsLoggingIn has to be false again.
                Assert.False(login.IsLoggingIn);
            }
        }

        [Fact]
        public async Task NoConnection_ShowsTheOfflineMessage()
        {
            using (var world = new SignInWorld())
            using (var login = CreateLoginViewModel(world, StoreFake.Of<ICoreViewManager>()))
            {
                world.TakeServiceOffline();
                // TakeServiceOffline only writes a file. This check has to run for the checker to
                // report the service as down before Login is called.
                await world.ConnectionHealthChecker.CheckAsync();
                login.UserName = SignInWorld.Email;
                login.Password = SignInWorld.Password;

                await login.Login();

                Assert.Equal(world.I18n.LoginOffline.Value, login.AlertMessage);
                // Results stays empty, showing the view model refused to sign in while offline
                // instead of letting the attempt fail.
                Assert.Empty(world.Results);
            }
        }

        [Fact]
        public async Task GoodCredentials_ClearThePasswordAndShowNoMessage()
        {
            using (var world = new SignInWorld())
            using (var login = CreateLoginViewModel(world, StoreFake.Of<ICoreViewManager>()))
            {
                // The padding spaces test trimming: the stored user name must equal Email without
                // them.
                login.UserName = " " + SignInWorld.Email + " ";
                login.Password = SignInWorld.Password;

                await login.Login();

                Assert.Null(login.AlertMessage);
                // The password is cleared to an empty string, not to null.
                Assert.Equal(string.Empty, login.Password);
                Assert.Equal(SignInWorld.Email, world.PreferencesDataStorage.UserAccount.UserName);
            }
        }

        [Fact]
        public async Task LoginWithFacebook_OfflineShowsTheOfflineMessageAndOpensNoDialog()
        {
            using (var world = new SignInWorld())
            {
                var viewManager = StoreFake.Of<ICoreViewManager>();
                using (var login = CreateLoginViewModel(world, viewManager))
                {
                    world.TakeServiceOffline();
                    await world.ConnectionHealthChecker.CheckAsync();

                    // LoginWithFacebook is not awaited, so the alert and the absence of view
                    // manager calls must already hold when it returns.
                    login.LoginWithFacebook();

                    Assert.Equal(world.I18n.LoginOffline.Value, login.AlertMessage);
                    // No call at all on the view manager means no Facebook dialog was opened.
                    Assert.Empty(StoreFake.Behind(viewManager).Calls);
                }
            }
        }

        [Fact]
        public void LoginWithFacebook_OnlineOpensTheFacebookDialog()
        {
            using (var world = new SignInWorld())
            {
                var viewManager = StoreFake.Of<ICoreViewManager>();
                using (var login = CreateLoginViewModel(world, viewManager))
                {
                    // The world is online here because no offline flag was written.
                    login.LoginWithFacebook();

                    Assert.Equal("ShowLoginWithFacebookDialog", StoreFake.Behind(viewManager).Calls.Single().Key);
                }
            }
        }

        /// <summary>
        /// The Facebook view model's Subscribe returns Disposable.Empty, and the environment's
        /// AppVersion getter returns "6.0.0". Everything else comes from the world or is a plain
        /// StoreFake object.
        /// </summary>
        private static CoreLoginViewModel CreateLoginViewModel(SignInWorld world, ICoreViewManager viewManager)
        {
            return new CoreLoginViewModel(
                StoreFake.Of<ILoginLoggingHelper>(),
                world.ConnectionHealthChecker,
                StoreFake.Of<IUriNavigator>(),
                world.Authenticator,
                viewManager,
                StoreFake.Of<IFacebookLoginViewModel>(fake => fake.Returns("Subscribe", Disposable.Empty)),
                StoreFake.Of<IEnvironmentInfoProvider>(fake => fake.Returns("get_AppVersion", "6.0.0")),
                StoreFake.Of<IProductCapabilities>(),
                world.I18n);
        }
    }
}
