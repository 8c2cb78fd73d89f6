/*
 * Shows an import prompt that displays the given thumbnail and offers two choices. All texts and
 * both buttons are fixed in the constructor from the localized strings. CreateNewResult maps the
 * default button to Open, the fallback button to Import and cancelling to Cancel, and throws for
 * any other action.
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
    public class PezImportConflictDialogViewModel : CommonDialogViewModel<PezImportConflictDialogResult>
    {
        public PezImportConflictDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, I18n i18n, Uri thumbnailUri) : base(localizableViewModelHelper)
        {
            ThumbnailUri = thumbnailUri;
            // The thumbnail is both exposed through ThumbnailUri and used as the dialog's large
            // image, in place of an icon resource.
            LargeImage = ThumbnailUri;
            IsLargeImageShaded = false;

            DialogTitle = i18n.ImportConflictDialogTitle;
            FirstTextLine = i18n.ImportConflictDialogTextFirstLine;
            SecondTextLine = i18n.ImportConflictDialogTextSecondLine;

            IsDefaultButtonAvailable = true;
            DefaultButtonText = i18n.ImportConflictDialogOpenButton;
            IsFallbackButtonAvailable = true;
            FallbackButtonText = i18n.ImportConflictDialogImportButton;
        }

        public Uri ThumbnailUri { get; private set; }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        public override PezImportConflictDialogResult CreateNewResult(CommonUserAction dialogResult)
        {
            PezImportConflictAction action;

            switch (dialogResult) {
                case CommonUserAction.DefaultButton:
                    action = PezImportConflictAction.Open;
                    break;
                case CommonUserAction.FallbackButton:
                    action = PezImportConflictAction.Import;
                    break;
                case CommonUserAction.Cancel:
                    action = PezImportConflictAction.Cancel;
                    break;
                default:
                    // Reached only by a user action outside the three handled ones; it throws
                    // instead of guessing an action.
                    throw new NotImplementedException($"CommonDialogResult.{dialogResult} is not handled properly in {GetType()}");
            }

            return new PezImportConflictDialogResult { SelectedAction = action };
        }
    }
}
