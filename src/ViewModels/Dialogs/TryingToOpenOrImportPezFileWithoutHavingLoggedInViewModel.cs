/*
 * Shows a warning dialog with a fixed title, one line of text and a single OK button, all set in
 * the constructor from localized strings. Whatever the user does, CreateNewResult returns an empty
 * result.
 */
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModel : CommonDialogViewModel<DialogResult>
    {
        public TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModel(ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n) : base(localizableViewModelHelper)
        {
            LargeImage = CommonResources.DialogWarningIcon;
            IsLargeImageShaded = false;

            DialogTitle = i18n.TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelTitle;
            FirstTextLine = i18n.TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModelDescriptionLine1;
            SecondTextLine = null;

            IsDefaultButtonAvailable = true;
            DefaultButtonText = i18n.OK;
            IsFallbackButtonAvailable = false;
        }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        /// <summary>
        /// Returns the same empty result for every action, including cancel, so callers learn only
        /// that the dialog closed.
        /// </summary>
        public override DialogResult CreateNewResult(CommonUserAction result)
        {
            return new DialogResult();
        }
    }
}
