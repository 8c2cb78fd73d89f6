using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Serves the media of the open presentation from the media store, downloading it first while
    /// online; media it cannot get is left to the generated resource loader when that one takes the
    /// request, and answered as not found otherwise.
    /// </summary>
    public abstract class MediaResourceLoader : BaseResourceLoader, ILorvinoMediaLoader
    {
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly IGeneratedResourceLoader generatedResourceLoader;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        protected MediaResourceLoader(
            IMediaManager mediaManager,
            IMediaStore mediaStore,
            IGeneratedResourceLoader generatedResourceLoader,
            IConnectionHealthChecker connectionHealthChecker)
        {
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.generatedResourceLoader = generatedResourceLoader;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        /// <summary>
        /// Takes the media URLs while a presentation is open.
        /// </summary>
        public override bool IsProcessingRequest(CefRequest request)
        {
            return this.LorvinoDescriptor != null && this.mediaManager.CreateMediaEntity(request.Url) != null;
        }

        public override async Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            MediaEntity mediaEntity = this.mediaManager.CreateMediaEntity(request.Url);
            if (mediaEntity == null || this.LorvinoDescriptor == null)
            {
                return null;
            }

            byte[] content = await this.LoadIfDownloadedMedia(mediaEntity);
            if (content.IsNullOrEmpty() && this.connectionHealthChecker.IsOnline)
            {
                await this.mediaManager.DownloadMediaIfNotExistingAsync(this.LorvinoDescriptor.Lid, mediaEntity);
                content = await this.LoadIfDownloadedMedia(mediaEntity);
            }

            if (content.IsNullOrEmpty() && this.generatedResourceLoader.IsProcessingRequest(request))
            {
                return await this.generatedResourceLoader.ProcessRequestAsync(request);
            }

            return content.ToResponse();
        }

        /// <summary>
        /// The media's content from the store of the open presentation; null when it is not there.
        /// </summary>
        public virtual Task<byte[]> LoadIfDownloadedMedia(MediaEntity mediaEntity)
        {
            return Task.FromResult(this.mediaStore.LoadIfDownloadedMedia(this.LorvinoDescriptor.Lid, mediaEntity));
        }
    }
}
