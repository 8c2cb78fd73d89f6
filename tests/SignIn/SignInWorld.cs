/*
 * Builds a temporary service folder holding a JSON account list. It then wires the program's
 * authenticator, preferences data storage, token store and connection health checker over that
 * folder and over in-memory storages. The public constructor creates the folder and account file
 * and owns the folder. The private constructor does the wiring and is shared with NextStart, which
 * passes the same folder and storage objects with ownsFolder false. The constructor subscribes the
 * authenticator's AuthenticationResults and LicenseUpdated streams into Results and
 * LicenseUpdates, so tests read published events from those lists after awaiting a call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Utils;
using Newtonsoft.Json;
using OnlineService;
using Lorvino.Desktop.Tests.Store;

namespace Lorvino.Desktop.Tests.SignIn
{
    /// <summary>
    /// The program's sign-in over the online service stand-in in a folder of its own: the accounts it is given,
    /// the storage in memory, and an authenticator as the program builds it. Another world made from this one
    /// is the next start of the program on the same machine.
    /// </summary>
    public sealed class SignInWorld : IDisposable
    {
        /// <summary>
        /// These credentials and the Facebook token are written into the account record, and the
        /// tests sign in with them.
        /// </summary>
        public const string Email = "ada@example.com";
        public const string Password = "analytical engine";
        public const string TiedFacebookToken = "token-of-ada";

        /// <summary>
        /// This is true only for the world that created the folder. Dispose deletes the folder only
        /// in that case, so disposing a NextStart world keeps the shared service data.
        /// </summary>
        private readonly bool ownsFolder;

        /// <summary>
        /// The GUID is formatted with "N", giving 32 hex digits without hyphens, so each world gets
        /// its own folder under the temp path.
        /// </summary>
        public SignInWorld(bool hasOtherAppLicense = false)
            : this(Path.Combine(Path.GetTempPath(), "lorvino-signin-" + Guid.NewGuid().ToString("N")), new MemoryPreferencesStorage(), new MemoryRegistryStorage(), true)
        {
            // The folder has to exist before the account file is written into it.
            Directory.CreateDirectory(this.ServiceRoot);
            var accounts = new List<AccountRecord>
            {
                new AccountRecord
                {
                    Email = Email,
                    Password = Password,
                    UserId = "1815",
                    FirstName = "Ada",
                    LastName = "Lovelace",
                    FacebookTokens = new List<string> { TiedFacebookToken },
                    HasOtherAppLicense = hasOtherAppLicense
                }
            };
            // The account list is serialized to JSON under the file name that UserService defines.
            File.WriteAllText(Path.Combine(this.ServiceRoot, UserService.AccountsFileName), JsonConvert.SerializeObject(accounts));
        }

        private SignInWorld(string serviceRoot, MemoryPreferencesStorage preferencesStorage, MemoryRegistryStorage registryStorage, bool ownsFolder)
        {
            this.ownsFolder = ownsFolder;
            this.ServiceRoot = serviceRoot;
            this.PreferencesStorage = preferencesStorage;
            this.RegistryStorage = registryStorage;
            this.I18n = new I18n();
            // Both services are created over the same folder, so the offline flag file written
            // there reaches the health check service.
            this.UserService = OnlineServiceAt.Folder<UserService>(serviceRoot);
            this.ConnectionHealthChecker = new ConnectionHealthChecker(OnlineServiceAt.Folder<HealthCheckService>(serviceRoot), SchedulerHelper);
            this.PreferencesDataStorage = new CorePreferencesDataStorage(preferencesStorage, registryStorage);
            // The token store sits on the same preferences storage, so a NextStart world sees the
            // session token stored by this one.
            this.ServiceTokenStore = new ServiceTokenStore(preferencesStorage);
            this.Authenticator = new CoreUserAuthenticator(
                this.UserService,
                this.PreferencesDataStorage,
                StoreFake.Of<ILoginLoggingHelper>(),
                new CsrfTokenProvider(),
                StoreFake.Of<ILorvinoStore>(),
                StoreFake.Of<IEnvironmentInfoProvider>(fake => fake.Returns("get_AppVersion", "6.0.0")),
                StoreFake.Of<IGlobalCancellationCoordinator>(),
                StoreFake.Of<IFolderStore>(),
                this.ServiceTokenStore,
                this.ConnectionHealthChecker,
                SchedulerHelper,
                new SingleExecutor(),
                this.I18n);
            // The lists exist before the subscriptions that fill them are made.
            this.Results = new List<AuthenticationResult>();
            this.LicenseUpdates = new List<UserAccount>();
            this.Authenticator.AuthenticationResults.Subscribe(this.Results.Add);
            this.Authenticator.LicenseUpdated.Subscribe(this.LicenseUpdates.Add);
        }

        /// <summary>
        /// Timers wait on a scheduler whose clock never moves, so no session renewal runs by itself.
        /// </summary>
        public static ISchedulerHelper SchedulerHelper => StoreFake.Of<ISchedulerHelper>(fake => fake
            .Returns("get_TimerScheduler", new HistoricalScheduler())
            .Returns("get_UIScheduler", ImmediateScheduler.Instance));

        public string ServiceRoot { get; }

        public MemoryPreferencesStorage PreferencesStorage { get; }

        public MemoryRegistryStorage RegistryStorage { get; }

        public I18n I18n { get; }

        public UserService UserService { get; }

        public ConnectionHealthChecker ConnectionHealthChecker { get; }

        public CorePreferencesDataStorage PreferencesDataStorage { get; }

        public ServiceTokenStore ServiceTokenStore { get; }

        public CoreUserAuthenticator Authenticator { get; }

        public List<AuthenticationResult> Results { get; }

        public List<UserAccount> LicenseUpdates { get; }

        /// <summary>
        /// The program started again on this machine: the same storage and online service, new objects.
        /// </summary>
        public SignInWorld NextStart()
        {
            // The new world gets new objects over the shared folder and storages, and it does not
            // own the folder.
            return new SignInWorld(this.ServiceRoot, this.PreferencesStorage, this.RegistryStorage, false);
        }

        public void TakeServiceOffline()
        {
            // The file's presence alone is the flag, since it is empty. It takes effect only after
            // a health check runs.
            File.WriteAllText(Path.Combine(this.ServiceRoot, HealthCheckService.OfflineFlagFileName), string.Empty);
        }

        public void Dispose()
        {
            // Each world disposes its own authenticator and checker, including a NextStart world
            // that shares the folder.
            this.Authenticator.Dispose();
            this.ConnectionHealthChecker.Dispose();
            // The existence check lets Dispose run even when the folder is already gone. The
            // recursive delete removes the account file and any other files the services wrote.
            if (this.ownsFolder && Directory.Exists(this.ServiceRoot))
            {
                Directory.Delete(this.ServiceRoot, true);
            }
        }
    }
}
