using System;
using System.Reactive;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The collaborator list, filled from the sharing information of one presentation.
    /// </summary>
    public interface ICollaboratorListViewModel<TSharingInformation>
    {
        /// <summary>
        /// Fires when the current user removed themselves from the presentation.
        /// </summary>
        IObservable<Unit> CurrentUserRemovedFromLorvino { get; }

        /// <summary>
        /// False when the list could not be built.
        /// </summary>
        Task<bool> InitializeCollaboratorList(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, TSharingInformation sharingInformation);
    }
}
