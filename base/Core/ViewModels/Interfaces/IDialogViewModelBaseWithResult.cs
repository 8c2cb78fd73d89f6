using System;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A dialog that ends with a result; whoever shows it disposes it after.
    /// </summary>
    public interface IDialogViewModelBaseWithResult<TResult> : IDisposable
    {
        /// <summary>
        /// What the dialog ended with; null while it is still open.
        /// </summary>
        TResult Result { get; }
    }
}
