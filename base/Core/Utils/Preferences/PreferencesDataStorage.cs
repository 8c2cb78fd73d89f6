using System;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Preferences
{
    /// <summary>
    /// Keeps the signed-in user's account, its licence and the licence's organization as secure values, and the
    /// user's preferences in the registry. Observers get the account each time it is set.
    /// </summary>
    public abstract class PreferencesDataStorage : IPreferencesDataStorage, IObservable<UserAccount>
    {
        private readonly IPreferencesStorage preferencesStorage;
        private readonly IRegistryStorage registryStorage;
        private readonly Subject<UserAccount> userAccountChanges;
        private UserAccount userAccount;
        private bool? isUpdatingResourcesAtStartup;

        protected PreferencesDataStorage(IPreferencesStorage preferencesStorage, IRegistryStorage registryStorage)
        {
            this.preferencesStorage = preferencesStorage;
            this.registryStorage = registryStorage;
            this.userAccountChanges = new Subject<UserAccount>();
        }

        public UserAccount UserAccount
        {
            get { return this.userAccount; }
            set
            {
                this.userAccount = value;
                this.userAccountChanges.OnNext(value);
            }
        }

        public bool IsTermsOfUseAccepted
        {
            get { return this.registryStorage.GetValue(PreferencesStorageKeys.IsTermsOfUseAccepted) == bool.TrueString; }
            set { this.registryStorage.SetValue(PreferencesStorageKeys.IsTermsOfUseAccepted, value ? bool.TrueString : bool.FalseString); }
        }

        public bool IsUpdatingResourcesAtStartup
        {
            get { return this.isUpdatingResourcesAtStartup ?? this.registryStorage.GetValue(PreferencesStorageKeys.IsUpdatingResourcesAtStartup) != bool.FalseString; }
            set { this.isUpdatingResourcesAtStartup = value; }
        }

        public virtual void SaveUserPreferences()
        {
            this.registryStorage.SetValue(PreferencesStorageKeys.IsUpdatingResourcesAtStartup, this.IsUpdatingResourcesAtStartup ? bool.TrueString : bool.FalseString);
        }

        /// <summary>
        /// The account as it was saved, with its saved licence record as the effective licence.
        /// </summary>
        public virtual UserAccount InitializeUserAccount()
        {
            var storedUserAccount = this.preferencesStorage.GetSecureValue<UserAccount>(PreferencesStorageKeys.UserAccount);
            if (storedUserAccount != null)
            {
                storedUserAccount.EffectiveLicenseInformation = ReadLicenseInformation() ?? storedUserAccount.EffectiveLicenseInformation;
                SetOrganizationId(storedUserAccount.EffectiveLicenseInformation);
            }

            return storedUserAccount;
        }

        /// <summary>
        /// Saves the account while it is valid, and removes the saved one otherwise (after signing out).
        /// </summary>
        public virtual void SaveUserAccount()
        {
            if (IsUserAccountValid())
            {
                var licenseInformation = GetEffectiveLicenseInformation(this.UserAccount);
                this.preferencesStorage.StoreSecure(PreferencesStorageKeys.UserAccount, this.UserAccount);
                this.preferencesStorage.StoreSecure(PreferencesStorageKeys.LicenseInformation, licenseInformation);
                this.preferencesStorage.StoreSecure(PreferencesStorageKeys.OrganizationId, licenseInformation?.OrganizationId);
            }
            else
            {
                this.preferencesStorage.Remove(PreferencesStorageKeys.UserAccount);
                this.preferencesStorage.Remove(PreferencesStorageKeys.LicenseInformation);
                this.preferencesStorage.Remove(PreferencesStorageKeys.OrganizationId);
            }
        }

        /// <summary>
        /// The licence that decides what this program lets the account do.
        /// </summary>
        public virtual LicenseInformation GetEffectiveLicenseInformation(UserAccount userAccount)
        {
            return userAccount?.EffectiveLicenseInformation;
        }

        /// <summary>
        /// The saved licence record, always with a feature set; null when none is saved.
        /// </summary>
        public virtual LicenseInformation ReadLicenseInformation()
        {
            var licenseInformation = this.preferencesStorage.GetSecureValue<LicenseInformation>(PreferencesStorageKeys.LicenseInformation);
            if (licenseInformation != null && licenseInformation.Features == null)
            {
                licenseInformation.Features = new Features();
            }

            return licenseInformation;
        }

        public IDisposable Subscribe(IObserver<UserAccount> observer)
        {
            return this.userAccountChanges.Subscribe(observer);
        }

        /// <summary>
        /// A signed-in account: one with an id and a user name.
        /// </summary>
        protected bool IsUserAccountValid()
        {
            return this.UserAccount != null && this.UserAccount.UserId != null && !string.IsNullOrEmpty(this.UserAccount.UserName);
        }

        /// <summary>
        /// Gives the licence the organization saved apart from it.
        /// </summary>
        protected void SetOrganizationId(LicenseInformation licenseInformation)
        {
            if (licenseInformation != null)
            {
                licenseInformation.OrganizationId = this.preferencesStorage.GetSecureValue<string>(PreferencesStorageKeys.OrganizationId);
            }
        }
    }
}
