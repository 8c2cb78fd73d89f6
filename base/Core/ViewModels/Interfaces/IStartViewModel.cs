using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The start screen the main window shows while nobody is signed in.
    /// </summary>
    [InheritedExport]
    public interface IStartViewModel : IScreen
    {
    }
}
