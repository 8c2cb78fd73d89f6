/*
 * Customises the Caliburn.Micro bootstrapper for this app. It binds four dialog view models to the
 * shared modern dialog view and runs this assembly's configurator against the container. It also
 * adds view-location rules so view models in one namespace family resolve to views in the other,
 * and limits the assemblies Caliburn scans to three.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using Lorvino.Desktop.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Views.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreAppBootstrapper : AppBootstrapper
    {
        public override Dictionary<Type, Type> InitializeDialogViewModelViewBindings()
        {
            // The base map is extended in place. Assigning through the indexer replaces any
            // existing entry for the same view model type instead of throwing.
            var viewModelViewBindings = base.InitializeDialogViewModelViewBindings();

            viewModelViewBindings[typeof(PezExportFailureDialogViewModel)] = typeof(CommonModernDialogView);
            viewModelViewBindings[typeof(PezImportConflictDialogViewModel)] = typeof(CommonModernDialogView);
            viewModelViewBindings[typeof(PezImportFailureDialogViewModel)] = typeof(CommonModernDialogView);
            viewModelViewBindings[typeof(TryingToOpenOrImportPezFileWithoutHavingLoggedInViewModel)] = typeof(CommonModernDialogView);

            return viewModelViewBindings;
        }

        protected override void Configure()
        {
            base.Configure();

            // This runs after base.Configure, so the configurator registers this assembly's parts
            // in the Container as the base left it.
            new BootstrapperConfigurator(typeof(CoreAppBootstrapper).Assembly, Container).Configure();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            base.OnStartup(sender, e);

            // Example: JalleRio.Windows.Core.ViewModels.SettingsViewModel becomes
            // Lorvino.Desktop.Views.CoreSettingsView. The basename group cannot contain a dot, so
            // only type names directly under ViewModels match the replace pattern.
            ViewLocator.NameTransformer.AddRule(
                @"JalleRio\.Windows\.Core\.ViewModels\.(?<basename>[A-Za-z_]\w*)(?<suffix>ViewModel$)",
                @"Lorvino.Desktop.Views.Core${basename}View",
                @"JalleRio\.Windows\.Core\.ViewModels\.([A-Za-z_]\w*\.)*[A-Za-z_]\w*ViewModel$"
            );

            // This is the mirror rule. Lorvino.Desktop.ViewModels.CoreSettingsViewModel becomes
            // JalleRio.Windows.Desktop.Views.SettingsView, so view models prefixed Core reuse the
            // shared views.
            ViewLocator.NameTransformer.AddRule(
                @"Lorvino\.Desktop\.ViewModels\.Core(?<basename>[A-Za-z_]\w*)(?<suffix>ViewModel$)",
                @"JalleRio.Windows.Desktop.Views.${basename}View",
                @"Lorvino\.Desktop\.ViewModels\.Core([A-Za-z_]\w*\.)*[A-Za-z_]\w*ViewModel$"
            );

            // Generic fallback: any namespace containing ViewModels maps to Lorvino.Desktop.Views,
            // with the ViewModel suffix swapped for View. The next line maps dialog view models to
            // the Dialogs views folder.
            ViewLocator.AddNamespaceMapping("*.ViewModels.*", "Lorvino.Desktop.Views", "View");
            ViewLocator.AddNamespaceMapping("Lorvino.Desktop.ViewModels.Dialogs.*", "Lorvino.Desktop.Views.Dialogs", "View");
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Caliburn looks for views and view models only in these three assemblies: this one,
            // the one defining AppBootstrapper, and the one defining IConductorItemViewModel.
            return new[]
            {
               Assembly.GetExecutingAssembly(),
               typeof(AppBootstrapper).Assembly,
               typeof(IConductorItemViewModel).Assembly,
            };
        }
    }
}
