/*
 * Moves lorvinos between local and synced storage while driving the card's fade animation and the
 * local and synced count displayers. The card view model is looked up by Lid. Moving to local
 * restricts synchronization, copies the lorvino and deletes the original card only if the copy
 * succeeds. Moving to synced flips descriptor flags, saves and switches the filter. It then
 * adjusts the counts and requests priority sync only when online.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Logging;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace Lorvino.Desktop.Utils.Lorvino
{
    [Export("ILorvinoRelocator")]
    public class LorvinoRelocator : ILorvinoRelocator
    {
        readonly IStructuredLogging structuredLogging;
        readonly ISyncManager syncManager;
        readonly ILorvinoFilterProvider lorvinoFilterProvider;
        readonly IConnectionHealthChecker connectionHealthChecker;
        readonly ILorvinoRemover lorvinoRemover;
        readonly ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Lid> lorvinoCardViewModelGetter;
        readonly ILorvinoStore lorvinoStore;
        readonly ILorvinoCopier lorvinoCopier;
        readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;

        public LorvinoRelocator(
            IStructuredLogging structuredLogging,
            IConnectionHealthChecker connectionHealthChecker,
            ISyncManager syncManager,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ILorvinoRemover lorvinoRemover,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Lid> lorvinoCardViewModelGetter,
            ILorvinoStore lorvinoStore,
            ILorvinoCopier lorvinoCopier)
        {
            this.structuredLogging = structuredLogging;
            this.connectionHealthChecker = connectionHealthChecker;
            this.syncManager = syncManager;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.lorvinoRemover = lorvinoRemover;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.lorvinoCardViewModelGetter = lorvinoCardViewModelGetter;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoCopier = lorvinoCopier;
        }

        public bool IsAvailable => true;

        /// <summary>
        /// Both Log methods only record a context-menu click under their feature name and change no
        /// state.
        /// </summary>
        public void LogMoveToSyncedSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            structuredLogging.LogUserClicksOnContextMenu(LorvinoFeatureName.AddToMyPrezis, lorvinoDescriptor);
        }
        
        public void LogMoveToLocalSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            structuredLogging.LogUserClicksOnContextMenu(LorvinoFeatureName.MoveToDevice, lorvinoDescriptor);
        }

        /// <summary>
        /// Disabling move-to-synced first stops the opposite move from starting during the fade.
        /// </summary>
        public async Task MoveToLocalAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var lorvinoCard = GetViewModel(lorvinoDescriptor);
            lorvinoCard.IsMoveToSyncedEnabled = false;

            await lorvinoCard.StartFadeTransitionAsync();

            // Synchronization is restricted before the copy and delete, and that restriction stays
            // in place whether the copy succeeds or not.
            await syncManager.RestrictLorvinoFromSynchronizationAsync(lorvinoDescriptor.Lid);
            lorvinoCard.IsSelected = false;
            var lorvinoCopyDescriptor = await lorvinoCopier.MakeACopyAsync(lorvinoDescriptor, lorvinoDescriptor.Title);
            // A null copy means the copy failed. The original is kept, reselected and its fade
            // reset. Otherwise the original card is deleted, leaving only the copy.
            if (lorvinoCopyDescriptor != null)
            {
                await lorvinoRemover.DeleteLorvinoAsync(lorvinoCard);
            }
            else
            {
                lorvinoCard.IsSelected = true;
                lorvinoCard.ResetFadeTransition();
            }
        }
        public async Task MoveToSyncedAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var lorvinoCardVM = GetViewModel(lorvinoDescriptor);

            await lorvinoCardVM.StartFadeTransitionAsync();

            // The flags are set and saved before the view changes, so the synced view sees the
            // updated descriptor.
            lorvinoDescriptor.IsDownloadable = true;
            lorvinoDescriptor.IsDeleted = false;
            lorvinoDescriptor.ForceSynchronization = true;
            await lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);

            // Deselecting before the filter switch and reselecting after it leaves the card
            // selected in the synced view.
            lorvinoCardVM.IsSelected = false;
            lorvinoFilterProvider.ShowSyncedPrezis();
            lorvinoCardVM.IsSelected = true;

            // Exactly one lorvino moves, so synced goes up by one and local down by one.
            syncedLorvinoCountDisplayer.SyncedLorvinoCount++;
            localLorvinoCountDisplayer.LocalLorvinoCount--;
            await lorvinoCardVM.FinishFadeTransitionAsync();

            // Offline, no sync is queued here, and only the saved flags record the move.
            if (connectionHealthChecker.IsOnline)
            {
                await syncManager.AddPrioritySynchronizationAsync(lorvinoDescriptor);
            }
        }

        ILorvinoCardViewModel GetViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            return this.lorvinoCardViewModelGetter.GetViewModel(lorvinoDescriptor.Lid);
        }
    }
}
