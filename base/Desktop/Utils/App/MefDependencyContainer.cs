/*
 * Resolves types and builds parts with given arguments from a MEF composition container. Get<T>
 * goes through Resolve, which tries four lookups in turn: a part exported under the type's simple
 * name, then (for an interface with no exports of its own) a part exported under one of its base
 * interfaces that also implements it, and last the single export of the type's own contract. The
 * Get overloads with arguments go through Create. Create picks a part type with FindPartType,
 * matches the arguments to one of its constructors and fills the other parameters through Resolve,
 * so they are resolved the same way.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.Reflection;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// IDependencyContainer over a MEF container. A part exported under a type's simple name
    /// (e.g. [Export("IConflictResolver")]) takes precedence over the type's own contract.
    /// Not discoverable: the bootstrapper adds the instance to the container itself.
    /// </summary>
    [PartNotDiscoverable]
    public class MefDependencyContainer : IDependencyContainer
    {
        private readonly CompositionContainer container;

        public MefDependencyContainer(CompositionContainer container)
        {
            this.container = container;
        }

        public T Get<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        public T Get<T, A1>(A1 argument1)
        {
            return (T)this.Create(typeof(T), new object[] { argument1 }, new[] { typeof(A1) });
        }

        public T Get<T, A1, A2>(A1 argument1, A2 argument2)
        {
            return (T)this.Create(typeof(T), new object[] { argument1, argument2 }, new[] { typeof(A1), typeof(A2) });
        }

        private object Resolve(Type type)
        {
            // The simple-name query carries no type identity, so any export under that name is a
            // candidate; only a value that is an instance of the requested type is taken.
            var overridingValue = this.container
                .GetExports(new ContractBasedImportDefinition(type.Name, null, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any))
                .Select(export => export.Value)
                .FirstOrDefault(type.IsInstanceOfType);
            if (overridingValue != null)
            {
                return overridingValue;
            }

            // An interface that adds to a framework interface is found through the part exported under the latter.
            if (type.IsInterface && !this.container.GetExports(CreateImportOfAny(type)).Any())
            {
                var valueOfBaseInterface = type.GetInterfaces()
                    .SelectMany(baseInterface => this.container.GetExports(CreateImportOfAny(baseInterface)))
                    .Select(export => export.Value)
                    .FirstOrDefault(type.IsInstanceOfType);
                if (valueOfBaseInterface != null)
                {
                    return valueOfBaseInterface;
                }
            }

            var importDefinition = new ContractBasedImportDefinition(
                AttributedModelServices.GetContractName(type),
                AttributedModelServices.GetTypeIdentity(type),
                null,
                ImportCardinality.ExactlyOne,
                false,
                false,
                CreationPolicy.Any);
            // Single throws when the contract has no export or more than one.
            return this.container.GetExports(importDefinition).Single().Value;
        }

        private static ImportDefinition CreateImportOfAny(Type type)
        {
            return new ContractBasedImportDefinition(
                AttributedModelServices.GetContractName(type),
                AttributedModelServices.GetTypeIdentity(type),
                null,
                ImportCardinality.ZeroOrMore,
                false,
                false,
                CreationPolicy.Any);
        }

        /// <summary>
        /// The part type must have a public constructor whose parameters can take every given
        /// argument in order.
        /// </summary>
        private object Create(Type type, object[] arguments, Type[] argumentTypes)
        {
            var partType = this.FindPartType(type);
            // Constructors are tried from most parameters to fewest, so the longest one that takes
            // all the arguments wins.
            foreach (var constructor in partType.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var given = new bool[parameters.Length];
                var next = 0;
                // Each parameter takes the next argument when its type fits, otherwise it is left
                // for the container. For arguments (LorvinoDescriptor, bool) and a constructor
                // (IDependencyContainer, LorvinoDescriptor, bool), the first parameter is skipped,
                // the other two are given, next reaches 2, and the container parameter is resolved
                // below.
                for (var i = 0; i < parameters.Length && next < arguments.Length; i++)
                {
                    var parameterType = parameters[i].ParameterType;
                    if (parameterType.IsAssignableFrom(argumentTypes[next]) || parameterType.IsInstanceOfType(arguments[next]))
                    {
                        values[i] = arguments[next++];
                        given[i] = true;
                    }
                }

                // A constructor that could not take every argument is passed over.
                if (next < arguments.Length)
                {
                    continue;
                }

                for (var i = 0; i < parameters.Length; i++)
                {
                    if (!given[i])
                    {
                        values[i] = this.Resolve(parameters[i].ParameterType);
                    }
                }

                try
                {
                    return constructor.Invoke(values);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    // Rethrows the constructor's own exception with its stack trace instead of the
                    // reflection wrapper; the throw after it only satisfies the compiler.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }

            // Reached when no constructor takes all the arguments, including a part with no public
            // constructor.
            throw new InvalidOperationException(string.Format(
                "{0} has no public constructor taking {1}.",
                partType.FullName,
                string.Join(", ", argumentTypes.Select(t => t.Name))));
        }

        private Type FindPartType(Type type)
        {
            // The simple name is tried first, matching the precedence Resolve gives it.
            foreach (var contractName in new[] { type.Name, AttributedModelServices.GetContractName(type) })
            {
                var candidates = this.container.Catalog.Parts
                    .Where(part => part.ExportDefinitions.Any(export => export.ContractName == contractName))
                    .Select(part => ReflectionModelServices.GetPartType(part).Value)
                    .Where(type.IsAssignableFrom)
                    .Distinct()
                    .ToList();

                // A core class deriving from the framework's default replaces it.
                var mostDerived = candidates.FirstOrDefault(
                    candidate => !candidates.Any(other => other != candidate && candidate.IsAssignableFrom(other)));
                // When unrelated types both qualify, the first in catalog order is taken; no
                // candidates gives null and the next contract name is tried.
                if (mostDerived != null)
                {
                    return mostDerived;
                }
            }

            // Neither the simple name nor the full contract name has a part assignable to the
            // type.
            throw new InvalidOperationException(string.Format("No part exports {0}.", type.FullName));
        }
    }
}
