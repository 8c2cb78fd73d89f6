using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the editor's own assets (scripts, styles, images, modules) in place of the network.
    /// </summary>
    [InheritedExport]
    public interface IFlashStaticResourceLoader : IResourceHandler, IDisposable
    {
    }
}
