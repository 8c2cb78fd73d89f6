/*
 * Reports the program version, the operating system's version string and the UI culture's name,
 * and a session id made once per instance.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Reflection;
using JalleRio.Windows.Common.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Facts about the running program and this machine, for logs and requests.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EnvironmentInfoProvider : IEnvironmentInfoProvider
    {
        /// <summary>
        /// Without an entry assembly, the version comes from the assembly holding this code.
        /// </summary>
        public string AppVersion => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();

        public string OsVersion => Environment.OSVersion.VersionString;

        public string Language => CultureInfo.CurrentUICulture.Name;

        public string SessionId { get; } = Guid.NewGuid().ToString("N");
    }
}
