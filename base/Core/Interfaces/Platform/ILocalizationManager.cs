using System.ComponentModel.Composition;
using System.Globalization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Knows the culture the user interface is shown in.
    /// </summary>
    [InheritedExport]
    public interface ILocalizationManager
    {
        CultureInfo CurrentUICulture { get; }
    }
}
