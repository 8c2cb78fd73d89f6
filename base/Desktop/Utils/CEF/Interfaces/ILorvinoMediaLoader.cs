using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the media of the presentation open in the editor.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoMediaLoader : IResourceHandler, IDisposable
    {
    }
}
