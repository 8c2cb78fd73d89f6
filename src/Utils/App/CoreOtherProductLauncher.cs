/*
 * Opens the dashboard for one specific URL. It prefers the locally installed companion application
 * found through the current user's Uninstall registry key, and falls back to the shell opening the
 * URL. Any other URL does nothing, and exceptions in either path are caught, so the callers never
 * see a failure.
 */
using JalleRio.Windows.Desktop.Interfaces;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreOtherProductLauncher : IOtherProductLauncher
    {
        public void OpenOtherAppOrWebDashboard(string url)
        {
            // Only an exact, case-sensitive match of this single URL leads to a launch.
            if (url == "https://vendor.example/dashboard/next/")
            {
                try
                {
                    // A null from the registry lookup selects the URL fallback. UseShellExecute
                    // lets the shell pick the handler for the URL.
                    Process.Start(TryFindPitchApplication() ?? new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns null when the key, a string InstallLocation, or registry access is missing. It
        /// is virtual so a subclass can replace the lookup.
        /// </summary>
        public virtual ProcessStartInfo TryFindPitchApplication()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\LorvinoPitch"))
                {
                    // The pattern match also rejects non-string values, so a value of another
                    // registry type counts as absent.
                    if (key?.GetValue("InstallLocation") is string installLocation)
                    {
                        var processStartInfo = new ProcessStartInfo
                        {
                            FileName = Path.Combine(installLocation, "update.exe"),
                            Arguments = " --processStart \"JalleRio.exe\" --process-start-args \"activateApp\"",
                        };

                        if (key.GetValue("DisplayVersion") is string versionNumber)
                        {
                            // A DisplayVersion value V gives a working directory of the install
                            // location plus app-V. Without that value, no working directory is set
                            // on the start info.
                            processStartInfo.WorkingDirectory = Path.Combine(installLocation, $"app-{versionNumber}");
                        }

                        return processStartInfo;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
