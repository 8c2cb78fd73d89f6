using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Handles the editor's copy and paste of media between presentations.
    /// </summary>
    [InheritedExport]
    public interface IFlashClipboardProcessor : IResourceHandler, IDisposable
    {
    }
}
