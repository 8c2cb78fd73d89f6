using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Makes the message boxes the dialog displayer sets up.
    /// </summary>
    [InheritedExport]
    public interface IFluentMessageBoxFactory
    {
        /// <summary>
        /// A message box with the message and title, shown through the dialog displayer when awaited.
        /// </summary>
        IFluentMessageBox Create(IDialogDisplayer dialogDisplayer, ILocalizableViewModelHelper localizableViewModelHelper, I18nString message, I18nString title);
    }
}
