using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.Tests.SignIn;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.App;
using Lorvino.Desktop.ViewModels;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Desktop.Tests.App
{
    public class ContainerTests
    {
        [Fact]
        public void Container_MakesTheMainShellAndOnePartForEachContractTheProgramAsksFor()
        {
            var container = CreateProgramContainer();
            // IDependencyContainer.Get<T, A1[, A2]> hands these in.
            var handedIn = new[] { typeof(LorvinoDescriptor), typeof(bool), typeof(ILocalCancellationCoordinator) }.Select(AttributedModelServices.GetContractName);

            // The main shell must come back as the core shell type, not as some other part that
            // exports the same contract.
            Assert.IsType<CoreMainShellViewModel>(IoCGet(container, typeof(IMainShellViewModel)));
            // Each import is asked again with ZeroOrMore cardinality, so GetExports counts the
            // matches instead of throwing. An import whose contract has no export, or two or more,
            // is collected. Distinct reports each such contract once, however many parts import
            // it.
            var unanswered = container.Catalog.Parts
                .SelectMany(part => part.ImportDefinitions.OfType<ContractBasedImportDefinition>())
                .Where(import => import.Cardinality == ImportCardinality.ExactlyOne && !handedIn.Contains(import.ContractName))
                .Where(import => container.GetExports(new ContractBasedImportDefinition(import.ContractName, import.RequiredTypeIdentity, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any)).Count() != 1)
                .Select(import => import.ContractName)
                .Distinct();
            // An empty result means the composition cannot fail for want of an export, or on an
            // ambiguous one, for any part in the catalog.
            Assert.Empty(unanswered);

            container.GetExportedValue<IPreferencesDataStorage>().UserAccount = new UserAccount { UserId = UserId.Create("user-1"), UserName = "ada@example.com" };
            var dependencyContainer = container.GetExportedValue<IDependencyContainer>();
            // The object factory comes from the dependency container, like the dialogs below,
            // rather than from IoCGet.
            var objectFactory = dependencyContainer.Get<IObjectFactory>();
            var lorvinoDescriptor = new LorvinoDescriptor { Lid = Lid.Create("lid-1"), Title = "Budget" };
            // Each IoCGet call throws unless its contract has exactly one export. The dependency
            // container calls and the factory calls must simply yield a value, which the null
            // check below verifies.
            var made = new object[]
            {
                IoCGet(container, typeof(ILorvinoRelocator), "ILorvinoRelocator"),
                IoCGet(container, typeof(ILorvinoShareFunctionality), "ILorvinoShareFunctionality"),
                IoCGet(container, typeof(IEditorCefRequestHandler<ICoreEditorViewModel>)),
                IoCGet(container, typeof(IFlashFollowCefRequestHandler)),
                IoCGet(container, typeof(IDialogDisplayer)),
                IoCGet(container, typeof(ICefRuntime)),
                dependencyContainer.Get<ICoreShareDialogViewModel>(),
                dependencyContainer.Get<IFeedbackDialogViewModel>(),
                dependencyContainer.Get<IPresentDialogViewModel>(),
                dependencyContainer.Get<ICoreLicenseExpirationDialogViewModel>(),
                dependencyContainer.Get<ILorvinoMigrationManager>(),
                dependencyContainer.Get<IConflictResolver>(),
                objectFactory.CreateLorvinoCard(lorvinoDescriptor),
                objectFactory.CreateUploadCommand(lorvinoDescriptor, false),
                objectFactory.CreateDownloadCommand(lorvinoDescriptor),
            };
            Assert.DoesNotContain(null, made);
            // Sorting the target names makes the comparison independent of the order in which the
            // container returns the exporters.
            Assert.Equal(new[] { ".pez", ".zip (HTML5)", ".zip (Windows)" }, container.GetExportedValues<ILorvinoFileExporter>().Select(exporter => exporter.TargetName).OrderBy(name => name));
        }

        /// <summary>
        /// The program's IoC.Get: AppBootstrapper.GetInstance, with exactly one part for the contract.
        /// </summary>
        internal static object IoCGet(CompositionContainer container, Type service, string key = null)
        {
            // Single throws when the contract has no value or several. A key, such as
            // "ILorvinoRelocator", replaces the contract name that would otherwise be derived from
            // the service type.
            return container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(service)).Single();
        }

        /// <summary>
        /// The container as AppBootstrapper.Configure and CoreAppBootstrapper.Configure build it. The configurators
        /// put the program's two assemblies in (the types of their WPF views do not load here). What needs WPF or the
        /// Windows registry to run is replaced: the window and view managers by fakes, the registry by memory.
        /// </summary>
        internal static CompositionContainer CreateProgramContainer()
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(Path.Combine(AppContext.BaseDirectory, "OnlineService.dll")));
            var container = new CompositionContainer(catalog);
            var batch = new CompositionBatch();
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            // The dependency container wraps this same container, so objects it makes are composed
            // from the catalog built here, including the replacements added below.
            batch.AddExportedValue<IDependencyContainer>(new MefDependencyContainer(container));
            batch.AddExportedValue(container);
            container.Compose(batch);
            // The desktop assembly is configured first and the core assembly second, so the core
            // assembly's catalog ends up last in the aggregate.
            new BootstrapperConfigurator(typeof(BootstrapperConfigurator).Assembly, container).Configure();
            new BootstrapperConfigurator(typeof(CoreArgumentParser).Assembly, container).Configure();

            // Removing the last catalog and adding it back through a filter drops the
            // CoreViewManager and CoreRegistryStorage parts, matched by type name, so their
            // contracts have only the replacements below.
            var programCatalog = catalog.Catalogs.Last();
            catalog.Catalogs.Remove(programCatalog);
            catalog.Catalogs.Add(new FilteredCatalog(programCatalog, part => !new[] { "CoreViewManager", "CoreRegistryStorage" }.Contains(ReflectionModelServices.GetPartType(part).Value.Name)));
            var replacements = new CompositionBatch();
            // One fake serves both view-manager contracts, so the two imports receive the same
            // object.
            var viewManager = StoreFake.Of<ICoreViewManager>();
            replacements.AddExportedValue<ICoreViewManager>(viewManager);
            replacements.AddExportedValue<IViewManager>(viewManager);
            // This export carries the type-identity metadata so that imports requiring the window
            // manager's type match it. Its factory yields null, so no window manager is ever made.
            replacements.AddExport(new Export(AttributedModelServices.GetContractName(typeof(ILorvinoWindowManager)), new Dictionary<string, object> { { CompositionConstants.ExportTypeIdentityMetadataName, AttributedModelServices.GetTypeIdentity(typeof(ILorvinoWindowManager)) } }, () => null));
            // Both observables never fire, so subscribers to child-window events receive nothing.
            replacements.AddExportedValue(StoreFake.Of<IChildWindowStatusMonitor>(fake => fake
                .Returns("get_ChildWindowOpened", Observable.Never<WindowId>())
                .Returns("get_ChildWindowClosed", Observable.Never<WindowId>())));
            replacements.AddExportedValue<IRegistryStorage>(new MemoryRegistryStorage());
            // The replacements are composed into the same container after filtering, so each
            // swapped contract ends up with exactly one export.
            container.Compose(replacements);
            return container;
        }
    }
}
