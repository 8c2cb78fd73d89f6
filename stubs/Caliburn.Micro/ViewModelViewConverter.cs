// Stand-in for the WPF platform part of Caliburn.Micro: shows a view model held by a content property as its view.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Turns a view model into its located and bound view; other values pass through unchanged.
    /// </summary>
    internal class ViewModelViewConverter : IValueConverter
    {
        public static readonly ViewModelViewConverter Instance = new ViewModelViewConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is UIElement || value is string || value is ValueType)
            {
                return value;
            }

            // Framework objects (images, brushes, collections ...) are not view models.
            var ns = value.GetType().Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return value;
            }

            var view = ViewLocator.LocateForModel(value, parameter as DependencyObject, null);
            ViewModelBinder.Bind(value, view, null);
            return view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
