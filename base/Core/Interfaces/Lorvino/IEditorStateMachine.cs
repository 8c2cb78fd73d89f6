using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Moves an editor between its states (downloading, editing, resolving a conflict ...).
    /// </summary>
    [InheritedExport]
    public interface IEditorStateMachine
    {
        /// <summary>
        /// Runs the editor from its initial state to the state it stays in.
        /// </summary>
        Task OpenLorvinoAsync(ICefEditorViewModel editorViewModel);
    }
}
