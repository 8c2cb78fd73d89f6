// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System.Collections.Specialized;

namespace Xilium.CefGlue
{
    /// <summary>
    /// A request the page makes: its URL, method, body and headers.
    /// </summary>
    public sealed class CefRequest
    {
        private readonly NameValueCollection headerMap = new NameValueCollection();

        private CefRequest()
        {
            this.Method = "GET";
        }

        public string Url { get; set; }

        public string Method { get; set; }

        /// <summary>
        /// The body; null for a request without one.
        /// </summary>
        public CefPostData PostData { get; set; }

        public static CefRequest Create()
        {
            return new CefRequest();
        }

        /// <summary>
        /// A copy of the headers.
        /// </summary>
        public NameValueCollection GetHeaderMap()
        {
            return new NameValueCollection(this.headerMap);
        }
    }
}
