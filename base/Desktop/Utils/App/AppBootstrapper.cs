using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Events;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Views.Dialogs;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Starts the program's Caliburn.Micro over a MEF container made of the selected assemblies, shows the main
    /// shell, and hands it the data later copies of the program send.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase, IHandle<StringDataReceivedEvent>
    {
        public CompositionContainer Container { get; private set; }

        /// <summary>
        /// Dialog view model types whose view the name conventions do not find, with their view types; a binding
        /// also serves the types derived from its view model type.
        /// </summary>
        public virtual Dictionary<Type, Type> InitializeDialogViewModelViewBindings()
        {
            return new Dictionary<Type, Type>
            {
                { typeof(LicenseExpirationDialogViewModel), typeof(LicenseExpirationDialogView) },
                { typeof(TermsOfUseViewModel), typeof(TermsOfUseView) },
                { typeof(MessageBoxViewModel), typeof(CommonModernDialogView) }
            };
        }

        public Task HandleAsync(StringDataReceivedEvent message, CancellationToken cancellationToken)
        {
            return this.Container.GetExportedValue<IMainShellViewModel>().AcceptStringDataAsync(message.StringData);
        }

        protected override void Configure()
        {
            var catalog = new AggregateCatalog(this.SelectAssemblies().Distinct().Select(assembly => new AssemblyCatalog(assembly)));

            // The online service's implementations, when they are installed next to the program.
            string onlineServicePath = Path.Combine(AppContext.BaseDirectory, "OnlineService.dll");
            if (File.Exists(onlineServicePath))
            {
                catalog.Catalogs.Add(new AssemblyCatalog(onlineServicePath));
            }
            this.Container = new CompositionContainer(catalog);

            var eventAggregator = new EventAggregator();
            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(eventAggregator);
            batch.AddExportedValue<IDependencyContainer>(new MefDependencyContainer(this.Container));
            batch.AddExportedValue(this.Container);
            this.Container.Compose(batch);

            new BootstrapperConfigurator(typeof(AppBootstrapper).Assembly, this.Container).Configure();

            var dialogViewBindings = this.InitializeDialogViewModelViewBindings();
            var locateTypeForModelType = ViewLocator.LocateTypeForModelType;
            ViewLocator.LocateTypeForModelType = (modelType, displayLocation, context) =>
            {
                for (Type type = modelType; type != null; type = type.BaseType)
                {
                    Type viewType;
                    if (dialogViewBindings.TryGetValue(type, out viewType))
                    {
                        return viewType;
                    }
                }

                return locateTypeForModelType(modelType, displayLocation, context);
            };

            eventAggregator.SubscribeOnPublishedThread(this);
            AppDomain.CurrentDomain.UnhandledException += this.OnAppDomainUnhandledException;
        }

        protected override object GetInstance(Type service, string key)
        {
            string contractName = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            var exports = this.Container.GetExportedValues<object>(contractName).ToList();
            if (exports.Count == 0)
            {
                throw new InvalidOperationException(string.Format("No part exports {0}.", contractName));
            }

            return exports[0];
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return this.Container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        protected override void BuildUp(object instance)
        {
            this.Container.SatisfyImportsOnce(instance);
        }

        /// <summary>
        /// The main shell shows once the derived bootstrappers' OnStartup has set up the view locator.
        /// </summary>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            Execute.BeginOnUIThread(this.DisplayMainShell);
        }

        private void DisplayMainShell()
        {
            var application = Application.Current as LorvinoApplicationBase;
            var settings = new Dictionary<string, object>();
            if (application != null)
            {
                settings["Title"] = application.Title;
                settings["Icon"] = application.AppIcon;
            }

            this.DisplayRootViewFor<IMainShellViewModel>(settings);

            Window mainWindow = application == null ? null : application.MainWindow;
            if (application != null && application.BringToFrontAfterStart && mainWindow != null)
            {
                // Topmost for a moment lifts the window over the one that started the program.
                mainWindow.Activate();
                mainWindow.Topmost = true;
                mainWindow.Topmost = false;
                mainWindow.Focus();
            }
        }

        /// <summary>
        /// A crash off the UI thread ends the process without passing the handlers of Program.Main: it is reported
        /// here through the CrashReporting subclass of the program's assembly.
        /// </summary>
        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            Type crashReportingType = this.GetType().Assembly.GetTypes()
                                          .FirstOrDefault(type => type.IsSubclassOf(typeof(CrashReporting)) && !type.IsAbstract);
            if (exception != null && crashReportingType != null)
            {
                ((CrashReporting)Activator.CreateInstance(crashReportingType, new object[] { null })).ReportCrash(exception, null);
            }
        }
    }
}
