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
            this.assembly = assembly;
            this.container = container;
        }

        public void Configure()
        {
            var aggregateCatalog = (AggregateCatalog)this.container.Catalog;

            // Parts are non-shared unless they say [PartCreationPolicy] (the attribute wins over the convention).
            var conventions = new PartConventions(this.assembly);
            conventions.ForTypesMatching(type => type.IsClass && !type.IsAbstract)
                       .SelectConstructor(
                           constructors => constructors.OrderByDescending(constructor => constructor.GetParameters().Length).FirstOrDefault(),
                           (parameter, import) => import.AsMany(IsImportOfMany(parameter.ParameterType)))
                       .SetCreationPolicy(CreationPolicy.NonShared);
            var assemblyCatalog = new TypeCatalog(GetLoadableTypes(this.assembly), conventions);

            var replacedTypeNames = new HashSet<string>();
            var replacedContractNames = new HashSet<string>();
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
                    replacedContractNames.Add(namedInterface.Name);
                    replacedContractNames.Add(AttributedModelServices.GetContractName(namedInterface));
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
        }

        /// <summary>
        /// Only an array or an IEnumerable&lt;T&gt; parameter takes all the exports of its contract; a type that is
        /// also a collection (a view model holding a list) is imported as one part.
        /// </summary>
        private static bool IsImportOfMany(Type parameterType)
        {
            return parameterType.IsArray || (parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        }

        /// <summary>
        /// The assembly's types, but for those whose framework this platform lacks (WPF off Windows).
        /// </summary>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }

        /// <summary>
        /// Also exports each part under the interfaces it implements that its assembly declares or that an
        /// [Export("IName")] names, unless an [InheritedExport] or [Export] of its own already exports them
        /// (the conventions of a RegistrationBuilder skip types with an [Export]).
        /// </summary>
        private sealed class PartConventions : RegistrationBuilder
        {
            private readonly HashSet<Type> partTypes;

            public PartConventions(Assembly assembly)
            {
                this.partTypes = new HashSet<Type>(new TypeCatalog(GetLoadableTypes(assembly)).Parts.Select(part => ReflectionModelServices.GetPartType(part).Value));
            }

            protected override IEnumerable<object> GetCustomAttributes(MemberInfo member, IEnumerable<object> declaredAttributes)
            {
                var attributes = base.GetCustomAttributes(member, declaredAttributes).ToList();
                var type = member as Type;
                if (type == null || !this.partTypes.Contains(type))
                {
                    return attributes;
                }

                var exported = new HashSet<string>(attributes.OfType<ExportAttribute>().Select(export => export.ContractName ?? (export.ContractType == null ? null : AttributedModelServices.GetContractName(export.ContractType))));
                return attributes.Concat(type.GetInterfaces()
                    .Where(face => (face.Assembly == type.Assembly || exported.Contains(face.Name)) && !face.IsDefined(typeof(InheritedExportAttribute), false) && !exported.Contains(AttributedModelServices.GetContractName(face)))
                    .Select(face => new ExportAttribute(face)));
            }
        }
    }
}
