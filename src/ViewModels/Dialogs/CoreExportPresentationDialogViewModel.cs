/*
 * Export dialog view model that passes localization to its base class and exposes the presentation
 * title given at construction as a fixed, read-only LorvinoTitle override.
 */
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Desktop.ViewModels.Dialogs
{
    public class CoreExportPresentationDialogViewModel : ExportPresentationDialogViewModel
    {
        public CoreExportPresentationDialogViewModel(ILocalizableViewModelHelper localizableViewModelHelper, string lorvinoTitle)
            : base(localizableViewModelHelper)
        {
            LorvinoTitle = lorvinoTitle;
        }

        public override string LorvinoTitle { get; }
    }
}
