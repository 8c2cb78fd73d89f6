using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL matches the pattern with the task's response; the task gets the capture groups from group 1 on.
    /// </summary>
    public class RegexUrlTaskMapping : UrlMappingBase
    {
        public RegexUrlTaskMapping(string pattern, Func<CefRequest, string[], Task<CefRequestResponse>> task)
            : base(MatchUrlRegex(pattern), RespondWithTask(task))
        {
        }
    }
}
