/*
 * Decides whether this loader takes a request, and answers it, by walking a list of URL mappings
 * that is built once. The resource handler first calls IsProcessingRequest to pick a loader, then
 * ProcessRequestAsync on the one it picked, so the same search runs twice for each request. The
 * mapping found the first time is not kept: the loader holds no state for a single request, and
 * the clones of a resource handler share one loader.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// A loader whose requests are answered by URL mappings, tried in order: the first that matches
    /// answers.
    /// </summary>
    public abstract class BaseResourceLoaderWithUrlMapping : BaseResourceLoader
    {
        private readonly ICefRequestResponseFactory cefRequestResponseFactory;
        /// <summary>
        /// Lazy&lt;T&gt; built this way uses its default thread-safety mode, so two requests that
        /// arrive together still create a single array.
        /// </summary>
        private readonly Lazy<UrlMappingBase[]> orderedUrlMappings;

        protected BaseResourceLoaderWithUrlMapping(ICefRequestResponseFactory cefRequestResponseFactory)
        {
            this.cefRequestResponseFactory = cefRequestResponseFactory;
            this.orderedUrlMappings = new Lazy<UrlMappingBase[]>(this.CreateOrderedUrlMappings);
        }

        public override bool IsProcessingRequest(CefRequest request)
        {
            string[] matchedValues;
            // Only whether some mapping matched counts here; the matched values are thrown away.
            return this.FindUrlMapping(request, out matchedValues) != null;
        }

        /// <summary>
        /// A request no mapping matches gets a null response.
        /// </summary>
        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            string[] matchedValues;
            UrlMappingBase urlMapping = this.FindUrlMapping(request, out matchedValues);
            if (urlMapping == null)
            {
                return Task.FromResult<CefRequestResponse>(null);
            }

            // The values the match produced go to the mapping, along with the factory it reads
            // resources with.
            return urlMapping.ProcessRequestAsync(request, matchedValues, this.cefRequestResponseFactory);
        }

        /// <summary>
        /// Made once, on the first request.
        /// </summary>
        protected abstract UrlMappingBase[] CreateOrderedUrlMappings();

        private UrlMappingBase FindUrlMapping(CefRequest request, out string[] matchedValues)
        {
            // Order decides: a mapping earlier in the array that matches a URL shadows every later
            // one that would match it too.
            foreach (UrlMappingBase urlMapping in this.orderedUrlMappings.Value)
            {
                matchedValues = urlMapping.Match(request);
                if (matchedValues != null)
                {
                    return urlMapping;
                }
            }

            // The out parameter must be set on every path; null together with a null mapping tells
            // callers nothing matched.
            matchedValues = null;
            return null;
        }
    }
}
