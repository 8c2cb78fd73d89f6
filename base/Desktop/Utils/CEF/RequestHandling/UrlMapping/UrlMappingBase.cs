/*
 * Each mapping pairs a match function, built by one of the Match factories, with a respond
 * function, built by one of the RespondWith factories. A caller first calls Match: null means the
 * request is not taken, and an empty array is a match that captured nothing. The array is then
 * passed back into ProcessRequestAsync together with the response factory, which only the resource
 * responder uses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Ties the requests whose URL matches a rule to the way they are answered. A match yields the
    /// matched values: a regex's capture groups from group 1 on, nothing for the other rules.
    /// </summary>
    public abstract class UrlMappingBase
    {
        private readonly Func<CefRequest, string[]> match;
        /// <summary>
        /// Takes the request, the matched values and the response factory, and produces the
        /// response.
        /// </summary>
        private readonly Func<CefRequest, string[], ICefRequestResponseFactory, Task<CefRequestResponse>> respond;

        protected UrlMappingBase(
            Func<CefRequest, string[]> match,
            Func<CefRequest, string[], ICefRequestResponseFactory, Task<CefRequestResponse>> respond)
        {
            this.match = match;
            this.respond = respond;
        }

        /// <summary>
        /// The matched values, or null when the request does not match.
        /// </summary>
        public string[] Match(CefRequest request)
        {
            // With this guard the factory-built matchers can read request.Url without null checks
            // of their own. A null request or URL never matches.
            return request == null || request.Url == null ? null : this.match(request);
        }

        public Task<CefRequestResponse> ProcessRequestAsync(CefRequest request, string[] matchedValues, ICefRequestResponseFactory cefRequestResponseFactory)
        {
            // A null array becomes an empty one, so responders can read Length safely and
            // RespondWithResource uses the name unformatted.
            return this.respond(request, matchedValues ?? new string[0], cefRequestResponseFactory);
        }

        protected static Func<CefRequest, string[]> MatchExactUrl(string url)
        {
            // The whole URL must be equal, case-sensitive and query string included, so
            // ".../a?x=1" does not match ".../a".
            return request => string.Equals(request.Url, url, StringComparison.Ordinal) ? new string[0] : null;
        }

        protected static Func<CefRequest, string[]> MatchUrlStart(string urlStart)
        {
            return request => request.Url.StartsWith(urlStart, StringComparison.Ordinal) ? new string[0] : null;
        }

        protected static Func<CefRequest, string[]> MatchUrlPart(string urlPart)
        {
            // A case-sensitive substring test that can match anywhere in the URL, including the
            // query string.
            return request => request.Url.IndexOf(urlPart, StringComparison.Ordinal) >= 0 ? new string[0] : null;
        }

        protected static Func<CefRequest, string[]> MatchUrlRegex(string pattern)
        {
            // The regex is built once per mapping, not on each request, so a malformed pattern
            // throws when the mapping is constructed.
            var regex = new Regex(pattern, RegexOptions.CultureInvariant);
            return request =>
            {
                System.Text.RegularExpressions.Match urlMatch = regex.Match(request.Url);
                // Groups[0] is the whole match and is skipped, and a group that did not take part
                // yields an empty string. For example, the pattern "fonts/([^/]+)" on
                // ".../fonts/a.ttf" gives ["a.ttf"].
                return urlMatch.Success
                    ? urlMatch.Groups.Cast<Group>().Skip(1).Select(group => group.Value).ToArray()
                    : null;
            };
        }

        protected static Func<CefRequest, string[]> MatchRequest(Func<CefRequest, bool> isMatch)
        {
            return request => isMatch(request) ? new string[0] : null;
        }

        /// <summary>
        /// Answers with a resource; the matched values fill the {0}, {1} ... of the name.
        /// </summary>
        protected static Func<CefRequest, string[], ICefRequestResponseFactory, Task<CefRequestResponse>> RespondWithResource(
            string resourceName,
            ResourceType resourceType)
        {
            return (request, matchedValues, cefRequestResponseFactory) =>
            {
                // With no values the name is not formatted, so braces in it stay literal. For
                // example, "fonts.{0}" with ["a.ttf"] becomes "fonts.a.ttf", and a placeholder
                // beyond the number of values throws FormatException.
                string name = matchedValues.Length == 0
                    ? resourceName
                    : string.Format(CultureInfo.InvariantCulture, resourceName, matchedValues.Cast<object>().ToArray());
                return Task.FromResult(cefRequestResponseFactory.CreateResourceResponse(name, resourceType));
            };
        }

        protected static Func<CefRequest, string[], ICefRequestResponseFactory, Task<CefRequestResponse>> RespondWithAction(
            Func<CefRequest, string[], CefRequestResponse> action)
        {
            // The action runs synchronously inside this call, and its result is wrapped in a
            // completed task.
            return (request, matchedValues, cefRequestResponseFactory) => Task.FromResult(action(request, matchedValues));
        }

        protected static Func<CefRequest, string[], ICefRequestResponseFactory, Task<CefRequestResponse>> RespondWithTask(
            Func<CefRequest, string[], Task<CefRequestResponse>> task)
        {
            // The task gets the request and the values but not the response factory.
            return (request, matchedValues, cefRequestResponseFactory) => task(request, matchedValues);
        }
    }
}
