using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Shows the program's dialogs and message boxes.
    /// </summary>
    [InheritedExport]
    public interface IDialogDisplayer
    {
        /// <summary>
        /// Sets up a message box; it shows when the returned box is awaited.
        /// </summary>
        IFluentMessageBox ShowMessageBoxAsync(I18nString message, I18nString title);

        /// <summary>
        /// Shows the dialog in the main window until it closes, and gives what it ended with.
        /// </summary>
        Task<TResult> DisplayDialogAsync<TResult>(IDialogViewModelBaseWithResult<TResult> dialogViewModel) where TResult : DialogResult;

        /// <summary>
        /// Tells over the presentation's window that a file needing online conversion cannot be inserted offline.
        /// </summary>
        void ShowInsertMediaWithConversionOfflineErrorMessage(Lid lid);

        Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        /// <summary>
        /// Blocks until the share dialog over the presentation's editor closes.
        /// </summary>
        ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection section);

        Task<ShareDialogResult> ShowShareDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection section);
    }
}
