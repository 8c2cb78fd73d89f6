using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus
{
    /// <summary>
    /// Finds the view model showing the status of a presentation by its key.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoStatusViewModelGetter<TViewModel, TKey>
    {
        TViewModel GetViewModel(TKey key);
    }
}
