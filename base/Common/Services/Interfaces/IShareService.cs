using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's calls for sharing presentations.
    /// </summary>
    [InheritedExport]
    public interface IShareService
    {
        /// <summary>
        /// The link that lets others follow a live presentation of it.
        /// </summary>
        Task<string> GetFollowUrlAsync(Oid oid);

        /// <summary>
        /// Null when the presentation cannot be reached.
        /// </summary>
        Task<SharingInformation> GetSharingInformationAsync(Oid oid);

        Task<bool> SetPrivacyAsync(Oid oid, OnlinePrivacyLevels privacy, bool copyright);

        /// <summary>
        /// Invites the address (isNew) or changes the permissions of a collaborator.
        /// </summary>
        Task<SetSharePermissionResult> SetCollaboratorPermissionsAsync(Oid oid, string email, LorvinoSharePermissions permissions, bool isNew);

        Task<bool> RemoveCollaboratorAsync(Oid oid, UserId userId);

        Task<LorvinoUserContactList> GetLorvinoUserContactListAsync(bool includeGroups, bool includePending);
    }
}
