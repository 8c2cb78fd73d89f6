using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Reads and stores the editor's user settings.
    /// </summary>
    [InheritedExport]
    public interface IFlashUserSettingsHandler : IResourceHandler, IDisposable
    {
    }
}
