// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window in the Metro style; the stand-in is a plain WPF window.
    /// </summary>
    public class MetroWindow : Window
    {
        /// <summary>
        /// The glow around the window's border; the stand-in draws none.
        /// </summary>
        public Brush GlowBrush { get; set; }
    }
}
