using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Creates the objects that take arguments besides their dependencies.
    /// </summary>
    [InheritedExport]
    public interface IObjectFactory
    {
    }
}
