using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Describes the program's run: its version, the system and language it runs in, the session.
    /// </summary>
    [InheritedExport]
    public interface IEnvironmentInfoProvider
    {
        string AppVersion { get; }

        string OsVersion { get; }

        string Language { get; }

        /// <summary>
        /// Identifies this run of the program.
        /// </summary>
        string SessionId { get; }
    }
}
