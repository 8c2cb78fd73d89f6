/*
 * Each class implementing this interface is exported to the container under its contract, because
 * of [InheritedExport].
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.Share;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The user's contacts, fetched once.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoContactListStore
    {
        /// <summary>
        /// Callers await the contact list rather than blocking on it.
        /// </summary>
        Task<LorvinoUserContactList> GetContactListAsync();
    }
}
