using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Turns the editor's full-screen and focus requests into window actions.
    /// </summary>
    [InheritedExport]
    public interface IFlashFullScreenHandler : IResourceHandler, IDisposable
    {
    }
}
