/*
 * Builds pack URIs of an icon, a PNG and a style dictionary compiled into the Lorvino.Desktop
 * assembly; each property creates a new Uri on every read.
 */
using System;

namespace Lorvino.Desktop
{
  /// <summary>
  /// Addresses of the resources this assembly carries.
  /// </summary>
  public static class CoreResources
  {
    private const string ComponentRoot = "pack://application:,,,/Lorvino.Desktop;component/";

    public static Uri LorvinoAppIco => new Uri(ComponentRoot + "Assets/Icons/LorvinoApp.ico");

    public static Uri AppIcon_128x128 => new Uri(ComponentRoot + "Assets/Icons/AppIcon_128x128.png");

    public static Uri StylesCoreAccentStyleXaml => new Uri(ComponentRoot + "Assets/Styles/CoreAccentStyle.xaml");
  }
}
