// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System.Threading.Tasks;

namespace Xilium.CefGlue
{
    /// <summary>
    /// A browser's hooks into the requests its pages make.
    /// </summary>
    public abstract class CefRequestHandler
    {
        /// <summary>
        /// The handler that answers the request in place of the network, or null to let it go to the
        /// network.
        /// </summary>
        protected virtual CefResourceHandler GetResourceHandler(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            return null;
        }

        /// <summary>
        /// The engine's side of one request, run in managed code by the stand-in: asks GetResourceHandler
        /// for a handler and loads the request through it (see CefResourceHandler.LoadAsync). A request
        /// left to the network is not loaded, as the stand-in has no network: the result is null and
        /// the response keeps status 0.
        /// </summary>
        public Task<byte[]> LoadResourceAsync(CefBrowser browser, CefFrame frame, CefRequest request, CefResponse response)
        {
            CefResourceHandler resourceHandler = this.GetResourceHandler(browser, frame, request);
            if (resourceHandler == null)
            {
                return Task.FromResult<byte[]>(null);
            }

            return resourceHandler.LoadAsync(request, response);
        }
    }
}
