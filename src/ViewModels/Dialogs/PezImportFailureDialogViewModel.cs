/*
 * Sets up the dialog shown when an import fails, choosing its texts and buttons from the import
 * error it is given. The constructor stores the error, sets the warning icon, then fills the texts
 * and the buttons. The missing-asset error gets its own title, a single text line and two buttons;
 * every other error gets a generic two-line description and a lone OK button. CreateNewResult
 * reduces the pressed button to either importing without local files or cancelling.
 */
using System;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Desktop.Models;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class PezImportFailureDialogViewModel : CommonDialogViewModel<PezImportFailureDialogResult>
    {
        private readonly I18n i18n;

        public PezImportFailureDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n, PezFileImportError pezFileImportError) : base(localizableViewModelHelper)
        {
            this.i18n = i18n;
            // Must be assigned before the two setup calls below, which both switch on it.
            PezFileImportError = pezFileImportError;

            LargeImage = CommonResources.DialogImportWarningIcon;
            IsLargeImageShaded = false;
            IsDefaultButtonAvailable = true;

            SetErrorTextsForImportLorvinoFailedDialog();
            SetButtonsForImportLorvinoFailedDialog();
        }

        public PezFileImportError PezFileImportError { get; private set; }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        private void SetErrorTextsForImportLorvinoFailedDialog()
        {
            // For example, AssetNotFoundInRepo sets the asset title and message with no second
            // line; any other value sets the generic failure title and both description lines.
            switch (PezFileImportError) {
                case PezFileImportError.AssetNotFoundInRepo:
                    DialogTitle = i18n.PezImportAssetNotFoundInRepoErrorTitle;
                    FirstTextLine = i18n.PezImportAssetNotFoundInRepoErrorMessage;
                    SecondTextLine = null;
                    break;
                default:
                    DialogTitle = i18n.ImportFailureTitle;
                    FirstTextLine = i18n.ImportFailureDescriptionLine1;
                    SecondTextLine = i18n.ImportFailureDescriptionLine2;
                    break;
            }
        }

        private void SetButtonsForImportLorvinoFailedDialog()
        {
            // In the missing-asset case the fallback button is labelled with the cancel text,
            // which is why CreateNewResult treats it the same as Cancel.
            switch (PezFileImportError) {
                case PezFileImportError.AssetNotFoundInRepo:
                    IsFallbackButtonAvailable = true;
                    DefaultButtonText = i18n.ImportLorvinoFailedDialogImportAnywayButton;
                    FallbackButtonText = i18n.CancelButton;
                    break;
                default:
                    IsFallbackButtonAvailable = false;
                    DefaultButtonText = i18n.OK;
                    break;
            }
        }

        public override PezImportFailureDialogResult CreateNewResult(CommonUserAction dialogResult)
        {
            PezImportFailureAction action;

            // The default button yields ImportWithoutLocalFiles whatever error is shown; the
            // fallback button and Cancel both yield Cancel.
            switch (dialogResult) {
                case CommonUserAction.DefaultButton:
                    action = PezImportFailureAction.ImportWithoutLocalFiles;
                    break;
                case CommonUserAction.FallbackButton:
                case CommonUserAction.Cancel:
                    action = PezImportFailureAction.Cancel;
                    break;
                default:
                    throw new NotImplementedException($"CommonDialogResult.{dialogResult} is not handled properly in {GetType()}");
            }

            return new PezImportFailureDialogResult { SelectedAction = action };
        }
    }
}
