using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.ComponentModel.Composition.Registration;
using System.Linq;
using System.Reflection;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Puts an assembly's parts into the container's AggregateCatalog. A part without an [ImportingConstructor] is
    /// built with its constructor of most parameters. A part replaces the framework defaults (the parts of the
    /// other catalogs) it derives from, and those exporting the interface it names in an [Export("IName")]; the
    /// part is then also exported under that interface.
    /// </summary>
    public class BootstrapperConfigurator
    {
        private readonly Assembly assembly;
        private readonly CompositionContainer container;

        public BootstrapperConfigurator(Assembly assembly, CompositionContainer container)
        {
            this.assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public void Configure()
        {
            var aggregateCatalog = this.container.Catalog as AggregateCatalog;
            if (aggregateCatalog == null)
            {
                throw new InvalidOperationException("The container's catalog must be an AggregateCatalog.");
            }

            var conventions = new RegistrationBuilder();
            conventions.ForTypesMatching(type => type.IsClass && !type.IsAbstract)
                       .SelectConstructor(constructors => constructors.OrderByDescending(constructor => constructor.GetParameters().Length).FirstOrDefault());
            var assemblyCatalog = new AssemblyCatalog(this.assembly, conventions);

            var replacedTypeNames = new HashSet<string>();
            var replacedContractNames = new HashSet<string>();
            var aliases = new CompositionBatch();
            foreach (var part in assemblyCatalog.Parts)
            {
                Type partType = ReflectionModelServices.GetPartType(part).Value;
                for (Type baseType = partType.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    replacedTypeNames.Add(baseType.FullName);
                }

                var exportedContractNames = part.ExportDefinitions.Select(export => export.ContractName).ToList();
                foreach (Type namedInterface in partType.GetInterfaces().Where(type => exportedContractNames.Contains(type.Name)))
                {
                    string contractName = AttributedModelServices.GetContractName(namedInterface);
                    replacedContractNames.Add(namedInterface.Name);
                    replacedContractNames.Add(contractName);
                    if (!exportedContractNames.Contains(contractName))
                    {
                        aliases.AddExport(this.CreateAlias(contractName, AttributedModelServices.GetTypeIdentity(namedInterface), namedInterface.Name));
                    }
                }
            }

            Func<ComposablePartDefinition, bool> isReplaced = part =>
                replacedTypeNames.Contains(ReflectionModelServices.GetPartType(part).Value.FullName)
                || part.ExportDefinitions.Any(export => replacedContractNames.Contains(export.ContractName));

            foreach (var catalog in aggregateCatalog.Catalogs.ToList())
            {
                var catalogOfAssembly = catalog as AssemblyCatalog;
                if (catalogOfAssembly != null && catalogOfAssembly.Assembly.FullName == this.assembly.FullName)
                {
                    aggregateCatalog.Catalogs.Remove(catalog);
                }
                else if (catalog.Parts.Any(isReplaced))
                {
                    aggregateCatalog.Catalogs.Remove(catalog);
                    aggregateCatalog.Catalogs.Add(new FilteredCatalog(catalog, part => !isReplaced(part)));
                }
            }

            aggregateCatalog.Catalogs.Add(assemblyCatalog);
            this.container.Compose(aliases);
        }

        /// <summary>
        /// An export of the interface contract whose value is the part exported under the interface's name.
        /// </summary>
        private Export CreateAlias(string contractName, string typeIdentity, string namedContractName)
        {
            var metadata = new Dictionary<string, object> { { CompositionConstants.ExportTypeIdentityMetadataName, typeIdentity } };
            var namedImport = new ContractBasedImportDefinition(namedContractName, null, null, ImportCardinality.ExactlyOne, false, false, CreationPolicy.Any);

            return new Export(new ExportDefinition(contractName, metadata), () => this.container.GetExports(namedImport).Single().Value);
        }
    }
}
