// Stand-in for the WPF platform part of Caliburn.Micro: the assemblies searched for views.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// The assemblies in which views are looked up by name; the bootstrapper fills it.
    /// </summary>
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new List<Assembly>();

        internal static Type FindTypeByNames(IEnumerable<string> names)
        {
            foreach (var name in names)
            {
                foreach (var assembly in Instance.ToArray())
                {
                    var type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            return null;
        }
    }
}
