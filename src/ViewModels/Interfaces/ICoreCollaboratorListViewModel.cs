/*
 * Extends the collaborator list view model for SharingInformation. It exposes observables that
 * fire when the first co-edit collaborator is invited and when sharing information arrives, plus
 * the current user's Id, which collaborator items are compared against.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System;
using System.Reactive;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    public interface
        ICoreCollaboratorListViewModel : ICollaboratorListViewModel<SharingInformation>, ICollaboratorListViewModel
    {
        IObservable<Unit> FirstCoeditCollaboratorInvited { get; }

        IObservable<SharingInformation> SharingInformationAcquired { get; }

        UserId CurrentUserId { get; }
    }
}
