using System;
using System.IO;
using System.Reflection;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Where the running program's files are.
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// The folder of the program's executable (its base folder when it was bundled into a single file).
        /// </summary>
        public static string GetExecutingAssemblyDirectoryPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

            return string.IsNullOrEmpty(assembly.Location) ? AppContext.BaseDirectory : Path.GetDirectoryName(assembly.Location);
        }
    }
}
