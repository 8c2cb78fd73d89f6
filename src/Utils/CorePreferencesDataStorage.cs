/*
 * Adds the core product's license state on top of the base preference storage.
 * InitializeUserAccount loads the account from the base class and fills its Core license from the
 * current stored format. If that read returns null, it falls back to legacy keys, then makes Core
 * the effective license. SaveUserAccount lets the base save first, then writes a few of those
 * flags back to secure storage or removes them. It clears legacy keys on every save.
 */
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Preferences;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CorePreferencesDataStorage : PreferencesDataStorage
    {
        private readonly IPreferencesStorage preferencesStorage;

        public CorePreferencesDataStorage(IPreferencesStorage preferencesStorage, IRegistryStorage registryStorage) : base(preferencesStorage, registryStorage)
        {
            this.preferencesStorage = preferencesStorage;
        }

        public override LicenseInformation GetEffectiveLicenseInformation(UserAccount userAccount)
        {
            // Whatever else the account holds, the effective license is always its Core license.
            return userAccount.Core;
        }

        public override UserAccount InitializeUserAccount()
        {
            var userAccount = base.InitializeUserAccount();
            // A null account from the base is returned untouched, with no license data read.
            if (userAccount != null)
            {
                userAccount.CoreLicenseName = preferencesStorage.GetSecureValue<string>(PreferencesStorageKeys.CoreLicenseName);
                // As written here, the legacy fallback always builds a new object, so Core is
                // non-null before the next line sets a property on it.
                userAccount.Core = ReadLicenseInformation() ?? ReadOldCoreLicenseData();
                // The upload-blocked flag is read after choosing the source, so it overrides
                // whatever either reader put there.
                userAccount.Core.IsUploadBlocked = preferencesStorage.GetSecureValue<bool>(PreferencesStorageKeys.IsUploadBlocked);
                SetOrganizationId(userAccount.Core);
                userAccount.EffectiveLicenseInformation = userAccount.Core;

                // Pitch is only created when the stored flag is true; otherwise it keeps whatever
                // the base initialization left.
                if (preferencesStorage.GetSecureValue<bool>(PreferencesStorageKeys.IsPitchEnabled))
                {
                    userAccount.Pitch = new LicenseInformation { IsEnabled = true };
                }
            }
            return userAccount;
        }

        public override void SaveUserAccount()
        {
            base.SaveUserAccount();
            // A valid account stores four flags, and an invalid one has the same four keys
            // removed, so stale values do not outlive a sign-out.
            if (IsUserAccountValid())
            {
                preferencesStorage.StoreSecure(PreferencesStorageKeys.CoreLicenseName, UserAccount.CoreLicenseName);
                preferencesStorage.StoreSecure(PreferencesStorageKeys.IsUploadBlocked, UserAccount.IsCoreUploadBlocked());
                preferencesStorage.StoreSecure(PreferencesStorageKeys.IsCoreCreateEnh, UserAccount.IsCoreLorvinoCreationEnabled());
                // A missing Pitch is saved as false, which the initializer reads back as no Pitch.
                preferencesStorage.StoreSecure(PreferencesStorageKeys.IsPitchEnabled, UserAccount.Pitch?.IsEnabled ?? false);
            }
            else
            {
                preferencesStorage.Remove(PreferencesStorageKeys.CoreLicenseName);
                preferencesStorage.Remove(PreferencesStorageKeys.IsUploadBlocked);
                preferencesStorage.Remove(PreferencesStorageKeys.IsCoreCreateEnh);
                preferencesStorage.Remove(PreferencesStorageKeys.IsPitchEnabled);
            }

            // Runs on every save whatever the account state, clearing IsCoreEnabled and IsInTrial,
            // two of the keys ReadOldCoreLicenseData reads.
            preferencesStorage.Remove(PreferencesStorageKeys.IsCoreEnabled);
            preferencesStorage.Remove(PreferencesStorageKeys.IsUpgradeAvailable);
            preferencesStorage.Remove(PreferencesStorageKeys.IsInTrial);
        }

        public override LicenseInformation ReadLicenseInformation()
        {
            var licenseInformation = base.ReadLicenseInformation();
            if (licenseInformation != null)
            {
                // IsCoreCreate is replaced by the separately stored IsCoreCreateEnh flag that
                // SaveUserAccount writes, not taken from the base read.
                licenseInformation.Features.IsCoreCreate = preferencesStorage.GetSecureValue<bool>(PreferencesStorageKeys.IsCoreCreateEnh);
            }
            return licenseInformation;
        }

        /// <summary>
        /// Reads core license data stored in the old format
        /// </summary>
        public virtual LicenseInformation ReadOldCoreLicenseData()
        {
            var result = new LicenseInformation
            {
                IsEnabled = preferencesStorage.GetSecureValue<bool>(PreferencesStorageKeys.IsCoreEnabled),
                ValidUntil = preferencesStorage.GetSecureValue<string>(PreferencesStorageKeys.CoreExpiration),
                IsInTrial = preferencesStorage.GetSecureValue<bool>(PreferencesStorageKeys.IsInTrial)
            };
            // Old-format data carries no creation flag, so creation is enabled for every legacy
            // license.
            result.Features = new Features { IsCoreCreate = true };

            // Compared with local time: a ValidUntil that converts to yesterday gives IsExpired
            // true, one for tomorrow gives false.
            result.IsExpired = result.ValidUntilDateTime() < System.DateTime.Now;
            return result;
        }
    }
}
