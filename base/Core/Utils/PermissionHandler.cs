using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// The owner of a presentation (a presentation without an owner is the signed-in user's own)
    /// can always edit it; others can when it was shared with them for editing.
    /// </summary>
    public class PermissionHandler : IPermissionHandler
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public PermissionHandler(IPreferencesDataStorage preferencesDataStorage)
        {
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public bool CanEdit(LorvinoDescriptor lorvinoDescriptor)
        {
            if (lorvinoDescriptor == null)
            {
                return false;
            }

            var isOwner = lorvinoDescriptor.IsOwnedBy(this.preferencesDataStorage.UserAccount?.UserId);
            return isOwner || lorvinoDescriptor.CanEdit;
        }
    }
}
