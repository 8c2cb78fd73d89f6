namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A dialog that ends with a result.
    /// </summary>
    public interface IDialogViewModelBaseWithResult<TResult>
    {
        /// <summary>
        /// What the dialog ended with; null while it is still open.
        /// </summary>
        TResult Result { get; }
    }
}
