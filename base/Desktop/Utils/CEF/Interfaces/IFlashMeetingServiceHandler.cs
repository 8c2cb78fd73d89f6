using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's collaboration requests.
    /// </summary>
    [InheritedExport]
    public interface IFlashMeetingServiceHandler : IResourceHandler, IDisposable
    {
    }
}
