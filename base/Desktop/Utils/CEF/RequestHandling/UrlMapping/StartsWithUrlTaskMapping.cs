using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL starts with the text with the task's response.
    /// </summary>
    public class StartsWithUrlTaskMapping : UrlMappingBase
    {
        public StartsWithUrlTaskMapping(string urlStart, Func<CefRequest, Task<CefRequestResponse>> task)
            : base(MatchUrlStart(urlStart), RespondWithTask((request, matchedValues) => task(request)))
        {
        }
    }
}
