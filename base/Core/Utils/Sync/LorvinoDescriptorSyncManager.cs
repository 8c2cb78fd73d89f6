/*
 * Each call asks the service once for the account's presentations and merges them into the store
 * in two passes. The first pass walks the supported remote entries. It creates a descriptor for an
 * unknown Oid or refreshes a known one when IsChanged finds a difference, and it pushes any
 * pending local rename online. The second pass marks as deleted each descriptor whose Oid matches
 * no remote entry. IsChanged and Update look at the same fields, and both leave a pending local
 * title alone.
 */
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Keeps the descriptors in step with the online account: a presentation new to the account gets a
    /// descriptor that is not downloaded yet, known ones take the online version, title, privacy and
    /// folder, and those gone from the account are marked deleted. A presentation open for co-editing is
    /// left to its editor, which checks the online version itself.
    /// </summary>
    public class LorvinoDescriptorSyncManager : ILorvinoDescriptorSyncManager
    {
        private readonly ILorvinoService lorvinoService;
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly ILorvinoDescriptorFactory lorvinoDescriptorFactory;
        private readonly IRemoteLorvinoFilter remoteLorvinoFilter;
        private readonly IRemoteLorvinoProcessor remoteLorvinoProcessor;

        public LorvinoDescriptorSyncManager(ILorvinoService lorvinoService, ILorvinoStore lorvinoStore, ILorvinoDescriptorFilter lorvinoDescriptorFilter,
            ILorvinoDescriptorFactory lorvinoDescriptorFactory, IRemoteLorvinoFilter remoteLorvinoFilter, IRemoteLorvinoProcessor remoteLorvinoProcessor)
        {
            this.lorvinoService = lorvinoService;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.lorvinoDescriptorFactory = lorvinoDescriptorFactory;
            this.remoteLorvinoFilter = remoteLorvinoFilter;
            this.remoteLorvinoProcessor = remoteLorvinoProcessor;
        }

        public async Task SyncLorvinoDescriptorsAsync()
        {
            var result = await this.lorvinoService.GetRemoteLorvinosAsync();
            // An invalid result ends the call before either pass, so a failed request cannot make
            // every descriptor look gone from the account.
            if (!result.IsValidResult())
            {
                return;
            }

            // The filter applies only to this pass. The deletion pass below compares against the
            // full list, so an unsupported presentation keeps its existing descriptor from being
            // marked deleted.
            foreach (RemoteLorvinoInFolder remoteLorvino in result.Content.Where(this.remoteLorvinoFilter.IsLorvinoSupported))
            {
                LorvinoDescriptor lorvinoDescriptor = this.lorvinoDescriptorFilter.GetLorvinoDescriptorByOid(remoteLorvino.Oid);
                if (lorvinoDescriptor == null)
                {
                    // A new descriptor gets a freshly generated local id and the remote Oid, and
                    // it takes the online last-modified time as its creation time.
                    lorvinoDescriptor = this.lorvinoDescriptorFactory.CreateEmpty(this.lorvinoStore.GenerateNewUniqueLid());
                    lorvinoDescriptor.Oid = remoteLorvino.Oid;
                    lorvinoDescriptor.CreatedAt = remoteLorvino.LastModifiedAt;
                    Update(lorvinoDescriptor, remoteLorvino);
                    // Runs after Update, so it sees the descriptor with the remote values already
                    // copied in.
                    lorvinoDescriptor.UpdateLastModifiedAtFromOnlineIfExist();
                    await this.lorvinoStore.AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
                }
                else if (!lorvinoDescriptor.LorvinoState.IsCoeditEnabled && IsChanged(lorvinoDescriptor, remoteLorvino))
                {
                    // Reached only for a known descriptor that is not open for co-editing and
                    // differs in version, online modified time, privacy, folder or, when no local
                    // rename is pending, title. Otherwise nothing is saved.
                    Update(lorvinoDescriptor, remoteLorvino);
                    await this.lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
                }

                // Checked for every supported entry, whether changed or not, so a pending rename
                // is retried on each pass until the service accepts it.
                if (lorvinoDescriptor.IsRenamed)
                {
                    await RenameRemoteLorvinoAsync(lorvinoDescriptor);
                }
            }

            // A descriptor counts as gone only when it has a valid Oid, is not already deleted,
            // and no remote entry carries that Oid. Each descriptor scans the whole remote list.
            // ToList finishes the query before the saves start.
            var goneFromAccount = this.lorvinoStore.LorvinoDescriptors
                .Where(lorvinoDescriptor => lorvinoDescriptor.Oid.IsValid() && !lorvinoDescriptor.IsDeleted && result.Content.All(remote => remote.Oid != lorvinoDescriptor.Oid))
                .ToList();
            foreach (LorvinoDescriptor lorvinoDescriptor in goneFromAccount)
            {
                lorvinoDescriptor.IsDeleted = true;
                await this.lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
            }
        }

        public async Task RenameRemoteLorvinoAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // The flag is cleared and saved only when the service reports success. Otherwise it
            // stays set, so the next pass tries again and the online title keeps being ignored in
            // the meantime.
            if (await this.lorvinoService.RenameRemoteLorvinoAsync(lorvinoDescriptor.Oid, lorvinoDescriptor.Title))
            {
                lorvinoDescriptor.IsRenamed = false;
                await this.lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
            }
        }

        private static bool IsChanged(LorvinoDescriptor lorvinoDescriptor, RemoteLorvinoInFolder remoteLorvino)
        {
            // Title counts only when no local rename is pending, matching Update. For example, a
            // local 'Plan B' with IsRenamed set against an online 'Plan A' is no change, so the
            // descriptor is not resaved on each pass.
            return lorvinoDescriptor.OnlineVersion != remoteLorvino.Version
                || lorvinoDescriptor.LastModifiedAtOnline != remoteLorvino.LastModifiedAt
                || (!lorvinoDescriptor.IsRenamed && lorvinoDescriptor.Title != remoteLorvino.Title)
                || lorvinoDescriptor.PrivacyLevel != remoteLorvino.PrivacyLevel
                || lorvinoDescriptor.Fid != remoteLorvino.Fid;
        }

        /// <summary>
        /// A title changed here and not yet renamed online stays.
        /// </summary>
        private void Update(LorvinoDescriptor lorvinoDescriptor, RemoteLorvinoInFolder remoteLorvino)
        {
            // Title, privacy and folder are set after the processor runs, so they end up with the
            // remote values whatever the processor wrote.
            this.remoteLorvinoProcessor.UpdateLorvinoDescriptor(remoteLorvino, lorvinoDescriptor);
            if (!lorvinoDescriptor.IsRenamed)
            {
                lorvinoDescriptor.Title = remoteLorvino.Title;
            }

            lorvinoDescriptor.PrivacyLevel = remoteLorvino.PrivacyLevel;
            lorvinoDescriptor.Fid = remoteLorvino.Fid;
        }
    }
}
