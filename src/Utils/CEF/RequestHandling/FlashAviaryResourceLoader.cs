/*
 * Answers the embedded browser's requests for the aviary image editor from bundled resources
 * instead of the network, by matching each URL against an ordered list of mappings. One mapping
 * instead runs LoadBase64Image, which answers a JSONP image request. It reads the requested media
 * from the media store for the current descriptor's Lid and returns it as a base64 data URI
 * wrapped in the caller's callback. LoadImageFromMediaStoreByUrl is public, so other code can load
 * stored media by URL the same way.
 */
using System;
using System.Text.RegularExpressions;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashAviaryResourceLoader : BaseResourceLoaderWithUrlMapping, IFlashAviaryResourceLoader
    {
        /// <summary>
        /// Accepts a plain identifier or a dotted chain of them, such as "cb" or "jQuery1_2.done";
        /// anything with brackets, spaces or quotes, such as "a(b)", fails and gets an empty
        /// response.
        /// </summary>
        private static readonly Regex JsonpCallbackPattern =
            new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$", RegexOptions.CultureInvariant);

        private readonly IMediaStore mediaStore;
		private readonly IMediaManager mediaManager;

		public FlashAviaryResourceLoader(ICefRequestResponseFactory cefRequestResponseFactory, IMediaStore mediaStore, IMediaManager mediaManager) 
			: base(cefRequestResponseFactory)
        {
            this.mediaStore = mediaStore;
			this.mediaManager = mediaManager;
		}

        /// <summary>
        /// The list is ordered: the feathercontrols_desktop pattern sits above the generic js
        /// pattern, which would also match those URLs. Placeholders index capture groups from zero,
        /// so the feather.css example gives group 1 "feather" and the name
        /// "flash.aviary.feather.css.feather.css".
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new PartialUrlResourceMapping("aviary/aviary.js", "flash.aviary.aviary.js"),
                new PartialUrlResourceMapping("aviary/aviary.css", "flash.aviary.aviary.css"),
                new PartialUrlResourceMapping("aviary/feather_core_minimum.css", "flash.aviary.aviary.feather.css.feather_core_minimum.css"),
                
                // e.g. https://dme0ih8comzn4.cloudfront.net/js/feather.js?v=5.5.2047
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/js\/feather\.js(.*)", "flash.aviary.feather.js.feather.js"),
                // e.g. https://dme0ih8comzn4.cloudfront.net/5.5.2047.8.8.aviary/css/feather.css?v=5.5.2047
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/([^\/]+)\/css\/(.*)\.css(.*)", "flash.aviary.feather.css.{1}.css"),
                // e.g. https://dme0ih8comzn4.cloudfront.net/5.5.2047.8.8.aviary/js/feathercontrols_desktop_codec.js?v=5.5.2047
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/([^\/]+)\/js\/feathercontrols_desktop_(.*)\.js(.*)", "flash.aviary.feather.js.feathercontrols_desktop_{1}.js"),
                // e.g. https://dme0ih8comzn4.cloudfront.net/5.5.2047.8.31.aviary/js/codec.js?v=5.5.2047
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/([^\/]+)\/js\/(.*)\.js(.*)", "flash.aviary.feather.js.{1}.js"),
                // e.g. https://dme0ih8comzn4.cloudfront.net/5.5.2047.8.8.aviary/images/feather_logo.svg?v=5.5.2047
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/([^\/]+)\/images\/([^?]*)\.([^?]{3,4})", "flash.aviary.feather.images.{1}.{2}"),
                
                new RegexUrlActionMapping(@"https:\/\/featherservices.aviary.com\/imgjsonpserver.aspx\?callback=(.*)&url=(.*)&_=(.*)", LoadBase64Image),
                
                // e.g. https://dme0ih8comzn4.cloudfront.net/aviary.fonts.ttfx
                new RegexUrlResourceMapping(@"https:\/\/dme0ih8comzn4.cloudfront.net\/(.*).ttfx", "flash.aviary.fonts.{0}.ttfx"),

            };
        }

        /// <summary>
        /// args[0] is the callback capture from the mapping's regex. The url is read from the
        /// parsed query string rather than from the greedy regex capture.
        /// </summary>
        private CefRequestResponse LoadBase64Image(CefRequest request, string[] args)
        {
            var callback = args[0];
            var url = Uri.UnescapeDataString(GetQueryStringValue(request.Url, "url"));

            // The callback text is echoed into the script body, so only names that pass
            // JsonpCallbackPattern are written back; anything else gets an empty response.
            if (string.IsNullOrEmpty(callback) || string.IsNullOrEmpty(url) || !JsonpCallbackPattern.IsMatch(callback))
            {
                return GetEmptyResponse();
            }

            var imageBytes = LoadImageFromMediaStoreByUrl(url);
            if (imageBytes == null)
            {
                return GetEmptyResponse();
            }

            var base64 = Convert.ToBase64String(imageBytes);
            // The data URI is always labelled image/jpeg whatever the stored format; the doubled
            // braces emit literal JSON braces, giving e.g.
            // cb({"data":"data:image/jpeg;base64,AAEC"}).
            return string.Format(@"{0}({{""data"":""data:image/jpeg;base64,{1}""}})", callback, base64).ToResponse();
		}

		/// <summary>
		/// Returns null when the URL does not make a media entity or the media is not downloaded
		/// for the current descriptor's Lid, so a descriptor must be set before this is called.
		/// </summary>
		public byte[] LoadImageFromMediaStoreByUrl(string mediaUrl)
		{
			var mediaEntity = mediaManager.CreateMediaEntity(mediaUrl);
			if (mediaEntity == null)
			{
				return null;
			}

			var fileContent = mediaStore.LoadIfDownloadedMedia(LorvinoDescriptor.Lid, mediaEntity);
			if (fileContent == null)
			{
				return null;
			}
			
			return fileContent;
		}
	}
}
