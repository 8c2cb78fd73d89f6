using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Models.Dialog;

namespace JalleRio.Windows.Desktop.ViewModels.Dialogs
{
    /// <summary>
    /// A message box as a common dialog: the title, the message as its text, and the buttons its message box adds.
    /// </summary>
    public class MessageBoxViewModel : CommonDialogViewModel<MessageBoxDialogResult>
    {
        private WindowId parentWindowId = WindowId.MainWindow;

        public MessageBoxViewModel(ILocalizableViewModelHelper localizableViewModelHelper, I18nString message, I18nString title)
            : base(localizableViewModelHelper)
        {
            DialogTitle = title;
            FirstTextLine = message;
        }

        public override WindowId ParentWindowId => this.parentWindowId;

        public void ShowOver(WindowId windowId)
        {
            this.parentWindowId = windowId;
        }

        public override MessageBoxDialogResult CreateNewResult(CommonUserAction dialogResult)
        {
            return new MessageBoxDialogResult { Action = dialogResult };
        }
    }
}
