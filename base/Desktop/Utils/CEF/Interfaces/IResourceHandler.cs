using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// A loader that answers some of the requests the hosted editor page makes.
    /// </summary>
    [InheritedExport]
    public interface IResourceHandler
    {
        bool IsProcessingRequest(CefRequest request);

        /// <summary>
        /// The answer to a request IsProcessingRequest accepted; a null response is answered as not found.
        /// </summary>
        Task<CefRequestResponse> ProcessRequestAsync(CefRequest request);

        /// <summary>
        /// Whether the URL may be loaded from the network rather than answered locally.
        /// </summary>
        bool IsUrlValidForOnlineOperation(string url);

        /// <summary>
        /// The presentation open in the editor; null when the editor closes.
        /// </summary>
        void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);
    }
}
