using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Threading
{
    /// <summary>
    /// Runs one operation at a time.
    /// </summary>
    [InheritedExport]
    public interface ISingleExecutor
    {
    }
}
