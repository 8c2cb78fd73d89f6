using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Picks the state an editor starts in for the presentation being opened.
    /// </summary>
    [InheritedExport]
    public interface IInitialEditorStateLookup
    {
        /// <summary>
        /// Fills in what the args tell of the presentation; DecisionNeeded when no rule applies.
        /// </summary>
        Task<EditorDisplayState> GetInitialEditorStateAsync(OpenLorvinoArgs args);
    }
}
