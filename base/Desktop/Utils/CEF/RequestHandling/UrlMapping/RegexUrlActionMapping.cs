using System;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL matches the pattern with the action's response; the action gets the capture groups from group 1 on.
    /// </summary>
    public class RegexUrlActionMapping : UrlMappingBase
    {
        public RegexUrlActionMapping(string pattern, Func<CefRequest, string[], CefRequestResponse> action)
            : base(MatchUrlRegex(pattern), RespondWithAction(action))
        {
        }
    }
}
