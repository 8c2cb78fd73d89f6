using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Makes the command each presentation needs: an upload for local changes (checked against the online
    /// version, so a change made there too ends in a conflict), a download for a newer online version.
    /// </summary>
    public abstract class SyncCommandManager : ISyncCommandManager
    {
        private readonly ISyncCommandList syncCommandList;
        private readonly IChildWindowStatusMonitor childWindowStatusMonitor;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IObjectFactory syncCommandFactory;

        /// <summary>
        /// The descriptor filter and the logging are taken for the products' managers.
        /// </summary>
        protected SyncCommandManager(ISyncCommandList syncCommandList, ILorvinoDescriptorFilter lorvinoDescriptorFilter, IStructuredLogging structuredLogging,
            IChildWindowStatusMonitor childWindowStatusMonitor, ILorvinoStore lorvinoStore, IObjectFactory syncCommandFactory)
        {
            this.syncCommandList = syncCommandList;
            this.childWindowStatusMonitor = childWindowStatusMonitor;
            this.lorvinoStore = lorvinoStore;
            this.syncCommandFactory = syncCommandFactory;
        }

        public abstract Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor);

        public async Task<ISyncCommand> CreateSyncCommandAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            switch (await DetermineSyncActionAsync(lorvinoDescriptor))
            {
                case SyncAction.Upload:
                case SyncAction.UploadWithMetadataOnly:
                    return this.syncCommandFactory.CreateUploadCommand(lorvinoDescriptor, false);
                case SyncAction.Download:
                    return this.syncCommandFactory.CreateDownloadCommand(lorvinoDescriptor);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Deleted presentations, those queued already and those open in an editor are left out.
        /// </summary>
        public async Task AddSyncCommandsAsync()
        {
            foreach (var lorvinoDescriptor in this.lorvinoStore.LorvinoDescriptors.ToList())
            {
                if (lorvinoDescriptor.IsDeleted || this.syncCommandList.Contains(lorvinoDescriptor.Lid) || this.childWindowStatusMonitor.IsEditorOpened(lorvinoDescriptor.Lid))
                {
                    continue;
                }

                ISyncCommand command = await CreateSyncCommandAsync(lorvinoDescriptor);
                if (command != null)
                {
                    this.syncCommandList.Add(command);
                }
            }
        }
    }
}
