// Stand-in for the WPF platform part of Caliburn.Micro: shows view models in windows.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows a view model's view in a window (the view itself when it is a window), bound to the model,
    /// with the model activated; the window closes with the model.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        /// <summary>
        /// Locates and binds the view, puts it in a window, applies the settings (window property name to
        /// value) and activates the model.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            ViewModelBinder.Bind(rootModel, view, context);

            var window = EnsureWindow(rootModel, view, isDialog);
            if (window != view)
            {
                window.DataContext = rootModel;
            }

            if (rootModel is IHaveDisplayName && string.IsNullOrEmpty(window.Title) && !BindingOperations.IsDataBound(window, Window.TitleProperty))
            {
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Source = rootModel, Mode = BindingMode.OneWay });
            }

            ApplySettings(window, settings);

            Observe(new WindowConductor(rootModel, window).ActivateAsync());

            return window;
        }

        /// <summary>
        /// The view when it is a window, otherwise a new window holding it; a dialog is owned by the active window.
        /// </summary>
        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            bool created = window == null;

            if (created)
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
            }

            if (isDialog)
            {
                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.Owner = owner;
                    if (created)
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                }
            }

            return window;
        }

        /// <summary>
        /// The application's active window, or its main window, when shown and other than the given one.
        /// </summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;

            return owner == null || owner == window || !owner.IsVisible ? null : owner;
        }

        private static void ApplySettings(Window window, IDictionary<string, object> settings)
        {
            if (settings == null)
            {
                return;
            }

            foreach (var setting in settings)
            {
                var property = window.GetType().GetProperty(setting.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(window, setting.Value);
                }
            }
        }

        private static async void Observe(Task task)
        {
            await task;
        }
    }
}
