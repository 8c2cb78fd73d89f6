// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System.Collections.Specialized;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The status line and headers of the answer to a request.
    /// </summary>
    public sealed class CefResponse
    {
        private NameValueCollection headerMap = new NameValueCollection();

        private CefResponse()
        {
        }

        /// <summary>
        /// The HTTP status code; 0 until a handler sets one.
        /// </summary>
        public int Status { get; set; }

        public string StatusText { get; set; }

        public string MimeType { get; set; }

        public static CefResponse Create()
        {
            return new CefResponse();
        }

        public void SetHeaderMap(NameValueCollection headerMap)
        {
            this.headerMap = headerMap == null ? new NameValueCollection() : new NameValueCollection(headerMap);
        }
    }
}
