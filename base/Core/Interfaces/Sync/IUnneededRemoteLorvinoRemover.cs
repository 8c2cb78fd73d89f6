using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Deletes the online presentations an unfinished upload left behind.
    /// </summary>
    [InheritedExport]
    public interface IUnneededRemoteLorvinoRemover
    {
        void Add(Oid oid);

        /// <summary>
        /// Deletes those added; the ones that could not be deleted are kept for the next time.
        /// </summary>
        Task RemoveAllAsync();
    }
}
