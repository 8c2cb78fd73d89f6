namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A dialog that ends with a result.
    /// </summary>
    public interface IDialogViewModelBaseWithResult<TResult>
    {
    }
}
