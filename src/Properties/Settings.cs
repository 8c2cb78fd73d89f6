using System.Configuration;

namespace Lorvino.Desktop.Properties
{
    /// <summary>
    /// The application settings, kept by LorvinoLocalSettingsProvider.
    /// </summary>
    [SettingsProvider(typeof(LorvinoLocalSettingsProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());
    }
}
