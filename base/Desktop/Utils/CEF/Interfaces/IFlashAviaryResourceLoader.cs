using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the image editor's assets and images.
    /// </summary>
    [InheritedExport]
    public interface IFlashAviaryResourceLoader : IResourceHandler, IDisposable
    {
    }
}
