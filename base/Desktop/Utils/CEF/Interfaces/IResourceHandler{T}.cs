namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// A loader that also needs the view model of the editor it serves.
    /// </summary>
    public interface IResourceHandler<T> : IResourceHandler
    {
        /// <summary>
        /// The editor's view model; null when the editor closes.
        /// </summary>
        void SetLorvinoViewModel(T viewModel);
    }
}
