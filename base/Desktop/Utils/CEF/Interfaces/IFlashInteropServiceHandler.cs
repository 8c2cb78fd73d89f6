using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Handles the editor's calls into the program: save as, links, present and share.
    /// </summary>
    [InheritedExport]
    public interface IFlashInteropServiceHandler : IResourceHandler, IDisposable
    {
    }
}
