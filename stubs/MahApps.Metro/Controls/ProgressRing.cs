// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A busy indicator; the stand-in shows an indeterminate progress bar.
    /// </summary>
    public class ProgressRing : Control
    {
        static ProgressRing()
        {
            TemplateProperty.OverrideMetadata(typeof(ProgressRing), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(FrameworkElement.MinHeightProperty, 4.0);

            ControlTemplate template = new ControlTemplate(typeof(ProgressRing));
            template.VisualTree = bar;
            template.Seal();
            return template;
        }
    }
}
