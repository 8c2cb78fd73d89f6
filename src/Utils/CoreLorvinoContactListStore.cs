/*
 * Supplies the base contact list store with the user's contact list by calling the injected share
 * service with false for both of its flag arguments. MEF shares a single instance of this store.
 */
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLorvinoContactListStore : LorvinoContactListStore
    {
        private readonly IShareService shareService;

        public CoreLorvinoContactListStore(IShareService shareService)
        {
            this.shareService = shareService;
        }

        protected override async Task<LorvinoUserContactList> GetLorvinoUserContactList()
        {
            return await shareService.GetLorvinoUserContactListAsync(false, false);
        }
    }
}
