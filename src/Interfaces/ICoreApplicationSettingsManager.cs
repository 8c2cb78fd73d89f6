/*
 * Extends the platform settings manager to also return the updater settings, which hold the
 * auto-update flag and the appcast URL.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Desktop.Models;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreApplicationSettingsManager : IApplicationSettingsManager
    {
        UpdaterSettings GetUpdaterConfiguration();
    }
}
