using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The browser engine as the program configures and ends it.
    /// </summary>
    [InheritedExport]
    public interface ICefRuntime
    {
        void Initialize();

        void ShutDownExclusively();
    }
}
