using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Makes the presentation the products' creators show and open: a new presentation in the
    /// store, marked for syncing and filed in a folder when asked.
    /// </summary>
    public abstract class NewLorvinoCreatorBase : INewLorvinoCreator
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IStructuredLogging structuredLogging;

        protected NewLorvinoCreatorBase(ILorvinoStore lorvinoStore, ILorvinoListViewModel lorvinoListViewModel, ISchedulerHelper schedulerHelper, IStructuredLogging structuredLogging)
        {
            this.lorvinoStore = lorvinoStore;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.schedulerHelper = schedulerHelper;
            this.structuredLogging = structuredLogging;
        }

        public abstract Task CreateNewLorvinoAsync();

        /// <summary>
        /// Each time the editor saves the new presentation, its card moves to the beginning of the
        /// list, as the presentation changed last.
        /// </summary>
        public virtual void SetEditorClosingAndSavingBehaviour(LorvinoDescriptor lorvinoDescriptor)
        {
            lorvinoDescriptor.LorvinoState.SaveStateStream
                .Where(saveState => saveState == LorvinoSaveState.Saved)
                .ObserveOn(this.schedulerHelper.UIScheduler)
                .Subscribe(_ => this.lorvinoListViewModel.InsertLorvinoDescriptorToBeginning(lorvinoDescriptor));
        }

        /// <summary>
        /// The new presentation in the store: when isSynced it waits for its first upload instead
        /// of staying local, and when fid is given it is filed in that folder. Null when the store
        /// could not make it.
        /// </summary>
        protected async Task<LorvinoDescriptor> CreateNewLorvinoDescriptorAsync(bool isSynced, string fid)
        {
            var lorvinoDescriptor = await this.lorvinoStore.CreateNewLocalLorvino();
            if (lorvinoDescriptor == null)
            {
                this.structuredLogging.Create(ActionLogFieldValues.Initiated, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.User)
                                      .WithErrorMessage("The new presentation could not be saved.")
                                      .LogWithStatus(StatusLogFieldValues.Fail);
                return null;
            }

            if (isSynced || fid != null)
            {
                if (isSynced)
                {
                    lorvinoDescriptor.ForceSynchronization = true;
                    lorvinoDescriptor.IsDownloadable = true;
                }

                lorvinoDescriptor.Fid = fid;
                await this.lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor);
            }

            this.structuredLogging.Create(ActionLogFieldValues.Initiated, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.User)
                                  .WithLorvinoIds(lorvinoDescriptor)
                                  .LogWithStatus(StatusLogFieldValues.Success);
            return lorvinoDescriptor;
        }
    }
}
