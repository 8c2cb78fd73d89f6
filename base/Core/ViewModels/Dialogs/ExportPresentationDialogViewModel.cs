using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// Asks over the main window whether to export the presentation with the title.
    /// </summary>
    public abstract class ExportPresentationDialogViewModel : DialogViewModelBase<ExportPresentationDialogResult, CommonUserAction>
    {
        protected ExportPresentationDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper)
            : base(localizableViewModelHelper)
        {
        }

        public abstract string LorvinoTitle { get; }

        /// <summary>
        /// The title as the dialog's view shows it.
        /// </summary>
        public string TitleTextBlock => LorvinoTitle;

        public override WindowId ParentWindowId => WindowId.MainWindow;

        public override ExportPresentationDialogResult CreateNewResult(CommonUserAction userAction)
        {
            return new ExportPresentationDialogResult { Action = userAction };
        }

        /// <summary>
        /// Confirms the export.
        /// </summary>
        public void DefaultButton()
        {
            DialogResult = CommonUserAction.DefaultButton;
        }

        public void CancelButton()
        {
            DialogResult = CommonUserAction.Cancel;
        }
    }
}
