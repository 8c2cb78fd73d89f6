using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL contains the text with the task's response.
    /// </summary>
    public class PartialUrlTaskMapping : UrlMappingBase
    {
        public PartialUrlTaskMapping(string urlPart, Func<CefRequest, Task<CefRequestResponse>> task)
            : base(MatchUrlPart(urlPart), RespondWithTask((request, matchedValues) => task(request)))
        {
        }
    }
}
