/*
 * Builds new presentation descriptors from the signed-in user's account. CreateEmpty fills only
 * the Lid, the owner fields and the edit right. CreateLocal builds on it and adds the default
 * title, UTC timestamps and the flags of a presentation made on this machine.
 */
using System;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Makes descriptors owned by the signed-in user; their dates are in UTC.
    /// </summary>
    public class LorvinoDescriptorFactory : ILorvinoDescriptorFactory
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly IDefaultLorvinoTitleProvider defaultLorvinoTitleProvider;

        public LorvinoDescriptorFactory(IPreferencesDataStorage preferencesDataStorage, IDefaultLorvinoTitleProvider defaultLorvinoTitleProvider)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.defaultLorvinoTitleProvider = defaultLorvinoTitleProvider;
        }

        public LorvinoDescriptor CreateLocal(Lid lid)
        {
            // One timestamp is used for both dates, so a new presentation's creation time and last
            // change are equal.
            var now = DateTime.UtcNow;
            var lorvinoDescriptor = CreateEmpty(lid);
            lorvinoDescriptor.Title = this.defaultLorvinoTitleProvider.Title;
            lorvinoDescriptor.CreatedAt = now;
            lorvinoDescriptor.LastModifiedAt = now;
            lorvinoDescriptor.IsDownloaded = true;
            lorvinoDescriptor.IsTemplateChooserVisible = true;
            return lorvinoDescriptor;
        }

        /// <summary>
        /// The owner of a presentation can edit it, so the descriptor allows editing.
        /// </summary>
        public LorvinoDescriptor CreateEmpty(Lid lid)
        {
            // With no signed-in user, the owner id and names stay null while CanEdit is still
            // true.
            var userAccount = this.preferencesDataStorage.UserAccount;
            return new LorvinoDescriptor
            {
                Lid = lid,
                OwnerId = userAccount?.UserId,
                OwnerFirstName = userAccount?.FirstName,
                OwnerLastName = userAccount?.LastName,
                CanEdit = true
            };
        }
    }
}
