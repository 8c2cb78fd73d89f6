/*
 * Declares the container-exported contract for sending one local media file to the service,
 * cancellable, with the outcome wrapped in the service's request result.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Interfaces.Media
{
    /// <summary>
    /// Uploads a media file in one go.
    /// </summary>
    [InheritedExport]
    public interface IMediaUploader
    {
        /// <summary>
        /// The token lets a caller stop the upload part way.
        /// </summary>
        Task<ServiceRequestResult<MediaUploadResult>> UploadMediaAsync(MediaUploadFile uploadFile, CancellationToken cancellationToken);
    }
}
