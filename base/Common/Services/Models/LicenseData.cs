namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// What one licence of an account allows, as the authenticator judges it.
    /// </summary>
    public sealed class LicenseData
    {
        public LicenseData(bool hasLicense)
        {
            this.HasLicense = hasLicense;
        }

        /// <summary>
        /// True when the account holds this licence in a usable state.
        /// </summary>
        public bool HasLicense { get; }
    }
}
