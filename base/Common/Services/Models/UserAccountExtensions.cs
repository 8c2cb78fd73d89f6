namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// Core license checks on an account; a null account or license allows nothing and blocks
    /// nothing.
    /// </summary>
    public static class UserAccountExtensions
    {
        public static bool IsCoreUploadBlocked(this UserAccount userAccount)
        {
            return userAccount?.Core?.IsUploadBlocked == true;
        }

        /// <summary>
        /// Creation needs an enabled, unexpired core license that has the create feature.
        /// </summary>
        public static bool IsCoreLorvinoCreationEnabled(this UserAccount userAccount)
        {
            var core = userAccount?.Core;
            return core != null && core.IsEnabled && !core.IsExpired && core.Features?.IsCoreCreate == true;
        }
    }
}
