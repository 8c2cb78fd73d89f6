using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Reactive;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The list of people a presentation is shared with.
    /// </summary>
    [InheritedExport]
    public interface ICollaboratorListViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Whether a call to the service failed and its message shows.
        /// </summary>
        bool IsNetworkErrorVisible { get; }

        /// <summary>
        /// Turns the message's flag on until the user input gives a value or the seconds pass.
        /// </summary>
        void ShowMessageUntilUserInputOrTimeSpan(IObservable<Unit> userInput, Expression<Func<bool>> message, int seconds = 5);
    }
}
