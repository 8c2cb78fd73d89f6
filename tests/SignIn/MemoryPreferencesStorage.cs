using System.Collections.Generic;
using JalleRio.Windows.Core.Interfaces.Platform;
using Newtonsoft.Json;

namespace Lorvino.Desktop.Tests.SignIn
{
    /// <summary>
    /// Keeps the preferences as JSON in memory, as the program's storage keeps them without the encryption.
    /// </summary>
    public class MemoryPreferencesStorage : IPreferencesStorage
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public T GetSecureValue<T>(string key)
        {
            string json;
            return this.Values.TryGetValue(key, out json) ? JsonConvert.DeserializeObject<T>(json) : default(T);
        }

        public void StoreSecure<T>(string key, T value)
        {
            this.Values[key] = JsonConvert.SerializeObject(value);
        }

        public void Remove(string key)
        {
            this.Values.Remove(key);
        }
    }
}
