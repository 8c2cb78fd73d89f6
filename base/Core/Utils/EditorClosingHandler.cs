using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Lets an editor close at once when nothing needs saving; otherwise it has the page save, and
    /// closes the editor when the save is reported.
    /// </summary>
    public abstract class EditorClosingHandler<T> : IEditorClosingHandler<T> where T : class, ICefEditorViewModel
    {
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly ISchedulerHelper schedulerHelper;
        private bool isCloseApproved;
        private bool isSaving;

        protected EditorClosingHandler(IStructuredLogging structuredLogging, IDialogDisplayer dialogDisplayer, ISchedulerHelper schedulerHelper)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.schedulerHelper = schedulerHelper;
        }

        protected T EditorViewModel { get; private set; }

        protected LorvinoDescriptor LorvinoDescriptor => EditorViewModel.LorvinoDescriptor;

        public virtual bool SaveNeeded => HasUnsavedChanges;

        /// <summary>
        /// The page reported changes it has not saved.
        /// </summary>
        protected bool HasUnsavedChanges => LorvinoDescriptor.LorvinoState.IsSaveNeeded;

        public void SetEditorViewModel(T editorViewModel)
        {
            EditorViewModel = editorViewModel;
        }

        public bool CanClose()
        {
            if (isCloseApproved || EditorViewModel == null || LorvinoDescriptor == null)
            {
                return true;
            }

            HandleEditorClosing();
            if (!SaveNeeded)
            {
                return true;
            }

            if (!isSaving)
            {
                isSaving = true;
                SubscribeToEditorSaveStates();
                TriggerEditorSave();
            }

            return false;
        }

        public abstract void TriggerEditorSave();

        /// <summary>
        /// Waits for the page to report the presentation saved.
        /// </summary>
        public virtual void SubscribeToEditorSaveStates()
        {
            LorvinoDescriptor.LorvinoState.SaveStateStream
                .FirstAsync(saveState => saveState == LorvinoSaveState.Saved)
                .ObserveOn(schedulerHelper.UIScheduler)
                .Subscribe(_ => HandleChangesHaveBeenSaved());
        }

        public virtual void HandleEditorClosing()
        {
        }

        protected virtual void HandleChangesHaveBeenSaved()
        {
            isSaving = false;
            isCloseApproved = true;
            EditorViewModel.TryClose();
        }

        /// <summary>
        /// Tells the user; the editor stays open with its changes, and closing it again tries another save.
        /// </summary>
        protected virtual void HandleSaveFailed()
        {
            isSaving = false;
            ShowSaveFailedAsync().Forget();
        }

        private async Task ShowSaveFailedAsync()
        {
            await dialogDisplayer.ShowMessageBoxAsync(new I18nString("Your changes could not be saved. Try closing the presentation again."), new I18nString("Saving failed"))
                .WithParent(EditorViewModel.WindowId)
                .WithWarningImage();
        }
    }
}
