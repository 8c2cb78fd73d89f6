/*
 * Uploads a media file in three service calls that must run in order: initialise, upload the file
 * using what initialisation returned, then finalise with that same initialisation content. The
 * first step whose result is not valid stops the sequence, and its raw response text is returned
 * in an otherwise empty result. Finalisation's result is returned exactly as the service gives it.
 */
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Opens an upload, sends the file and finishes it; a failed step's answer is passed back as it came.
    /// </summary>
    public class MediaUploader : IMediaUploader
    {
        private readonly IMediaUploaderService mediaUploaderService;

        public MediaUploader(IMediaUploaderService mediaUploaderService)
        {
            this.mediaUploaderService = mediaUploaderService;
        }

        public async Task<ServiceRequestResult<MediaUploadResult>> UploadMediaAsync(MediaUploadFile uploadFile, CancellationToken cancellationToken)
        {
            // Only the upload step receives the cancellation token; initialisation and
            // finalisation run to the end once started.
            var initResult = await this.mediaUploaderService.InitializeUploadAsync(uploadFile);
            if (!initResult.IsValidResult())
            {
                // Only the response text is carried over, and the returned result's Content is
                // left unset.
                return new ServiceRequestResult<MediaUploadResult> { ContentAsString = initResult?.ContentAsString };
            }

            var uploadResult = await this.mediaUploaderService.UploadAsync(uploadFile, initResult.Content, cancellationToken);
            if (!uploadResult.IsValidResult())
            {
                return new ServiceRequestResult<MediaUploadResult> { ContentAsString = uploadResult?.ContentAsString };
            }

            // Finalisation needs the initialisation content again, so initResult must stay in
            // scope until this call.
            return await this.mediaUploaderService.FinalizeUploadAsync<MediaUploadResult>(uploadFile, initResult.Content);
        }
    }
}
