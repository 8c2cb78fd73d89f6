/*
 * Caches the contact list from the subclass's fetch in a field, so later calls reuse it.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Keeps the contact list after its first successful fetch.
    /// </summary>
    public abstract class LorvinoContactListStore : ILorvinoContactListStore
    {
        private LorvinoUserContactList contactList;

        public async Task<LorvinoUserContactList> GetContactListAsync()
        {
            // A null fetch result is not kept, so the next call fetches again.
            return this.contactList ?? (this.contactList = await GetLorvinoUserContactList());
        }

        protected abstract Task<LorvinoUserContactList> GetLorvinoUserContactList();
    }
}
