// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window in the Metro style; the stand-in is a plain WPF window.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
