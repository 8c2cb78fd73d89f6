/*
 * Prepares the program at start in a fixed order: logging, UI culture and storage folder first,
 * then the browser engine and the connection health manager, then the data that needs no sign-in.
 * The stored user is signed in next, and the data that needs authentication is updated only when
 * that succeeds. Failures of the two data updates are logged and passed over, while an exception
 * from any other step leaves InitializeAsync. Most steps are virtual methods that a product's
 * subclass can replace.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// The program's start-time work: logs, culture, storage folder, browser engine, connection
    /// checks, downloaded data, and the sign-in of the user stored from an earlier run.
    /// </summary>
    public abstract class ApplicationInitializer : IApplicationInitializer
    {
        protected readonly IConnectionHealthChecker connectionHealthChecker;
        protected readonly IPreferencesDataStorage preferencesDataStorage;
        protected readonly IHsLoggerHandler hsLoggerHandler;
        protected readonly IEnvironmentInfoProvider environmentInfoProvider;
        protected readonly ICefRuntime cefRuntime;
        protected readonly IEmbeddedResourceManager embeddedResourceManager;
        protected readonly ILoggingManager loggingManager;
        protected readonly ILogger logger;
        protected readonly IDeviceIdProvider deviceIdProvider;
        protected readonly IUserAuthenticator userAuthenticator;
        protected readonly IUserStoragePathProvider userStoragePathProvider;
        protected readonly ILocalizationManager localizationManager;
        protected readonly IApplicationDataUpdater applicationDataUpdater;
        protected readonly IConnectionHealthCheckerManager connectionHealthCheckerManager;
        protected readonly ISchedulerHelper schedulerHelper;
        protected readonly IStructuredLogging structuredLogging;

        protected ApplicationInitializer(IConnectionHealthChecker connectionHealthChecker,
                                         IPreferencesDataStorage preferencesDataStorage, IHsLoggerHandler hsLoggerHandler,
                                         IEnvironmentInfoProvider environmentInfoProvider, ICefRuntime cefRuntime,
                                         IEmbeddedResourceManager embeddedResourceManager, ILoggingManager loggingManager, ILogger logger,
                                         IDeviceIdProvider deviceIdProvider, IUserAuthenticator userAuthenticator,
                                         IUserStoragePathProvider userStoragePathProvider, ILocalizationManager localizationManager,
                                         IApplicationDataUpdater applicationDataUpdater, IConnectionHealthCheckerManager connectionHealthCheckerManager,
                                         ISchedulerHelper schedulerHelper, IStructuredLogging structuredLogging)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.preferencesDataStorage = preferencesDataStorage;
            this.hsLoggerHandler = hsLoggerHandler;
            this.environmentInfoProvider = environmentInfoProvider;
            this.cefRuntime = cefRuntime;
            this.embeddedResourceManager = embeddedResourceManager;
            this.loggingManager = loggingManager;
            this.logger = logger;
            this.deviceIdProvider = deviceIdProvider;
            this.userAuthenticator = userAuthenticator;
            this.userStoragePathProvider = userStoragePathProvider;
            this.localizationManager = localizationManager;
            this.applicationDataUpdater = applicationDataUpdater;
            this.connectionHealthCheckerManager = connectionHealthCheckerManager;
            this.schedulerHelper = schedulerHelper;
            this.structuredLogging = structuredLogging;
        }

        /// <summary>
        /// The category the structured log's entries go under.
        /// </summary>
        public virtual string LogCategory => "desktop_structured";

        public virtual async Task<bool> InitializeAsync()
        {
            InitializeLogging();
            InitializeCulture();
            InitializeStorage();

            // Neither call is wrapped, so a failure here ends the start before any data is
            // updated.
            this.cefRuntime.Initialize();
            // Started here so the connection is being watched before the data updates run and
            // before IsOnline is read for the start log entry.
            this.connectionHealthCheckerManager.Start();

            // Passed as a delegate so the wrapper can catch its failure and let the start go on.
            await UpdateApplicationDataAsync(this.applicationDataUpdater.UpdateDataAsync);

            var isValidUser = await InitializeUser();

            // Only now, so that whatever InitializeUser does for the user comes before.
            if (isValidUser)
            {
                await UpdateApplicationDataAsync(this.applicationDataUpdater.UpdateDataThatRequiresAuthenticationAsync);
            }

            // Always logged with Success status; the two flags are written as the strings true and
            // false, for example is_online true and is_user_valid false when no user is stored.
            this.structuredLogging.Create(ActionLogFieldValues.Initiated, ObjectLogFieldValues.None, TriggerLogFieldValues.ApplicationStartup)
                                  .WithField("is_online", this.connectionHealthChecker.IsOnline ? "true" : "false")
                                  .WithField("is_user_valid", isValidUser ? "true" : "false")
                                  .LogWithStatus(StatusLogFieldValues.Success);

            return isValidUser;
        }

        /// <summary>
        /// Signs in the user stored from an earlier run, if any; true when that user may use the program.
        /// </summary>
        public virtual async Task<bool> InitializeUser()
        {
            // Null means no account was kept from an earlier run, so no authentication is
            // attempted and the start continues without a user.
            var storedUserAccount = this.preferencesDataStorage.InitializeUserAccount();
            if (storedUserAccount == null)
            {
                this.logger.Info("No user is stored from an earlier run.");
                return false;
            }

            // Its result is returned as is; an exception from it is not caught here and leaves
            // InitializeAsync.
            var isValidUser = await this.userAuthenticator.AuthenticateAtStartupAsync(storedUserAccount);
            this.logger.Info(isValidUser ? "The stored user is signed in." : "The stored user could not be signed in.");

            return isValidUser;
        }

        protected virtual void InitializeLogging()
        {
            // LogCategory is virtual, so a subclass can choose the category before the manager is
            // set up and before the first message below is written.
            this.loggingManager.Initialize(LogCategory);

            // Formatted with the invariant culture, so the start line reads the same whatever
            // culture the machine or the later culture step uses.
            this.logger.Info(string.Format(
                CultureInfo.InvariantCulture,
                "Starting version {0} on {1}, language {2}, session {3}, device {4}.",
                this.environmentInfoProvider.AppVersion,
                this.environmentInfoProvider.OsVersion,
                this.environmentInfoProvider.Language,
                this.environmentInfoProvider.SessionId,
                this.deviceIdProvider.DeviceId));
        }

        /// <summary>
        /// Shows the user interface, on this thread and every later one, in the culture the
        /// localization manager gives.
        /// </summary>
        protected virtual void InitializeCulture()
        {
            var culture = this.localizationManager.CurrentUICulture;
            // Without a culture from the localization manager, both the default and the current
            // thread keep the culture they had.
            if (culture == null)
            {
                return;
            }

            // Setting the default and the current thread's culture together covers both threads
            // created later and the one running this start.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// Makes sure the folder the program keeps its data in exists.
        /// </summary>
        protected virtual void InitializeStorage()
        {
            var storageRoot = this.userStoragePathProvider.LorvinoStorageRoot;
            // A null or empty root skips creation; Directory.CreateDirectory also makes any
            // missing parent folders and does nothing when the folder exists.
            if (!string.IsNullOrEmpty(storageRoot))
            {
                Directory.CreateDirectory(storageRoot);
            }
        }

        /// <summary>
        /// Runs one update of the downloaded data; the program starts without it when it fails.
        /// </summary>
        private async Task UpdateApplicationDataAsync(Func<Task> update)
        {
            // The await sits inside the try, so both a synchronous throw from the delegate and a
            // faulted task are caught.
            try
            {
                await update();
            }
            catch (Exception exception)
            {
                // Written to both logs, then the method returns normally so InitializeAsync goes
                // on to the next step.
                this.logger.Error("Updating the application data failed at start.", exception);
                this.structuredLogging.LogException(exception);
            }
        }
    }
}
