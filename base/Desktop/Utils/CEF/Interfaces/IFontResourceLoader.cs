using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the fonts the editor uses.
    /// </summary>
    [InheritedExport]
    public interface IFontResourceLoader : IResourceHandler, IDisposable
    {
    }
}
