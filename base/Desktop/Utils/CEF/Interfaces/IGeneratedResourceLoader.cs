using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the resources the program generates for the editor.
    /// </summary>
    [InheritedExport]
    public interface IGeneratedResourceLoader : IResourceHandler, IDisposable
    {
    }
}
