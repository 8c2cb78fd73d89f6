/*
 * Pairs a new message box view model, built from the message and title, with the given dialog
 * displayer in a fresh builder for each call.
 */
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.ViewModels.Dialogs;

namespace JalleRio.Windows.Desktop.Dialogs.Components
{
    public class FluentMessageBoxFactory : IFluentMessageBoxFactory
    {
        public IFluentMessageBox Create(IDialogDisplayer dialogDisplayer, ILocalizableViewModelHelper localizableViewModelHelper, I18nString message, I18nString title)
        {
            return new FluentMessageBox(dialogDisplayer, new MessageBoxViewModel(localizableViewModelHelper, message, title));
        }
    }
}
