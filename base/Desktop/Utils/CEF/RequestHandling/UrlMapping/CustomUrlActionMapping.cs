using System;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests the predicate accepts with the action's response.
    /// </summary>
    public class CustomUrlActionMapping : UrlMappingBase
    {
        public CustomUrlActionMapping(Func<CefRequest, bool> isMatch, Func<CefRequest, CefRequestResponse> action)
            : base(MatchRequest(isMatch), RespondWithAction((request, matchedValues) => action(request)))
        {
        }
    }
}
