/*
 * Closes the editor once its pending save has settled. SubscribeToEditorSaveStates watches the
 * descriptor's save-state stream for a Saved state within a time limit that depends on co-editing.
 * Either outcome ends in HandleChangesHaveBeenSaved or HandleSaveFailed on the UI scheduler.
 * Saving and closing are requested by sending JavaScript calls through the editor view model.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Timers;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Logging.Models;
using JalleRio.Windows.Common.Utils.Rx;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;

namespace Lorvino.Desktop.Utils
{
    public class CoreEditorClosingHandler : EditorClosingHandler<ICoreEditorViewModel>
    {
        private readonly ISchedulerHelper schedulerHelper;
        public static readonly TimeSpan TimeToWaitForCoeditSaving = TimeSpan.FromSeconds(20);
        public static readonly TimeSpan TimeToWaitForNormalSaving = TimeSpan.FromSeconds(15);

        public CoreEditorClosingHandler(IStructuredLogging structuredLogging, IDialogDisplayer dialogDisplayer, ISchedulerHelper schedulerHelper) : base(structuredLogging, dialogDisplayer, schedulerHelper)
        {
            this.schedulerHelper = schedulerHelper;
        }

        /// <summary>
        /// For example, a co-edited item gets 20 seconds to report Saved, and any other item gets
        /// 15.
        /// </summary>
        public TimeSpan TimeToWaitForSaving => this.LorvinoDescriptor.LorvinoState.IsCoeditEnabled ? TimeToWaitForCoeditSaving : TimeToWaitForNormalSaving;

        /// <summary>
        /// A save counts as needed when either the state flag or the collaboration-command flag is
        /// set.
        /// </summary>
        public override Boolean SaveNeeded => this.LorvinoDescriptor.LorvinoState.IsSaveNeeded || this.LorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand;

        public virtual void TriggerEditorClose()
        {
            // The collaboration flag is cleared first, so once closing starts SaveNeeded is no
            // longer true because of that flag.
            this.LorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand = false;

            this.EditorViewModel.OnNext(new JavascriptCall
            {
                Code = "document['main'].closeEditor();"
            });
        }

        public override void SubscribeToEditorSaveStates()
        {
            this.LorvinoDescriptor.LorvinoState.SaveStateStream
                .TakeFirstWithTimeout(saveState => saveState == LorvinoSaveState.Saved, this.TimeToWaitForSaving, this.schedulerHelper.TimerScheduler)
                .ObserveOn(this.schedulerHelper.UIScheduler)
                .Catch<LorvinoSaveState, TimeoutException>(_ =>
                {
                    if (this.HasUnsavedChanges)
                    {
                        this.HandleSaveFailed();
                    }
                    else
                    {
                        this.HandleChangesHaveBeenSaved();
                    }
                    return Observable.Empty<LorvinoSaveState>();
                })
                .Subscribe(_ => this.HandleChangesHaveBeenSaved());
        }

        protected override void HandleChangesHaveBeenSaved()
        {
            base.HandleChangesHaveBeenSaved();
            // Every saved outcome, including a timeout with nothing unsaved, ends here in a close
            // request after the base handling.
            this.TriggerEditorClose();
        }

        public override void TriggerEditorSave()
        {
            this.EditorViewModel.OnNext(new JavascriptCall
            {
                Code = "document['main'].save();"
            });
        }

        public override void HandleEditorClosing()
        {
        }
    }
}
