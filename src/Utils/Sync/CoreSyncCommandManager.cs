/*
 * Chooses the sync action for one descriptor by comparing its local hash with its last uploaded
 * hash, and its synced revision with the online revision. Local-only descriptors never sync.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Sync;

namespace Lorvino.Desktop.Utils.Sync
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreSyncCommandManager : SyncCommandManager
    {
        public CoreSyncCommandManager(ISyncCommandList syncCommandList, ILorvinoDescriptorFilter lorvinoDescriptorFilter, IStructuredLogging structuredLogging, IChildWindowStatusMonitor childWindowStatusMonitor, ILorvinoStore lorvinoStore, IObjectFactory syncCommandFactory) : base(syncCommandList, lorvinoDescriptorFilter, structuredLogging, childWindowStatusMonitor, lorvinoStore, syncCommandFactory)
        {
        }

        /// <summary>
        /// A content change and a newer online revision together give UploadWithMetadataOnly. A
        /// content change alone gives Upload, a newer revision alone gives Download, and neither
        /// gives None. For example, Hash equal to UploadedHash with SyncedVersion 3 and
        /// OnlineVersion 5 gives Download.
        /// </summary>
        public override Task<SyncAction> DetermineSyncActionAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor.IsLocal())
            {
                return Task.FromResult(SyncAction.None);
            }

            var contentHasChanged = lorvinoDescriptor.Hash != lorvinoDescriptor.UploadedHash;
            // A missing SyncedVersion counts as outdated. Descriptors that are currently local
            // never need a metadata update.
            var needsMetadataUpdate = !lorvinoDescriptor.IsCurrentlyLocal() && (lorvinoDescriptor.SyncedVersion == null || lorvinoDescriptor.SyncedVersion < lorvinoDescriptor.OnlineVersion);

            if (contentHasChanged && needsMetadataUpdate)
            {
                return Task.FromResult(SyncAction.UploadWithMetadataOnly);
            }

            if (contentHasChanged)
            {
                return Task.FromResult(SyncAction.Upload);
            }

            if (needsMetadataUpdate)
            {
                return Task.FromResult(SyncAction.Download);
            }

            return Task.FromResult(SyncAction.None);
        }
    }
}
