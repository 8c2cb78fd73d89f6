/*
 * A MEF-exported Caliburn screen for Facebook login. It publishes FacebookLoginEvent values to
 * subscribers, gives the login URI, tracks whether the page has loaded, reacts to navigation, and
 * clears cookies.
 */
using Lorvino.Desktop.Models;
using System;
using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    [InheritedExport]
    public interface IFacebookLoginViewModel : 
        IScreen,
        IObservable<FacebookLoginEvent>
    {
        Uri FacebookLoginUri { get; }

        bool FacebookLoginPageLoaded { get; set; }

        void OnNavigatedToFacebookUri(Uri uri);

        void ClearCookies();
    }
}
