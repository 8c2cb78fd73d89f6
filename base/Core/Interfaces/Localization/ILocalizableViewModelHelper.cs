using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// Helper handed to localizable view models through their base constructors.
    /// </summary>
    [InheritedExport]
    public interface ILocalizableViewModelHelper
    {
    }
}
