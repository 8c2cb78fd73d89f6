using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Turns the media links of presentations into media entities and tells local media from online media.
    /// </summary>
    [InheritedExport]
    public interface IMediaManager
    {
        MediaEntity CreateMediaEntity(string url);

        bool IsLocalUrl(string url);

        /// <summary>
        /// Downloads the media into the presentation's store unless it is there already.
        /// </summary>
        Task DownloadMediaIfNotExistingAsync(Lid lid, MediaEntity mediaEntity);

        /// <summary>
        /// Downloads the media into the presentation's store.
        /// </summary>
        Task<MediaDownloadResult> DownloadMediaAsync(Lid lid, MediaEntity mediaEntity);

        /// <summary>
        /// Downloads an online media the presentation's media library lacks; a local one cannot be downloaded.
        /// </summary>
        Task<DownloadMissingMediaResult> DownloadMissingOnlineMediaAsync(Lid lid, MediaEntity mediaEntity);
    }
}
