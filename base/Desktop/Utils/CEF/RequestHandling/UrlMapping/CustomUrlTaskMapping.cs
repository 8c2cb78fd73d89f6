using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests the predicate accepts with the task's response.
    /// </summary>
    public class CustomUrlTaskMapping : UrlMappingBase
    {
        public CustomUrlTaskMapping(Func<CefRequest, bool> isMatch, Func<CefRequest, Task<CefRequestResponse>> task)
            : base(MatchRequest(isMatch), RespondWithTask((request, matchedValues) => task(request)))
        {
        }
    }
}
