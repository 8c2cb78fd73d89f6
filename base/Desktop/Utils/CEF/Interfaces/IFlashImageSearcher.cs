using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's image searches.
    /// </summary>
    [InheritedExport]
    public interface IFlashImageSearcher : IResourceHandler, IDisposable
    {
    }
}
