using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Stores what the editor saves: the presentation, its previews and its title.
    /// </summary>
    [InheritedExport]
    public interface IFlashLorvinoSaver : IResourceHandler, IDisposable
    {
    }
}
