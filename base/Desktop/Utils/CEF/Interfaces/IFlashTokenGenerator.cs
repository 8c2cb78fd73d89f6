using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's requests for service tokens.
    /// </summary>
    [InheritedExport]
    public interface IFlashTokenGenerator : IResourceHandler, IDisposable
    {
    }
}
