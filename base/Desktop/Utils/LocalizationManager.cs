using System.ComponentModel.Composition;
using System.Globalization;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The user interface is shown in the culture of the user's system.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LocalizationManager : ILocalizationManager
    {
        public CultureInfo CurrentUICulture => CultureInfo.CurrentUICulture;
    }
}
