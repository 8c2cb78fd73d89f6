using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's calls for editing a presentation together.
    /// </summary>
    [InheritedExport]
    public interface IMeetingService
    {
        Task<ServiceRequestResult<CollabPolicy>> GetCollabPolicy(Oid oid);

        /// <summary>
        /// Tells the editors open online that a new version was uploaded.
        /// </summary>
        Task NotifyOnlineEditorsAboutTheUpload(CollabPolicy collabPolicy);

        /// <summary>
        /// The page that follows a live presentation; null when the service cannot be reached, a page
        /// with no Content when the link leads to no presentation.
        /// </summary>
        Task<FollowHtml> DownloadFollowHtml(string url);
    }
}
