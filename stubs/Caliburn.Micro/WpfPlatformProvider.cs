// Stand-in for the WPF platform part of Caliburn.Micro: the UI thread, view loading and closing for Caliburn.Micro.Core.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// What Caliburn.Micro.Core asks of the platform, answered with WPF's dispatcher and windows.
    /// </summary>
    internal class WpfPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher;
        private readonly bool inDesignMode;

        public WpfPlatformProvider()
        {
            dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            inDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        public bool InDesignMode => inDesignMode;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            if (dispatcher.CheckAccess())
            {
                return action();
            }

            return dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// The view comes back as given in this stub, unlike Caliburn.Micro, which climbs from a
        /// view marked as generated to the element hosting it.
        /// </summary>
        public object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element) || element.IsLoaded)
            {
                handler(view);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                handler(view);
                return;
            }

            EventHandler updated = null;
            updated = (sender, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// Closing a screen closes the window it is shown in: a window view, or the window whose content the view is.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            // Only windows, or elements that are a window's whole content, are closed in this
            // stub; Caliburn.Micro also closes a view with its own Close method, or by setting an
            // IsOpen property to false, such as a popup.
            foreach (var view in views)
            {
                var window = view as Window;
                if (window == null && view is DependencyObject dependencyObject)
                {
                    var host = Window.GetWindow(dependencyObject);
                    window = host != null && host.Content == view ? host : null;
                }

                if (window != null)
                {
                    return cancellationToken =>
                    {
                        OnUIThread(() => Close(window, dialogResult));
                        return Task.CompletedTask;
                    };
                }
            }

            return cancellationToken => Task.CompletedTask;
        }

        private static void Close(Window window, bool? dialogResult)
        {
            if (dialogResult != null)
            {
                try
                {
                    // Setting the result closes a modal window; a window that is not modal refuses it.
                    window.DialogResult = dialogResult;
                    return;
                }
                catch (InvalidOperationException)
                {
                }
            }

            window.Close();
        }
    }
}
