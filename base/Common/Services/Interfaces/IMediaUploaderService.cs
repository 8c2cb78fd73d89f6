/*
 * One file goes through the three calls. The token InitializeUploadAsync gives is what UploadAsync
 * and FinalizeUploadAsync both take, along with the same file.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's media upload: open an upload, send the file, finish it.
    /// </summary>
    [InheritedExport]
    public interface IMediaUploaderService
    {
        Task<ServiceRequestResult<MediaUploadToken>> InitializeUploadAsync(MediaUploadFile uploadFile);

        Task<ServiceRequestResult<UploadLocationResult>> UploadAsync(MediaUploadFile uploadFile, MediaUploadToken uploadToken, CancellationToken cancellationToken);

        /// <summary>
        /// The caller picks the type the finish answer is read into. It must be a MediaUploadResult
        /// with a parameterless constructor.
        /// </summary>
        Task<ServiceRequestResult<T>> FinalizeUploadAsync<T>(MediaUploadFile uploadFile, MediaUploadToken uploadToken) where T : MediaUploadResult, new();
    }
}
