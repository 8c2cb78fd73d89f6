/*
 * Reads, stores and removes the session token under one preference key, using the storage's secure
 * get and store calls.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Preferences;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Keeps the session token as a secure preference.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ServiceTokenStore : IServiceTokenStore
    {
        private readonly IPreferencesStorage preferencesStorage;

        public ServiceTokenStore(IPreferencesStorage preferencesStorage)
        {
            this.preferencesStorage = preferencesStorage;
        }

        public string SessionToken
        {
            // Read from storage on every access, not held here, so a token stored or cleared
            // through the storage is seen at once.
            get { return this.preferencesStorage.GetSecureValue<string>(PreferencesStorageKeys.SessionToken); }
        }

        public void StoreSessionToken(string sessionToken)
        {
            this.preferencesStorage.StoreSecure(PreferencesStorageKeys.SessionToken, sessionToken);
        }

        public void Clear()
        {
            // Removes the entry under the same key, so later reads of SessionToken no longer find
            // the stored token.
            this.preferencesStorage.Remove(PreferencesStorageKeys.SessionToken);
        }
    }
}
