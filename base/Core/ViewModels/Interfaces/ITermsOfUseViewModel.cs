using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The dialog that asks the user to accept the terms of use.
    /// </summary>
    [InheritedExport]
    public interface ITermsOfUseViewModel
    {
        /// <summary>
        /// Shows the dialog; true when the user accepted the terms.
        /// </summary>
        Task<bool> ShowDialogAsync();
    }
}
