using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the request for exactly this URL with the task's response.
    /// </summary>
    public class ExactUrlTaskMapping : UrlMappingBase
    {
        public ExactUrlTaskMapping(string url, Func<CefRequest, Task<CefRequestResponse>> task)
            : base(MatchExactUrl(url), RespondWithTask((request, matchedValues) => task(request)))
        {
        }
    }
}
