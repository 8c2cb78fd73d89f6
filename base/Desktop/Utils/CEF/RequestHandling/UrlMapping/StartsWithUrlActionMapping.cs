using System;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL starts with the text with the action's response.
    /// </summary>
    public class StartsWithUrlActionMapping : UrlMappingBase
    {
        public StartsWithUrlActionMapping(string urlStart, Func<CefRequest, CefRequestResponse> action)
            : base(MatchUrlStart(urlStart), RespondWithAction((request, matchedValues) => action(request)))
        {
        }
    }
}
