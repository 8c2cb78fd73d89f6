/*
 * Answers two page requests from state that is set from outside. The content XML is read from the
 * store for whichever descriptor was set last, and the opening mode is returned as JSON. Both
 * values are read when a request arrives, not when the mappings are built, so calling
 * SetLorvinoDescriptor or SetOpeningMode after the first request still takes effect.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Newtonsoft.Json;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Serves the page the content XML of the presentation open in the editor, and whether it opens it to edit or to present.
    /// </summary>
    public abstract class FlashLorvinoLoader : BaseResourceLoaderWithUrlMapping
    {
        private readonly ILorvinoStore lorvinoStore;
        /// <summary>
        /// Until SetOpeningMode is called, this holds the enum's default value.
        /// </summary>
        private LorvinoOpeningMode openingMode;

        protected FlashLorvinoLoader(ICefRequestResponseFactory cefRequestResponseFactory, ILorvinoStore lorvinoStore)
            : base(cefRequestResponseFactory)
        {
            this.lorvinoStore = lorvinoStore;
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
            this.openingMode = openingMode;
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            // The mode is sent as its lowercased name: for example, a member named Present gives
            // {"mode":"present"}. The lambda reads the field on each call.
            return new UrlMappingBase[]
            {
                new RegexUrlTaskMapping(AppGeneratedRequestUrls.LorvinoContentUrlRegex, this.LoadLorvinoXmlAsync),
                new ExactUrlActionMapping(AppGeneratedRequestUrls.OpeningModeUrl, request =>
                    JsonConvert.SerializeObject(new { mode = this.openingMode.ToString().ToLowerInvariant() }).ToResponse(new CefRequestResponseDetails { MimeType = "application/json" }))
            };
        }

        private async Task<CefRequestResponse> LoadLorvinoXmlAsync(CefRequest request, string[] matchedValues)
        {
            // Before a descriptor is set, the null response makes the page's request come back as
            // not found.
            if (this.LorvinoDescriptor == null)
            {
                return null;
            }

            string lorvinoXml = await this.lorvinoStore.GetLorvinoXmlContent(this.LorvinoDescriptor.Lid);
            return lorvinoXml.ToResponse(new CefRequestResponseDetails { MimeType = "application/xml" });
        }
    }
}
