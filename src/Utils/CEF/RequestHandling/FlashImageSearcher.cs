/*
 * Answers the editor's image searches through the image search service and keeps every thumbnail
 * URL found in a successful result. IsUrlValidForOnlineOperation then admits exactly those URLs,
 * so a thumbnail passes only after some search has returned it. A failed search yields an empty
 * result in that provider's own response shape. A successful result is forwarded as the service's
 * raw text.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

#endregion

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashImageSearcher : BaseResourceLoaderWithUrlMapping, IFlashImageSearcher
    {
        #region Instance Fileds

        private readonly IImageSearchService imageSearchService;
        private readonly IStructuredLogging structuredLogging;

        /// <summary>
        /// Grows for the handler's lifetime, since nothing here removes entries; duplicates
        /// collapse, and lookups are exact and case-sensitive.
        /// </summary>
        private readonly HashSet<string> thumbnails;

        #endregion

        #region Constructors

        public FlashImageSearcher(ICefRequestResponseFactory cefRequestResponseFactory, 
            IImageSearchService imageSearchService, IStructuredLogging structuredLogging) : base(cefRequestResponseFactory)
        {
            this.imageSearchService = imageSearchService;
            this.structuredLogging = structuredLogging;
            thumbnails = new HashSet<string>();
        }

        #endregion

        #region Public methods

        public override bool IsUrlValidForOnlineOperation(string url)
        {
            return thumbnails.Contains(url);
        }

        #endregion

        #region Private and protected methods

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            // Google and Flickr URLs match by prefix so their query strings pass, the two Lorvino
            // search endpoints need the exact URL, and the Bing route matches any URL containing
            // that path.
            return new UrlMappingBase[]
            {
                new StartsWithUrlTaskMapping("http://ajax.googleapis.com/ajax/services/search/images", GoogleSearchAsync),
                new ExactUrlTaskMapping("https://search.lorvino.com/image/", ImageSearchAsync),
                new ExactUrlActionMapping("https://search.lorvino.com/imgrec/", ImageRecommendationSearch),
                new StartsWithUrlTaskMapping("https://api.flickr.com/services/rest", FlickrSearchAsync),
                new PartialUrlTaskMapping("//lorvino.com/api/v1/coreeditorservice/query-bing", BingSearchAsync),
            };
        }

        private CefRequestResponse ImageRecommendationSearch(CefRequest request)
        {
            // Recommendations are never fetched; the page always gets an empty JSON answer.
            return GetEmptyJsonResponse();
        }

        private async Task<CefRequestResponse> ImageSearchAsync(CefRequest request)
        {
            var content = GetPostDataContent(request.PostData);
            // Without a POST body the service is not called.
            if (content == null)
            {
                return GetEmptyJsonResponse();
            }

            var serviceResult = await imageSearchService.LorvinoSearch(content);
            if (!serviceResult.IsValidResult())
            {
                return GetEmptyJsonResponse();
            }
            foreach (var item in serviceResult.Content.Items.Values)
            {
                thumbnails.Add(item.ThumbnailUrl);
            }
            return serviceResult.ContentAsString.ToResponse();
        }

        private async Task<CefRequestResponse> GoogleSearchAsync(CefRequest request)
        {
            var url = request.Url;

            var serviceResult = await imageSearchService.GoogleSearch(url);
            if (!serviceResult.IsValidResult())
            {
                return GetEmptyGoogleSearchResult();
            }

            foreach (var item in serviceResult.Content.ImageSearchResult.Items)
            {
                // Google results carry escaped thumbnail URLs; unescaping stores the plain form,
                // so %3D becomes =.
                thumbnails.Add(Uri.UnescapeDataString(item.EscapedThumbnailUrl));
            }
            return serviceResult.ContentAsString.ToResponse();
        }
        
        private CefRequestResponse GetEmptyGoogleSearchResult()
        {
            return "{\"responseData\": { \"results\": [ ], \"cursor\": { \"estimatedResultCount\": 0} }, \"responseStatus\": 200}".ToResponse();
        }

        private async Task<CefRequestResponse> BingSearchAsync(CefRequest request)
        {
            var url = request.Url;

            var serviceResult = await imageSearchService.BingSearch(url);
            if (!serviceResult.IsValidResult())
            {
                return GetEmptyBingSearchResult();
            }

            // Only the first result item's images are read. Entries without a thumbnail or media
            // URL are skipped, and the rest pass through ToHttps before unescaping.
            foreach (var item in serviceResult.Content.SearchResult.ResultItems[0].Images)
            {
                if (item.Thumbnail != null && item.Thumbnail.EscapedMediaUrl != null)
                {
                    thumbnails.Add(Uri.UnescapeDataString(item.Thumbnail.EscapedMediaUrl.ToHttps()));
                }
            }
            return serviceResult.ContentAsString.ToResponse();
        }

        private CefRequestResponse GetEmptyBingSearchResult()
        {
            return "{\"d\":{\"results\":[{\"Image\":[]}]}}".ToResponse();
        }

        private async Task<CefRequestResponse> FlickrSearchAsync(CefRequest request)
        {
            var url = request.Url;
            var result = await imageSearchService.FlickrSearch(url);
            // A null result means the service returned nothing, and the page gets an empty
            // response.
            if (result == null)
            {
                return GetEmptyResponse();
            }

            // The raw XML is forwarded only if it parsed. Otherwise the page gets an empty
            // response, while thumbnails added before the failure stay in the set.
            if (CollectFlickrImageUrls(result))
            {
                return result.ToResponse();
            }

            return GetEmptyResponse();
        }

        private bool CollectFlickrImageUrls(string result)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, the parser fetches no external DTD or entity named in the
                // response.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadNormalizedXmlContent(result);

                var photoNodes = xmlDoc.SelectNodes("/rsp/photos/photo");

                foreach (XmlNode photoNode in photoNodes)
                {
                    // A photo node without url_s throws here, and the catch turns that into false,
                    // which drops the whole response.
                    thumbnails.Add(photoNode.Attributes["url_s"].Value);
                }
                return true;
            }
            catch (Exception e)
            {
                structuredLogging.LogException(e);
                return false;
            }
        }

        #endregion
    }
}
