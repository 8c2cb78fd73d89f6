/*
 * Each public method maps to one opening mode and goes through Open. Open asks the view manager
 * for an editor window on the UI thread and, when one is given, starts the editor state machine on
 * it.
 */
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Opens presentations in editor windows through the view manager, and runs a new editor through
    /// the editor state machine.
    /// </summary>
    public class LorvinoOpener : ILorvinoOpener
    {
        private readonly IViewManager viewManager;
        private readonly IEditorStateMachine editorStateMachine;

        public LorvinoOpener(IViewManager viewManager, IEditorStateMachine editorStateMachine)
        {
            this.viewManager = viewManager;
            this.editorStateMachine = editorStateMachine;
        }

        public void OpenLorvinoCard(ILorvinoCardViewModel lorvinoCard)
        {
            Open(lorvinoCard.LorvinoDescriptor, LorvinoOpeningMode.Edit);
        }

        public void OpenLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            Open(lorvinoDescriptor, LorvinoOpeningMode.Edit);
        }

        public void StartRemotePresentation(LorvinoDescriptor lorvinoDescriptor)
        {
            Open(lorvinoDescriptor, LorvinoOpeningMode.RemotePresentation);
        }

        public void JoinRemotePresentation(LorvinoDescriptor lorvinoDescriptor)
        {
            Open(lorvinoDescriptor, LorvinoOpeningMode.JoinRemotePresentation);
        }

        /// <summary>
        /// From any thread: the window opens on the UI thread.
        /// </summary>
        protected virtual void Open(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode)
        {
            // Caliburn runs this directly when the caller is already on the UI thread, and
            // otherwise hands it to the UI thread's dispatcher.
            Execute.OnUIThread(() =>
            {
                ICefEditorViewModel editorViewModel = this.viewManager.OpenLorvinoEditor(lorvinoDescriptor, openingMode);
                // Null means no editor was opened, and the state machine is not started.
                if (editorViewModel != null)
                {
                    // The opening task is not awaited, so this returns before the presentation has
                    // finished opening.
                    this.editorStateMachine.OpenLorvinoAsync(editorViewModel).Forget();
                }
            });
        }
    }
}
