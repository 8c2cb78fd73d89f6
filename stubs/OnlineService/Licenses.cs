// Stand-in for the online service's licence check: no account it reports may run this program.
using JalleRio.Windows.Common.Services.Models;

namespace OnlineService
{
    /// <summary>
    /// The licences the stand-in reports. The licence for this program is always expired, whatever the account
    /// file, the settings or the date say; the other app's licence is valid for accounts that hold it.
    /// </summary>
    public static class Licenses
    {
        public static LicenseInformation ExpiredCoreLicense()
        {
            return new LicenseInformation
            {
                IsEnabled = true,
                IsExpired = true,
                IsInTrial = false,
                Features = new Features { IsCoreCreate = false }
            };
        }

        public static LicenseInformation OtherAppLicense()
        {
            return new LicenseInformation
            {
                IsEnabled = true,
                IsExpired = false,
                Features = new Features()
            };
        }
    }
}
