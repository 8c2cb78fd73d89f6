/*
 * A disposable dialog service that extends the platform displayer. It adds dialogs for pez export
 * and import failures and conflicts, for opening a pez file before login, for feedback, for
 * presenting, and for sync conflicts. Most methods are awaitable and return a typed result.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Models.Dialog;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreDialogDisplayer : 
        JalleRio.Windows.Core.Interfaces.Platform.IDialogDisplayer,
        IDisposable
    {
        Task<PezExportFailureDialogResult> ShowPezExportFailureAsync(ExportFileCreationError pezFileCreationError);

        Task<PezImportFailureDialogResult> ShowPezImportFailureAsync(PezFileImportError error);

        Task<PezImportConflictDialogResult> ShowPezImportConflictAsync(Uri thumbnailUri);

        Task<DialogResult> ShowTryingToOpenOrImportPezFileWithoutHavingLoggedIn();

        Task<DialogResult> ShowFeedbackDialogAsync();

        Task<PresentDialogResult> ShowPresentDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// Unlike the main-window variant, this one returns synchronously and is told whether the
        /// dialog came from sharing.
        /// </summary>
        PresentDialogResult ShowPresentDialogInEditor(LorvinoDescriptor lorvinoDescriptor, bool fromShare);

        /// <summary>
        /// showInLorvinoDialog picks where the conflict dialog is hosted. The result carries the
        /// chosen strategy.
        /// </summary>
        Task<CoreConflictResolutionResult> ShowLorvinoSynchronizationConflictAsync(LorvinoDescriptor lorvinoDescriptor, bool showInLorvinoDialog);
    }
}
