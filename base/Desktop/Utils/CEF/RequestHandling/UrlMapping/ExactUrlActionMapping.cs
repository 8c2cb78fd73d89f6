using System;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the request for exactly this URL with the action's response.
    /// </summary>
    public class ExactUrlActionMapping : UrlMappingBase
    {
        public ExactUrlActionMapping(string url, Func<CefRequest, CefRequestResponse> action)
            : base(MatchExactUrl(url), RespondWithAction((request, matchedValues) => action(request)))
        {
        }
    }
}
