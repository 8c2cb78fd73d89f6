/*
 * Runs the start screen as a conductor over two pages keyed by StartPages, the login view model
 * and the join-presentation view model, and opens on the login page. The page map is built once in
 * the constructor and handed to the base class through GetViewModels. Disposal is passed on to the
 * login view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    /// <summary>
    /// CreationPolicy.Shared makes the MEF container hand the same instance to every importer of
    /// the IStartViewModel contract.
    /// </summary>
    [Export("IStartViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreStartViewModel : ConductorOneActivateBase<StartPages>,
        JalleRio.Windows.Core.ViewModels.Interfaces.IStartViewModel, IDisposable
    {
        #region Fields

        private readonly ILoginViewModel loginViewModel;
        private readonly IJoinPresentationViewModel joinPresentationViewModel;

        private readonly IDictionary<StartPages, IConductorItemViewModel> viewModels;

        #endregion

        public CoreStartViewModel(ILoginViewModel loginViewModel, IJoinPresentationViewModel joinPresentationViewModel)
        {
            this.loginViewModel = loginViewModel;
            this.joinPresentationViewModel = joinPresentationViewModel;

            // The map is assigned before ShowViewModel runs, because GetViewModels returns this
            // field and it is null until this point.
            this.viewModels = new Dictionary<StartPages, IConductorItemViewModel>
            {
                {StartPages.Login, this.loginViewModel},
                {StartPages.JoinPresentation, this.joinPresentationViewModel}
            };

            this.joinPresentationViewModel.IsDisplayingAdditionalLinks = true;

            ShowViewModel(StartPages.Login);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            ((IDisposable)this.loginViewModel).Dispose();
        }

        #endregion

        protected override IDictionary<StartPages, IConductorItemViewModel> GetViewModels()
        {
            return this.viewModels;
        }
    }
}
