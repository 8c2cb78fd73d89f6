/*
 * Creates a new lorvino off the UI thread, puts its card at the head of the list and opens it on
 * the UI thread. The base class builds the descriptor. SetEditorClosingAndSavingBehaviour then
 * adds a save-state subscription that updates the shared count displayers once the new item is
 * saved. The current filter is read before creation and decides both the creation flag and whether
 * the view switches to synced lorvinos.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.Utils.Lorvino
{
    /// <summary>
    /// The part is exported to MEF under this string contract name, and Shared gives one instance
    /// per container.
    /// </summary>
    [Export("INewLorvinoCreator")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLorvinoCreator : NewLorvinoCreatorBase
    {
        readonly ILorvinoFilterProvider lorvinoFilterProvider;
        readonly ILorvinoOpener lorvinoOpener;
        readonly ILorvinoListViewModel lorvinoListViewModel;
        readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;

        public CoreLorvinoCreator(ILorvinoStore lorvinoStore,
            ILorvinoFilterProvider lorvinoFilterProvider,
            ILorvinoOpener lorvinoOpener,
            ILorvinoListViewModel lorvinoListViewModel,
            ILorvinoCountDisplayer lorvinoCountDisplayer,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
            ISchedulerHelper schedulerHelper,
            IStructuredLogging structuredLogging) : base(lorvinoStore, lorvinoListViewModel, schedulerHelper, structuredLogging)
        {
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.lorvinoOpener = lorvinoOpener;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
        }

        /// <summary>
        /// Task.Run with an async lambda unwraps the inner task, so the returned task completes
        /// only after creation and card opening finish, and their exceptions surface through it.
        /// </summary>
        public override System.Threading.Tasks.Task CreateNewLorvinoAsync()
        {
            return System.Threading.Tasks.Task.Run(() => CreateNewLorvinoInBackgroundAsync());
        }

        async System.Threading.Tasks.Task CreateNewLorvinoInBackgroundAsync()
        {
            var currentFilter = lorvinoFilterProvider.CurrentFilter;
            // The flag is true unless the current view is LocalAndNonDeletedSyncedPrezis. With no
            // filter, both null-conditional reads give null, so the flag is true and the Fid is
            // null.
            var lorvinoDescriptor = await CreateNewLorvinoDescriptorAsync(currentFilter?.LorvinoListView != LorvinoListView.LocalAndNonDeletedSyncedPrezis, currentFilter?.Fid);
            if (lorvinoDescriptor == null)
            {
                return;
            }

            // When creating from the local-only view, the filter switches to the synced view
            // before the card is inserted.
            if (currentFilter?.LorvinoListView == LorvinoListView.LocalPrezis)
            {
                lorvinoFilterProvider.ShowSyncedPrezis();
            }
            SetEditorClosingAndSavingBehaviour(lorvinoDescriptor);
            var lorvinoCard = lorvinoListViewModel.InsertLorvinoDescriptorToBeginning(lorvinoDescriptor);

            // This method runs on a pool thread, so opening the card is marshalled to the UI
            // thread.
            Execute.OnUIThread(() => lorvinoOpener.OpenLorvinoCard(lorvinoCard));
        }

        public override void SetEditorClosingAndSavingBehaviour(LorvinoDescriptor lorvinoDescriptor)
        {
            base.SetEditorClosingAndSavingBehaviour(lorvinoDescriptor);
            // The base wiring runs first. This handler acts on the Saved state picked out by
            // TakeFirst: it hides the template chooser and increments the total count. It also
            // increments either the local count or both synced counts, chosen by IsLocal when the
            // save arrives.
            lorvinoDescriptor.LorvinoState.SaveStateStream
                .TakeFirst(saveState => saveState == LorvinoSaveState.Saved)
                .Subscribe(_ =>
                {
                    lorvinoDescriptor.IsTemplateChooserVisible = false;
                    lorvinoCountDisplayer.NumberOfPrezis++;
                    if (lorvinoDescriptor.IsLocal())
                    {
                        localLorvinoCountDisplayer.LocalLorvinoCount++;
                    }
                    else
                    {
                        syncedLorvinoCountDisplayer.SyncedLorvinoCount++;
                        syncedLorvinoCountDisplayer.OwnedSyncedLorvinoCount++;
                    }
                });
        }
    }

}
