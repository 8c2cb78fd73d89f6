using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Reads the program's settings files.
    /// </summary>
    [InheritedExport]
    public interface IApplicationSettingsManager
    {
        ApplicationGeneralSettings ApplicationGeneralSettings { get; }
    }
}
