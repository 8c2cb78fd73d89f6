/*
 * Opens a presentation's share dialog where the user will see it and passes the result on. The
 * base checks whether that presentation's editor is open and shows the dialog over the editor if
 * so, otherwise over the main window. The chosen action, with whether the editor was used, then
 * goes to the product's EvaluateShareResultAsync. Products also supply the simpler share entry
 * points.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Base.Utils.Lorvino
{
    /// <summary>
    /// Opens the share dialog of a presentation, over its editor when that is open, and acts on the result.
    /// </summary>
    public abstract class LorvinoShareFunctionalityBase : LoggingFunctionalityBase, ILorvinoShareFunctionality
    {
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly ILorvinoWindowManager lorvinoWindowManager;

        protected LorvinoShareFunctionalityBase(IStructuredLogging structuredLogging, IDialogDisplayer dialogDisplayer, ILorvinoWindowManager lorvinoWindowManager)
            : base(structuredLogging)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.lorvinoWindowManager = lorvinoWindowManager;
        }

        /// <summary>
        /// Sharing is offered unless a product overrides this.
        /// </summary>
        public virtual bool IsAvailable => true;

        public abstract Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);

        public abstract void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection);

        public abstract Task EvaluateShareResultAsync(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action, bool showedInEditor);

        public async Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section)
        {
            // Checked once, so the dialog and the evaluation both use the same answer even if the
            // editor closes meanwhile.
            bool inEditor = IsEditorOpen(lorvinoDescriptor);
            var result = inEditor
                ? await this.dialogDisplayer.ShowShareDialogInEditorAsync(lorvinoDescriptor, section)
                : await this.dialogDisplayer.ShowShareDialogInMainWindowAsync(lorvinoDescriptor, section);
            // Only the user's action is passed on; the rest of the dialog result is dropped.
            await EvaluateShareResultAsync(lorvinoDescriptor, result.Action, inEditor);
        }

        /// <summary>
        /// The window manager also tracks the open editors.
        /// </summary>
        private bool IsEditorOpen(LorvinoDescriptor lorvinoDescriptor)
        {
            // False when the window manager does not also monitor child windows, so the dialog
            // then opens over the main window.
            return this.lorvinoWindowManager is IChildWindowStatusMonitor childWindows && childWindows.IsEditorOpened(lorvinoDescriptor.Lid);
        }
    }
}
