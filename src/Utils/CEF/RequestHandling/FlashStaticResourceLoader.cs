/*
 * Maps Flash editor requests to resources bundled with the application, with one blocked URL
 * prefix. Static scripts, styles, images and modules map to dot-separated Asset names.
 * Dictionaries, layout thumbnails, diagrams and symbol or template lists map to
 * backslash-separated Lazy paths. Regex capture groups fill the {0} and {1} placeholders of each
 * target name.
 */
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using System;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// Everything this loader serves is declared by the mapping list; the class adds no request
    /// logic of its own.
    /// </summary>
    public class FlashStaticResourceLoader : BaseResourceLoaderWithUrlMapping, IFlashStaticResourceLoader
    {
        public FlashStaticResourceLoader(ICefRequestResponseFactory cefRequestResponseFactory)
            : base(cefRequestResponseFactory)
        {
        }

        /// <summary>
        /// The list is ordered: the specific /layout-js-flash- and /client-ui-chart-ui- script
        /// patterns come before the generic /js/ pattern, which would also match them.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            // Examples: "/js/app.js" captures "app" and maps to "flash.js.app.js". The greedy
            // module pattern maps "/bin/modules/a-b-c1.swf" to "flash.modules.a-b.swf". Symbol and
            // template lists keep only the list or categories word, so "list_en.json" becomes
            // "list.json". Drawings with or without a subfolder both land in the diagrams folder
            // under their file name. Google Analytics requests get an empty response.
            return new UrlMappingBase[]
            {
                new ExactUrlResourceMapping(
                    "https://cdn-a.lorvino.com/bin/SkinOverPlaySeekMute.swf",
                    "flash.SkinOverPlaySeekMute.swf",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/jsi18n\/$",
                    "flash.js.jsi18n.js",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/layout-js-flash-[^\.]+\.js$",
                    "flash.js.layout-js-flash.js",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/client-ui-chart-ui-[^\.]+\.js$",
                    "flash.js.client-ui-chart-ui.js",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/js\/([^\/]+)\.js$",
                    @"flash.js.{0}.js",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/css\/([^\/]+)\.css$",
                    @"flash.css.{0}.css",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping
                (
                    @"^https:\/\/lorvino\.com\/images\/([^\/]+)$",
                    @"flash.images.{0}",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/bin\/modules\/(.*)-[^\.]+\.swf$",
                    @"flash.modules.{0}.swf",
                    ResourceType.Asset
                ),
                new RegexUrlResourceMapping(
                    @"\/assets\/dictionaries\/([^\/]+)\/([^\/]+)$",
                    @"flash\resources\dictionaries\{0}\{1}",
                    ResourceType.Lazy
                ),
                new RegexUrlResourceMapping(
                    @"^https?:\/\/s3\.amazonaws\.com\/prezitemplates\/layout-thumbnails\/([^\/\?]+)\??$",
                    @"flash\resources\layouts\{0}",
                    ResourceType.Lazy
                ),
                new RegexUrlResourceMapping(
                    @"^https?:\/\/s3\.amazonaws\.com\/prezitemplates\/templateadmin-drawing\/[^\/]+\/([^\/\?]+)\??$",
                    @"flash\resources\diagrams\{0}",
                    ResourceType.Lazy
                ),
                new RegexUrlResourceMapping(
                    @"^https?:\/\/s3\.amazonaws\.com\/prezitemplates\/templateadmin-drawing\/([^\/\?]+)\??$",
                    @"flash\resources\diagrams\{0}",
                    ResourceType.Lazy
                ),
                new RegexUrlResourceMapping(
                    @"^https?:\/\/s3\.amazonaws\.com\/prezitemplates\/templateadmin-symbol\/(list|categories)([^\.]*).json\??$",
                    @"flash\resources\symbols\{0}.json",
                    ResourceType.Lazy
                ),
                new RegexUrlResourceMapping(
                    @"^https?:\/\/s3\.amazonaws\.com\/prezitemplates\/templateadmin\/(list|categories)([^\.]*).json\??$",
                    @"flash\resources\templates\{0}.json",
                    ResourceType.Lazy
                ),
                new StartsWithUrlActionMapping(
                    @"https://ssl.google-analytics.com",
                    _ => this.GetEmptyResponse()
                )
            };
        }
    }
}
