using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces.Localization;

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
    }
}
