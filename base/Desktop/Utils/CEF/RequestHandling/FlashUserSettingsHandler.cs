using System.Threading.Tasks;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Serves the editor's user settings to the page and saves those it posts.
    /// </summary>
    public class FlashUserSettingsHandler : BaseResourceLoaderWithUrlMapping, IFlashUserSettingsHandler
    {
        private readonly EditorUserSettingsStorage editorUserSettingsStorage;

        public FlashUserSettingsHandler(ICefRequestResponseFactory cefRequestResponseFactory, EditorUserSettingsStorage editorUserSettingsStorage)
            : base(cefRequestResponseFactory)
        {
            this.editorUserSettingsStorage = editorUserSettingsStorage;
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[] { new ExactUrlTaskMapping(AppGeneratedRequestUrls.UserSettingsUrl, this.ProcessUserSettingsRequestAsync) };
        }

        /// <summary>
        /// Settings that are not a JSON object are not saved and the page gets no answer.
        /// </summary>
        private async Task<CefRequestResponse> ProcessUserSettingsRequestAsync(CefRequest request)
        {
            if (request.Method == "POST")
            {
                return await this.editorUserSettingsStorage.SaveAsync(this.GetPostDataContentAsString(request.PostData)) ? this.GetEmptyJsonResponse() : null;
            }

            return (await this.editorUserSettingsStorage.LoadAsync()).ToResponse(new CefRequestResponseDetails { MimeType = "application/json" });
        }
    }
}
