/*
 * Answers the single exact token URL with JSON that holds the session token and the CSRF token.
 * Both are read again on each request, so a token that changes after the mapping is built is
 * served as it stands.
 */
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Newtonsoft.Json;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers the page's token request with the signed-in session's token and its CSRF token.
    /// </summary>
    public class FlashTokenGenerator : BaseResourceLoaderWithUrlMapping, IFlashTokenGenerator
    {
        private readonly IServiceTokenStore serviceTokenStore;
        private readonly ICsrfTokenProvider csrfTokenProvider;

        public FlashTokenGenerator(ICefRequestResponseFactory cefRequestResponseFactory, IServiceTokenStore serviceTokenStore, ICsrfTokenProvider csrfTokenProvider)
            : base(cefRequestResponseFactory)
        {
            this.serviceTokenStore = serviceTokenStore;
            this.csrfTokenProvider = csrfTokenProvider;
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            // The body has the form {"token": ..., "csrftoken": ...}. Json.NET writes a missing
            // token as null by default, so the page still receives both keys.
            return new UrlMappingBase[]
            {
                new ExactUrlActionMapping(AppGeneratedRequestUrls.TokenUrl, request =>
                    JsonConvert.SerializeObject(new { token = this.serviceTokenStore.SessionToken, csrftoken = this.csrfTokenProvider.CsrfToken })
                        .ToResponse(new CefRequestResponseDetails { MimeType = "application/json" }))
            };
        }
    }
}
