/*
 * Extends the sync manager with a presentation status checker whose lifetime follows sync
 * processing. The checker starts only after the base restart has completed, using the polling
 * interval in milliseconds from the general application settings. It stops before the base
 * processing stops. The class is a shared composition part, so all importers use one instance and
 * therefore one checker.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Utils.Sync;

namespace Lorvino.Desktop.Utils.Sync
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreSyncManager : SyncManager
    {
        private readonly IApplicationSettingsManager applicationSettingsManager;
        private readonly IPresentationStatusChecker presentationStatusChecker;

        public CoreSyncManager(ISyncCommandList syncCommandList, IStructuredLogging structuredLogging, ISyncCommandManager syncCommandManager, ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager, IPreferencesDataStorage preferencesDataStorage, IConnectionHealthChecker connectionHealthChecker, ILorvinoDescriptorFilter lorvinoDescriptorFilter, IApplicationSettingsManager applicationSettingsManager, IDependencyContainer container, IFolderStore folderStore, IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover, ISchedulerHelper schedulerHelper, ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory, IProductCapabilities productCapabilities, IPresentationStatusChecker presentationStatusChecker) : base(syncCommandList, structuredLogging, syncCommandManager, lorvinoDescriptorSyncManager, preferencesDataStorage, connectionHealthChecker, lorvinoDescriptorFilter, applicationSettingsManager, container, folderStore, unneededRemoteLorvinoRemover, schedulerHelper, localCancellationCoordinatorFactory, productCapabilities)
        {
            this.applicationSettingsManager = applicationSettingsManager;
            this.presentationStatusChecker = presentationStatusChecker;
        }

        public override async Task RestartProcessingAsync()
        {
            await base.RestartProcessingAsync();
            // The interval is read on every restart, so a changed setting takes effect the next
            // time processing restarts.
            this.presentationStatusChecker.Start(this.applicationSettingsManager.ApplicationGeneralSettings.PresentationCheckIntervalMs);
        }

        public override void StopProcessing()
        {
            // Stopping the checker first means it is no longer running while base processing shuts
            // down.
            this.presentationStatusChecker.Stop();
            base.StopProcessing();
        }
    }
}
