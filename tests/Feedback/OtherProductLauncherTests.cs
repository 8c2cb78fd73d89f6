using System;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Utils.App;
using Xunit;

namespace Lorvino.Desktop.Tests.Feedback
{
    public class OtherProductLauncherTests
    {
        /// <summary>
        /// The other app's uninstall entry is in the Windows registry, which cannot be read here, so the other app
        /// counts as not installed; the shell opens the dashboard through xdg-open, which a script stands in for.
        /// </summary>
        [Fact]
        public async Task PitchDashboard_OpensInTheBrowserWhenTheOtherAppIsNotInstalled()
        {
            string folder = Path.Combine(Path.GetTempPath(), "other-product-" + Guid.NewGuid().ToString("N"));
            string opened = Path.Combine(folder, "opened");
            string script = Path.Combine(folder, "xdg-open");
            Directory.CreateDirectory(folder);
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                var launcher = new CoreOtherProductLauncher();
                Assert.Null(launcher.TryFindPitchApplication());

                Assert.True(new UriNavigator(launcher).TryNavigateToPitchDashboard());

                for (int i = 0; i < 100 && !(File.Exists(opened) && new FileInfo(opened).Length > 0); i++)
                {
                    await Task.Delay(50);
                }

                Assert.Contains("https://vendor.example/dashboard/next/", File.ReadAllLines(opened));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}
