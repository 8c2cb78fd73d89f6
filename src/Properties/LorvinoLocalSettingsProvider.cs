/*
 * Supplies the settings provider with a fixed application name and a per-user, non-roaming folder
 * under local application data where its settings are kept.
 */
using System.IO;
using JalleRio.Windows.Desktop.Settings;

namespace Lorvino.Desktop.Properties
{
    public class LorvinoLocalSettingsProvider : LocalSettingsProvider
    {
        public override string ApplicationName
        {
            get { return "Lorvino"; }
            // Assignments are discarded, so the name always reads back as "Lorvino".
            set {}
        }

        public override string GetAppSettingsPath()
        {
            // Per-user local (non-roaming) app data, for example
            // C:\Users\name\AppData\Local\Lorvino.
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Lorvino");
        }
    }
}
