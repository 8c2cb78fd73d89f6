using System.Net;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// How a response is sent: its status, its MIME type (taken from the URL when not set) and whether
    /// the engine is told through the callback once it is ready.
    /// </summary>
    public class CefRequestResponseDetails
    {
        public CefRequestResponseDetails()
        {
            this.StatusCode = HttpStatusCode.OK;
            this.ContinueWithCallback = true;
        }

        public HttpStatusCode StatusCode { get; set; }

        public string MimeType { get; set; }

        /// <summary>
        /// False for a response that is ready when the loader returns: the request is then ended with
        /// it straight away instead of through the callback later.
        /// </summary>
        public bool ContinueWithCallback { get; set; }
    }
}
