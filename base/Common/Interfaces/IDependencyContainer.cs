using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Resolves parts from the container, or builds them with some constructor arguments given.
    /// </summary>
    [InheritedExport]
    public interface IDependencyContainer
    {
        T Get<T>();

        T Get<T, A1>(A1 argument1);

        T Get<T, A1, A2>(A1 argument1, A2 argument2);
    }
}
