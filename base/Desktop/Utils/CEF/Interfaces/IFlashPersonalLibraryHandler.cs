using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Serves the user's personal library of objects and frame recommendations.
    /// </summary>
    [InheritedExport]
    public interface IFlashPersonalLibraryHandler : IResourceHandler, IDisposable
    {
    }
}
