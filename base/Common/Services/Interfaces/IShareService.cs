using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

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
    }
}
