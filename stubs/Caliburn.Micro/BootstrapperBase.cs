// Stand-in for the WPF platform part of Caliburn.Micro: starts the framework with the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts Caliburn.Micro for a WPF application: Initialize hands IoC to the overridable container
    /// methods, fills AssemblySource from SelectAssemblies, hooks the application's Startup, Exit and
    /// DispatcherUnhandledException, and calls Configure.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool isInitialized;

        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;

            PlatformProvider.Current = new WpfPlatformProvider();

            AssemblySource.Instance.Clear();
            AssemblySource.Instance.AddRange(SelectAssemblies().Where(a => a != null).Distinct());

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            var application = Application.Current;
            if (application != null)
            {
                application.Startup += OnStartup;
                application.Exit += OnExit;
                application.DispatcherUnhandledException += OnUnhandledException;
            }

            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual object GetInstance(Type service, string key)
        {
            if (service == typeof(IWindowManager))
            {
                service = typeof(WindowManager);
            }

            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { GetInstance(service, null) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Shows the view model of the given type, taken from IoC, in a window through the IWindowManager from IoC.
        /// </summary>
        protected void DisplayRootViewFor(Type viewModelType, IDictionary<string, object> settings = null)
        {
            var windowManager = IoC.Get<IWindowManager>();
            windowManager.ShowWindow(IoC.GetInstance(viewModelType, null), null, settings);
        }

        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            DisplayRootViewFor(typeof(TViewModel), settings);
        }
    }
}
