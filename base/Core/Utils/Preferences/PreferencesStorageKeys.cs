/*
 * Names the keys under which preferences are read and written. PreferencesDataStorage uses
 * UserAccount, LicenseInformation and OrganizationId as secure values. It uses the last two keys
 * as registry values.
 */
namespace JalleRio.Windows.Core.Utils.Preferences
{
    /// <summary>
    /// The keys the preferences are stored under.
    /// </summary>
    public static class PreferencesStorageKeys
    {
        /// <summary>
        /// SaveUserAccount stores or removes UserAccount, LicenseInformation and OrganizationId
        /// together.
        /// </summary>
        public const string UserAccount = "UserAccount";
        public const string LicenseInformation = "LicenseInformation";
        public const string OrganizationId = "OrganizationId";
        public const string SessionToken = "SessionToken";

        public const string CoreLicenseName = "CoreLicenseName";
        public const string IsUploadBlocked = "IsUploadBlocked";
        public const string IsCoreCreateEnh = "IsCoreCreateEnh";
        public const string IsPitchEnabled = "IsPitchEnabled";

        // The core licence as older versions stored it.
        public const string IsCoreEnabled = "IsCoreEnabled";
        public const string CoreExpiration = "CoreExpiration";
        public const string IsInTrial = "IsInTrial";
        public const string IsUpgradeAvailable = "IsUpgradeAvailable";

        // Registry values.
        public const string IsTermsOfUseAccepted = "IsTermsOfUseAccepted";
        /// <summary>
        /// This value reads as true unless the stored string is "False", so an absent value enables
        /// updating.
        /// </summary>
        public const string IsUpdatingResourcesAtStartup = "IsUpdatingResourcesAtStartup";
    }
}
