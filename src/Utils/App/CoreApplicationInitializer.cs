/*
 * Extends the shared application initializer with a data migration step. The base InitializeUser
 * decides whether the user is valid, and the migration manager runs only for a valid user, before
 * InitializeUser returns. The constructor passes every dependency except the migration manager on
 * to the base class.
 */
using System.Threading.Tasks;
using Lorvino.Desktop.Interfaces.Migration;

using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Common.Logging.Interfaces;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Utils.App
{
    /// <summary>
    /// With a shared MEF creation policy, the container hands out one instance of this initializer
    /// to every importer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreApplicationInitializer : ApplicationInitializer
    {
        private readonly ILorvinoMigrationManager lorvinoMigrationManager;

        public CoreApplicationInitializer(IConnectionHealthChecker connectionHealthChecker,
                                          IPreferencesDataStorage preferencesDataStorage, IHsLoggerHandler hsLoggerHandler,
                                          IEnvironmentInfoProvider environmentInfoProvider, ICefRuntime cefRuntime,
                                          IEmbeddedResourceManager embeddedResourceManager, ILoggingManager loggingManager, ILogger logger,
                                          IDeviceIdProvider deviceIdProvider, IUserAuthenticator userAuthenticator,
                                          IUserStoragePathProvider userStoragePathProvider, ILocalizationManager localizationManager,
                                          IApplicationDataUpdater applicationDataUpdater, ILorvinoMigrationManager lorvinoMigrationManager, IConnectionHealthCheckerManager connectionHealthCheckerManager, ISchedulerHelper schedulerHelper, IStructuredLogging structuredLogging)
            : base(connectionHealthChecker, preferencesDataStorage, hsLoggerHandler, environmentInfoProvider, cefRuntime,
                   embeddedResourceManager, loggingManager, logger, deviceIdProvider, userAuthenticator, userStoragePathProvider,
                   localizationManager, applicationDataUpdater, connectionHealthCheckerManager, schedulerHelper, structuredLogging)
        {
            this.lorvinoMigrationManager = lorvinoMigrationManager;
        }

        /// <summary>
        /// This category name is supplied to the base class, which uses it for structured logging.
        /// </summary>
        public override string LogCategory => "desktop_client_structured";

        public override async Task<bool> InitializeUser()
        {
            // The base result decides whether migration runs and is returned unchanged. An
            // exception thrown by the migration propagates out of InitializeUser instead of
            // producing a false result.
            var isValidUser = await base.InitializeUser();

            await MigrateValidUser(isValidUser);

            return isValidUser;
        }

        /// <summary>
        /// This is virtual, so a subclass can replace or extend the migration step. A false
        /// argument makes it complete without calling the migration manager.
        /// </summary>
        public virtual async Task MigrateValidUser(bool isValidUser)
        {
            if (isValidUser)
            {
                await lorvinoMigrationManager.MigrateAsync();
            }
        }
    }
}
