using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Reads the program's settings files.
    /// </summary>
    [InheritedExport]
    public interface IApplicationSettingsManager
    {
    }
}
