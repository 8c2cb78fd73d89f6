using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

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
    }
}
