using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's presentation calls.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoService
    {
        /// <summary>
        /// The online presentation with the Oid; null when the account has none.
        /// </summary>
        Task<RemoteLorvino> GetRemoteLorvinoAsync(Oid oid);

        /// <summary>
        /// The presentations of the account.
        /// </summary>
        Task<ServiceRequestResult<List<RemoteLorvinoInFolder>>> GetRemoteLorvinosAsync();

        Task<ServiceRequestResult<RemoteLorvinoInFolder>> CreateRemoteLorvinoAsync(string title, string schemaVersion, DesktopPrivacyLevel privacyLevel);

        Task<bool> RenameRemoteLorvinoAsync(Oid oid, string title);

        /// <summary>
        /// Files the presentation in the folder of the account with the id.
        /// </summary>
        Task<bool> MoveToFolderAsync(Oid oid, string fid);

        Task<bool> DeleteRemoteLorvinoAsync(Oid oid);
    }
}
