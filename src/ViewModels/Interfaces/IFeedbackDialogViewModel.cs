using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    /// <summary>
    /// Feedback dialog view model.
    /// </summary>
    [InheritedExport]
    public interface IFeedbackDialogViewModel : IDialogViewModelBaseWithResult<DialogResult>, IDisposable
    {
    }
}
