// Stand-in for the WPF platform part of Caliburn.Micro: binds a view's x:Name elements to its view model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds a view to its view model: the view's DataContext becomes the model, an element named like a
    /// method invokes it (Click, or a left mouse click), an element named like a property gets the property
    /// bound to its main value, and the model is told about its view.
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly DependencyProperty ConventionsAppliedProperty =
            DependencyProperty.RegisterAttached("ConventionsApplied", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        private static readonly BooleanToVisibilityConverter BooleanToVisibility = new BooleanToVisibilityConverter();

        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (viewModel == null || view == null)
            {
                return;
            }

            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;

                // The elements are wired once per view; actions and bindings follow the view's DataContext.
                if (!(bool)element.GetValue(ConventionsAppliedProperty))
                {
                    element.SetValue(ConventionsAppliedProperty, true);
                    ApplyConventions(viewModel.GetType(), element);
                }
            }

            if (viewModel is IViewAware viewAware && viewAware.GetView(context) != view)
            {
                viewAware.AttachView(view, context);
            }
        }

        private static void ApplyConventions(Type modelType, FrameworkElement view)
        {
            foreach (var element in GetNamedElements(view))
            {
                if (FindMethod(modelType, element.Name) != null)
                {
                    AttachAction(modelType, element, view);
                    continue;
                }

                var property = FindProperty(modelType, element.Name);
                if (property != null)
                {
                    BindProperty(property, element, view);
                }
            }
        }

        private static List<FrameworkElement> GetNamedElements(FrameworkElement view)
        {
            var elements = new List<FrameworkElement>();

            if (NameScope.GetNameScope(view) is NameScope nameScope)
            {
                foreach (var entry in nameScope)
                {
                    if (entry.Value is FrameworkElement element && element != view)
                    {
                        elements.Add(element);
                    }
                }
            }
            else
            {
                CollectNamedElements(view, elements);
            }

            return elements;
        }

        private static void CollectNamedElements(DependencyObject parent, List<FrameworkElement> elements)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject dependencyObject))
                {
                    continue;
                }

                if (child is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                {
                    elements.Add(element);
                }

                // A nested user control or window is a view of its own.
                if (!(child is UserControl) && !(child is Window))
                {
                    CollectNamedElements(dependencyObject, elements);
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name && !m.IsSpecialName && !m.ContainsGenericParameters && m.DeclaringType != typeof(object))
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        private static void AttachAction(Type modelType, FrameworkElement element, FrameworkElement view)
        {
            var methodName = element.Name;

            if (element is ButtonBase button)
            {
                button.Click += (sender, e) => InvokeAction(view, methodName, e);
            }
            else if (element is MenuItem menuItem)
            {
                menuItem.Click += (sender, e) => InvokeAction(view, methodName, e);
            }
            else
            {
                // Any element other than a button or menu item invokes its method on
                // MouseLeftButtonUp in this stub, whereas Caliburn.Micro takes the trigger event
                // from the element type's convention, for example TextChanged for a TextBox and
                // SelectionChanged for a Selector.
                element.MouseLeftButtonUp += (sender, e) => InvokeAction(view, methodName, e);
            }

            // A bool Can<Method> property enables and disables the element.
            var guard = FindProperty(modelType, "Can" + methodName);
            if (guard != null && guard.PropertyType == typeof(bool) && !BindingOperations.IsDataBound(element, UIElement.IsEnabledProperty))
            {
                element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
            }
        }

        private static void InvokeAction(FrameworkElement view, string methodName, RoutedEventArgs e)
        {
            var target = view.DataContext;
            if (target == null)
            {
                return;
            }

            var method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                return;
            }

            var parameters = method.GetParameters();
            var arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                arguments[i] = ResolveArgument(parameters[i], view, e);
            }

            var result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, CultureInfo.CurrentCulture);

            if (result is Task task)
            {
                Observe(task);
            }
        }

        /// <summary>
        /// A parameter takes the value of the view's element of the same name, or the event's arguments.
        /// </summary>
        private static object ResolveArgument(ParameterInfo parameter, FrameworkElement view, RoutedEventArgs e)
        {
            var element = GetNamedElements(view).FirstOrDefault(el => string.Equals(el.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));

            if (element != null)
            {
                return ConvertTo(GetElementValue(element), parameter.ParameterType);
            }

            if (e != null && parameter.ParameterType.IsInstanceOfType(e))
            {
                return e;
            }

            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return DefaultOf(parameter.ParameterType);
        }

        private static object GetElementValue(FrameworkElement element)
        {
            switch (element)
            {
                case TextBox textBox:
                    return textBox.Text;
                case PasswordBox passwordBox:
                    return passwordBox.Password;
                case ToggleButton toggleButton:
                    return toggleButton.IsChecked;
                case Selector selector:
                    return selector.SelectedItem;
                case RangeBase rangeBase:
                    return rangeBase.Value;
                case TextBlock textBlock:
                    return textBlock.Text;
                case ContentControl contentControl:
                    return contentControl.Content;
                default:
                    return element.DataContext;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return DefaultOf(type);
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var underlying = Nullable.GetUnderlyingType(type) ?? type;

            if (underlying.IsEnum && value is string text)
            {
                return Enum.Parse(underlying, text, true);
            }

            if (value is IConvertible)
            {
                return System.Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }

            return value;
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static void BindProperty(PropertyInfo property, FrameworkElement element, FrameworkElement view)
        {
            bool writable = property.GetSetMethod() != null;

            // This stub binds a string property to a PasswordBox by copying the value in once and
            // writing it back on PasswordChanged; Caliburn.Micro's PasswordBox convention binds no
            // property, since Password is not a dependency property.
            if (element is PasswordBox passwordBox)
            {
                if (property.PropertyType == typeof(string))
                {
                    BindPasswordBox(property, passwordBox, view, writable);
                }

                return;
            }

            IValueConverter converter = null;
            DependencyProperty target;

            if (element is ToggleButton)
            {
                target = ToggleButton.IsCheckedProperty;
            }
            else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(Visibility))
            {
                // Any element that is not a toggle button and is named after a bool or Visibility
                // property gets its Visibility bound here, even a TextBox or TextBlock;
                // Caliburn.Micro binds each element type's own property, such as Text for a
                // TextBox, and converts a bool only when that property is Visibility.
                target = UIElement.VisibilityProperty;
                converter = property.PropertyType == typeof(bool) ? BooleanToVisibility : null;
            }
            else if (element is TextBox)
            {
                target = TextBox.TextProperty;
            }
            else if (element is TextBlock)
            {
                target = TextBlock.TextProperty;
            }
            else if (element is RangeBase)
            {
                target = RangeBase.ValueProperty;
            }
            else if (element is ItemsControl itemsControl)
            {
                // Only ItemsSource is bound for a Selector in this stub; Caliburn.Micro also binds
                // its SelectedItem to a property named Active, Selected or Current plus the
                // singular of the collection's name when the view model has one.
                target = ItemsControl.ItemsSourceProperty;
                SetDefaultItemTemplate(itemsControl);
            }
            else if (element is ContentControl contentControl)
            {
                target = ContentControl.ContentProperty;
                converter = ViewModelViewConverter.Instance;
                SetStretch(contentControl);
            }
            else if (element is Image)
            {
                target = Image.SourceProperty;
            }
            else
            {
                target = FrameworkElement.DataContextProperty;
            }

            if (BindingOperations.IsDataBound(element, target))
            {
                return;
            }

            var binding = new Binding(property.Name) { Converter = converter };

            if (target == ContentControl.ContentProperty)
            {
                binding.ConverterParameter = element;
            }

            if (!writable || converter != null)
            {
                binding.Mode = BindingMode.OneWay;
            }
            else if (element is TextBox)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }

            element.SetBinding(target, binding);
        }

        private static void BindPasswordBox(PropertyInfo property, PasswordBox passwordBox, FrameworkElement view, bool writable)
        {
            if (property.GetGetMethod() != null && property.GetValue(view.DataContext) is string password && password.Length > 0)
            {
                passwordBox.Password = password;
            }

            if (!writable)
            {
                return;
            }

            var name = property.Name;
            passwordBox.PasswordChanged += (sender, e) =>
            {
                var target = view.DataContext;
                var current = target == null ? null : FindProperty(target.GetType(), name);
                if (current != null && current.GetSetMethod() != null && current.PropertyType == typeof(string))
                {
                    current.SetValue(target, passwordBox.Password);
                }
            };
        }

        private static void SetDefaultItemTemplate(ItemsControl itemsControl)
        {
            if (itemsControl.ItemTemplate != null
                || itemsControl.ItemTemplateSelector != null
                || !string.IsNullOrEmpty(itemsControl.DisplayMemberPath)
                || BindingOperations.IsDataBound(itemsControl, ItemsControl.ItemTemplateProperty))
            {
                return;
            }

            // Each item shows as its own view (or as itself when it is not a view model).
            var content = new FrameworkElementFactory(typeof(ContentControl));
            content.SetBinding(ContentControl.ContentProperty, new Binding { Converter = ViewModelViewConverter.Instance });
            content.SetValue(Control.IsTabStopProperty, false);
            content.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            content.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);

            var template = new DataTemplate { VisualTree = content };
            template.Seal();

            itemsControl.ItemTemplate = template;
        }

        private static void SetStretch(ContentControl contentControl)
        {
            if (contentControl.ReadLocalValue(Control.HorizontalContentAlignmentProperty) == DependencyProperty.UnsetValue)
            {
                contentControl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            }

            if (contentControl.ReadLocalValue(Control.VerticalContentAlignmentProperty) == DependencyProperty.UnsetValue)
            {
                contentControl.VerticalContentAlignment = VerticalAlignment.Stretch;
            }
        }

        private static async void Observe(Task task)
        {
            await task;
        }
    }
}
