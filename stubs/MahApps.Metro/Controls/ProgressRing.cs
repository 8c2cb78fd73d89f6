// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A busy indicator, shown while IsActive is true; the stand-in shows an indeterminate progress bar.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static ProgressRing()
        {
            TemplateProperty.OverrideMetadata(typeof(ProgressRing), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        public bool IsActive
        {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(FrameworkElement.MinHeightProperty, 4.0);
            bar.SetBinding(UIElement.VisibilityProperty, new Binding("IsActive")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });

            ControlTemplate template = new ControlTemplate(typeof(ProgressRing));
            template.VisualTree = bar;
            template.Seal();
            return template;
        }
    }
}
