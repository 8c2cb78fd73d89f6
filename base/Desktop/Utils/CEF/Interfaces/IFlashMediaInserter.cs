using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Inserts media files into the presentation open in the editor.
    /// </summary>
    [InheritedExport]
    public interface IFlashMediaInserter : IResourceHandler, IDisposable
    {
    }
}
