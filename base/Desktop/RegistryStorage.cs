using Microsoft.Win32;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop
{
    /// <summary>
    /// Keeps the program's values under HKEY_CURRENT_USER\Software\JalleRio\ followed by the program's subpath.
    /// </summary>
    public abstract class RegistryStorage : IRegistryStorage
    {
        private const string CompanyKeyPath = @"Software\JalleRio";

        /// <summary>
        /// The program's key under the company key.
        /// </summary>
        public abstract string AppNameRegistryKeySubPath { get; }

        private string KeyPath
        {
            get { return CompanyKeyPath + @"\" + AppNameRegistryKeySubPath; }
        }

        public string GetValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name) as string;
            }
        }

        public void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
            }
        }
    }
}
