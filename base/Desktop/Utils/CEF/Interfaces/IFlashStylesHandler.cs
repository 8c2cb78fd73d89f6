using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the styles and the user's own themes to the editor.
    /// </summary>
    [InheritedExport]
    public interface IFlashStylesHandler : IResourceHandler, IDisposable
    {
    }
}
