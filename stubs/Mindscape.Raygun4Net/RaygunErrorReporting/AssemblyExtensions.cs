// Stand-in for the crash-reporting helper library whose namespace RaygunErrorReporting Program.cs imports (not part of Raygun4Net; kept in its stand-in).
using System.Reflection;

namespace RaygunErrorReporting
{
    /// <summary>
    /// What a report says about the program's assemblies.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The assembly's simple name (without version, culture or key).
        /// </summary>
        public static string GetAssemblyName(this Assembly assembly)
        {
            return assembly.GetName().Name;
        }
    }
}
