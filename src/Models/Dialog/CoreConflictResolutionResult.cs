/*
 * A dialog result that also carries the conflict strategy the user selected.
 */
using JalleRio.Windows.Core.Models.Dialog;

namespace Lorvino.Desktop.Models.Dialog
{
    public class CoreConflictResolutionResult : DialogResult
    {
        public CoreConflictResolutionStrategy SelectedStrategy { get; set; }
    }
}
