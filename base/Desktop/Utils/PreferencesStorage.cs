/*
 * Stores preferences as one JSON dictionary, mapping each key to protected text, in a file under
 * local application data. Each value is serialised to JSON, encrypted for the current Windows user
 * and Base64-encoded before going into the dictionary; reading reverses these steps. Every access
 * to the file happens under one lock, and each write replaces the whole file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using Newtonsoft.Json;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Keeps the preferences in a file in the program's folder of the user's local application data. Each value
    /// is stored as JSON encrypted with the Windows data protection for the current user.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PreferencesStorage : IPreferencesStorage
    {
        private const string FileName = "preferences.dat";

        private readonly object fileLock = new object();
        private readonly string filePath;

        public PreferencesStorage(IStorageIdentifierProvider storageIdentifierProvider)
        {
            // The folder name comes from the provider, so different storage identifiers get
            // separate preference files.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), storageIdentifierProvider.RootFolderName);
            this.filePath = Path.Combine(folder, FileName);
        }

        public T GetSecureValue<T>(string key)
        {
            lock (this.fileLock)
            {
                string protectedValue;
                // A missing key, a missing file or an unparsable file all give default(T), such as
                // null for a class or 0 for int.
                if (!ReadValues().TryGetValue(key, out protectedValue))
                {
                    return default(T);
                }

                try
                {
                    byte[] json = ProtectedData.Unprotect(Convert.FromBase64String(protectedValue), null, DataProtectionScope.CurrentUser);
                    return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(json));
                }
                catch (Exception exception) when (exception is CryptographicException || exception is FormatException || exception is JsonException)
                {
                    // A value another user or machine encrypted, or a damaged one, reads as not stored.
                    return default(T);
                }
            }
        }

        public void StoreSecure<T>(string key, T value)
        {
            // Serialising and encrypting happen outside the lock, so only the file's
            // read-modify-write is serialised. A null value is stored as JSON null and reads back
            // as default.
            byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            string protectedValue = Convert.ToBase64String(ProtectedData.Protect(json, null, DataProtectionScope.CurrentUser));

            lock (this.fileLock)
            {
                // The file is read again under the lock, so a value that another call stored in
                // between is kept.
                var values = ReadValues();
                values[key] = protectedValue;
                WriteValues(values);
            }
        }

        public void Remove(string key)
        {
            lock (this.fileLock)
            {
                var values = ReadValues();
                // The file is rewritten only when the key was present.
                if (values.Remove(key))
                {
                    WriteValues(values);
                }
            }
        }

        private Dictionary<string, string> ReadValues()
        {
            if (!File.Exists(this.filePath))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                // An empty file or the text null deserialises to null, which becomes an empty
                // dictionary. Malformed JSON also reads as empty, so the next write replaces that
                // file. Errors from reading the file itself still propagate.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(this.filePath)) ?? new Dictionary<string, string>();
            }
            catch (JsonException)
            {
                return new Dictionary<string, string>();
            }
        }

        private void WriteValues(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));

            // Written aside and moved over, so a crash never leaves half a file.
            string temporaryPath = this.filePath + ".tmp";
            File.WriteAllText(temporaryPath, JsonConvert.SerializeObject(values, Formatting.Indented));
            // The overwrite flag lets the move replace the existing file. A temporary file left by
            // an earlier crash is simply overwritten by WriteAllText.
            File.Move(temporaryPath, this.filePath, true);
        }
    }
}
