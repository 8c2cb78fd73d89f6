using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Keeps values between runs under their keys; the secure values are encrypted for the user of this machine.
    /// </summary>
    [InheritedExport]
    public interface IPreferencesStorage
    {
        /// <summary>
        /// The value stored under the key; the type's default when none is stored or it cannot be read.
        /// </summary>
        T GetSecureValue<T>(string key);

        void StoreSecure<T>(string key, T value);

        void Remove(string key);
    }
}
