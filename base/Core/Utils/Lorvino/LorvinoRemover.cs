/*
 * Removes a presentation by its card. The card leaves the list first, then the store drops the
 * descriptor and its folder, then the counters shrink to match. Local presentations stop there.
 * Synced ones also lower the synced count, and the owned count when the signed-in user owns them.
 * A synced presentation that is not currently local has its Oid queued on the remote remover.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Takes the card off the list and the presentation out of the store and its counters; its online
    /// copy, if any, is deleted by the next sync.
    /// </summary>
    public class LorvinoRemover : ILorvinoRemover
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        private readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        private readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;
        private readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public LorvinoRemover(ILorvinoStore lorvinoStore, ILorvinoListViewModel lorvinoListViewModel, IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer, ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ILorvinoCountDisplayer lorvinoCountDisplayer, IPreferencesDataStorage preferencesDataStorage)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public async Task DeleteLorvinoAsync(ILorvinoCardViewModel lorvinoCard)
        {
            LorvinoDescriptor lorvinoDescriptor = lorvinoCard.LorvinoDescriptor;
            this.lorvinoListViewModel.RemoveLorvinoDescriptor(lorvinoDescriptor);
            // The store's result is not read. The descriptor leaves the store even when its folder
            // cannot be deleted, so the counters are lowered either way.
            await this.lorvinoStore.RemoveLorvinoAsync(lorvinoDescriptor.Lid);
            this.lorvinoCountDisplayer.NumberOfPrezis--;
            if (lorvinoDescriptor.IsLocal())
            {
                this.localLorvinoCountDisplayer.LocalLorvinoCount--;
                // Returning here skips the synced counts and the online removal for a local
                // presentation.
                return;
            }

            this.syncedLorvinoCountDisplayer.SyncedLorvinoCount--;
            // With no signed-in user, null is passed as the owner id.
            if (lorvinoDescriptor.IsOwnedBy(this.preferencesDataStorage.UserAccount?.UserId))
            {
                this.syncedLorvinoCountDisplayer.OwnedSyncedLorvinoCount--;
            }

            if (!lorvinoDescriptor.IsCurrentlyLocal())
            {
                this.unneededRemoteLorvinoRemover.Add(lorvinoDescriptor.Oid);
            }
        }
    }
}
