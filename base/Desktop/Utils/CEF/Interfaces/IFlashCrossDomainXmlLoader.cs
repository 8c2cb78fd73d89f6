using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the crossdomain.xml policy requests of the editor.
    /// </summary>
    [InheritedExport]
    public interface IFlashCrossDomainXmlLoader : IResourceHandler, IDisposable
    {
    }
}
