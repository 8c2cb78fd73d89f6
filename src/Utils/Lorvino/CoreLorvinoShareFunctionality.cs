/*
 * Runs the share flow and reacts to what the user picks in the share dialog. Moving an item to
 * trash removes its descriptor from the list view model and lowers both synced counts. A public
 * share leads to the present dialog, and choosing Edit there reopens sharing at the ShareMore
 * section. The main-window path is async and the editor path is synchronous, and each path
 * re-enters its own share method. Sharing is offered only while uploads are not blocked.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Base.Utils.Lorvino;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Utils.Lorvino
{
    /// <summary>
    /// Exported under a string contract name, so importers must ask for
    /// "ILorvinoShareFunctionality" by that exact name rather than by type.
    /// </summary>
    [Export("ILorvinoShareFunctionality")]
    public class CoreLorvinoShareFunctionality : LorvinoShareFunctionalityBase
    {
        private readonly ICoreDialogDisplayer dialogDisplayer;
        private readonly ILorvinoListViewModel lorvinoListViewModel;
        private readonly IProductCapabilities productCapabilities;
        private readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;

        public CoreLorvinoShareFunctionality(IStructuredLogging structuredLogging,
            ICoreDialogDisplayer dialogDisplayer,
            ILorvinoListViewModel lorvinoListViewModel,
            IProductCapabilities productCapabilities,
            ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer,
            ILorvinoWindowManager lorvinoWindowManager
            )
            : base(structuredLogging, dialogDisplayer, lorvinoWindowManager)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.lorvinoListViewModel = lorvinoListViewModel;
            this.productCapabilities = productCapabilities;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
        }

        public override bool IsAvailable
        {
            // Availability follows product capabilities alone; nothing about the item itself is
            // checked.
            get { return !productCapabilities.IsUploadBlocked; }
        }

        public override async Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // A plain share always opens at the Share section; only the Edit choice in the present
            // dialog reopens at ShareMore.
            await ShareLorvinoAsync(lorvinoDescriptor, ShareSection.Share);
        }

        public override void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection)
        {
            // The editor dialog is shown synchronously, and its Action goes straight to the
            // editor-side evaluation.
            var shareDialogResult = dialogDisplayer.ShowShareDialogInEditor(lorvinoDescriptor, initialShareSection);
            EvaluateShareResultInEditor(lorvinoDescriptor, shareDialogResult.Action);
        }

        public override async Task EvaluateShareResultAsync(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action, bool showedInEditor)
        {
            // In the editor path only SharePublic is evaluated, so a trash action there does not
            // reach this removal.
            if (action == ShareDialogUserAction.MovedToTrash)
            {
                lorvinoListViewModel.RemoveLorvinoDescriptor(lorvinoDescriptor);
                // Each trash action lowers both counters by exactly one, with no lower bound
                // applied here.
                syncedLorvinoCountDisplayer.SharedSyncedLorvinoCount--;
                syncedLorvinoCountDisplayer.SyncedLorvinoCount--;
            }
            else if (action == ShareDialogUserAction.SharePublic && !showedInEditor)
            {
                // Outside the editor, a public share is followed by the present dialog in the main
                // window. Choosing Edit re-enters the async share flow, and this can repeat as
                // often as the user keeps picking Edit.
                var result = await dialogDisplayer.ShowPresentDialogInMainWindowAsync(lorvinoDescriptor);
                if (result.Action == PresentDialogUserAction.Edit)
                {
                    await ShareLorvinoAsync(lorvinoDescriptor, ShareSection.ShareMore);
                }
            }
            else if (action == ShareDialogUserAction.SharePublic && showedInEditor)
            {
                // When shown in the editor, the synchronous editor-side evaluation is used
                // instead; any other action falls through and does nothing.
                EvaluateShareResultInEditor(lorvinoDescriptor, action);
            }
        }

        /// <summary>
        /// Only SharePublic leads anywhere: the editor present dialog opens with fromShare set, and
        /// Edit calls ShareLorvinoInEditor, which calls back here. The two methods alternate until
        /// the user stops choosing Edit. The result is always 0.
        /// </summary>
        public virtual int EvaluateShareResultInEditor(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action)
        {
            if (action == ShareDialogUserAction.SharePublic)
            {
                var presentDialogResultInEditor = dialogDisplayer.ShowPresentDialogInEditor(lorvinoDescriptor, fromShare: true);
                if (presentDialogResultInEditor.Action == PresentDialogUserAction.Edit)
                {
                    ShareLorvinoInEditor(lorvinoDescriptor, ShareSection.ShareMore);
                }
            }

            return 0;
        }
    }
}
