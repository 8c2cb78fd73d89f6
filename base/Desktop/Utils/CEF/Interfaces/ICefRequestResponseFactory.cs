using System.ComponentModel.Composition;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Makes the responses of the resource URL mappings.
    /// </summary>
    [InheritedExport]
    public interface ICefRequestResponseFactory
    {
        /// <summary>
        /// The content of the named resource; null when there is no such resource.
        /// </summary>
        CefRequestResponse CreateResourceResponse(string resourceName, ResourceType resourceType);
    }
}
