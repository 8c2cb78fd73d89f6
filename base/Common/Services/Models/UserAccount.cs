using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// The signed-in user and the licenses the account holds.
    /// </summary>
    public class UserAccount
    {
        public UserId UserId { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Display name of the core license, shown in the settings.
        /// </summary>
        public string CoreLicenseName { get; set; }

        public LicenseInformation Core { get; set; }

        public LicenseInformation Pitch { get; set; }

        /// <summary>
        /// The license that decides what this app allows.
        /// </summary>
        public LicenseInformation EffectiveLicenseInformation { get; set; }
    }
}
