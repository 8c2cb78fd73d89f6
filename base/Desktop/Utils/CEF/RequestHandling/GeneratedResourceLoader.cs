/*
 * Answers requests whose URL the media manager turns into a media entity for which a style asset
 * with that file name exists for the current UI culture. IsProcessingRequest checks both
 * conditions, but ProcessRequestAsync checks only for the entity before it loads the asset. The
 * availability test therefore happens only in IsProcessingRequest.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Serves media the program keeps apart from the presentations: the style logos the style
    /// updater saved with the styles of the current language.
    /// </summary>
    public class GeneratedResourceLoader : BaseResourceLoader, IGeneratedResourceLoader
    {
        private readonly IMediaManager mediaManager;
        private readonly ILocalResourceManager localResourceManager;
        private readonly ILocalizationManager localizationManager;

        public GeneratedResourceLoader(IMediaManager mediaManager, ILocalResourceManager localResourceManager, ILocalizationManager localizationManager)
        {
            this.mediaManager = mediaManager;
            this.localResourceManager = localResourceManager;
            this.localizationManager = localizationManager;
        }

        public override bool IsProcessingRequest(CefRequest request)
        {
            var mediaEntity = this.mediaManager.CreateMediaEntity(request.Url);
            // The culture is read on every call, so a change of UI language changes which assets
            // are found from the next request on.
            return mediaEntity != null && this.localResourceManager.IsStyleAssetAvailable(this.localizationManager.CurrentUICulture, mediaEntity.FileName);
        }

        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            var mediaEntity = this.mediaManager.CreateMediaEntity(request.Url);
            // The asset is loaded synchronously and wrapped in a completed task. A URL that yields
            // no entity gets a null result.
            return Task.FromResult(mediaEntity == null
                ? null
                : this.localResourceManager.LoadStyleAsset(this.localizationManager.CurrentUICulture, mediaEntity.FileName).ToResponse());
        }
    }
}
