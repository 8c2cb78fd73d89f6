using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// The presentations kept on this machine.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoStore
    {
    }
}
