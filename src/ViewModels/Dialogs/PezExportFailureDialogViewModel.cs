/*
 * Sets up the dialog shown when an export fails, choosing its title, text and buttons from the
 * export error it is given. The constructor stores the error first, sets the warning icon, and
 * then fills the texts and the buttons from that error. When the dialog closes, CreateNewResult
 * turns the button the user pressed into an export follow-up action for the caller. Only the
 * missing-asset error offers a second, fallback choice; every other error shows a single default
 * button.
 */
using System;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class PezExportFailureDialogViewModel : CommonDialogViewModel<PezExportFailureDialogResult>
    {
        private readonly I18n i18n;

        /// <summary>
        /// PezFileCreationError is assigned before the two setup calls below because both of them
        /// switch on it.
        /// </summary>
        public PezExportFailureDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n, ExportFileCreationError pezFileCreationError) : base(localizableViewModelHelper)
        {
            this.i18n = i18n;
            PezFileCreationError = pezFileCreationError;

            LargeImage = CommonResources.DialogExportWarningIcon;
            IsLargeImageShaded = false;
            IsDefaultButtonAvailable = true;

            SetErrorTextsForExportingLorvinoFailedDialog();
            SetButtonsForExportingLorvinoFailedDialog();
        }

        public ExportFileCreationError PezFileCreationError { get; private set; }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        private void SetErrorTextsForExportingLorvinoFailedDialog()
        {
            // Any value other than the three named errors falls to the generic unknown-error title
            // and message.
            switch (PezFileCreationError) {
                case ExportFileCreationError.NoPermissionToWriteFile:
                    DialogTitle = i18n.PezExportChooseAnotherErrorTitle;
                    FirstTextLine = i18n.PezExportNoPermissionToWriteFileErrorMessage;
                    break;
                case ExportFileCreationError.NoAvailableStorageSpace:
                    DialogTitle = i18n.PezExportNotEnoughDiskSpaceErrorTitle;
                    FirstTextLine = i18n.PezExportNotEnoughDiskSpaceErrorMessage;
                    break;
                case ExportFileCreationError.AssetNotFoundInRepo:
                    DialogTitle = i18n.PezExportAssetNotFoundInRepoErrorTitle;
                    FirstTextLine = i18n.PezExportAssetNotFoundInRepoErrorMessage;
                    break;
                default:
                    DialogTitle = i18n.PezExportUnknownErrorTitle;
                    FirstTextLine = i18n.PezExportUnkownErrorMessage;
                    break;
            }

            // Cleared for every error kind, so this dialog always shows a single line of text.
            SecondTextLine = null;
        }

        private void SetButtonsForExportingLorvinoFailedDialog()
        {
            IsDefaultButtonAvailable = true;
            // Only the missing-asset error shows two buttons: default maps to ExportLocal and
            // fallback to ExportWithoutLocalFiles in CreateNewResult. Every other error hides the
            // fallback button and leaves its text unset.
            if (PezFileCreationError == ExportFileCreationError.AssetNotFoundInRepo) {
                DefaultButtonText = i18n.ExportingLorvinoFailedDialogExportAnywayButton;
                FallbackButtonText = i18n.ExportingLorvinoFailedDialogEditButton;
                IsFallbackButtonAvailable = true;
            }
            else {
                DefaultButtonText = i18n.ExportingLorvinoFailedDialogDefaultButton;
                IsFallbackButtonAvailable = false;
            }
        }

        /// <summary>
        /// Maps the pressed button to an action: for example, the fallback button in the
        /// missing-asset dialog yields ExportWithoutLocalFiles, and the default button yields
        /// ExportLocal whichever error was shown.
        /// </summary>
        public override PezExportFailureDialogResult CreateNewResult(CommonUserAction dialogResult)
        {
            PezExportFailureAction action;

            switch (dialogResult) {
                case CommonUserAction.DefaultButton:
                    action = PezExportFailureAction.ExportLocal;
                    break;
                case CommonUserAction.FallbackButton:
                    action = PezExportFailureAction.ExportWithoutLocalFiles;
                    break;
                case CommonUserAction.Cancel:
                    action = PezExportFailureAction.Cancel;
                    break;
                default:
                    // Any other user action throws, so a new CommonUserAction member needs its own
                    // case here.
                    throw new NotImplementedException($"CommonDialogResult.{dialogResult} is not handled properly in {GetType()}");
            }

            return new PezExportFailureDialogResult { SelectedAction = action };
        }
    }
}
