using JalleRio.Windows.Core.Interfaces.Localization;

namespace JalleRio.Windows.Core.Utils.Localization
{
    /// <summary>
    /// The helper each localizable view model is made with; the view models need nothing from it yet.
    /// </summary>
    public class LocalizableViewModelHelper : ILocalizableViewModelHelper
    {
    }
}
