/*
 * Defines the WPF application object. It gives its base class the window title, the settings store
 * and the icon, and it holds the file paths passed in from the command line. At startup it
 * installs a custom accent theme before the base startup runs.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MahApps.Metro;
using Microsoft.Win32.SafeHandles;
using Lorvino.Desktop.Properties;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using Caliburn.Micro;

namespace Lorvino.Desktop
{
  public partial class CoreApp : LorvinoApplicationBase, ICoreApplication
  {
    public const string CoreAppTitle = "Lorvino Classic";

    public override string Title => CoreAppTitle;

    protected override ApplicationSettingsBase Settings => Lorvino.Desktop.Properties.Settings.Default;

    public override ImageSource AppIcon => BitmapFrame.Create(CoreResources.LorvinoAppIco);

    public string[] PezFilePaths { get; set; }

    protected override void OnStartup(StartupEventArgs e)
    {
      // The accent is registered under this name first, because GetAccent on the next line looks
      // it up by that name. Both calls run before base.OnStartup, so the style is in place before
      // base startup runs.
      ThemeManager.AddAccent("LorvinoAccent", CoreResources.StylesCoreAccentStyleXaml);
      ThemeManager.ChangeAppStyle(Current, ThemeManager.GetAccent("LorvinoAccent"), ThemeManager.GetAppTheme("BaseLight"));

      base.OnStartup(e);
    }
  }
}
