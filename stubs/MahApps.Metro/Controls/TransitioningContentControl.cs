// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A content control that animates from one content to the next; the stand-in swaps the content without animation.
    /// </summary>
    public class TransitioningContentControl : ContentControl
    {
    }
}
